/*
 * Searches for the largest axis-aligned rectangle inside a polygon with holes, using a grid whose
 * lines are the distinct vertex X and Y values after turning the geometry to its main direction.
 * Cells touched by an edge, or whose centre is not contained in the geometry, are marked, and the
 * marks are then inverted so true means free. Free cells in each X column are split into runs
 * along Y. Every Y range in a run is stretched over the following X columns while all of its cells
 * stay free, and the largest result goes into LargestRectanglePolygon.
 */
using Utils;

namespace Geometry.Float
{
    public class LargestRectangleInPolygonWithHolesCellGrid
    {
        public Polygon2DWithHoles Geometry { get; set; }
        /// <summary>
        /// Sorted, distinct vertex X values. Cell i spans xCellValues[i] to xCellValues[i+1], and
        /// the values are filled by GenerateValues before each search.
        /// </summary>
        private List<double> xCellValues;
        private List<double> yCellValues;
        public LargestRectangleInPolygonWithHolesCellGrid(Polygon2DWithHoles geometry)
        {
            this.Geometry = geometry;
        }

        /// <summary>
        /// The result is stored in LargestRectanglePolygon, not returned, and is null when no free
        /// cell exists. Geometry is rotated while the search runs.
        /// </summary>
        public void LargestRectangle()
        {
            double mainRotation = Geometry.Polygon.MainRotation();
            Geometry.Rotate(-mainRotation);
            LargestRectanglePolygon = FindLargestRectangle();
            LargestRectanglePolygon?.Rotate(mainRotation);
            Geometry.Rotate(mainRotation);
        }


