using ClipperLib;
using Geometry;
using Geometry.Float;
using PlanFinderRhino8.Parsing;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Utils;
using Yolo.Furnishing;
using Yolo.Furnishing.Entities.Block;
using Yolo.PlanLibrary;

namespace RhinoUtils
{
    /// <summary>
    /// Turns model geometry into plan geometry in plan units (millimetres) and back.
    /// </summary>
    public class Conversion(UnitSystem unitSystem)
    {
        public UnitSystem UnitSystem { get; } = unitSystem;

        double Factor => Settings.rhinoScaleFactors[UnitSystem];

        public double YoloScalarToRhinoScalar(double value) => value / Factor;

        public IntPoint PointToIntPoint(Point3d point) => new((point.X * Factor).ToRoundedLong(), (point.Y * Factor).ToRoundedLong());

        public Point3d IntPointToPoint(IntPoint point) => new(point.X / Factor, point.Y / Factor, 0);

        public PFPolyline CurveToPolyline(Curve curve) => PolylineToPolyline(RhinoGeometry.ToPolyline(curve));

        public PFPolyline PolylineToPolyline(Polyline polyline) => new(polyline.Select(PointToIntPoint));

        /// <summary>
        /// A closed curve as a polygon, without repeating its first point at the end.
        /// </summary>
        public PFPolygon CurveToPolygon(Curve curve) => new(Corners(curve).Select(PointToIntPoint));

        public Polygon2D CurveToPolygon2D(Curve curve) => new(Corners(curve).Select(p => new Point2D(p.X * Factor, p.Y * Factor)));

        /// <summary>
        /// A standard block (PF_&lt;FurnitureType&gt;_2D or _3D) is named by its type; any other keeps
        /// its own name and is custom. The translation is the insertion point; a mirrored placement
        /// is read as a mirror in X before the rotation.
        /// </summary>
        public BlockInstance RhinoBlockInstanceToBlockInstance(RhinoObject rhinoObject)
        {
            var instance = (InstanceObject)rhinoObject;
            var name = instance.InstanceDefinition.Name;
            var standard = name.PlanFinderBlockName();
            var twoDimensional = standard
                ? name.EndsWith("_2D")
                : RhinoGeometry.CreateBoundingBox(instance.InstanceDefinition.GetObjects().Select(o => o.Geometry)).IsFlat();
            var identifier = new BlockIdentifier(name.BlockTypeName(), !standard, twoDimensional);

            var x = instance.InstanceXform;
            var reflection = x.M00 * x.M11 - x.M01 * x.M10 < 0;
            var rotation = reflection ? Math.Atan2(-x.M10, -x.M00) : Math.Atan2(x.M10, x.M00);
            return new BlockInstance(identifier, new Geometry.Transform(reflection, rotation, PointToIntPoint(instance.InsertionPoint)));
        }

        /// <summary>
        /// A polygon as a closed polyline curve, any other shape as an open one.
        /// </summary>
        public Curve MultiPointToCurve(PFMultiPoint multiPoint)
        {
            var points = multiPoint.Points.Select(IntPointToPoint);
            return new PolylineCurve(multiPoint is PFPolygon ? points.Append(IntPointToPoint(multiPoint.Points[0])) : points);
        }

        /// <summary>
        /// The placement of a block: mirrored in X, turned, then moved to the point, as the plan's
        /// transforms are applied.
        /// </summary>
        public Rhino.Geometry.Transform FurniturePointToTransform(FurniturePoint point) =>
            Rhino.Geometry.Transform.Translation(IntPointToPoint(point.Point.ToIntPoint()) - Point3d.Origin)
            * Rhino.Geometry.Transform.Rotation(point.Rotation, Point3d.Origin)
            * (point.Reflection ? Rhino.Geometry.Transform.Mirror(Point3d.Origin, new Vector3d(1, 0, 0)) : Rhino.Geometry.Transform.Identity);

        public TextLabel TextObjectToTextLabel(TextObject textObject) =>
            new(textObject.TextGeometry.PlainText, new PFPoint(PointToIntPoint(textObject.TextGeometry.Plane.Origin)));

        static IEnumerable<Point3d> Corners(Curve curve)
        {
            var polyline = RhinoGeometry.ToPolyline(curve);
            return polyline.IsClosed ? polyline.Take(polyline.Count - 1) : polyline;
        }
    }
}
