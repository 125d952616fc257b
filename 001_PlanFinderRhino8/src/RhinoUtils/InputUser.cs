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

        public (bool, string) ValidateBoundary(bool onlyPlanArea, bool containingLayers) => (true, "");
    }
}
