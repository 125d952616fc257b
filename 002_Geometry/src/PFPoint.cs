/*
 * Mutable 2D point with long coordinates that performs the same transforms as PFMultiPoint on a
 * single point, changing X and Y in place. It converts to and from ClipperLib IntPoint so it can
 * use the shared Geo helpers and snap onto shapes through their CPPoint.
 */
using System;
using ClipperLib;
using Utils;

namespace Geometry
{
    public class PFPoint
    {
        public long X { get; set; }
        public long Y { get; set; }

        public PFPoint(int[] coordinates)
        {
            // A wrong length only prints a message and construction goes on: a longer array uses
            // its first two entries, and a shorter one throws at the index access below.
            if (coordinates.Length != 2)
                Console.WriteLine("Error, can't write point");
            X = coordinates[0];
            Y = coordinates[1];
        }

        public PFPoint(long X, long Y)
        {
            this.X = X;
            this.Y = Y;
        }

        public PFPoint(IntPoint point)
        {
            X = point.X;
            Y = point.Y;
        }

        public PFPoint()
        {
            X = 0;
            Y = 0;
        }

        public double Distance(PFPoint otherPoint)
        {
            // Differences are taken in long before Math.Pow turns them into doubles; from (0,0) to
            // (3,4) this gives 5.
            return Math.Sqrt(Math.Pow(otherPoint.X - X, 2) + Math.Pow(otherPoint.Y - Y, 2));
        }

        public void RoughProjectionPolygon(PFPolygon polygon)
        {
            var point = polygon.CPPoint(ToIntPoint());
            X = point.X;
            Y = point.Y;
        }

        public double Distance(IntPoint intPoint)
        {
            return Distance(intPoint.ToPFPoint());
        }

        public IntPoint ToIntPoint()
        {
            return new IntPoint(X, Y);
        }

        public void MirrorYZ()
        {
            X = -X;
        }

        public void Rotate(IntPoint anchor, double angleInRadians)
        {
            // Moves the point to the anchor's frame, applies the standard 2D rotation and moves it
            // back. For example, (1,0) about (0,0) by π/2 gives x ≈ 0 and y = 1, which become
            // (0,1) after conversion.
            var x1 = (Math.Cos(angleInRadians) * (X - anchor.X) -
                      Math.Sin(angleInRadians) * (Y - anchor.Y) + anchor.X).ToRoundedLong();
            var y1 = (Math.Sin(angleInRadians) * (X - anchor.X) + Math.Cos(angleInRadians) * (Y - anchor.Y) +
                      anchor.Y).ToRoundedLong();

            // Both results are computed before assigning, because y1 must use the original X.
            X = x1;
            Y = y1;
        }

        public IntPoint[] Points()
        {
            return new[] { ToIntPoint() };
        }

        public void Translate(IntPoint vector)
        {
            X += vector.X;
            Y += vector.Y;
        }

        public void Scale(IntPoint anchor, Tuple<double, double> scaler, long snappingDistance = 1)
        {
            var newPoint = Geo.ScalePoint(ToIntPoint(), anchor, scaler.Item1, scaler.Item2, snappingDistance);
            X = newPoint.X;
            Y = newPoint.Y;
        }

        /// <summary>
        /// Exact comparison with no tolerance.
        /// </summary>
        public bool Same(PFPoint other)
        {
            return X == other.X && Y == other.Y;
        }

        /// <summary>
        /// Both operators return a new point and leave the operands unchanged.
        /// </summary>
        public static PFPoint operator +(PFPoint a, PFPoint b)
            => new PFPoint(a.X + b.X, a.Y + b.Y);

        public static PFPoint operator -(PFPoint a, PFPoint b)
            => new PFPoint(a.X - b.X, a.Y - b.Y);

        public PFPoint DeepCopy()
        {
            return new PFPoint(X, Y);
        }

        public void SnapTo(PFMultiPoint multiPoint)
        {
            // Same as RoughProjectionPolygon but accepts any PFMultiPoint, so it snaps through
            // that shape's own CPPoint.
            var newPoint = multiPoint.CPPoint(ToIntPoint());
            X = newPoint.X;
            Y = newPoint.Y;
        }
    }
}
