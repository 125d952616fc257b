/*
 * Immutable record of a reflection flag, a rotation and a translation. It only stores these values
 * and applies none of them.
 */
using Utils;

namespace Geometry.Float;

public class TransformFloat
{
    private readonly bool reflection;
    private readonly double rotation;
    private readonly Point2D translation;

    public bool Reflection => reflection;
    public double Rotation => rotation;
    public Point2D Translation => translation;

    public TransformFloat(bool reflection, double rotation, Point2D translation)
    {
        this.reflection = reflection;
        this.rotation = rotation;
        this.translation = translation;
    }
}
