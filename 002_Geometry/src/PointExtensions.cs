/*
 * Adds extension methods to ClipperLib's IntPoint. They forward to the Geo helpers for distance,
 * angle and translation, and wrap or convert the point into PFPoint or the floating-point Point2D,
 * so these operations can be called directly on a point.
 */
using ClipperLib;
using Geometry.Float;
using Utils;

namespace Geometry
{
    public static class PointExtensions
    {
        public static double Distance(this IntPoint point, IntPoint other)
        {
            return Geo.Distance(point, other);
        }

        public static PFPoint ToPFPoint(this IntPoint point)
        {
            return new PFPoint(point);
        }

        public static double AngleTo(this IntPoint point, IntPoint other)
        {
            return Geo.AngleBetween(point, other);
        }

        public static IntPoint Move(this IntPoint point, IntPoint vector)
        {
            return Geo.TranslatePoint(point, vector);
        }

        public static Point2D ToPoint2D(this IntPoint point)
        {
            return new Point2D(point.X, point.Y);
        }
    }
}
