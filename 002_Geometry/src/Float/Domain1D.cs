/*
 * Models a closed interval of doubles and the set operations the geometry code needs on it.
 * Intersection and Subtract first sort a pair into one of several cases: no overlap, one interval
 * containing the other, or a partial overlap at the left or right end. They then keep the matching
 * endpoints. The list overloads repeat the single-interval operation for each element. The list
 * Subtract first merges the cutters with MultiDomain.UnionDomains, then cuts every remaining
 * fragment by each merged cutter in turn.
 */
using Utils;

namespace Geometry.Float
{
    public class Domain1D
    {
        public double Min { get; set; }
        public double Max { get; set; }

        /// <summary>
        /// Leaves Min and Max at 0, so the result is a zero-width interval at the origin;
        /// Intersection returns this when there is no overlap.
        /// </summary>
        public Domain1D() { }

        public Domain1D(double min, double max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>
        /// Reads the sequence twice, and Enumerable.Min and Max throw InvalidOperationException on
        /// an empty sequence.
        /// </summary>
        public Domain1D(IEnumerable<double> values)
        {
            Min = values.Min();
            Max = values.Max();
        }

        public Domain1D(Domain1D a, Domain1D b)
        {
            Min = Math.Min(a.Min, b.Min);
            Max = Math.Max(a.Max, b.Max);
        }

        public double Range()
        {
            return Max - Min;
        }

        /// <summary>
        /// Scales the center both ways by the fraction, for example center 10 with 0.1 gives [9,
        /// 11].
        /// </summary>
        public static Domain1D FromCenter(double center, double percentageOffset)
        {
            return new Domain1D(center * (1 - percentageOffset), center * (1 + percentageOffset));
        }

        public Domain1D[] Split(int n)
        {
            // Equal-width slices that share endpoints, for example [0, 10] split into 4 gives [0,
            // 2.5], [2.5, 5], [5, 7.5] and [7.5, 10].
            double offset = Range() / n;
            Domain1D[] result = new Domain1D[n];
            for (int i = 0; i < n; i++)
            {
                var min = Min + offset * i;
                var max = Min + offset * (i + 1);
                result[i] = new Domain1D(min, max);
            }
            return result;
        }

        public IEnumerable<Domain1D> Intersection(List<Domain1D> domains)
        {
            foreach (var domain in domains)
            {
                var r = Intersection(domain);
                // Drops near-zero-width results, including the empty domain returned for
                // non-overlapping pairs.
                if (!r.IsAlmostEmpty())
                {
                    yield return r;
                }
            }
        }

        private bool IsAlmostEmpty()
        {
            return Common.AlmostEqualsZero(Range());
        }

        public Domain1D Intersection(Domain1D other)
        {
            if (!IntersectsWith(other))
            {
                return new Domain1D();
            }
            else if (other.Contains(this))
            {
                // Returns the existing instance rather than a copy, so a later change to the
                // result's Min or Max also changes this or other.
                return this;
            }
            else if (Contains(other))
            {
                return other;
            }
            else if (other.Min <= Min && other.Max < Max)
            {
                // Other covers the left end, for example this [0, 10] with other [-5, 4] gives [0,
                // 4]; the else branch is the mirror case covering the right end.
                return new Domain1D(Min, other.Max);
            }
            else
            {
                return new Domain1D(other.Min, Max);
            }
        }

        private bool Contains(Domain1D a)
        {
            return Min <= a.Min && Max >= a.Max;
        }

        private bool IntersectsWith(Domain1D a)
        {
            var combined = new Domain1D(this, a);
            // Overlap holds only if the hull is strictly shorter than the two widths together, so
            // touching intervals such as [0, 1] and [1, 2] (hull 2, sum 2) and zero-width
            // intervals count as disjoint.
            return combined.Range() < (Range() + a.Range());
        }

        public List<Domain1D> Subtract(List<Domain1D> others)
        {
            List<Domain1D> result = new List<Domain1D>() { this };
            // With no cutters the interval comes back whole, and the union helper is skipped.
            if (!others.Any())
            {
                return result;
            }

            var union = MultiDomain.UnionDomains(others).ToList();
            foreach (var cutter in union)
            {
                List<Domain1D> newResult = new List<Domain1D>();
                foreach (var fragment in result)
                {
                    newResult.AddRange(fragment.Subtract(cutter));
                }
                // Fragments from earlier cutters are cut again by each later one, so the result is
                // this minus the union of all others.
                result = newResult;
            }
            return result;
        }

        public List<Domain1D> Subtract(Domain1D other)
        {
            if (!IntersectsWith(other))
            {
                return new List<Domain1D> { this };
            }
            else if (ContainsExcl(other))
            {
                // Applies only when other lies strictly inside, for example [0, 10] minus [3, 5]
                // gives [0, 3] and [5, 10]; a cutter sharing an endpoint, such as [0, 5], falls
                // through to a one-piece result.
                return new List<Domain1D> { new Domain1D(Min, other.Min), new Domain1D(other.Max, Max) };
            }
            else if (other.Contains(this))
            {
                return new List<Domain1D>();
            }
            else if (other.Min <= Min && other.Max < Max)
            {
                // Other covers the left end, so only the right remainder [other.Max, Max] is kept;
                // the last branch keeps the left remainder.
                return new List<Domain1D> { new Domain1D(other.Max, Max) };
            }
            else
            {
                return new List<Domain1D>() { new Domain1D(Min, other.Min) };
            }
        }

        private bool ContainsExcl(Domain1D a)
        {
            return Min < a.Min && Max > a.Max;
        }
    }
}
