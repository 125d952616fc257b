namespace Utils.Comparers;

/// <summary>
/// Arrays are equal when they have the same length and their values AlmostEquals one another.
/// </summary>
public class ToleranceEqualityComparer : IEqualityComparer<double[]>
{
    public bool Equals(double[] x, double[] y) => x.AlmostEquals(y);

    // Near-equal values may round apart, so only the length goes into the hash.
    public int GetHashCode(double[] obj) => obj.Length;
}
