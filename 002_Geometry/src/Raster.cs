/*
 * Rasterizes polygons onto an integer grid. For each cell in the scaled bounding box, it tests one
 * sample point against the polygon and yields the cell's indices shifted by padding. Fill2D writes
 * a value into layer z of a Matrix at each of those cells. FromGridCoordinates maps indices back
 * to world coordinates by undoing only the padding and the scaling.
 */
using ClipperLib;
using Utils;

namespace Geometry
{
    public static class Raster
    {
        /// <summary>
        /// Each cell's sample point sits this many units below and to the left of (x * gridSize, y
        /// * gridSize); FromGridCoordinates does not add it back.
        /// </summary>
        const int PADDINGFIX = 11;

        public static void Fill2D(this Utils.Matrix matrix, int gridSize, int padding, PFPolygon polygon, int z, double value)
        {
            foreach (var indices in GetCoordinatesInPolygon(gridSize, padding, polygon).ToList())
            {
                matrix.Values[matrix.ToIndex(indices.Item1, indices.Item2, z, -1)] = value;
            }
        }

        public static void Fill2DPoint(this Utils.Matrix matrix, int gridSize, int padding, IntPoint point, int z, double value)
        {
            // Fills a square around the point with half-size gridSize / 2 in integer division, so
            // gridSize 25 gives 12.
            matrix.Fill2D(gridSize, padding, Geo.RectangleFromCenter(point, (gridSize / 2)), z, value);
        }

        public static IEnumerable<Tuple<int, int>> GetCoordinatesInPolygon(int gridSize, int padding, PFPolygon polygon)
        {
            var box = polygon.MakeBoundingBox();
            // The division is done in double so Floor and Ceiling can widen the range outward,
            // including for negative coordinates; for example, an extent of 25 to 95 with gridSize
            // 10 scans cells 2 to 10.
            var minX = (int)Math.Floor((double)box.X.Va / gridSize);
            var maxX = (int)Math.Ceiling((double)box.X.Vb / gridSize);
            var minY = (int)Math.Floor((double)box.Y.Va / gridSize);
            var maxY = (int)Math.Ceiling((double)box.Y.Vb / gridSize);
            for (int x = minX; x <= maxX; x++)
            {
                for (int y = minY; y <= maxY; y++)
                {
                    IntPoint point = new IntPoint(x * gridSize - PADDINGFIX, y * gridSize - PADDINGFIX);
                    if (polygon.Contains(point))
                    {
                        // Padding is added only to the returned indices, not to the sampled point.
                        yield return Tuple.Create(x + padding, y + padding);
                    }
                }
            }
        }

        public static IEnumerable<Tuple<int, int>> GetCoordinatesInPolygon(int gridSize, int padding, IEnumerable<PFPolygon> polygons)
        {
            foreach (PFPolygon polygon in polygons)
            {
                foreach (var indices in GetCoordinatesInPolygon(gridSize, padding, polygon))
                {
                    yield return indices;
                }
            }
        }

        /// <summary>
        /// Inverse of the index mapping without the sample offset, for example x = 7, padding 2,
        /// gridSize 10 gives 50.
        /// </summary>
        public static IntPoint FromGridCoordinates(long x, long y, int padding, int gridSize)
        {
            x -= padding;
            y -= padding;
            x *= gridSize;
            y *= gridSize;
            return new IntPoint(x, y);
        }

        public static void Fill2D(this Utils.Matrix matrix, int gridSize, int padding, IEnumerable<PFPolygon> polygons, int z, double value)
        {
            foreach (var polygon in polygons)
            {
                matrix.Fill2D(gridSize, padding, polygon, z, value);
            }
        }
    }
}
