/*
 * Turns one converted drawing into a LibraryFloorplan. Create gets room boundaries from the
 * exterior polygon and the interior wall center lines through SemanticInput. CreateRoom then gives
 * each room a function name taken from the labels inside it. It also gives each room one furniture
 * set, built from the point blocks and the closet and kitchen lines that fall inside it. Metadata
 * is parsed from the first meta label and attached last.
 */
using ClipperLib;
using Geometry;
using Yolo;
using Yolo.Entities;
using Yolo.Furnishing;
using Yolo.Library;
using Yolo.PlanLibrary.Meta;
using Yolo.Settings;

namespace PlanFinderRhino8.Parsing;

internal class PlanCreator
{
    readonly ConvertedDocumentGeometry geometry;

    public PlanCreator(ConvertedDocumentGeometry geometry)
    {
        this.geometry = geometry;
    }

    private Meta CreateMeta()
    {
        // Only the first meta label is read. The name, country, city and project keys are read
        // with the indexer, so a missing one throws KeyNotFoundException, while year is optional.
        Dictionary<string, string> metaDict = Validation.MetaTextToDict(geometry.MetaLabels.First().Name, out _);
        var name = metaDict["name"];
        // An unparsable country is not rejected, because TryParse leaves country at the enum's
        // default value.
        Enum.TryParse(metaDict["country"], out Country country);
        // A missing year passes null to int.TryParse, which fails and leaves year at 0, and text
        // that is not a number does the same.
        _ = int.TryParse(metaDict.TryGetValue("year", out var yearText) ? yearText : null, out int year);
        var cityString = metaDict["city"];
        var project = metaDict["project"];

        return new Meta(-1, country, "-", doorIndicatesDirection: true, removeDuplicatedLines: false)
        {
            City = cityString,
            Year = year,
            Name = name,
            Project = project
        };
    }

    public LibraryFloorplan Create()
    {
        // Only the first exterior polygon and the first exterior door are used, and First throws
        // if either collection is empty.
        var exteriorPolygon = geometry.PolygonsExteriorWalls.First();
        var exteriorDoorPoint = geometry.ExteriorDoorPoints.Select(p => p.ToFurniturePoint()).First();
        var interiorDoorPoints = geometry.InteriorDoorPoints.Select(p => p.ToFurniturePoint()).ToArray();
        var windowLines = geometry.CenterLinesWindow.ToArray();
        var internalWalls = geometry.CenterLinesInteriorWalls.ToArray();
        var virtualWalls = geometry.CenterLinesVirtual.ToArray();

        // Rooms come from the exterior polygon and interior walls only, so virtual walls are
        // carried into the plan without dividing rooms.
        var wallGeometry = new SemanticInput(exteriorPolygon, internalWalls.ToList());
        var roomBoundaries = wallGeometry.Rooms.ToArray();

        var rooms = new Room[roomBoundaries.Length];

        for (int i = 0; i < roomBoundaries.Length; i++)
        {
            rooms[i] = CreateRoom(internalWalls, exteriorPolygon, roomBoundaries[i]);
        }

        var meta = CreateMeta();
        return new(exteriorDoorPoint, exteriorPolygon, windowLines, rooms, internalWalls, virtualWalls, interiorDoorPoints, meta);
    }

