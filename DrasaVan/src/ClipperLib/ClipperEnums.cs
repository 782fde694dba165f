/*
 * Enumerations choosing a clipping operation, polygon fill rule, subject or clip role, and offset
 * join and end styles, plus internal Direction and EdgeSide values.
 */
namespace ClipperLib
{
    public enum ClipType { ctIntersection = 0, ctUnion = 1, ctDifference = 2, ctXor = 3 }

    internal enum Direction { dRightToLeft = 0, dLeftToRight = 1 }

    internal enum EdgeSide { esLeft = 0, esRight = 1 }

    public enum EndType { etClosedPolygon = 0, etClosedLine = 1, etOpenButt = 2, etOpenSquare = 3, etOpenRound = 4 }

    public enum JoinType { jtSquare = 0, jtRound = 1, jtMiter = 2 }

    public enum PolyFillType { pftEvenOdd = 0, pftNonZero = 1, pftPositive = 2, pftNegative = 3 }

    public enum PolyType { ptSubject = 0, ptClip = 1 }
}
