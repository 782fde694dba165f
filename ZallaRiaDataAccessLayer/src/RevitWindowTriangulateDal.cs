/*
 * Triangulates windows that carry a schema entity. IsEntityWindowType reads the entity, builds a
 * unique tag, the window normal and a thin-glass layer material, and keeps them in fields.
 * TriangulateSolidByFace relies on those fields, so IsEntityWindowType must succeed for an element
 * before its faces are triangulated. Transparent faces aligned with the window normal become
 * glazing tagged with the window tag. Other faces become frame geometry tagged with the element id
 * and, when frame detection is on, share one generic frame material. Entities of linked models are
 * loaded once in the constructor.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework.Materials;
using ZallaRia.DataAccessLayer.Wrapper;
using System;
using System.Collections.Generic;
using Material = Autodesk.Revit.DB.Material;
using static BridaNex.Helper;

namespace ZallaRia.DataAccessLayer
{
    /// <summary>
    /// Exposes methods used to trangulate Windows in Revit
    /// </summary>
    internal class RevitWindowTriangulateDal : RevitTriangulateDal
    {
        /// <summary>
        /// Set by IsEntityWindowType and read while triangulating faces; when it is null, no
        /// transparent face is kept.
        /// </summary>
        private XYZ windowNormal;
        private string winElementId;
        private Tuple<LayerMaterial, MaterialDetails> windowMaterial;
        /// <summary>
        /// Counter for glazing layer ids, advanced once per window recognised.
        /// </summary>
        public int WindowId = 100000;
        private int windowType = -6;
        private string windowTag = string.Empty;
        /// <summary>
        /// Maps each linked model id to that model's window entities, keyed by element id.
        /// </summary>
        private Dictionary<long, Dictionary<long, Entity>> entitiesMapByLinkedModel;

        public RevitWindowTriangulateDal() : base()
        {
            this.wrapper = new WrapWindow(document, winSchemaGuid);
            entitiesMapByLinkedModel = new Dictionary<long, Dictionary<long, Entity>>();

            var linkDal = new RevitLinkedEntityDal();

            // Loads each linked model's window entities once, so IsEntityWindowType does no
            // per-element loading.
            foreach (var kvp in linkedModelWindowsById)
            {
                entitiesMapByLinkedModel[kvp.Key] = linkDal.GetLinkedModelEntities(linkedWindowDS,kvp.Key);

            }
        }

        public bool IsEntityWindowType(Element element)
        {
            // Clears the id and normal first, so a failed lookup does not leave the previous
            // window's values in place.
            winElementId = null;
            windowNormal = null;
            Dictionary<long, Entity> windowEntityById = null;

            // A lookup table exists only for a linked model that has preloaded entities; for other
            // elements it stays null.
            if (entitiesMapByLinkedModel.ContainsKey(linkedModelElementId))
            {
                windowEntityById = entitiesMapByLinkedModel[linkedModelElementId];
            }

            Entity entity = GetComputableEntitySchemaEntity(element, wrapper.Schema, winSchemaGuid, linkedModelElementId, windowEntityById);
            if (entity != null && entity.IsValid() && entity.Schema != null)
            {
                #region Check if WindowId already exists

                string[] names = wrapper.WrapName(element, entity, EntityType.Window);

                var designOptionName = WrapEntity.GetDesignOptionName(element.DesignOption);

                // The tag joins the first three wrapped names and appends the design option unless
                // it is blank or "Main Model". With names A, B, C and option Opt1 the tag is
                // "A_B_C Opt1"; in the main model it is "A_B_C".
                if (string.IsNullOrWhiteSpace(designOptionName) || designOptionName == "Main Model")
                {
                    windowTag = $"{names[0]}_{names[1]}_{names[2]}";
                }
                else
                {
                    windowTag = $"{names[0]}_{names[1]}_{names[2]} {designOptionName}";
                }

                long windowId = RevitVersionHandler.GetElementIdAsLongValue(element.Id);

                // uniqueWindowIdsInGroup maps a tag to an element id. The same element seen again
                // passes, but a different element with the same tag throws and stops the
                // conversion.
                if (uniqueWindowIdsInGroup.ContainsKey(windowTag) && uniqueWindowIdsInGroup[windowTag] != windowId)
                {
                    throw new Exception("Duplicate windows with same Unique Id " + windowTag + " found.\nOnly one Window can exist with this Unique Id.\nPlease fix the issue and Convert again.");
                }
                else
                    uniqueWindowIdsInGroup[windowTag] = windowId;
                #endregion

                bool isFaceFlipped;
                windowNormal = RevitWindowHelper.GetWindowOrientation(hostDocument, element, out isFaceFlipped);

                // For a linked window, the normal is passed through the linked model's transform
                // when one is found.
                if (windowEntityById != null)
                {
                    Transform transform = GetLinkedModelTransform(element, linkedModelElementId, EntityType.Window);
                    if (transform != null)
                    {
                        windowNormal = transform.OfVector(windowNormal);
                    }
                }

                // Transmittance is computed against the window normal, and its X component feeds
                // the ThinGlass material below together with 1.52.
                DrasaVan.DataAccessLayer.Framework.LightVector lightVector = wrapper.WrapTransmittance(element, entity, new DrasaVan.DataAccessLayer.Framework.Vector(windowNormal.X, windowNormal.Y, windowNormal.Z));
                windowType = -1;

                // A missing IsSecondaryGlazing key leaves windowType at -1.
                IDictionary<string, int> intMap = entity.Get<IDictionary<string, int>>("IntMap");
                if (intMap.ContainsKey("IsSecondaryGlazing") && intMap["IsSecondaryGlazing"] == 1)
                {
                    windowType = -5;
                }

                MaterialDetails materialDetails = new MaterialDetails()
                {
                    Material = new ThinGlass(lightVector.X, 1.52),
                    Type = Helper.Material_Types.GLASS,
                    IsWindow = true,
                };
                // The " window" suffix makes this MaterialString differ from the plain string of
                // the same material.
                materialDetails.MaterialString = $"{materialDetails.Material.ToString()} window";
                materialDetails.Name = materialDetails.Type.ToString();

                // The name uses WindowId before it is incremented and LayerID uses it after. The
                // first window gets the name "GLASS100000" and LayerID 100001.
                this.windowMaterial = new Tuple<LayerMaterial, MaterialDetails>(new LayerMaterial(materialDetails.Name + WindowId.ToString(), Layer.NA) { LayerID = ++WindowId }, materialDetails);

                winElementId = RevitVersionHandler.GetElementIdAsLongValue(element.Id).ToString();

                return true;
            }
            return false;
        }

        /// <summary>
        /// Prepare a list of Triangles for a window created by Model Face creation
        /// </summary>
        /// <param name="solid">Face whose mesh is to be triangulated</param>
        /// <param name="eleTriOptions">Metadata of the element to be triangulated</param>
        protected override void TriangulateSolidByFace(Solid solid, ElementTriangulationOptions eleTriOptions)
        {
            try
            {
                if (solid.Faces.Size == 0)
                {
                    // If the element has no faces, check if this is a parameteric family whose solid geometry is the sum of all solid geometries of subcomponents
                    if (eleTriOptions.Element is FamilyInstance)
                    {
                        foreach (ElementId elementId in (eleTriOptions.Element as FamilyInstance).GetSubComponentIds())
                        {
                            Element element = hostDocument.GetElement(elementId);

                            // Unlike the parent's options, CategoryName is taken from the
                            // subcomponent's own category.
                            ElementTriangulationOptions eleOptions = new ElementTriangulationOptions
                            {
                                Element = element,
                                Tag = eleTriOptions.Tag,
                                EntityType = eleTriOptions.EntityType,
                                CategoryName = element.Category.Name
                            };

                            Triangulate(element, eleOptions);
                        }
                    }
                    return;
                }

                foreach (Face face in solid.Faces)
                {
                    Mesh faceMesh = null;


                    Material faceMaterial = GetFaceMaterial(face);

                    // The options object is changed in place for each face, so Tag, EntityType and
                    // LayerMaterial carry the values from the most recent face.
                    if (faceMaterial != null && faceMaterial.Transparency > 0)
                    {
                        XYZ thisOrientation = face.ComputeNormal(UV.Zero);
                        // Transparent faces not within 0.001 of the window normal are skipped.
                        if (windowNormal != null && thisOrientation.IsAlmostEqualTo(windowNormal, 0.001))
                        {
                            eleTriOptions.Tag = windowTag;
                            eleTriOptions.EntityType = windowType;
                            eleTriOptions.LayerMaterial = windowMaterial;
                            faceMesh = face.Triangulate(faceTriangulationLevelOfDetail);
                            // Glass uses SetNonMapMaterial instead of SetMaterial, so its material
                            // is not looked up in _materialsMap here.
                            SetNonMapMaterial(windowMaterial);
                        }
                    }
                    else
                    {
                        SetMaterial(faceMaterial, eleTriOptions);
                        if (_loadLayerEntities)
                        {
                            LoadLayerEntities(eleTriOptions, face);
                        }
                        
                        eleTriOptions.Tag = winElementId;
                        // Frame faces get -5 when the window is secondary glazing and -4
                        // otherwise; a windowType of -1 gives -4.
                        eleTriOptions.EntityType = windowType == -5
                            ? -5
                            : -4;
                        faceMesh = face.Triangulate(faceTriangulationLevelOfDetail);
                    }

                    if (faceMesh != null && faceMesh.NumTriangles > 0)
                    {
                        GetTrianglesFromMesh(faceMesh, eleTriOptions);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Set material for a list of triangles.
        /// Reasons for overriding the material setter method:
        /// -----------
        ///  Frames and mullions are materialised differently from other opaque elements. They use a generic 'dark' material
        ///
        /// </summary>
        /// <param name="faceMaterial">Material to apply to solid.</param>
        /// <param name="elementTriOptions">Metadata of the element to be triangulated</param>
        protected override void SetMaterial(Material faceMaterial, ElementTriangulationOptions elementTriOptions)
        {
            // With frame detection on, every opaque face gets "sellario_windowframe" whatever its
            // own material is. That material is created once, as a 0.7 diffuse with the next
            // lastLayerID, and then reused from _materialsMap.
            if (_detectWindowFrames)
            {
                string matName = "sellario_windowframe";

                // TryGetValue writes straight into LayerMaterial; on a miss that field holds the
                // default until the new tuple replaces it.
                if (!_materialsMap.TryGetValue(matName, out elementTriOptions.LayerMaterial))
                {
                    MaterialDetails matDetails = new MaterialDetails();
                    matDetails.Material = new Diffuse(new DrasaVan.DataAccessLayer.Framework.LightVector(0.7));
                    matDetails.MaterialString = matDetails.Material.ToString();
                    matDetails.Type = Helper.Material_Types.None;
                    elementTriOptions.LayerMaterial = new Tuple<LayerMaterial, MaterialDetails>(new LayerMaterial(matName, Layer.NA) { LayerID = ++lastLayerID }, matDetails);
                    _materialsMap.Add(matName, elementTriOptions.LayerMaterial);

                }
                SetLayerMaterialGroupName(elementTriOptions);
            }
            else
            {
                base.SetMaterial(faceMaterial, elementTriOptions);
            }

            // Runs after either branch, setting the category on a tuple that other faces may
            // share.
            elementTriOptions.LayerMaterial.Item1.Category = elementTriOptions.CategoryName;
        }

    }
}
