/*
 * A closed polygon with integer coordinates. Its ExplodeToLines override adds the closing edge
 * from the last point back to the first, and most edge-based queries use that ring: rectangle
 * tests, perimeter, centroid, intersection and containment. Boolean clipping and offsetting go
 * through ClipperLib, with this polygon as the subject, and the results are turned back into
 * polygons. RemoveDuplicatePoints, Simplify, SnapToGrid, MakeCCW and MirrorYZ replace or reorder
 * Points in place. Callers that need the original shape should call DeepCopy first.
 */
using ClipperLib;
using Geometry.Float;
using Utils;
using static Geometry.Geo;

namespace Geometry;

public class PFPolygon : PFPoly
{
  public PFPolygon(IEnumerable<IntPoint> points)
    : base(points) { }

  /// <summary>
  /// Appending double.MaxValue means an empty sequence returns double.MaxValue instead of making
  /// Min throw.
  /// </summary>
  public double CP(IEnumerable<IntPoint> points) =>
    points.Select(Distance).Append(double.MaxValue).Min();

  public void RemoveDuplicatePoints()
  {
    // Polygons with fewer than three points are left unchanged.
    if (Points.Length < 3)
      return;

    List<IntPoint> pointList = [];
    foreach (var t in Points)
    {
      // Each point is checked against the points already kept, so the first occurrence wins and
      // the original order is preserved.
      if (!PointInCollection(pointList, t))
        pointList.Add(t);
    }
    Points = pointList.ToArray();
  }

  /// <summary>
  /// Two polygons match when they hold the same points in the same cyclic order, starting anywhere.
  /// [A,B,C] matches [B,C,A] but not the reversed [C,B,A].
  /// </summary>
  public bool Same(PFPolygon other)
  {
    if (other is null)
      return false;
    if (Points.Length != other.Points.Length)
      return false;
    // Two empty polygons count as the same.
    if (Points.Length == 0)
      return true;

    for (int offset = 0; offset < other.Points.Length; offset++)
    {
      if (SameWithOffset(other, offset))
        return true;
    }
    return false;
  }

  bool SameWithOffset(PFPolygon other, int offset)
  {
    for (int i = 0; i < Points.Length; i++)
    {
      // The index wraps around. With 4 points, offset 3 and i = 2, j = (2+3)%4 = 1.
      var j = (i + offset) % other.Points.Length;
      if (!SamePoint(Points[i], other.Points[j]))
        return false;
    }
    return true;
  }

  /// <summary>
  /// Uses exact integer dot and cross products, so only exact right angles pass, with no tolerance.
  /// The opposite-edge checks require each pair of opposite edges to point in reverse directions.
  /// </summary>
  public bool IsRectangle()
  {
    if (Points.Length != 4)
      return false;

    var lines = ExplodeToLines();
    // A zero-length edge has a dot product of 0 with anything, so without this check it would pass
    // as perpendicular.
    if (lines.Any(l => l.Length() <= tolerance))
      return false;

    return Perpendicular(lines[0].ToVector(), lines[1].ToVector())
      && Perpendicular(lines[1].ToVector(), lines[2].ToVector())
      && Perpendicular(lines[2].ToVector(), lines[3].ToVector())
      && Perpendicular(lines[3].ToVector(), lines[0].ToVector())
      && Opposite(lines[0].ToVector(), lines[2].ToVector())
      && Opposite(lines[1].ToVector(), lines[3].ToVector());
  }

  static bool Perpendicular(IntPoint a, IntPoint b) => DotProduct(a, b) == 0;

  static bool Opposite(IntPoint a, IntPoint b) =>
    CrossProduct(a, b) == 0 && DotProduct(a, b) < 0;

  static long DotProduct(IntPoint a, IntPoint b) => a.X * b.X + a.Y * b.Y;

  static long CrossProduct(IntPoint a, IntPoint b) => a.X * b.Y - a.Y * b.X;

  public IEnumerable<IntPoint> ConvexCorners()
  {
    for (var i = 0; i < Points.Length; i++)
      if (ConvexCorner(i))
        yield return Points[i];
  }

  public IEnumerable<int> ConcavePointIndexes()
  {
    for (var i = 0; i < Points.Length; i++)
      if (!ConvexCorner(i))
        yield return i;
  }

