namespace Utils;

/// <summary>
/// A closed integer interval [Va, Vb].
/// </summary>
public class Domain
{
    public long Va { get; set; }
    public long Vb { get; set; }

    /// <summary>
    /// The ends may come in any order; Va is the smaller.
    /// </summary>
    public Domain(long a, long b)
    {
        Va = Math.Min(a, b);
        Vb = Math.Max(a, b);
    }

    public void Stretch(long value)
    {
        Va = Math.Min(Va, value);
        Vb = Math.Max(Vb, value);
    }

    public double Center() => (Va + Vb) / 2.0;

    public long Range() => Vb - Va;

    public bool Same(Domain other) => Va == other.Va && Vb == other.Vb;

    public bool Contains(long value) => Va <= value && value <= Vb;

    public bool FullyContains(long value) => Va < value && value < Vb;

    /// <summary>
    /// True when the two share more than an end.
    /// </summary>
    public bool Overlaps(Domain other) => Math.Max(Va, other.Va) < Math.Min(Vb, other.Vb);

    /// <summary>
    /// The ends are not reordered, so disjoint domains give a Range of zero or less.
    /// </summary>
    public Domain Intersection(Domain other) => new(0, 0) { Va = Math.Max(Va, other.Va), Vb = Math.Min(Vb, other.Vb) };

    /// <summary>
    /// The parts of this domain that the other does not cover, of positive length.
    /// </summary>
    public List<Domain> Subtract(Domain other)
    {
        if (!Overlaps(other))
            return [new(Va, Vb)];
        List<Domain> parts = [];
        if (Va < other.Va)
            parts.Add(new(Va, other.Va));
        if (other.Vb < Vb)
            parts.Add(new(other.Vb, Vb));
        return parts;
    }

    public IEnumerable<Domain> Subtract(IEnumerable<Domain> others)
    {
        IEnumerable<Domain> parts = [this];
        foreach (var other in MultiDomain.UnionDomains(others))
            parts = parts.SelectMany(p => p.Subtract(other)).ToList();
        return parts;
    }

    public void MirrorYZ() => (Va, Vb) = (-Vb, -Va);

    public void ExtendInAllDirections(int size)
    {
        Va -= size;
        Vb += size;
    }
}

public static class MultiDomain
{
    /// <summary>
    /// Merges overlapping or touching domains; for example [0,2], [1,5] and [5,7] give [0,7].
    /// </summary>
    public static IEnumerable<Domain> UnionDomains(IEnumerable<Domain> domains)
    {
        List<Domain> merged = [];
        foreach (var domain in domains.OrderBy(d => d.Va))
        {
            if (merged.Count > 0 && domain.Va <= merged.Last().Vb)
                merged.Last().Vb = Math.Max(merged.Last().Vb, domain.Vb);
            else
                merged.Add(new(domain.Va, domain.Vb));
        }
        return merged;
    }

    /// <summary>
    /// The parts covered by at least two of the domains, merged; a single domain gives nothing.
    /// </summary>
    public static IEnumerable<Domain> IntersectDomains(IEnumerable<Domain> domains)
    {
        var list = domains.ToList();
        var overlaps = new List<Domain>();
        for (var a = 0; a < list.Count; a++)
            for (var b = a + 1; b < list.Count; b++)
                if (list[a].Overlaps(list[b]))
                    overlaps.Add(list[a].Intersection(list[b]));
        return UnionDomains(overlaps);
    }
}

/// <summary>
/// The arc from Start counter-clockwise to End on a circle of the given period.
/// </summary>
public class CircularDomain(double start, double end, double period)
{
    public bool Contains(double value, bool includeEnds)
    {
        var length = Wrap(end - start);
        var position = Wrap(value - start);
        // A value within tolerance of the end, from either side, lies on the end.
        if (Wrap(position + Common.tolerance) < 2 * Common.tolerance || Math.Abs(position - length) < Common.tolerance)
            return includeEnds;
        return position < length;
    }

    double Wrap(double value) => ((value % period) + period) % period;
}
