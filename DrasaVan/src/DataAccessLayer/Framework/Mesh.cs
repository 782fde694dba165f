using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace DrasaVan.DataAccessLayer.Framework
{
    /// <summary>
    /// A surface split into quads for facade and room grid calculations. Vertices are shared by
    /// the quads, which hold indices into them; results sit on the vertices (vertex based
    /// calculation) or on the quads.
    /// </summary>
    [ProtoContract(AsReferenceDefault = true)]
    public class Mesh : Entity
    {
        [ProtoMember(1)]
        public List<Vertex> Vertices { get; set; } = new List<Vertex>();

        [ProtoMember(2)]
        public List<Quad> Quads { get; set; } = new List<Quad>();

        [ProtoMember(3)]
        public double SurfaceArea { get; set; }

        [ProtoMember(4)]
        public string Name { get; set; }

        /// <summary>Outline the mesh was built from.</summary>
        [ProtoMember(5)]
        public Face Boundary { get; set; }

        [ProtoMember(6)]
        public ID MaterialId { get; set; }

        /// <summary>True when Id.SerializableId holds the index of a picked face of a solid.</summary>
        [ProtoMember(7)]
        public bool? SubFaceIdExist { get; set; }

        /// <summary>Number of the mesh among the meshes made from one host element.</summary>
        [ProtoMember(8)]
        public int SubEntityId { get; set; }

        [ProtoMember(9)]
        public double QuadLength { get; set; }

        [ProtoMember(10)]
        public bool VertexBased { get; set; }

        /// <summary>
        /// The colour of the entity the mesh was made from (Color.Empty: by layer), which the facade
        /// panes give back after highlighting a facade read from its file.
        /// </summary>
        [ProtoMember(11)]
        private int EntityColor
        {
            get { return Color.IsEmpty ? 0 : Color.ToArgb(); }
            set { Color = value == 0 ? System.Drawing.Color.Empty : System.Drawing.Color.FromArgb(value); }
        }

        /// <summary>
        /// The normals the calculation uses: one per vertex for a vertex based mesh, else one per
        /// quad.
        /// </summary>
        public List<LightVector> GetCalcNormals()
        {
            if (VertexBased)
                return Vertices.Select(v => v.Normal).ToList();
            return Quads.Select(q => q.Face.Normal.ToLightVector()).ToList();
        }
    }
}
