/*
 * Builds bounding boxes, turns any curve into a polyline, and splits curve segments against
 * collinear cutter segments. SegmentBasedDifference uses the private helpers DistanceToLine and
 * Fraction, which read only X and Y, to find which part of each segment a cutter covers. It then
 * uses At to rebuild those parts as line pieces.
 */
using Rhino.Geometry;

namespace RhinoUtils
{
    public static class RhinoGeometry
    {
        public static Plane XYPlane => Plane.WorldXY;

        /// <summary>
        /// Starting from BoundingBox.Empty means an empty sequence yields that empty box.
        /// </summary>
        public static BoundingBox CreateBoundingBox(IEnumerable<GeometryBase> geometries) =>
            geometries.Aggregate(BoundingBox.Empty, (box, g) => BoundingBox.Union(box, g.GetBoundingBox(true)));

        /// <summary>
        /// The curve's own polyline, or 33 points along a curve that is not one.
        /// </summary>
        public static Polyline ToPolyline(Curve curve) =>
            curve.TryGetPolyline(out var polyline) ? polyline : new Polyline(Enumerable.Range(0, 33).Select(i => curve.PointAtNormalizedLength(i / 32.0)));

        /// <summary>
        /// Splits the segments of the curves where cutter segments lie on them: Item1 holds the
        /// pieces no cutter covers, joined again, Item2 the covered pieces one by one.
        /// </summary>
        public static Tuple<IEnumerable<Curve>, IEnumerable<Curve>> SegmentBasedDifference(IEnumerable<Curve> curves, IEnumerable<Curve> cutters)
        {
            // The tolerance is the active document's absolute model tolerance, so every
            // collinearity and length test here is in model units.
            var tolerance = Extensions.Tolerance;
            var cutterSegments = cutters.SelectMany(c => c.SafeDuplicateSegments()).ToList();
            var left = new List<Curve>();
            var covered = new List<Curve>();
            foreach (var segment in curves.SelectMany(c => c.SafeDuplicateSegments()))
            {
                var (a, b) = (segment.PointAtStart, segment.PointAtEnd);
                var length = a.DistanceTo(b);
                // The stretches of this segment, as fractions of it, that a collinear cutter covers.
                var spans = cutterSegments
                    .Where(c => DistanceToLine(a, b, c.PointAtStart) < tolerance && DistanceToLine(a, b, c.PointAtEnd) < tolerance)
                    .Select(c => (Fraction(a, b, c.PointAtStart), Fraction(a, b, c.PointAtEnd)))
                    .Select(s => (Math.Max(0, Math.Min(s.Item1, s.Item2)), Math.Min(1, Math.Max(s.Item1, s.Item2))))
                    .Where(s => (s.Item2 - s.Item1) * length > tolerance)
                    .OrderBy(s => s.Item1).ToList();
                // Walks the sorted spans, with at marking how far the segment is covered so far,
                // so overlapping spans never produce a left piece. For example, spans (0.2, 0.5)
                // and (0.4, 0.8) on a segment 10 long give left 0 to 2, covered 2 to 5 and 5 to 8,
                // then left 8 to 10.
                var at = 0.0;
                foreach (var (from, to) in spans)
                {
                    // A span ending at or before at lies inside stretches already covered.
                    if (to <= at)
                        continue;
                    if ((from - at) * length > tolerance)
                        left.Add(new LineCurve(At(a, b, at), At(a, b, from)));
                    covered.Add(new LineCurve(At(a, b, Math.Max(at, from)), At(a, b, to)));
                    at = to;
                }
                if ((1 - at) * length > tolerance)
                    left.Add(new LineCurve(At(a, b, at), b));
            }
            return Tuple.Create<IEnumerable<Curve>, IEnumerable<Curve>>(Curve.JoinCurves(left), covered);
        }

        static Point3d At(Point3d a, Point3d b, double t) => a + (b - a) * t;

        /// <summary>
        /// Perpendicular distance from p to the infinite line through a and b: the 2D cross product
        /// divided by the segment's length.
        /// </summary>
        static double DistanceToLine(Point3d a, Point3d b, Point3d p)
        {
            var (d, v) = (b - a, p - a);
            return Math.Abs(d.X * v.Y - d.Y * v.X) / Math.Sqrt(d.X * d.X + d.Y * d.Y);
        }

        /// <summary>
        /// Position of p projected onto the line, where 0 is at a and 1 is at b; for a = (0,0), b =
        /// (10,0) and p = (4,3), the result is 0.4.
        /// </summary>
        static double Fraction(Point3d a, Point3d b, Point3d p)
        {
            var (d, v) = (b - a, p - a);
            return (v.X * d.X + v.Y * d.Y) / (d.X * d.X + d.Y * d.Y);
        }
    }
}
