/*
 * Drives Input.FetchInput and RepickInput for the three plan commands with console lines as picks,
 * then checks ConvertInput's millimetre results and the printed messages. Doc builds the document
 * the picks refer to and makes it active. Typed boundary segment numbers count on from the
 * document's own objects, so they shift with how many objects a test adds. An empty line cancels
 * the current step, and the tests show that earlier picks and the document's object count survive
 * a cancel.
 */
using PlanFinderRhino8.Shared;
using Rhino;
using Rhino.Geometry;
using RhinoUtils;
using WPF.InputFeedback;
using Xunit;
using static Drawings;

/// <summary>
/// The plan commands from Input on, past the licence check that stops them in the host: picks are
/// typed as the host's stand-in reads them, by name or by index in the document.
/// </summary>
public class InputTests
{
    internal static RhinoDoc Doc(params (string name, GeometryBase geometry, string layer)[] objects)
    {
        // Layers are created only for the objects that name one; the others go on Default.
        var doc = New(objects.Where(o => o.layer != null).Select(o => o.layer).Distinct());
        foreach (var (name, geometry, layer) in objects)
            doc.Objects.Add(geometry, doc.On(layer ?? "Default", name));
        return RhinoDoc.ActiveDoc = doc;
    }

    /// <summary>
    /// Formats a multipoint as "x,y x,y" in millimetres.
    /// </summary>
    static string Points(Geometry.PFMultiPoint multiPoint) => string.Join(" ", multiPoint.Points.Select(p => $"{p.X},{p.Y}"));

    [Fact]
    public void RectangularTakesBoundaryFacadesWallsAndEntrance()
    {
        // The temporary boundary segments follow the four objects: 4 bottom, 5 east, 6 top, 7 west.
        var doc = Doc(("boundary", Rectangle(0, 0, 10, 8), null), ("wall", Polyline(6, 0, 6, 8), null),
            ("slant", Polyline(1, 1, 3, 2), null), ("edge", Polyline(2, 8, 5, 8), null));
        var user = new InputUser(true, UnitSystem.Meters);
        // With four objects in the document, "4 6" picks the bottom and top edges as facades, and
        // "wall slant edge" offers three wall candidates.
        var output = Host.Type("boundary\n4 6\nwall slant edge\n8,-1\n", () => new Input(user).FetchInput(CommandType.Rectangular), out var ok);

        Assert.True(ok);
        // Of the three candidates only "wall" is kept; "slant" prints this message.
        Assert.Contains("Didn't add internal wall because it wasn't axis aligned", output);
        // The temporary boundary segments are gone again after the command.
        Assert.Equal(4, doc.Objects.Count);
        var input = new ConvertInput(user, UnitSystem.Meters);
        Assert.Equal("0,0 10000,0 10000,8000 0,8000", Points(input.Boundary));
        Assert.Equal(["0,0 10000,0", "10000,8000 0,8000"], input.Facades.Select(Points));
        Assert.Equal(["6000,0 6000,8000"], input.InternalWalls.Select(Points));
        Assert.Equal([(8000L, 0L)], input.EntrancePoints.Select(p => (p.X, p.Y)));
        Assert.Empty(input.EntranceLines);
        // 10 by 8 m is 80e6 mm², checked to 3 decimals.
        Assert.Equal(80e6, input.Conversion.CurveToPolygon2D(user.Boundary).Area(), 3);
    }

    [Fact]
    public void ConcaveTakesNoInternalWalls()
    {
        // An L-shape; with one object in the document, segment 1 runs from (0, 0) to (8, 0), 2
        // from (8, 0) to (8, 4), and 3 from (8, 4) to (5, 4).
        Doc(("boundary", Polyline(0, 0, 8, 0, 8, 4, 5, 4, 5, 7, 0, 7, 0, 0), null));
        var user = new InputUser(false, UnitSystem.Meters);
        // Concave asks for no walls, so the lines are boundary, facades "1 3" and the entrance
        // (-1, 3), which lands at (0, 3000) on the west edge.
        var output = Host.Type("boundary\n1 3\n-1,3\n", () => new Input(user).FetchInput(CommandType.Concave), out var ok);

        Assert.True(ok);
        Assert.DoesNotContain("internal walls", output);
        var input = new ConvertInput(user, UnitSystem.Meters);
        Assert.Equal(["0,0 8000,0", "8000,4000 5000,4000"], input.Facades.Select(Points));
        Assert.Equal([(0L, 3000L)], input.EntrancePoints.Select(p => (p.X, p.Y)));
    }

    [Fact]
    public void ParametricPlanTakesEntranceSegmentOrPoint()
    {
        Doc(("boundary", Rectangle(0, 0, 10, 8), null), ("door", new Point(new Point3d(3, -0.5, 0)), null));
        var user = new InputUser(false, UnitSystem.Meters);
        // ParametricPlan asks only for the boundary and the entrance; "2" is the bottom segment,
        // taken as an entrance line.
        Host.Type("boundary\n2\n", () => new Input(user).FetchInput(CommandType.ParametricPlan), out var ok);
        Assert.True(ok);
        Assert.Equal(["0,0 10000,0"], new ConvertInput(user, UnitSystem.Meters).EntranceLines.Select(Points));

        // A circle is taken with straight edges; the point object is projected onto it.
        Doc(("boundary", new Circle(new Point3d(0, 0, 0), 3).ToNurbsCurve(), null), ("door", new Point(new Point3d(4, 0, 0)), null));
        user = new InputUser(false, UnitSystem.Meters);
        Host.Type("boundary\ndoor\n", () => new Input(user).FetchInput(CommandType.ParametricPlan), out ok);
        // The 3 m circle comes back as a polyline, and the point (4, 0) projects to (3000, 0) on
        // it.
        Assert.True(ok && user.Boundary.IsPolyline() && user.EntrancePointSet);
        var input = new ConvertInput(user, UnitSystem.Meters);
        Assert.Equal([(3000L, 0L)], input.EntrancePoints.Select(p => (p.X, p.Y)));
        Assert.Empty(input.EntranceLines);
    }

