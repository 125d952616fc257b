/*
 * Static helpers for double-precision Point2D and Polygon2D geometry. Angles come from
 * GenericUtils, points are de-duplicated within an epsilon, and an axis-aligned rectangle is built
 * from two opposite corners. Union, intersection and JI convert polygons to PFPolygon, hand them
 * to Geo or ClipIntersection, and convert the results back to Polygon2D.
 */
using ClipperLib;
using Utils;

namespace Geometry.Float
{
    public static class GeoFloat
    {
        /// <summary>
        /// Shared epsilon that the rectangle finders use for duplicate points, the concave-corner
        /// angle threshold and degenerate edges.
        /// </summary>
        public const double tolerance = 0.00001;

        public static double Angle(Point2D p1, Point2D p2, Point2D p3)
        {
            return GenericUtils.Angle(p1.X, p1.Y, p2.X, p2.Y, p3.X, p3.Y);
        }

        public static double AngleBetweenPositive(Point2D a, Point2D b)
        {
            double angle = GenericUtils.AngleBetween(a.X, a.Y, b.X, b.Y);
            // A negative angle is shifted by one full turn, so -π/2 becomes 3π/2; callers such as
            // CircularDomain can then compare it on a 0 to 2π circle.
            if (angle < 0)
            {
                angle += (Math.PI * 2);
            }

            return angle;
        }

        public static Polygon2D AxisAlignedRectangleFromCornerPoints(Point2D a, Point2D b)
        {
            // Corners go a, (b.X, a.Y), b, (a.X, b.Y); for a=(0,0) and b=(2,1) that is (0,0),
            // (2,0), (2,1), (0,1).
            return new Polygon2D(
                new[] {
                    a,
                    new Point2D(b.X, a.Y),
                    b,
                    new Point2D(a.X, b.Y)
                }
                );
        }

        public static IEnumerable<Polygon2D> Union(IEnumerable<Polygon2D> polygons)
        {
            var clipPolygons = polygons.Select(a => new PFPolygon(a.ToClipperPolygon()));
            return Geo.Union(clipPolygons).Select(a => new Polygon2D(a.Points.Select(a => a.ToPoint2D())));
        }

        public static IEnumerable<Polygon2D> Intersection(Polygon2D a, Polygon2D b)
        {
            PFPolygon aP = a.ToPFPolygon();
            PFPolygon bP = b.ToPFPolygon();
            return aP.ClipIntersection(bP).Select(a => a.ToPolygon2D());
        }

        public static IList<Point2D> RemoveDuplicatePoints(List<Point2D> points, double epsilon)
        {
            // The first point is always kept, and each later point is kept only if no point
            // already kept is within epsilon of it. This compares against the whole kept list, not
            // just the previous point, so it is quadratic. An empty input gives an empty list.
            List<Point2D> kept = new List<Point2D>();
            if (points.Count > 0)
            {
                kept.Add(points[0]);
            }

            for (int i = 1; i < points.Count; i++)
            {
                if (!kept.Any(a => a.AlmostEquals(points[i], epsilon)))
                {
                    kept.Add(points[i]);
                }
            }
            return kept;
        }


        public static double AnglePoint(Point2D[] points, int i)
        {
            // Gives the angle at vertex i, formed with the neighbours that Common.Prev and
            // Common.Next return.
            return GeoFloat.Angle(points[i], Utils.Common.Prev<Point2D>(points, i), Utils.Common.Next<Point2D>(points, i));
        }

        public static double JI(Polygon2D a, Polygon2D b)
        {
            PFPolygon aP = a.ToPFPolygon();
            PFPolygon bP = b.ToPFPolygon();
            return Geo.JI(aP, bP);
        }
    }
}