        private Polygon2D? FindLargestRectangle()
        {

            GenerateValues();
            // There is one cell between each pair of neighbouring grid values, so 3 distinct X and
            // 4 distinct Y values give 2×3 cells.
            bool[,] filledCells = new bool[xCellValues.Count - 1, yCellValues.Count - 1];

            var lines = GetValidLines();

            var allLines = Geometry.AllLines();
            //Detect Edge cells.
            foreach (var line in lines)
            {
                var xD = line.DomainX();
                var yD = line.DomainY();

                // Each edge's extent is snapped to the nearest grid indices, and only the cells
                // between those indices are tested against the edges.
                int xMin = Common.IndexNearest(xCellValues, xD.Min);
                int xMax = Common.IndexNearest(xCellValues, xD.Max);

                int yMin = Common.IndexNearest(yCellValues, yD.Min);
                int yMax = Common.IndexNearest(yCellValues, yD.Max);

                for (int i = xMin; i < xMax; i++)
                {
                    for (int j = yMin; j < yMax; j++)
                    {
                        Polygon2D polygonToCheck = GeoFloat.AxisAlignedRectangleFromCornerPoints(new Point2D(xCellValues[i], yCellValues[j]), new Point2D(xCellValues[i + 1], yCellValues[j + 1]));
                        // A cell is marked when, for any edge of the geometry, the segments
                        // returned by GetClosestSegments add up to more than tolerance in length.
                        bool intersects = allLines.Any((a) => polygonToCheck.GetClosestSegments(a).Sum(a => a.Length()) > GeoFloat.tolerance);

                        if (intersects)
                        {
                            filledCells[i, j] = true;
                        }
                    }
                }
            }

            //Add Interior Cells by testing contains
            for (int i = 0; i < xCellValues.Count - 1; i++)
            {
                for (int j = 0; j < yCellValues.Count - 1; j++)
                {
                    if (!filledCells[i, j])
                    {
                        // A cell that no edge marked is judged by its centre point alone.
                        Point2D p = new Point2D((xCellValues[i] + xCellValues[i + 1]) / 2, (yCellValues[j] + yCellValues[j + 1]) / 2);
                        if (!this.Geometry.Contains(p))
                        {
                            filledCells[i, j] = true;
                        }
                    }
                }
            }

            //Invert Matrix

            for (int i = 0; i < xCellValues.Count - 1; i++)
            {
                for (int j = 0; j < yCellValues.Count - 1; j++)
                {
                    // After inversion, true means the cell is free for the rectangle.
                    filledCells[i, j] = !filledCells[i, j];
                }
            }



            //Contiguos x values
            List<int[]>[] rows = new List<int[]>[filledCells.GetLength(0)];

            // For each X index, runs of free cells along Y are recorded as inclusive [start, end]
            // pairs. The column T,T,F,T gives [0,1] and [3,3]. A run that reaches the last cell is
            // closed by the check below.
            for (int i = 0; i < filledCells.GetLength(0); i++)
            {
                List<int[]> cols = new List<int[]>();
                bool open = false;
                int index = -1;
                for (int j = 0; j < filledCells.GetLength(1); j++)
                {
                    if (filledCells[i, j])
                    {
                        if (!open)
                        {
                            index = j;
                        }

                        open = true;

                        if (j == filledCells.GetLength(1) - 1)
                        {
                            cols.Add(new[] { index, j });
                        }
                    }
                    else
                    {
                        if (open)
                        {
                            cols.Add(new[] { index, j - 1 });
                        }

                        open = false;
                    }
                }

                rows[i] = cols;
            }


            //Find Squares

            double currentMax = 0;
            Polygon2D? currentPoly = null;
            for (int index = 0; index < rows.Length; index++)
            {
                var colValues = rows[index];
                foreach (var pair in colValues)

                {
                    // Each Y range in the run is extended over the following X columns while every
                    // index in it is free, stopping at the first column that fails.
                    foreach (var inner in Common.GetAllDomainsEndsInclusive(pair[0], pair[1]))
                    {
                        int maxX = index;
                        int i = index + 1;
                        while (i < rows.Length)
                        {
                            if (inner.All(a => filledCells[i, a]))
                            {
                                maxX = i;
                            }
                            else
                            {
                                break;
                            }
                            i++;
                        }
                        // Cell indices become grid coordinates, with the far corner one index past
                        // the last free cell. For index 2, maxX 4 and inner {1,2}, X spans
                        // xCellValues[2] to [5] and Y spans yCellValues[1] to [3].
                        Point2D minCorner = new Point2D(xCellValues[index], yCellValues[inner[0]]);
                        Point2D maxCorner = new Point2D(xCellValues[maxX + 1], yCellValues[inner.Last() + 1]);
                        double area = Area(minCorner, maxCorner);
                        // currentMax starts at 0, so a zero-area range is never taken. A tie keeps
                        // the earlier rectangle.
                        if (area > currentMax)
                        {
                            currentMax = area;
                            currentPoly = GeoFloat.AxisAlignedRectangleFromCornerPoints(minCorner, maxCorner);
                        }
                    }
                }
            }
            return currentPoly;
        }
        private double Area(Point2D a, Point2D b)
        {
            // The area is positive because b is always the greater corner taken from the sorted
            // grid lists.
            double width = b.X - a.X;
            double height = b.Y - a.Y;
            return width * height;
        }

        private IEnumerable<Line2D> GetValidLines()
        {
            // Edges no longer than tolerance are dropped before the edge cells are marked.
            return this.Geometry.AllLines().Where(a =>  !a.IsPoint(GeoFloat.tolerance));
        }

        private void GenerateValues()
        {
            List<Point2D> points = new List<Point2D>();
            points.AddRange(Geometry.Polygon.Points.Select(a => a.DeepCopy()));
            points.AddRange(Geometry.Holes.SelectMany(a => a.Points.Select(a => a.DeepCopy())));
            // Coordinates within the DistinctWithEpsilon epsilon collapse to one grid line, and
            // the lines are sorted ascending.
            xCellValues = points.Select(a => a.X).DistinctWithEpsilon().OrderBy(a => a).ToList();
            yCellValues = points.Select(a => a.Y).DistinctWithEpsilon().OrderBy(a => a).ToList();
        }
        public Polygon2D? LargestRectanglePolygon { get; set; }
    }
}
