/*
 * Reads documents the way the library command does. DocumentGeometry collects the active document,
 * ConvertedDocumentGeometry converts it to millimetres, and then Validation checks it or
 * PlanCreator builds a plan. Each fault case changes LibraryTests.Plan in one way and expects its
 * warning, while the unchanged plan still validates. The other tests cover meta-text parsing,
 * block-name rules, furniture points from block instances, how doors are classed, snapping and
 * room functions.
 */
using PlanFinderRhino8.Parsing;
using Rhino;
using RhinoUtils;
using Xunit;
using Yolo.Furnishing;
using Yolo.Furnishing.Entities.Block;
using static Drawings;

/// <summary>
/// The rules the library command rests on, on drawings read as the command reads them.
/// </summary>
public class PlanReadingTests
{
    static ConvertedDocumentGeometry Read(RhinoDoc doc)
    {
        // GetGeometry takes no document, so the document is made active first.
        RhinoDoc.ActiveDoc = doc;
        var geometry = new DocumentGeometry();
        geometry.GetGeometry();
        // The conversion follows the document's unit system; in metres, (8, 4) becomes (8000,
        // 4000).
        var converted = new ConvertedDocumentGeometry(geometry, new Conversion(doc.ModelUnitSystem));
        converted.Convert();
        return converted;
    }

    static RhinoDoc Plan(Action<RhinoDoc> change)
    {
        var doc = LibraryTests.Plan("A");
        change(doc);
        return doc;
    }

    /// <summary>
    /// Deletes every object on the layer, or, when text is given, only the text objects with
    /// exactly that plain text, trailing spaces included.
    /// </summary>
    static void Delete(RhinoDoc doc, string layer, string text = null) =>
        doc.Objects.Delete(doc.Objects.FindByLayer(layer).Where(o => text == null || (o as Rhino.DocObjects.TextObject)?.TextGeometry.PlainText == text).Select(o => o.Id).ToList(), true);

    public static IEnumerable<object[]> Faults() =>
    [
        [(Action<RhinoDoc>)(d => Delete(d, "Exterior")), "There is no closed exterior wall."],
        [(Action<RhinoDoc>)(d => Delete(d, "Door")), "There is no entrance door"],
        [(Action<RhinoDoc>)(d => d.Place("Door", "PF_DoorEntrance_2D", 3, 3)), "The entrance door at (3000,3000) is not on the exterior wall."],
        [(Action<RhinoDoc>)(d => d.Place("Door", "PF_Door_2D", 3, 6)), "The door at (3000,6000) is not on an interior wall."],
        [(Action<RhinoDoc>)(d => Delete(d, "Meta")), "There is no label on the Meta layer."],
        [(Action<RhinoDoc>)(d => { Delete(d, "Meta"); d.Text("Meta", "name: A\ncountry: Netherlands\nproject: P", 1, 1); }), "The meta label has no city."],
        [(Action<RhinoDoc>)(d => Delete(d, "Function", "Bedroom")), "The room at (8000,4000) has no label on the Function layer."],
    ];

    [Theory]
    [MemberData(nameof(Faults))]
    public void ValidationReportsEachFault(Action<RhinoDoc> change, string message)
    {
        // Validate's result also comes back through valid; the warnings go to the captured output.
        var output = Host.Type("", () => new Validation(Read(Plan(change)), 100, 200).Validate(), out var valid);
        Assert.False(valid);
        Assert.Contains("[PlanFinder Warning] " + message, output);
        // The unchanged plan passes, so each warning comes from its change alone.
        Assert.True(new Validation(Read(Plan(_ => { })), 100, 200).Validate());
    }

    [Fact]
    public void MetaLinesAreKeyAndValue()
    {
        // Keys are trimmed and lowercased and values trimmed, so " Name : Plan A" becomes ("name",
        // "Plan A"). "floor: 3" and "no colon" are the two errors, and the empty lines add none.
        var dict = Validation.MetaTextToDict(" Name : Plan A\r\ncity:Den Haag\nfloor: 3\nno colon\n\n", out var errors);
        Assert.Equal([("city", "Den Haag"), ("name", "Plan A")], dict.Select(p => (p.Key, p.Value)).OrderBy(p => p.Key));
        Assert.Equal(2, errors.Count);
        Assert.Contains("'floor: 3'", errors[0]);
    }