    [Fact]
    public void CancellingKeepsEarlierPicks()
    {
        var doc = Doc(("boundary", Rectangle(0, 0, 10, 8), null));
        var user = new InputUser(true, UnitSystem.Meters);
        // The empty line cancels at the facade step: the command fails, the boundary pick stays,
        // and the temporary segments are removed, leaving one object.
        Host.Type("boundary\n\n", () => new Input(user).FetchInput(CommandType.Rectangular), out var ok);
        Assert.False(ok);
        Assert.NotNull(user.Boundary);
        Assert.Empty(user.Facades);
        Assert.Equal(1, doc.Objects.Count);
    }

    /// <summary>
    /// Each case holds the command, the boundary drawn and the expected message. The areas shown
    /// are 2 × 3 = 6 m² and 40 × 30 = 1200 m².
    /// </summary>
    public static IEnumerable<object[]> InvalidBoundaries() =>
    [
        [CommandType.ParametricPlan, Polyline(0, 0, 10, 8, 10, 0, 0, 8, 0, 0), "The boundary must not cross itself."],
        [CommandType.Rectangular, Polyline(0, 0, 10, 0, 8, 8, 0, 8, 0, 0), "The boundary of a rectangular plan must have only horizontal and vertical edges."],
        [CommandType.Concave, Rectangle(0, 0, 2, 3), "The plan area must lie between 10 and 1000 m2; this boundary holds 6 m2."],
        [CommandType.Rectangular, Rectangle(0, 0, 40, 30), "The plan area must lie between 10 and 1000 m2; this boundary holds 1200 m2."],
    ];

    [Theory]
    [MemberData(nameof(InvalidBoundaries))]
    public void InvalidBoundaryStopsTheCommand(CommandType commandType, Curve boundary, string message)
    {
        Doc(("boundary", boundary, null));
        // The flag passed to InputUser is true only for the rectangular command, as in the other
        // tests.
        var output = Host.Type("boundary\n", () => new Input(new InputUser(commandType == CommandType.Rectangular, UnitSystem.Meters)).FetchInput(commandType), out var ok);
        Assert.False(ok);
        Assert.Contains(message, output);
    }

    [Fact]
    public void ConcaveBoundaryMayNotHoldABakedPlan()
    {
        // The square on PF_Walls lies inside the boundary, which is what the concave command
        // refuses.
        Doc(("boundary", Rectangle(0, 0, 10, 8), null), ("baked", Rectangle(1, 1, 2, 2), "PF_Walls"));
        var output = Host.Type("boundary\n", () => new Input(new InputUser(false, UnitSystem.Meters)).FetchInput(CommandType.Concave), out var ok);
        Assert.False(ok);
        Assert.Contains("The boundary already holds a plan", output);
        // Other commands do not look at the layers.
        Host.Type("boundary\n2\n", () => new Input(new InputUser(false, UnitSystem.Meters)).FetchInput(CommandType.ParametricPlan), out ok);
        Assert.True(ok);
    }

    [Fact]
    public void RepicksReplaceOneInputUnlessCancelled()
    {
        Doc(("boundary", Rectangle(0, 0, 10, 8), null));
        var user = new InputUser(true, UnitSystem.Meters);
        var input = new Input(user);
        // The first run is cancelled at the entrance step; the second completes, so the repicks
        // below start from a full set of picks.
        Host.Type("boundary\n1\n\n", () => input.FetchInput(CommandType.Concave), out _);
        Host.Type("boundary\n1\n5,9\n", () => input.FetchInput(CommandType.Concave), out _);

        // Repicking the entrance point replaces it; (2, 9) projects to (2000, 8000) on the top
        // edge.
        Host.Type("2,9\n", () => { input.RepickInput(new InputFeedback(InputEntityType.EntrancePoint, InputGeometryType.Point)); return true; }, out _);
        Assert.Equal([(2000L, 8000L)], new ConvertInput(user, UnitSystem.Meters).EntrancePoints.Select(p => (p.X, p.Y)));
        // Segment 3 is the top edge; an entrance line replaces the point, so EntrancePointSet
        // turns false.
        Host.Type("3\n", () => { input.RepickInput(new InputFeedback(InputEntityType.EntrancePoint, InputGeometryType.Lines)); return true; }, out _);
        Assert.Equal(["10000,8000 0,8000"], new ConvertInput(user, UnitSystem.Meters).EntranceLines.Select(Points));
        Assert.False(user.EntrancePointSet);
        // Segments 2 and 4, the east and west edges, replace the earlier facade.
        Host.Type("2 4\n", () => { input.RepickInput(new InputFeedback(InputEntityType.Facade, InputGeometryType.Lines)); return true; }, out _);
        Assert.Equal(["10000,0 10000,8000", "0,8000 0,0"], new ConvertInput(user, UnitSystem.Meters).Facades.Select(Points));
        // An empty line cancels the repick, so the two facades stay and only the boundary object
        // remains in the document.
        Host.Type("\n", () => { input.RepickInput(new InputFeedback(InputEntityType.Facade, InputGeometryType.Lines)); return true; }, out _);
        Assert.Equal(2, user.Facades.Count);
        Assert.Equal(1, RhinoDoc.ActiveDoc.Objects.Count);
    }
}
