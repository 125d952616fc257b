/*
 * Builds headless Rhino documents in metres for the tests: named layers, polylines from flat
 * coordinate lists, block definitions and placed instances, text, files and temporary folders. On
 * turns a layer name into attributes with that layer's index, and Add, Place and Text all go
 * through it, so a layer must exist before anything is drawn on it.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;

/// <summary>
/// Builds drawings through the RhinoCommon stand-in, in metres.
/// </summary>
static class Drawings
{
    /// <summary>
    /// These are the layers that LibraryTests.Plan draws on.
    /// </summary>
    internal static readonly string[] PlanLayers =
        ["Frame", "Interior", "Exterior", "Window", "Virtual", "Closet", "Kitchen", "Kitchen 900mm", "Door", "Furniture", "Function", "Meta"];

    /// <summary>
    /// The document starts without a template, and each name is added as a layer.
    /// </summary>
    internal static RhinoDoc New(IEnumerable<string> layers)
    {
        var doc = RhinoDoc.CreateHeadless(null);
        foreach (var layer in layers)
            doc.Layers.Add(new Layer { Name = layer });
        return doc;
    }

    /// <summary>
    /// The layer must already exist in the document; the name is optional.
    /// </summary>
    internal static ObjectAttributes On(this RhinoDoc doc, string layer, string name = null) =>
        new() { LayerIndex = doc.Layers.FindName(layer).Index, Name = name };

    /// <summary>
    /// Coordinates are read in pairs, for example Polyline(6, 0, 6, 8) is the segment from (6, 0)
    /// to (6, 8); an odd trailing value is dropped by the integer division.
    /// </summary>
    internal static PolylineCurve Polyline(params double[] xy) =>
        new(Enumerable.Range(0, xy.Length / 2).Select(i => new Point3d(xy[2 * i], xy[2 * i + 1], 0)));

    /// <summary>
    /// Counter-clockwise from (x0, y0); the first corner is repeated, so the polyline is closed
    /// with five points.
    /// </summary>
    internal static PolylineCurve Rectangle(double x0, double y0, double x1, double y1) => Polyline(x0, y0, x1, y0, x1, y1, x0, y1, x0, y0);

    internal static void Add(this RhinoDoc doc, string layer, params GeometryBase[] geometry)
    {
        foreach (var g in geometry)
            doc.Objects.Add(g, doc.On(layer));
    }

    /// <summary>
    /// The definition's base point is the origin, and each piece of geometry gets default
    /// attributes; returns the new definition's index.
    /// </summary>
    internal static int Block(this RhinoDoc doc, string name, params GeometryBase[] geometry) =>
        doc.InstanceDefinitions.Add(name, "", Point3d.Origin, geometry, geometry.Select(_ => new ObjectAttributes()));

    /// <summary>
    /// Places the block at (x, y), turned counter-clockwise by the angle in degrees.
    /// </summary>
    internal static void Place(this RhinoDoc doc, string layer, string block, double x, double y, double degrees = 0)
    {
        // An existing definition of that name is reused; otherwise a 0.2 m square block of that
        // name is defined first.
        var index = doc.InstanceDefinitions.Find(block)?.Index ?? doc.Block(block, Rectangle(-0.1, -0.1, 0.1, 0.1));
        // The rotation about the origin is applied first, then the move to (x, y), so the block
        // turns about its own base point.
        doc.Objects.AddInstanceObject(index, Transform.Translation(x, y, 0) * Transform.Rotation(degrees * Math.PI / 180, Point3d.Origin), doc.On(layer));
    }

    /// <summary>
    /// The text is 0.2 m high, on a world-aligned plane at (x, y).
    /// </summary>
    internal static void Text(this RhinoDoc doc, string layer, string text, double x, double y) =>
        doc.Objects.AddText(text, new Plane(new Point3d(x, y, 0), new(1, 0, 0), new(0, 1, 0)), 0.2, "Arial", false, false, doc.On(layer));

    internal static void Save(this RhinoDoc doc, string path) => doc.Write3dmFile(path, new FileWriteOptions());

    internal static string TempFolder()
    {
        // The GUID in "N" format has no hyphens, so each call gets a new folder name.
        var folder = Path.Combine(Path.GetTempPath(), "planfinder-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }
}
