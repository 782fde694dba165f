/*
 * Octree that splits a bounding box into eight equal children until few items remain, storing
 * shapes only in leaves and marking empty children with NullOctree. Trace visits a branch's
 * children in the order the ray crosses them, starting from the octant holding the start point,
 * and returns the first hit a child reports, so leaves report only hits inside their own box. A
 * leaf intersects all its shapes and keeps its nearest hit; if the tree reports nothing, ground
 * and sun intersection decides.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure
{
    /// <summary>
    /// ProtoInclude lets empty children round-trip as NullOctree.
    /// </summary>
    [ProtoBuf.ProtoContract,ProtoBuf.ProtoInclude(129,typeof(NullOctree))]
    public class Octree : AccelarateIntersect
    {
        [ProtoBuf.ProtoMember(3)]
        public Octree[] spatial;

        /// <summary>
        /// True for an inner node that uses spatial; false for a leaf that uses Shapes.
        /// </summary>
        [ProtoBuf.ProtoMember(1,IsRequired=true)]
        public bool isBranch=true;
        private const int MAX_LEVELS = 44;
        private const int MAX_ITEMS = 8;
        private double TOLERANCE = Entity.Tolerance;
        protected Octree() { }


        /// <summary>
        /// With null items no subdivision is built; otherwise building starts at level 0, with
        /// dimension as the minimum child width on X.
        /// </summary>
        public Octree(LBBox bb, List<LEntity> items, double dimension)
        {
            BoundingBox = bb;
            if (items == null) return;
            Construct(items, 0, dimension);
        }

        //only used within the itself Construct() function when it initializes each of its 8 sub roots
        private Octree(LBBox bb)
        {
            BoundingBox = bb;
        }


        #region FirstHit Information: for Shadow Ray
        public override ISect TraceFirst(LightRay ray, LightVector pStart, string currentWinId, HashSet<string> winIds)
        {
            return base.TraceFirst(ray, pStart, currentWinId, winIds);
        }
        public override ISect TraceFirst(LightRay ray)
        {
            return base.TraceFirst(ray);
        }
        #endregion


        public override ISect Trace(LightRay r, bool intersectSun = false, bool intersectGround = true, bool renderbackfacedWin = true, bool renderbackface = true, string currentWindowId = "-1"/*ignored*/)
        {
            // Starts the recursion as a first call with nearest-hit leaves; a null or Null result
            // falls through to ground and sun.
            var sect = Trace(r, LightVector.Zero, true,false);
            if (!ISect.IsNull(sect))
            {
                return sect;
            }
            return IntersectGroundAndSuns(r, intersectGround, intersectSun);            
        }
       
        public ISect Trace(LightRay r, LightVector pStart, bool isFirstCall, bool firstHit)
        {
            ISect sect = null;
            if (isBranch)
            {
                if (isFirstCall)
                {
                    pStart = r.Start;
                    isFirstCall = false;
                }
                // Bit i of the octant is set when the start lies at or above the box centre on
                // axis i; BoundingBox[i] and [i + 3] are the min and max. Example: box 0..10 on
                // each axis and pStart (7,2,6) set bits 1 and 4, octant 5.
                int octant = 0; LightVector entryPoint; int i = 3;
                while (i-- > 0) { if (pStart[i] >= (BoundingBox[i] + BoundingBox[i + 3]) * 0.5) octant |= 1 << i; }

                entryPoint = pStart;
                while (true)
                {
                    if (!(spatial[octant] is NullOctree))
                    {
                        pStart = entryPoint;
                        sect = spatial[octant].Trace(r, pStart, false, firstHit);
                        if (!ISect.IsNull(sect))
                        {
                            return sect;
                        }
                    }
                    // Exit parameter per axis from r.Start: the outer face when the ray moves away
                    // from the centre within this octant, otherwise the centre plane. The axis
                    // with the smallest value is then chosen, ties going to the later axis.
                    var axis = 2; var tExit = new double[3];
                    int j = 3; while (j-- > 0)
                    {
                        var isUpper = ((octant >> j) & 1) != 0;
                        tExit[j] = ((r.Dir[j] < 0) ^ isUpper
                                    ? BoundingBox[j + (isUpper ? 1 : 0) * 3]
                                    : (BoundingBox[j] + BoundingBox[j + 3]) * 0.5) - r.Start[j];
                        tExit[j] /= r.Dir[j];
                        axis = tExit[j] < tExit[axis] ? j : axis;
                    }
                    axis = (tExit[0] < tExit[1] && tExit[0] < tExit[2]) ? 0 : (tExit[1] < tExit[2]) ? 1 : 2;
                    // An exit through an outer face leaves this node and ends the loop with null;
                    // otherwise the ray enters the neighbouring octant across the centre plane.
                    // Example: octant 0, direction (1,1,1), exits (3,5,4) give axis 0, octant 1
                    // and entry at t = 3.
                    if (((octant >> axis) & 1) != 0 ^ r.Dir[axis] < 0) break;
                    entryPoint = r.Start + r.Dir * tExit[axis];
                    octant ^= 1 << axis;
                }
            }
            else
            {
                var distance = double.MaxValue;
                ISect result = ISect.Null;
                // Each shape is intersected with a new ray from r.Start; with firstHit the first
                // hit of any shape is returned as is.
                foreach(var shape in Shapes)
                {
                    sect = shape.Intersect(new LightRay(r.Start, r.Dir,LightRay.Epsilon));
                    if (!ISect.IsNull(sect))
                    {
                        if (firstHit)
                        {
                            return sect;
                        }
                        if (sect.Dist < distance)
                        {
                            // Only hits inside this leaf's box widened by Entity.Tolerance are
                            // kept, leaving hits elsewhere to the node that holds them, so a far
                            // hit cannot be returned before a nearer one in an octant visited
                            // later.
                            var tol = TOLERANCE;
                            if(BoundingBox.Extends[0].X - sect.Position.X <= tol
                                &&
                                sect.Position.X - BoundingBox.Extends[1].X <= tol
                                &&
                                BoundingBox.Extends[0].Y - sect.Position.Y <= tol
                                &&
                                sect.Position.Y - BoundingBox.Extends[1].Y <= tol
                                &&
                                BoundingBox.Extends[0].Z - sect.Position.Z <= tol
                                &&
                                sect.Position.Z - BoundingBox.Extends[1].Z <= tol)
                            {
                                result = sect;
                                distance = sect.Dist;
                            }
                        }
                    }
                }
                return result;
            }
            return null;
        }

        private Octree Construct(List<LEntity> items, int level, double dimension)
        { 
            // A node branches while it has more than 8 items and its level is below 43, so
            // children given level 44 always become leaves.
            isBranch = items.Count > 8 && level < 43;
            if (isBranch)
            {
                spatial = new Octree[8]; var subDim = (BoundingBox.Max() - BoundingBox.Min())*0.5;
                // Child i takes the upper half on axis k when bit k of i is set; bbcenter is the
                // child's minimum corner and bbextends its half-size, so BoxOverlap receives the
                // true centre.
                int i = spatial.Length; var cnt = 0; while (i-- > 0)
                {
                    LBBox bb = new LBBox();
                    bb.Extends = new LightVector[]{ LightVector.Zero, LightVector.Zero };
                    var list = new List<LEntity>();
                    for (int k = 0; k < 3; k++)
                    {
                        bb[k] = BoundingBox[k] + subDim[k] * ((i >> k) & 1);
                        bb[k + 3] = bb[k] + subDim[k];
                    }
                    var bbcenter = new LightVector(bb[0], bb[1], bb[2]);
                    var bbextends = new LightVector((bb[3] - bb[0])*0.5, (bb[4] - bb[1])*0.5, (bb[5] - bb[2])*0.5);
                    int itmscnt = items.Count;
                    while (itmscnt-- > 0)
                    {
                        if (items[itmscnt].BoxOverlap(
                            bbcenter + bbextends, bbextends,intersect
                            )) list.Add(items[itmscnt]);
                    }

                    // cnt counts children, from 7 down to 0, that received every item; once more
                    // than one has, or a child is narrower than dimension on X, that child is
                    // built as a leaf. Example: 20 items all spanning the centre: child 7 gets all
                    // (cnt 1, next level), child 6 gets all (cnt 2) and becomes a leaf.
                    cnt += (list.Count == items.Count) ? 1 : 0;
                    int _level = cnt > 1 || bb[3] - bb[0] < dimension ? 44 : level + 1;
                    // Children with no overlapping item become NullOctree, which Trace skips.
                    spatial[i] = list.Count > 0 ? new Octree(bb).Construct(list, _level, dimension) : new NullOctree();
                }
            }
            else
            {
                Shapes = items.ToArray();
            }
            return this;
        }
    }

    /// <summary>
    /// Marker for an empty child; it holds no shapes and Trace never descends into it.
    /// </summary>
    [ProtoBuf.ProtoContract]
    public class NullOctree : Octree
    {
        public NullOctree() { }        
    }
}
