using Geometry;
using Yolo.Furnishing;

namespace Yolo.Entities
{
    public class Room(string function, PFPolygon boundary, List<FurnitureSet> furnitureSets)
    {
        public string Function { get; set; } = function;
        public PFPolygon Boundary { get; set; } = boundary;
        public List<FurnitureSet> FurnitureSets { get; set; } = furnitureSets;
    }

    /// <summary>
    /// A generated plan, in plan units (millimetres).
    /// </summary>
    public class Plan
    {
        public Drawing Drawing { get; set; } = new();
    }

    /// <summary>
    /// The outlines that draw a plan, in plan units.
    /// </summary>
    public class Drawing
    {
    }
}
