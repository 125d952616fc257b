// Stand-in for the plan window (WPF does not run here and is not rebuilt): shown, it asks on the
// command line what the user would click (bake, repick an input or close); its model makes a plan
// plainly from the input it was given.
using Geometry;
using Geometry.Float;
using RhinoUtils;
using Yolo;
using Yolo.Entities;
using Yolo.Furnishing;

namespace WPF
{
    public class WindowRhino : System.Windows.Window
    {
        public WindowRhino(PFPolygon boundary, List<PFPolyline> internalWalls, List<PFPolyline> facades, List<PFPoint> entrancePoints,
            List<PFPolyline> entranceLines, CommandType commandType, string assetsPath, Polygon2D polygon)
        {
            Model = new WindowModel { PlanModel = new PlanModel(boundary, internalWalls, facades, entrancePoints, entranceLines) };
            if (entrancePoints.Count == 0 && entranceLines.Count == 0)
                ErrorMessages.Add("No entrance was given.");
        }

        public WindowModel Model { get; }
        public List<string> ErrorMessages { get; } = [];
        public bool ParsedCorrectly => ErrorMessages.Count == 0;
        public InputFeedback.InputFeedback InputFeedBack { get; private set; }
        public bool Bake { get; private set; }

        /// <summary>
        /// Asks again until Bake, a repick or an empty line (close without baking) is typed.
        /// </summary>
        public bool? ShowDialog()
        {
            while (true)
            {
                Rhino.RhinoApp.WriteLine("Plan: Bake, repick (EntrancePoint Point, EntrancePoint Lines, Facade Lines) or an empty line to close:");
                var words = Console.ReadLine()?.Split([' '], StringSplitOptions.RemoveEmptyEntries) ?? [];
                if (words.Length == 0)
                    return false;
                if (words.Length == 1 && words[0] == "Bake")
                    return Bake = true;
                if (words.Length == 2 && Enum.IsDefined(typeof(InputFeedback.InputEntityType), words[0]) && Enum.IsDefined(typeof(InputFeedback.InputGeometryType), words[1]))
                {
                    InputFeedBack = new InputFeedback.InputFeedback((InputFeedback.InputEntityType)Enum.Parse(typeof(InputFeedback.InputEntityType), words[0]),
                        (InputFeedback.InputGeometryType)Enum.Parse(typeof(InputFeedback.InputGeometryType), words[1]));
                    return true;
                }
                Rhino.RhinoApp.WriteLine($"Not a choice: {string.Join(" ", words)}");
            }
        }
    }

    public class WindowModel
    {
        public PlanModel PlanModel { get; set; }
    }

    /// <summary>
    /// The plan of the input, in plan units: the boundary as outline, the internal walls, a window
    /// on each facade, the entrance door at the entrance point (or the middle of the first entrance
    /// line) facing inwards, and the rooms that the walls make, without furniture.
    /// </summary>
    public class PlanModel(PFPolygon boundary, List<PFPolyline> internalWalls, List<PFPolyline> facades, List<PFPoint> entrancePoints, List<PFPolyline> entranceLines)
    {
        public Plan GetRotatedPlan()
        {
            var outline = boundary.DeepCopy();
            outline.MakeCCW();
            var entrance = entrancePoints.Select(p => p.ToIntPoint()).Concat(entranceLines.Select(l => l.PointOnRelativeLength(0.5))).First();
            var door = new FurniturePoint(new PFPoint(entrance), FurnitureType.DoorEntrance, false, outline.FindRotationPerpVector(entrance));
            var rooms = new SemanticInput(outline, internalWalls).Rooms.Select((r, i) => new Room($"Room {i + 1}", r, [new FurnitureSet([], [], [])]));
            return new Plan(outline, rooms.ToList(), door, [], facades, internalWalls);
        }
    }
}
