/*
 * Works on an open integer polyline stored in the inherited Points. It adjusts the polyline's
 * ends, orients it against a boundary polygon, simplifies it, measures its length, and blends it
 * point by point toward another polyline. ExplodeToLines turns consecutive points into segments,
 * and Extend and AlignWithPolygon build on that. Morph pairs the vertices of the two polylines,
 * even when their counts differ.
 */
using ClipperLib;
using Utils;

namespace Geometry
{
    public class PFPolyline : PFPoly
    {
        public PFPolyline(IEnumerable<IntPoint> points) : base(points)
        {

        }

        /// <summary>
        /// Only the two end vertices change: the first segment is extended at its start by v1 and
        /// the last at its end by v2, then those endpoints are written back into Points. With two
        /// points, both extensions act on the same single segment.
        /// </summary>
        public void Extend(int v1, int v2)
        {
            PFLine[] lines = ExplodeToLines();
            lines.First().Extend(v1, 0);
            lines.Last().Extend(0, v2);
            Points[0] = lines.First().Points.First();
            Points[Points.Length - 1] = lines.Last().Points.Last();
        }

        public override PFLine[] ExplodeToLines()
        {
            // An open polyline with n points has n - 1 segments, so a single point gives an empty
            // array.
            PFLine[] lines = new PFLine[Points.Length - 1];
            for (int i = 0; i < Points.Length - 1; i++)
            {
                lines[i] = new PFLine(Points[i], Points[i + 1]);
            }
            return lines;
        }

        public override PFPoly DeepCopyPFPoly()
        {
            return DeepCopy();
        }

        public PFPolyline DeepCopy()
        {
            return new PFPolyline(DeepCopyPoints());
        }

        public void AlignWithPolygon(PFPolygon boundary)
        {
            int index = 0;
            PFLine[] lines = ExplodeToLines();
            // Each segment is scored by the boundary distance of its start plus that of a point 2
            // units along it. The lowest sum wins, and on a tie the earliest segment is kept
            // because the comparison is strict.
            var bestScore = double.MaxValue;
            for (int i = 0; i < lines.Length; i++)
            {
                var line = lines[i];
                var start = line.Start();
                var otherPoint = line.PointOnAbsoluteLength(2);
                var score = 0.0;
                score += boundary.Distance(start);
                score += boundary.Distance(otherPoint);

                if (score < bestScore)
                {
                    bestScore = score;
                    index = i;
                }
            }
            var lineToAlign = ExplodeToLines()[index];
            // Shortens the chosen segment to about 2 units from its start, so the two evaluated
            // points are the same pair that was scored.
            lineToAlign.Extend(0, -(long)Math.Round(lineToAlign.Length() - 2));
            var valueStart = boundary.Evaluate(lineToAlign.Start());
            var valueEnd = boundary.Evaluate(lineToAlign.End());

            // The polyline is reversed so the boundary's Evaluate value does not decrease along
            // the chosen segment; equal values leave the order unchanged.
            if (valueStart > valueEnd)
            {
                Reverse();
            }
        }

        public IntPoint[] EndPoints()
        {
            return new IntPoint[] { Start(), End() };
        }

