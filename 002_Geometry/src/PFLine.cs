/*
 * Represents a two-point segment on integer coordinates and provides splitting, intersection,
 * projection, offsetting and axis-aligned set operations on it. Splitting goes through Intersects,
 * which collects crossing points, and then Intervals, which orders those points along the segment
 * and pairs them into sub-lines. Extend, Rotate and AlignWithPolygon change Points in place, so
 * methods that must leave the line untouched (ThickenAndExtend, Offset, Aligns, AlignWithPolygon's
 * probe) work on a DeepCopy. The axis-aligned methods reduce a horizontal or vertical segment to a
 * Domain of one coordinate and rebuild lines from domains through
 * DomainToAxisAlignedLineOnCurrentLine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using static Geometry.Geo;
using static System.Math;
using ClipperLib;
using Geometry;
using Utils;

namespace Geometry;

public class PFLine : PFMultiPoint
{
    [JsonConstructor]
    public PFLine(IntPoint[] points)
    {
        // Only a two-element array is accepted; with any other count this constructor returns
        // without assigning Points.
        if (points.Length != 2) return;
        Points = points;
    }
    
    public PFLine(IntPoint a, IntPoint b)
    {
        Points = new[] { a, b };
    }

    public PFLine(PFPoint a, PFPoint b)
    {
        Points = new[] { a.ToIntPoint(), b.ToIntPoint() };
    }

    public PFLine(long x1, long y1, long x2, long y2)
    {
        Points = new[] { new IntPoint(x1, y1), new IntPoint(x2, y2) };
    }

    public override double Length()
    {
        return Geo.Distance(Points[0], Points[1]);
    }

    /// <summary>
    /// Crossings that equal one of this segment's own endpoints are skipped, because Intervals adds
    /// both endpoints again and such a cut would produce a piece whose two ends are the same point.
    /// </summary>
    public IEnumerable<PFLine> SplitWithLines(IEnumerable<PFLine> lines)
    {
        // With no cutting lines, or (below) no crossings, the result is the segment itself,
        // unsplit.
        if (!lines.Any()) return new List<PFLine> { this };
        var intersections = new List<IntPoint>();
        foreach (var line in lines)
        {
            var (intersects, point) = Intersects(line);

            if (intersects && !Geo.PointInCollection(Points, point)) intersections.Add(point);
        }

        if (intersections.Count == 0) return new List<PFLine> { this };
        return Intervals(intersections);
    }

    private IEnumerable<PFLine> Intervals(IEnumerable<IntPoint> points)
    {
        // Cut points are taken once each (a crossing at a polygon corner is found on both its
        // edges) and sorted by distance from the start, and both endpoints are added so
        // consecutive pairs cover the whole segment in order.
        var intPoints = points.Distinct().OrderBy(DistanceFromStart).ToList();
        // Example: segment (0,0)-(10,0) with cuts (7,0) and (3,0) sorts to 3, 7, becomes
        // (0,0),(3,0),(7,0),(10,0) and yields three pieces.
        intPoints.Insert(0, Points.First());
        intPoints.Add(Points.Last());
        foreach (var (start, end) in Common.Pairs(intPoints))
        {
            var line = new PFLine(start, end);
            yield return line;
        }
    }

    /// <summary>
    /// True when both lines have the same endpoints in either direction.
    /// </summary>
    public bool SameReversed(PFLine other)
    {
        return (Geo.SamePoint(Start(), other.Start()) && Geo.SamePoint(End(), other.End())) ||
               (Geo.SamePoint(End(), other.Start()) && Geo.SamePoint(Start(), other.End()));
    }

    /// <summary>
    /// Points are filtered with the inherited Touches test; endpoint hits are not excluded here,
    /// unlike SplitWithLines and Intersection.
    /// </summary>
    public List<PFLine> SplitWithPoints(IEnumerable<IntPoint> points)
    {
        var l = points.Where(Touches).ToList();
        if (l.Count == 0) return new List<PFLine> { this };
        return Intervals(l).ToList();
    }

    /// <summary>
    /// True when any endpoint of this line equals any endpoint of the other, in any combination.
    /// </summary>
    public bool ConnectsTo(PFLine other)
    {
        return Geo.SamePoint(Start(), other.Start()) ||
               Geo.SamePoint(End(), other.Start()) ||
               Geo.SamePoint(Start(), other.End()) ||
               Geo.SamePoint(End(), other.End());
    }

    public override PFLine[] ExplodeToLines()
    {
        return new[] { this };
    }

    /// <summary>
    /// A zero-length segment satisfies both tests and counts as axis aligned.
    /// </summary>
    public override bool AxisAligned()
    {
        return Points[0].X == Points[1].X || Points[0].Y == Points[1].Y;
    }

    /// <summary>
    /// Returns which endpoint of this line (0 start, 1 end) meets which endpoint of the other;
    /// checks run in this order and the first match wins, so a line sharing both endpoints reports
    /// (0,0) or (0,1).
    /// </summary>
    public Tuple<bool, int, int> ConnectsToOtherLine(PFLine other)
    {
        if (Geo.SamePoint(Start(), other.Start())) return Tuple.Create(true, 0, 0);
        if (Geo.SamePoint(Start(), other.End())) return Tuple.Create(true, 0, 1);
        if (Geo.SamePoint(End(), other.Start())) return Tuple.Create(true, 1, 0);
        if (Geo.SamePoint(End(), other.End())) return Tuple.Create(true, 1, 1);
        return Tuple.Create(false, 0, 0);
    }

    /// <summary>
    /// Gives the fraction of the length at which the closest point lies; unlike
    /// NormalizedDistanceFromStart there is no guard for a zero-length segment, where this computes
    /// 0/0.
    /// </summary>
    public override double Evaluate(IntPoint point)
    {
        var cp = CPPoint(point);
        var dist = Geo.Distance(Start(), cp);
        return dist / Length();
    }

    public PFLine DeepCopy()
    {
        return new PFLine(DeepCopyPoints());
    }

    public PFPolygon Thicken(int width)
    {
        // Integer division drops the remainder: width 5 gives hw 2, so the polygon is 4 wide.
        var hw = width / 2;
        var left = Offset(-hw);
        var right = Offset(hw);
        // Corners run along one side and back along the other, so the four points form a
        // non-crossing ring.
        return new PFPolygon(new[]
            { left.Points[0], left.Points[1], right.Points[1], right.Points[0] });
    }

    public PFPolygon ThickenAndExtend(int width)
    {
        // The copy is lengthened by half the width at each end, so the rectangle overhangs both
        // endpoints by hw and this line is left unchanged.
        var ext = DeepCopy();
        var hw = width / 2;
        ext.Extend(hw, hw);
        return ext.Thicken(width);
    }

    public override IntPoint CPPoint(IntPoint pt)
    {
        var a = Points.First();
        var b = Points.Last();
        float v = b.X - a.X;
        float w = b.Y - a.Y;
        if (v == 0 && w == 0) return a;
        // The projection parameter is dot(pt - a, b - a) / |b - a|², computed in single-precision
        // float; a=(0,0), b=(10,0), pt=(4,3) gives t = 40/100 = 0.4 and the point (4,0).
        float t = ((pt.X - a.X) * v + (pt.Y - a.Y) * w) / (v * v + w * w);
        // The parameter is clamped to the segment: pt=(-2,5) on the same line gives t = -0.2 and
        // returns a.
        switch (t)
        {
            case < 0f: return new IntPoint(a.X, a.Y);
            case > 1f: return new IntPoint(b.X, b.Y);
            default: return new IntPoint((long)Round(a.X + t * v), (long)Round(a.Y + t * w));
        }
    }

    public override double Distance(IntPoint pt)
    {
        var cp = CPPoint(pt);
        return Geo.Distance(pt, cp);
    }

    /// <summary>
    /// Takes vertex-to-shape distances in both directions and keeps the smaller.
    /// </summary>
    public double MinDistancePoly(PFPoly poly)
    {
        var d1 = Points.Min(poly.Distance);
        var d2 = poly.Points.Min(Distance);
        return Min(d1, d2);
    }

    /// <summary>
    /// Because the direction of streets play a role we need to orienten the line in such way that it aligns with the boundary of the district.
    /// That is the direction towards the boundary has to be determined
    /// </summary>
    /// <param name="boundary"></param>
    public void AlignWithPolygon(PFPolygon boundary)
    {
        //To prevent light change of directions 
        var copy = DeepCopy();
        // Lines longer than 22 are probed with a copy shortened by 10 at each end; the length of
        // the line itself is not changed.
        if (Length() > 22) copy.Extend(-10, -10);

        var copyStartP = boundary.CPPoint(copy.Start());
        var cpStartDist = boundary.Evaluate(copyStartP);
        var copyEndP = boundary.CPPoint(copy.End());
        var copyEndDist = boundary.Evaluate(copyEndP);

        // The line is reversed when its start projects further along the boundary's parameter than
        // its end, so that afterwards it runs the same way as the boundary.
        if (cpStartDist > copyEndDist) Reverse();

    }

    /// <summary>
    /// Yielded lazily, one crossing per polygon edge, omitting hits at this segment's own
    /// endpoints.
    /// </summary>
    public IEnumerable<IntPoint> Intersection(PFPoly poly)
    {
        foreach (var l in poly.ExplodeToLines())
        {
            var (intersects, point) = Intersects(l);
            if (intersects && !Geo.PointInCollection(Points, point)) yield return point;
        }
    }

    public List<PFLine> SplitWithPolygon(PFPolygon polygon)
    {
        var intersections = Intersection(polygon);
        return SplitWithPoints(intersections);
    }

    /// <summary>
    /// Checking the centroid as well as both ends rejects chords whose ends lie on the boundary but
    /// whose middle leaves it.
    /// </summary>
    public bool LaysOn(PFPolygon initialBoundary)
    {
        return initialBoundary.Touches(Start()) && initialBoundary.Touches(End()) &&
               initialBoundary.Touches(Centroid());
    }

    public PFPolyline ToPolyline()
    {
        return new PFPolyline(Points.ToList());
    }

    /// <summary>
    /// Unlike Thicken, the rectangle lies entirely on one side of the line, width away, with
    /// corners ordered start, end, offset end, offset start.
    /// </summary>
    public PFPolygon RectangleByOffset(int width)
    {
        var off = Offset(width);
        return new PFPolygon(new List<IntPoint> { Start(), End(), off.End(), off.Start() });
    }

    public List<PFLine> Difference(PFPolygon cutter)
    {
        // Uses Intersects(PFPoly), which, unlike Intersection, keeps hits at this segment's
        // endpoints.
        var intersections = Intersects(cutter);
        if (!intersections.Any())
        {
            // With no crossings the line is wholly inside or wholly outside, and its centroid
            // decides which.
            if (cutter.Contains(Centroid())) return new List<PFLine>();
            return new List<PFLine> { this };
        }

        var result = new List<PFLine>();
        // A piece is dropped when its centroid is inside the cutter or on its boundary, so
        // stretches that run along a cutter edge are removed too.
        foreach (var l in SplitWithPoints(intersections))
            if (!cutter.Contains(l.Centroid()) && !cutter.Touches(l.Centroid()))
                result.Add(l);
        return result;
    }

    public List<PFLine> Difference(IEnumerable<PFPolygon> cutters)
    {
        // Cutters are applied in sequence, each one to every piece left by the previous ones.
        var start = new List<PFLine> { this };
        foreach (var cutter in cutters)
        {
            var next = new List<PFLine>();
            foreach (var line in start) next.AddRange(line.Difference(cutter));
            start = next;
        }

        return start;
    }

    public IntPoint ToVector()
    {
        return new IntPoint(
            Points.Last().X - Points.First().X,
            Points.Last().Y - Points.First().Y);
    }

    /// <summary>
    /// gives a value of v times the length of the line
    /// </summary>
    /// <param name="v"></param>
    /// <returns></returns>
    public override IntPoint PointOnRelativeLength(double v)
    {
        var vector = ToVector();
        // The casts truncate toward zero: vector (10,0) with v = 0.25 gives 2.5, which becomes 2.
        return new IntPoint(Points.First().X + (long)(vector.X * v), Points.First().Y + (long)(vector.Y * v));
    }

    public IntPoint PointOnAbsoluteLength(double v)
    {
        var scaledVector = Geo.ScaleVectorToAbsoluteLength(ToVector(), v);
        return Geo.TranslatePoint(Start(), scaledVector);
    }

    public PFLine Offset(double offset)
    {
        // The perpendicular is built by turning a line through these points a quarter turn, moving
        // the point at index 1; the sign of offset then chooses the side the copy is translated
        // to.
        var perp = new PFLine(Points);
        perp.Rotate(1, PI / 2);
        var translationVector = Geo.ScaleVectorToAbsoluteLength(perp.ToVector(), offset);
        var t = DeepCopy();
        t.Translate(translationVector);
        return t;
    }

    /// <summary>
    ///     if the line intersect with any max exactly one vertex
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public IEnumerable<IntPoint> Intersects(PFPoly other)
    {
        // Gives one point for each polygon edge this segment meets, so a crossing at a shared
        // corner appears twice.
        return other.ExplodeToLines().Select(Intersects).Where(a => a.Item1).Select(a => a.Item2);
    }

    public Tuple<bool, IntPoint> Intersects(PFLine other)
    {
        // When both segments are horizontal or vertical, the integer-only path is taken and no
        // rounding is involved.
        if (AxisAligned() && other.AxisAligned()) return AAIntersection(other);

        var (x1, y1) = (Points[0].X, Points[0].Y);
        var (x2, y2) = (Points[1].X, Points[1].Y);
        var (x3, y3) = (other.Points[0].X, other.Points[0].Y);
        var (x4, y4) = (other.Points[1].X, other.Points[1].Y);

        var (a, b) = (x2 - x1, y2 - y1);
        var (c, d) = (x4 - x3, y4 - y3);

        // The denominator is the cross product of the two directions; zero means parallel or
        // collinear, which is reported as no intersection even when the segments overlap.
        var denominator = a * d - c * b;

        if (denominator == 0) return Tuple.Create(false, new IntPoint());

        var positiveDenominator = denominator > 0;
        var (e, f) = (x1 - x3, y1 - y3);
        var numeratorA = a * f - b * e;

        // The denominator's sign flips the inequalities: numerator A scales the parameter along
        // the other segment, numerator B along this one, and both must lie between 0 and the
        // denominator for the crossing to fall within both segments, endpoints included.
        if (positiveDenominator ? numeratorA < 0 || numeratorA > denominator : numeratorA > 0 || numeratorA < denominator) return Tuple.Create(false, new IntPoint());

        var numeratorB = c * f - d * e;

        if (positiveDenominator ? numeratorB < 0 || numeratorB > denominator : numeratorB > 0 || numeratorB < denominator) return Tuple.Create(false, new IntPoint());

        // Example: (0,0)-(10,10) against (0,10)-(10,0) gives denominator -200 and both numerators
        // -100, so t = 0.5 and the point is (5,5).
        var t = (double)numeratorB / denominator;

        var (x, y) = ((long)Round(x1 + t * a), (long)Round(y1 + t * b));

        return Tuple.Create(true, new IntPoint(x, y));
    }

    private Tuple<bool, IntPoint> AAIntersection(PFLine other)
    {
        var aHorizontal = Horizontal();
        var bHorizontal = other.Horizontal();
        // Two horizontal or two vertical segments are reported as not intersecting, even when they
        // overlap; a zero-length segment counts as horizontal here.
        if (aHorizontal == bHorizontal) return Tuple.Create(false, new IntPoint());

        var d1 = ToAxisAlignedDomain();
        var d2 = other.ToAxisAlignedDomain();
        // The horizontal segment's X range must contain the vertical's X, and the vertical's Y
        // range must contain the horizontal's Y; the crossing takes one coordinate from each
        // segment.
        if (aHorizontal)
        {
            if (d1.Contains(other.Start().X) && d2.Contains(Start().Y))
                return Tuple.Create(true, new IntPoint(other.Start().X, Start().Y));
        }
        else
        {
            if (d2.Contains(Start().X) && d1.Contains(other.Start().Y))
                return Tuple.Create(true, new IntPoint(Start().X, other.Start().Y));
        }

        return Tuple.Create(false, new IntPoint());
    }

    /// <summary>
    /// Determine the maximal distance of an Intpoint and ai the Points of the Linestring
    /// </summary>
    /// <param name="point">the point to check</param>
    /// <returns></returns>
    public double MaxDistance(IntPoint point)
    {
        // Returns the distance to the farther of the two endpoints.
        return Points.Max(a => a.Distance(point));
    }
    /// <summary>
    /// rotates a line with respect to an angle
    /// </summary>
    /// <param name="indexPointWhichMoves">which point should move</param>
    /// <param name="angleInRadians"></param>
    public void Rotate(int indexPointWhichMoves, double angleInRadians)
    {
        var anchorPoint = Points.Prev(indexPointWhichMoves);
        base.Rotate(anchorPoint, angleInRadians);
    }

    /// <summary>
    ///     Extend the Start and endpoints of the linestring
    /// </summary>
    /// <param name="v1">Extension at the starting point.</param>
    /// <param name="v2">Extension at the ending point</param>
    public void Extend(long v1, long v2)
    {
        // The direction is taken once, before either point moves; the start moves back by v1 and
        // the end forward by v2, and negative values shorten the line instead.
        var v = ToVector();
        var start = Geo.TranslatePoint(Start(), Geo.ScaleVectorToAbsoluteLength(v, -v1));
        var end = TranslatePoint(End(), Geo.ScaleVectorToAbsoluteLength(v, v2));
        Points[0] = start;
        Points[1] = end;
    }

    /// <summary>
    /// Extends one side of the length
    /// </summary>
    /// <param name="extensionLength"></param>
    /// <param name="index"></param>
    public void ExtendOneSide(long extensionLength, int index)
    {
        // Index 0 extends the start; any other index extends the end.
        if (index == 0)
            Extend(extensionLength, 0);
        else
            Extend(0, extensionLength);
    }

    public void ExtendOneSide(long extensionLength, bool start)
    {
        if (start)
            Extend(extensionLength, 0);
        else
            Extend(0, extensionLength);
    }

    public bool Horizontal()
    {
        return Points[0].Y == Points[1].Y;
    }

    /// <summary>
    ///     Determine d such that the value ranging in [0,1] and the point on the line is the closes to this length on the
    ///     similar line
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    public double NormalizedDistanceFromStart(IntPoint point)
    {
        // A segment shorter than tolerance returns 0 rather than dividing by a near-zero length.
        if (Length() < tolerance) return 0;

        var cp = CPPoint(point);

        var dist = Geo.Distance(Start(), cp);
        return dist / Length();
    }

    public PFPolygon CreateArrowHead(double length, double width)
    {
        var points = new List<IntPoint> { End() };
        // Two side copies, half the width away on each side, are shortened by length at their
        // ends; their new ends become the base corners of a triangle whose tip is End.
        var r1 = Offset(width / 2);
        var r2 = Offset(-width / 2);
        //Here the direction do not really play.
        r1.Extend(0, -(long)length);
        r2.Extend(0, -(long)length);
        points.Add(r1.End());
        points.Add(r2.End());
        return new PFPolygon(points);
    }

    public double Angle()
    {
        var vector = new IntPoint(End().X - Start().X, End().Y - Start().Y);
        // Measured from the positive X axis to the start-to-end direction.
        return Geo.AngleBetween(new IntPoint(1, 0), vector);
    }

    public double CPDistance(PFLine other)
    {
        // The smallest distance from any endpoint to the other segment; Touches treats a value
        // equal to zero as contact.
        return Min(Min(Distance(other.Start()), Distance(other.End())),
            Min(other.Distance(Start()), other.Distance(End())));
    }

    public bool Touches(PFLine other)
    {
        return Common.EqualDoubles(0, CPDistance(other));
    }

    public bool Aligns(PFLine other)
    {
        //End line a bit to assure that a longer line comes across
        var self = DeepCopy();
        // The copy is stretched by 100000 at both ends, so the test checks the other line's
        // endpoints against a long stretch of this line's carrier rather than the segment alone.
        self.Extend(100000, 100000);
        return self.Touches(other.Start()) && self.Touches(other.End());
    }

   
    public Domain ToAxisAlignedDomain()
    {
        // Any segment that is not horizontal, including a diagonal one, is mapped to its Y range.
        return Horizontal() ? AxisAlignedDomain(Axis2D.X) : AxisAlignedDomain(Axis2D.Y);
    }

    public Domain AxisAlignedDomain(Axis2D axis)
    {
        // Bounds are taken in start-to-end order, so a reversed line gives a descending pair.
        return axis == Axis2D.X
            ? new Domain(Start().X, End().X)
            : new Domain(Start().Y, End().Y);
    }

    public IntPoint PointOnAbsoluteLength(int magnitude, int indexEndPoint)
    {
        if (indexEndPoint == 0)
            return PointOnAbsoluteLength(magnitude);
        // Index 0 measures magnitude from the start; any other index measures it back from the
        // end.
        return PointOnAbsoluteLength(Length() - magnitude);
    }

    public Axis2D GetAxis()
    {
        // A zero-length segment reports Axis2D.X, because the horizontal test runs first.
        if (Horizontal()) return Axis2D.X;
        if (IsVertical()) return Axis2D.Y;
        return Axis2D.None;
    }

    private bool IsVertical()
    {
        return Start().X == End().X;
    }

    public IEnumerable<PFLine> ClipWithPolygon(PFPolygon polygon)
    {
        foreach (var l in SplitWithPolygon(polygon))
        {
            // Only pieces whose centroid lies inside the polygon are kept; this is the complement
            // of Difference.
            if (!polygon.Contains(l.Centroid())) continue;
            yield return l;
        }
    }

    public Tuple<IntPoint, IntPoint, bool> AxisAlignedOverlap(PFLine other)
    {
       return AxisAlignedLineIntersection(this, other);
    }

    public Tuple<IntPoint, IntPoint, bool> AxisAlignedOverlap(PFPolygon polygon)
    {
        foreach (var l in polygon.ExplodeToLines())
        {
            var overlap = AxisAlignedOverlap(l);
            // The first edge that overlaps wins, and later edges are not examined.
            if (overlap.Item3) return overlap;
        }

        return Tuple.Create(new IntPoint(), new IntPoint(), false);
    }

    public bool LiesFullyOnAxisAlignedPolygon(PFPolygon polygon)
    {
        var overlap = AxisAlignedOverlap(polygon);
        // The overlap must be as long as the line itself, so the line has to fit within a single
        // edge.
        return overlap.Item3 && Common.EqualDoubles(Geo.Distance(overlap.Item1, overlap.Item2), Length());
    }

    public double[] ToNormalizedAbsVector()
    {
        var v = ToVector();
        var length = Length();
        if (Common.EqualDoubles(length, 0.0, 1e-8))
        {
            throw new Exception("Length line cannot be zero");
        }

        // The direction signs are discarded: a vector (3,-4) of length 5 gives [0.6, 0.8].
        var absX = Abs(v.X / length);
        var absY = Abs(v.Y / length);
        return new[] { absX, absY };
    }

    public double[] Equation()
    {
        var axis = GetAxis();
        // Vertical lines are encoded as [x, 0, 1].
        if (axis == Axis2D.Y)
            return new double[] { Points[0].X, 0, 1 };

        var vectorNormalized = ToNormalizedAbsVector();
        var normAng = vectorNormalized[1] / vectorNormalized[0];
        var startPoint = Points[0];
        // Otherwise the result is [intercept, |ux|, |uy|]: horizontal (2,5)-(8,5) gives [5, 1, 0],
        // so collinear horizontal lines share one equation.
        var offset = startPoint.Y - startPoint.X * normAng;
        return new[] { offset, vectorNormalized[0], vectorNormalized[1] };
    }

    public IEnumerable<PFLine> AxisAlignedDifference(IEnumerable<PFLine> others)
    {
        // With nothing to subtract the line is returned whole; a diagonal line yields no pieces at
        // all.
        if (!others.Any()) return new[] { this };
        if (GetAxis() == Axis2D.None)
        {
            return Array.Empty<PFLine>();
        }

        var equation = Equation();
        // Only lines on the same carrier, matched by almost-equal equations, take part in the
        // subtraction.
        var alignedOthers = others.Where(a => a.Equation().AlmostEquals(equation));
        var currentDomain = ToAxisAlignedDomain();
        var domains = alignedOthers.Select(a => a.ToAxisAlignedDomain());
        var takeAway = currentDomain.Subtract(domains);
        return takeAway.Select(DomainToAxisAlignedLineOnCurrentLine);
    }

    public PFLine DomainToAxisAlignedLineOnCurrentLine(Domain domain)
    {
        // Vertical lines keep their X and take Y from the domain; other lines take X from the
        // domain and keep their endpoint Y values.
        return GetAxis() == Axis2D.Y
            ? new PFLine(Points[0].X, domain.Va, Points[1].X, domain.Vb)
            : new PFLine(domain.Va, Points[0].Y, domain.Vb, Points[1].Y);
    }


    public IEnumerable<IntPoint> DivideByLength(int length)
    {
        // Points are placed at 0, length, 2·length, and so on, strictly below the total: a 25-long
        // line with step 10 gives points at 0, 10 and 20, so the end itself is not yielded.
        for (var i = 0D; i < Length(); i += length)
        {
            yield return PointOnAbsoluteLength(i);
        }
    }

    /// <summary>
    /// Used as the sort key in Intervals, so cut points are ordered along the segment from
    /// Points[0].
    /// </summary>
    private double DistanceFromStart(IntPoint a)
    {
        return Geo.Distance(a, Points[0]);
    }
}
