/*
 * xUnit checks of the small rules the geometry operations rest on: integer domains and their
 * merging, index wrap-around, rounding and tolerances, angle direction, and the faces traced by a
 * half-edge graph. Ends turns a domain into a tuple so whole lists can be compared at once. The
 * Square helper comes from JobTests.
 */
using Geometry;
using Utils;
using Xunit;
using static JobTests;

/// <summary>
/// The rules the jobs rest on: integer domains, wrap-around and rounding, angles and half-edge
/// faces.
/// </summary>
public class RuleTests
{
    static (long, long) Ends(Domain d) => (d.Va, d.Vb);

    [Fact]
    public void DomainsNormaliseSubtractAndIntersect()
    {
        // The ends are stored sorted, so building the domain from 10 to 0 gives 0..10.
        var domain = new Domain(10, 0);
        Assert.Equal((0, 10), Ends(domain));
        Assert.Equal([(0L, 3L), (5L, 10L)], domain.Subtract(new Domain(3, 5)).Select(Ends));
        // A cutter that only touches the end at 10 takes nothing away.
        Assert.Equal([(0L, 10L)], domain.Subtract(new Domain(10, 12)).Select(Ends));
        // Overlapping cutters are merged first.
        Assert.Equal([(0L, 2L), (8L, 10L)], domain.Subtract([new Domain(2, 6), new Domain(4, 8)]).Select(Ends));
        // Disjoint domains give a range of zero or less rather than an error.
        Assert.True(domain.Intersection(new Domain(12, 20)).Range() <= 0);
        Assert.False(domain.Overlaps(new Domain(10, 20)));
        // Contains includes the ends; FullyContains leaves them out.
        Assert.True(domain.Contains(10) && !domain.FullyContains(10));
        // Mirroring negates both ends and re-sorts them: 0..10 becomes -10..0.
        domain.MirrorYZ();
        Assert.Equal((-10, 0), Ends(domain));
    }

    [Fact]
    public void MultiDomainUnionAndPairwiseOverlap()
    {
        // Unsorted input is accepted: 0..2 and 1..5 overlap and 5..7 touches at 5, so they merge
        // into 0..7, while 9..10 stays apart.
        Assert.Equal([(0L, 7L), (9L, 10L)], MultiDomain.UnionDomains([new Domain(5, 7), new Domain(0, 2), new Domain(1, 5), new Domain(9, 10)]).Select(Ends));
        // The result is the overlaps of pairs: 0..4 with 2..8 gives 2..4, and 2..8 with 6..10
        // gives 6..8; 0..4 and 6..10 do not meet.
        Assert.Equal([(2L, 4L), (6L, 8L)], MultiDomain.IntersectDomains([new Domain(0, 4), new Domain(2, 8), new Domain(6, 10)]).Select(Ends));
        Assert.Empty(MultiDomain.IntersectDomains([new Domain(0, 4)]));
        // Domains that only touch at 4 have no overlap.
        Assert.Empty(MultiDomain.IntersectDomains([new Domain(0, 4), new Domain(4, 8)]));
        // The float domains merge cutters without changing them.
        List<Geometry.Float.Domain1D> cutters = [new(2, 6), new(4, 8)];
        Assert.Equal([(0.0, 2.0), (8.0, 10.0)], new Geometry.Float.Domain1D(0, 10).Subtract(cutters).Select(d => (d.Min, d.Max)));
        Assert.Equal(6, cutters[0].Max);
    }

