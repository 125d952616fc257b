/*
 * Finds an axis-aligned rectangle inside a polygon, judged either by area or by its shorter side.
 * Compute takes each horizontal edge running toward +X as a base, widening it to the nearest walls
 * when an end corner is concave. ComputeSegments finds the lowest horizontal edge above each
 * stretch of that base, and ComputeLargestRectangle tries every run of neighbouring stretches.
 * MaybeReplace keeps a candidate only if it beats the best so far and holds no point of the given
 * walls.
 */
using System;
using System.Collections.Generic;
using Utils;
using System.Linq;
using ClipperLib;

namespace Geometry
{
	public static class LargestRectangleInPolygon
	{
		public static PFBoundingBox Compute(PFPolygon polygon, bool largestArea, IEnumerable<PFMultiPoint> nonRoomWalls)
		{
			List<IntPoint> nonRoomIntPoints = new List<IntPoint>();
			foreach (PFMultiPoint wall in nonRoomWalls)
			{
				nonRoomIntPoints.AddRange(wall.Points);
			}

			// Starts as a zero box at the origin with area 0, and is returned unchanged when no
			// base gives a candidate that passes MaybeReplace.
			PFBoundingBox boundingBox = new PFBoundingBox();
			for (int i = 0; i < polygon.Points.Length; i++)
			{
				IntPoint start = polygon.Points[i];
				IntPoint end = polygon.Points.Next(i);

				PFLine baseLine = new PFLine(start, end);
				if (baseLine.Horizontal())
				{
					// Only edges running toward +X are taken as bases, and ceilings are then
					// searched above them, at greater Y.
					if (start.X < end.X)
					{
						// we only compute a single data once because the other point is handled by it's own iteration.
						if (polygon.ConvexCorner(i) && polygon.ConvexCorner(i.NextIndexWrap(polygon.Points.Length)))
						{
							List<Tuple<Domain, long>> segments = ComputeSegments(polygon, i, baseLine);

							PFBoundingBox candidate = ComputeLargestRectangle(baseLine, segments, largestArea);

							boundingBox = MaybeReplace(boundingBox, candidate, nonRoomIntPoints, largestArea);
						}
						else
						{
							// We want to extend the line till the end or till the hole (in case of a concave corner)
							IntPoint left = start;
							IntPoint right = end;
							if (!polygon.ConvexCorner(i))
							{
								// The probe reaches 100000 units, so walls further away than that
								// are not found. hits[0] is taken to be start itself, which is why the
								// second hit is used.
								PFLine leftProbe = new PFLine(new IntPoint(start.X - 100000, start.Y), start);
								var hits = polygon.IntersectsLine(leftProbe).ToList();

								hits = Geo.SortByDistance(hits, start).ToList();
								if (hits.Count > 1)
									left = hits[1];
							}

							if (!polygon.ConvexCorner(i.NextIndexWrap(polygon.Points.Length)))
							{
								PFLine rightProbe = new PFLine(end, new IntPoint(end.X + 100000, end.Y));
								var hits = polygon.IntersectsLine(rightProbe).ToList();

								hits = Geo.SortByDistance(hits, end).ToList();
								if (hits.Count > 1)
									right = hits[1];
							}


							// The widened base keeps the original Y, so ComputeSegments can still
							// compare ceilings against the Y of point i.
							PFLine extendedBase = new PFLine(left, right);

							List<Tuple<Domain, long>> segments = ComputeSegments(polygon, i, extendedBase);

							PFBoundingBox candidate = ComputeLargestRectangle(extendedBase, segments, largestArea);

							boundingBox = MaybeReplace(boundingBox, candidate, nonRoomIntPoints, largestArea);
						}
					}
				}
			}

			return boundingBox;
		}

		/// <summary>
		/// A candidate wins only by strictly beating current, so on ties the earlier one stays;
		/// either way it is refused if any forbidden point passes ContainsExcludingBounds.
		/// </summary>
		static PFBoundingBox MaybeReplace(PFBoundingBox current, PFBoundingBox candidate, List<IntPoint> forbiddenPoints, bool largestArea)
		{
			if (largestArea)
			{
				if (candidate.Area() > current.Area() && !candidate.ContainsExcludingBounds(forbiddenPoints))
				{
					current = candidate;
				}
			}
			else if (candidate.MinSize() > current.MinSize() && !candidate.ContainsExcludingBounds(forbiddenPoints))
			{
				current = candidate;
			}

			return current;
		}

