/*
 * Runs the PFCreateLibrary command through the host on folders of saved drawings, then reads back
 * library.json and the exported block files. Plan draws a complete plan on the named layers. The
 * first test saves variants of it, one with its doors deleted and one non-drawing file, to check
 * that bad files are reported and left out while the others become the library. The second test
 * checks that the open document and the typed folder are accepted before anything is written.
 */
using Newtonsoft.Json.Linq;
using Rhino;
using Rhino.Geometry;
using Xunit;
using static Drawings;

public class LibraryTests
{
    /// <summary>
    /// A 10 by 8 plan split at x = 6: the living room left, the bedroom right, with a window, an
    /// entrance door, an interior door, a closet, a kitchen, a standard and a custom block.
    /// </summary>
    internal static RhinoDoc Plan(string name)
    {
        // Every layer the command reads is created up front, so Add and Place always find their
        // layer.
        var doc = New(PlanLayers);
        // The frame surrounds the plan with a 1 m margin.
        doc.Add("Frame", Rectangle(-1, -1, 11, 9));
        doc.Add("Exterior", Rectangle(0, 0, 10, 8));
        doc.Add("Interior", Polyline(6, 0, 6, 8));
        doc.Add("Window", Polyline(2, 0, 4, 0));
        doc.Add("Closet", Polyline(7, 8, 9, 8));
        doc.Add("Kitchen", Polyline(0, 5, 0, 7));
        doc.Place("Door", "PF_DoorEntrance_2D", 8, 0);
        // The interior door is turned 90° to lie on the wall at x = 6.
        doc.Place("Door", "PF_Door_2D", 6, 4, 90);
        // The closet block sits 50 mm inside the north wall; the library records it at y = 8000.
        doc.Place("Furniture", "PF_Closet_2D", 8, 7.95);
        doc.Block("Sofa", Rectangle(-1, -0.4, 1, 0.4));
        // A 180° turn shows up as a Rotation of π in the library.
        doc.Place("Furniture", "Sofa", 3, 4, 180);
        // The table is a 1 m square mesh top at 0.7 m and a capped 0.1 m leg, extruded 0.7 high,
        // so it is not flat.
        var top = new Mesh();
        foreach (var (x, y) in new[] { (-0.5, -0.5), (0.5, -0.5), (0.5, 0.5), (-0.5, 0.5) })
            top.Vertices.Add(x, y, 0.7);
        top.Faces.AddFace(0, 1, 2);
        top.Faces.AddFace(0, 2, 3);
        doc.Block("Table", top, Extrusion.Create(Rectangle(-0.05, -0.05, 0.05, 0.05), 0.7, true));
        doc.Place("Furniture", "Table", 2, 6);
        // The trailing space is deliberate; the library lists the function as "Living".
        doc.Text("Function", "Living ", 3, 3);
        doc.Text("Function", "Bedroom", 8, 4);
        // Meta lines are "key: value"; only the name differs between plans, so the library's plans
        // can be told apart.
        doc.Text("Meta", $"name: {name}\ncountry: Netherlands\ncity: Delft\nproject: Test\nyear: 2020", 1, 1);
        return doc;
    }