    [Fact]
    public void WrapAroundRoundingAndTolerances()
    {
        int[] items = [1, 2, 3];
        // Prev at 0 wraps to the last item, 3; Next at 2 wraps to the first, 1; and index 2 of 3
        // wraps to 0.
        Assert.Equal((3, 1, 0), (items.Prev(0), items.Next(2), 2.NextIndexWrap(3)));
        // Rounding is symmetric about zero: 1260 goes to 1300 and -1260 to -1300.
        Assert.Equal((3L, -3L, 1300L, -1300L), (2.6.ToRoundedLong(), (-2.6).ToRoundedLong(), 1260L.NearestValue(100), (-1260L).NearestValue(100)));
        // An empty sequence gives double.MaxValue instead of throwing.
        Assert.Equal(double.MaxValue, new int[0].MinIfAny(i => i));
        Assert.Throws<ArgumentOutOfRangeException>(() => new List<int>().RemoveLast());
        // AlmostEquals treats 1e6 and 1e6 + 1 as equal but not 1 and 1.001; EqualDoubles does not
        // treat 1e6 and 1e6 + 1 as equal.
        Assert.True(1e6.AlmostEquals(1e6 + 1) && !1.0.AlmostEquals(1.001) && !1e6.EqualDoubles(1e6 + 1));
        // Values within the tolerance keep the first one seen: 1e-7 goes with 0 and 2.000001 with
        // 2.
        Assert.Equal([0.0, 2], new[] { 0, 2, 1e-7, 2.000001 }.DistinctWithEpsilon());
        // The ends 0 and 1 give three lists: {0}, {1} and {0,1}.
        Assert.Equal(["0", "0,1", "1"], Common.GetAllDomainsEndsInclusive(0, 1).Select(r => string.Join(",", r)).OrderBy(s => s));
        // Pairs are consecutive items with no wrap, so (3,1) is not among them.
        Assert.Equal([(1, 2), (2, 3)], Common.Pairs(items));
    }

    [Fact]
    public void AnglesAreCounterClockwise()
    {
        Assert.Equal(Math.PI / 2, GenericUtils.Angle(0, 0, 1, 0, 0, 1), 12);
        // Angles run counter-clockwise in 0..2pi, so turning from (0,1) to (1,0) gives 3pi/2, not
        // -pi/2.
        Assert.Equal(3 * Math.PI / 2, GenericUtils.Angle(0, 0, 0, 1, 1, 0), 12);
        Assert.Equal(-Math.PI / 2, GenericUtils.AngleBetween(0, 1, 1, 0), 12);
        // Opposite vectors give +pi whatever the sign of their zero components.
        Assert.Equal(Math.PI, GenericUtils.AngleBetween(-1, 0, 1, 0));
        // The domain runs counter-clockwise from pi/2 round to 0. The flag decides whether the
        // ends count: pi/2 is left out when it is false, and 0 is let in when it is true.
        var interior = new CircularDomain(Math.PI / 2, 0, 2 * Math.PI);
        Assert.True(interior.Contains(Math.PI, false));
        Assert.False(interior.Contains(Math.PI / 4, false) || interior.Contains(Math.PI / 2, false));
        Assert.True(interior.Contains(0, true));
    }

    [Fact]
    public void HalfEdgeTracesEveryFace()
    {
        // A 20 by 10 rectangle whose bottom and top edges are split at x = 10, with a wall at x =
        // 10 between the split points.
        var lines = Square(0, 0, 20, 10).ExplodeToLines().ToList();
        lines[0] = new PFLine(0, 0, 10, 0);
        lines.Add(new PFLine(10, 0, 20, 0));
        lines[2] = new PFLine(20, 10, 10, 10);
        lines.Add(new PFLine(10, 10, 0, 10));
        lines.Add(new PFLine(10, 0, 10, 10));
        var halfEdge = new HalfEdge(lines);
        // Six nodes, and seven lines of two half-edges each, 14 in all.
        Assert.Equal((6, 14), (halfEdge.Graph.Nodes.Count, halfEdge.Graph.Edges.Count));
        // The three faces are the two rooms and the outer face, which ConstructInternalPolygons
        // leaves out.
        Assert.Equal(3, halfEdge.ConstructPolygons().Count());
        var rooms = halfEdge.ConstructInternalPolygons().ToList();
        Assert.Equal([100.0, 100], rooms.Select(r => r.Area()));
        Assert.All(rooms, r => Assert.Equal(4, r.Points.Length));
    }
}