  /// <summary>
  /// Builds vectors from the corner to the next point and to the previous point. The corner is
  /// convex when AngleBetween gives a positive value, so the result depends on the point order.
  /// </summary>
  public bool ConvexCorner(int indexPoint)
  {
    var a = VectorTwoPoint(Points[indexPoint], Points.Next(indexPoint));
    var b = VectorTwoPoint(Points[indexPoint], Points.Prev(indexPoint));
    return AngleBetween(a, b) > 0;
  }

  public PFPolygon DeepCopy() => new(DeepCopyPoints());

  /// <summary>
  /// Averages the edge midpoints, weighting each by its share of the perimeter, which gives a
  /// perimeter centroid rather than an area centroid. For a 10x10 square at the origin, each edge
  /// weighs 0.25 and the midpoints are (5,0), (10,5), (5,10) and (0,5), giving (5,5).
  /// </summary>
  public IntPoint WeightedCentroid()
  {
    var length = Length();
    var lines = ExplodeToLines();
    double centroidX = 0;
    double centroidY = 0;
    foreach (var line in lines)
    {
      var lineCentroid = line.Centroid();
      var weightedCx = (line.Length() / length) * lineCentroid.X;
      var weightedCy = (line.Length() / length) * lineCentroid.Y;
      centroidX += weightedCx;
      centroidY += weightedCy;
    }
    return new(Common.ToRoundedLong(centroidX), Common.ToRoundedLong(centroidY));
  }

  /// <summary>
  /// Snaps the point to the boundary, turns the line from that snap point to the end of its edge by
  /// a quarter turn, and stretches it into a long probe. Returns the distance from the point to the
  /// nearest place the probe crosses the polygon, or the fixed 10000 when it crosses nothing.
  /// </summary>
  public double InternalRayDist(IntPoint point)
  {
    var closestPoint = CPPoint(point);
    var closestIndex = ClosestSegmentIndex(closestPoint);
    var closestSegment = ExplodeToLines()[closestIndex];
    var cpToCornerVec = new PFLine(closestPoint, closestSegment.End());
    cpToCornerVec.Rotate(1, Math.PI / 2);
    cpToCornerVec.Extend(-10, (long)(100000 - cpToCornerVec.Length()));
    var intersections = IntersectsLine(cpToCornerVec);
    if (intersections.Any())
      return ClosestPointDistance(intersections, point);
    return 10000;
  }

  /// <summary>
  /// Each edge is cut separately against every cutter edge, so the pieces come out as separate
  /// polylines and never join across corners.
  /// </summary>
  public IEnumerable<PFPolyline> AxisAlignedDifferenceLineLevel(
    IEnumerable<PFMultiPoint> cutters
  )
  {
    foreach (var line in ExplodeToLines())
    {
      var diff = line.AxisAlignedDifference(cutters.SelectMany(c => c.ExplodeToLines()));
      foreach (var d in diff)
        yield return new PFPolyline(d.Points);
    }
  }

  /// <summary>
  /// A mirror reflection flips the winding, so reversing the points restores the original
  /// orientation.
  /// </summary>
  public override void MirrorYZ()
  {
    base.MirrorYZ();
    Reverse();
  }

  /// <summary>
  /// Only edges are tested, so a polygon lying wholly inside the other without touching its edges
  /// returns false. Contains(PFPolygon) depends on this.
  /// </summary>
  public bool Intersects(PFPolygon other)
  {
    foreach (var line in ExplodeToLines())
      foreach (var otherLine in other.ExplodeToLines())
        if (line.Intersects(otherLine).Item1)
          return true;
    return false;
  }

  public bool OuterCorner(int index) =>
    Common
      .EqualDoubles(
        Angle(Points[index], Points.Next(index), Points.Prev(index)),
        1.5 * Math.PI
      ); //270 degrees in radians

  /// <summary>
  /// After the line is split at the polygon edges, each piece lies wholly inside or wholly outside,
  /// so testing its midpoint is enough.
  /// </summary>
  public IEnumerable<PFLine> ClipIntersection(PFLine line)
  {
    foreach (var internalLine in line.SplitWithPolygon(this))
      if (Contains(internalLine.Centroid()))
        yield return internalLine;
  }

