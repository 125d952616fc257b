using Geometry;

namespace Yolo
{
    /// <summary>
    /// The rooms of a plan: its exterior polygon split by the interior walls.
    /// </summary>
    public class SemanticInput(PFPolygon exterior, List<PFPolyline> internalWalls)
    {
        public IEnumerable<PFPolygon> Rooms => exterior.Split(Geo.PolylinesToLines(internalWalls));
    }
}
