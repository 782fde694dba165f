/*
 * Bounding-volume-hierarchy container whose Trace overloads all delegate to the serialized
 * BoundingVolume. These overloads are new signatures rather than overrides. A call such as
 * Trace(ray) on a BVH-typed variable binds to the string overload, while the same call through an
 * AccelarateIntersect reference reaches the base virtual, which returns ISect.Null.
 */
using DrasaVan.DataAccessLayer.Framework.Materials;
using MathNet.Numerics;
using ProtoBuf;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure
{
    //BoundingVolume Hierarchy Data Structure
    [ProtoContract]
    public class BVH : AccelarateIntersect
    {
        #region props
        [ProtoMember(1)]
        public BoundingVolume BoundingVolume { get; set; }
        #endregion

        //Constructors
        public BVH() : base() { }


        public override void Initialize() { }

        //Intersect calculation
        public ISect Trace(LightRay ray, string currentWinId, HashSet<string> winIds)
        {
            return BoundingVolume.Intersect(ray, currentWinId, winIds);
        }
        /// <summary>
        /// currentWinId defaults to the empty string, which is also what the bool overload passes.
        /// </summary>
        public ISect Trace(LightRay ray, string currentWinId = "")
        {
            return BoundingVolume.Intersect(ray, currentWinId);
        }

        public ISect Trace(LightRay ray, bool blockAllWins)
        {
            return BoundingVolume.Intersect(ray, "");
        }
    }
}
