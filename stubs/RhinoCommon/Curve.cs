// Plain stand-in for Rhino 8's RhinoCommon (not the real program): curves held as polylines in the
// XY plane (a circle kept exact), with joins, offsets, splits, intersections and region booleans
// computed for real; the booleans are handed on to Clipper2.
using Clipper2Lib;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    /// <summary>
    /// A polyline of n segments has the parameters 0 to n, segment i running from i to i + 1.
    /// </summary>
    public abstract class Curve : GeometryBase
    {
        internal const double ClosedTolerance = 1e-8;

        // Decimal places kept by the booleans.
        const int Precision = 6;

        internal readonly List<Point3d> points;

        internal Curve(IEnumerable<Point3d> points)
        {
            this.points = points.ToList();
        }

        internal static double DocumentTolerance => RhinoDoc.ActiveDoc?.ModelAbsoluteTolerance ?? 0.001;

        public override ObjectType ObjectType => ObjectType.Curve;

        public virtual bool IsClosed => new Polyline(points).IsClosed;

        public virtual bool IsPolyline() => true;

        internal virtual double DomainEnd => points.Count - 1;

        public Point3d PointAtStart => PointAt(0);

        public Point3d PointAtEnd => PointAt(DomainEnd);

        public bool TryGetPolyline(out Polyline polyline)
        {
            polyline = IsPolyline() ? new Polyline(points) : null;
            return polyline != null;
        }

        public virtual double GetLength() => Segments().Sum(s => s.Item1.DistanceTo(s.Item2));

        public virtual Point3d PointAt(double t)
        {
            var i = (int)Math.Max(0, Math.Min(Math.Floor(t), DomainEnd - 1));
            return Lerp(points[i], points[i + 1], t - i);
        }

        public virtual Point3d PointAtNormalizedLength(double length)
        {
            var remaining = length * GetLength();
            var i = 0;
            foreach (var (a, b) in Segments())
            {
                var segment = a.DistanceTo(b);
                if (remaining <= segment && segment > 0)
                    return PointAt(i + remaining / segment);
                remaining -= segment;
                i++;
            }
            return PointAtEnd;
        }

        public virtual bool ClosestPoint(Point3d testPoint, out double t)
        {
            t = 0;
            var best = double.MaxValue;
            var i = 0;
            foreach (var (a, b) in Segments())
            {
                var s = SegmentParameter(a, b, testPoint);
                var distance = Lerp(a, b, s).DistanceTo(testPoint);
                if (distance < best)
                    (best, t) = (distance, i + s);
                i++;
            }
            return points.Count > 1;
        }

        public override BoundingBox GetBoundingBox(bool accurate) => new(points);

        internal override void Apply(Transform xform)
        {
            for (var i = 0; i < points.Count; i++)
                points[i] = xform * points[i];
        }

        public Curve[] DuplicateSegments() => Segments().Select(s => (Curve)new LineCurve(s.Item1, s.Item2)).ToArray();

        public virtual Curve DuplicateCurve() => new PolylineCurve(points);

        /// <summary>
        /// Pieces between the parameters that fall inside the curve; a closed curve cut at k
        /// parameters gives k pieces. Null when no parameter falls inside.
        /// </summary>
        public Curve[] Split(IEnumerable<double> t)
        {
            var cuts = t.Where(c => c > 1e-9 && c < DomainEnd - 1e-9).OrderBy(c => c).ToList();
            cuts = cuts.Where((c, i) => i == 0 || c - cuts[i - 1] > 1e-9).ToList();
            // A circle is never split in this stub and gives null, unlike RhinoCommon, which
            // splits any curve at parameters inside its domain.
            if (!IsPolyline() || cuts.Count == 0)
                return null;
            var ends = IsClosed ? cuts.Append(cuts[0] + DomainEnd).ToList() : cuts.Prepend(0).Append(DomainEnd).ToList();
            var pieces = new List<Curve>();
            for (var k = 0; k < ends.Count - 1; k++)
            {
                var (from, to) = (ends[k], ends[k + 1]);
                var inner = Enumerable.Range((int)Math.Floor(from) + 1, Math.Max(0, (int)Math.Ceiling(to) - (int)Math.Floor(from) - 1))
                    .Select(i => points[i % (points.Count - 1)]);
                pieces.Add(new PolylineCurve(inner.Prepend(PointAt(from)).Append(PointAt(to > DomainEnd ? to - DomainEnd : to))));
            }
            return pieces.ToArray();
        }

        /// <summary>
        /// A positive distance moves the curve to its right (seen from +Z); corners stay sharp.
        /// </summary>
        public Curve[] Offset(Plane plane, double distance, double tolerance, CurveOffsetCornerStyle cornerStyle)
        {
            // The plane, the tolerance and the corner style are ignored, so every corner comes out
            // sharp; RhinoCommon rounds, smooths or chamfers corners when one of those styles is
            // asked for.
            var segments = Segments().Where(s => s.Item1.DistanceTo(s.Item2) > ClosedTolerance)
                .Select(s => (s.Item1 + (s.Item2 - s.Item1).RightUnit() * distance, s.Item2 + (s.Item2 - s.Item1).RightUnit() * distance)).ToList();
            if (segments.Count == 0)
                return [];
            var result = new List<Point3d> { segments[0].Item1 };
            for (var i = 1; i < segments.Count; i++)
                result.Add(LineLineIntersection(segments[i - 1], segments[i]) ?? segments[i].Item1);
            result.Add(segments[segments.Count - 1].Item2);
            if (IsClosed)
                result[0] = result[result.Count - 1] = LineLineIntersection(segments[segments.Count - 1], segments[0]) ?? result[0];
            return [new PolylineCurve(result)];
        }

        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves) => JoinCurves(inputCurves, 2.1 * DocumentTolerance);

        /// <summary>
        /// Chains curves whose ends meet, reversing them where needed.
        /// </summary>
        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance)
        {
            bool Meet(Point3d a, Point3d b) => a.DistanceTo(b) <= joinTolerance;
            var pool = inputCurves.Where(c => !c.IsClosed).Select(c => c.points.ToList()).ToList();
            var joined = inputCurves.Where(c => c.IsClosed).Select(c => c.DuplicateCurve()).ToList();
            while (pool.Count > 0)
            {
                var chain = pool[0];
                pool.RemoveAt(0);
                var grew = true;
                while (grew && !Meet(chain[0], chain[chain.Count - 1]))
                {
                    grew = false;
                    foreach (var piece in pool)
                    {
                        var reversed = Enumerable.Reverse(piece).ToList();
                        if (Meet(chain[chain.Count - 1], piece[0])) chain.AddRange(piece.Skip(1));
                        else if (Meet(chain[chain.Count - 1], reversed[0])) chain.AddRange(reversed.Skip(1));
                        else if (Meet(chain[0], reversed[0])) chain.InsertRange(0, piece.Take(piece.Count - 1));
                        else if (Meet(chain[0], piece[0])) chain.InsertRange(0, reversed.Take(piece.Count - 1));
                        else continue;
                        pool.Remove(piece);
                        grew = true;
                        break;
                    }
                }
                if (chain.Count > 3 && Meet(chain[0], chain[chain.Count - 1]))
                    chain[chain.Count - 1] = chain[0];
                joined.Add(new PolylineCurve(chain));
            }
            return joined.ToArray();
        }

        /// <summary>
        /// The outlines of the region that the closed curves cover together; holes come as curves of
        /// their own.
        /// </summary>
        public static Curve[] CreateBooleanUnion(IEnumerable<Curve> curves, double tolerance) =>
            Boolean(ClipType.Union, curves, []);

        /// <summary>
        /// The tolerance argument is ignored here, as in CreateBooleanUnion, and a fixed precision
        /// of six decimal places is used instead; RhinoCommon works to the tolerance it is given.
        /// </summary>
        public static Curve[] CreateBooleanDifference(Curve curveA, IEnumerable<Curve> subtractors, double tolerance) =>
            Boolean(ClipType.Difference, [curveA], subtractors);

        /// <summary>
        /// Each closed curve counts as the region it encloses, whatever its direction.
        /// </summary>
        internal static Curve[] Boolean(ClipType clipType, IEnumerable<Curve> subjects, IEnumerable<Curve> clips)
        {
            PathsD Regions(IEnumerable<Curve> curves) => new(curves.Where(c => c.IsClosed).Select(c =>
            {
                var path = new PathD(c.points.Take(c.points.Count - 1).Select(p => new PointD(p.X, p.Y)));
                if (Clipper.Area(path) < 0)
                    path.Reverse();
                return path;
            }));
            var clipper = new ClipperD(Precision) { PreserveCollinear = false };
            clipper.AddSubject(Regions(subjects));
            clipper.AddClip(Regions(clips));
            var solution = new PathsD();
            clipper.Execute(clipType, FillRule.NonZero, solution);
            return solution.Select(path => (Curve)new PolylineCurve(path.Append(path[0]).Select(p => new Point3d(p.x, p.y, 0)))).ToArray();
        }

        internal IEnumerable<(Point3d, Point3d)> Segments() => points.Zip(points.Skip(1), (a, b) => (a, b));

        internal static Point3d Lerp(Point3d a, Point3d b, double t) => a + (b - a) * t;

        /// <summary>
        /// The parameter in [0, 1] of the point of segment a-b nearest to p.
        /// </summary>
        internal static double SegmentParameter(Point3d a, Point3d b, Point3d p)
        {
            var d = b - a;
            var lengthSquared = d.X * d.X + d.Y * d.Y + d.Z * d.Z;
            if (lengthSquared == 0)
                return 0;
            var v = p - a;
            return Math.Max(0, Math.Min(1, (v.X * d.X + v.Y * d.Y + v.Z * d.Z) / lengthSquared));
        }

        static Point3d? LineLineIntersection((Point3d, Point3d) a, (Point3d, Point3d) b)
        {
            var (da, db) = (a.Item2 - a.Item1, b.Item2 - b.Item1);
            var denominator = da.X * db.Y - da.Y * db.X;
            if (Math.Abs(denominator) < 1e-12 * da.Length * db.Length)
                return null;
            var w = b.Item1 - a.Item1;
            return Lerp(a.Item1, a.Item2, (w.X * db.Y - w.Y * db.X) / denominator);
        }
    }

    public class PolylineCurve(IEnumerable<Point3d> points) : Curve(points);

    public class LineCurve(Point3d from, Point3d to) : Curve([from, to]);

    /// <summary>
    /// Only circles are made here; the parameter is the angle. Its points approximate it for the
    /// booleans and the box.
    /// </summary>
    public class NurbsCurve : Curve
    {
        /// <summary>
        /// Only a circle can be held, unlike RhinoCommon's NurbsCurve, which holds any degree,
        /// knots and control points.
        /// </summary>
        Circle circle;

        internal NurbsCurve(Circle circle)
            : base(Enumerable.Range(0, 65).Select(i => OnCircle(circle, i * Math.PI / 32)))
        {
            this.circle = circle;
        }

        internal Circle Circle => circle;

        public override bool IsClosed => true;

        public override bool IsPolyline() => false;

        internal override double DomainEnd => 2 * Math.PI;

        public override double GetLength() => 2 * Math.PI * circle.Radius;

        public override Point3d PointAt(double t) => OnCircle(circle, t);

        public override Point3d PointAtNormalizedLength(double length) => PointAt(length * DomainEnd);

        public override bool ClosestPoint(Point3d testPoint, out double t)
        {
            t = Math.Atan2(testPoint.Y - circle.Center.Y, testPoint.X - circle.Center.X);
            t = t < 0 ? t + DomainEnd : t;
            return true;
        }

        public override Curve DuplicateCurve() => new NurbsCurve(circle);

        internal override void Apply(Transform xform)
        {
            base.Apply(xform);
            circle = new Circle(xform * circle.Center, (xform * new Point3d(circle.Radius, 0, 0)).DistanceTo(xform * Point3d.Origin));
        }

        static Point3d OnCircle(Circle circle, double t) =>
            circle.Center + new Vector3d(Math.Cos(t), Math.Sin(t), 0) * circle.Radius;
    }
}

