using System;
using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using Newtonsoft.Json.Linq;
using Utils;

namespace Geometry
{
    // This Geometry library uses integers instead of floats.
    // The reason for this, is to get around floating point imprecision issues,
    // which allows for making comparisons between vectors and points without having to check for tolerances,
    // and it allows us to stay as close as possible to the Clipper library.
    // The idea is to multiply every float by a factor of 1000, to get the precision of millimeters.
    // Meaning, given an input number, we will scale by a factor of 1000, and floor the result.

    // For instance:
    // Suppose we are working in the unit of meters.
    // If we want a resolution of 10mm = 0.01m, we would multiply by a factor of 100 to get 1m.
    // For resolution 1mm = 0.001m, we would multiply by a factor of 1000 to get 1m.
    // Hence, !!!for resolution D, we should have a scaling factor = round(1.0/D)!!! (where D is given in the same unit as the rest of the code)

    // When doing this though, we must be aware that the dimensions of the scaling factors have become different dimensions.
    // We have now a 2x2x2 transformation between pairs of doubles and IntPoints:
    // Double -> Integer of type long
    // Double -> Double
    // Double -> Integer of type double
    // For this reason, we should separate the functions between these pairs.
    public static class Geo
    {
        public static IntPoint origin = new IntPoint(0, 0);

        public static IntPoint unitY = new IntPoint(0, 1); // note, concept of "up" is that of +Y

        public const double tolerance = 0.00001;

        public const double scaleFactor = 1000;

        public const double scaleFactorSquared = 1000 * 1000;

        public static bool PointInCollection(IEnumerable<IntPoint> pts, IntPoint point)
        {
            foreach (var p in pts)
            {
                if (Geo.SamePoint(p, point))
                {
                    return true;
                }
            }
            return false;
        }

        public static double JI(PFPolygon boundaryA, PFPolygon boundaryB)
        {
            var inter = boundaryA.ClipIntersection(boundaryB).Sum(_x => _x.Area());
            var union = Geo.Union(new PFPolygon[] { boundaryA, boundaryB }).Sum(_x => _x.Area());
            // Jaccard index, intersection area over union area. Two identical squares give 1 and
            // disjoint shapes give 0. If both areas are zero, this divides 0 by 0 and gives NaN.
            return inter / union;
        }

