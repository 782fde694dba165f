/*
 * Groups the results of one mesh conversion: a LightMesh, its triangle entities, a string array of
 * materials and a list of paired triangle lists, all set by the constructor, plus a
 * BackFaceTriangles list that the constructor leaves null.
 */
using System;
using System.Collections.Generic;
using DrasaVan.DataAccessLayer.Framework;

namespace DrasaVan.BusinessLayer
{
    internal class MeshDetails
    {
        public MeshDetails(LightMesh mesh, List<LEntity> triangles, string[] materials, List<Tuple<List<LEntity>, List<LEntity>>> frontAndBackFaceTriangles)
        {
            this.Mesh = mesh;
            this.Triangles = triangles;
            this.Materials = materials;
            this.FrontAndBackFaceTriangles = frontAndBackFaceTriangles;
        }

        public LightMesh Mesh;

        public List<LEntity> Triangles;

        public string[] Materials;

        public List<LEntity> BackFaceTriangles;
        /// <summary>
        /// Each tuple pairs two triangle lists and is stored as passed, without checking or
        /// copying.
        /// </summary>
        public List<Tuple<List<LEntity>, List<LEntity>>> FrontAndBackFaceTriangles;
    }
}
