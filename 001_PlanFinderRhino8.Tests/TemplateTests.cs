using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using static Drawings;

public class TemplateTests
{
    static readonly string[] OutputLayers = ["Generated Wall", "Generated Window", "Generated Error", "Generated Closet", "Generated Kitchen"];

    /// <summary>
    /// The plan of the library tests as a template: 10 by 8, split at x = 6, with a window, an
    /// entrance door at (8, 0), a door at (6, 4), a kitchen on the west wall and a closet on the
    /// north wall.
    /// </summary>
    static RhinoDoc Template(Action<RhinoDoc> change = null)
    {
        var doc = LibraryTests.Plan("T");
        foreach (var layer in OutputLayers)
            doc.Layers.Add(new Layer { Name = layer });
        change?.Invoke(doc);
        return doc;
    }

    static RhinoDoc Generate(RhinoDoc template, out string output)
    {
        var folder = TempFolder();
        var (model, result) = (Path.Combine(folder, "template.3dm"), Path.Combine(folder, "generated.3dm"));
        template.Save(model);
        output = Host.Run($"PFGenerateGeometry\nSave {result}\n", model);
        var generated = RhinoDoc.OpenHeadless(result);
        Directory.Delete(folder, true);
        return generated;
    }

    /// <summary>
    /// The closed outlines on the layer as area and box (x0, y0, x1, y1), rounded to millimetres,
    /// in order of their box.
    /// </summary>
    static List<(double, double, double, double, double)> Outlines(RhinoDoc doc, string layer) =>
        doc.Objects.FindByLayer(layer).Select(o => (Curve)o.Geometry).Where(c => c.IsClosed).Select(c =>
        {
            c.TryGetPolyline(out var p);
            var area = Math.Abs(p.Zip(p.Skip(1), (a, b) => a.X * b.Y - b.X * a.Y).Sum() / 2);
            var box = c.GetBoundingBox(true);
            return (Math.Round(area, 4), Math.Round(box.Min.X, 3), Math.Round(box.Min.Y, 3), Math.Round(box.Max.X, 3), Math.Round(box.Max.Y, 3));
        }).OrderBy(o => o.Item2).ThenBy(o => o.Item3).ThenBy(o => o.Item1).ToList();

    [Fact]
    public void GeneratesWallWindowKitchenAndClosetOutlines()
    {
        var doc = Generate(Template(), out var output);
        Assert.Contains("PFGenerateGeometry: Success", output);
        // Exterior walls 200 wide, open at the window (2..4) and the door (7.5..8.5): a U from 8.5
        // round to 2 and a piece from 4 to 7.5. Interior walls 100 wide from the exterior face to
        // the door opening (3.55..4.45) and on. The U: 10.2 * 8.2 - 9.8 * 7.8 less the 6.5 gap.
        Assert.Equal([
            (5.9, -0.1, -0.1, 10.1, 8.1),
            (0.7, 4, -0.1, 7.5, 0.1),
            (0.345, 5.95, 0.1, 6.05, 3.55),
            (0.345, 5.95, 4.45, 6.05, 7.9)
        ], Outlines(doc, "Generated Wall"));
        Assert.Equal([(0.4, 2, -0.1, 4, 0.1), (0.12, 2, -0.03, 4, 0.03)], Outlines(doc, "Generated Window").OrderBy(o => o.Item1).Reverse());
        // 600 deep from the wall faces.
        Assert.Equal([(1.2, 0.1, 5, 0.7, 7)], Outlines(doc, "Generated Kitchen"));
        Assert.Equal([(1.2, 7, 7.3, 9, 7.9)], Outlines(doc, "Generated Closet"));
    }

    public static IEnumerable<object[]> InvalidTemplates() =>
    [
        [(Action<RhinoDoc>)(d => d.Layers.FindName("Meta").Name = "Meta2"), "Error: The following layer does not exist in your file: Meta. Please add the layer to your file again."],
        [(Action<RhinoDoc>)(d => d.Layers.FindName("Generated Closet").Name = "Closet2"), "Error: The following layer does not exist in your file: Generated Closet."],
        [(Action<RhinoDoc>)(d => d.Objects.Delete(d.Objects.FindByLayer("Frame").Select(o => o.Id).ToList(), true)), "There's no frame in your file."],
        [(Action<RhinoDoc>)(d => d.Add("Frame", Rectangle(20, 20, 30, 30))), "There are too many frames in your file."],
        [(Action<RhinoDoc>)(d =>
        {
            d.Objects.Delete(d.Objects.FindByLayer("Frame").Select(o => o.Id).ToList(), true);
            d.Add("Frame", Polyline(-1, -1, 11, -1, 11, 9));
        }), "The geometry in the frame layer is not closed."],
    ];

    [Theory]
    [MemberData(nameof(InvalidTemplates))]
    public void InvalidTemplateGeneratesNothing(Action<RhinoDoc> change, string message)
    {
        var doc = Generate(Template(change), out var output);
        Assert.Contains(message, output);
        Assert.Contains("PFGenerateGeometry: Failure", output);
        Assert.All(OutputLayers, l => Assert.Empty(doc.Objects.FindByLayer(l)));
    }

    [Fact]
    public void DoorWithoutWidthAndWindowOffTheWallLeaveWallsWhole()
    {
        var doc = Generate(Template(d =>
        {
            d.Objects.Delete([d.Objects.FindByLayer("Door")[1].Id], true);
            d.Place("Door", "PF_Closet_2D", 6, 2);
            d.Add("Window", Polyline(1, 4, 3, 4));
        }), out _);
        Assert.Contains((0.78, 5.95, 0.1, 6.05, 7.9), Outlines(doc, "Generated Wall"));
        Assert.Equal(2, Outlines(doc, "Generated Window").Count);
    }

    [Fact]
    public void KitchenDepthFromWallFaceOrFromItsLine()
    {
        var doc = Generate(Template(d =>
        {
            d.Objects.Delete(d.Objects.FindByLayer("Kitchen").Select(o => o.Id).ToList(), true);
            d.Add("Kitchen", Polyline(2, 3, 4, 3));
            d.Add("Kitchen 900mm", Polyline(6, 5, 6, 7));
        }), out _);
        // Free-standing: 600 to the right of the line. On the interior wall: 900 from its face.
        Assert.Equal([(1.2, 2, 2.4, 4, 3), (1.8, 6.05, 5, 6.95, 7)], Outlines(doc, "Generated Kitchen"));
    }
}
