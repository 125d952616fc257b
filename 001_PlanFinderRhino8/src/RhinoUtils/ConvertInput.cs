using Geometry;
using Rhino;

namespace RhinoUtils
{
    /// <summary>
    /// The user's picks in plan units (millimetres), as the plan window takes them.
    /// </summary>
    public class ConvertInput
    {
        public ConvertInput(InputUser inputUser, UnitSystem unitSystem)
        {
            Conversion = new Conversion(unitSystem);
            Boundary = Conversion.CurveToPolygon(inputUser.Boundary);
            InternalWalls = inputUser.InternalWalls.Select(Conversion.CurveToPolyline).ToList();
            Facades = inputUser.Facades.Select(Conversion.CurveToPolyline).ToList();
            // The entrance is either the point or the lines, whichever was picked last.
            EntrancePoints = inputUser.EntrancePointSet ? [new PFPoint(Conversion.PointToIntPoint(inputUser.Entrance))] : [];
            EntranceLines = inputUser.EntrancePointSet ? [] : inputUser.EntranceCurves.Select(Conversion.CurveToPolyline).ToList();
        }

        public Conversion Conversion { get; }
        public PFPolygon Boundary { get; }
        public List<PFPolyline> InternalWalls { get; }
        public List<PFPolyline> Facades { get; }
        public List<PFPoint> EntrancePoints { get; }
        public List<PFPolyline> EntranceLines { get; }
    }
}
