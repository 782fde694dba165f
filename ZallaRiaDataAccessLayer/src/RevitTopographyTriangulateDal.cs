/*
 * Triangulates topography surfaces by taking their geometry, transforming it into the current
 * coordinate space and emitting triangles from each mesh it contains; other geometry objects are
 * ignored. Every terrain element uses one shared, lazily created diffuse layer instead of any face
 * material.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using DrasaVan.DataAccessLayer.Framework.Materials;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;

using Material = Autodesk.Revit.DB.Material;
using BridaNex;
using static BridaNex.Helper;
using Mesh = Autodesk.Revit.DB.Mesh;

namespace ZallaRia.DataAccessLayer
{
    class RevitTopographyTriangulateDal : RevitTriangulateDal
    {

        protected override void Triangulate(Autodesk.Revit.DB.Element element, ElementTriangulationOptions elementTriOptions)
        {
            Autodesk.Revit.DB.Architecture.TopographySurface topographySurface = element as Autodesk.Revit.DB.Architecture.TopographySurface;
            // Geometry is read with references computed; the element is treated as a
            // TopographySurface without a null check.
            Options options = new Options();
            options.ComputeReferences = true;

            GeometryElement geometryElement = topographySurface.get_Geometry(options);
            // Brings the terrain geometry into the current transform space before any triangles
            // are taken from it.
            geometryElement = TransformGeometryElement(geometryElement);

            IEnumerator<GeometryObject> geometryObjectEnumerator = geometryElement.GetEnumerator();
            // The material is assigned once, before the first mesh, because every mesh of the
            // surface uses the same layer.
            bool firstRun = true;
            while (geometryObjectEnumerator.MoveNext())
            {
                GeometryObject geometryObject = geometryObjectEnumerator.Current;

                if (geometryObject is Mesh)
                {
                    if (firstRun)
                    {
                        SetMaterial(null, elementTriOptions);
                        firstRun = false;
                    }                 

                    GetTrianglesFromMesh((Mesh)geometryObject, elementTriOptions);
                }
            }
        }

        /// <summary>
        /// All terrain shares one "sellario_topography" layer with diffuse reflectance 0.3, created
        /// on first use; the face material is ignored.
        /// </summary>
        protected override void SetMaterial(Material faceMaterial, ElementTriangulationOptions elementTriOptions)
        {
            string layerName = "sellario_topography";

            // The first call builds and caches the layer under its name with the next shared layer
            // id; later calls reuse the cached tuple.
            if (!RevitTriangulateDal._materialsMap.TryGetValue(layerName, out elementTriOptions.LayerMaterial))
            {
                MaterialDetails materialDetails = new MaterialDetails();
                materialDetails.Material = new Diffuse(new LightVector(0.3));
                materialDetails.MaterialString = materialDetails.Material.ToString();
                materialDetails.Type = BridaNex.Helper.Material_Types.Ground_Materials;

                elementTriOptions.LayerMaterial = new Tuple<LayerMaterial, MaterialDetails>(new LayerMaterial(layerName, 0, false)
                {
                    LayerID = ++RevitTriangulateDal.lastLayerID
                }, materialDetails);

                RevitTriangulateDal._materialsMap.Add(layerName, elementTriOptions.LayerMaterial);
            }

            // Category and group name are set on every call, so the shared layer reflects the
            // latest element's category.
            elementTriOptions.LayerMaterial.Item1.Category = elementTriOptions.CategoryName;
            SetLayerMaterialGroupName(elementTriOptions);
        }
    }
}
