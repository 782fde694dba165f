/*
 * Triangulates each face of a solid at level of detail 0, the coarsest Face.Triangulate setting.
 * Faces whose mesh is null or empty are skipped. Each remaining face is given its material and
 * then its triangles.
 */
using Autodesk.Revit.DB;
using DrasaVan.DataAccessLayer.Framework.Materials;
using DrasaVan.DataAccessLayer.Framework;
using System;

using Material = Autodesk.Revit.DB.Material;
using Face = Autodesk.Revit.DB.Face;
using BridaNex;
using static BridaNex.Helper;
using Mesh = Autodesk.Revit.DB.Mesh;

namespace ZallaRia.DataAccessLayer
{
    class RevitLowDetailTriangulateDal : RevitTriangulateDal
    {
        protected override void TriangulateSolidByFace(Solid solid, ElementTriangulationOptions elementTriOptions)
        {
            try
            {
                // A solid with no faces produces nothing.
                if (solid.Faces.Size == 0)
                    return;

                foreach (Face face in solid.Faces)
                {
                    //here lod used is 0 instead of a custom value
                    Mesh mesh = face.Triangulate(0);  
                    if (mesh == null || mesh.NumTriangles <= 0)
                        continue;

                    SetFaceMaterial(face, elementTriOptions);
                    GetTrianglesFromMesh(mesh, elementTriOptions);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
