/*
 * Triangulates a window's solid faces, keeping every opaque face but only those transparent faces
 * whose normal matches the normal of the solid's largest face. Each kept face gets a layer
 * material through SetMaterial before its triangles are collected. When the solid has no faces and
 * the element is a family instance, each subcomponent is triangulated with its own options
 * instead. SetMaterial resolves materials through _materialsMap, so faces with the same material
 * name, or unnamed faces with the same material string, share one stored layer material tuple.
 */
using Autodesk.Revit.DB;
using DrasaVan.DataAccessLayer.Framework.Materials;
using System;
using Material = Autodesk.Revit.DB.Material;

namespace ZallaRia.DataAccessLayer
{
    /// <summary>
    /// Exposes methods used to trangulate Windows in Revit
    /// </summary>
    internal class RevitUnRegisteredWindowTriangulateDal : RevitTriangulateDal
    {
        /// <summary>
        /// Prepare a list of Triangles for a window created by Model Face creation
        /// </summary>
        /// <param name="solid">Face whose mesh is to be triangulated</param>
        /// <param name="elementTriOptions">The family metadata of an instance of the given element.</param>
        protected override void TriangulateSolidByFace(Solid solid, ElementTriangulationOptions elementTriOptions)
        {
            try
            {
                if (solid.Faces.Size == 0)
                {
                    if (elementTriOptions.Element is FamilyInstance)
                    {
                        // Each subcomponent gets a new options object that copies the parent's
                        // tag, entity type and category but not its LayerMaterial, so SetMaterial
                        // assigns that per subcomponent.
                        foreach (ElementId elementId in (elementTriOptions.Element as FamilyInstance).GetSubComponentIds())
                        {
                            Element element = hostDocument.GetElement(elementId);
                            ElementTriangulationOptions triOptions = new ElementTriangulationOptions
                            {
                                Element = element,
                                Tag = elementTriOptions.Tag,
                                EntityType = elementTriOptions.EntityType,
                                CategoryName = elementTriOptions.CategoryName
                            };
                            Triangulate(element, triOptions);
                        }
                    }
                    // Returns here even when the element is not a family instance, since there are
                    // no faces to triangulate.
                    return;
                }
                
                // biggestArea holds the normal (taken at UV.Zero) of the largest face, not an
                // area. Starting area at double.MinValue means the first face is always taken, and
                // the strict > means the first of equal faces wins: areas 2, 5, 5 give the second
                // face's normal.
                XYZ biggestArea = null;
                double area = double.MinValue;
                foreach (Face face in solid.Faces)
                {
                    if (face.Area > area)
                    {
                        area = face.Area;
                        biggestArea = face.ComputeNormal(UV.Zero);
                    }
                }

                foreach (Face roofFace in solid.Faces)
                {
                    Mesh faceMesh = null;
                    Material faceMaterial = GetFaceMaterial(roofFace);

                    // A face with any transparency is treated as glass and kept only when its
                    // normal is within 0.001 of the largest face's normal. A glass face with the
                    // reversed normal is skipped and faceMesh stays null.
                    if (faceMaterial != null && faceMaterial.Transparency > 0)
                    {
                        XYZ thisOrientation = roofFace.ComputeNormal(UV.Zero);

                        if (biggestArea != null && (thisOrientation.IsAlmostEqualTo(biggestArea, 0.001)))
                        {
                            faceMesh = roofFace.Triangulate(faceTriangulationLevelOfDetail);
                            SetMaterial(faceMaterial, elementTriOptions);
                        }
                    }
                    else
                    {
                        // Faces that are opaque or have no material are always triangulated;
                        // SetMaterial tolerates a null material through the ?. check.
                        SetMaterial(faceMaterial, elementTriOptions);
                        
                        faceMesh = roofFace.Triangulate(faceTriangulationLevelOfDetail);
                    }

                    // Skips faces left null by the glass filter and meshes with no triangles.
                    if (faceMesh != null && faceMesh.NumTriangles > 0)
                    {
                        GetTrianglesFromMesh(faceMesh, elementTriOptions);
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
        /// </summary>
        /// <param name="faceMaterial">Material to apply to solid.</param>
        /// <param name="elementTriOptions">Element metadata</param>
        protected override void SetMaterial(Material faceMaterial, ElementTriangulationOptions elementTriOptions)
        {
            string matName = string.IsNullOrWhiteSpace(faceMaterial?.Name) ? "" : faceMaterial.Name;

            // Builds a candidate layer material from the Revit material; it is replaced below if a
            // stored entry matches.
            elementTriOptions.LayerMaterial = GetMaterialFromEntity(faceMaterial, matName);

            if (string.IsNullOrWhiteSpace(matName))
            {
                //Check for a matching material. If found return a link to it.
                bool foundMatch = false;
                // For an unnamed material, the first stored entry with an identical MaterialString
                // is reused.
                foreach (var kvp in _materialsMap)
                {
                    if (kvp.Value.Item2.MaterialString == elementTriOptions.LayerMaterial.Item2.MaterialString)
                    {
                        elementTriOptions.LayerMaterial = kvp.Value;
                        foundMatch = true;
                        break;
                    }
                }

                if (foundMatch)
                {
                    // A match returns here, before SetLayerMaterialGroupName is called.
                    elementTriOptions.LayerMaterial.Item1.Category = elementTriOptions.CategoryName;
                    return;
                }

                // No match, so the candidate is stored under its own layer name.
                matName = elementTriOptions.LayerMaterial.Item1.Layername;
            }

            // The first material stored under a key is kept and later faces reuse that same tuple.
            // The Category assignment below therefore updates the shared object, and the last
            // caller's category is the one it holds.
            if (!_materialsMap.TryGetValue(matName, out var material))
            {
                _materialsMap.Add(matName, elementTriOptions.LayerMaterial);
            }
            else
                elementTriOptions.LayerMaterial = material;

            elementTriOptions.LayerMaterial.Item1.Category = elementTriOptions.CategoryName;

            SetLayerMaterialGroupName(elementTriOptions);
        }
    }
}