    [Fact]
    public void FolderOfDrawingsBecomesLibrary()
    {
        var folder = TempFolder();
        Plan("A").Save(Path.Combine(folder, "a.3dm"));
        Plan("B").Save(Path.Combine(folder, "b.3dm"));
        var broken = Plan("C");
        // With its doors deleted, c.3dm fails validation and is left out.
        broken.Objects.Delete(broken.Objects.FindByLayer("Door").Select(o => o.Id).ToList(), true);
        broken.Save(Path.Combine(folder, "c.3dm"));
        // d.3dm is plain text, so importing it fails.
        File.WriteAllText(Path.Combine(folder, "d.3dm"), "not a drawing");

        // The command name comes first, then the folder at its prompt.
        var output = Host.Run($"PFCreateLibrary\n{folder}\n");

        Assert.Contains("Couldn't validate the plan in the following file " + Path.Combine(folder, "c.3dm"), output);
        Assert.Contains("Couldn't import the following file " + Path.Combine(folder, "d.3dm"), output);
        Assert.Contains("Successfully created the library", output);
        var library = JObject.Parse(File.ReadAllText(Path.Combine(folder, "Library", "library.json")));
        Assert.Equal(["A", "B"], library["Plans"].Select(p => (string)p["Meta"]["Name"]).OrderBy(n => n));
        var plan = library["Plans"].Single(p => (string)p["Meta"]["Name"] == "A");
        Assert.Equal(["Bedroom", "Living"], plan["Rooms"].Select(r => (string)r["Function"]).OrderBy(f => f));
        Assert.Equal("[[2000,0],[4000,0]]", Points(plan["Windows"][0]));
        // The entrance block's position at (8, 0) m comes out as (8000, 0) mm.
        Assert.Equal((8000, 0), ((int)plan["Entrance"]["Point"]["X"], (int)plan["Entrance"]["Point"]["Y"]));
        Assert.Equal((6000, 4000), ((int)plan["InteriorDoors"][0]["Point"]["X"], (int)plan["InteriorDoors"][0]["Point"]["Y"]));
        Assert.Equal(("Delft", 2020), ((string)plan["Meta"]["City"], (int)plan["Meta"]["Year"]));
        var bedroom = plan["Rooms"].Single(r => (string)r["Function"] == "Bedroom")["FurnitureSets"][0];
        Assert.Equal("Closet", (string)bedroom["Points"][0]["Identifier"]["Name"]);
        // The closet point snaps onto the exterior wall, 100 (half its width) and 2 away at most.
        Assert.Equal(8000, (int)bedroom["Points"][0]["Point"]["Y"]);
        Assert.Equal("[[7000,8000],[9000,8000]]", Points(bedroom["Lines"][0]["Line"]));
        var living = plan["Rooms"].Single(r => (string)r["Function"] == "Living")["FurnitureSets"][0];
        Assert.Equal(("Sofa", true), ((string)living["Points"][0]["Identifier"]["Name"], (bool)living["Points"][0]["Identifier"]["Custom"]));
        Assert.Equal(Math.PI, (double)living["Points"][0]["Rotation"], 9);
        Assert.Equal("[[0,5000],[0,7000]]", Points(living["Lines"].Single()["Line"]));
        var blocks = library["CustomBlocks"].OrderBy(b => (string)b["BlockIdentifier"]["Name"]).ToList();
        Assert.Equal(["Sofa", "Table"], blocks.Select(b => (string)b["BlockIdentifier"]["Name"]));
        // The sofa's outline is closed: five points, the last repeating the first.
        Assert.Equal("[[-1000,-400],[1000,-400],[1000,400],[-1000,400],[-1000,-400]]", Points(blocks[0]["Representation"].Single()));
        // The table is not flat: the outline of its mesh, then the 12 edges of its extruded leg.
        var outline = blocks[1]["Representation"][0]["Points"].Select(p => $"{p["X"]},{p["Y"]}").ToList();
        // The mesh outline has four distinct corners in the 1 m square, and the fifth point closes
        // it.
        Assert.Equal(["-500,-500", "-500,500", "500,-500", "500,500"], outline.Distinct().OrderBy(p => p, StringComparer.Ordinal));
        Assert.Equal(outline[0], outline[4]);
        // The representation is one outline plus the leg's 12 edges, 13 polylines in all.
        Assert.Equal(13, blocks[1]["Representation"].Count());
        Assert.True(File.Exists(Path.Combine(folder, "Library", "Blocks", "Rhino", "2D", "Sofa.3dm")));
        // The table's 3D block file holds its two objects, the mesh and the extrusion.
        Assert.Equal(2, RhinoDoc.OpenHeadless(Path.Combine(folder, "Library", "Blocks", "Rhino", "3D", "Table.3dm")).Objects.Count);
        // After the command, the active document is empty again.
        Assert.Equal(0, RhinoDoc.ActiveDoc.Objects.Count);
        Directory.Delete(folder, true);
    }

    [Fact]
    public void NeedsAnEmptyMetreDocumentAndAFolderOfDrawings()
    {
        var folder = TempFolder();
        var model = Path.Combine(folder, "model.3dm");
        var doc = New([]);
        // A millimetre document is refused before any prompt.
        doc.ModelUnitSystem = UnitSystem.Millimeters;
        doc.Save(model);
        Assert.Contains("Please run this command in a Rhino Document which has the model unit system set to Meters", Host.Run("PFCreateLibrary\n", model));
        // A metre document with one object is refused too, before the folder is asked for.
        doc.Objects.AddPoint(Point3d.Origin);
        doc.Save(model);
        var output = Host.Run("PFCreateLibrary\n", model);
        Assert.Contains("Please run this command in a Rhino document that does not contain any objects", output);
        Assert.DoesNotContain("Folder:", output);
        // The folder now holds no .3dm file.
        File.Delete(model);
        // A folder without drawings is asked for again; an empty line ends the command.
        output = Host.Run($"PFCreateLibrary\n{folder}\n\n");
        Assert.Contains("Please select a folder which contains .3dm files", output);
        Assert.Equal(2, output.Split('\n').Count(l => l.StartsWith("Folder:")));
        Assert.False(Directory.Exists(Path.Combine(folder, "Library")));
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// Writes a JSON polyline as [[x,y],...] for comparison.
    /// </summary>
    static string Points(JToken polyline) => "[" + string.Join(",", polyline["Points"].Select(p => $"[{p["X"]},{p["Y"]}]")) + "]";
}
