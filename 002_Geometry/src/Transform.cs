/*
 * Holds a reflection flag, a rotation and a translation, set once in the constructor into readonly
 * fields. The class only stores these values and does not apply them to any geometry.
 */
using ClipperLib;

namespace Geometry
{
    public class Transform
    {
        private readonly bool _isReflection;
        private readonly double _rotation;
        private readonly IntPoint _translation;

        public bool Reflection => _isReflection;
        public double Rotation => _rotation;
        public IntPoint Translation => _translation;

        public Transform(bool reflection, double rotation, IntPoint translation)
        {
            _isReflection = reflection;
            _rotation = rotation;
            _translation = translation;
        }
    }
}
