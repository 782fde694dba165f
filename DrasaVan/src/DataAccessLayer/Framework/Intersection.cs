/*
 * Records where a ray meets an entity: the constructor derives Position as Ray.Start + Ray.Dir *
 * Dist, while Normal and Material are looked up from Thing each time they are read. ISectUV also
 * carries a UV hit vector.
 */
namespace DrasaVan.DataAccessLayer.Framework
{
    public class ISect
    {
        /// <summary>
        /// Never assigned, so it holds null and IsNull(ISect.Null) is true.
        /// </summary>
        public static readonly ISect Null;

        public LightVector Position;
        public LightVector Normal => Thing.NormalAt(Position);

        public LEntity Thing;
        public DataAccessLayer.Framework.Materials.Material Material => Thing.Material;

        public LightRay Ray;
        public double Dist;

        public ISect() { }
        public ISect(LEntity thing, LightRay ray, double dist)
        {
            Thing = thing;
            Ray = ray;
            Dist = dist;
            Position = Ray.Start + Ray.Dir * Dist;
        }

        public static bool IsNull(ISect sect) { return sect == null;  }
    }

    public class ISectUV : ISect
    {
        public LightVector UVHit;
        public ISectUV(LEntity thing, LightRay ray, double dist, LightVector uv)
            : base(thing, ray, dist)
        {
            UVHit = uv;
        }

    }
}
