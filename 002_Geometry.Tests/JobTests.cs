/*
 * xUnit checks of the geometry library, one Fact per group of operations, each compared with
 * figures worked out by hand. Poly and Square build integer polygons from flat coordinate lists,
 * and RuleTests reuses them. The static lShape is shared by several tests and is never changed by
 * any of them. Square2D gives the same corner order in doubles, for the float geometry.
 */
using ClipperLib;
using Geometry;
using Geometry.Float;
using Newtonsoft.Json;
using Utils;
using Xunit;

/// <summary>
/// One test for each job of the library; the expected figures are worked out by hand.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Reads the values as x, y pairs; because the count is halved by integer division, an odd
    /// trailing value is ignored.
    /// </summary>
    internal static PFPolygon Poly(params long[] xy) =>
        new(Enumerable.Range(0, xy.Length / 2).Select(i => new IntPoint(xy[2 * i], xy[2 * i + 1])));

    /// <summary>
    /// Corners go (x0,y0), (x1,y0), (x1,y1), (x0,y1), which is counter-clockwise when x0 &lt; x1
    /// and y0 &lt; y1, so the areas come out positive.
    /// </summary>
    internal static PFPolygon Square(long x0, long y0, long x1, long y1) => Poly(x0, y0, x1, y0, x1, y1, x0, y1);

    static Polygon2D Square2D(double x0, double y0, double x1, double y1) =>
        new([new(x0, y0), new(x1, y0), new(x1, y1), new(x0, y1)]);

    // An L of 8000 by 4000 with 5000 by 3000 on top, split by a wall at x = 6500.
    static readonly PFPolygon lShape = Poly(0, 0, 8000, 0, 8000, 4000, 5000, 4000, 5000, 7000, 0, 7000);

    [Fact]
    public void PolygonBooleans()
    {
        // The squares overlap on x 5..10. The union is 15 by 10 = 150, the intersection 5 by 10 =
        // 50, and a minus b is the strip x 0..5, area 50, whose lowest corner is (0,0).
        var a = Square(0, 0, 10, 10);
        var b = Square(5, 0, 15, 10);
        Assert.Equal(150, Geo.Union([a, b]).Sum(p => p.Area()));
        Assert.Equal(50, a.ClipIntersection(b).Sum(p => p.Area()));
        Assert.Equal(new IntPoint(0, 0), a.ClipDifference(b).Single().Points.OrderBy(p => p.X + p.Y).First());
        Assert.Equal(50, a.ClipDifference(b).Sum(p => p.Area()));
        Assert.Equal(1.0 / 3, Geo.JI(a, b), 9);
        // The float versions on Polygon2D must give the same figures as the integer ones.
        Assert.Equal(50, GeoFloat.Intersection(Square2D(0, 0, 10, 10), Square2D(5, 0, 15, 10)).Sum(p => p.Area()));
        Assert.Equal(150, GeoFloat.Union([Square2D(0, 0, 10, 10), Square2D(5, 0, 15, 10)]).Sum(p => p.Area()));
    }

    [Fact]
    public void OffsetKeepsSquareCorners()
    {
        // Offsetting by 2 gives 14 by 14 = 196, the full area with square corners; rounded corners
        // would come out smaller. An offset of -2 gives 6 by 6 = 36.
        Assert.Equal(14 * 14, Square(0, 0, 10, 10).Offset(2).Single().Area());
        Assert.Equal(6 * 6, Square(0, 0, 10, 10).Offset(-2).Single().Area());
    }

    [Fact]
    public void SplitIntoRoomsIgnoresDanglingWalls()
    {
        // The wall at x = 6500 cuts off 1500 by 4000 = 6,000,000 and leaves 6500 by 4000 + 5000 by
        // 3000 = 41,000,000. The wall from (2000,7000) to (2000,5000) touches the outline at one
        // end only, so it splits nothing.
        var rooms = lShape.Split([new PFLine(6500, 0, 6500, 4000), new PFLine(2000, 7000, 2000, 5000)]).ToList();
        Assert.Equal([1500 * 4000, 6500 * 4000 + 5000 * 3000], rooms.Select(r => r.Area()).OrderBy(a => a));
        Assert.All(rooms, r => Assert.False(r.IsClockwise()));
        // The larger room keeps the L's six corners, with (6500,0) and (6500,4000) in place of the
        // cut-off ones.
        Assert.Equal(6, rooms.Max(r => r.Points.Length));
    }

    [Fact]
    public void SlantedWallEndingOnTwoEdgesSplitsRoom()
    {
        // A diamond of 2,000,000 mm2 cut corner to corner of its inner square: the wall's ends lie on two edges.
        var diamond = Poly(0, -1000, 1000, 0, 0, 1000, -1000, 0);
        // Both ends of the cut satisfy x + y = -1000 or x + y = 1000, so they lie on two opposite
        // edges, and each half is 1,000,000.
        Assert.Equal([1000000.0, 1000000], diamond.Split([new PFLine(-500, -500, 500, 500)]).Select(r => (double)r.Area()));
        // A wall through two corners meets each on two edges.
        Assert.Equal([5000.0, 5000], Square(0, 0, 100, 100).Split([new PFLine(-50, -50, 150, 150)]).Select(r => (double)r.Area()));
    }

    [Fact]
    public void LargestEmptyRectangleAvoidsOtherWalls()
    {
        // Of the larger room's rectangles, 5000 by 7000 = 35,000,000 beats 6500 by 4000 =
        // 26,000,000.
        var room = lShape.Split([new PFLine(6500, 0, 6500, 4000)]).OrderBy(r => r.Area()).Last();
        var box = room.LargestEmptyRectangle(true, []);
        Assert.Equal((0, 5000, 0, 7000), (box.X.Va, box.X.Vb, box.Y.Va, box.Y.Vb));
        // Wall points on the rectangle's border are allowed; one inside rejects it.
        Assert.Equal(35000000, room.LargestEmptyRectangle(true, [new PFLine(5000, 5000, 5000, 6000)]).Area());
        // The point (1000,5000) lies inside the 5000 by 7000 box, and here the method yields a
        // result of zero area.
        Assert.Equal(0, room.LargestEmptyRectangle(true, [new PFLine(1000, 5000, 1000, 5500)]).Area());
    }

    [Fact]
    public void LargestRectangleInPolygonWithHole()
    {
        // Square 10 by 10 with a hole at x 2..4, y 3..5: the strip right of the hole is 6 by 10.
        Polygon2DWithHoles Shape() => new(Square2D(0, 0, 10, 10), [Square2D(2, 3, 4, 5)]);
        // The candidate strips around the hole are 2 by 10 = 20 on the left, 6 by 10 = 60 on the
        // right, 10 by 3 = 30 below and 10 by 5 = 50 above. Area is taken with Abs, so the
        // orientation does not matter.
        var rectangle = new LargestRectangleInPolygonWithHoles(Shape()).LargestRectangle();
        Assert.Equal(60, Math.Abs(rectangle.Area()), 6);
        Assert.Equal((4, 10), (rectangle.Points.Min(p => Math.Round(p.X, 6)), rectangle.Points.Max(p => Math.Round(p.X, 6))));
        // The cell-grid variant fills LargestRectanglePolygon only as a side effect, so
        // LargestRectangle must be called before the property is read.
        var grid = new LargestRectangleInPolygonWithHolesCellGrid(Shape());
        grid.LargestRectangle();
        Assert.Equal(60, Math.Abs(grid.LargestRectanglePolygon.Area()), 6);
        Assert.Equal(4, grid.LargestRectanglePolygon.Points.Min(p => Math.Round(p.X, 6)));
        // A triangle holds no candidate rectangle, nor any whole grid cell.
        Polygon2DWithHoles Triangle() => new(new([new(0, 0), new(10, 0), new(0, 10)]), []);
        Assert.Null(new LargestRectangleInPolygonWithHoles(Triangle()).LargestRectangle());
        grid = new LargestRectangleInPolygonWithHolesCellGrid(Triangle());
        grid.LargestRectangle();
        Assert.Null(grid.LargestRectanglePolygon);
    }

    [Fact]
    public void RasterFillsCellsInsidePolygon()
    {
        var matrix = new Matrix(6, 5, 2);
        // 300 by 200 on a grid of 100 covers 3 by 2 cells, shifted by the padding of 1.
        matrix.Fill2D(100, 1, Square(0, 0, 300, 200), 0, 1.0);
        Assert.Equal(6, matrix.Values.Count(v => v == 1.0));
        Assert.Equal(1.0, matrix.Values[matrix.ToIndex(2, 2, 0, -1)]);
        Assert.Equal(1.0, matrix.Values[matrix.ToIndex(4, 3, 0, -1)]);
        // The point 150,150 lies in one grid cell; it lands at (3,3) on layer 1, and no other cell
        // gets 2.0.
        matrix.Fill2DPoint(100, 1, new IntPoint(150, 150), 1, 2.0);
        Assert.Equal(2.0, matrix.Values.Single(v => v == 2.0));
        Assert.Equal(2.0, matrix.Values[matrix.ToIndex(3, 3, 1, -1)]);
        // Cell 2 less the padding of 1, times the grid size of 100, gives 100.
        Assert.Equal(new IntPoint(100, 100), Raster.FromGridCoordinates(2, 2, 1, 100));
    }

    [Fact]
    public void SegmentOperations()
    {
        Assert.Equal(Tuple.Create(true, new IntPoint(5, 5)), new PFLine(0, 0, 10, 10).Intersects(new PFLine(0, 10, 10, 0)));
        var line = new PFLine(0, 0, 10, 0);
        // Cutters at x = 3 and x = 7 split the 10-long line into pieces of 3, 4 and 3.
        Assert.Equal([3.0, 4, 3], line.SplitWithLines([new PFLine(3, -1, 3, 1), new PFLine(7, -1, 7, 1)]).Select(l => l.Length()));
        // The square covers x 4..6 of the line, leaving two pieces of 4.
        Assert.Equal([4.0, 4], line.Difference(Square(4, -1, 6, 1)).Select(l => l.Length()));
        Assert.Equal([0, 10], new PFLine(-5, 5, 15, 5).ClipWithPolygon(Square(0, 0, 10, 10)).Single().Points.Select(p => p.X));
        // The two lines cross at (5,5), so each is split into two, giving four pieces.
        Assert.Equal(4, Geo.SplitLinesWithEachOther([new PFLine(0, 5, 10, 5), new PFLine(5, 0, 5, 10)]).Count);
        // A line and its reverse count as duplicates, so only one is kept.
        Assert.Single(Geo.RemoveDuplicates([line, new PFLine(10, 0, 0, 0)]));
        var joined = Geo.RandomlyJoinLines([new PFLine(1, 0, 1, 1), new PFLine(0, 0, 1, 0)]).Single();
        // The lines are joined at their shared end (1,0) and come out ordered from (0,0), though
        // they were given in the other order.
        Assert.Equal([new IntPoint(0, 0), new IntPoint(1, 0), new IntPoint(1, 1)], joined.Points);
    }

    [Fact]
    public void AxisAlignedUnionOverlapAndDifference()
    {
        var union = Geo.AxisAlignedLineUnion([new PFLine(0, 0, 5, 0), new PFLine(3, 0, 8, 0), new PFLine(0, 1, 2, 1)]).ToList();
        // The two lines on y = 0 overlap and merge into 0..8; the line on y = 1 stays apart at
        // length 2.
        Assert.Equal([8.0, 2], union.Select(l => l.Length()));
        // A reversed second line still overlaps on 3..5, with the flag set; the parallel lines on
        // y = 0 and y = 1 leave the flag false.
        Assert.Equal(Tuple.Create(new IntPoint(3, 0), new IntPoint(5, 0), true), Geo.AxisAlignedLineIntersection(new PFLine(0, 0, 5, 0), new PFLine(8, 0, 3, 0)));
        Assert.False(Geo.AxisAlignedLineIntersection(new PFLine(0, 0, 5, 0), new PFLine(0, 1, 5, 1)).Item3);
        Assert.Equal([2.0, 6], new PFLine(0, 0, 10, 0).AxisAlignedDifference([new PFLine(2, 0, 4, 0)]).Select(l => l.Length()));
        // The squares share the edge x = 10 from y = 2 to y = 8, which is 6 long.
        Assert.Equal(6, Square(0, 0, 10, 10).IntersectLineLevel([Square(10, 2, 20, 8)]).Single().Length());
        var remaining = Square(0, 0, 10, 10).AxisAlignedDifferenceLineLevel([new PFPolyline([new(10, 2), new(10, 8)])]);
        // The square's perimeter of 40, less the 6 covered at x = 10, leaves 34.
        Assert.Equal(34, remaining.Sum(p => p.Length()));
    }

    [Fact]
    public void RoomConnectivityBySharedWall()
    {
        var a = Square(0, 0, 10, 10);
        var b = Square(10, 2, 20, 8);
        Assert.Equal(6, a.ConnectivityLength(b));
        // At a threshold of 6, b counts but a itself does not; a threshold of 7 is above the
        // shared 6, so nothing counts.
        Assert.Equal(1, a.ConnectivityCount([a, b], 6));
        Assert.Equal(0, a.ConnectivityCount([a, b], 7));
    }

    [Fact]
    public void NearestPointsAndSnapping()
    {
        var square = Square(0, 0, 10, 10);
        Assert.Equal(new IntPoint(5, 10), square.CPPoint(new IntPoint(5, 15)));
        Assert.Equal(5, square.Distance(new IntPoint(5, 15)));
        Assert.Equal(new IntPoint(3, 3), Geo.ClosestPoint(new IntPoint(4, 4), [new(0, 0), new(3, 3), new(9, 9)]));
        // The point (3,3) is 3 from the line y = 0 and 2 from the line y = 5, and the smaller
        // distance is returned.
        Assert.Equal(2, Geo.CPDistanceLines([new PFLine(0, 0, 10, 0), new PFLine(0, 5, 10, 5)], new IntPoint(3, 3)));
        var point = new PFPoint(12, 4);
        // SnapTo changes the point itself, moving it onto the nearest edge, x = 10.
        point.SnapTo(square);
        Assert.Equal((10, 4), (point.X, point.Y));
    }

    [Fact]
    public void ArcLengthParameterAndAlignment()
    {
        var path = new PFPolyline([new(0, 0), new(10, 0), new(10, 10)]);
        // The path is 20 long, and (10,5) lies 10 + 5 = 15 along it, which gives 0.75.
        Assert.Equal(0.75, path.Evaluate(new IntPoint(10, 5)));
        Assert.Equal(new IntPoint(10, 10), path.PointOnRelativeLength(1));
        var line = new PFLine(50, 0, 20, 0);
        // The line is reversed in place so that it starts at (20,0) and runs in +X, the same way
        // as the square's bottom edge from (0,0) to (100,0).
        line.AlignWithPolygon(Square(0, 0, 100, 100));
        Assert.Equal(new IntPoint(20, 0), line.Start());
    }

    [Fact]
    public void PlacementTransforms()
    {
        var line = new PFLine(0, 0, 10, 0);
        // The end (10,0) is mirrored to (-10,0), turned counter-clockwise by pi/2 to (0,-10), then
        // moved by (100,0), which gives (100,-10).
        line.Transform(new Transform(true, Math.PI / 2, new IntPoint(100, 0)));
        Assert.Equal([new IntPoint(100, 0), new IntPoint(100, -10)], line.Points);
        Assert.Equal(new IntPoint(20, 30), Geo.ScalePoint(new IntPoint(10, 10), new IntPoint(0, 0), 2, 3));
        // Each coordinate goes to the nearest multiple of 100: 149 becomes 100 and 151 becomes
        // 200.
        Assert.Equal(new IntPoint(100, 200), Geo.SnapToGrid(new IntPoint(149, 151), 100));
        Assert.Equal(new IntPoint(-1, 0), Geo.RotatePoint(Geo.origin, Geo.unitY, Math.PI / 2));
        // (0,1) turned by -pi/2 is (1,0), which is what this returns.
        Assert.Equal(new IntPoint(1, 0), Geo.RotationToVector(-Math.PI / 2));
    }

    [Fact]
    public void WallAndDoorShapes()
    {
        var line = new PFLine(0, 0, 100, 0);
        Assert.Equal(100 * 20, line.Thicken(20).Area());
        // Extending adds the thickness to the length, 100 to 120, so the result is 120 by 20.
        Assert.Equal(120 * 20, line.ThickenAndExtend(20).Area());
        // A positive offset puts the rectangle on the left of a line running in +X; Drawing passes
        // a negative depth so that furniture lies to the right.
        Assert.Equal([new IntPoint(0, 0), new(100, 0), new(100, 20), new(0, 20)], line.RectangleByOffset(20).Points);
        // 30 is half of 10 times 6, the area of a triangle with those two sizes.
        Assert.Equal(30, line.CreateArrowHead(10, 6).Area());
        var door = Square(0, 0, 1000, 1000).PerpRectangleFromCenterline(new IntPoint(500, 0), 0, 200, 50);
        // With 50 on each side of x = 500, the door is 100 wide along the edge and 200 deep into
        // the square.
        Assert.Equal((450L, 550L, 0L, 200L), (door.Points.Min(p => p.X), door.Points.Max(p => p.X), door.Points.Min(p => p.Y), door.Points.Max(p => p.Y)));
        // 5 is half the side, so each square is 10 by 10.
        Assert.Equal(100, Geo.CreateSquares([new IntPoint(0, 0)], 5).Single().Area());
    }

    [Fact]
    public void PolygonMeasuresAndTests()
    {
        var clockwise = Poly(0, 0, 0, 10, 10, 10, 10, 0);
        Assert.Equal(-100, clockwise.Area());
        clockwise.MakeCCW();
        Assert.Equal(100, clockwise.Area());
        Assert.True(clockwise.IsRectangle());
        Assert.False(lShape.IsRectangle());
        // The L's 47,000,000 over its 8000 by 7000 bounding box of 56,000,000.
        Assert.Equal(47.0 / 56, lShape.Convexity(), 9);
        Assert.Equal(5, lShape.ConvexCorners().Count());
        // Only (5000,4000), at index 3, turns inwards.
        Assert.Equal([3], lShape.ConcavePointIndexes());
        Assert.True(lShape.Contains(new IntPoint(1000, 6000)));
        Assert.False(lShape.Contains(new IntPoint(6000, 6000)));
        // (0,3000) lies on the outline, which FullyContains does not count as inside.
        Assert.False(lShape.FullyContains(new IntPoint(0, 3000)));
        Assert.Equal([50.0, 50], Square(0, 0, 10, 10).Divide(new IntPoint(5, 0), new IntPoint(5, 10)).Select(p => p.Area()));
        Assert.True(Geo.ContainsDonuts([Square(0, 0, 10, 10), Square(2, 2, 4, 4)]));
        // The two boxes only touch along x = 10, which does not count as an intersection.
        Assert.False(Geo.BBIntersection([Square(0, 0, 10, 10).MakeBoundingBox(), Square(10, 0, 20, 10).MakeBoundingBox()]));
        // The ray leaves the nearest wall inwards and meets the opposite one, 6 away.
        Assert.Equal(6, Square(0, 0, 10, 10).InternalRayDist(new IntPoint(5, 4)));
    }

    [Fact]
    public void PolylineMorph()
    {
        var morph = new PFPolyline([new(0, 0), new(10, 0)]).Morph(new PFPolyline([new(0, 10), new(10, 10)]), 0.3);
        // At 0.3, each point moves 3 of the 10 from y = 0 towards y = 10.
        Assert.Equal([new IntPoint(0, 3), new IntPoint(10, 3)], morph.Points);
        // Unequal counts whose last segments turn differently pair their last points.
        morph = new PFPolyline([new(0, 0), new(10, 0), new(10, 10)]).Morph(new PFPolyline([new(0, 10), new(10, 20)]), 0.5);
        // The middle point (10,0) pairs with the other line's first point (0,10), giving (5,5),
        // and the last points (10,10) and (10,20) give (10,15).
        Assert.Equal([new IntPoint(0, 5), new IntPoint(5, 5), new IntPoint(10, 15)], morph.Points);
    }

    [Fact]
    public void ConversionsAndJson()
    {
        var polygon = Square2D(0.4, 0, 10.6, 10).ToPFPolygon();
        // 0.4 rounds to 0 and 10.6 to 11, so the polygon is 11 by 10 = 110.
        Assert.Equal([0L, 11, 11, 0], polygon.Points.Select(p => p.X));
        Assert.Equal(110, polygon.ToPolygon2D().Area());
        Assert.Equal(new IntPoint(2, -3), new Point2D(1.5, -2.6).ToIntPoint());
        var polyline = new PFPolyline([new(0, 0), new(3, 4)]).ToPolyline2D();
        Assert.Equal(5, polyline.Length());
        Assert.Equal(new IntPoint(3, 4), polyline.ToPFPolyline().End());
        // A JSON object holding only a Points array is enough to build a line; here the line from
        // (1,2) to (4,6) is 3 by 4, so 5 long.
        var line = JsonConvert.DeserializeObject<PFLine>("{\"Points\":[{\"X\":1,\"Y\":2},{\"X\":4,\"Y\":6}]}");
        Assert.Equal(5, line.Length());
    }

    [Fact]
    public void ConnectivityGraphMergesNearEndpoints()
    {
        // The 0.001 gap is under the 0.01 tolerance, so (1,0) and (1.001,0) become one node,
        // leaving three nodes and two edges in the order the lines were given.
        var graph = Line2D.CreateConnectivitGraph([new Line2D(new(0, 0), new(1, 0)), new Line2D(new(1.001, 0), new(2, 0))], 0.01);
        Assert.Equal(3, graph.Nodes.Count);
        Assert.Equal([(0, 1), (1, 2)], graph.Edges.Select(e => (e.From, e.To)));
    }
}
