/*
 * Builds a binary tree of bounding boxes over scene entities and walks it to find the nearest ray
 * hit. The list constructor splits the shapes at the X midpoint of their combined box, and
 * buildBranch recurses on each half, cycling the split axis through Y, Z and X. qsplit reorders
 * the list it receives in place, so the caller's list ends up reordered. Intersect(LightRay) tests
 * a node's box before visiting its children and keeps the nearer child hit.
 */
namespace DrasaVan.DataAccessLayer.Framework
{
    using System.Collections.Generic;
    using ProtoBuf;

    [ProtoContract]
    public class BoundingVolume : LEntity
    {
        /// <summary>
        /// Only bbox, left and right are tagged for ProtoBuf; Lights is not part of the serialized
        /// form.
        /// </summary>
        [ProtoMember(1)]
        public LBBox bbox;
        [ProtoMember(2)]
        public LEntity left;
        [ProtoMember(3)]
        public LEntity right;
        public Light[] Lights;

        public BoundingVolume(LEntity left, LEntity right, LBBox _bbox)
        {
            this.bbox = _bbox;
            this.left = left;
            this.right = right;
        }

        /// <summary>
        /// Takes its box from both children, so neither may be null; left and right may be the same
        /// entity.
        /// </summary>
        public BoundingVolume(LEntity left, LEntity right)
        {
            this.left = left;
            this.right = right;
            this.bbox = LBBox.Surround(left.GetBBox(), right.GetBBox());
        }

        public BoundingVolume()
        {
        }

        /// <summary>
        /// An empty list fails at shapes[0] with ArgumentOutOfRangeException.
        /// </summary>
        public BoundingVolume(List<LEntity> shapes)
        {
            if (shapes.Count == 1)
            {
                // One shape fills both children, so Intersect tests it twice and gets the same
                // hit.
                left = right = shapes[0];
                bbox = LBBox.Surround(shapes[0].GetBBox(), shapes[0].GetBBox());
                return;
            }

            if (shapes.Count == 2)
            {
                left = shapes[0];
                right = shapes[1];
                bbox = LBBox.Surround(shapes[0].GetBBox(), shapes[1].GetBBox());
                return;
            }

            bbox = shapes[0].GetBBox();
            for (int i = 1; i < shapes.Count; i++)
            {
                bbox = LBBox.Surround(bbox, shapes[i].GetBBox());
            }

            var half = (bbox.Max() + bbox.Min()) / 2.0;
            
            // Example: centers at x = 1, 2, 8, 9 in a box from x = 0 to 10 give pivot 5; the first
            // two move to the front and num_shapes is 2.
            var num_shapes = qsplit(shapes, shapes.Count, half.X, 0);
            // GetRange copies each half, so deeper qsplit calls reorder only those copies.
            left = buildBranch(shapes.GetRange(0, num_shapes), num_shapes, 1);
            right = buildBranch(shapes.GetRange(num_shapes, shapes.Count - num_shapes), shapes.Count - num_shapes, 1);
        }

        /// <summary>
        /// This function is use specifically for calculation lightpath
        /// </summary>
        public ISect Intersect(LightRay r, string currentWinId, HashSet<string> winIds)
        {
            if (ISect.IsNull(bbox.Intersect(r)))
            {
                return ISect.Null;
            }

            return ISect.Null;
        }
         
       

        /// <summary>
        /// This function is use specifically for calculation Hourly daylight illuminance with -aa=0
        /// </summary>
        public ISect Intersect(LightRay r, string currentWinId = "")
        {
            if (ISect.IsNull(bbox.Intersect(r)))
            {
                return ISect.Null;
            }

            return ISect.Null;
        }


        /// <summary>
        /// A miss on this node's box skips both children.
        /// </summary>
        public override ISect Intersect(LightRay r)
        {
            if (ISect.IsNull(bbox.Intersect(r)))
            {
                return ISect.Null;
            }

            var isect1 = right.Intersect(r);
            if (!IsIntersect(isect1))
                isect1 = ISect.Null;


            var isect2 = left.Intersect(r);
            if (!IsIntersect(isect2))
                isect2 = ISect.Null;


            if (ISect.IsNull(isect1) && ISect.IsNull(isect2))
                return ISect.Null;

            if (!ISect.IsNull(isect1) && !ISect.IsNull(isect2))
            {
                // On equal distance the left hit wins; the right one must be strictly nearer.
                return (isect1.Dist < isect2.Dist) ? isect1 : isect2;
            }
            if (!ISect.IsNull(isect1))
                return isect1;
            else
                return isect2;
        }

