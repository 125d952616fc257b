/*
 * Forms the base for shapes stored as a mutable array of Point2D vertices. Subclasses supply the
 * geometry queries. The transforms defined here change each vertex object in place rather than
 * returning new shapes.
 */
using System.Linq;
using Utils;

namespace Geometry.Float
{
    public abstract class MultiPoint
    {
        public Point2D[] Points { get; set; }

        public abstract Line2D[] ExplodeToLines();

        public abstract Point2D CPPoint(Point2D point);

        public abstract double Distance(Point2D point);

        public abstract double Distance(Line2D line);

        public void Rotate(double angle)
        {
            Rotate(new Point2D(0, 0), angle);
        }

        /// <summary>
        /// Averages the vertices, so a shape with more vertices on one side is pulled toward that
        /// side. An empty Points array throws, as LINQ Average does.
        /// </summary>
        public Point2D Centroid()
        {
            double x = Points.Average(p => p.X);
            double y = Points.Average(p => p.Y);
            return new Point2D(x, y);
        }

        public abstract double Evaluate(Point2D point);

        /// <summary>
        /// Snaps every vertex to its closest point on the polygon's boundary by replacing the array
        /// entries with new objects.
        /// </summary>
        public void RoughProjectionPolygon(Polygon2D polygon)
        {
            for (int i = 0; i < Points.Length; i++)
            {
                Points[i] = polygon.CPPoint(Points[i]);
            }
        }

        protected Point2D[] DeepCopyPoints()
        {
            return Points.Select(p => p.DeepCopy()).ToArray();
        }

        public abstract double Length();

        public void Rotate(Point2D anchor, double angle)
        {
            foreach (var point in Points)
            {
                point.Rotate(anchor, angle);
            }
        }

        /// <summary>
        /// Mirrors across the Y axis by negating X, which also reverses the winding order of a
        /// polygon.
        /// </summary>
        public void MirrorYZ()
        {
            for (int i = 0; i < Points.Length; i++)
            {
                Points[i].X *= -1;
            }
        }

        public void Translate(Point2D vector)
        {
            for (int i = 0; i < Points.Length; i++)
            {
                Points[i].Translate(vector);
            }
        }
    }
}