		/// <summary>
		/// Segments must be sorted by X. For a run first..last the height is the lowest ceiling in the
		/// run, for example ceilings 5, 3 and 8 above base Y 0 give a height of 3.
		/// </summary>
		static PFBoundingBox ComputeLargestRectangle(PFLine line, List<Tuple<Domain, long>> segments, bool largestArea)
		{
			PFBoundingBox best = new PFBoundingBox();
			for (int first = 0; first < segments.Count; first++)
			{
				// For segments [0,4] at 5, [4,6] at 3 and [6,10] at 8 over base Y 0, run 0..2
				// gives 10 by 3 (area 30) and run 2..2 gives 4 by 8 (area 32), so area mode keeps
				// the latter; min-size mode keeps the 4 by 5 of run 0..0, found before the equal 4
				// by 8.
				long height = segments[first].Item2 - line.Start().Y;
				for (int last = first; last < segments.Count; last++)
				{
					height = Math.Min(height, segments[last].Item2 - line.Start().Y);
					PFBoundingBox candidate = new PFBoundingBox(
						new IntPoint(segments[first].Item1.Va, line.Start().Y),
						new IntPoint(segments[last].Item1.Vb, line.Start().Y + height)
					);

					if (largestArea)
					{
						if (candidate.Area() > best.Area())
							best = candidate;
					}
					else if (candidate.MinSize() > best.MinSize())
						best = candidate;
				}
			}

			return best;
		}

		static List<Tuple<Domain, long>> ComputeSegments(PFPolygon polygon, int index, PFLine line)
		{
			Domain baseDomain = new Domain(line.Points[0].X, line.Points[1].X);

			List<Tuple<Domain, long>> ceilings = CutOutRegion(FilterCut(polygon, index, baseDomain), baseDomain);
			// Sorting by ceiling Y puts the lowest edge first, which FilterPositionAndAggregate
			// needs so that the nearest ceiling claims each stretch of the base before higher
			// ones.
			ceilings.Sort((a, b) => a.Item2.CompareTo(b.Item2));

			return FilterPositionAndAggregate(baseDomain, ceilings).OrderBy(a => a.Item1.Va).ToList();
		}

		static List<Tuple<Domain, long>> CutOutRegion(List<Tuple<Domain, long>> segments, Domain domain)
		{
			List<Tuple<Domain, long>> result = new List<Tuple<Domain, long>>();
			foreach (Tuple<Domain, long> segment in segments)
			{
				// Clipped pieces of zero width are dropped.
				Domain clipped = segment.Item1.Intersection(domain);
				if (clipped.Range() > 0)
					result.Add(Tuple.Create(clipped, segment.Item2));
			}

			return result;
		}

		static List<Tuple<Domain, long>> FilterPositionAndAggregate(Domain domain, List<Tuple<Domain, long>> segments)
		{
			List<Tuple<Domain, long>> result = new List<Tuple<Domain, long>>();
			// unclaimed holds the parts of the base not yet under any ceiling; each segment,
			// lowest first, claims what it covers of them, and higher segments see only what is
			// left.
			List<Domain> unclaimed = new List<Domain>() { domain };
			foreach (Tuple<Domain, long> segment in segments)
			{
				List<Domain> remaining = new List<Domain>();
				List<Tuple<Domain, long>> claimed = new List<Tuple<Domain, long>>();
				foreach (Domain free in unclaimed)
				{
					remaining.AddRange(free.Subtract(segment.Item1));

					Domain intersection = free.Intersection(segment.Item1);
					if (intersection.Range() > 0)
					{
						claimed.Add(Tuple.Create(intersection, segment.Item2));
					}
				}

				// The claimed pieces are kept only if the segment shrank the unclaimed total, so
				// an edge lying wholly above lower ones adds nothing.
				if (SumRange(remaining) != SumRange(unclaimed))
				{
					result.AddRange(claimed);
				}

				unclaimed = remaining;
			}

			return result;
		}

		static long SumRange(List<Domain> domains)
		{
			return domains.Count > 0 ? domains.Sum(b => b.Range()) : 0;
		}

		static List<Tuple<Domain, long>> FilterCut(PFPolygon polygon, int index, Domain domain)
		{
			List<Tuple<Domain, long>> result = new List<Tuple<Domain, long>>();
			List<IntPoint> points = polygon.Points.ToList();
			for (int i = 0; i < points.Count; i++)
			{
				// The base edge itself is skipped; of the rest, only horizontal edges that overlap
				// the base in X and lie strictly above point index become ceilings, each stored
				// with its Y.
				if (i == index)
				{
					continue;
				}
				IntPoint next = polygon.Points.Next(i);
				if (points[i].Y != next.Y)
					continue;
				Domain edgeDomain = new Domain(points[i].X, next.X);
				if (!domain.Overlaps(edgeDomain))
					continue;
				if (points[i].Y <= points[index].Y)
					continue;
				result.Add(Tuple.Create(edgeDomain, points[i].Y));
			}

			return result;
		}
	}
}
