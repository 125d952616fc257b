/*
 * Turns a plan's Drawing into model geometry, each piece paired with attributes that put it on a
 * PF_ layer. RhinoPlan2D keeps flat curves and hatches. RhinoPlan3D extrudes wall, glass and
 * furniture outlines upward from the floor. Both classes take block placements and labels from the
 * shared RhinoPlan helpers, so they place blocks and labels the same way. Every property is built
 * into a list at construction, so enumerating it again does not repeat the conversion. Each PF_
 * layer named here must already exist, because AttributesFromLayer reads the index of the layer it
 * finds.
 */
using Geometry;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Yolo.Entities;
using Yolo.Furnishing;
using Yolo.Furnishing.Entities.Block;
using Transform = Rhino.Geometry.Transform;

namespace RhinoUtils
{
    /// <summary>
    /// A plan's drawing as model geometry on the PlanFinder layers, for a 2D plan drawing.
    /// </summary>
    public class RhinoPlan2D(Plan plan, Drawing drawing, Conversion conversion, RhinoDoc doc)
    {
        /// <summary>
        /// Interior and exterior walls share the PF_Walls layer, so they are told apart only by
        /// which property holds them.
        /// </summary>
        public IEnumerable<Tuple<Curve, ObjectAttributes>> InteriorWalls { get; } = RhinoPlan.Curves(drawing.InteriorWalls, "PF_Walls", conversion, doc);
        public IEnumerable<Tuple<Curve, ObjectAttributes>> ExteriorWalls { get; } = RhinoPlan.Curves(drawing.ExteriorWalls, "PF_Walls", conversion, doc);
        public IEnumerable<Tuple<Curve, ObjectAttributes>> Glass { get; } = RhinoPlan.Curves(drawing.Glass, "PF_Glass", conversion, doc);
        public IEnumerable<Tuple<Curve, ObjectAttributes>> WindowFrames { get; } = RhinoPlan.Curves(drawing.WindowFrames, "PF_WindowFrames", conversion, doc);
        /// <summary>
        /// MultiPointToCurve closes each polygon, and Hatch.Create fills it with pattern index 0,
        /// no rotation and scale 1. SelectMany flattens the results, because one outline may give
        /// several hatches or none.
        /// </summary>
        public IEnumerable<Tuple<Hatch, ObjectAttributes>> Hatches { get; } = drawing.Hatches
            .SelectMany(h => Hatch.Create(conversion.MultiPointToCurve(h), 0, 0, 1, doc.ModelAbsoluteTolerance))
            .Select(h => Tuple.Create(h, doc.AttributesFromLayer("PF_Hatches"))).ToList();
        /// <summary>
        /// Only the outline is kept, so the furniture type is lost here. The types survive only in
        /// FurniturePoints.
        /// </summary>
        public IEnumerable<Tuple<Curve, ObjectAttributes>> FurniturePolygons { get; } = RhinoPlan.Curves(drawing.FurniturePolygons.Select(f => f.Outline), "PF_Furniture", conversion, doc);
        public IEnumerable<Tuple<Curve, ObjectAttributes>> ClosetContents { get; } = RhinoPlan.Curves(drawing.ClosetContents, "PF_Furniture", conversion, doc);
        /// <summary>
        /// The point, type, identifier and transform together let the caller find the block
        /// definition and insert it at the right placement.
        /// </summary>
        public List<Tuple<Point3d, FurnitureType, BlockIdentifier, Transform, ObjectAttributes>> FurniturePoints { get; } = RhinoPlan.Placements(drawing, conversion, doc);
        public List<Tuple<Point3d, string, ObjectAttributes>> Annotations { get; } = RhinoPlan.Labels(drawing, conversion, doc);
    }

    /// <summary>
    /// A plan's drawing as model geometry on the PlanFinder layers, for a 3D model: walls and glass
    /// 2600 high, closets 2200 and other furniture 900, extruded from the floor.
    /// </summary>
    public class RhinoPlan3D(Plan plan, Drawing drawing, Conversion conversion, RhinoDoc doc)
    {
        /// <summary>
        /// Heights are in plan units (millimetres) and are converted to model units in Extrude.
        /// </summary>
        const double wallHeight = 2600;
        /// <summary>
        /// Each glass segment is thickened 20 plan units into a thin outline before it is extruded
        /// to wall height.
        /// </summary>
        const int glassThickness = 20;

