/*
 * Maps a Revit window element to and from a Window object, keeping its settings and calculation
 * results in an extensible-storage entity made of a string map, a double map, an int map and a
 * double result map. Wrap reads the stored details, builds the window's face from family geometry
 * (moved by the link transform for linked elements), then reads results, IDs, the name, floor,
 * family, shared parameters and pane details. Write goes the other way: shared parameters for
 * non-linked windows, stored details, every result group, then pane details as shared parameters.
 * Pane data is matched to the face's InnerFaces by position, so the nth inner face always uses the
 * parameter suffix n. Windows from linked models keep building name, description, transmittance
 * and offsets in the storage maps rather than in shared parameters.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using BridaNex;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.Linq;
using static Autodesk.Revit.DB.BuiltInParameter;

using static BridaNex.Helper;

using Entity = Autodesk.Revit.DB.ExtensibleStorage.Entity;
using Face = DrasaVan.DataAccessLayer.Framework.Face;

namespace ZallaRia.DataAccessLayer.Wrapper
{
    internal class WrapWindow : WrapEntity
    {
        public WrapWindow(Document doc, Guid guid)
            : base(doc, guid)
        {
            // Schema name under which window entities are read and written.
            SchemaName = "WINDOW";
        }

        /// <summary>
        /// Order matters: shared parameters are checked first so a failure throws before the
        /// storage entity is changed, and pane details come last because they walk
        /// window.Face.InnerFaces, so the window must already carry a face.
        /// </summary>
        public override void Write(ComputableEntity sellarioEntity, Element element, Entity schemaEntity)
        {
            // Callers must pass a Window; any other entity gives null here and fails on the next
            // line.
            var window = sellarioEntity as Window;

            //write shared parameter values
            if (!window.IsFromLinkedModel)
                if (!SaveSharedParameters(element, window))
                    throw new Exception("Failed to set shared parameters for window: " + window.UniqueId);


            WriteDetails(window, schemaEntity);
            // Undefined selects every result group below, so a full write stores all results.
            WriteResults(window, schemaEntity, CalculationType.Undefined, Regulations.NONE);
            WritePaneDetails(window, element);
        }

        /// <summary>
        /// Writes only the result group chosen by calcType, or all groups for Undefined; keys of
        /// other groups keep whatever the entity already holds. Does nothing when the base has no
        /// Schema.
        /// </summary>
        public override void WriteResults(ComputableEntity sellarioEntity, Entity schemaEntity,
            CalculationType calcType, Regulations regulation)
        {
            if (Schema == null) return;

            var window = sellarioEntity as Window;

            // Missing arrays are filled with the -1 marker on the window itself, so indexes 0 to 7
            // and 0 to 1 below always exist.
            if (window.SkyComponents == null)
                window.SkyComponents = new[] { -1.0, -1.0, -1.0, -1.0, -1.0, -1.0, -1.0, -1.0 };

            if (window.SunlightExposure == null)
                window.SunlightExposure = new[] { -1.0, -1.0 };

            var doubleResultMap = RevitBaseDal.RevitVersionHandler?.GetEntityDoubleResultMap(schemaEntity);

            // SkyComponents layout used here and in WrapResults: 0 and 1 VSC existing/proposed, 2
            // and 3 HSC, 4 to 7 ADF below and upper existing/proposed. For example calcType HSC
            // writes only HSCEx from index 2 and HSCPr from index 3.
            if (calcType == CalculationType.VSC || calcType == CalculationType.Undefined)
            {
                doubleResultMap[WindowResultKey.VSCEx] = window.SkyComponents[0];
                doubleResultMap[WindowResultKey.VSCPr] = window.SkyComponents[1];
            }
            if (calcType == CalculationType.HSC || calcType == CalculationType.Undefined)
            {
                doubleResultMap[WindowResultKey.HSCEx] = window.SkyComponents[2];
                doubleResultMap[WindowResultKey.HSCPr] = window.SkyComponents[3];
            }
            if (calcType == CalculationType.ADF || calcType == CalculationType.Undefined)
            {
                doubleResultMap[WindowResultKey.ADFBelowEx] = window.SkyComponents[4];
                doubleResultMap[WindowResultKey.ADFBelowPr] = window.SkyComponents[5];
                doubleResultMap[WindowResultKey.ADFUpperEx] = window.SkyComponents[6];
                doubleResultMap[WindowResultKey.ADFUpperPr] = window.SkyComponents[7];
            }
            if (calcType == CalculationType.APSH || calcType == CalculationType.Undefined)
            {
                doubleResultMap[WindowResultKey.SunlightSummerExisting] = window.SunlightSummerExisting;
                doubleResultMap[WindowResultKey.SunlightWinterExisting] = window.SunlightWinterExisting;
                doubleResultMap[WindowResultKey.SunlightSummerProposed] = window.SunlightSummerProposed;
                doubleResultMap[WindowResultKey.SunlightWinterProposed] = window.SunlightWinterProposed;
            }
            if (calcType == CalculationType.SE || calcType == CalculationType.Undefined)
            {
                doubleResultMap[WindowResultKey.SunlightExposureEx] = window.SunlightExposure[0];
                doubleResultMap[WindowResultKey.SunlightExposurePr] = window.SunlightExposure[1];
            }

            // The existing string map is read back so WriteCalculationInfo adds to the keys
            // WriteDetails already stored, and the merged map is written back afterwards.
            var stringMap = schemaEntity.Get<IDictionary<string, string>>(Schema.GetField("StringMap"));

            WriteCalculationInfo(sellarioEntity, stringMap, calcType);

            schemaEntity.Set("StringMap", stringMap);
            RevitBaseDal.RevitVersionHandler?.SetEntityDoubleResultMap(schemaEntity, doubleResultMap);
        }

        /// <summary>
        /// Returns null for a missing or invalid storage entity, and throws
        /// RegisteredEntityException when no face with non-zero area can be built.
        /// </summary>
        public override ComputableEntity Wrap(Element element, long linkedElementId, Entity schemaEntity)
        {
            if (schemaEntity == null || !schemaEntity.IsValid()) return null;

            var window = new Window();

            //Wrap the basic element info and set the face
            RevitBaseDal.SetLinkedModelInfo(element, linkedElementId, window);

            // The Id comes from the element's own id, with the linked element id kept on
            // NativeObject.
            window.Id = WrapId(element.Id);
            window.Id.NativeObject = linkedElementId;

            // Runs after SetLinkedModelInfo, because WrapDetails branches on IsFromLinkedModel.
            WrapDetails(window, schemaEntity);

            var linkTransform = RevitBaseDal.GetLinkedModelTransform(element, linkedElementId);

            window.Face = WrapFace(element, linkTransform);

            // WrapFace returns null on any failure, so both a failed build and a zero-area face
            // end up here.
            if (window.Face == null || DrasaVan.DataAccessLayer.Framework.Entity.isZero(window.Face.Area))
                throw new RegisteredEntityException(EntityType.Window, window.UniqueId,
                    $"Could not determine face for Window {window.UniqueId}.");

            window.Face.Id = window.Id;

            // Tag is the area dictionary from WrapFace, which always contains the glazedArea key,
            // so this lookup cannot miss for a face built there.
            var faceTag = window.Face.Tag as Dictionary<string, double>;

            window.Area = faceTag["glazedArea"];

            WrapResults(window, schemaEntity);
            WrapTextIDs(window, schemaEntity);
            WrapSolidIDs(window, schemaEntity);
            WrapCalcPointIDs(window, schemaEntity);

            // A non-blank Mark parameter replaces the name read from storage.
            var name = RevitParamHelper.GetBuiltInParameterValue<string>(element, ALL_MODEL_MARK, "");

            if (!string.IsNullOrWhiteSpace(name))
                window.Name = name;

            // A blank floor name means storage held no override, so the name comes from the
            // element's level.
            if (string.IsNullOrWhiteSpace(window.FloorName))
                window.FloorName = RevitWindowHelper.GetWindowLevelName(element);

            window.DesignOptionName = GetDesignOptionName(element.DesignOption);

            // The element must be a FamilyInstance, as the next line reads its Name without a null
            // check.
            var famInst = element as FamilyInstance;

            window.FamilyName = famInst.Name;

            // Linked windows already took these values from storage in WrapDetails.
            if (!window.IsFromLinkedModel) LoadSharedParameters(element, window);

            // Must follow WrapFace, since pane details are matched to the face's inner faces.
            WrapPaneDetails(window, element);

            return window;
        }

        /// <summary>
        /// Builds the outer glazing face from the family geometry. The helper fills areaDictionary,
        /// the inner face list and the normal, and any exception in the process yields null.
        /// </summary>
        public override Face WrapFace(Element element, Transform linkTransform)
        {

            //attempt to buld face from geometry of window family
            try
            {
                // Every key is preset to 0 so later lookups succeed even if the helper sets none.
                var areaDictionary = new Dictionary<string, double>
                {
                    ["vscOffset"] = 0.0,
                    ["adfOffset"] = 0.0,
                    ["apshOffset"] = 0.0,
                    ["glazedArea"] = 0.0,
                    ["glazedAreaByBB"] = 0.0,
                };

                var innerFacesInfo = new List<Tuple<Autodesk.Revit.DB.Face, Transform>>();

                var windowNormal = new XYZ();

                var windowVertices = RevitWindowHelper.GetWindowFaceVertices(element.Document, element, areaDictionary, innerFacesInfo, out windowNormal);

                // No vertices means no face; Wrap then reports the window as failed.
                if (windowVertices.HasNoElement())
                    return null;

                var shadingPoints = new List<Point3D>();

                foreach (var vertex in windowVertices)
                {
                    // For linked elements each vertex is moved into host coordinates before
                    // conversion to a world point.
                    var rvtWinVertex =
                        linkTransform == null ?
                            vertex :
                            linkTransform.OfPoint(vertex);

                    shadingPoints.Add(rvtWinVertex.ToWorldPoint());
                }

                var face = new Face(shadingPoints);

                // OfVector applies only the rotation part of the transform, which is what a normal
                // needs.
                var rvtWindowVector =
                    linkTransform == null ?
                        windowNormal :
                        linkTransform.OfVector(windowNormal);

                face.Normal = rvtWindowVector.ToWorldVector();

                face.CalculateArea(false);

                // A zero bounding-box area means the helper did not supply one, so the computed
                // face area is used. For example, a face area of 1.5 gives AreaAtReg 1.5.
                if (areaDictionary["glazedAreaByBB"] == 0.0)
                    areaDictionary["glazedAreaByBB"] = face.Area;

                face.AreaAtReg = areaDictionary["glazedAreaByBB"];

                //store the areas in the face
                face.Tag = areaDictionary;

                // Each inner face is wrapped with its own transform from the helper, and faces
                // that fail to wrap are left out, so pane numbering counts only the faces kept
                // here.
                face.InnerFaces = new List<Face>();

                if (innerFacesInfo.HasElement())
                {
                    for (var i = 0; i < innerFacesInfo.Count; i++)
                    {
                        var innerFace = WrapEntity.WrapFace(innerFacesInfo[i].Item1, element.Id, innerFacesInfo[i].Item2);

                        if (innerFace != null)
                            face.InnerFaces.Add(innerFace);
                    }
                }
                else
                    //add the main face as its own inner face
                    //only if there are no inner faces
                    face.InnerFaces.Add(face);

                return face;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Binds all eight parameters to the element's category, then sets seven values;
        /// SELLARIO_ResultLabel is only bound here. The &amp;= operator does not short-circuit, so
        /// every call runs even after a failure. If any bind fails no value is set and false is
        /// returned, which makes Write throw.
        /// </summary>
        public override bool SaveSharedParameters(Element element, ComputableEntity entity)
        {
            var window = entity as Window;

            if (window == null) return false;

            // Tuple fields follow the argument order of BindSharedParameter; only ResultLabel is
            // bound as non-empty and not user-modifiable.
            var paramInfoArr = new (string name, string paramType, string paramGroup, bool instance, bool canBeEmpty, bool userModify)[]
            {
                ("SELLARIO_BuildingName", "ParameterType.Text", "Common_Parameters", true, true, true),
                ("SELLARIO_Description", "ParameterType.Text", "Common_Parameters", true, true, true),

                ("SELLARIO_ResultLabel", "ParameterType.MultilineText", "Common_Parameters", true, false, false),

                ("SELLARIO_GlazingTransmittance", "ParameterType.Number", "Window_Parameters", true, true, true),
                ("SELLARIO_AdfOffset", "ParameterType.Number", "Window_Parameters", true, true, true),
                ("SELLARIO_VscOffset", "ParameterType.Number", "Window_Parameters", true, true, true),
                ("SELLARIO_SunOffset", "ParameterType.Number", "Window_Parameters", true, true, true),
                ("SELLARIO_SeOffset", "ParameterType.Number", "Window_Parameters", true, true, true),
            };

            var success = true;

            foreach (var info in paramInfoArr)
                success &= RevitParamHelper.BindSharedParameter(element.Document, element.Category, info.paramType, info.paramGroup, info.name, info.instance, info.canBeEmpty, info.userModify);

            if (success)
            {
                success &= RevitParamHelper.SetParameterForElement(element, "SELLARIO_BuildingName", window.BuildingName);
                success &= RevitParamHelper.SetParameterForElement(element, "SELLARIO_Description", window.Description);

                success &= RevitParamHelper.SetParameterForElement(element, "SELLARIO_GlazingTransmittance", window.GlazingTransmitance);
                success &= RevitParamHelper.SetParameterForElement(element, "SELLARIO_AdfOffset", window.ADFOffset);
                success &= RevitParamHelper.SetParameterForElement(element, "SELLARIO_VscOffset", window.VSCOffset);
                success &= RevitParamHelper.SetParameterForElement(element, "SELLARIO_SunOffset", window.SunOffset);
                success &= RevitParamHelper.SetParameterForElement(element, "SELLARIO_SeOffset", window.SEOffset);
            }

            return success;
        }

        /// <summary>
        /// Reads the same shared parameters that SaveSharedParameters writes, with a fallback value
        /// for each one.
        /// </summary>
        public override void LoadSharedParameters(Element element, ComputableEntity entity)
        {
            var window = entity as Window;
            if (window == null) return;

            window.BuildingName = RevitParamHelper.GetParameterValueFromElement(element, "SELLARIO_BuildingName", "Unnamed Building");
            window.Description = RevitParamHelper.GetParameterValueFromElement(element, "SELLARIO_Description", "");

            window.GlazingTransmitance = RevitParamHelper.GetParameterValueFromElement(element, "SELLARIO_GlazingTransmittance", 0.68);
            window.ADFOffset = RevitParamHelper.GetParameterValueFromElement(element, "SELLARIO_AdfOffset", 0.15);
            window.VSCOffset = RevitParamHelper.GetParameterValueFromElement(element, "SELLARIO_VscOffset", 0.0);
            window.SunOffset = RevitParamHelper.GetParameterValueFromElement(element, "SELLARIO_SunOffset", 0.3);
            window.SEOffset = RevitParamHelper.GetParameterValueFromElement(element, "SELLARIO_SeOffset", 0.3);
        }

        /// <summary>
        /// Returns glazing transmittance divided by 0.91, times the glazing multiplier, times the
        /// exposure multiplier from the window normal. For example, a transmittance of 0.68 with
        /// multiplier 1.0 and exposure multiplier 1.0 gives 0.68 / 0.91 ≈ 0.747.
        /// </summary>
        public override LightVector WrapTransmittance(Element winElement, Entity schemaEntity, Vector windowNormal)
        {
            var doubleMap = RevitBaseDal.RevitVersionHandler.GetEntityDoubleMap(schemaEntity);

            var exposureMultiplierType = schemaEntity.Get<IDictionary<string, int>>("IntMap")["ExposureMultiplierType"];
            var specialMultiplier = doubleMap["SpecialExposureMultiplier"];
            var daylightLoss = doubleMap["DaylightLoss"];

            // The storage key matches nameof(GlazingTransmitance), which WriteDetails writes only
            // for linked windows; other windows fall back to the shared parameter.
            var glazingTransmitance = doubleMap.ContainsKey("GlazingTransmitance") ? doubleMap["GlazingTransmitance"] : RevitParamHelper.GetParameterValueFromElement(winElement, "SELLARIO_GlazingTransmittance", 0.68);

            glazingTransmitance = glazingTransmitance / 0.91;

            var windowMultiplier = doubleMap.ContainsKey("GlazingMultiplier") ? doubleMap["GlazingMultiplier"] : 1.0;

            var exposureMultiplier = Window.CalcExposureMultiplier(windowNormal, exposureMultiplierType, specialMultiplier, daylightLoss);
            return new LightVector(glazingTransmitance * windowMultiplier * exposureMultiplier);
        }

        /// <summary>
        /// Name, FileVersion, VSCHeightAboveFL, SpecialExposureMultiplier, DaylightLoss,
        /// ExposureMultiplierType and VSCDaylightHeightCenterOption are required, and the
        /// dictionary indexer throws if one is missing. The other keys are optional and have
        /// defaults.
        /// </summary>
        private void WrapDetails(Window w, Entity schemaEntity)
        {
            //set string data
            var stringMap = schemaEntity.Get<IDictionary<string, string>>("StringMap");

            w.Name = stringMap[nameof(w.Name)];
            w.FileVersion = stringMap[nameof(w.FileVersion)];
            w.FloorName = stringMap.ContainsKey(nameof(w.FloorName)) ? stringMap[nameof(w.FloorName)] : "";
            // A stored floor name is an override, and stays one when the window is stored again.
            w.OverrideFloorName = stringMap.ContainsKey(nameof(w.FloorName));

            WrapCalculationInfo(w, stringMap);

            //set double data
            var doubleMap = RevitBaseDal.RevitVersionHandler.GetEntityDoubleMap(schemaEntity);

            w.VSCHeightAboveFL = doubleMap["VSCHeightAboveFL"];
            w.SpecialExposureMultiplier = doubleMap["SpecialExposureMultiplier"];
            w.DaylightLoss = doubleMap["DaylightLoss"];

            // Entities without this key get the neutral multiplier 1.0.
            w.GlazeMulitplier = doubleMap.ContainsKey("GlazingMultiplier") ? doubleMap["GlazingMultiplier"] : 1.0;

            //set int data
            var integerMap = schemaEntity.Get<IDictionary<string, int>>("IntMap");
            w.ExposureMultiplierType = integerMap["ExposureMultiplierType"];
            w.VSCDaylightHeightCenterOption = integerMap["VSCDaylightHeightCenterOption"] != 0;

            // When the key is absent, the window keeps its current IsSecondaryGlazing value, and
            // the same holds for IsSeWindowCentre below.
            if (integerMap.ContainsKey("IsSecondaryGlazing"))
                w.IsSecondaryGlazing = integerMap["IsSecondaryGlazing"] != 0;

            if (integerMap.ContainsKey("IsSeWindowCentre"))
                w.IsSeWindowCentre = integerMap["IsSeWindowCentre"] != 0;

            // True when the key is absent or equals 1, so entities without it treat pane info as
            // type-wide; a stored 0 makes it per instance.
            w.FamilyWidePaneInfo = !integerMap.ContainsKey(nameof(w.FamilyWidePaneInfo)) || integerMap[nameof(w.FamilyWidePaneInfo)] == 1;

            // These keys exist only for linked windows, matching what WriteDetails stores for
            // them.
            if (w.IsFromLinkedModel)
            {
                w.BuildingName = stringMap[nameof(w.BuildingName)];
                w.Description = stringMap[nameof(w.Description)];

                w.GlazingTransmitance = doubleMap[nameof(w.GlazingTransmitance)];
                w.ADFOffset = doubleMap[nameof(w.ADFOffset)];
                w.VSCOffset = doubleMap[nameof(w.VSCOffset)];
                w.SunOffset = doubleMap[nameof(w.SunOffset)];
                w.SEOffset = doubleMap[nameof(w.SEOffset)];
            }
        }

        /// <summary>
        /// Sky component keys are required; the sunlight keys are optional and default to the -1
        /// marker. The sunlight values pass through a float cast, so they keep only float
        /// precision.
        /// </summary>
        private void WrapResults(Window w, Entity schemaEntity)
        {
            if (w.SkyComponents == null)
                w.SkyComponents = new[] { -1.0, -1.0, -1.0, -1.0, -1.0, -1.0, -1.0, -1.0 };

            if (w.SunlightExposure == null)
                w.SunlightExposure = new[] { -1.0, -1.0 };

            var doubleResultMap = RevitBaseDal.RevitVersionHandler.GetEntityDoubleResultMap(schemaEntity);

            w.SkyComponents[0] = doubleResultMap[WindowResultKey.VSCEx];
            w.SkyComponents[1] = doubleResultMap[WindowResultKey.VSCPr];
            w.SkyComponents[2] = doubleResultMap[WindowResultKey.HSCEx];
            w.SkyComponents[3] = doubleResultMap[WindowResultKey.HSCPr];
            w.SkyComponents[4] = doubleResultMap[WindowResultKey.ADFBelowEx];
            w.SkyComponents[5] = doubleResultMap[WindowResultKey.ADFBelowPr];
            w.SkyComponents[6] = doubleResultMap[WindowResultKey.ADFUpperEx];
            w.SkyComponents[7] = doubleResultMap[WindowResultKey.ADFUpperPr];

            w.SunlightSummerExisting = (float)doubleResultMap.GetValueOrDefault(WindowResultKey.SunlightSummerExisting, -1.0);
            w.SunlightSummerProposed = (float)doubleResultMap.GetValueOrDefault(WindowResultKey.SunlightSummerProposed, -1.0);
            w.SunlightWinterExisting = (float)doubleResultMap.GetValueOrDefault(WindowResultKey.SunlightWinterExisting, -1.0);
            w.SunlightWinterProposed = (float)doubleResultMap.GetValueOrDefault(WindowResultKey.SunlightWinterProposed, -1.0);

            w.SunlightExposure[0] = (float)doubleResultMap.GetValueOrDefault(WindowResultKey.SunlightExposureEx, -1.0);
            w.SunlightExposure[1] = (float)doubleResultMap.GetValueOrDefault(WindowResultKey.SunlightExposurePr, -1.0);
        }

        /// <summary>
        /// Builds new maps that replace the stored ones, so any key not written here is dropped.
        /// FileVersion always records the current file version.
        /// </summary>
        private void WriteDetails(Window w, Entity schemaEntity)
        {
            //set string data
            var stringMap = new Dictionary<string, string>
            {
                [nameof(w.Name)] = w.Name,
                [nameof(w.FileVersion)] = Helper.GetFileVersion(),
            };

            // Storing FloorName only for overrides pairs with WrapDetails, which treats the
            // presence of the key as the override flag.
            if (w.OverrideFloorName)
                stringMap[nameof(w.FloorName)] = w.FloorName;

            //set double data
            var doubleMap = new Dictionary<string, double>
            {
                ["VSCHeightAboveFL"] = w.VSCHeightAboveFL,
                ["SpecialExposureMultiplier"] = w.SpecialExposureMultiplier,
                ["DaylightLoss"] = w.DaylightLoss,
                ["GlazingMultiplier"] = w.GlazeMulitplier,
            };

            // Linked windows have no shared parameters written, so these values go into storage
            // under the same keys WrapDetails reads.
            if (w.IsFromLinkedModel)
            {
                stringMap[nameof(w.BuildingName)] = w.BuildingName;
                stringMap[nameof(w.Description)] = w.Description;

                doubleMap[nameof(w.GlazingTransmitance)] = w.GlazingTransmitance;
                doubleMap[nameof(w.ADFOffset)] = w.ADFOffset;
                doubleMap[nameof(w.VSCOffset)] = w.VSCOffset;
                doubleMap[nameof(w.SunOffset)] = w.SunOffset;
                doubleMap[nameof(w.SEOffset)] = w.SEOffset;
            }

            //save strin data
            schemaEntity.Set<IDictionary<string, string>>("StringMap", stringMap);

            //save double data
            RevitBaseDal.RevitVersionHandler.SetEntityDoubleMap(schemaEntity, doubleMap);

            //set int data
            var integerMap = new Dictionary<string, int>
            {
                ["VSCDaylightHeightCenterOption"] = w.VSCDaylightHeightCenterOption ? 1 : 0,
                ["ExposureMultiplierType"] = w.ExposureMultiplierType,
                ["IsSecondaryGlazing"] = w.IsSecondaryGlazing ? 1 : 0,
                ["IsSeWindowCentre"] = w.IsSeWindowCentre ? 1 : 0,
                [nameof(w.FamilyWidePaneInfo)] = w.FamilyWidePaneInfo ? 1 : 0,
            };

            schemaEntity.Set<IDictionary<string, int>>("IntMap", integerMap);

            WriteCalcPointIDs(w, schemaEntity);
        }

        /// <summary>
        /// For each inner face with a group name and tag, binds a text parameter and writes
        /// "group:width:height:opening:frame". With FamilyWidePaneInfo the parameter has no In_
        /// prefix, is bound as a type parameter and is set on the window type. Otherwise it is set
        /// on the instance under SELLARIO_PaneInfo_In_n. For example, pane 2 with group A and tag
        /// (0.5, 1.2, 10, 10) writes "A:0.500:1.200:10:10".
        /// </summary>
        private void WritePaneDetails(Window win, Element element)
        {
            if (element == null) return;

            var namePrefix = $"In_";
            Element elemToWriteTo = null;

            if (win.FamilyWidePaneInfo)
            {
                namePrefix = "";

                var family = (element as FamilyInstance).Symbol.Family;
                var winTypeId = element.GetTypeId();
                // Without a valid type id there is no type element to write to, so nothing is
                // written.
                if (winTypeId == null || winTypeId == ElementId.InvalidElementId) return;

                elemToWriteTo = element.Document.GetElement(winTypeId);
            }

            var isInstance = !win.FamilyWidePaneInfo;

            var paneCount = 0;

            foreach (var info in win.Face.InnerFaces)
            {
                // Every inner face takes a pane number, as in WrapPaneDetails and
                // ClearPaneDetails, so a pane without info leaves its own number unused.
                ++paneCount;
                // Tag must be the four-double tuple set by WrapPaneDetails, as it is read with an
                // as-cast below.
                if (!string.IsNullOrWhiteSpace(info.GroupName) && info.Tag != null)
                {
                    var paramName = $"SELLARIO_PaneInfo_{namePrefix}{paneCount}";

                    // If binding fails, this pane is skipped and no error is raised.
                    var success = RevitParamHelper.BindSharedParameter(element.Document, element.Category, "ParameterType.Text", "PartO_Parameters", paramName, isInstance, true, true);

                    if (success)
                    {
                        var tag = info.Tag as Tuple<double, double, double, double>;
                        // Only width and height are fixed to three decimals; opening and frame use
                        // the default number format.
                        var paramVal = $"{info.GroupName}:{tag.Item1:F3}:{tag.Item2:F3}:{tag.Item3}:{tag.Item4}";

                        //now we want to set this to the window type so it is for all windows of this type
                        if (win.FamilyWidePaneInfo)
                        {
                            RevitParamHelper.SetParameterForElement(elemToWriteTo, paramName, paramVal); //set for type

                            // Any leftover instance value with the same pane number is cleared
                            // once the type holds the value.
                            var paneParamName = $"SELLARIO_PaneInfo_In_{paneCount}";

                            var paneParamVal = RevitParamHelper.GetParameterValueFromElement<string>(element, paneParamName, "");

                            if (!string.IsNullOrWhiteSpace(paneParamVal))
                                RevitParamHelper.SetParameterForElement(element, paneParamName, ""); //clear for instance
                        }
                        else
                            RevitParamHelper.SetParameterForElement(element, paramName, paramVal);
                    }
                }
            }
        }

        /// <summary>
        /// Reads pane parameters back onto the inner faces, by position, from the instance or, when
        /// FamilyWidePaneInfo is set, from the window type. Only faces with a non-blank value get
        /// GroupName and Tag; the others are left as they are.
        /// </summary>
        private void WrapPaneDetails(Window win, Element element)
        {
            if (element == null) return;

            var namePrefix = $"In_";

            if (win.FamilyWidePaneInfo)
            {
                namePrefix = "";

                var family = (element as FamilyInstance).Symbol.Family;
                var winTypeId = element.GetTypeId();
                if (winTypeId == null || winTypeId == ElementId.InvalidElementId) return;

                element = element.Document.GetElement(winTypeId);
            }

            var paneCount = 0;

            foreach (var info in win.Face.InnerFaces)
            {
                var paramName = $"SELLARIO_PaneInfo_{namePrefix}{++paneCount}";

                var paramVal = RevitParamHelper.GetParameterValueFromElement<string>(element, paramName, "");

                // Default pane size is a square of the face's area; for example an area of 4 gives
                // 2 by 2.
                var defaultDim = Math.Sqrt(info.Area);

                var indivPaneWidth = defaultDim;
                var indivPaneHeight = defaultDim;

                var opening = 10.0;
                var frame = 10.0;

                var group = "";

                if (!string.IsNullOrWhiteSpace(paramVal))
                {
                    var paneInfo = paramVal.Split(':');

                    // A value with fewer than five parts keeps the empty group and all defaults,
                    // but the face still gets a Tag below.
                    if (paneInfo.Length >= 5)
                    {
                        group = paneInfo[0];

                        // TryParse sets the output to 0 on failure, so each field is reset to its
                        // default afterwards.
                        if (!double.TryParse(paneInfo[1], out indivPaneWidth))
                            indivPaneWidth = defaultDim;

                        if (!double.TryParse(paneInfo[2], out indivPaneHeight))
                            indivPaneHeight = defaultDim;

                        if (!double.TryParse(paneInfo[3], out opening))
                            opening = 10.0;

                        if (!double.TryParse(paneInfo[4], out frame))
                            frame = 10.0;
                    }

                    info.GroupName = group;
                    info.Tag = new Tuple<double, double, double, double>(indivPaneWidth, indivPaneHeight, opening, frame);
                }
            }
        }


        /// <summary>
        /// Clears per-instance pane values for each inner face position; windows with type-wide
        /// pane info are left unchanged, since their values live on the type.
        /// </summary>
        public override void ClearPaneDetails(Element element, Window win)
        {
            if (element == null || win.FamilyWidePaneInfo) return;

            var paneCount = 0;

            var namePrefix = $"In_";

            foreach (var info in win.Face.InnerFaces)
            {
                var paramName = $"SELLARIO_PaneInfo_{namePrefix}{++paneCount}";

                var paramVal = RevitParamHelper.GetParameterValueFromElement<string>(element, paramName, "");

                //if not emtpy clear it
                if (!string.IsNullOrWhiteSpace(paramVal))
                    RevitParamHelper.SetParameterForElement(element, paramName, ""); //clear for instance
            }
        }
    }
}
