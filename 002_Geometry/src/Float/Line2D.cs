/*
 * Models a two-point segment that measures distances to points and to other segments, projects
 * points onto itself and finds crossings. Most queries start from CPPoint, the clamped projection:
 * Distance, Evaluate and the segment-to-segment Distance are built on it. Extend, SwapOrder and
 * AlignWithPolygon change the shared Points array in place, so other holders of those Point2D
 * objects see the change. CreateConnectivitGraph merges endpoints that lie within a tolerance of
 * each other and builds an undirected graph with one edge per segment.
 */
using System.Collections.Generic;
using Utils;
using System;
using System.Linq;
using System.Runtime;
using Utils.Graph;

namespace Geometry.Float
{
    public class Line2D : MultiPoint
    {
        public Line2D(Point2D a, Point2D b)
        {
            Points = new [] { a, b };
        }

        public Line2D(Point2D point, Point2D vector, double length)
        {
            // The second point lies at distance length along vector's direction, e.g. point (0,0),
            // vector (3,4), length 10: factor 2, giving (6,8).
            var vectorLength = vector.Length();
            var factor = length / vectorLength;
            var b = new Point2D(point.X + vector.X * factor, point.Y + vector.Y * factor);
            Points = new []
            {
                point,
                b
            };
        }
        
        public Point2D Start()
        {
            return Points[0];
        }

        public Point2D End()
        {
            return Points[1];
        }

        public override Line2D[] ExplodeToLines()
        {
            return new[]
            {
                this
            };
        }

        public override Point2D CPPoint(Point2D point)
        {
            var p1 = Points.First();
            var p2 = Points.Last();

            var dx = p2.X - p1.X;
            var dy = p2.Y - p1.Y;

            if (dx == 0 && dy == 0)
            {
                return p1;
            }

            // t is the projection parameter along the segment, 0 at the start and 1 at the end;
            // clamping it below keeps the result on the segment. For example, p1 (0,0), p2 (10,0)
            // and point (15,3) give t = 1.5, so p2 is returned.
            var t = ((point.X - p1.X) * dx + (point.Y - p1.Y) * dy) / (dx * dx + dy * dy);

            if (t < 0)
            {
                return new Point2D(p1.X, p1.Y);
            }

            if (t > 1)
            {
                return new Point2D(p2.X, p2.Y);
            }

            return new Point2D(p1.X + t * dx, p1.Y + t * dy);
        }

        public override double Distance(Point2D point)
        {
            var cpPoint = CPPoint(point);
            return point.Distance(cpPoint);
        }

        public override double Evaluate(Point2D point)
        {
            var cpPoint = CPPoint(point);
            return Start().Distance(cpPoint) / Length();
        }

        public Line2D DeepCopy()
        {
            return new Line2D(Points[0].DeepCopy(), Points[1].DeepCopy());
        }

        public override double Length()
        {
            return GenericUtils.Distance(Points[0].X, Points[0].Y, Points[1].X, Points[1].Y);
        }

        /// <summary>
        /// Positive lengths push each end outward along the direction of the segment, and negative
        /// lengths pull it inward. The start offset is negated because the start moves against the
        /// direction.
        /// </summary>
        public void Extend(
            double lengthStart, double lengthEnd)
        {
            var v = ToVector();
            var a = v.DeepCopy();
            a.ScaleToAbsoluteLength(-lengthStart);
            Points[0].Translate(a);
            var b = v.DeepCopy();
            b.ScaleToAbsoluteLength(lengthEnd);
            Points[1].Translate(b);
        }

        public Point2D ToVector()
        {
            return new Point2D(DeltaX(), DeltaY());
        }

        double DeltaY()
        {
            return Points[1].Y - Points[0].Y;
        }

        public double DeltaX()
        {
            return Points[1].X - Points[0].X;
        }
        
        public Domain1D DomainX()
        {
            return new Domain1D(Points.Select(p => p.X));
        }

        public Domain1D DomainY()
        {
            return new Domain1D(Points.Select(p => p.Y));
        }

