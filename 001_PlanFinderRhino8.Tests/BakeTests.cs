/*
 * Builds one plan from typed picks in a headless document, furnishes its east room, bakes it in 2D
 * or 3D, and checks what lands on each PF_ layer. PlanFromPicks passes the picks through Input and
 * ConvertInput into WindowRhino. The rotated plan of that window's model is what Bake.Run takes,
 * together with the conversion and the document. Bake resets the static CustomSettings before and
 * after each run, so one test's settings cannot reach the next. The assertions compare counts,
 * block names and rounded bounding boxes in metres, while the plan itself holds integer
 * millimetres.
 */
using ClipperLib;
using Geometry;
using PlanFinderRhino8.Shared;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using RhinoUtils;
using WPF;
using Xunit;
using Yolo.Entities;
using Yolo.Furnishing;
using Yolo.Furnishing.Entities.Block;
using Yolo.Settings;
using static Drawings;

/// <summary>
/// Run's last steps past the licence check: typed picks, the plan window's model, then the bake.
/// </summary>
public class BakeTests
{
    /// <summary>
    /// 10 by 8 m, an internal wall at x = 6, the north facade as window, the entrance at (8, 0); a
    /// sofa and a closet in the east room, the sofa a block of the document.
    /// </summary>
    static (Plan, Conversion, RhinoDoc) PlanFromPicks()
    {
        // Both objects get a null layer, so they go on Default; Doc also makes this document the
        // active one.
        var doc = InputTests.Doc(("boundary", Rectangle(0, 0, 10, 8), null), ("wall", Polyline(6, 0, 6, 8), null));
        doc.Block("Sofa", Rectangle(-1, -0.4, 1, 0.4));
        var user = new InputUser(true, UnitSystem.Meters);
        // The typed lines pick the boundary by name, then segment 4, the top edge, as facade, then
        // the wall by name, then the entrance point (8, -1). With two objects in the document, the
        // segments number 2 bottom, 3 east, 4 top and 5 west.
        Host.Type("boundary\n4\nwall\n8,-1\n", () => new Input(user).FetchInput(CommandType.Rectangular), out _);
        var input = new ConvertInput(user, UnitSystem.Meters);
        // Besides the converted inputs, the window gets the boundary as a millimetre polygon;
        // ParsedCorrectly must hold before its model is used.
        var window = new WindowRhino(input.Boundary, input.InternalWalls, input.Facades, input.EntrancePoints, input.EntranceLines,
            CommandType.Rectangular, PluginUtils.Utilities.GetAssetsPath(), input.Conversion.CurveToPolygon2D(user.Boundary));
        Assert.True(window.ParsedCorrectly);
        var plan = window.Model.PlanModel.GetRotatedPlan();
        // Rooms are told apart by containment in millimetres: (8000, 4000) lies east of the wall
        // at x = 6000.
        var east = plan.Rooms.Single(r => r.Boundary.Contains(new IntPoint(8000, 4000))).FurnitureSets[0];
        // The sofa block is 2 by 0.8 m; mirrored and turned by π/2 around (8, 4), its box becomes
        // (7.6, 3) to (8.4, 5), as the 2D test expects.
        east.Points.Add(new FurniturePoint(new PFPoint(8000, 4000), FurnitureType.LifestyleBillboard, true, Math.PI / 2) { Identifier = new BlockIdentifier("Sofa", true, true) });
        // The closet line runs 100 mm inside the north wall; the 3D test expects its body to reach
        // from y = 7.9 down to 7.3, 600 mm south of the line.
        east.Lines.Add(new FurnitureLine(new PFPolyline([new(7000, 7900), new(9000, 7900)]), FurnitureType.Closet));
        return (plan, input.Conversion, doc);
    }

    static Dictionary<string, List<RhinoObject>> Bake(bool bake3D, Action<CustomSettings> settings = null)
    {
        var (plan, conversion, doc) = PlanFromPicks();
        // CustomSettings is static, so every bake starts from defaults and the optional action
        // changes only this run.
        CustomSettingsPresenter.CustomSettings = new CustomSettings();
        settings?.Invoke(CustomSettingsPresenter.CustomSettings);
        try
        {
            PlanFinderRhino8.Shared.Bake.Run(plan, conversion, doc, bake3D);
        }
        finally
        {
            // Resetting in finally restores the defaults even when the bake throws.
            CustomSettingsPresenter.CustomSettings = new CustomSettings();
        }
        // Only layers whose name starts with PF_ are collected, each mapped to the objects found
        // on it by name.
        return doc.Layers.Where(l => l.Name.StartsWith("PF_")).ToDictionary(l => l.Name, l => doc.Objects.FindByLayer(l.Name).ToList());
    }

    /// <summary>
    /// Returns the block definition name for instances and null for plain geometry such as the
    /// closet outline and its rail.
    /// </summary>
    static string Name(RhinoObject o) => (o as InstanceObject)?.InstanceDefinition.Name;

