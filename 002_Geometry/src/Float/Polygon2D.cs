/*
 * Closed polygon of floating-point vertices, where each vertex is paired with its successor from
 * Points.Next to form an edge. Orientation, area, perimeter, containment and edge intersections
 * are computed directly on Points. Set operations and clipping go through integer points from
 * ToIntPoint. MakeCCW and Simplify rewrite Points in place, while DeepCopy builds an independent
 * polygon.
 */
using ClipperLib;
using Utils;

namespace Geometry.Float;

using System;
using System.Collections.Generic;
using System.Linq;

public class Polygon2D : Poly
{
    public Polygon2D(IEnumerable<Point2D> points) : base(points)
    {
    }

    public void MakeCCW()
    {
        // Reversal only happens for clockwise input, so a polygon that is already
        // counter-clockwise keeps its vertex order.
        if (IsClockwise())
        {
            ReversePoints();
        }
    }

    private void ReversePoints()
    {
        Points = Points.Reverse().ToArray();
    }

    private bool IsClockwise()
    {
        double sum = 0;
        for (int i = 0; i < Points.Length; i++)
        {
            var pt1 = Points[i];
            var pt2 = Points.Next(i);

            // Edge-sum form of the shoelace formula. For the square (0,0),(1,0),(1,1),(0,1) the
            // terms are 0, 0, -2 and 0, giving -2, so the polygon is not clockwise.
            sum += (pt2.X - pt1.X) * (pt2.Y + pt1.Y);
        }

        return sum > 0;
    }

    public override Line2D[] ExplodeToLines()
    {
        // Uses the indexed Select overload, so MakeLineWithNext receives each vertex with its
        // index. The result has one edge per vertex, including the closing edge.
        return Points.Select(MakeLineWithNext).ToArray();
    }

    public override double Length()
    {
        double length = 0;
        // The loop runs over every vertex rather than stopping one short as Polyline2D does, so
        // the closing edge is counted.
        for (int i = 0; i < Points.Length; i++)
        {
            length += Points[i].Distance(Points.Next(i));
        }

        return length;
    }

    public override void Simplify()
    {
        List<Point2D> corners = new List<Point2D>();
        for (int i = 0; i < Points.Length; i++)
        {
            // Every index, including the first and last, goes through the corner test, because a
            // closed ring has no fixed endpoints.
            if (CornerPoint(i))
            {
                corners.Add(Points[i]);
            }
        }

        Points = corners.ToArray();

        RemoveDuplicateVertices();
    }

    public Polygon2D DeepCopy()
    {
        return new Polygon2D(Points.Select(a => a.DeepCopy()));
    }

    public override Poly DeepCopyPoly()
    {
        return DeepCopy();
    }

    public double MainRotation()
    {
        // Keys are edge directions and values are summed edge lengths. Directions within
        // AlmostEquals of an existing key are merged into that key.
        Dictionary<double, double> anglesToDistance = new Dictionary<double, double>();
        var axisX = new[] { 1.0, 0.0 };

        for (int i = 0; i < Points.Length; i++)
        {
            var pt = Points[i];
            var vector = Points.Next(i) - pt;
            
            var angle = GenericUtils.AngleBetween(axisX[0], axisX[1], vector.X, vector.Y);
            angle = GenericUtils.EnsurePositiveAngle(angle);

            var distance = vector.Length();

            var hasSimilarKey = false;
            var similarKey = 0.0;
            // If several existing keys are close to this angle, the last one found receives the
            // length.
            foreach (var key in anglesToDistance.Keys)
            {
                if (key.AlmostEquals(angle))
                {
                    hasSimilarKey = true;
                    similarKey = key;
                }
            }

            if (hasSimilarKey)
            {
                anglesToDistance[similarKey] += distance;
            }
            else
            {
                anglesToDistance.Add(angle, distance);
            }
        }

        // Returns the direction with the greatest total edge length. OrderBy is stable, so on a
        // tie the group inserted last wins. With no points, Last throws InvalidOperationException.
        return anglesToDistance.OrderBy(a => a.Value).Last().Key;
    }

