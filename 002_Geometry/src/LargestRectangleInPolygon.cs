using System;
using System.Collections.Generic;
using Utils;
using System.Linq;
using ClipperLib;

namespace Geometry
{
	public static class LargestRectangleInPolygon
	{
		/// <summary>
		/// Only bottom edges run left to right are used as bases; rectangles grow upward from them.
		/// Returns an empty box at the origin when no candidate qualifies.
		/// </summary>
		public static PFBoundingBox Compute(PFPolygon polygon, bool largestArea, IEnumerable<PFMultiPoint> nonRoomWalls)
		{
			List<IntPoint> nonRoomIntPoints = new List<IntPoint>();
			foreach (PFMultiPoint wall in nonRoomWalls)
			{
				nonRoomIntPoints.AddRange(wall.Points);
			}

			PFBoundingBox boundingBox = new PFBoundingBox();
			for (int t = 0; t < polygon.Points.Length; t++)
			{
				IntPoint a1 = polygon.Points[t];
				IntPoint b1 = polygon.Points.Next(t);

				PFLine l1 = new PFLine(a1, b1);
				if (l1.Horizontal())
				{
					if (a1.X < b1.X)
					{
						// we only compute a single data once because the other point is handled by it's own iteration.
						if (polygon.ConvexCorner(t) && polygon.ConvexCorner(t.NextIndexWrap(polygon.Points.Length)))
						{
							List<Tuple<Domain, long>> segments = ComputeSegments(polygon, t, l1);

							PFBoundingBox bb = ComputeLargestRectangle(l1, segments, largestArea);

							boundingBox = MaybeReplace(boundingBox, bb, nonRoomIntPoints, largestArea);
						}
						else
						{
							// We want to extend the line till the end or till the hole (in case of a concave corner)
							IntPoint pl = a1;
							IntPoint pr = b1;
							if (!polygon.ConvexCorner(t))
							{
								// The probe reaches 100000 units, so walls further away than that
								// are not found. res[0] is taken to be a1 itself, which is why the
								// second hit is used.
								PFLine ll = new PFLine(new IntPoint(a1.X - 100000, a1.Y), a1);
								var res = polygon.IntersectsLine(ll).ToList();

								res = Geo.SortByDistance(res, a1).ToList();
								if (res.Count > 1)
									pl = res[1];
							}

							if (!polygon.ConvexCorner(t.NextIndexWrap(polygon.Points.Length)))
							{
								PFLine rl = new PFLine(b1, new IntPoint(b1.X + 100000, b1.Y));
								var res = polygon.IntersectsLine(rl).ToList();

								res = Geo.SortByDistance(res, b1).ToList();
								if (res.Count > 1)
									pr = res[1];
							}


							PFLine l2 = new PFLine(pl, pr);

							List<Tuple<Domain, long>> segments = ComputeSegments(polygon, t, l2);

							PFBoundingBox bb = ComputeLargestRectangle(l2, segments, largestArea);

							boundingBox = MaybeReplace(boundingBox, bb, nonRoomIntPoints, largestArea);
						}
					}
				}
			}

			return boundingBox;
		}

		static PFBoundingBox MaybeReplace(PFBoundingBox current, PFBoundingBox candidate, List<IntPoint> forbiddenPoints, bool largestArea)
		{
			if (largestArea)
			{
				// A candidate is rejected when a wall point of another room lies strictly inside
				// it; points on its border are allowed.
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
		/// Segments must be sorted by X. For a run p..v the height is the lowest ceiling in the
		/// run, for example ceilings 5, 3 and 8 above base Y 0 give a height of 3.
		/// </summary>
		static PFBoundingBox ComputeLargestRectangle(PFLine line, List<Tuple<Domain, long>> segments, bool largestArea)
		{
			PFBoundingBox best = new PFBoundingBox();
			for (int p = 0; p < segments.Count; p++)
			{
				long t = segments[p].Item2 - line.Start().Y;
				for (int v = p; v < segments.Count; v++)
				{
					t = Math.Min(t, segments[v].Item2 - line.Start().Y);
					PFBoundingBox x = new PFBoundingBox(
						new IntPoint(segments[p].Item1.Va, line.Start().Y),
						new IntPoint(segments[v].Item1.Vb, line.Start().Y + t)
					);

					if (largestArea)
					{
						if (x.Area() > best.Area())
							best = x;
					}
					else if (x.MinSize() > best.MinSize())
						best = x;
				}
			}

			return best;
		}

		static List<Tuple<Domain, long>> ComputeSegments(PFPolygon polygon, int index, PFLine line)
		{
			Domain n = new Domain(line.Points[0].X, line.Points[1].X);

			List<Tuple<Domain, long>> p = CutOutRegion(FilterCut(polygon, index, n), n);
			p.Sort((a, b) => a.Item2.CompareTo(b.Item2));

			// Ceilings are processed from lowest to highest, so each X range keeps only the
			// nearest edge above it; the result is then sorted left to right for
			// ComputeLargestRectangle.
			return FilterPositionAndAggregate(n, p).OrderBy(a => a.Item1.Va).ToList();
		}

		static List<Tuple<Domain, long>> CutOutRegion(List<Tuple<Domain, long>> segments, Domain domain)
		{
			List<Tuple<Domain, long>> i = new List<Tuple<Domain, long>>();
			foreach (Tuple<Domain, long> t in segments)
			{
				Domain v = t.Item1.Intersection(domain);
				if (v.Range() > 0)
					i.Add(Tuple.Create(v, t.Item2));
			}

			return i;
		}

		static List<Tuple<Domain, long>> FilterPositionAndAggregate(Domain domain, List<Tuple<Domain, long>> segments)
		{
			List<Tuple<Domain, long>> i = new List<Tuple<Domain, long>>();
			List<Domain> n = new List<Domain>() { domain };
			foreach (Tuple<Domain, long> t in segments)
			{
				List<Domain> v = new List<Domain>();
				List<Tuple<Domain, long>> x = new List<Tuple<Domain, long>>();
				foreach (Domain f in n)
				{
					List<Domain> p = f.Subtract(t.Item1);
					v.AddRange(p);

					Domain intersection = f.Intersection(t.Item1);
					if (intersection.Range() > 0)
					{
						x.Add(Tuple.Create(intersection, t.Item2));
					}
				}

				// A ceiling is kept only if it covers X that no lower ceiling has claimed yet.
				if (SumRange(v) != SumRange(n))
				{
					i.AddRange(x);
				}

				n = v;
			}

			return i;
		}

		static long SumRange(List<Domain> domains)
		{
			return domains.Count > 0 ? domains.Sum(b => b.Range()) : 0;
		}

		static List<Tuple<Domain, long>> FilterCut(PFPolygon polygon, int index, Domain domain)
		{
			List<Tuple<Domain, long>> n = new List<Tuple<Domain, long>>();
			List<IntPoint> p = polygon.Points.ToList();
			for (int t = 0; t < p.Count; t++)
			{
				if (t == index)
				{
					continue;
				}
				IntPoint v = polygon.Points.Next(t);
				if (p[t].Y != v.Y)
					continue;
				Domain x = new Domain(p[t].X, v.X);
				if (!domain.Overlaps(x))
					continue;
				// Only horizontal edges strictly above the base can bound the rectangle from
				// above.
				if (p[t].Y <= p[index].Y)
					continue;
				n.Add(Tuple.Create(x, p[t].Y));
			}

			return n;
		}
	}
}
