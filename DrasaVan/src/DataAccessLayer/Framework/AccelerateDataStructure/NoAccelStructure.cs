/*
 * Tests a ray against every shape in turn, keeps the closest hit, and falls back to ground and sun
 * intersection when nothing is hit.
 */
using System.Linq;

namespace DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure
{
    public class NoAccelStructure : AccelarateIntersect
    {
        public NoAccelStructure(LEntity [] shapes)
        {
            this.Shapes = shapes;
        }

        public override ISect Trace(LightRay ray, bool intersectSun = false, bool intersectGround = true, bool renderbackfacedWin = true, bool renderbackface = true, string currentWindowId = "-1")
        {
            // Starts at double.MaxValue so the first hit always replaces it; the strict comparison
            // keeps the earlier shape on ties.
            var tValue = double.MaxValue;
            ISect result = null;
            foreach (var shape in Shapes)
            {
                
                var sect = shape.Intersect(ray);
                if (!ISect.IsNull( sect))
                {
                    if (sect.Dist < tValue)
                    {
                        tValue = sect.Dist;
                        result = sect;
                    }
                }
            }
            // Only a miss on every shape reaches ground and sun; the other flags are not used.
            if (result==null)
            {
                return IntersectGroundAndSuns(ray, intersectGround, intersectSun);
            }
            return result;
        }
    }
}
