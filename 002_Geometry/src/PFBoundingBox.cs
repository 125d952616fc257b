/*
 * Represents an axis-aligned box as one Domain per axis. The point-based constructors go through
 * Include, which seeds both domains from the first point and stretches them over the rest; sizes,
 * area and containment all derive from the two domains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using Newtonsoft.Json;
using Utils;

namespace Geometry
{
	public class PFBoundingBox
	{
		Domain xDomain = null;
		Domain yDomain = null;

		public Domain X
		{
			get => xDomain;
			set => xDomain = value;
		}

		public Domain Y
		{
			get => yDomain;
			set => yDomain = value;
		}

		void Include(IEnumerable<IntPoint> points)
		{
			// The domains start null, so the first point creates them at zero width instead of
			// stretching; with no points X and Y stay null.
			bool first = true;
			foreach (IntPoint point in points)
			{
				if (first)
				{
					first = false;
					X = new Domain(point.X, point.X);
					Y = new Domain(point.Y, point.Y);
					continue;
				}

				Include(point);
			}
		}

		/// <summary>
		/// Needs X and Y already set, so it runs only after the first point.
		/// </summary>
		void Include(IntPoint a)
		{
			X.Stretch(a.X);
			Y.Stretch(a.Y);
		}

		public PFBoundingBox(IEnumerable<IntPoint> points)
		{
			this.Include(points);
		}

		public PFBoundingBox(PFMultiPoint multiPoint)
		{
			this.Include(multiPoint.Points);
		}

		public PFBoundingBox(IEnumerable<PFMultiPoint> polys)
		{
			Include(polys.SelectMany(poly => poly.Points));
		}

		public PFBoundingBox(IntPoint a, IntPoint b)
		{
			Include(new[] { a, b });
		}

		/// <summary>
		/// A zero-sized box at the origin with area 0, which LargestRectangleInPolygon uses as its
		/// starting best.
		/// </summary>
		public PFBoundingBox()
		{
			this.X = new Domain(0, 0);
			this.Y = new Domain(0, 0);
		}

		public PFBoundingBox(long xMin, long yMin, long xMax, long yMax)
		{
			X = new Domain(xMin, xMax);
			Y = new Domain(yMin, yMax);
		}

		public IntPoint Centroid()
		{
			long x = Common.ToRoundedLong(X.Center());
			long y = Common.ToRoundedLong(Y.Center());
			return new IntPoint(x, y);
		}

		public long Area()
		{
			long diffX = this.DiffX();
			long diffY = this.DiffY();
			return diffX * diffY;
		}

		public long DiffX()
		{
			return this.X.Range();
		}

		public long DiffY()
		{
			return this.Y.Range();
		}

		public long MinSize()
		{
			return Math.Min(this.DiffX(), this.DiffY());
		}

		public long MaxSize()
		{
			return Math.Max(this.DiffX(), this.DiffY());
		}

		public bool Same(PFBoundingBox other)
		{
			return this.X.Same(other.X) && this.Y.Same(other.Y);
		}

		public PFPolygon ToPolygon()
		{
			return new PFPolygon(this.Corners());
		}

		public bool Contains(IntPoint p)
		{
			return X.Contains(p.X) && Y.Contains(p.Y);
		}

		public bool ContainsExcludingBounds(IntPoint p)
		{
			return X.FullyContains(p.X) && Y.FullyContains(p.Y);
		}

		/// <summary>
		/// True when any point is inside by FullyContains on both axes; an empty list gives false.
		/// </summary>
		public bool ContainsExcludingBounds(IEnumerable<IntPoint> points)
		{
			return points.Any(ContainsExcludingBounds);
		}

		/// <summary>
		/// Corners go around the box in order, so ToPolygon gets a ring that does not cross itself.
		/// </summary>
		public IntPoint[] Corners()
		{
			return new[]
			{
				new IntPoint(X.Va, Y.Va), new IntPoint(X.Vb, Y.Va),
				new IntPoint(X.Vb, Y.Vb), new IntPoint(X.Va, Y.Vb),
			};
		}

		public bool Overlaps(PFBoundingBox other)
		{
			return X.Overlaps(other.X) && Y.Overlaps(other.Y);
		}

		/// <summary>
		/// Only X is mirrored, since a mirror across the YZ plane leaves Y in place.
		/// </summary>
		public void MirrorYZ()
		{
			this.X.MirrorYZ();
		}

		public void ExtendAllDirections(int size)
		{
			this.X.ExtendInAllDirections(size);
			this.Y.ExtendInAllDirections(size);
		}

		public bool ExceedsDim(int size)
		{
			return this.DiffX() > size || this.DiffY() > size;
		}
	}
}
