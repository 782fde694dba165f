/*
 * Triangulates floors, ceilings and roofs face by face. When interior detection is on, horizontal
 * faces get fixed diffuse layers. TriangulateSolidByFace classifies each face by its normal and
 * stores the result in the materialName field, then calls SetFaceMaterial and
 * GetTrianglesFromMesh. The SetMaterial override reads that field to pick a cached or newly built
 * layer, and otherwise uses the base material. The roof flag set at construction stops upward roof
 * faces from being classed as floors.
 */
using Autodesk.Revit.DB;
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using System;

using Face = Autodesk.Revit.DB.Face;
using Material = Autodesk.Revit.DB.Material;
using Mesh = Autodesk.Revit.DB.Mesh;



namespace ZallaRia.DataAccessLayer
{
    class RevitCeilingFloorTriangulateDal : RevitTriangulateDal
    {
        /// <summary>
        /// When true, only downward faces can be classed; upward faces keep their normal material.
        /// </summary>
        bool isRoofType;

        /// <summary>
        /// Face classification shared between TriangulateSolidByFace, which sets it per face, and
        /// SetMaterial, which reads it; an empty string means no override.
        /// </summary>
        string materialName = string.Empty;

        /// <summary>
        /// Passed as the tolerance to IsAlmostEqualTo when testing face normals against the
        /// vertical axis; sin(1.5 degrees) is about 0.026.
        /// </summary>
        double tol = Math.Sin(Helper.ToRadian(1.5));

        public RevitCeilingFloorTriangulateDal(bool isRoof)
        {
            this.isRoofType = isRoof;
        }

        protected override void TriangulateSolidByFace(Autodesk.Revit.DB.Solid solid, ElementTriangulationOptions elementTriOptions)
        {
            try
            {
                if (solid.Faces.Size == 0)
                    return;

                // Reads the built-in structural flag with default 0; only a value of exactly 1
                // enables the normal-based classification below.
                int interiorFinish = RevitParamHelper.GetBuiltInParameterValue<int>(elementTriOptions.Element, BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL, 0) == 1 ? 1 : 0;

                foreach (Face face in solid.Faces)
                {
                    Mesh mesh = face.Triangulate(RevitTriangulateDal.faceTriangulationLevelOfDetail);
                    if (mesh == null || mesh.NumTriangles <= 0)
                        continue;

                    // The normal is sampled at the face's parameter origin only, so a curved face
                    // is classed by that single point.
                    XYZ normal = face.ComputeNormal(new UV(0, 0));

                    // Reset per face so a classification from the previous face does not leak into
                    // this one.
                    materialName = "";
                    // Detect internal ceilings / floors to assign correct diffuse values
                    if (RevitTriangulateDal._detectInteriorSurfaces && interiorFinish == 1)
                    {
                        // A normal of (0,0,-1) within the tolerance gives the ceiling layer;
                        // (0,0,1) gives the floor layer unless this is a roof.
                        if (normal.IsAlmostEqualTo(-XYZ.BasisZ, tol))
                            materialName = "sellario_ceilings";
                        else if (!isRoofType && normal.IsAlmostEqualTo(XYZ.BasisZ, tol))
                            materialName = "sellario_floors";
                    }

                    SetFaceMaterial(face, elementTriOptions);
                    GetTrianglesFromMesh(mesh, elementTriOptions);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        protected override void SetMaterial(Material faceMaterial, ElementTriangulationOptions elementTriOptions)
        {
            // The override applies only when the material map is enabled and the current face was
            // classified; otherwise the base material logic runs.
            if (RevitTriangulateDal._useMaterialMap && materialName != "")
            {
                if (!RevitTriangulateDal._materialsMap.TryGetValue(materialName, out elementTriOptions.LayerMaterial))
                {
                    MaterialDetails materialDetails = new MaterialDetails();

                    // Diffuse reflectance is 0.7 for ceilings, 0.2 for floors and 0.5 for any
                    // other name.
                    double ceilingFactor = materialName == "sellario_ceilings" ? 0.7 : materialName == "sellario_floors" ? 0.2 : 0.5;
                    materialDetails.Material = new Diffuse(new LightVector(ceilingFactor));
                    materialDetails.MaterialString = materialDetails.Material.ToString();
                    materialDetails.Type = BridaNex.Helper.Material_Types.Ground_Materials;

                    // The new layer takes the next value of the shared layer counter, so each
                    // created layer gets a distinct id.
                    elementTriOptions.LayerMaterial = new Tuple<LayerMaterial, MaterialDetails>(new LayerMaterial(materialName, 0, false)
                    {
                        LayerID = ++RevitTriangulateDal.lastLayerID
                    }, materialDetails);

                    // Cached by name, so later faces and elements with the same classification
                    // reuse this one layer.
                    RevitTriangulateDal._materialsMap.Add(materialName, elementTriOptions.LayerMaterial);
                }

                SetLayerMaterialGroupName(elementTriOptions);
            }
            else
                base.SetMaterial(faceMaterial, elementTriOptions);

            // Cached tuples are shared, so this sets the category on the same layer object every
            // user of that name holds.
            elementTriOptions.LayerMaterial.Item1.Category = elementTriOptions.CategoryName;
        }
    }
}