  /// <summary>
  /// Clipper can return no polygons, one polygon or several.
  /// </summary>
  public IEnumerable<PFPolygon> ClipIntersection(PFPolygon other)
  {
    Clipper clipper = new();
    clipper.AddPolygon(Points.ToList(), PolyType.ptSubject);
    clipper.AddPolygon(other.Points.ToList(), PolyType.ptClip);
    List<List<IntPoint>> solution = [];
    clipper.Execute(ClipType.ctIntersection, solution);
    return IntPointListsToPolygons(solution);
  }

  /// <summary>
  /// Takes two points on this polygon and splits it into two, adding the two split points to create two parts.
  /// </summary>
  public List<PFPolygon> Divide(IntPoint pointA, IntPoint pointB)
  {
    // Both points must lie within 0.1 of the boundary. Otherwise a single polygon built from the
    // current points is returned.
    if (Math.Max(Distance(pointA), Distance(pointB)) > 0.1)
      return [new(Points)];
    var lines = ExplodeToLines();
    int indexA = 0,
      indexB = 0;
    // For each point this finds the edge it lies on, skipping an edge that ends at the point. A
    // point on a vertex is therefore assigned to the edge that starts there, and if several edges
    // match, the last one wins.
    for (var i = 0; i < lines.Length; i++)
    {
      if (lines[i].Distance(pointA) < 0.1 && !SamePoint(lines[i].End(), pointA))
        indexA = i;
      if (lines[i].Distance(pointB) < 0.1 && !SamePoint(lines[i].End(), pointB))
        indexB = i;
    }

    var indexMin = Math.Min(indexA, indexB);
    var indexMax = Math.Max(indexA, indexB);
    var pointAFirst = indexA < indexB;

    List<IntPoint> pointsA = [];
    List<IntPoint> pointsB = [];
    // Example with a square P0..P3, A on edge 0 and B on edge 2. The first part is P0, A, B, P3
    // and the second is B, A, P1, P2, so the two parts share the cut A–B.
    for (var i = 0; i < lines.Length; i++)
    {
      if (i < indexMin)
        pointsA.Add(lines[i].Start());
      else if (i == indexMin)
      {
        pointsA.Add(lines[i].Start());
        pointsA.Add(pointAFirst ? pointA : pointB);
        pointsA.Add(pointAFirst ? pointB : pointA);

        pointsB.Add(pointAFirst ? pointB : pointA);
        pointsB.Add(pointAFirst ? pointA : pointB);
      }
      else if (i < indexMax)
        pointsB.Add(lines[i].Start());
      else if (i == indexMax)
      {
        pointsB.Add(lines[i].Start());
      }
      else
        pointsA.Add(lines[i].Start());
    }

    var polyA = new PFPolygon(pointsA);
    var polyB = new PFPolygon(pointsB);

    // A split point that falls on a vertex duplicates that vertex, so duplicates are removed here.
    polyA.RemoveDuplicateVertices();
    polyB.RemoveDuplicateVertices();

    return [polyA, polyB];
  }

  public bool HasArea() => Area() > tolerance;

  public void MakeCCW()
  {
    if (IsClockwise())
      Reverse();
  }

  public IEnumerable<PFPolygon> ClipDifference(PFPolygon polygon) =>
    ClipDifference([polygon]);

  /// <summary>
  /// All cutters are subtracted in one Clipper run.
  /// </summary>
  public IEnumerable<PFPolygon> ClipDifference(IEnumerable<PFPolygon> cutters)
  {
    Clipper clipper = new();
    clipper.AddPolygon(Points.ToList(), PolyType.ptSubject);
    foreach (var cutter in PolygonsToIntPoints(cutters))
      clipper.AddPolygon(cutter, PolyType.ptClip);
    List<List<IntPoint>> solution = [];
    clipper.Execute(ClipType.ctDifference, solution);
    return IntPointListsToPolygons(solution);
  }

  public IntPoint FindPerpVector(IntPoint point)
  {
    // The closest edge is copied so that rotating it leaves the polygon's own edge unchanged.
    var closestSegment = ClosestSegment(point).DeepCopy();
    closestSegment.Rotate(1, Math.PI / 2);
    return closestSegment.ToVector();
  }

