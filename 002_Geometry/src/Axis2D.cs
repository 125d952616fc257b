/*
 * Names one of the two planar axes, or None for no axis.
 */
namespace Geometry;

public enum Axis2D
{
    X,
    Y,
    None
}
