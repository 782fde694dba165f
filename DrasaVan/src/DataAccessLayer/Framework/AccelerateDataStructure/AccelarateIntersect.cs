/*
 * Base container for the scene that answers ray queries. It holds the shapes, lights, a pair of
 * ground triangles, the sun, the camera and the sky colour. Both IsVisibile overloads first test a
 * cached occluder and then call the virtual Trace. The base versions of Trace and TraceFirst
 * return ISect.Null, so visibility queries on the base class alone report visible unless the
 * cached object is hit. IntersectGroundAndSuns lets a container test the ground and the sun, which
 * sit outside the Shapes array.
 */
using DrasaVan.DataAccessLayer.Framework.Cameras;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;


namespace DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure
{
    //special classes designed for high quality ray-tarcing trace rendering
    //AccelarateIntersect is base and abstraction class for all container classes. All subsequent intersect acceleration data structures must extend this class.
    [ProtoContract]
    [ProtoInclude(127, typeof(Grid))]
    [ProtoInclude(128, typeof(Octree))]
    public class AccelarateIntersect : LEntity
    {
        /// <summary>
        /// Stored as references, so an entity that appears more than once keeps a single identity
        /// through serialization.
        /// </summary>
        [ProtoMember(1, AsReference = true)]
        public LEntity[] Shapes { get; set; }
        /// <summary>
        /// Lights, Ground, Sun, Camera and SkyColor carry no ProtoMember, so protobuf serialization
        /// does not write them.
        /// </summary>
        public Light[] Lights { get; set; }
        public LightTriangle[] Ground { get; set; }
        public DirectionalLight Sun { get; set; }
        protected Intersection intersect = new Intersection();
        public Camera Camera { get; set; }
        public LightVector SkyColor { get; set; }

        //intersection logic stuffs
        //skip/homgenise an intersection type when tracing. useful for trace, shadow, visiblility....
        public static int EntityTypeToBeIgnored = -7;

        //Constructors
        public AccelarateIntersect() : base() { }

        //logic
        public virtual void Initialize() { }


        /// <summary>
        /// Moves a ray that starts outside the scene box onto the box's entry point. The inside
        /// test is inclusive, so a start lying on a face stays where it is. If the ray misses the
        /// box, its start is left unchanged. The ray is modified in place.
        /// </summary>
        public void SetRayStartWithinSceneBB(LightRay ray)
        {
            LightVector min = BoundingBox.Min();
            LightVector max = BoundingBox.Max();
            if (ray.Start.X >= min.X && ray.Start.X <= max.X &&
            ray.Start.Y >= min.Y && ray.Start.Y <= max.Y &&
            ray.Start.Z >= min.Z && ray.Start.Z <= max.Z)
                return;
            ISect sect = BoundingBox.Intersect(ray);
            if (!ISect.IsNull(sect))
                ray.Start = sect.Position;
        }
        /// <summary>
        /// A hit anywhere on the cached object counts as occlusion, with no distance comparison,
        /// and sect then holds that hit. Otherwise the full trace runs with the sun off and the
        /// ground on. The ray is visible when nothing is hit, or when the first hit is objToTest
        /// itself.
        /// </summary>
        public bool IsVisibile(LightRay ray, LEntity objToTest, LEntity cachedObj, bool renderBackface, out ISect sect)
        {
            if (cachedObj != null)
            {
                sect = cachedObj.Intersect(ray);
                if (!ISect.IsNull(sect))
                    return false;
            }

            sect = Trace(ray, intersectSun: false, intersectGround: true, renderbackfacedWin: true, renderbackface: renderBackface, currentWindowId: "-1");
            if (ISect.IsNull(sect))
                return true;
            if (sect.Thing == objToTest)
                return true;


            // Object is occluded
            return false;
        }
        /// <summary>
        /// This variant has no target object, so any hit by the trace means occlusion, and back
        /// faces are always included.
        /// </summary>
        public bool IsVisibile(LightRay ray, LEntity cachedObj, out ISect sect)
        {
            if (cachedObj != null)
            {
                sect = cachedObj.Intersect(ray);
                if (!ISect.IsNull(sect))
                    return false;
            }
            sect = Trace(ray, intersectSun: false, intersectGround: true, renderbackfacedWin: true, renderbackface: true, currentWindowId: "-1");
            if (ISect.IsNull(sect))
                return true;
            // Object is occluded
            return false;
        }
        /// <summary>
        /// The ground is tested only for rays pointing downward (Dir.Z &lt; 0), and Ground must
        /// hold at least two triangles. When that test runs, the result of the second triangle is
        /// returned even if it misses, so a downward ray never reaches the sun test.
        /// </summary>
        protected ISect IntersectGroundAndSuns(LightRay ray, bool intersectGround, bool intersectSuns)
        {
            //Check Ground
            if (intersectGround)
            {
                if (Ground != null && ray.Dir.Z < 0)
                {
                    ISect grndDist = Ground[0].Intersect(ray);
                    if (!ISect.IsNull(grndDist)) return grndDist;

                    return Ground[1].Intersect(ray);
                }
            }
            //Check Sun
            if (intersectSuns)
            {
                // The sun is tested through its Shape, and only when a Sun is set.
                if (Sun != null)
                {
                    return Sun.Shape.Intersect(ray);
                }
            }
            return ISect.Null;
        }
        /// <summary>
        /// Default implementations that find nothing; containers replace them with real traversal.
        /// </summary>
        public virtual ISect TraceFirst(LightRay ray, LightVector pStart, string currentWinId, HashSet<string> winIds) { return ISect.Null; }
        public virtual ISect TraceFirst(LightRay ray) { return ISect.Null; }
        public virtual ISect Trace(LightRay ray, bool intersectSun = false, bool intersectGround = true, bool renderbackfacedWin = true, bool renderbackface = true, string currentWindowId = "-1") { return ISect.Null; }
    }
}
