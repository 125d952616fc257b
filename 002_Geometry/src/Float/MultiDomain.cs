/*
 * Merges a set of one-dimensional intervals into the fewest intervals that cover the same values.
 * It sorts by Min and then folds each interval into the last merged one if the two overlap or
 * touch. For example, [0,2], [1,5], [6,7] become [0,5], [6,7].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utils;

namespace Geometry.Float
{
    public static class MultiDomain
    {
        public static IEnumerable<Domain1D> UnionDomains(IEnumerable<Domain1D> domains)
        {
            // With zero or one interval, the input sequence itself is returned without copies.
            if (domains.Count() <= 1)
            {
                return domains;
            }

            // Copies are made so that widening lastDomain.Max below never changes the caller's
            // intervals.
            var ordered = domains.OrderBy(d => d.Min).Select(d => new Domain1D(d.Min, d.Max)).ToList();

            var newDomains = new List<Domain1D>();
            foreach (var domain in ordered)
            {
                if (!newDomains.Any())
                {
                    newDomains.Add(domain);
                    continue;
                }

                var lastDomain = newDomains.Last();
                if (domain.Min <= lastDomain.Max)
                {
                    lastDomain.Max = Math.Max(lastDomain.Max, domain.Max);
                }
                else
                {
                    newDomains.Add(domain);
                }
            }
            return newDomains;
        }
    }
}
