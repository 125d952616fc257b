/*
 * Pairs an outer polygon with a list of hole polygons and treats the region between them as the
 * shape. Area, containment, rotation and line queries each handle the outer boundary first and
 * then every hole.
 */
using ClipperLib;
using Utils;

namespace Geometry.Float;

using System;
using System.Collections.Generic;
using System.Linq;

public class Polygon2DWithHoles
{
    private Polygon2D polygon;
    private IList<Polygon2D> holes;

    public Polygon2D Polygon
    {
        get => polygon;
        set => polygon = value;
    }

    public IList<Polygon2D> Holes
    {
        get => holes;
        set => holes = value;
    }

    public Polygon2DWithHoles(Polygon2D polygon, IList<Polygon2D> holes)
    {
        Polygon = polygon;
        Holes = holes;
    }

    public double Area()
    {
        // Subtracts each hole's Area result from the outer one.
        return Polygon.Area() - Holes.Sum(a => a.Area());
    }

    internal IEnumerable<Polygon2D> Intersection(Polygon2D poly)
    {
        var intersectingPolygons = Polygon.Intersection(poly);
        // Select is deferred, so the holes are converted again for every intersecting piece
        // enumerated below.
        var holesClipperPolygons = Holes.Select(a => a.ToPFPolygon());
        // Clips the outer polygon against poly first, then removes the holes from each resulting
        // piece. The iterator is lazy, so no clipping runs until the caller enumerates.
        foreach (var intersectingPoly in intersectingPolygons)
        {
            var differences = intersectingPoly.ToPFPolygon().ClipDifference(holesClipperPolygons);
            foreach (var difference in differences)
            {
                yield return difference.ToPolygon2D();
            }
        }
    }

    public IEnumerable<Point2D> Intersects(Line2D line)
    {
        // Outer-boundary crossings are yielded before any hole crossings, and points are not
        // deduplicated.
        foreach (var pt in Polygon.Intersects(line))
        {
            yield return pt;
        }

        foreach (var pt in Holes.SelectMany(a => a.Intersects(line)))
        {
            yield return pt;
        }
    }

    public void Rotate(double v)
    {
        Polygon.Rotate(v);
        for (var index = 0; index < Holes.Count; index++)
        {
            // Each hole receives the same argument as the outer polygon, keeping the holes aligned
            // with it.
            Holes[index].Rotate(v);
        }
    }

    public List<Line2D> AllLines()
    {
        List<Line2D> lines = new List<Line2D>();
        lines.AddRange(Polygon.ExplodeToLines());
        lines.AddRange(Holes.SelectMany(a => a.ExplodeToLines()));

        return lines;
    }

    public bool Contains(Point2D point)
    {
        bool isInside = Polygon.Contains(point);
        if (!Holes.Any())
        {
            return isInside;
        }

        // A point counts only if it is inside the outer boundary and inside no hole.
        return isInside && Holes.None(a => a.Contains(point));
    }
}
