/*
 * Stores an axis-aligned rectangle as an X interval and a Y interval. It can be built from the
 * bounds of a point set or from two given intervals. Corners lists the four vertices starting at
 * (X.Min, Y.Min) and going through (X.Max, Y.Min), and ToPolygon wraps them in that order.
 */
namespace Geometry.Float
{
    public class Domain2D
    {
        private Domain1D _x;
        private Domain1D _y;

        public Domain1D X { get => _x; set => _x = value; }
        public Domain1D Y { get => _y; set => _y = value; }

        /// <summary>
        /// Each axis is bounded separately by Domain1D's Min and Max, so an empty array throws.
        /// </summary>
        public Domain2D(Point2D[] points)
        {
            X = new Domain1D(points.Select(a => a.X));
            Y = new Domain1D(points.Select(a => a.Y));
        }

        public Domain2D(Domain1D x, Domain1D y)
        {
            X = x;
            Y = y;
        }

        public Point2D[] Corners()
        {
            return new Point2D[]
            {
                new Point2D(X.Min, Y.Min),
                new Point2D(X.Max, Y.Min),
                new Point2D(X.Max, Y.Max),
                new Point2D(X.Min, Y.Max)
            };
        }

        public Polygon2D ToPolygon()
        {
            return new Polygon2D(Corners());
        }
    }
}