        public static bool BBIntersection(IReadOnlyList<PFBoundingBox> bbs)
        {
            for (int a = 0; a < bbs.Count; a++)
            {
                for (int b = a + 1; b < bbs.Count; b++)
                {
                    if (bbs[a].Overlaps(bbs[b]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // given an intpoint, find all the indices within the collection of points that are the same as the given intpoint
        public static IEnumerable<int> MatchingPointIndexes(IntPoint intPoint, IReadOnlyList<IntPoint> points)
        {
            for (int i = 0; i < points.Count; i++)
            {
                if (SamePoint(intPoint, points[i]))
                {
                    yield return i;
                }
            }
        }

        public static List<PFLine> SplitLinesWithPoints(IEnumerable<PFLine> lines, IEnumerable<IntPoint> points)
        {
            List<PFLine> d = new List<PFLine>();
            foreach (PFLine line in lines)
            {
                d.AddRange(line.SplitWithPoints(points));
            }
            return d;
        }

        public static List<PFLine> SplitLinesWithEachOther(IReadOnlyList<PFLine> lines)
        {
            List<PFLine> d = new List<PFLine>();
            for (int a = 0; a < lines.Count; a++)
            {
                // Removes only the line's own index; another line with the same geometry stays in
                // the list and still splits it.
                IEnumerable<PFLine> otherLines = lines.Where((b, c) => c != a);
                d.AddRange(lines[a].SplitWithLines(otherLines));
            }
            return d;
        }

        public static IEnumerable<PFLine> RemoveDuplicates(IReadOnlyList<PFLine> lines)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                bool lastCopy = true;
                for (int j = i + 1; j < lines.Count; j++)
                {
                    if (lines[i].SameReversed(lines[j]))
                    {
                        lastCopy = false;
                        break;
                    }
                }
                if (lastCopy)
                {
                    yield return lines[i];
                }
            }
        }

        public static IntPoint CPLines(IEnumerable<PFLine> lines, IntPoint point)
        {
            // Projects the point onto each line and keeps the nearest projection. With no lines,
            // FirstOrDefault returns a default IntPoint at (0,0).
            return lines.Select(line => line.CPPoint(point)).OrderBy(x => PointExtensions.Distance(x, point)).FirstOrDefault();
        }

        public static IntPoint ClosestPoint(IntPoint point, IList<IntPoint> points)
        {
            // Throws on an empty list, because ClosestPointIndex then returns 0.
            return points[ClosestPointIndex(point, points)];
        }

        public static int ClosestPointIndex(IntPoint point, IList<IntPoint> points)
        {
            // Returns 0 when the list is empty. On ties the first index wins, because the test
            // uses strict less-than.
            int closest = 0;
            double d = double.MaxValue;
            for (int i = 0; i < points.Count; i++)
            {
                var dd = Distance(point, points[i]);
                if (dd < d)
                {
                    d = dd;
                    closest = i;
                }
            }
            return closest;
        }

        public static PFLine ClosestLine(IntPoint point, ICollection<PFLine> lines)
        {
            // Returns null when the collection is empty.
            return lines.OrderBy(line => line.Distance(point)).FirstOrDefault();
        }

        // this algorithm is slow: k**2
        public static List<PFPolyline> RandomlyJoinLines(List<PFLine> lines)
        {
            List<PFPolyline> polylines = new List<PFPolyline>();

            HashSet<int> consumed = new HashSet<int>();

            // Greedy single pass: each remaining line is tested once against the current chain's
            // two ends in index order. A line that would only fit after a later line has been
            // attached is not joined and starts its own polyline.
            for (int i = 0; i < lines.Count; i++)
            {
                if (!consumed.Contains(i))
                {
                    List<IntPoint> line = new List<IntPoint>(lines[i].Points.ToList());
                    consumed.Add(i);

                    for (int j = i + 1; j < lines.Count; j++)
                    {
                        if (!consumed.Contains(j))
                        {
                            // Only the far endpoint of a matched line is added. The shared
                            // endpoint is already the chain's end, so adding it too would repeat a
                            // point.
                            if (Geo.SamePoint(line.First(), lines[j].Points.First()))
                            {
                                line.Insert(0, lines[j].Points.Last());
                                consumed.Add(j);
                            }
                            else if (Geo.SamePoint(line.First(), lines[j].Points.Last()))
                            {
                                line.Insert(0, lines[j].Points.First());
                                consumed.Add(j);
                            }
                            else if (Geo.SamePoint(line.Last(), lines[j].Points.First()))
                            {
                                line.Add(lines[j].Points.Last());
                                consumed.Add(j);
                            }
                            else if (Geo.SamePoint(line.Last(), lines[j].Points.Last()))
                            {
                                line.Add(lines[j].Points.First());
                                consumed.Add(j);
                            }
                        }
                    }

                    polylines.Add(new PFPolyline(line));
                }
            }

            return polylines;
        }

        public static PFPolygon RectangleTwoPoint(IntPoint pointA, IntPoint pointC)
        {
            PFBoundingBox bb = new PFBoundingBox(pointA, pointC);
            return bb.ToPolygon();
        }

        public static IntPoint TranslatePoint(IntPoint point, IntPoint vector)
        {
            return new IntPoint(point.X + vector.X, point.Y + vector.Y);
        }

        public static IntPoint TranslatePoint(IntPoint point, IntPoint vector, double length)
        {
            var scaled = ScaleVectorToAbsoluteLength(vector, length);
            return TranslatePoint(point, scaled);
        }

        public static IntPoint VectorTwoPoint(IntPoint pointA, IntPoint pointB)
        {
            return new IntPoint(pointB.X - pointA.X, pointB.Y - pointA.Y);
        }

        public static double CPDistanceLines(IEnumerable<PFLine> lines, IntPoint point)
        {
            // MinIfAny is used so that an empty line set does not throw.
            return lines.MinIfAny(line => line.Distance(point));
        }

        internal static IEnumerable<IntPoint> SortByDistance(List<IntPoint> points, IntPoint point)
        {
            return points.OrderBy(x => Distance(x, point));
        }

        public static IntPoint ScaleVector(IntPoint vector, double scaleFactor)
        {
            return new IntPoint(ScaleVector(vector.X, scaleFactor), ScaleVector(vector.Y, scaleFactor));
        }

        private static long ScaleVector(long original, double scaleFactor)
        {
            // Rounds to the nearest value rather than truncating, so 3 * 0.5 = 1.5 becomes 2.
            // Math.Round's default midpoint rule applies.
            return (long)Math.Round(original * scaleFactor, 0);
        }

        public static IntPoint ScaleVectorToAbsoluteLength(IntPoint vector, double absLength)
        {
            var len = VectorLength(vector);
            // A zero-length vector has no direction, so it is returned unchanged rather than
            // dividing by zero.
            if (len.EqualDoubles(0))
            {
                return vector;
            }
            // Example: the vector (3000,4000) has length 5000. With absLength 1000 the factor is
            // 0.2, giving (600,800).
            var scaleFactor = absLength / len;
            return ScaleVector(vector, scaleFactor);
        }

        public static double VectorLength(IntPoint vector)
        {
            return Distance(origin, vector);
        }

        public static IEnumerable<PFLine> KeepLongLines(IEnumerable<PFLine> lines, int minLength)
        {
            foreach (var line in lines)
            {
                if (line.Length() >= minLength)
                {
                    yield return line;
                }
            }
        }

        public static List<List<IntPoint>> PolygonsToIntPoints(IEnumerable<PFPolygon> polygons)
        {
            return polygons.Select(x => x.Points.ToList()).ToList();
        }

        public static IEnumerable<PFPolygon> IntPointListsToPolygons(IList<List<IntPoint>> points)
        {
            return points.Select(x => new PFPolygon(x));
        }

        public static IEnumerable<PFPolygon> Union(IEnumerable<PFPolygon> polygons)
        {
            // A single polygon goes back as it is, with no orientation change and no Clipper pass.
            if (polygons.Count() == 1)
            {
                return polygons;
            }

            // first, make them all counterclockwise
            var polys = polygons.ToList();
            // MakeCCW changes the caller's polygons in place. ToList copies the references, not
            // the polygons.
            polys.ForEach(_poly => _poly.MakeCCW());

            // create an intpoint path
            Clipper clipper = new Clipper();
            var path = PolygonsToIntPoints(polys);
            clipper.AddPolygons(path, PolyType.ptSubject);

            // perform the addition operation
            // maintaining a list of the combined polygons
            List<List<IntPoint>> combined = new List<List<IntPoint>>();
            // NonZero fill with every path counterclockwise means any covered area is filled, so
            // overlapping inputs merge into one outline.
            clipper.Execute(ClipType.ctUnion, combined, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

            // return the result as a pfpolygon
            return IntPointListsToPolygons(combined);
        }

        // Clipper will automatically round the result to integers (casting them to long will do just that).
        // Here we want to round to the nearest integer, not just truncate any other decimals

        public static IntPoint ScalePoint(IntPoint point, IntPoint anchor, double scaleFactorX, double scaleFactorY)
        {
            var x = point.X - anchor.X;
            var y = point.Y - anchor.Y;
            var xS = ScaleVector(x, scaleFactorX);
            var yS = ScaleVector(y, scaleFactorY);
            var absoluteX = anchor.X + xS;
            var absoluteY = anchor.Y + yS;
            return new IntPoint(absoluteX, absoluteY);
        }

        public static IntPoint SnapToGrid(IntPoint point, long snappingDistance)
        {
            // Each coordinate is snapped to a multiple of snappingDistance by NearestValue.
            var x = point.X.NearestValue(snappingDistance);
            var y = point.Y.NearestValue(snappingDistance);
            return new IntPoint(x, y);
        }

        public static IntPoint ScalePoint(IntPoint point, IntPoint anchor, double scaleFactorX, double scaleFactorY, long snappingDistance)
        {
            return SnapToGrid(ScalePoint(point, anchor, scaleFactorX, scaleFactorY), snappingDistance);
        }

        public static IntPoint RotatePoint(IntPoint anchor, IntPoint toRotate, double angleInRadians)
        {
            // Standard 2D rotation about the anchor, counterclockwise for positive angles.
            // Example: rotating (0,1) about the origin by pi/2 gives (-1,0).
            var x = ((Math.Cos(angleInRadians) * (toRotate.X - anchor.X)) - (Math.Sin(angleInRadians) * (toRotate.Y - anchor.Y)) + anchor.X).ToRoundedLong(); // new x coordinate, rounding because we are working with integers
            var y = ((Math.Sin(angleInRadians) * (toRotate.X - anchor.X)) + (Math.Cos(angleInRadians) * (toRotate.Y - anchor.Y)) + anchor.Y).ToRoundedLong(); // new y coordinate
            return new IntPoint(x, y);
        }

        public static PFPolygon RectangleFromCenter(IntPoint point, int halfWidth)
        {
            IntPoint ptA = new IntPoint(point.X - halfWidth, point.Y - halfWidth);
            IntPoint ptC = new IntPoint(point.X + halfWidth, point.Y + halfWidth);
            return RectangleTwoPoint(ptA, ptC);
        }

        // creates a box with width 2 x the param width, centered on the points
        public static IEnumerable<PFPolygon> CreateSquares(IEnumerable<IntPoint> points, int halfWidth)
        {
            foreach (var intPoint in points)
            {
                yield return RectangleFromCenter(intPoint, halfWidth);
            }
        }

        public static List<PFLine> PolylinesToLines(IEnumerable<PFPolyline> polylines)
        {
            List<PFLine> lines = new List<PFLine>();
            foreach (var polyline in polylines)
            {
                lines.AddRange(polyline.ExplodeToLines());
            }
            return lines;
        }

        // vector to an orthogonal rotation defined in the same way as Rhino:
        // rotation 0 is a vector facing up the y axis
        // rotation 1 is a vector facing in the -x direction
        // rotation 2 is a vector facing down the y axis
        // rotation 3 is a vector facing along the x axis
        // The values for these ints are not special, they were chosen arbitrarily
        public static int VectorToOrthogonalRotationInt(IntPoint vector)
        {
            // Y is tested first, so a diagonal vector such as (-1,1) maps to 0, not 1. The zero
            // vector falls through to 3.
            if (vector.Y > 0)
            {
                return 0;
            }
            else if (vector.X < 0)
            {
                return 1;
            }
            else if (vector.Y < 0)
            {
                return 2;
            }
            else
            {
                return 3;
            }
        }

        public static double OrthogonalIntRotationToRotation(int rotation)
        {
            // Example: 1 maps to pi/2. This matches RotationToVector, which turns +Y
            // counterclockwise to -X.
            return rotation * Math.PI / 2;
        }

        public static IntPoint RotationToVector(double rotation)
        {
            rotation = rotation % (2 * Math.PI) + 2 * Math.PI; // makes the rotation positive, keeping its direction
            rotation %= 2 * Math.PI; // reduces the rotation to its minimum amount
            // Rotating the unit vector gives components of only -1, 0 or 1 after rounding.
            // Diagonal angles round to values such as (-1,1).
            return RotatePoint(origin, unitY, rotation);
        }

        public static bool SamePoint(IntPoint p1, IntPoint p2)
        {
            return p1.X == p2.X && p1.Y == p2.Y;
        }

        public static double Angle(IntPoint p1, IntPoint p2, IntPoint p3)
        {
            return GenericUtils.Angle(p1.X, p1.Y, p2.X, p2.Y, p3.X, p3.Y);
        }

        public static double AngleBetween(IntPoint a, IntPoint b)
        {
            return GenericUtils.AngleBetween(a.X, a.Y, b.X, b.Y);
        }

        public static double AngleBetweenPositive(IntPoint a, IntPoint b)
        {
            var angle = AngleBetween(a, b);
            if (angle < 0)
            {
                // Maps a negative angle into [0, 2pi), for example -pi/2 to 3pi/2.
                angle += 2 * Math.PI;
            }
            return angle;
        }

        public static double SumLengthMultiPoints(IEnumerable<PFMultiPoint> multis)
        {
            return multis.Sum(x => x.Length());
        }

        public static double CPDistancePolylines(IEnumerable<PFMultiPoint> multis, IntPoint point)
        {
            return multis.MinIfAny(multi => multi.Distance(point));
        }

        public static double Distance(IntPoint a, IntPoint b)
        {
            return GenericUtils.Distance(a.X, a.Y, b.X, b.Y);
        }

        public static double ClosestPointDistance(IEnumerable<IntPoint> points, IntPoint point)
        {
            // double.MaxValue is appended so that an empty collection returns it instead of
            // throwing.
            return points.Select(x => Distance(point, x)).Concat(new double[] { double.MaxValue }).Min();
        }

        public static IEnumerable<PFPolygon> ThickenMultiPoints(IEnumerable<PFMultiPoint> multis, int width)
        {
            foreach (var multi in multis)
            {
                foreach (var line in multi.ExplodeToLines())
                {
                    yield return line.Thicken(width);
                }
            }
        }

        public static int ClosestLineIndex(IntPoint point, IReadOnlyList<PFLine> lines)
        {
            int closest = 0;
            double d = double.MaxValue;
            for (int i = 0; i < lines.Count; i++)
            {
                var dd = lines[i].Distance(point);
                if (dd < d)
                {
                    d = dd;
                    closest = i;
                }
            }
            return closest;
        }

        public static double Rotate90Wrap(double angle)
        {
            // Example: 7pi/4 plus pi/2 wraps to pi/4. A negative input can still give a negative
            // result, because % keeps the sign.
            return (angle + Math.PI / 2) % (2 * Math.PI);
        }

        public static IntPoint NegateVector(IntPoint vector)
        {
            return new IntPoint(-vector.X, -vector.Y);
        }

        // repeatedly strips lines that have an endpoint shared with no other remaining line;
        // returns the cell bounding lines first and the stripped lines second
        public static Tuple<IEnumerable<PFLine>, IEnumerable<PFLine>> SplitByCellBounding(IList<PFLine> lines)
        {
            HashSet<int> nonBounding = new HashSet<int>();
            bool changed = true;
            // Repeats until nothing changes. Removing a dangling line can leave its neighbour
            // dangling in turn, so chains of dead-end walls are stripped one end at a time.
            while (changed)
            {
                var remaining = Enumerable.Range(0, lines.Count).Except(nonBounding);
                // For each distinct endpoint still in use, collect the remaining lines that
                // contain it. An endpoint found in exactly one line marks that line as dangling.
                var dangling = remaining
                    .SelectMany(i => lines[i].Points)
                    .Distinct()
                    .Select(pt => remaining.Where(i => lines[i].Points.Contains(pt)))
                    .Where(indexes => indexes.Count() == 1)
                    .SelectMany(indexes => indexes);
                nonBounding.UnionWith(dangling);
                // dangling is a lazy query re-run here after the UnionWith. Only the first step is
                // filtered by remaining, which has already been re-evaluated against the grown
                // set. Lines left at a dangling endpoint still show up through the point lookup,
                // so Any is true whenever a line was added this pass.
                changed = dangling.Any();
            }
            var nonCellBounding = Common.SelectByIndexes(lines, nonBounding);
            return Tuple.Create(Common.SelectByIndexes(lines, Enumerable.Range(0, lines.Count).Except(nonBounding)), nonCellBounding);
        }

        public static bool ContainsDonuts(IList<PFPolygon> polygons)
        {
            for (int a = 0; a < polygons.Count; a++)
            {
                // Returns true as soon as any polygon contains another one.
                for (int b = 0; b < polygons.Count; b++)
                {
                    if (a != b && polygons[b].Contains(polygons[a]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static IEnumerable<PFLine> AxisAlignedOperation(IEnumerable<PFLine> lines, Func<IEnumerable<Domain>, IEnumerable<Domain>> operation)
        {
            // determine the unique axis alignments
            var groups = (lines ?? Enumerable.Empty<PFLine>())
                .Where(line => line != null && line.Length() > Geo.tolerance)
                .ToList()
                .GroupBy(line => line.Equation(), new Utils.Comparers.ToleranceEqualityComparer());

            foreach (var newGroup in groups)
            {
                foreach (var domain in operation(newGroup.Select(line => line.ToAxisAlignedDomain())))
                {
                    // Results are mapped back onto the first line of the group. All lines in the
                    // group lie on the same line, so any member would give the same line.
                    var res = newGroup.First().DomainToAxisAlignedLineOnCurrentLine(domain);
                    if (res.Length() > Geo.tolerance)
                    {
                        yield return res;
                    }
                }
            }
        }

        public static IEnumerable<PFLine> AxisAlignedLineUnion(IEnumerable<PFLine> lines)
        {
            return AxisAlignedOperation(lines, MultiDomain.UnionDomains);
        }

        public static Tuple<IntPoint, IntPoint, bool> AxisAlignedLineIntersection(PFLine lineA, PFLine lineB)
        {
            return AxisAlignedLineIntersection(new PFLine[] { lineA, lineB });
        }

        public static Tuple<IntPoint, IntPoint, bool> AxisAlignedLineIntersection(IEnumerable<PFLine> lines)
        {
            // Only the first result is used. If several collinear groups overlap, only one overlap
            // is reported.
            PFLine overlap = AxisAlignedOperation(lines, MultiDomain.IntersectDomains).FirstOrDefault();
            if (overlap != null)
            {
                return Tuple.Create(overlap.Points[0], overlap.Points[1], true);
            }
            else
            {
                // The false flag is the only reliable sign of no overlap, because the returned
                // points are then default values.
                return Tuple.Create(new IntPoint(), new IntPoint(), false);
            }
        }

        /// <summary>
        /// joins the exterior walls of a polygon with "non cell bounding lines",
        /// those may be walls of interior rooms, which the room polygon does not contain, for some reason
        /// Both the returned polygon and the parameters must be oriented counterclockwise
        /// </summary>
        public static PFPolygon IntegrateNonRoomWalls(List<PFLine> nonCellBoundingLines, PFPolygon polygon)
        {
            // don't do anything if there's no interior rooms that we apparently are missing.
            // Note, that is, unless the polygon is an interior room, in which case this operation will simply convert the polygon into
            // a spiral-like structure, as any walls on the outside of the polygon will not be integrated.
            if (nonCellBoundingLines.None())
            {
                return polygon;
            }

            // group all lines together
            List<PFLine> lines = new List<PFLine>();
            lines.AddRange(nonCellBoundingLines);
            // The polygon's own edges are added so that the halfedge structure sees the outer
            // boundary together with the interior walls.
            lines.AddRange(polygon.ExplodeToLines());

            // construct a halfedge from the lines, and use it to construct a new polygon
            var he = new HalfEdge(SplitLinesWithEachOther(lines));
            // Takes the last internal polygon that ConstructInternalPolygons returns.
            return he.ConstructInternalPolygons().Last();
        }

        public static IEnumerable<PFPolygon> LinesToInternalPolygons(IEnumerable<PFLine> lines)
        {
            var h = new HalfEdge(lines);
            return h.ConstructInternalPolygons();
        }
    }
}
