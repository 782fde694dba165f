/*
 * Triangulates the contents of linked Revit models by temporarily switching the shared document,
 * transform, link id, nesting depth and id list to the link, then restoring them. Non-link
 * elements go straight to the base class. Link elements are collected from the linked document and
 * filtered by design option, model category, exclusion lists, visibility, the default 3D view's
 * phase and room-result naming. Each survivor goes through TriangulateObjType, which lets nested
 * links be handled the same way. Failures per element are logged and recorded without stopping the
 * loop.
 */
using Autodesk.Revit.DB;
using static BridaNex.Helper;
using BridaNex;
using System;
using System.Collections.Generic;
using System.Linq;

using Material = Autodesk.Revit.DB.Material;
using Face = Autodesk.Revit.DB.Face;

using Autodesk.Revit.UI;

namespace ZallaRia.DataAccessLayer
{
    class RevitLinkTriangulateDal : RevitTriangulateDal
    {
        /// <summary>
        /// Category names added to the exclusion set while a link is processed; the set is not
        /// reduced afterwards.
        /// </summary>
        private List<string> categoriesWithoutGeometry = new List<string>() { "Rooms", "Areas", "Cameras", "Legend Components", "Materials", "Material Assets", "Primary Contours",
            "Sun Path", "Survey Point", "Project Base Point", "Internal Origin", "Project Information", "<Room Separation>", "<Area Boundary>", "<Sketch>",
            "<Stair/Ramp Sketch: Boundary>", "Railing Rail Path Extension Lines"};

        /// <summary>
        /// Builds every "_{calculation}_{group}" name for the listed calculation types and the GIFA
        /// and NIA groups, compared case-insensitively. For example, NIA with GIFA gives
        /// "_NIA_GIFA".
        /// </summary>
        private HashSet<string> GetRoomResultLayerNames()
        {
            string format = "_{0}_{1}";
            HashSet<string> resultNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            List<CalculationType> calcTypes = new List<CalculationType>();
            calcTypes.Add(CalculationType.NIA);
            calcTypes.Add(CalculationType.NIA_IncPerimeter);
            calcTypes.Add(CalculationType.NIA_Tool);
            calcTypes.Add(CalculationType.NLA);
            calcTypes.Add(CalculationType.NLA_IncPerimeter);
            calcTypes.Add(CalculationType.NLA_Tool);
            calcTypes.Add(CalculationType.LocalArea);
            calcTypes.Add(CalculationType.SpaceProgram20);
            calcTypes.Add(CalculationType.SpaceLeaseplan);
            calcTypes.Add(CalculationType.Figure1_003);
            calcTypes.Add(CalculationType.Figure2_019);
            calcTypes.Add(CalculationType.Figure2_126);
            calcTypes.Add(CalculationType.OGPeTool);
            calcTypes.Add(CalculationType.RibaPlanningTool);

            List<GROUPS> groups = new List<GROUPS>() { GROUPS.GIFA, GROUPS.NIA };

            foreach (CalculationType t in calcTypes)
            {
                foreach (GROUPS g in groups)
                {
                    resultNames.Add(string.Format(format, t, g));
                }
            }

            return resultNames;
        }

