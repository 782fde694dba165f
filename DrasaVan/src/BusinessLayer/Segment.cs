/*
 * Plain data holder for a segment between two 3D points, with a used flag and a triangle number.
 */
using DrasaVan.DataAccessLayer.Framework;


namespace DrasaVan.BusinessLayer
{
    public class Segment 
    {
        public Point3D P1;
        public Point3D P2;
        public bool Used;
        public int TriangleNumber;
    }
}