  public IntPoint FindPerpVector(PFLine line)
  {
    // Keeps the polygon edges whose midpoints lie on the given line.
    var relevantLines = ExplodeToLines()
      .Where(l => line.Touches(l.Centroid()))
      .ToList();
    if (relevantLines.Count == 2) //corner inside of a polygon, find the segment closest to the line
    {
      var lineVec = line.ToVector();
      var angle1 = AngleBetweenPositive(lineVec, relevantLines.First().ToVector());
      var angle2 = AngleBetweenPositive(lineVec, relevantLines.Last().ToVector());
      var segment = relevantLines[angle1 < angle2 ? 0 : 1].DeepCopy();
      segment.Rotate(1, Math.PI / 2);
      return segment.ToVector();
    }
    else if (relevantLines.Count == 1) //edge of polygon, find segment closest to angle of the edge
    {
      return FindPerpVector(line.Centroid());
    }
    // If no polygon edge has its midpoint on the line, the line's own perpendicular is used.
    var perpendicular = line.DeepCopy();
    perpendicular.Rotate(1, Math.PI / 2);
    return perpendicular.ToVector();
  }

  public double FindRotationPerpVector(IntPoint point)
  {
    var perp = FindPerpVector(point);
    // Measured as the angle from unitY to the perpendicular of the closest edge.
    return AngleBetweenPositive(unitY, perp);
  }

  public int FindRotationPointInt(IntPoint point)
  {
    var perp = FindPerpVector(point);
    return VectorToOrthogonalRotationInt(perp);
  }

  /// <summary>
  /// Builds a centreline through the point, perpendicular to the closest edge, then thickens it
  /// into a rectangle of width 2 * halfWidth.
  /// </summary>
  public PFPolygon PerpRectangleFromCenterline(
    IntPoint point,
    int extendStart,
    int extendEnd,
    double halfWidth
  )
  {
    var closestSegment = ClosestSegment(point);
    PFLine perpSegment;
    // When the point coincides with the edge end, a line from the point to that end would have
    // zero length. Instead the line from the edge start to the point is turned the other way and
    // reversed.
    if (!point.ToPFPoint().Same(closestSegment.End().ToPFPoint()))
    {
      perpSegment = new PFLine(point, closestSegment.End());
      perpSegment.Rotate(1, Math.PI / 2);
    }
    else
    {
      perpSegment = new PFLine(closestSegment.Start(), point);
      perpSegment.Rotate(0, -Math.PI / 2);
      perpSegment.Reverse();
    }
    // The amount added at the end is reduced by the line's current length, truncated to an int.
    perpSegment.Extend(extendStart, extendEnd - (int)perpSegment.Length());
    return perpSegment.Thicken((int)Math.Round(2.0 * halfWidth));
  }

  public bool IsClockwise()
  {
    long sum = 0;
    for (int p = 0; p < Points.Length; p++)
    {
      var cur = Points[p];
      var next = Points.Next(p);
      // Sums (x2-x1)(y2+y1) over every edge. Example: (0,0), (0,10), (10,10), (10,0) gives 0 + 200
      // + 0 + 0 = 200, which is positive, so the polygon is clockwise with the y axis pointing up.
      sum += (next.X - cur.X) * (next.Y + cur.Y);
    }
    return sum > 0;
  }

  /// <summary>
  /// Next wraps around, so the last edge runs from the final point back to the first.
  /// </summary>
  public override PFLine[] ExplodeToLines() => [.. Points.Select((a, i) => new PFLine(a, Points.Next(i)))];

  public override PFPoly DeepCopyPFPoly() => DeepCopy();

  /// <summary>
  /// Gives 1 for an axis-aligned rectangle and less for shapes such as an L that fill less of their
  /// bounding box.
  /// </summary>
  public double Convexity()
  {
    var area = Area();
    var boundingBox = new PFBoundingBox(this);
    var boundingBoxArea = boundingBox.Area();
    return area / boundingBoxArea;
  }

  public double Area() => Clipper.Area(Points.ToList());

  public int ConnectivityCount(
    IEnumerable<PFPolygon> rooms,
    long minLengthToConsiderConnectivity
  )
  {
    var count = 0;
    foreach (var room in rooms)
    {
      // A room whose bounding box equals this polygon's is treated as the polygon itself and is
      // not counted.
      var boundingBox = new PFBoundingBox(this);
      if (
        !boundingBox.Same(new(room))
        && ConnectivityLength(room) >= minLengthToConsiderConnectivity
      )
        count++;
    }
    return count;
  }

