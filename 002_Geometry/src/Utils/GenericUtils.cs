namespace Utils;

public static class GenericUtils
{
    /// <summary>
    /// Counter-clockwise angle at p1 from p2 - p1 to p3 - p1, in [0, 2pi). A straight run gives pi,
    /// the corner of a counter-clockwise square pi/2.
    /// </summary>
    public static double Angle(double x1, double y1, double x2, double y2, double x3, double y3) =>
        EnsurePositiveAngle(AngleBetween(x2 - x1, y2 - y1, x3 - x1, y3 - y1));

    /// <summary>
    /// Signed angle from a to b, counter-clockwise positive, in (-pi, pi].
    /// </summary>
    public static double AngleBetween(double ax, double ay, double bx, double by)
    {
        var determinant = Determinant(ax, ay, bx, by);
        // A negative zero would make opposite vectors give -pi.
        return Math.Atan2(determinant == 0 ? 0 : determinant, ax * bx + ay * by);
    }

    public static double Distance(double x1, double y1, double x2, double y2) =>
        Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));

    public static double Determinant(double x1, double y1, double x2, double y2) => x1 * y2 - y1 * x2;

    /// <summary>
    /// Maps an angle into [0, 2pi).
    /// </summary>
    public static double EnsurePositiveAngle(double angle)
    {
        angle %= 2 * Math.PI;
        return angle < 0 ? angle + 2 * Math.PI : angle;
    }
}