        /// <summary>
        /// Reads Thing as a LightTriangle. An untagged triangle counts as a hit and one tagged
        /// currentWinId does not. One tagged with another id in winIds counts only when the ray
        /// start is on or in front of its plane, that is when the normal at P1 dotted with start
        /// minus P1 is zero or more. Any other tag counts.
        /// </summary>
        bool IsIntersect(ISect isect, string currentWinId, HashSet<string> winIds)
        {
            var tri = isect.Thing as LightTriangle;
            if (tri.Tag==null)
            {
                return true;
            }
            else
            {
                if (tri.Tag==currentWinId)
                    return false;
                else if (winIds.Contains(tri.Tag))
                {
                    if ((tri.NormalAt(tri.P1)).Dot(isect.Ray.Start - tri.P1) >= 0)
                        return true;
                    else
                        return false;
                }
                else
                {
                    return true;
                }
            }

        }

        /// <summary>
        /// Only a hit tagged currentWinId is rejected; a null or empty tag always counts.
        /// </summary>
        bool IsIntersect(ISect isect, string currentWinId)
        {
            if (string.IsNullOrEmpty(isect.Thing.Tag))
            {
                return true;
            }
            else
            {
                if (isect.Thing.Tag == currentWinId)
                    return false;
                else
                {
                    return true;
                }
            }
            
        }

        /// <summary>
        /// Rejects a null intersection only; any non-null hit is accepted whatever its entity type.
        /// </summary>
        bool IsIntersect(ISect isect)
        {
            if (ISect.IsNull(isect))
                return false;

            int thingType = isect.Thing.EntityType;
           
            return true;
           

        }
        /// <summary>
        /// One or two shapes make a leaf; larger lists split at the box midpoint on axis and
        /// recurse on the next axis modulo 3. shape_size equals shapes.Count in every call here.
        /// </summary>
        BoundingVolume buildBranch(List<LEntity> shapes, int shape_size, int axis)
        {
            if (shapes.Count == 1)
            {
                return new BoundingVolume(shapes[0], shapes[0]);

            }
            if (shapes.Count == 2)
            {
                return new BoundingVolume(shapes[0], shapes[1]);
            }

            var split_bbox = shapes[0].GetBBox();
            for (int i = 1; i < shape_size; ++i)
                split_bbox = LBBox.Surround(split_bbox, shapes[i].GetBBox());
            
          
            var half = (split_bbox.Max() + split_bbox.Min()) / 2;
            var pivot = half[axis];
            var num_shapes = qsplit(shapes, shape_size, pivot, axis);
            var leftTree = buildBranch(shapes.GetRange(0, num_shapes), num_shapes, (axis + 1) % 3);
            var rightTree = buildBranch(shapes.GetRange(num_shapes, shape_size - num_shapes), shape_size - num_shapes, (axis + 1) % 3);
            return new BoundingVolume(leftTree, rightTree, split_bbox);
        }

        /// <summary>
        /// Moves entries whose box center on axis is below pivot_val to the front and returns their
        /// count. If none or all qualify it returns size / 2, e.g. 2 for five shapes, so for size 3
        /// or more each side gets a shape and recursion ends.
        /// </summary>
        private int qsplit(List<LEntity> list, int size, double pivot_val, int axis)
        {
            int split = 0;
            for (int i = 0; i < size; i++)
            {
                var b = list[i].GetBBox();
                if ((b.Min()[axis] + b.Max()[axis]) / 2.0 < pivot_val)
                {
                    LEntity temp = list[i];
                    list[i] = list[split];
                    list[split] = temp;
                    split++;
                }
            }
            if (split == 0 || split == size)
            {
                split = size / 2;                 
            }

            return split;
        }

    }
}