  public long ConnectivityLength(PFPolygon other)
  {
    long length = 0;
    foreach (var line in ExplodeToLines())
      foreach (var otherLine in other.ExplodeToLines())
      {
        // Adds up the overlapping lengths of axis-aligned edges from the two polygons. Each
        // overlap is truncated to a long.
        var (start, end, found) = AxisAlignedLineIntersection(line, otherLine);
        if (found)
          length += (long)Geo.Distance(start, end);
      }
    return length;
  }

  public bool Contains(IntPoint p)
  {
    // The bounding-box check rejects far-away points before the even-odd crossing loop runs.
    if (!MakeBoundingBox().Contains(p))
      return false;
    var polySides = Points.Length;
    var result = false;
    var j = polySides - 1;
    for (var i = 0; i < polySides; i++)
    {
      // A ray is cast to the right and the result flips at each edge crossing. The half-open Y
      // test counts a vertex on the ray only once and skips horizontal edges, so the divisor is
      // never zero.
      if (
        ((Points[i].Y > p.Y) != (Points[j].Y > p.Y))
        && (
          p.X
          < (double)((Points[j].X - Points[i].X) * (p.Y - Points[i].Y)) / (Points[j].Y - Points[i].Y)
            + Points[i].X
        )
      )
        result = !result;
      j = i;
    }
    return result;
  }

  public bool Contains(PFPoint point) => Contains(point.ToIntPoint());

  /// <summary>
  /// If other has no points, FirstOrDefault yields the default point (0,0).
  /// </summary>
  public bool Contains(PFPolygon other) =>
    !Intersects(other) && Contains(other.Points.FirstOrDefault());

  public override void Simplify()
  {
    List<IntPoint> listPoint = [];
    for (var i = 0; i < Points.Length; i++)
    {
      // Angles are measured against the original neighbours, so every straight vertex in a
      // collinear run is removed in one pass.
      var ang = Geo.Angle(Points[i], Points.Prev(i), Points.Next(i)); //in radians
      if (!Common.EqualDoubles(Math.PI, ang))
        listPoint.Add(Points[i]);
    }
    Points = listPoint.ToArray();
    RemoveDuplicateVertices();
  }

  public List<PFPolygon> Offset(long amount)
  {
    // Uses miter joins. The offset can produce several polygons or none.
    var offsetResult = Clipper.OffsetPolygons(
      [Points.ToList()],
      amount,
      JoinType.jtMiter
    );
    var result = new List<PFPolygon>();
    foreach (var a in offsetResult)
      result.Add(new PFPolygon(a));
    return result;
  }

  public PFBoundingBox LargestEmptyRectangle(
    bool largestArea,
    IEnumerable<PFMultiPoint> nonRoomWalls
  )
  {
    return LargestRectangleInPolygon.Compute(this, largestArea, nonRoomWalls);
  }

  /// <summary>
  /// Replaces the points in place. Snapping can make neighbouring points equal.
  /// </summary>
  public void SnapToGrid(int gridSize) =>
    Points = Points.Select(p => Geo.SnapToGrid(p, gridSize)).ToArray();

  public override double Length()
  {
    double length = 0;
    for (var i = 0; i < Points.Length; i++)
    {
      var dist = Geo.Distance(Points[i], Points.Next(i));
      length += dist;
    }
    return length;
  }

  /// <summary>
  /// The dividers are first clipped to the polygon and combined with its edges. All these lines are
  /// split where they cross each other, and the resulting bounded cells become the returned
  /// polygons.
  /// </summary>
  public IEnumerable<PFPolygon> Split(List<PFLine> dividers)
  {
    var splitLines = new List<PFLine>();
    foreach (var divider in dividers)
      splitLines.AddRange(divider.ClipWithPolygon(this));
    splitLines.AddRange(ExplodeToLines());
    var splitEachOther = SplitLinesWithEachOther(splitLines);
    var cellBoundingLines = SplitByCellBounding(splitEachOther).Item1;
    return LinesToInternalPolygons(cellBoundingLines);
  }

  /// <summary>
  /// Points on the boundary are excluded through Touches, whichever way the crossing test would
  /// decide them.
  /// </summary>
  public bool FullyContains(IntPoint point) => Contains(point) && !Touches(point);

  public IEnumerable<PFLine> FilterOnFullContainment(IEnumerable<PFLine> segments)
  {
    foreach (var s in segments)
      if (FullyContains(s.Centroid()))
        yield return s;
  }

  public Polygon2D ToPolygon2D() => new(Points.Select(PointExtensions.ToPoint2D).ToArray());
}