        /// <summary>
        /// Orders the endpoints so that Start comes first along the polygon's parametrisation. A
        /// copy shortened by 10 at each end is compared when the line is longer than 22, which
        /// leaves at least 2 units; for example, 30 shrinks to 10. Only this line's points are
        /// reordered, not moved.
        /// </summary>
        public void AlignWithPolygon(Polygon2D polygon)
        {
            var copy = DeepCopy();
            if (Length() > 22)
            {
                copy.Extend(-10, -10);
            }

            var cpStart = polygon.CPPoint(copy.Start());
            var startEvaluation = polygon.Evaluate(cpStart);

            var cpEnd = polygon.CPPoint(copy.End());
            var endEvaluation = polygon.Evaluate(cpEnd);

            if (startEvaluation <= endEvaluation) return;
            SwapOrder();
        }

        void SwapOrder()
        {
            Utils.Common.SwapValues(Points, 0, 1);
        }

        public static UndirectedGraph<Point2D, Edge> CreateConnectivitGraph(
            IList<Line2D> lines, double tolerance)
        {
            // Points are clustered greedily in input order. The first point seen in a cluster
            // becomes its vertex, and later points within tolerance of any kept point are dropped.
            var allPoints = lines.SelectMany(l => l.Points);
            var points = new List<Point2D>();
            foreach (var possibleNewPoint in allPoints)
            {
                if (points.Any(p => p.IsWithinDistance(possibleNewPoint, tolerance))) continue;
                points.Add(possibleNewPoint);
            }

            var edges = new List<Edge>();
            foreach (var line in lines)
            {
                // Each endpoint was either kept or dropped for being near a kept point, so
                // FindIndex always finds a vertex here. A segment shorter than tolerance can map
                // both ends to one vertex.
                var a = points.FindIndex(p => p.IsWithinDistance(line.Start(), tolerance));
                var b = points.FindIndex(p => p.IsWithinDistance(line.End(), tolerance));
                edges.Add(new Edge(a, b));
            }
            return new UndirectedGraph<Point2D, Edge>(points, edges);
        }

        /// <summary>
        /// Returns the smallest endpoint-to-segment distance, checked in both directions, or zero
        /// when the segments cross.
        /// </summary>
        public override double Distance(Line2D line)
        {
            if (Intersects(line).Any()) return 0;
            var d1 = Points.Min(p => line.Distance(p));
            var d2 = line.Points.Min(p => Distance(p));
            return Math.Min(d1, d2);
        }

        internal IEnumerable<Point2D> Intersects(Line2D other)
        {
            var a1 = Points[0];
            var a2 = Points[1];
            var b1 = other.Points[0];
            var b2 = other.Points[1];
            // This is the cross product of the two direction vectors. It is zero for parallel or
            // collinear segments, which then yield no point even when they overlap.
            double denominator = ((a1.X - a2.X) * (b1.Y - b2.Y)) - ((a1.Y - a2.Y) * (b1.X - b2.X));
            if (denominator == 0)
            {
                yield break;
            }

            double ta = (((a1.X - b1.X) * (b1.Y - b2.Y)) - ((a1.Y - b1.Y) * (b1.X - b2.X))) / denominator;
            double tb = -(((a1.X - a2.X) * (a1.Y - b1.Y)) - ((a1.Y - a2.Y) * (a1.X - b1.X))) / denominator;

            // Both parameters must lie in [0,1] inclusive, so segments that only touch at an
            // endpoint still count as crossing.
            if (0 <= ta && ta <= 1 && 0 <= tb && tb <= 1)
            {
                double intersectionX = a1.X + ta * (a2.X - a1.X);
                double intersectionY = a1.Y + ta * (a2.Y - a1.Y);
                yield return new Point2D
                {
                    X = intersectionX,
                    Y = intersectionY
                };
            }
        }

        /// <summary>
        /// Checks whether the X or Y extent is within tolerance of zero, meaning the segment is
        /// vertical or horizontal.
        /// </summary>
        internal bool IsAxisAligned(double tolerance)
        {
            return Utils.Common.AlmostEqualsZero(DeltaX(), tolerance) ||
                   Utils.Common.AlmostEqualsZero(DeltaY(), tolerance);
        }

        public bool IsPoint(double tolerance)
        {
            return Length() < tolerance;
        }

        internal Domain1D DomainXX()
        {
            return new Domain1D(Points.Select(p => p.X));
        }

        internal Domain1D DomainYY()
        {
            return new Domain1D(Points.Select(p => p.Y));
        }
    }
}
