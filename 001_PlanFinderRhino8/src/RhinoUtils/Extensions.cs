using PlanFinderRhino8.Parsing;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Yolo.Furnishing;

namespace RhinoUtils
{
    public static class Extensions
    {
        internal static double Tolerance => RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;

        public static Point3d ClosestPoint(this Curve curve, Point3d point)
        {
            curve.ClosestPoint(point, out var t);
            return curve.PointAt(t);
        }

        public static double CPDistance(this Curve curve, Point3d point) => curve.ClosestPoint(point).DistanceTo(point);

        public static bool Touches(this Curve curve, Point3d point) => curve.CPDistance(point) <= Tolerance;

        public static Point3d[] EndPoints(this Curve curve) => [curve.PointAtStart, curve.PointAtEnd];

        /// <summary>
        /// Every segment runs along X or along Y.
        /// </summary>
        public static bool IsAxisAligned(this Curve curve) =>
            curve.IsPolyline() && curve.SafeDuplicateSegments().All(s =>
                Math.Abs(s.PointAtStart.X - s.PointAtEnd.X) <= Tolerance || Math.Abs(s.PointAtStart.Y - s.PointAtEnd.Y) <= Tolerance);

        /// <summary>
        /// A copy made of straight segments only.
        /// </summary>
        public static Curve ToStraightEdged(this Curve curve) => RhinoGeometry.ToPolyline(curve).ToPolylineCurve();

        public static IEnumerable<Curve> SplitIfPossible(this Curve curve, List<double> parameters) => curve.Split(parameters) ?? [curve];

        public static Curve[] SafeDuplicateSegments(this Curve curve)
        {
            var segments = curve.DuplicateSegments();
            return segments.Length > 0 ? segments : [curve];
        }

        /// <summary>
        /// The closed strip between the curve and its offset by the depth, to the curve's right.
        /// </summary>
        public static Curve ThickenNonClosedCurveByOffset(this Curve curve, double depth)
        {
            var offset = RhinoGeometry.ToPolyline(curve.Offset(RhinoGeometry.XYPlane, depth, Tolerance, CurveOffsetCornerStyle.Sharp)[0]);
            var line = RhinoGeometry.ToPolyline(curve);
            return new PolylineCurve(line.Concat(Enumerable.Reverse(offset)).Append(line[0]));
        }

        /// <summary>
        /// Some stretch of the segment lies on one of the curves.
        /// </summary>
        public static bool SegmentBasedIntersectionBool(this Curve segment, IEnumerable<Curve> curves) =>
            RhinoGeometry.SegmentBasedDifference([segment], curves).Item2.Any();

        /// <summary>
        /// A rectangle the width wide around each segment, lengthened by half the width where the
        /// segment meets its neighbour, so the pieces of one curve unite into a strip with square
        /// corners. The pieces of a closed curve, which make a ring, stay apart.
        /// </summary>
        public static IEnumerable<Curve> ThickenCurves(this IEnumerable<Curve> curves, double width)
        {
            foreach (var curve in curves)
            {
                var segments = curve.SafeDuplicateSegments();
                var pieces = segments.Select((s, i) => Rectangle(s.PointAtStart, s.PointAtEnd, width,
                    curve.IsClosed || i > 0 ? width / 2 : 0, curve.IsClosed || i < segments.Length - 1 ? width / 2 : 0)).ToList();
                foreach (var piece in curve.IsClosed ? pieces : pieces.SafeCurveCreateBooleanUnion())
                    yield return piece;
            }
        }

        public static IEnumerable<Curve> CreateBooleanDifference(this IEnumerable<Curve> curves, IEnumerable<Curve> subtractors)
        {
            var cutters = subtractors.ToList();
            return curves.SelectMany(c => Curve.CreateBooleanDifference(c, cutters, Tolerance) ?? [c]);
        }

        /// <summary>
        /// The union of the curves; a single curve, or a union that fails, gives the curves back.
        /// </summary>
        public static IEnumerable<Curve> SafeCurveCreateBooleanUnion(this IEnumerable<Curve> curves)
        {
            var list = curves.ToList();
            if (list.Count < 2)
                return list;
            var union = Curve.CreateBooleanUnion(list, Tolerance);
            return union is { Length: > 0 } ? union : list;
        }

        /// <summary>
        /// A closed rectangle centred on the point.
        /// </summary>
        public static Curve ToRectangle(this Point3d point, double width, double height) =>
            Rectangle(point - new Vector3d(width / 2, 0, 0), point + new Vector3d(width / 2, 0, 0), height, 0, 0);

        public static bool IsFlat(this BoundingBox box) => box.Max.Z - box.Min.Z <= Tolerance;

        public static IEnumerable<T> FilterByGeometryType<T>(this IEnumerable<GeometryBase> geometries) where T : GeometryBase => geometries.OfType<T>();

        /// <summary>
        /// The type a block stands for: a standard block by its PF_&lt;type&gt;_2D|3D name, else by a
        /// name that is a type; any other block is a LifestyleBillboard.
        /// </summary>
        public static FurnitureType GetFurnitureType(this InstanceObject instance)
        {
            return Enum.TryParse(instance.InstanceDefinition.Name.BlockTypeName(), out FurnitureType type) ? type : FurnitureType.LifestyleBillboard;
        }

        /// <summary>
        /// The FurnitureType part of a standard block's name PF_&lt;type&gt;_2D|3D; any other name as it is.
        /// </summary>
        internal static string BlockTypeName(this string definitionName) =>
            definitionName.PlanFinderBlockName() ? definitionName.Split('_')[1] : definitionName;

        public static ObjectAttributes AttributesFromLayer(this RhinoDoc doc, string layerName) =>
            new() { LayerIndex = doc.Layers.FindName(layerName).Index };

        /// <summary>
        /// The closed rectangle of the given width around a to b, lengthened by extendStart and
        /// extendEnd, counter-clockwise.
        /// </summary>
        static Curve Rectangle(Point3d a, Point3d b, double width, double extendStart, double extendEnd)
        {
            var direction = b - a;
            direction *= 1 / direction.Length;
            var side = new Vector3d(-direction.Y, direction.X, 0) * (width / 2);
            var (start, end) = (a - direction * extendStart, b + direction * extendEnd);
            return new PolylineCurve([start - side, end - side, end + side, start + side, start - side]);
        }
    }
}
