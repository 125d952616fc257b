using ClipperLib;
using Geometry;
using Yolo.Furnishing;
using Yolo.PlanLibrary;
using Yolo.Settings;

namespace Yolo.Entities
{
    public class Room(string function, PFPolygon boundary, List<FurnitureSet> furnitureSets)
    {
        public string Function { get; set; } = function;
        public PFPolygon Boundary { get; set; } = boundary;
        public List<FurnitureSet> FurnitureSets { get; set; } = furnitureSets;
    }

    /// <summary>
    /// A plan, in plan units (millimetres): its outline is the centre line of the exterior walls.
    /// </summary>
    public class Plan(PFPolygon outline, List<Room> rooms, FurniturePoint entranceDoor, List<FurniturePoint> interiorDoors,
        List<PFPolyline> windows, List<PFPolyline> internalWalls)
    {
        public PFPolygon Outline { get; set; } = outline;
        public List<Room> Rooms { get; set; } = rooms;
        public FurniturePoint EntranceDoor { get; set; } = entranceDoor;
        public List<FurniturePoint> InteriorDoors { get; set; } = interiorDoors;
        public List<PFPolyline> Windows { get; set; } = windows;
        public List<PFPolyline> InternalWalls { get; set; } = internalWalls;

        /// <summary>
        /// The outlines that draw the plan as it is now.
        /// </summary>
        public Drawing Drawing => new(this);
    }

    /// <summary>
    /// The outlines that draw a plan, in plan units, with the wall widths of the settings. Walls are
    /// open at the windows and at the doors, as wide as the door type; a door's block runs along
    /// its local X axis. Furniture lines are as deep as their type, to the right of the line.
    /// </summary>
    public class Drawing
    {
        public Drawing(Plan plan)
        {
            var exterior = (int)Math.Round(2 * CustomSettingsPresenter.CustomSettings.HalfWallWidthExterior());
            var interior = (int)Math.Round(2 * CustomSettingsPresenter.CustomSettings.HalfWallWidthInterior());
            var doors = plan.InteriorDoors.Prepend(plan.EntranceDoor).ToList();
            var windows = Geo.PolylinesToLines(plan.Windows);
            // Openings are a little wider than the walls, so they cut through them.
            var openings = windows.Select(w => w.Thicken(exterior + 2)).Concat(doors.Select(d => Opening(d, exterior + 2))).ToList();

            ExteriorWalls = Walls(plan.Outline.ExplodeToLines().Select(e => e.ThickenAndExtend(exterior)), openings);
            InteriorWalls = Walls(Geo.PolylinesToLines(plan.InternalWalls).Select(w => w.Thicken(interior)), openings.Concat(ExteriorWalls));
            WindowFrames = windows.Select(w => w.Thicken(exterior)).ToList();
            Glass = plan.Windows;
            Hatches = ExteriorWalls.Concat(InteriorWalls).ToList();

            var furniture = plan.Rooms.SelectMany(r => r.FurnitureSets).ToList();
            foreach (var line in furniture.SelectMany(s => s.Lines))
                foreach (var segment in line.Line.ExplodeToLines())
                {
                    var depth = line.Type == FurnitureType.KitchenUnit900 ? 900 : 600;
                    FurniturePolygons.Add((segment.RectangleByOffset(-depth), line.Type));
                    // A closet holds a rail along its middle.
                    if (line.Type == FurnitureType.Closet)
                        ClosetContents.Add(segment.Offset(-depth / 2).ToPolyline());
                }
            FurniturePoints = doors.Concat(furniture.SelectMany(s => s.Points)).ToList();
            Annotations = plan.Rooms.Select(r => new TextLabel(r.Function, new PFPoint(r.Boundary.WeightedCentroid()))).ToList();
        }

        public List<PFPolygon> ExteriorWalls { get; }
        public List<PFPolygon> InteriorWalls { get; }
        public List<PFPolygon> WindowFrames { get; }
        public List<PFPolyline> Glass { get; }
        public List<PFPolygon> Hatches { get; }
        public List<(PFPolygon Outline, FurnitureType Type)> FurniturePolygons { get; } = [];
        public List<PFPolyline> ClosetContents { get; } = [];
        public List<FurniturePoint> FurniturePoints { get; }
        public List<TextLabel> Annotations { get; }

        static List<PFPolygon> Walls(IEnumerable<PFPolygon> pieces, IEnumerable<PFPolygon> openings) =>
            Geo.Union(pieces.SelectMany(p => p.ClipDifference(openings)).ToList()).ToList();

        static PFPolygon Opening(FurniturePoint door, int thickness)
        {
            var half = Furniture.doorWidths.TryGetValue(door.Type, out var width) ? width / 2 : 0;
            var along = new IntPoint((long)Math.Round(Math.Cos(door.Rotation) * half), (long)Math.Round(Math.Sin(door.Rotation) * half));
            var center = door.Point.ToIntPoint();
            return new PFLine(Geo.TranslatePoint(center, Geo.NegateVector(along)), Geo.TranslatePoint(center, along)).Thicken(thickness);
        }
    }
}
