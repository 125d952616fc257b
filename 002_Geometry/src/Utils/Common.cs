namespace Utils;

public static class Common
{
    /// <summary>
    /// Absolute tolerance of EqualDoubles and AlmostEqualsZero, the same as Geo.tolerance.
    /// </summary>
    public const double tolerance = 0.00001;

    /// <summary>
    /// The item after index i, wrapping around, so the last item is followed by the first.
    /// </summary>
    public static T Next<T>(this IList<T> items, int i) => items[(i + 1) % items.Count];

    /// <summary>
    /// The item before index i, wrapping around, so Prev(0) is the last item.
    /// </summary>
    public static T Prev<T>(this IList<T> items, int i) => items[(i - 1 + items.Count) % items.Count];

    public static int NextIndexWrap(this int i, int count) => (i + 1) % count;

    public static bool EqualDoubles(this double a, double b, double epsilon = tolerance) => Math.Abs(a - b) < epsilon;

    /// <summary>
    /// Relative comparison: the tolerance grows with the size of the values, so areas and
    /// coordinates that went through rounding still compare equal; below 1 it is absolute.
    /// </summary>
    public static bool AlmostEquals(this double a, double b) =>
        Math.Abs(a - b) <= tolerance * Math.Max(1, Math.Max(Math.Abs(a), Math.Abs(b)));

    public static bool AlmostEquals(this double[] a, double[] b) =>
        a.Length == b.Length && a.Zip(b, AlmostEquals).All(x => x);

    public static bool AlmostEqualsZero(double value, double epsilon = tolerance) => Math.Abs(value) < epsilon;

    public static long ToRoundedLong(this double value) => (long)Math.Round(value);

    /// <summary>
    /// Snaps the value to the nearest multiple of step, for example 1260 with step 100 gives 1300.
    /// </summary>
    public static long NearestValue(this long value, long step) => (long)Math.Round((double)value / step) * step;

    public static IEnumerable<T> SelectByIndexes<T>(IList<T> items, IEnumerable<int> indexes) => indexes.Select(i => items[i]);

    /// <summary>
    /// Consecutive pairs without wrapping: a, b, c gives (a, b) and (b, c).
    /// </summary>
    public static IEnumerable<(T, T)> Pairs<T>(IEnumerable<T> items) => items.Zip(items.Skip(1), (a, b) => (a, b));

    public static bool None<T>(this IEnumerable<T> items) => !items.Any();

    public static bool None<T>(this IEnumerable<T> items, Func<T, bool> predicate) => !items.Any(predicate);

    /// <summary>
    /// The smallest value, or double.MaxValue when there are no items.
    /// </summary>
    public static double MinIfAny<T>(this IEnumerable<T> items, Func<T, double> selector) =>
        items.Select(selector).Append(double.MaxValue).Min();

    public static void RemoveLast<T>(this List<T> items) => items.RemoveAt(items.Count - 1);

    /// <summary>
    /// Keeps the first of each group of values that AlmostEquals the kept ones, in order.
    /// </summary>
    public static IEnumerable<double> DistinctWithEpsilon(this IEnumerable<double> values)
    {
        var kept = new List<double>();
        foreach (var value in values)
            if (kept.None(k => k.AlmostEquals(value)))
                kept.Add(value);
        return kept;
    }

    /// <summary>
    /// Every contiguous run s..e with a &lt;= s &lt;= e &lt;= b, as the full list of its indexes.
    /// </summary>
    public static IEnumerable<int[]> GetAllDomainsEndsInclusive(int a, int b)
    {
        for (var s = a; s <= b; s++)
            for (var e = s; e <= b; e++)
                yield return Enumerable.Range(s, e - s + 1).ToArray();
    }

    public static int IndexNearest(List<double> values, double value)
    {
        var nearest = 0;
        for (var i = 1; i < values.Count; i++)
            if (Math.Abs(values[i] - value) < Math.Abs(values[nearest] - value))
                nearest = i;
        return nearest;
    }

    public static void SwapValues<T>(T[] items, int a, int b) => (items[a], items[b]) = (items[b], items[a]);
}