        protected override void Triangulate(Autodesk.Revit.DB.Element element, ElementTriangulationOptions elementTriOptions)
        {
            Autodesk.Revit.DB.RevitLinkInstance linkInstance = element as Autodesk.Revit.DB.RevitLinkInstance;
            if (linkInstance == null)
            {
                base.Triangulate(element, elementTriOptions);
                return;
            }

            Document doc = null;
            // Saved as the id of this link instance so triangles from the linked model can be tied
            // back to it.
            long linkElementId = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(element.Id);

            ElementId typeId = element.GetTypeId();

            RevitLinkType linkType = hostDocument.GetElement(typeId) as RevitLinkType;
            if (linkType == null)
                return;

            // The document and transform are captured here so the restore step at the end can put
            // them back.
            Document hostDoc = hostDocument;
            Transform savedXform = geometryTransform;

            // For a link found while already inside a linked model, overlay links are dropped. The
            // linked document is then found by matching the link type name against loaded link
            // titles in the current document.
            if (hostDocument.IsLinked)
            {
                if (linkType.AttachmentType == AttachmentType.Overlay)
                    return;

                FilteredElementCollector collector = new FilteredElementCollector(document);
                foreach (RevitLinkInstance rvtLink in collector.OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>().ToList())
                {
                    Document d = rvtLink.GetLinkDocument();
                    if (d != null)
                    {
                        ElementId id = rvtLink.GetTypeId();
                        RevitLinkType t = document.GetElement(id) as RevitLinkType;
                        // A type named either "Site" or "Site.rvt", in any case for the extension
                        // form, matches a linked document titled "Site".
                        if (linkType.Name == d.Title || linkType.Name.Equals(d.Title + ".rvt", StringComparison.OrdinalIgnoreCase))
                        {
                            //link type matches Document title
                            doc = d;
                            break;
                        }
                    }
                }
                if (doc == null)
                    return;

                savedXform = geometryTransform;
                // Nested links compose their placement onto the parent's transform so geometry
                // lands in host coordinates.
                geometryTransform = geometryTransform.Multiply(linkInstance.GetTotalTransform());
            }
            else
            {
                // At top level the link must be loaded and have a document; otherwise a not-loaded
                // failure is recorded. Here the transform is replaced, not composed.
                if (!RevitLinkType.IsLoaded(hostDocument, typeId))
                {
                    AddFailedId(TriangulationErrorType.RevitLink_Not_Loaded, element.Id);
                    return;
                }

                doc = linkInstance.GetLinkDocument();
                if (doc == null)
                {
                    AddFailedId(TriangulationErrorType.RevitLink_Not_Loaded, element.Id);
                    return;
                }

                geometryTransform = linkInstance.GetTotalTransform();
            }

            // Stays -1 when the linked document has no default 3D view, which turns off phase
            // filtering below.
            long linkPhaseId = -1;
            View3D view = RevitHelper.GetDefault3dView(doc,false);
            if (view != null)
            {
                Parameter p = view.get_Parameter(BuiltInParameter.VIEW_PHASE);
                string phaseValueString = p.AsValueString();
                linkPhaseId = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(p.AsElementId());
                Logger.Log("Using active phase " + phaseValueString + " (View " + view.Name + ") for document " + doc.PathName);
            }

            // From here on the shared state points at the linked model until the restore block
            // runs.
            hostDocument = doc;
            var savedLinkedModelElementId = linkedModelElementId;
            linkedModelElementId = linkElementId;
            nestedLevelIndex++;
            ICollection<ElementId> savedIds = idsToTriangulateLinkedModel;
            idsToTriangulateLinkedModel = new List<ElementId>();  //retrieving Ids for processing Revit Links inside Revit Link file
            // Permanently widens the exclusion set so non-geometric categories are skipped in this
            // and later links.
            categoriesToExcludeFromRevitLink.UnionWith(categoriesWithoutGeometry);

            FilteredElementCollector linkCollector = new FilteredElementCollector(doc).WhereElementIsNotElementType();
            if (linkCollector == null)
                return;

            List<Autodesk.Revit.DB.Element> linkElements = new List<Autodesk.Revit.DB.Element>();
            // Category id compared against each element's category id to find room-category family
            // models below.
            long roomCategoryId = -2000151L; //Rooms
            HashSet<string> roomCalculationResultNames = GetRoomResultLayerNames();

            int viewPhaseIndex = -1;
            Dictionary<long, int> phaseindexMap = new Dictionary<long, int>();
            // Phases are numbered by their order in the document. For example, with phases
            // Existing(0) and New(1) and the view on New, viewPhaseIndex is 1.
            if (linkPhaseId != -1 && doc.Phases.Size > 0)
            {
                int index = -1;
                foreach (Phase p in doc.Phases)
                {
                    long pId = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(p.Id);
                    phaseindexMap[pId] = ++index;

                    if (pId == linkPhaseId)
                        viewPhaseIndex = index;
                }
            }


            foreach (Autodesk.Revit.DB.Element linkedElement in linkCollector)
            {
                // Nested links and imports are kept without further filtering so
                // TriangulateObjType can recurse into them.
                if (linkedElement is RevitLinkInstance || linkedElement is ImportInstance)
                {
                    linkElements.Add(linkedElement);
                    continue;
                }
                if ((linkedElement.DesignOption != null)) continue; //no design options
                if ((linkedElement.Category == null || (linkedElement is Autodesk.Revit.DB.Architecture.Room)
                    || (linkedElement.Category.CategoryType != CategoryType.Model)
                    || categoriesToExcludeFromRevitLink.Contains(linkedElement.Category.Name))) continue;

                FamilyInstance fi = linkedElement as FamilyInstance;
                if (fi != null && fi.Invisible) continue;

                // An element created in phase index 2 with the view at 1 is skipped, as is one
                // demolished at index 1 or lower. Phases missing from the map map to MinValue or
                // MaxValue, so they never exclude.
                if (viewPhaseIndex != -1)
                {
                    if(linkedElement.CreatedPhaseId != ElementId.InvalidElementId)
                    {
                        long CreatedPhaseId = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(linkedElement.CreatedPhaseId);
                        int createdPhaseIndex = phaseindexMap.ContainsKey(CreatedPhaseId) ? phaseindexMap[CreatedPhaseId] : int.MinValue;
                        if (createdPhaseIndex > viewPhaseIndex) continue;
                    }

                    if (linkedElement.DemolishedPhaseId != ElementId.InvalidElementId)
                    {
                        long DemolishedPhaseId = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(linkedElement.DemolishedPhaseId);
                        int demolishedPhaseIndex = phaseindexMap.ContainsKey(DemolishedPhaseId) ? phaseindexMap[DemolishedPhaseId] : int.MaxValue;
                        if (demolishedPhaseIndex <= viewPhaseIndex ) continue;
                    }
                }

                //exclude the other room calculation result like Leaseable areas, NIA Areas etc imported as family models in spaceprogramming
                if (RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(linkedElement.Category.Id) == roomCategoryId
                    && !string.IsNullOrWhiteSpace(linkedElement.Name) && roomCalculationResultNames.Any(n => linkedElement.Name.IndexOf(n, StringComparison.OrdinalIgnoreCase) >= 0)) continue;

                linkElements.Add(linkedElement);
            }

            // Published before triangulation so code run for these elements can see which ids
            // belong to the current linked model.
            idsToTriangulateLinkedModel = linkElements.Select(e => e.Id).ToList();

            foreach (Autodesk.Revit.DB.Element linkedElement in linkElements)
            {
                try
                {
                    TriangulateObjType(linkedElement);
                }
                catch (Exception e)
                {
                    AddFailedId(TriangulationErrorType.Unknown, linkedElement.Id);
                    Logger.Log(e, string.Format("Failed to triangulate element. Id: {0}", linkedElement.Id), LogCategory.Error);
                    continue;
                }
            }

            // Restores the state saved on entry so the caller, host or parent link, continues with
            // its own document and transform.
            hostDocument = hostDoc;
            linkedModelElementId = savedLinkedModelElementId;
            nestedLevelIndex--;
            idsToTriangulateLinkedModel = savedIds;
            geometryTransform = savedXform;

        }
    }
}
