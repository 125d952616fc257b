/*
 * Represents a mutable 2D point that also serves as a vector. Rotation, translation, scaling and
 * reflection all change X and Y in place, while the + and - operators and DeepCopy return new
 * objects. ToIntPoint converts to the integer IntPoint used by ClipperLib, rounding each
 * coordinate.
 */
using ClipperLib;
using System;
using Utils;

namespace Geometry.Float
{
    public class Point2D
    {
        public double X { get; set;  }
        
        public double Y { get; set; }
        
        public Point2D()
        {
            
        }
        
        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public Point2D(Point2D other)
        {
            X = other.X;
            Y = other.Y;
        }

        public void Rotate(double rotation)
        {
            Rotate(new Point2D(), rotation);
        }

        public double Distance(Point2D other)
        {
            return GenericUtils.Distance(X, Y, other.X, other.Y);
        }

        public double Length()
        {
            return GenericUtils.Distance(X, Y, 0, 0);
        }



        public void RoughProjectionPolygon(Polygon2D polygon)
        {
            var p = polygon.CPPoint(this);
            X = p.X;
            Y = p.Y;
        }

        /// <summary>
        /// Performs a counter-clockwise rotation in radians about anchor. For example, (1,0)
        /// rotated by π/2 about the origin becomes (0,1), apart from floating-point error.
        /// </summary>
        public void Rotate(Point2D anchor, double rotation)
        {
            var cos = Math.Cos(rotation);
            var sin = Math.Sin(rotation);
            var newX = cos * (X - anchor.X) - sin * (Y - anchor.Y) + anchor.X;
            var newY = sin * (X - anchor.X) + cos * (Y - anchor.Y) + anchor.Y;
            X = newX;
            Y = newY;
        }

        /// <summary>
        /// Uses the default tolerance of Common.AlmostEquals, whereas AlmostEquals below takes an
        /// explicit epsilon.
        /// </summary>
        public bool Same(Point2D other)
        {
            return Common.AlmostEquals(X, other.X) && Common.AlmostEquals(Y, other.Y);
        }

        public bool AlmostEquals(Point2D other, double epsilon)
        {
            return Common.EqualDoubles(X, other.X, epsilon) && Common.EqualDoubles(Y, other.Y, epsilon);
        }

        public static Point2D operator -(Point2D a, Point2D b)
        {
            return new Point2D(a.X - b.X, a.Y - b.Y);
        }

        public static Point2D operator +(Point2D a, Point2D b)
        {
            return new Point2D(a.X + b.X, a.Y + b.Y);
        }
        
        /// <summary>
        /// These shared static instances are mutable, so calling an in-place method on one changes
        /// it for every user.
        /// </summary>
        public static Point2D XVector = new Point2D(1, 0);

        public static Point2D YVector = new Point2D(0, 1);

        public Point2D DeepCopy()
        {
            return new Point2D(this);
        }

        public void ReflectYZ()
        {
            X = -X;
        }

        public void ReflectXZ()
        {
            Y = -Y;
        }

        public void Negate()
        {
            X = -X;
            Y = -Y;
        }

        /// <summary>
        /// A negative length reverses the direction, which Line2D.Extend relies on. A zero vector
        /// is left as it is because it has no direction to scale.
        /// </summary>
        public void ScaleToAbsoluteLength(double length)
        {
            var currentLength = Length();
            if (Common.EqualDoubles(currentLength, 0))
            {
                return;
            }

            var scaleFactor = length / currentLength;
            Scale(scaleFactor);
        }

        void Scale(double factor)
        {
            X *= factor;
            Y *= factor;
        }

        public void Translate(Point2D vector)
        {
            X += vector.X;
            Y += vector.Y;
        }

        public IntPoint ToIntPoint()
        {
            return new IntPoint(Common.ToRoundedLong(X), Common.ToRoundedLong(Y));
        }

        internal bool IsWithinDistance(Point2D other, double tolerance)
        {
            // The comparison is strict, so a point exactly tolerance away does not count as near.
            return Distance(other) < tolerance;
        }
    }
}