        public IEnumerable<Tuple<Extrusion, ObjectAttributes>> InteriorWalls { get; } = Extrude(drawing.InteriorWalls, wallHeight, "PF_Walls", conversion, doc);
        public IEnumerable<Tuple<Extrusion, ObjectAttributes>> ExteriorWalls { get; } = Extrude(drawing.ExteriorWalls, wallHeight, "PF_Walls", conversion, doc);
        /// <summary>
        /// PolylinesToLines splits each glass polyline into single lines, so every segment becomes
        /// its own slab.
        /// </summary>
        public IEnumerable<Tuple<Extrusion, ObjectAttributes>> Glass { get; } =
            Extrude(Geo.PolylinesToLines(drawing.Glass).Select(l => l.Thicken(glassThickness)), wallHeight, "PF_Glass", conversion, doc);
        /// <summary>
        /// The height is chosen per item: 2200 for a closet and 900 for any other type. Each
        /// outline is extruded on its own.
        /// </summary>
        public IEnumerable<Tuple<Extrusion, ObjectAttributes>> FurniturePolygons { get; } = drawing.FurniturePolygons
            .SelectMany(f => Extrude([f.Outline], f.Type == FurnitureType.Closet ? 2200 : 900, "PF_Furniture", conversion, doc)).ToList();
        /// <summary>
        /// Blocks and labels are built the same way as in 2D and keep their flat insertion points
        /// at height zero.
        /// </summary>
        public List<Tuple<Point3d, FurnitureType, BlockIdentifier, Transform, ObjectAttributes>> FurniturePoints { get; } = RhinoPlan.Placements(drawing, conversion, doc);
        public List<Tuple<Point3d, string, ObjectAttributes>> Annotations { get; } = RhinoPlan.Labels(drawing, conversion, doc);

        /// <summary>
        /// Each closed outline becomes a capped extrusion, and the height is divided by the unit
        /// factor. For example, 2600 plan units in a document whose factor is 1000 gives 2.6 model
        /// units.
        /// </summary>
        static List<Tuple<Extrusion, ObjectAttributes>> Extrude(IEnumerable<PFPolygon> outlines, double height, string layer, Conversion conversion, RhinoDoc doc) =>
            outlines.Select(o => Tuple.Create(Extrusion.Create(conversion.MultiPointToCurve(o), conversion.YoloScalarToRhinoScalar(height), true), doc.AttributesFromLayer(layer))).ToList();
    }

    /// <summary>
    /// Conversions shared by RhinoPlan2D and RhinoPlan3D.
    /// </summary>
    static class RhinoPlan
    {
        /// <summary>
        /// Polygons come back as closed curves and other shapes as open ones, as MultiPointToCurve
        /// decides.
        /// </summary>
        internal static List<Tuple<Curve, ObjectAttributes>> Curves(IEnumerable<PFMultiPoint> shapes, string layer, Conversion conversion, RhinoDoc doc) =>
            shapes.Select(s => Tuple.Create(conversion.MultiPointToCurve(s), doc.AttributesFromLayer(layer))).ToList();

        /// <summary>
        /// Doors go on PF_Doors, other furniture on PF_Furniture.
        /// </summary>
        internal static List<Tuple<Point3d, FurnitureType, BlockIdentifier, Transform, ObjectAttributes>> Placements(Drawing drawing, Conversion conversion, RhinoDoc doc) =>
            drawing.FurniturePoints.Select(p => Tuple.Create(conversion.IntPointToPoint(p.Point.ToIntPoint()), p.Type, p.Identifier, conversion.FurniturePointToTransform(p),
                doc.AttributesFromLayer(Yolo.Settings.Furniture.doors.Contains(p.Type) ? "PF_Doors" : "PF_Furniture"))).ToList();

        /// <summary>
        /// Each label keeps its text and sits at its plan point converted to model units at z 0, on
        /// PF_Annotations.
        /// </summary>
        internal static List<Tuple<Point3d, string, ObjectAttributes>> Labels(Drawing drawing, Conversion conversion, RhinoDoc doc) =>
            drawing.Annotations.Select(a => Tuple.Create(conversion.IntPointToPoint(a.Point.ToIntPoint()), a.Name, doc.AttributesFromLayer("PF_Annotations"))).ToList();
    }
}