    [Fact]
    public void BakesAPlanFromPicksIn2D()
    {
        var layers = Bake(false);
        // The exterior wall is open at the door and along the north window: two Ls. The internal wall.
        Assert.Equal(3, layers["PF_Walls"].Count);
        // There are as many hatches as wall pieces in 2D; the 3D bake leaves this layer empty.
        Assert.Equal(3, layers["PF_Hatches"].Count);
        Assert.Single(layers["PF_Glass"]);
        Assert.Single(layers["PF_WindowFrames"]);
        var door = (InstanceObject)layers["PF_Doors"].Single();
        Assert.Equal("PF_DoorEntrance_2D", door.InstanceDefinition.Name);
        var box = door.Geometry.GetBoundingBox(true);
        // The entrance block is 1 m wide, centred on x = 8, and reaches 1 m into the plan from the
        // facade at y = 0.
        Assert.Equal((7.5, 0, 8.5, 1), (Math.Round(box.Min.X, 6), Math.Round(box.Min.Y, 6), Math.Round(box.Max.X, 6), Math.Round(box.Max.Y, 6)));
        // The closet outline, its rail and the sofa, mirrored then turned a quarter: 0.8 by 2 m.
        Assert.Equal(["", "", "Sofa"], layers["PF_Furniture"].Select(o => Name(o) ?? "").OrderBy(n => n));
        box = layers["PF_Furniture"].Single(o => Name(o) == "Sofa").Geometry.GetBoundingBox(true);
        Assert.Equal((7.6, 3, 8.4, 5), (Math.Round(box.Min.X, 6), Math.Round(box.Min.Y, 6), Math.Round(box.Max.X, 6), Math.Round(box.Max.Y, 6)));
        // A label at the middle of each room, 100 mm high.
        var labels = layers["PF_Annotations"].Select(o => ((TextObject)o).TextGeometry).OrderBy(t => t.Plane.Origin.X).ToList();
        // The room centres are (3, 4) for the west room, which spans 0 to 6, and (8, 4) for the
        // east room, which spans 6 to 10.
        Assert.Equal([(3.0, 4.0, 0.1), (8.0, 4.0, 0.1)], labels.Select(t => (t.Plane.Origin.X, t.Plane.Origin.Y, t.TextHeight)));
        Assert.Equal(["Room 1", "Room 2"], labels.Select(t => t.PlainText).OrderBy(n => n));
    }

    [Fact]
    public void BakesTheSamePlanIn3D()
    {
        var layers = Bake(true);
        Assert.Equal(3, layers["PF_Walls"].Count);
        // Walls and glass are both extruded to 2.6 m, compared to 9 decimals.
        Assert.All(layers["PF_Walls"].Concat(layers["PF_Glass"]), o => Assert.Equal(2.6, o.Geometry.GetBoundingBox(true).Max.Z, 9));
        Assert.Empty(layers["PF_Hatches"]);
        Assert.Equal("PF_DoorEntrance_3D", Name(layers["PF_Doors"].Single()));
        Assert.Equal(2.1, layers["PF_Doors"][0].Geometry.GetBoundingBox(true).Max.Z, 9);
        var closet = layers["PF_Furniture"].Single(o => o is not InstanceObject).Geometry.GetBoundingBox(true);
        // X is compared unrounded because the line ends at 7000 and 9000 mm give exact metres; the
        // closet stands 2.2 m high.
        Assert.Equal((7, 7.3, 9, 7.9, 2.2), (closet.Min.X, Math.Round(closet.Min.Y, 6), closet.Max.X, Math.Round(closet.Max.Y, 6), Math.Round(closet.Max.Z, 6)));
        Assert.Equal(2, layers["PF_Annotations"].Count);
    }

    [Fact]
    public void WithoutFurnitureOnlyDoorsArePlaced()
    {
        // With BakeFurniture off, the door is still placed and the furniture layer stays empty.
        var layers = Bake(false, s => s.BakeFurniture = false);
        Assert.Single(layers["PF_Doors"]);
        Assert.Empty(layers["PF_Furniture"]);
    }

    [Fact]
    public void GroupHoldsEveryBakedObject()
    {
        var layers = Bake(false, s => s.BakeRevitAssetAsGroup = true);
        // Doc made the plan's document active, so its groups are the ones read here.
        var doc = RhinoDoc.ActiveDoc;
        Assert.Equal(1, doc.Groups.Count);
        // The single group holds every object on every PF_ layer.
        Assert.Equal(layers.Values.Sum(l => l.Count), doc.Groups.GroupMembers(0).Length);
    }

    [Fact]
    public void BlockWithoutDefinitionIsReportedAndLeftOut()
    {
        var (plan, conversion, doc) = PlanFromPicks();
        // This point has no identifier and no block named KitchenUnit600 exists, so the bake
        // prints a warning and skips it.
        plan.Rooms[0].FurnitureSets[0].Points.Add(new FurniturePoint(new PFPoint(1000, 1000), FurnitureType.KitchenUnit600, false, 0));
        var output = Host.Type("", () =>
        {
            PlanFinderRhino8.Shared.Bake.Run(plan, conversion, doc, false);
            return true;
        }, out _);
        Assert.Contains("[PlanFinder Warning] Could not add the following block: KitchenUnit600 in 2D.", output);
        // Only the entrance door and the sofa are placed as instances; the missing block does not
        // stop the rest of the bake.
        Assert.Equal(["PF_DoorEntrance_2D", "Sofa"], doc.Objects.OfType<InstanceObject>().Select(Name).OrderBy(n => n));
    }
}
