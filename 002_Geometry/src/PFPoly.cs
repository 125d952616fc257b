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

        /// <summary>
        /// Returns where the point lies along the path as a fraction of total length, from 0 to 1.
        /// The first segment within 0.01 of the point is used, so on a self-touching path the
        /// earlier pass wins. A point on no segment gives 1. Example: on a 10 then 10 polyline, a
        /// point 5 into the second segment gives 15/20 = 0.75.
        /// </summary>
        public override double Evaluate(IntPoint point)
        {
            double xMax = Length();
            // A zero-length path would divide by zero, so it maps to 0.
            if (Math.Abs(xMax) < 0.00001)
            {
                return 0;
            }

            var lines = ExplodeToLines();
            double distance = 0;
            foreach (var line in lines)
            {
                if (line.Distance(point) < 0.01)
                {
                    distance += Geo.Distance(line.Start(), point);
                    break;
                }

                distance += line.Length();
            }

            return distance / xMax;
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
                var (item1, item2) = line.Intersects(pfLine);
                if (item1)
                {
                    yield return item2;
                }
            }
        }

        public override IntPoint CPPoint(IntPoint point)
        {
            var lines = ExplodeToLines();
            // An empty outline projects to (0,0).
            if (!lines.Any()) return new IntPoint();
            return lines.OrderBy(a => a.Distance(point)).First().CPPoint(point);
        }

        public override double Distance(IntPoint testPoint)
        {
            var lines = ExplodeToLines();
            // Min throws when there are no segments.
            return lines.Min(line => line.Distance(testPoint));
        }

        public bool Touches(PFLine line)
        {
            var lines = ExplodeToLines();
            return lines.Any(a => a.Touches(line));
        }
        /// <summary>
        /// Drops a vertex when it equals the next one, so a run of repeats keeps only its last
        /// copy. Whether the last vertex is compared with the first depends on Points.Next.
        /// </summary>
        public void RemoveDuplicateVertices()
        {
            var NewPoints = new List<IntPoint> { };
            for (var index = 0; index < Points.Length; index++)
            {
                var point = Points[index];
                if (Geo.SamePoint(point, Points.Next(index)))
                    continue;
                NewPoints.Add(Points[index]);
            }

            Points = NewPoints.ToArray();
        }

        public override IntPoint PointOnRelativeLength(double v)
        {
            // The length is rounded to a whole number, so positions snap to integer distances
            // along the path.
            var pointIndex = (int) Math.Round(v * Length());
            return PointAtAbsoluteLength(pointIndex);
        }

        public IntPoint PointAtAbsoluteLength(int v)
        {
            double lengthWaskD = 0;
            var explodeToSegments = ExplodeToLines();
            foreach (var segment in explodeToSegments)
            {
                var lengthSegmentFactor = segment.Length();
                // Strict comparison: a distance exactly at a segment's end goes to the start of
                // the following segment.
                if (lengthWaskD + lengthSegmentFactor > v)
                {
                    double aboLength = v - lengthWaskD;
                    return segment.PointOnAbsoluteLength(aboLength);
                }

                lengthWaskD += lengthSegmentFactor;
            }

            // At or past the total length, the point lies on the last segment's line, v minus the
            // total length beyond the path's end. Throws if there are no segments.
            return explodeToSegments.Last().PointOnAbsoluteLength(v - lengthWaskD + explodeToSegments.Last().Length());
        }

        /// <summary>
        /// Collects the axis-aligned overlaps between this shape's segments and each given shape's
        /// segments, returned as polylines.
        /// </summary>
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
                // Item3 shows whether an overlap exists; Item1 and Item2 are its ends.
                var result = Geo.AxisAlignedLineIntersection(pfLine, other);
                if (result.Item3)
                    yield return new PFLine(result.Item1, result.Item2);
            }
        }

        public PFLine ClosestSegment(IntPoint point)
        {
            return ExplodeToLines().OrderBy(a => a.Distance(point)).FirstOrDefault();
        }

        public override bool AxisAligned()
        {
            return ExplodeToLines().All(a => a.AxisAligned());
        }

        protected PFPoly(IEnumerable<IntPoint> points)
        {
            Points = points.ToArray();
        }
    }
}
