/*
 * Provides the shared base for multi-segment shapes whose boundary comes from ExplodeToLines.
 * Closest point, distance and parametric position are all worked out by checking each segment in
 * the order ExplodeToLines returns them. Subclasses define how the points form segments, along
 * with copying and simplifying.
 */
using ClipperLib;
using System;
using System.Collections.Generic;
using System.Linq;
using Utils;

namespace Geometry.Float
{
    
    public abstract class Poly : MultiPoint
    {

        public abstract Poly DeepCopyPoly();

        public abstract void Simplify();

        protected Poly(IEnumerable<Point2D> points)
        {
            Points = points.ToArray();
        }

        /// <summary>
        /// Keeps a vertex only if it is not Same as the vertex Common.Next gives for its index, so
        /// a run of equal vertices collapses to its last member.
        /// </summary>
        public void RemoveDuplicateVertices()
        {
            var newPoints = new List<Point2D>();
            for (var i = 0; i < Points.Length; i++)
            {
                if (!Points[i].Same(Common.Next(Points, i)))
                {
                    newPoints.Add(Points[i]);
                }
            }
            Points = newPoints.ToArray();
        }

        public override Point2D CPPoint(Point2D point)
        {
            var segments = ExplodeToLines();
            if (!segments.Any())
            {
                // Returns null when there are no segments, so callers must handle a missing
                // closest point.
                return null;
            }

            var closest = segments.OrderBy(s => s.Distance(point)).First();
            return closest.CPPoint(point);
        }

        public override double Distance(Point2D point)
        {
            var segments = ExplodeToLines();
            return segments.Min(s => s.Distance(point));
        }

        public override double Distance(Line2D line)
        {
            return ExplodeToLines().Min(s => s.Distance(line));
        }


        /// <summary>
        /// Finds the fraction of the perimeter walked, in segment order, before reaching point. For
        /// example, a 10 by 10 square starting at (0,0) and going counter-clockwise has a perimeter
        /// of 40; (10,5) lies on the second segment, so 10 + 5 = 15 and the result is 0.375. A
        /// point not within 0.01 of any segment collects every segment's length.
        /// </summary>
        public override double Evaluate(Point2D point)
        {
            var totalLength = Length();
            if (Math.Abs(totalLength) < GeoFloat.tolerance)
            {
                return 0;
            }

            var segments = ExplodeToLines();
            double lengthSoFar = 0;
            foreach (var segment in segments)
            {
                var dist = segment.Distance(point);
                if (dist < 0.01)
                {
                    lengthSoFar += segment.Start().Distance(point);
                    break;
                }

                lengthSoFar += segment.Length();
            }

            return lengthSoFar / totalLength;
        }

        protected bool CornerPoint(int i)
        {
            // A vertex counts as a corner unless its angle equals π, which marks a straight
            // continuation.
            var angle = GeoFloat.AnglePoint(Points, i);
            return !Common.EqualDoubles(Math.PI, angle);
        }

        public double Distance(Poly b)
        {
            var lines = ExplodeToLines();
            var otherLines = b.ExplodeToLines();
            // When either shape has no segments, the loop never runs and double.MaxValue is
            // returned.
            double minimum = double.MaxValue;
            for (int i = 0; i < lines.Length; i++)
            {
                for (int j = 0; j < otherLines.Length; j++)
                {
                    minimum = Math.Min(minimum, lines[i].Distance(otherLines[j]));
                }
            }

            return minimum;
        }

        public double Distance(IEnumerable<Poly> polys)
        {
            // Takes the smallest distance to any of the polys. An empty sequence throws, as LINQ
            // Min does.
            return polys.Min(Distance);
        }
    }
}
