/*
 * Turns the parsed centerlines and blocks of a DocumentGeometry into closed outlines and adds them
 * to the active Rhino document. GenerateAdditionalGeometry drives the flow. Wall centerlines are
 * cut open at door blocks, exterior lines lose their window stretches, and the remaining pieces
 * are thickened to the configured wall widths. Interior walls are trimmed by the exterior layer
 * and unioned, and then kitchen and closet lines are thickened into furniture strips that are cut
 * by every wall. Exterior walls and two window outlines are added last, with Yolo-unit sizes
 * converted through the shared Conversion.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using RhinoUtils;
using Utils;
using Yolo;
using Yolo.Furnishing;
using Yolo.Settings;
using ObjectType = Rhino.DocObjects.ObjectType;

namespace PlanFinderRhino8.Parsing
{
    class Generator
    {
        private readonly DocumentGeometry documentGeometry;
        private readonly Conversion conversion;
        /// <summary>
        /// Wall widths in Rhino units, used for thickening and, halved, for shifting furniture off
        /// a wall centerline.
        /// </summary>
        private readonly double interiorWallWidth;
        private readonly double exteriorWallWidth;

        public Generator(DocumentGeometry documentGeometry, Conversion conversion, 
                            double interiorWallWidth, double exteriorWallWidth)
        {
            this.documentGeometry = documentGeometry;
            this.conversion = conversion;
            this.interiorWallWidth = interiorWallWidth;
            this.exteriorWallWidth = exteriorWallWidth;
        }

        internal void GenerateAdditionalGeometry()
        {
            var doc = RhinoDoc.ActiveDoc;
            
            // Door blocks whose definition name contains "Entrance" (case-sensitive) open exterior
            // walls; all other doors open interior walls.
            var doorPointsEntrance = documentGeometry.DoorPoints.Where(dp =>
                ((InstanceObject)dp).InstanceDefinition.Name.Contains("Entrance"));

            var doorPointsNonEntrance = documentGeometry.DoorPoints.Where(dp =>
                !((InstanceObject)dp).InstanceDefinition.Name.Contains("Entrance"));


            var interiorLinesWithDoors = SplitCenterLinesWithDoors(documentGeometry.CenterLinesInteriorWalls, doorPointsNonEntrance, conversion);
            var exteriorLinesWithDoors = SplitCenterLinesWithDoors(documentGeometry.CenterLinesExteriorWalls, doorPointsEntrance, conversion);
            
            // A window is kept only if its midpoint touches some exterior centerline; windows that
            // are not on an exterior wall play no further part.
            var correctedWindows = documentGeometry.CenterLinesWindow.Where(w =>
                documentGeometry.CenterLinesExteriorWalls.Any(cw => cw.Touches(w.PointAtNormalizedLength(0.5))));
            // Item1 replaces the exterior lines, and Item2 holds the window stretches, which are
            // joined into segments for the final window outlines.
            var correctedWindowTuple = RhinoGeometry.SegmentBasedDifference(exteriorLinesWithDoors, correctedWindows);
            exteriorLinesWithDoors = correctedWindowTuple.Item1;
            var windowSegments = Curve.JoinCurves(correctedWindowTuple.Item2);
            
            var allWalls = interiorLinesWithDoors.ThickenCurves(interiorWallWidth).ToList();
            var outerWalls = exteriorLinesWithDoors.ThickenCurves(exteriorWallWidth);
            var outerWallsWithWindows = correctedWindows.ThickenCurves(exteriorWallWidth);
            var outerLayer = new List<Curve>();
            outerLayer.AddRange(outerWalls);
            outerLayer.AddRange(outerWallsWithWindows);
            // Adds a square as wide as an interior wall at every interior centerline endpoint so
            // that wall ends and junctions are covered. It uses the original centerlines rather
            // than the door-split pieces, so door openings get no squares.
            allWalls.AddRange(
                documentGeometry.CenterLinesInteriorWalls.SelectMany(w => w.EndPoints())
                .Select(p => p.ToRectangle(interiorWallWidth, interiorWallWidth))
                );

            // Interior walls are cut back where they overlap the exterior layer and then merged
            // into single outlines.
            var adjustedWalls = allWalls.CreateBooleanDifference(outerLayer)
                .SafeCurveCreateBooleanUnion();

            AddCurvesToDoc(doc, adjustedWalls, "Generated Wall");
            // From here on the exterior layer also holds the interior walls, so the furniture
            // below is cut by every wall and window.
            outerLayer.AddRange(adjustedWalls);

            // Depths are in Yolo units: 600 for kitchens and closets and 900 for the deep kitchen
            // layer, with both kitchen kinds sharing one output layer.
            AddLineBasedFurniture(doc, conversion,
                documentGeometry.CenterLinesInteriorWalls, documentGeometry.CenterLinesExteriorWalls,
                documentGeometry.KitchenLines, interiorWallWidth, exteriorWallWidth, outerLayer, "Generated Kitchen", 600);
            AddLineBasedFurniture(doc, conversion,
                documentGeometry.CenterLinesInteriorWalls, documentGeometry.CenterLinesExteriorWalls,
                documentGeometry.KitchenDeepLines, interiorWallWidth, exteriorWallWidth, outerLayer, "Generated Kitchen", 900);
            AddLineBasedFurniture(doc, conversion,
                documentGeometry.CenterLinesInteriorWalls, documentGeometry.CenterLinesExteriorWalls,
                documentGeometry.ClosetLines, interiorWallWidth, exteriorWallWidth, outerLayer, "Generated Closet", 600);

            // Only plain exterior walls are unioned here; window stretches appear only as window
            // outlines.
            var unitedOuterWalls = outerWalls.SafeCurveCreateBooleanUnion();
            AddCurvesToDoc(doc, unitedOuterWalls, "Generated Wall");

            // Each window gets two outlines on the same layer, one 60 Yolo units thick and one as
            // thick as the exterior wall.
            var exaggeratedWindow = windowSegments.ThickenCurves(conversion.YoloScalarToRhinoScalar(60));
            var divisionWindow = windowSegments.ThickenCurves(exteriorWallWidth);

            AddCurvesToDoc(doc, exaggeratedWindow, "Generated Window");
            AddCurvesToDoc(doc, divisionWindow, "Generated Window");
        }
       
        /// <summary>
        /// For each centerline, yields its pieces after cutting an opening at every door whose
        /// insertion point lies on it. The opening spans the two points where a circle of half the
        /// door width, looked up by furniture type, crosses the line. Example: a line along X from
        /// 0 to 5000 with a 900-wide door at 2000 gives hits at 1550 and 2450. Of the three pieces,
        /// the middle one touches the door point and is dropped. Doors off the line or with an
        /// unknown type are ignored.
        /// </summary>
        IEnumerable<Curve> SplitCenterLinesWithDoors(IEnumerable<Curve> centerLines,
                                        IEnumerable<RhinoObject> doorPoints, Conversion conversion)
        {
            foreach (var centerLine in centerLines)
            {
                var correctDoorDivisionPoints = new List<double>();
                var correctLocations = new List<Point3d>();

                foreach (var doorObject in doorPoints)
                {
                    var door = (InstanceObject)doorObject;
                    var loc = door.InsertionPoint;

                    centerLine.ClosestPoint(loc, out double param);
                    // The distance from the nearest point on the line decides whether the door
                    // sits on this wall.
                    if (Common.AlmostEqualsZero(centerLine.PointAt(param).DistanceTo(loc)))
                    {
                        var type = door.GetFurnitureType();
                        if (Yolo.Settings.Furniture.doorWidths.ContainsKey(type))
                        {
                            var radius = conversion.YoloScalarToRhinoScalar(Yolo.Settings.Furniture.doorWidths[type]) / 2;
                            var circle = new Circle(loc, radius);

                            var intersections = Intersection.CurveCurve(centerLine, circle.ToNurbsCurve(), 0.1, 0.1);
                            if (intersections != null)
                            {
                                for (var i = 0; i < intersections.Count; i++)
                                {
                                    // ParameterA is the parameter on the centerline, the first
                                    // curve passed to CurveCurve.
                                    correctDoorDivisionPoints.Add(intersections[i].ParameterA);
                                }

                                // The location is recorded whenever a result comes back, even one
                                // with zero events, and it later removes any piece that touches
                                // it.
                                correctLocations.Add(loc);
                            }
                        }
                    }
                }

                var splittedCurves = centerLine.SplitIfPossible(correctDoorDivisionPoints).Where(
                    s => correctLocations.All(loc => !s.Touches(loc))
                    );

                foreach (var c in splittedCurves) yield return c;
            }
        }

        /// <summary>
        /// Resolves the layer's attributes once and then adds every curve with them.
        /// </summary>
        private static void AddCurvesToDoc(RhinoDoc doc, IEnumerable<Curve> curves, string layerName)
        {
            AddCurvesToDoc(doc, curves, doc.AttributesFromLayer(layerName));
        }

        private static void AddCurvesToDoc(RhinoDoc doc, IEnumerable<Curve> curves, ObjectAttributes attributes)
        {
            foreach (var c in curves)
            {
                doc.Objects.AddCurve(c, attributes);
            }
        }

        /// <summary>
        /// Breaks each furniture polyline into segments and shifts a segment that meets a wall
        /// centerline by half that wall's width, so the strip starts at the wall face. It then
        /// thickens the segment by depth. Example: with a 300 exterior width, a kitchen segment
        /// touching an exterior centerline moves 150 and is then thickened to 600 Yolo units.
        /// </summary>
        private void AddLineBasedFurniture(RhinoDoc doc, Conversion conversion,
                                            IEnumerable<Curve> centerLinesInteriorWalls,
                                            IEnumerable<Curve> centerLinesExteriorWalls,
                                            IEnumerable<Curve> furnitureLines, double interiorWallWidth,
                                            double exteriorWallWidth, List<Curve> allWalls, string layerName,
                                            long depth)
        {
            var thickened = new List<Curve>();
            foreach (var furnitureLine in furnitureLines)
            {
                var segments = furnitureLine.SafeDuplicateSegments();
                foreach (var segment in segments)
                {
                    var difference = GetAdditionalDepth(segment, centerLinesInteriorWalls, centerLinesExteriorWalls,
                        interiorWallWidth, exteriorWallWidth);
                    if (difference > 0)
                    {
                        // The offset side follows the segment's direction in the XY plane, and
                        // only the first offset result is used.
                        var shifted = segment.Offset(RhinoGeometry.XYPlane, difference,
                            0.01, CurveOffsetCornerStyle.Sharp)[0];

                        thickened.Add(shifted.ThickenNonClosedCurveByOffset(conversion.YoloScalarToRhinoScalar(depth)));
                    }
                    else
                    {
                        thickened.Add(segment.ThickenNonClosedCurveByOffset(conversion.YoloScalarToRhinoScalar(depth)));
                    }
                }
            }
            
            // Overlapping strips are merged at 0.01 tolerance and then cut by allWalls, which at
            // this point holds the exterior walls, windows and interior walls.
            var furniture = Curve.CreateBooleanUnion(thickened, 0.01).CreateBooleanDifference(allWalls);
            AddCurvesToDoc(doc, furniture, layerName);
        }
        
        private double GetAdditionalDepth(Curve segment, IEnumerable<Curve> centerLinesInteriorWalls, 
                                            IEnumerable<Curve> centerLinesExteriorWalls, 
                                            double interiorWallWidth, double exteriorWallWidth)
        {
            // Exterior walls are tested first, so a segment crossing both kinds is shifted by half
            // the exterior width; no hit returns 0, which means no shift.
            if (segment.SegmentBasedIntersectionBool(centerLinesExteriorWalls)) return exteriorWallWidth / 2;
            if (segment.SegmentBasedIntersectionBool(centerLinesInteriorWalls)) return interiorWallWidth / 2;
            
            return 0;
        }
    }
}
