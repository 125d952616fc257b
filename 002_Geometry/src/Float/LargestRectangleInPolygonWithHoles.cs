/*
 * Searches for the largest axis-aligned rectangle inside a polygon with holes, after turning the
 * geometry to its main direction. Candidate corners are every vertex plus the points where
 * axis-parallel rays from selected corners hit the geometry. These candidates are grouped into
 * columns of equal X. Each point is paired with every point in a later column whose Y is not
 * smaller, and the pair is tried as opposite corners. A candidate counts only if its intersection
 * with the geometry has the same area as the candidate itself.
 */
using Utils;

namespace Geometry.Float
{
    public class LargestRectangleInPolygonWithHoles
    {
        public Polygon2DWithHoles Geometry { get; set; }
        /// <summary>
        /// Holds a copy of the candidate corner points from the latest search. It stays null until
        /// LargestRectangle has run.
        /// </summary>
        public List<Point2D> Points { get; set; }
        public LargestRectangleInPolygonWithHoles(Polygon2DWithHoles geometry)
        {
            this.Geometry = geometry;
         
        }

        /// <summary>
        /// Rotates Geometry in place so that its main direction lies on the axes, searches, then
        /// rotates both results back. Geometry is changed while the search runs, and an exception
        /// leaves it rotated. Gives null when no rectangle fits.
        /// </summary>
        public Polygon2D LargestRectangle()
        {
            double mainRotation = Geometry.Polygon.MainRotation();
            Geometry.Rotate(-mainRotation);
            Polygon2D largest = FindLargestRectangle();
            largest?.Rotate(mainRotation);
            Geometry.Rotate(mainRotation);

            return largest;
        }

        private Polygon2D FindLargestRectangle()
        {
            var points = PointsOnConcavities();
            this.Points = points.ToList();
            // Levels are ascending by X, and each level lists its points in ascending Y.
            var pointsOnLevel = DivideIntoLevels(points).ToList();

            Polygon2D? maximum = null;

            // The top corner never comes from the last level, because the bottom corner must lie
            // in a later level. The last point of each level, which has the greatest Y, is also
            // never used as a top corner.
            for (int i = 0; i < pointsOnLevel.Count - 1; i++)
            {
                List<Point2D> topLevel = pointsOnLevel[i];
                for (int j = 0; j < topLevel.Count - 1; j++)
                {
                    Point2D topPoint = topLevel[j];
                    for (int bottomLevelInd = i + 1; bottomLevelInd < pointsOnLevel.Count; bottomLevelInd++)
                    {
                        List<Point2D> bottomLevel = pointsOnLevel[bottomLevelInd];
                        for (int bottomPointInd = 0; bottomPointInd < bottomLevel.Count; bottomPointInd++)
                        {
                            Point2D bottomPoint = bottomLevel[bottomPointInd];
                            // Only pairs with bottom.Y ≥ top.Y are tried. For example, top (0,5)
                            // with bottom (3,2) is skipped.
                            if (bottomPoint.Y < topPoint.Y)
                            {
                                continue;
                            }

                            var rect = GeoFloat.AxisAlignedRectangleFromCornerPoints(topPoint, bottomPoint);
                            if (Contains(rect))
                            {
                                // Among candidates that fit, only one with a strictly larger area
                                // replaces the current best, so the first of two equal areas wins.
                                if (maximum == null)
                                {
                                    maximum = rect;
                                }
                                else if (rect.Area() > maximum.Area())
                                {
                                    maximum = rect;
                                }
                            }
                        }
                    }
                }
            }
            // Stays null when no candidate fits.
            return maximum;
        }
        private bool Contains(Polygon2D rect)
        {
            // The summed area of the intersection pieces must equal the rectangle's own area. A
            // rectangle that overlaps a hole or crosses the boundary loses area and fails.
            return Common.AlmostEquals(this.Geometry.Intersection(rect).Sum(a => a.Area()), rect.Area());
        }

        private static List<List<Point2D>> DivideIntoLevels(IList<Point2D> points)
        {
            // X values within the epsilon of DistinctWithEpsilon become one level. Each level then
            // collects the points whose X is AlmostEquals to it.
            var levels = points.Select(a => a.X).DistinctWithEpsilon().OrderBy(a => a);
            List<List<Point2D>> pointsOnLevel = new List<List<Point2D>>();
            foreach (var level in levels)
            {
                var levelPoints = points.Where(a => Common.AlmostEquals(a.X, level)).OrderBy(a => a.Y).ToList();
                pointsOnLevel.Add(levelPoints);
            }
            return pointsOnLevel;
        }

        private IList<Point2D> PointsOnConcavities()
        {
            List<Point2D> points = new List<Point2D>();
            // The list holds copies of the vertices, not the geometry's own Point2D objects, and
            // the ray hits are appended after them.
            points.AddRange(Geometry.Polygon.Points.Select(a => a.DeepCopy()));
            points.AddRange(Geometry.Holes.SelectMany(a => a.Points.Select(a => a.DeepCopy())));

            Polygon2D poly = this.Geometry.Polygon;
            AddPointsPolygonInteriorAngle(points, poly, false);

            for (int i = 0; i < this.Geometry.Holes.Count; i++)
            {
                var hole = this.Geometry.Holes[i];
                AddPointsPolygonInteriorAngle(points, hole, true);
            }
            // Vertices and ray hits often coincide, so points within the shared tolerance are
            // merged.
            return GeoFloat.RemoveDuplicatePoints(points, GeoFloat.tolerance);
        }
    
        private void AddPointsPolygonInteriorAngle(List<Point2D> points, Polygon2D poly, bool isHole)
        {
            // On the outer polygon, corners whose interior angle exceeds π/2 plus tolerance are
            // chosen. For holes the selection is inverted: only corners at or below that threshold
            // are chosen.
            var concaveIndexes = Enumerable.Range(0, poly.Points.Length).Where(a => poly.InteriorAngleCorner(a) > Math.PI / 2 + GeoFloat.tolerance);
            if (isHole)
            {
                concaveIndexes = Enumerable.Range(0, poly.Points.Length).Except(concaveIndexes);
            }

            foreach (var index in concaveIndexes)
            {
                var next = Common.Next<Point2D>(poly.Points, index) - poly.Points[index];
                var prev = Common.Prev<Point2D>(poly.Points, index) - poly.Points[index];

                // For holes, next and prev are swapped, so the angular range runs the other way
                // around the corner.
                var nextAngle = isHole ? GeoFloat.AngleBetweenPositive(Point2D.XVector, prev) : GeoFloat.AngleBetweenPositive(Point2D.XVector, next);
                var prevAngle = isHole ? GeoFloat.AngleBetweenPositive(Point2D.XVector, next) : GeoFloat.AngleBetweenPositive(Point2D.XVector, prev);


                // The domain spans from nextAngle to prevAngle on a circle of length 2π. Each axis
                // direction (0, π/2, π, 3π/2) that lies inside it gets a ray.
                CircularDomain domain = new CircularDomain(nextAngle, prevAngle, 2 * Math.PI);

                foreach (var quad in Enumerable.Range(0, 4).Select(a => a * Math.PI / 2))
                {
                    if (domain.Contains(quad, false))
                    {
                        Point2D point = new Point2D(1, 0);
                        point.Rotate(quad);
                        // The ray starts one unit from the corner in the axis direction and is
                        // 100000 long. Every point where it meets Geometry becomes a candidate.
                        Line2D newLine = new Line2D(poly.Points[index] + point, point, 100000);
                        var intersectsPoints = Geometry.Intersects(newLine);
                        points.AddRange(intersectsPoints);
                    }
                }
            }
        }
    }
}
