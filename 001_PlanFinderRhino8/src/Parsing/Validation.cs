using Geometry;
using PlanFinderRhino8.Shared;
using Utils;
using Yolo;

namespace PlanFinderRhino8.Parsing;

/// <summary>
/// Checks that a converted drawing holds everything PlanCreator relies on, and reports each fault.
/// Wall widths are in plan units: a door must stand within half a wall width of its wall.
/// </summary>
internal class Validation(ConvertedDocumentGeometry geometry, int interiorWallWidth, int exteriorWallWidth)
{
    readonly List<string> errors = [];

    internal bool Validate()
    {
        var exteriorPolygons = geometry.PolygonsExteriorWalls.ToList();
        var internalWalls = geometry.CenterLinesInteriorWalls.ToList();
        if (exteriorPolygons.Count == 0)
            errors.Add("There is no closed exterior wall.");
        if (!geometry.ExteriorDoorPoints.Any())
            errors.Add("There is no entrance door (block DoorEntrance) on the Door layer.");
        foreach (var door in geometry.ExteriorDoorPoints.Where(d => exteriorPolygons.All(p => p.Distance(d.Transform.Translation) > exteriorWallWidth / 2.0)))
            errors.Add($"The entrance door at {door.Transform.Translation} is not on the exterior wall.");
        foreach (var door in geometry.InteriorDoorPoints.Where(d => d.Identifier.Name != "DoorEntrance" && internalWalls.All(w => w.Distance(d.Transform.Translation) > interiorWallWidth / 2.0)))
            errors.Add($"The door at {door.Transform.Translation} is not on an interior wall.");

        ValidateMeta();

        if (exteriorPolygons.Count > 0)
        {
            var labels = geometry.RoomLabels.ToList();
            foreach (var room in new SemanticInput(exteriorPolygons[0], internalWalls).Rooms.Where(r => labels.None(l => r.Contains(l.Point))))
                errors.Add($"The room at {room.Centroid()} has no label on the Function layer.");
        }

        var furnitureLines = geometry.ClosetLines.Concat(geometry.KitchenLines).Concat(geometry.KitchenDeepLines);
        if (furnitureLines.Any(l => l.Points.Length < 2))
            errors.Add("A closet or kitchen line has fewer than two points.");

        errors.ForEach(Feedback.GiveWarning);
        return errors.Count == 0;
    }

    void ValidateMeta()
    {
        var meta = geometry.MetaLabels.FirstOrDefault();
        if (meta == null)
        {
            errors.Add("There is no label on the Meta layer.");
            return;
        }
        var dict = MetaTextToDict(meta.Name, out var metaErrors);
        errors.AddRange(metaErrors);
        // Year alone may be left out.
        foreach (var key in ReadTemplate.metaStringKeys.Where(k => k != ReadTemplate.metaStringKeyYear && !dict.ContainsKey(k)))
            errors.Add($"The meta label has no {key}.");
    }

    /// <summary>
    /// Reads lines of the form "key: value"; keys are trimmed and lower-cased. A line without a colon
    /// or with an unknown key is reported in errors and left out.
    /// </summary>
    internal static Dictionary<string, string> MetaTextToDict(string text, out List<string> errors)
    {
        errors = [];
        var dict = new Dictionary<string, string>();
        foreach (var line in text.Split(['\r', '\n'], StringSplitOptions.RemoveEmptyEntries).Where(l => l.Trim().Length > 0))
        {
            var colon = line.IndexOf(':');
            var key = colon < 0 ? "" : line.Substring(0, colon).Trim().ToLowerInvariant();
            if (!ReadTemplate.metaStringKeys.Contains(key))
            {
                errors.Add($"The meta line '{line.Trim()}' is not of the form key: value with a key out of {string.Join(", ", ReadTemplate.metaStringKeys)}.");
                continue;
            }
            dict[key] = line.Substring(colon + 1).Trim();
        }
        return dict;
    }
}
