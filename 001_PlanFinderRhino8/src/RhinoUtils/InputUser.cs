using Rhino;
using Rhino.Geometry;

namespace RhinoUtils
{
    /// <summary>
    /// The user's picks for one plan command, in model units.
    /// </summary>
    public class InputUser(bool rectangular, UnitSystem unitSystem)
    {
        Point3d entrance;

        public Curve Boundary { get; set; }
        public List<Curve> Facades { get; set; } = [];
        public List<Curve> InternalWalls { get; } = [];
        public List<Curve> EntranceCurves { get; set; } = [];
        public HashSet<Guid> ExplodedFacadeGuidsSet { get; } = [];

        /// <summary>
        /// Setting the entrance point makes it the entrance, until entrance lines are picked.
        /// </summary>
        public Point3d Entrance
        {
            get => entrance;
            set
            {
                entrance = value;
                EntrancePointSet = true;
            }
        }

        public bool EntrancePointSet { get; set; }

        /// <summary>
        /// The boundary must be a closed outline that does not cross itself, with only horizontal
        /// and vertical edges for a rectangular plan. onlyPlanArea: it outlines one plan, so its area
        /// lies within the limits of a plan. containingLayers: no object on a PlanFinder layer (PF_),
        /// a plan baked before, lies inside it.
        /// </summary>
        public (bool, string) ValidateBoundary(bool onlyPlanArea, bool containingLayers)
        {
            var conversion = new Conversion(unitSystem);
            var polygon = conversion.CurveToPolygon(Boundary);
            var edges = polygon.ExplodeToLines();
            if (!Boundary.IsClosed || edges.Length < 3)
                return (false, "The boundary must be a closed polyline.");
            if (edges.Any(a => edges.Any(b => a != b && !a.ConnectsTo(b) && a.Intersects(b).Item1)))
                return (false, "The boundary must not cross itself.");
            if (rectangular && !polygon.AxisAligned())
                return (false, "The boundary of a rectangular plan must have only horizontal and vertical edges.");
            // Plan units are millimetres, so the area is in square millimetres.
            var area = Math.Abs(polygon.Area()) / 1e6;
            if (onlyPlanArea && (area < MinimumPlanArea || area > MaximumPlanArea))
                return (false, $"The plan area must lie between {MinimumPlanArea} and {MaximumPlanArea} m2; this boundary holds {area:0.##} m2.");
            var doc = RhinoDoc.ActiveDoc;
            if (containingLayers && doc.Objects.Any(o => doc.Layers[o.Attributes.LayerIndex].Name.StartsWith("PF_") && polygon.Contains(conversion.PointToIntPoint(Center(o)))))
                return (false, "The boundary already holds a plan: objects on the PlanFinder layers lie inside it.");
            return (true, "");
        }

        /// <summary>
        /// Square metres.
        /// </summary>
        public const double MinimumPlanArea = 10, MaximumPlanArea = 1000;

        static Point3d Center(Rhino.DocObjects.RhinoObject rhinoObject)
        {
            var box = rhinoObject.Geometry.GetBoundingBox(true);
            return box.Min + (box.Max - box.Min) * 0.5;
        }
    }
}