namespace Rhino.Geometry.Intersect
{
    public class IntersectionEvent
    {
        public double ParameterA { get; internal set; }
        public Point3d PointA { get; internal set; }
    }

    public class CurveIntersections(List<IntersectionEvent> events)
    {
        public int Count => events.Count;

        public IntersectionEvent this[int index] => events[index];
    }

    public static class Intersection
    {
        /// <summary>
        /// Crossings of a polyline with a circle, in the XY plane; points closer than the tolerance
        /// count once.
        /// </summary>
        public static CurveIntersections CurveCurve(Curve curveA, Curve curveB, double tolerance, double overlapTolerance)
        {
            var events = new List<IntersectionEvent>();
            var i = 0;
            foreach (var (a, b) in curveA.Segments())
            {
                // The second curve is cast to a circle, so any other kind of curve throws here,
                // and overlapTolerance is never read; RhinoCommon intersects any two curves and
                // also reports overlaps.
                foreach (var s in SegmentCircle(a, b, ((NurbsCurve)curveB).Circle))
                {
                    var point = Curve.Lerp(a, b, s);
                    if (!events.Any(e => e.PointA.DistanceTo(point) < tolerance))
                        events.Add(new IntersectionEvent { ParameterA = i + s, PointA = point });
                }
                i++;
            }
            return new(events);
        }

        static IEnumerable<double> SegmentCircle(Point3d a, Point3d b, Circle circle)
        {
            var (d, f) = (b - a, a - circle.Center);
            var (qa, qb, qc) = (d.X * d.X + d.Y * d.Y, 2 * (f.X * d.X + f.Y * d.Y), f.X * f.X + f.Y * f.Y - circle.Radius * circle.Radius);
            var discriminant = qb * qb - 4 * qa * qc;
            if (qa == 0 || discriminant < 0)
                return [];
            var root = Math.Sqrt(discriminant);
            return new[] { (-qb - root) / (2 * qa), (-qb + root) / (2 * qa) }.Where(s => s >= 0 && s <= 1);
        }
    }
}