        public PFPolyline Morph(PFPolyline b, double param)
        {
            // At the ends of the parameter range the existing instances are returned, not copies.
            if (Common.EqualDoubles(param, 0))
            {
                return this;
            }
            if (Common.EqualDoubles(param, 1))
            {
                return b;
            }

            // With equal counts, each point i is translated by the vector to b's point i, scaled
            // by param.
            if (Points.Length == b.Points.Length)
            {
                List<IntPoint> listOfPoints = new List<IntPoint>();
                for (int i = 0; i < Points.Length; i++)
                {
                    var scaled = Geo.ScaleVector(Geo.VectorTwoPoint(Points[i], b.Points[i]), param);
                    listOfPoints.Add(Geo.TranslatePoint(Points[i], scaled));
                }
                return new PFPolyline(listOfPoints);
            }

            // Unequal counts are handled by pairing vertices twice, with pass 0 and pass 1 making
            // opposite choices about which polyline holds back at a corner, and recording how many
            // pairs had to be padded.
            int[] paddingCounts = new int[2];
            List<IntPoint>[] pointList = new List<IntPoint>[2];
            for (int pass = 0; pass < 2; pass++)
            {
                List<IntPoint> pointsNew = new List<IntPoint>();
                int paddingCount = 0;
                int iThis = 0;
                int iOther = 0;
                while (iThis < Points.Length || iOther < b.Points.Length)
                {
                    // The first pair is always the two start points.
                    if (iThis == 0 && iOther == 0)
                    {
                        var scaleVector = Geo.ScaleVector(Geo.VectorTwoPoint(Points.First(), b.Points.First()), param);
                        pointsNew.Add(Geo.TranslatePoint(Points.First(), scaleVector));
                        ++iThis;
                        ++iOther;
                    }
                    else if (iThis == Points.Length) //extend 1
                    {
                        // Once this polyline is used up, its last point is paired with each
                        // remaining point of b, and every such pair counts as padding; the next
                        // branch is the mirror case.
                        var scaleVector = Geo.ScaleVector(Geo.VectorTwoPoint(Points.Last(), b.Points[iOther]), param);
                        pointsNew.Add(Geo.TranslatePoint(Points.Last(), scaleVector));
                        ++iOther;
                        ++paddingCount;
                    }
                    else if (iOther == b.Points.Length)  //extend 2
                    {
                        var scaleVector = Geo.ScaleVector(Geo.VectorTwoPoint(Points[iThis], b.Points.Last()), param);
                        pointsNew.Add(Geo.TranslatePoint(Points[iThis], scaleVector));
                        ++iThis;
                        ++paddingCount;
                    }
                    else //regular
                    {
                        IntPoint vectorBefore = Geo.VectorTwoPoint(Points[iThis - 1], Points[iThis]);
                        IntPoint vector = Geo.VectorTwoPoint(b.Points[iOther - 1], b.Points[iOther]);
                        // Taking the angle modulo π treats parallel and antiparallel segments
                        // alike, so a vertex pair is blended directly unless the incoming
                        // directions turn differently.
                        bool mayCross = Math.Abs(Geo.AngleBetween(vectorBefore, vector) % Math.PI) >= Geo.tolerance;
                        if (!mayCross)
                        {
                            var scaleVector = Geo.ScaleVector(Geo.VectorTwoPoint(Points[iThis], b.Points[iOther]), param);
                            pointsNew.Add(Geo.TranslatePoint(Points[iThis], scaleVector));
                        }
                        else
                        {
                            // At a differing corner one index is decremented here and
                            // re-incremented below, so that polyline repeats its vertex in the
                            // next pair. Which side holds back depends on whether this polyline's
                            // next segment lines up with b's current one, and pass 1 inverts pass
                            // 0's choice.
                            if (iThis < Points.Length - 1)
                            {
                                IntPoint afterCurrentFirst = Geo.VectorTwoPoint(Points[iThis], Points[iThis + 1]);
                                IntPoint beforeOtherSecond = Geo.VectorTwoPoint(b.Points[iOther - 1], b.Points[iOther]);
                                if (Geo.AngleBetween(afterCurrentFirst, beforeOtherSecond) < Geo.tolerance)
                                {
                                    if (pass == 0)
                                    {
                                        --iThis;
                                    }
                                    else
                                    {
                                        --iOther;
                                    }
                                }
                                else if (pass == 0)
                                {
                                    --iOther;
                                }
                                else
                                {
                                    --iThis;
                                }
                            }
                            else if (iOther < b.Points.Length - 1)
                            {
                                IntPoint beforeCurrentLast = Geo.VectorTwoPoint(b.Points[iOther], b.Points[iOther + 1]);
                                IntPoint afterBefore = Geo.VectorTwoPoint(Points[iThis - 1], Points[iThis]);
                                if (Geo.AngleBetween(beforeCurrentLast, afterBefore) < Geo.tolerance)
                                {
                                    if (pass == 0)
                                    {
                                        --iOther;
                                    }
                                    else
                                    {
                                        --iThis;
                                    }
                                }
                                else if (pass == 0)
                                {
                                    --iThis;
                                }
                                else
                                {
                                    --iOther;
                                }
                            }
                            // When both polylines are at their last vertex, neither index is held
                            // back and the current points are paired as they are.
                            var scaleVector = Geo.ScaleVector(Geo.VectorTwoPoint(Points[iThis], b.Points[iOther]), param);
                            pointsNew.Add(Geo.TranslatePoint(Points[iThis], scaleVector));
                        }
                        // Each iteration advances at least one index, so the loop ends once both
                        // polylines are used up.
                        ++iThis;
                        ++iOther;
                    }
                }
                // When the two padding counts are equal, the comparison below picks pass 1's
                // points.
                paddingCounts[pass] = paddingCount;
                pointList[pass] = pointsNew;
            }

            // paddingCounts holds the padding count of each pass, and the pass with fewer padded pairs is
            // returned.
            return paddingCounts[0] >= paddingCounts[1] ? new PFPolyline(pointList[1]) : new PFPolyline(pointList[0]);
        }

        public override void Simplify()
        {
            List<IntPoint> points = new List<IntPoint>();
            points.Add(Points.First());
            // Interior vertices with a straight angle of π are dropped, for example (5,0) between
            // (0,0) and (10,0). The first and last points are always kept.
            for (int i = 1; i < Points.Length - 1; i++)
            {
                var angle = Geo.Angle(Points[i], Points.Prev(i), Points.Next(i)); //simplify inner points
                if (!Common.EqualDoubles(Math.PI, angle))
                {
                    points.Add(Points[i]);
                }
            }
            points.Add(Points.Last());
            Points = points.ToArray();
            RemoveDuplicateVertices();
        }

        public override double Length()
        {
            double l = 0;
            // Sum of the segment lengths, so fewer than two points gives 0.
            for (int i = 0; i < Points.Length - 1; i++)
            {
                double d = Geo.Distance(Points[i], Points[i + 1]);
                l += d;
            }
            return l;
        }

        public Float.Polyline2D ToPolyline2D()
        {
            return new Float.Polyline2D(Points.Select(a => a.ToPoint2D()));
        }
    }
}
