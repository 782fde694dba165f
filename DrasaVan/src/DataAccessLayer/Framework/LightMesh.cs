using System.Collections.Generic;
using DrasaVan.DataAccessLayer.Framework.Materials;
using ProtoBuf;

namespace DrasaVan.DataAccessLayer.Framework
{
    /// <summary>
    /// Shared vertex, texture coordinate and material tables of the rendering triangles; each
    /// LightTriangle keeps indices into Vertices (and TextureVertices) and a key into Materials.
    /// </summary>
    [ProtoContract(AsReferenceDefault = true)]
    public class LightMesh
    {
        [ProtoMember(1)]
        public List<LightVector> Vertices = new List<LightVector>();

        [ProtoMember(2)]
        public List<LightVector> Normals = new List<LightVector>();

        [ProtoMember(3)]
        public List<LightVector> TextureVertices = new List<LightVector>();

        [ProtoMember(4)]
        public Dictionary<int, Material> Materials = new Dictionary<int, Material>();

        public LightMesh() { }

        public LightMesh(List<LightVector> vertices, List<LightVector> normals, List<LightVector> textureVertices)
        {
            Vertices = vertices ?? new List<LightVector>();
            Normals = normals ?? new List<LightVector>();
            TextureVertices = textureVertices ?? new List<LightVector>();
        }
    }
}
