using DrasaVan.DataAccessLayer.Framework.Materials;
using ProtoBuf;
using System.ComponentModel;

namespace DrasaVan.DataAccessLayer.Framework
{
    [ProtoContract(AsReferenceDefault = true)]
    [ProtoInclude(116, typeof(LightTriangle))]
    [ProtoInclude(130, typeof(DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure.AccelarateIntersect))]
    public class LEntity
    {
        /// <summary>
        /// Kinds of entity by their EntityType code: Invalid is skipped by tracing, WindowWall is
        /// a window frame, and VirtualSurface and above are openings (window glass).
        /// </summary>
        public enum ECategory { Grid = -9, Invalid = -7, WindowWall = -4, VirtualSurface = -1 }

        /// <summary>EntityType codes of imported geometry.</summary>
        public enum EntityClass { EC_SKYPATCH = -12, EC_EXTERN = -2, EC_WINDOW = -1 }

        [ProtoMember(3)]
        public LBBox BoundingBox;
        [ProtoMember(4)]
        public string Tag;
        [ProtoMember(6, AsReference = true)]
        public LightMesh Mesh;
        [ProtoMember(7)]
        public int MaterialIndex;

        /// <summary>
        /// Needs Mesh set and MaterialIndex within its material list.
        /// </summary>
        public Material Material { get { return this.Mesh.Materials[MaterialIndex]; } }

        /// <summary>
        /// -2 is omitted when serializing; on read it is restored only by a constructor that sets
        /// it, as LightTriangle's do.
        /// </summary>
        [ProtoMember(14)]
        [DefaultValue(-2)]
        public int EntityType;
        /// <summary>
        /// Base entity answers zero, null or a miss for every query; subclasses supply real
        /// geometry.
        /// </summary>
        public virtual LightVector NormalAt(LightVector pos) { return LightVector.Zero; }
        public virtual LightVector TangentAt(LightVector pos) { return LightVector.Zero; }
        public virtual LBBox GetBBox() { return null; }
        public virtual ISect Intersect(LightRay r) { return ISect.Null; }
        public virtual double Area() { return 0; }
        public virtual LightVector Sample(double u1, double u2) { return (LightVector.Zero); }
        public virtual bool BoxOverlap(LightVector boxcenter, LightVector boxhalfsize, Intersection intersect) { return false; }
    }
}
