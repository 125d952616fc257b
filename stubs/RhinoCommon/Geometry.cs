// Plain stand-in for Rhino 8's RhinoCommon (not the real program): points, vectors, boxes, planes,
// transforms and the non-curve geometry, computed for real in the XY plane where shapes are concerned.
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    public struct Point3d(double x, double y, double z)
    {
        public double X { get; set; } = x;
        public double Y { get; set; } = y;
        public double Z { get; set; } = z;

        public static Point3d Origin => new(0, 0, 0);

        public double DistanceTo(Point3d other) => (this - other).Length;

        public static Vector3d operator -(Point3d a, Point3d b) => new(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static Point3d operator +(Point3d a, Vector3d b) => new(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static Point3d operator -(Point3d a, Vector3d b) => new(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    }

    public struct Vector3d(double x, double y, double z)
    {
        public double X { get; set; } = x;
        public double Y { get; set; } = y;
        public double Z { get; set; } = z;

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public static Vector3d operator *(Vector3d v, double f) => new(v.X * f, v.Y * f, v.Z * f);

        /// <summary>
        /// The vector turned a quarter clockwise about Z and scaled to length 1.
        /// </summary>
        internal Vector3d RightUnit() => new Vector3d(Y, -X, 0) * (1 / Length);
    }

    public struct BoundingBox(Point3d min, Point3d max)
    {
        public Point3d Min { get; set; } = min;
        public Point3d Max { get; set; } = max;

        public static BoundingBox Empty => new(new(1, 0, 0), new(-1, 0, 0));

        public BoundingBox(IEnumerable<Point3d> points) : this(Empty.Min, Empty.Max)
        {
            foreach (var p in points)
                this = Union(this, new(p, p));
        }

        public bool IsValid => Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z;

        public bool Contains(Point3d point) =>
            Min.X <= point.X && point.X <= Max.X && Min.Y <= point.Y && point.Y <= Max.Y && Min.Z <= point.Z && point.Z <= Max.Z;

        public bool Contains(BoundingBox box) => Contains(box.Min) && Contains(box.Max);

        public static BoundingBox Union(BoundingBox a, BoundingBox b)
        {
            if (!a.IsValid) return b;
            if (!b.IsValid) return a;
            return new(new(Math.Min(a.Min.X, b.Min.X), Math.Min(a.Min.Y, b.Min.Y), Math.Min(a.Min.Z, b.Min.Z)),
                new(Math.Max(a.Max.X, b.Max.X), Math.Max(a.Max.Y, b.Max.Y), Math.Max(a.Max.Z, b.Max.Z)));
        }

        internal IEnumerable<Point3d> Corners()
        {
            var (min, max) = (Min, Max);
            return from x in new[] { min.X, max.X } from y in new[] { min.Y, max.Y } from z in new[] { min.Z, max.Z } select new Point3d(x, y, z);
        }
    }

    /// <summary>
    /// Only drawn, and drawing does nothing, so its ends are not kept.
    /// </summary>
    public struct Line
    {
        public Line(Point3d from, Point3d to) { }
    }

    public struct Plane(Point3d origin, Vector3d xAxis, Vector3d yAxis)
    {
        public Point3d Origin { get; set; } = origin;
        public Vector3d XAxis { get; set; } = xAxis;
        public Vector3d YAxis { get; set; } = yAxis;

        public static Plane WorldXY => new(Point3d.Origin, new(1, 0, 0), new(0, 1, 0));
    }

    public struct Circle(Point3d center, double radius)
    {
        public Point3d Center { get; set; } = center;
        public double Radius { get; set; } = radius;

        public NurbsCurve ToNurbsCurve() => new(this);
    }

    public struct ComponentIndex
    {
        public static ComponentIndex Unset => new();
    }

    public enum CurveOffsetCornerStyle { Sharp = 1 }

    /// <summary>
    /// An affine transform; the bottom row is always 0 0 0 1.
    /// </summary>
    public struct Transform
    {
        public double M00, M01, M02, M03, M10, M11, M12, M13, M20, M21, M22, M23;

        public static Transform Identity => new() { M00 = 1, M11 = 1, M22 = 1 };

        public static Transform Translation(Vector3d motion) => Translation(motion.X, motion.Y, motion.Z);

        public static Transform Translation(double dx, double dy, double dz)
        {
            var t = Identity;
            (t.M03, t.M13, t.M23) = (dx, dy, dz);
            return t;
        }

        /// <summary>
        /// Counter-clockwise rotation about the Z axis through the center.
        /// </summary>
        public static Transform Rotation(double angleRadians, Point3d rotationCenter)
        {
            var (c, s) = (Math.Cos(angleRadians), Math.Sin(angleRadians));
            var rotation = new Transform { M00 = c, M01 = -s, M10 = s, M11 = c, M22 = 1 };
            return Translation(rotationCenter - Point3d.Origin) * rotation * Translation(Point3d.Origin - rotationCenter);
        }

        public static Transform Scale(Point3d anchor, double scaleFactor)
        {
            var scale = new Transform { M00 = scaleFactor, M11 = scaleFactor, M22 = scaleFactor };
            return Translation(anchor - Point3d.Origin) * scale * Translation(Point3d.Origin - anchor);
        }

        public static Transform Mirror(Point3d pointOnMirrorPlane, Vector3d normalToMirrorPlane)
        {
            var n = normalToMirrorPlane * (1 / normalToMirrorPlane.Length);
            var mirror = new Transform
            {
                M00 = 1 - 2 * n.X * n.X, M01 = -2 * n.X * n.Y, M02 = -2 * n.X * n.Z,
                M10 = -2 * n.Y * n.X, M11 = 1 - 2 * n.Y * n.Y, M12 = -2 * n.Y * n.Z,
                M20 = -2 * n.Z * n.X, M21 = -2 * n.Z * n.Y, M22 = 1 - 2 * n.Z * n.Z
            };
            return Translation(pointOnMirrorPlane - Point3d.Origin) * mirror * Translation(Point3d.Origin - pointOnMirrorPlane);
        }

        public static Transform operator *(Transform a, Transform b) => new()
        {
            M00 = a.M00 * b.M00 + a.M01 * b.M10 + a.M02 * b.M20,
            M01 = a.M00 * b.M01 + a.M01 * b.M11 + a.M02 * b.M21,
            M02 = a.M00 * b.M02 + a.M01 * b.M12 + a.M02 * b.M22,
            M03 = a.M00 * b.M03 + a.M01 * b.M13 + a.M02 * b.M23 + a.M03,
            M10 = a.M10 * b.M00 + a.M11 * b.M10 + a.M12 * b.M20,
            M11 = a.M10 * b.M01 + a.M11 * b.M11 + a.M12 * b.M21,
            M12 = a.M10 * b.M02 + a.M11 * b.M12 + a.M12 * b.M22,
            M13 = a.M10 * b.M03 + a.M11 * b.M13 + a.M12 * b.M23 + a.M13,
            M20 = a.M20 * b.M00 + a.M21 * b.M10 + a.M22 * b.M20,
            M21 = a.M20 * b.M01 + a.M21 * b.M11 + a.M22 * b.M21,
            M22 = a.M20 * b.M02 + a.M21 * b.M12 + a.M22 * b.M22,
            M23 = a.M20 * b.M03 + a.M21 * b.M13 + a.M22 * b.M23 + a.M23
        };

        public static Point3d operator *(Transform t, Point3d p) => new(
            t.M00 * p.X + t.M01 * p.Y + t.M02 * p.Z + t.M03,
            t.M10 * p.X + t.M11 * p.Y + t.M12 * p.Z + t.M13,
            t.M20 * p.X + t.M21 * p.Y + t.M22 * p.Z + t.M23);
    }

    public abstract class GeometryBase
    {
        public abstract ObjectType ObjectType { get; }

        public abstract BoundingBox GetBoundingBox(bool accurate);

        /// <summary>
        /// This always returns true; RhinoCommon returns false when the geometry cannot be
        /// transformed.
        /// </summary>
        public bool Transform(Transform xform)
        {
            Apply(xform);
            return true;
        }

        internal abstract void Apply(Transform xform);
    }

    public class Point(Point3d location) : GeometryBase
    {
        public Point3d Location { get; set; } = location;

        public override ObjectType ObjectType => ObjectType.Point;

        public override BoundingBox GetBoundingBox(bool accurate) => new(Location, Location);

        internal override void Apply(Transform xform) => Location = xform * Location;
    }

    /// <summary>
    /// Text is not laid out here (there is no renderer), so its box is its insertion point.
    /// </summary>
    public class TextEntity : GeometryBase
    {
        public string PlainText { get; set; } = "";
        public Plane Plane { get; set; } = Plane.WorldXY;
        public double TextHeight { get; set; } = 1;

        public override ObjectType ObjectType => ObjectType.Annotation;

        public override BoundingBox GetBoundingBox(bool accurate) => new(Plane.Origin, Plane.Origin);

        /// <summary>
        /// Only the origin moves and the axes are kept, so a rotation or mirror leaves the text's
        /// direction unchanged, unlike RhinoCommon.
        /// </summary>
        internal override void Apply(Transform xform) => Plane = new Plane(xform * Plane.Origin, Plane.XAxis, Plane.YAxis);
    }

    public class InstanceReferenceGeometry(Guid instanceDefinitionId, Transform transform) : GeometryBase
    {
        internal InstanceDefinition Definition;

        public Guid ParentIdefId { get; } = instanceDefinitionId;
        public Transform Xform { get; private set; } = transform;

        public override ObjectType ObjectType => ObjectType.InstanceReference;

        /// <summary>
        /// The box of the definition's geometry, placed by the transform; an empty definition gives
        /// the insertion point.
        /// </summary>
        public override BoundingBox GetBoundingBox(bool accurate)
        {
            var box = new BoundingBox((Definition?.GetObjects() ?? []).SelectMany(o => o.Geometry.GetBoundingBox(accurate).Corners()));
            return box.IsValid ? new BoundingBox(box.Corners().Select(c => Xform * c)) : new(Xform * Point3d.Origin, Xform * Point3d.Origin);
        }

        internal override void Apply(Transform xform) => Xform = xform * Xform;
    }

    public class Polyline : List<Point3d>
    {
        public Polyline(IEnumerable<Point3d> points) : base(points) { }

        public bool IsClosed => Count > 3 && this[0].DistanceTo(this[Count - 1]) <= Curve.ClosedTolerance;

        public PolylineCurve ToPolylineCurve() => new(this);
    }

    public class Mesh : GeometryBase
    {
        public MeshVertexList Vertices { get; } = new();
        public MeshFaceList Faces { get; } = new();

        public override ObjectType ObjectType => ObjectType.Mesh;

        public override BoundingBox GetBoundingBox(bool accurate) => new(Vertices);

        internal override void Apply(Transform xform)
        {
            for (var i = 0; i < Vertices.Count; i++)
                Vertices[i] = xform * Vertices[i];
        }

        /// <summary>
        /// The outlines of the faces seen along Z: the boundary of their union, as closed polylines.
        /// </summary>
        public Polyline[] GetOutlines(Plane plane) =>
            Curve.Boolean(Clipper2Lib.ClipType.Union, Faces.Select(f => new PolylineCurve(f.Select(i => Vertices[i]).Append(Vertices[f[0]]))), [])
                .Select(c => new Polyline(c.points)).ToArray();
    }

    public class MeshVertexList : List<Point3d>
    {
        public int Add(double x, double y, double z)
        {
            Add(new Point3d(x, y, z));
            return Count - 1;
        }
    }

    public class MeshFaceList : List<int[]>
    {
        public int AddFace(int a, int b, int c) => AddFace([a, b, c]);

        public int AddFace(int a, int b, int c, int d) => AddFace([a, b, c, d]);

        int AddFace(int[] face)
        {
            Add(face);
            return Count - 1;
        }
    }

    /// <summary>
    /// A closed planar profile pushed up along Z by the height.
    /// </summary>
    public class Extrusion : GeometryBase
    {
        internal Curve Profile;
        internal double Height;

        public override ObjectType ObjectType => ObjectType.Extrusion;

        /// <summary>
        /// The cap flag is ignored, and the curve is not checked for being closed or planar, so
        /// this never returns null the way RhinoCommon can on failure.
        /// </summary>
        public static Extrusion Create(Curve planarCurve, double height, bool cap) => new() { Profile = planarCurve, Height = height };

        public override BoundingBox GetBoundingBox(bool accurate) => ToBrep().GetBoundingBox(accurate);

        internal override void Apply(Transform xform)
        {
            // The new height is the length of the transformed Z offset. For example, a uniform
            // scale of 2 turns a height of 3 into 6, and a mirror still leaves it positive.
            Height = (xform * new Point3d(0, 0, Height)).DistanceTo(xform * Point3d.Origin);
            Profile.Apply(xform);
        }

        /// <summary>
        /// Its edges: the profile at the bottom and at the top, and a vertical edge at each vertex.
        /// </summary>
        public Brep ToBrep()
        {
            var up = new Vector3d(0, 0, Height);
            var bottom = Profile.points;
            var edges = Profile.DuplicateSegments().Concat(new PolylineCurve(bottom.Select(p => p + up)).DuplicateSegments());
            edges = edges.Concat(bottom.Take(Profile.IsClosed ? bottom.Count - 1 : bottom.Count).Select(p => new LineCurve(p, p + up)));
            return new Brep { Edges = edges.ToList() };
        }
    }

    /// <summary>
    /// A boundary representation held by its edge curves only.
    /// </summary>
    public class Brep : GeometryBase
    {
        internal List<Curve> Edges = [];
        internal object Source;

        public override ObjectType ObjectType => ObjectType.Brep;

        public override BoundingBox GetBoundingBox(bool accurate) =>
            Edges.Aggregate(BoundingBox.Empty, (box, e) => BoundingBox.Union(box, e.GetBoundingBox(accurate)));

        /// <summary>
        /// The returned array holds the brep's own curve objects, not copies as in RhinoCommon, so
        /// changing one changes the brep.
        /// </summary>
        public Curve[] DuplicateEdgeCurves() => Edges.ToArray();

        internal override void Apply(Transform xform) => Edges.ForEach(e => e.Apply(xform));
    }

    /// <summary>
    /// A region filled with a pattern, held by its outer boundary.
    /// </summary>
    public class Hatch : GeometryBase
    {
        internal Curve Boundary;

        public override ObjectType ObjectType => ObjectType.Hatch;

        /// <summary>
        /// The pattern, rotation, scale and tolerance are ignored; the only check is that the curve
        /// is closed.
        /// </summary>
        public static Hatch[] Create(Curve curve, int hatchPatternIndex, double rotationRadians, double scale, double tolerance) =>
            curve.IsClosed ? [new Hatch { Boundary = curve }] : [];

        public override BoundingBox GetBoundingBox(bool accurate) => Boundary.GetBoundingBox(accurate);

        internal override void Apply(Transform xform) => Boundary.Apply(xform);
    }
}