    public double Area()
    {
        // Fewer than three vertices enclose no area.
        if (Points.Length < 3)
        {
            return 0;
        }

        // Starts with the closing edge from the last vertex to the first, then adds the remaining
        // consecutive pairs. No absolute value is taken, so the sign of the sum is returned as is.
        double area = GenericUtils.Determinant(Points.Last().X, Points.Last().Y, Points[0].X, Points[0].Y);

        for (int i = 1; i < Points.Length; i++)
        {
            area += GenericUtils.Determinant(Points[i - 1].X, Points[i - 1].Y, Points[i].X, Points[i].Y);
        }

        return area / 2;
    }

    public Domain2D MakeBoundingBox()
    {
        return new Domain2D(Points);
    }

    public List<IntPoint> ToClipperPolygon()
    {
        var toReturn = new List<IntPoint>();
        for (int i = 0; i < Points.Length; i++)
        {
            toReturn.Add(Points[i].ToIntPoint());
        }

        return toReturn;
    }

    public PFPolygon ToPFPolygon()
    {
        return new PFPolygon(Points.Select(a => a.ToIntPoint()).ToList());
    }

    public Polyline2D ToPolyline()
    {
        // Has one extra slot so the first vertex can be repeated at the end, turning the closed
        // ring into an open chain that ends where it starts. An empty polygon throws at Points[0].
        var pointsOfPolyline = new Point2D[Points.Length + 1];
        for (int i = 0; i < Points.Length; i++)
        {
            pointsOfPolyline[i] = new Point2D(Points[i].X, Points[i].Y);
        }

        pointsOfPolyline[Points.Length] = new Point2D(Points[0].X, Points[0].Y);

        return new Polyline2D(pointsOfPolyline);
    }

    public double InteriorAngleCorner(int pointIndex)
    {
        var previous = Points.Prev(pointIndex);
        var current = Points[pointIndex];
        var next = Points.Next(pointIndex);

        // The angle is measured at the current vertex between its two neighbours, passed as next
        // and then previous.
        return GeoFloat.Angle(current, next, previous);
    }

    internal IEnumerable<Point2D> Intersects(Line2D line)
    {
        foreach (var edge in ExplodeToLines())
        {
            foreach (var pt in edge.Intersects(line))
            {
                yield return pt;
            }
        }
    }

    internal IEnumerable<Polygon2D> Intersection(Polygon2D poly)
    {
        return GeoFloat.Intersection(this, poly);
    }

    internal IEnumerable<Line2D> GetClosestSegments(Line2D a)
    {
        // Crossing points from all edges are sorted by distance from the line's first point.
        // Consecutive pairs then become segments, so n crossings give n-1 segments and fewer than
        // two give none.
        var points = Intersects(a)
            .OrderBy(point => point.Distance(a.Points[0])).ToList();
        for (int i = 0; i < points.Count - 1; i++)
        {
            yield return new Line2D(points[i], points[i + 1]);
        }
    }

    public bool Contains(Point2D point)
    {
        bool isInside = false;
        int i = 0;
        // j trails i as the previous vertex and starts at the last one, so the closing edge is
        // tested too.
        int j = Points.Length - 1;
        while (i < Points.Length)
        {
            // Even-odd ray cast toward +X. The straddle test is evaluated first, and &&
            // short-circuits, so the division only runs when the two Y values differ and cannot
            // divide by zero.
            if (((Points[i].Y > point.Y) != (Points[j].Y > point.Y)) &&
                (point.X < (Points[j].X - Points[i].X) * (point.Y - Points[i].Y) / (Points[j].Y - Points[i].Y) +
                    Points[i].X))
            {
                isInside = !isInside;
            }

            j = i++;
        }

        return isInside;
    }

    private Line2D MakeLineWithNext(Point2D a, int index)
    {
        return new Line2D(a, Points.Next(index));
    }
}
