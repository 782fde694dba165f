// Stand-in for the ClipperLib (Clipper 6) classes that DrasaVan calls (IntPoint, ClipperOffset):
// called members only; the offsetting itself is done by the Clipper2 package (Clipper2Lib).
using System.Collections.Generic;
using C2 = Clipper2Lib;

namespace ClipperLib
{
    public struct IntPoint
    {
        public long X;
        public long Y;
        public IntPoint(long x, long y) { X = x; Y = y; }
        public IntPoint(double x, double y) { X = (long)x; Y = (long)y; }
    }

    public class ClipperOffset
    {
        private readonly C2.ClipperOffset offset;

        public ClipperOffset(double miterLimit = 2.0, double arcTolerance = 0.25)
        {
            offset = new C2.ClipperOffset(miterLimit, arcTolerance);
        }

        public void AddPath(List<IntPoint> path, JoinType joinType, EndType endType)
        {
            var p = new C2.Path64(path.Count);
            foreach (var pt in path) p.Add(new C2.Point64(pt.X, pt.Y));
            offset.AddPath(p, ToJoin(joinType), ToEnd(endType));
        }

        /// <summary>Offsets the added paths by delta (integer units); solution is replaced.</summary>
        public void Execute(ref List<List<IntPoint>> solution, double delta)
        {
            var res = new C2.Paths64();
            offset.Execute(delta, res);
            solution = new List<List<IntPoint>>(res.Count);
            foreach (var p in res)
            {
                var l = new List<IntPoint>(p.Count);
                foreach (var pt in p) l.Add(new IntPoint(pt.X, pt.Y));
                solution.Add(l);
            }
        }

        private static C2.JoinType ToJoin(JoinType jt)
        {
            switch (jt)
            {
                case JoinType.jtRound: return C2.JoinType.Round;
                case JoinType.jtSquare: return C2.JoinType.Square;
                default: return C2.JoinType.Miter;
            }
        }

        private static C2.EndType ToEnd(EndType et)
        {
            switch (et)
            {
                case EndType.etClosedLine: return C2.EndType.Joined;
                case EndType.etOpenButt: return C2.EndType.Butt;
                case EndType.etOpenSquare: return C2.EndType.Square;
                case EndType.etOpenRound: return C2.EndType.Round;
                default: return C2.EndType.Polygon;
            }
        }
    }
}
