namespace Utils;

/// <summary>
/// A dense array of values with up to four axes, stored row-major in Values.
/// </summary>
public class Matrix
{
    public int[] Shape { get; }
    public double[] Values { get; set; }

    public Matrix(params int[] shape)
    {
        Shape = shape;
        Values = new double[shape.Aggregate(1, (a, b) => a * b)];
    }

    /// <summary>
    /// A negative index leaves its axis out, so a three-axis matrix is addressed as (x, y, z, -1).
    /// </summary>
    public int ToIndex(int a, int b, int c, int d)
    {
        var indexes = new[] { a, b, c, d }.Where(i => i >= 0).ToArray();
        var index = 0;
        for (var axis = 0; axis < Shape.Length; axis++)
            index = index * Shape[axis] + indexes[axis];
        return index;
    }
}
