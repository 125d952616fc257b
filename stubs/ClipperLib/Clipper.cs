// Replacement for the old ClipperLib C# API (IntPoint, Clipper, PolyType, ClipType, PolyFillType,
// JoinType): only the members the geometry library calls, handing the work on to Clipper2.
using C2 = Clipper2Lib;

namespace ClipperLib;

public struct IntPoint : IEquatable<IntPoint>
{
    public long X;
    public long Y;

    public IntPoint(long x, long y)
    {
        X = x;
        Y = y;
    }

    public bool Equals(IntPoint other) => X == other.X && Y == other.Y;

    public override bool Equals(object obj) => obj is IntPoint other && Equals(other);

    public override int GetHashCode() => (X.GetHashCode() * 397) ^ Y.GetHashCode();

    public override string ToString() => $"({X},{Y})";
}

public enum PolyType { ptSubject, ptClip }

public enum ClipType { ctIntersection, ctUnion, ctDifference }

public enum PolyFillType { pftEvenOdd, pftNonZero }

public enum JoinType { jtMiter }

public class Clipper
{
    readonly C2.Clipper64 clipper = new() { PreserveCollinear = false };

    public void AddPolygon(List<IntPoint> polygon, PolyType polyType)
    {
        if (polyType == PolyType.ptSubject)
            clipper.AddSubject(ToPath(polygon));
        else
            clipper.AddClip(ToPath(polygon));
    }

    public void AddPolygons(List<List<IntPoint>> polygons, PolyType polyType)
    {
        foreach (var polygon in polygons)
            AddPolygon(polygon, polyType);
    }

    /// <summary>
    /// Both fill types are even-odd, the old library's default.
    /// </summary>
    public bool Execute(ClipType clipType, List<List<IntPoint>> solution) =>
        Execute(clipType, solution, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);

    /// <summary>
    /// Clipper2 takes one fill rule for both sets; the subject's is used.
    /// </summary>
    public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType, PolyFillType clipFillType)
    {
        var result = new C2.Paths64();
        var fillRule = subjFillType == PolyFillType.pftNonZero ? C2.FillRule.NonZero : C2.FillRule.EvenOdd;
        var ok = clipper.Execute(ToClipType(clipType), fillRule, result);
        solution.Clear();
        solution.AddRange(result.Select(FromPath));
        return ok;
    }

    /// <summary>
    /// Signed area, positive for a counter-clockwise polygon.
    /// </summary>
    public static double Area(List<IntPoint> polygon) => C2.Clipper.Area(ToPath(polygon));

    public static List<List<IntPoint>> OffsetPolygons(List<List<IntPoint>> polygons, double delta, JoinType joinType)
    {
        var paths = new C2.Paths64(polygons.Select(ToPath));
        var result = C2.Clipper.InflatePaths(paths, delta, C2.JoinType.Miter, C2.EndType.Polygon, 2.0);
        return result.Select(FromPath).ToList();
    }

    static C2.ClipType ToClipType(ClipType clipType) => clipType switch
    {
        ClipType.ctIntersection => C2.ClipType.Intersection,
        ClipType.ctUnion => C2.ClipType.Union,
        _ => C2.ClipType.Difference
    };

    static C2.Path64 ToPath(List<IntPoint> polygon) => new(polygon.Select(p => new C2.Point64(p.X, p.Y)));

    static List<IntPoint> FromPath(C2.Path64 path) => path.Select(p => new IntPoint(p.X, p.Y)).ToList();
}
