/*
 * Open chain of floating-point points. It shares the Poly base with Polygon2D but never joins the
 * last point back to the first, so edge counts and length stop one short of the vertex count.
 */
using Utils;

namespace Geometry.Float;

using System.Collections.Generic;
using System.Linq;

public class Polyline2D : Poly
{
    public Polyline2D(IEnumerable<Point2D> points) : base(points)
    {
    }

    public override Line2D[] ExplodeToLines()
    {
        // n points give n-1 lines, so a single point gives an empty array.
        Line2D[] lines = new Line2D[Points.Length - 1];
        for (int i = 0; i < Points.Length - 1; i++)
        {
            lines[i] = new Line2D(Points[i], Points.Next(i));
        }

        return lines;
    }

    public override double Length()
    {
        double length = 0;
        for (int i = 0; i < Points.Length - 1; i++)
        {
            length += Points[i].Distance(Points[i + 1]);
        }

        return length;
    }

    public override void Simplify()
    {
        // The endpoints are always kept, and only interior points go through the corner test.
        // Empty Points makes First throw.
        List<Point2D> kept = new() { Points.First() };
        for (int i = 1; i < Points.Length - 1; i++)
        {
            if (CornerPoint(i))
            {
                kept.Add(Points[i]);
            }
        }

        kept.Add(Points.Last());
        Points = kept.ToArray();

        RemoveDuplicateVertices();
    }

    public override Poly DeepCopyPoly()
    {
        return DeepCopy();
    }

    public Polyline2D DeepCopy()
    {
        return new Polyline2D(DeepCopyPoints());
    }

    public PFPolyline ToPFPolyline()
    {
        return new PFPolyline(Points.Select(ab => ab.ToIntPoint()));
    }
}
