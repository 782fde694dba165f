/*
 * Carries one element's triangulation state between methods: the source element, its category
 * name, the chosen layer material, and a buffer for three triangle vertices.
 */
using Autodesk.Revit.DB;
using DrasaVan.DataAccessLayer.Framework.Materials;
using DrasaVan.DataAccessLayer.Framework;
using System;

namespace ZallaRia.DataAccessLayer
{
    class ElementTriangulationOptions
    {

        public string Tag = string.Empty;


        public string CategoryName = string.Empty;

        public Element Element;

        public int EntityType = -2;

        public Tuple<LayerMaterial, MaterialDetails> LayerMaterial;

        public LightVector[] TriangleVertices = new LightVector[3];

    }
}