    private Room CreateRoom(PFPolyline[] internalWalls, PFPolygon planPolygon, PFPolygon roomBoundary)
    {
        var functionName = GetRoomFunction(roomBoundary);

        // Furniture
        var furniturePoints = geometry.FurniturePoints
                .Where(p => roomBoundary.Contains(p.Transform.Translation))
                .Select(p => p.ToFurniturePoint())
                .ToList();

        // Snapping runs after the containment filter, so a point moved onto a wall stays with the
        // room whose boundary held its original translation.
        SnapFurniturePointsToWalls(internalWalls, planPolygon, furniturePoints);

        var furnitureLines = new List<FurnitureLine>();

        // Closet
        furnitureLines.AddRange(geometry.ClosetLines.Where(l => ContainsFurnitureLine(roomBoundary, l))
            .Select(p => new FurnitureLine(p, FurnitureType.Closet)));

        // Kitchen 600mm
        furnitureLines.AddRange(geometry.KitchenLines.Where(l => ContainsFurnitureLine(roomBoundary, l))
        .Select(p => new FurnitureLine(p, FurnitureType.KitchenUnit600)));

        // Kitchen 900mm
        furnitureLines.AddRange(geometry.KitchenDeepLines.Where(l => ContainsFurnitureLine(roomBoundary, l))
        .Select(p => new FurnitureLine(p, FurnitureType.KitchenUnit900)));

        // Corners
        var corners = new List<Yolo.Furnishing.Entities.FurnitureCorner>();

        // The corner list is empty, so each room's single set holds only points and lines.
        var furniture = new FurnitureSet(furniturePoints, furnitureLines, corners);

        var furnitureSets = new List<FurnitureSet>() { furniture };
        return new Room(functionName, roomBoundary, furnitureSets);
    }

    /// <summary>
    /// Due to wall snapping it can happen that the furniture might be slightly be outside of the room.
    /// Therefore, we snap furniture to walls and undo this.
    /// </summary>
    /// <param name="internalWalls"> The center lines of the internal walls </param>
    /// <param name="planPolygon"> The outer boundary of the plan. </param>
    private void SnapFurniturePointsToWalls(PFPolyline[] internalWalls, PFPolygon planPolygon, List<FurniturePoint> furniturePoints)
    {
        // Each point moves at most once. The exterior boundary is checked first and wins.
        // Otherwise the first interior wall in array order within its threshold is used, and a
        // point near no wall keeps its position.
        for (int i = 0; i < furniturePoints.Count; i++)
        {
            var p = furniturePoints[i];
            var intPoint = p.Point.ToIntPoint();

            var distToPlanPolygon = planPolygon.Distance(intPoint);
            var exteriorThreshold = CustomSettingsPresenter.CustomSettings.HalfWallWidthExterior() + global::Utils.Common.tolerance + 2;

            // The comparison is strict, so a point exactly at the threshold distance is left in
            // place.
            if (distToPlanPolygon < exteriorThreshold)
            {
                var cpPoint = planPolygon.CPPoint(intPoint);
                p.Point = new(cpPoint);
                continue;
            }

            foreach (var w in internalWalls)
            {
                var interiorThreshold = CustomSettingsPresenter.CustomSettings.HalfWallWidthInterior() + global::Utils.Common.tolerance + 2;
                var dist = w.Distance(intPoint);
                if (dist >= interiorThreshold)
                    continue;

                var cpPoint = w.CPPoint(intPoint);
                p.Point = new(cpPoint);
                break;
            }
        }
    }

    /// <summary>
    /// With several labels in the room, the first trimmed name other than "Circulation" wins, so
    /// Circulation then Kitchen gives Kitchen. With one label or only Circulation labels, the first
    /// name is returned, and First throws when the room holds no label.
    /// </summary>
    private string GetRoomFunction(PFPolygon polygon)
    {
        var containedLabels = geometry.RoomLabels.Where(label => polygon.Contains(label.Point));
        var names = containedLabels.Select(p => CleanString(p.Name));

        if (containedLabels.Count() > 1)
        {
            var functionNames = names.Where(r => r != "Circulation");
            if (functionNames.Any()) return functionNames.First();
        }

        return names.First();
    }

    /// <summary>
    /// Membership rests on one sample point: the segment between the first two vertices is offset
    /// by -5 and its centroid tested. Later vertices are ignored, and the offset side decides which
    /// room claims a line running along a wall.
    /// </summary>
    private bool ContainsFurnitureLine(PFPolygon polygon, PFPolyline polyline)
    {
        // We try to get a point inside the furniture line, in order to check if
        // it is inside the plan polygon.
        var point = new PFLine(polyline.Points[0], polyline.Points[1]).Offset(-5).Centroid();
        return polygon.Contains(point);
    }

    private static string CleanString(string text)
    {
        return text.Trim();
    }
}
