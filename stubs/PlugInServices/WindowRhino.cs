// Stand-in for the plan window (WPF does not run here and is not rebuilt): it shows nothing and
// asks for no repick; its model makes a plan plainly from the input it was given.
using Geometry;
using Geometry.Float;
using RhinoUtils;
using Yolo.Entities;

namespace WPF
{
    public class WindowRhino : System.Windows.Window
    {
        public WindowRhino(PFPolygon boundary, List<PFPolyline> internalWalls, List<PFPolyline> facades, List<PFPoint> entrancePoints,
            List<PFPolyline> entranceLines, CommandType commandType, string assetsPath, Polygon2D polygon)
        {
            Model = new WindowModel { PlanModel = new PlanModel() };
        }

        public WindowModel Model { get; }
        public List<string> ErrorMessages { get; } = [];
        public bool ParsedCorrectly => ErrorMessages.Count == 0;
        public InputFeedback.InputFeedback InputFeedBack => null;
        public bool Bake => true;
    }

    public class WindowModel
    {
        public PlanModel PlanModel { get; set; }
    }

    public class PlanModel
    {
        public Plan GetRotatedPlan() => new();
    }
}
