/*
 * Base class for shapes stored as an array of ClipperLib integer points. The point-wise transforms
 * (rotate, mirror, translate, scale) each build a new Points array, while Reverse and
 * RoughProjectionPolygon change the existing array in place. Queries such as nearest or furthest
 * vertex, centroid, axis domains and centroid distances read only the vertices. Subclasses supply
 * distance to the shape, length, closest point, segment explosion and relative-length lookup, and
 * Touches and RoughProjectionPolygon build on these.
 */
using ClipperLib;
using Utils;
using System;
using System.Linq;

namespace Geometry
{
    public abstract class PFMultiPoint
    {
        public IntPoint[] Points { get; set; }

        public IntPoint Start()
        {
            // First throws on an empty Points array, and so does Last in End.
            return Points.First();
        }

        public IntPoint End()
        {
            return Points.Last();
        }

        public int IndexClosestPoint(IntPoint point)
        {
            return Geo.ClosestPointIndex(point, this.Points);
        }
        
        public IntPoint ClosetVertice(IntPoint point)
        {
            // OrderBy is stable, so if several vertices are equally close the earliest in the
            // array wins; an empty array yields default(IntPoint) instead of throwing.
            return Points.OrderBy(a => Geo.Distance(a, point)).FirstOrDefault();
        }

        public IntPoint FurthestPoint(IntPoint point)
        {
            return Points.OrderByDescending(a => Geo.Distance(a, point)).FirstOrDefault();
        }

        public void Rotate(IntPoint anchor, double angle)
        {
            Points = Points.Select(a => Geo.RotatePoint(anchor, a, angle)).ToArray();
        }

        public abstract bool AxisAligned();

        public virtual void MirrorYZ()
        {
            // Negates X and keeps Y, so (3,5) becomes (-3,5).
            Points = Points.Select(a => new IntPoint(-a.X, a.Y)).ToArray();
        }

        public abstract double Distance(IntPoint point);
        public abstract double Length();

        public void Translate(IntPoint vector)
        {
            Points = Points.Select(a => new IntPoint(a.X + vector.X, a.Y + vector.Y)).ToArray();
        }

        public void Reverse()
        {
            // Reverses the same array in place, unlike the other transforms, so anyone holding the
            // old array reference sees the new order.
            Array.Reverse(Points);
        }

        public void Scale(IntPoint anchor, double scaleFactorX, double scaleFactorY, long snappingDistance = 1)
        {
            Points = Points.Select(a => Geo.ScalePoint(a, anchor, scaleFactorX, scaleFactorY, snappingDistance))
                .ToArray();
        }

        public abstract IntPoint CPPoint(IntPoint point);

        public void Transform(Transform t)
        {
            // Order matters: mirroring and rotating about the origin happen in the shape's own
            // frame before the offset is added; translating first would rotate and mirror the
            // offset too.
            if (t.Reflection) MirrorYZ();
            Rotate(Geo.origin, t.Rotation);
            Translate(t.Translation);
        }

        public IntPoint Centroid()
        {
            // This is the mean of the vertex coordinates, not the area centroid, so a repeated
            // vertex pulls the result toward itself.
            var xc = Points.Average(a => a.X).ToRoundedLong();
            var yc = Points.Average(a => a.Y).ToRoundedLong();
            return new IntPoint(xc, yc);
        }

        public PFBoundingBox MakeBoundingBox()
        {
            return new PFBoundingBox(this);
        }

        public bool Touches(IntPoint point) {
            // Relies on EqualDoubles for the tolerance, so "touching" means the subclass distance
            // is equal to zero in that sense.
            return Distance(point).EqualDoubles(0);
        }
        
        public double Distance(PFPoint point) {
            return Distance(point.ToIntPoint());
        }
        
        public void RoughProjectionPolygon(PFPolygon polygon)
        {
            for (int i = 0; i < Points.Length; i++)
            {
                // Each vertex is moved to the polygon's closest point on its own, so the segments
                // between moved vertices need not lie on the polygon.
                Points[i] = polygon.CPPoint(Points[i]);
            }
        }

        public abstract PFLine[] ExplodeToLines();

        protected IntPoint[] DeepCopyPoints()
        {
            // Builds new IntPoint values in a new array, so the copy does not share its array with
            // this shape.
            return Points.Select(a => new IntPoint(a.X, a.Y)).ToArray();
        }


        public abstract double Evaluate(IntPoint point);

        public Domain XDomain()
        {
            return DomainByDimension(xx => xx.X);
        }

        public Domain YDomain()
        {
            return DomainByDimension(yy => yy.Y);
        }

        public Domain DomainByDimension(Func<IntPoint, long> selector)
        {
            // Min and Max throw on an empty Points array.
            return new Domain(Points.Min(selector), Points.Max(selector));
        }

        public double[] Distances()
        {
            // Entries line up with Points by index and hold each vertex's distance from the
            // vertex-average Centroid.
            double[] distance = new double[Points.Length];
            var centr = Centroid();
            for (int i = 0; i < Points.Length; i++) 
            {
                distance[i] = Geo.Distance(centr, Points[i]);
            }
            return distance;
        }

        public abstract ClipperLib.IntPoint PointOnRelativeLength(double v);
    }
}