    [Fact]
    public void BlockNamesAndFurniturePoints()
    {
        // A name qualifies only as PF_, a known type, then _2D or _3D, as the rejected names show.
        Assert.True("PF_Closet_2D".PlanFinderBlockName());
        Assert.True("PF_DoorEntrance_3D".PlanFinderBlockName());
        Assert.All(new[] { "PF_Closet", "PF_My_Closet_2D", "PF_Closet_4D", "XX_Closet_2D", "PF_Sofa_2D", null }, n => Assert.False(n.PlanFinderBlockName()));

        // For a standard block, the type comes from the name, reflection and rotation from the
        // transform, and the translation becomes the point.
        var standard = new BlockInstance(new BlockIdentifier("KitchenUnit900", false, true), new Geometry.Transform(true, 1.5, new(10, 20))).ToFurniturePoint();
        Assert.Equal((FurnitureType.KitchenUnit900, true, 1.5, 10L, 20L), (standard.Type, standard.Reflection, standard.Rotation, standard.Point.X, standard.Point.Y));
        var custom = new BlockInstance(new BlockIdentifier("Sofa", true, false), new Geometry.Transform(false, 0, new(0, 0))).ToFurniturePoint();
        // A custom block becomes a LifestyleBillboard point that keeps its identifier.
        Assert.Equal((FurnitureType.LifestyleBillboard, "Sofa", true, false), (custom.Type, custom.Identifier.Name, custom.Identifier.Custom, custom.Identifier.TwoDimensional));
    }

    [Fact]
    public void DoorsOnTheExteriorWallAreEntrancesOnlyByName()
    {
        // A plain door on the exterior wall at (0, 4) counts neither as an interior door nor as an
        // entrance; only the block named as the entrance does.
        var geometry = Read(Plan(d => d.Place("Door", "PF_Door_2D", 0, 4)));
        Assert.Equal([(6000L, 4000L)], geometry.InteriorDoorPoints.Select(d => (d.Transform.Translation.X, d.Transform.Translation.Y)));
        Assert.Equal([(8000L, 0L)], geometry.ExteriorDoorPoints.Select(d => (d.Transform.Translation.X, d.Transform.Translation.Y)));
    }

    [Fact]
    public void FurnitureSnapsToTheNearestWallWithinHalfItsWidth()
    {
        var plan = new PlanCreator(Read(Plan(d =>
        {
            // This block is undefined, so Place makes it a 0.2 m square, half width 100 mm. At x =
            // 5.96 it lies 40 mm from the wall at x = 6 and snaps to 6000; at y = 0.15 it lies 150
            // mm from the facade and stays at 150.
            d.Place("Furniture", "PF_LifestyleBillboard_2D", 5.96, 2);
            d.Place("Furniture", "PF_LifestyleBillboard_2D", 2, 0.15);
        }))).Create();
        var points = plan.Rooms.SelectMany(r => r.FurnitureSets[0].Points).Where(p => p.Identifier.Name == "LifestyleBillboard").Select(p => (p.Point.X, p.Point.Y));
        Assert.Equal([(2000L, 150L), (6000L, 2000L)], points.OrderBy(p => p.X));
    }

    [Fact]
    public void RoomFunctionSkipsCirculationAmongSeveralLabels()
    {
        var plan = new PlanCreator(Read(Plan(d =>
        {
            // The east room now has Bedroom and Circulation, and the west room only Circulation,
            // which replaces "Living ". Circulation is skipped when another label exists but kept
            // when it is the only one.
            d.Text("Function", "Circulation", 8, 2);
            Delete(d, "Function", "Living ");
            d.Text("Function", "Circulation", 3, 3);
        }))).Create();
        Assert.Equal(["Bedroom", "Circulation"], plan.Rooms.Select(r => r.Function).OrderBy(f => f));
    }
}
