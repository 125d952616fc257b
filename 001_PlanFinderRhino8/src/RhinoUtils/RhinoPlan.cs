using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Yolo.Entities;
using Yolo.Furnishing;
using Yolo.Furnishing.Entities.Block;

namespace RhinoUtils
{
    public class RhinoPlan2D(Plan plan, Drawing drawing, Conversion conversion, RhinoDoc doc)
    {
        public IEnumerable<Tuple<Curve, ObjectAttributes>> InteriorWalls { get; } = [];
        public IEnumerable<Tuple<Curve, ObjectAttributes>> ExteriorWalls { get; } = [];
        public IEnumerable<Tuple<Curve, ObjectAttributes>> Glass { get; } = [];
        public IEnumerable<Tuple<Curve, ObjectAttributes>> WindowFrames { get; } = [];
        public IEnumerable<Tuple<Curve, ObjectAttributes>> Hatches { get; } = [];
        public IEnumerable<Tuple<Curve, ObjectAttributes>> FurniturePolygons { get; } = [];
        public IEnumerable<Tuple<Curve, ObjectAttributes>> ClosetContents { get; } = [];
        public List<Tuple<Point3d, FurnitureType, BlockIdentifier, Transform, ObjectAttributes>> FurniturePoints { get; } = [];
        public List<Tuple<Point3d, string, ObjectAttributes>> Annotations { get; } = [];
    }

    public class RhinoPlan3D(Plan plan, Drawing drawing, Conversion conversion, RhinoDoc doc)
    {
        public IEnumerable<Tuple<Extrusion, ObjectAttributes>> InteriorWalls { get; } = [];
        public IEnumerable<Tuple<Extrusion, ObjectAttributes>> ExteriorWalls { get; } = [];
        public IEnumerable<Tuple<Extrusion, ObjectAttributes>> Glass { get; } = [];
        public IEnumerable<Tuple<Extrusion, ObjectAttributes>> FurniturePolygons { get; } = [];
        public List<Tuple<Point3d, FurnitureType, BlockIdentifier, Transform, ObjectAttributes>> FurniturePoints { get; } = [];
        public List<Tuple<Point3d, string, ObjectAttributes>> Annotations { get; } = [];
    }
}
