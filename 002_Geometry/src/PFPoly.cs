/*
 * Base class for shapes made of consecutive segments. Nearly every query calls ExplodeToLines
 * afresh, so nothing is cached and a change to Points shows up on the next call. The queries then
 * work over that segment list: the arc-length fraction in Evaluate, closest point and distance,
 * intersections, walking a given length, and axis-aligned overlaps. Subclasses decide how vertices
 * become segments, so every result here depends on their ExplodeToLines.
 */
using ClipperLib;
using Utils;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Geometry
{
    public abstract class PFPoly : PFMultiPoint
    {
        public abstract PFPoly DeepCopyPFPoly();

        public override double Evaluate(IntPoint point)
        {
            double totalLength = Length();
            // A zero-length shape returns 0 so that the division below never divides by zero.
            if (Math.Abs(totalLength) < Geo.tolerance)
            {
                return 0;
            }

            var lines = ExplodeToLines();
            double distance = 0;
            foreach (var line in lines)
            {
                // The walk stops at the first segment within 0.01 of the point and adds the
                // straight distance from that segment's start. With segments 10 and 10 and a point
                // 4 along the second, the result is (10+4)/20 = 0.7. If no segment is that close,
                // it returns the full segment sum divided by Length().
                if (line.Distance(point) < 0.01)
                {
                    distance += Geo.Distance(line.Start(), point);
                    break;
                }

                distance += line.Length();
            }

            return distance / totalLength;
        }

        public int ClosestSegmentIndex(IntPoint point)
        {
            var lines = ExplodeToLines();
            return Geo.ClosestLineIndex(point, lines);
        }

        public abstract void Simplify();

        public IEnumerable<IntPoint> IntersectsLine(PFLine line)
        {
            var lines = ExplodeToLines();
            foreach (var pfLine in lines)
            {
                var (intersects, point) = line.Intersects(pfLine);
                if (intersects)
                {
                    yield return point;
                }
            }
        }

        public override IntPoint CPPoint(IntPoint point)
        {
            var lines = ExplodeToLines();
            // With no segments this returns a default-constructed IntPoint instead of throwing.
            if (!lines.Any()) return new IntPoint();
            // The nearest segment is chosen first and the point is projected onto it; on equal
            // distances the earliest segment wins.
            return lines.OrderBy(a => a.Distance(point)).First().CPPoint(point);
        }

        public override double Distance(IntPoint testPoint)
        {
            var lines = ExplodeToLines();
            // Min throws when there are no segments, unlike CPPoint.
            return lines.Min(line => line.Distance(testPoint));
        }

        public bool Touches(PFLine line)
        {
            var lines = ExplodeToLines();
            return lines.Any(a => a.Touches(line));
        }
        public void RemoveDuplicateVertices()
        {
            var newPoints = new List<IntPoint> { };
            for (var index = 0; index < Points.Length; index++)
            {
                var point = Points[index];
                // A vertex is dropped when Geo.SamePoint matches it with the point Points.Next
                // returns for its index; the vertices kept stay in their order.
                if (Geo.SamePoint(point, Points.Next(index)))
                    continue;
                newPoints.Add(Points[index]);
            }

            Points = newPoints.ToArray();
        }

        public override IntPoint PointOnRelativeLength(double v)
        {
            // The fraction is turned into a whole length with Math.Round, which rounds halves to
            // even: v = 0.25 on length 10 gives 2.5 and then 2.
            var absoluteLength = (int) Math.Round(v * Length());
            return PointAtAbsoluteLength(absoluteLength);
        }

        public IntPoint PointAtAbsoluteLength(int v)
        {
            double lengthWalked = 0;
            var segments = ExplodeToLines();
            foreach (var segment in segments)
            {
                var segmentLength = segment.Length();
                // The comparison is strict, so a length landing exactly on a boundary goes to the
                // next segment's start. With lengths 10 and 10 and v = 10, the second segment is
                // used with offset 0.
                if (lengthWalked + segmentLength > v)
                {
                    double lengthOnSegment = v - lengthWalked;
                    return segment.PointOnAbsoluteLength(lengthOnSegment);
                }

                lengthWalked += segmentLength;
            }

            // At or past the total length, the point lies on the last segment's line, v minus the
            // total length beyond the path's end. Throws if there are no segments.
            return segments.Last().PointOnAbsoluteLength(v - lengthWalked + segments.Last().Length());
        }

        public List<PFPolyline> IntersectLineLevel(IEnumerable<PFPoly> polys)
        {
            var polyLines = new List<PFPolyline>();
            foreach (var pfPoly in polys)
                polyLines.AddRange(IntersectLineLevel(pfPoly).Select(a => a.ToPolyline()));

            return polyLines;
        }

        public IEnumerable<PFLine> IntersectLineLevel(PFPoly other)
        {
            foreach (PFLine pfLine in this.ExplodeToLines())
                foreach (var result in other.IntersectLineLevel(pfLine))
                    yield return result;
        }

        public IEnumerable<PFLine> IntersectLineLevel(PFLine other)
        {
            foreach (var pfLine in this.ExplodeToLines())
            {
                // Item3 marks a hit, and Item1 and Item2 become the ends of the resulting PFLine.
                var result = Geo.AxisAlignedLineIntersection(pfLine, other);
                if (result.Item3)
                    yield return new PFLine(result.Item1, result.Item2);
            }
        }

        public PFLine ClosestSegment(IntPoint point)
        {
            // With no segments this returns default(PFLine) instead of throwing.
            return ExplodeToLines().OrderBy(a => a.Distance(point)).FirstOrDefault();
        }

        public override bool AxisAligned()
        {
            // All returns true for an empty segment list.
            return ExplodeToLines().All(a => a.AxisAligned());
        }

        protected PFPoly(IEnumerable<IntPoint> points)
        {
            // The sequence is copied into a new array, so later changes to the source collection
            // are not seen.
            Points = points.ToArray();
        }
    }
}
