using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ZallaRia.DataAccessLayer
{
    /// <summary>
    /// Compares two Revit points within Revit's own tolerance, as Point3DEqualityComparer does for
    /// the calculation's points.
    /// </summary>
    public class XYZEqualityComparer : IEqualityComparer<XYZ>
    {
        public bool Equals(XYZ p1, XYZ p2)
        {
            return p1.IsAlmostEqualTo(p2);
        }

        public int GetHashCode(XYZ obj)
        {
            // Points equal within a tolerance cannot be hashed apart, so every point goes to Equals.
            return 0;
        }
    }
}
