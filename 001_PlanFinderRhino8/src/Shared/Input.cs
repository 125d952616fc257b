/*
 * Collects the user's input for a plan command interactively in Rhino and writes it into one
 * shared InputUser. The boundary is picked first, because every later step projects onto it or
 * splits it into segments. Facades follow for Rectangular and Concave, then internal walls for
 * Rectangular only. The entrance comes last, as a segment or a point for ParametricPlan and as a
 * point for the others. Segment picking adds the boundary segments to the document as temporary
 * lines, allows only their ids through a custom filter, and deletes them after each attempt.
 * RepickInput reruns a single step chosen by feedback from the plan window.
 */
using RhinoUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using Utils;
using WPF.InputFeedback;
using Polyline = Rhino.Geometry.Polyline;

#pragma warning disable IDE1006 // Naming Styles

namespace PlanFinderRhino8.Shared;

public class Input
{
     public InputUser InputUser { get; set; }

     public Input(InputUser inputUser)
     {
          InputUser = inputUser;
     }

     /// <summary>
     /// Returns false as soon as any step fails or is cancelled; values already written to
     /// InputUser by earlier steps stay there.
     /// </summary>
     public bool FetchInput(CommandType commandType)
     {
          var ok = FetchBoundary(commandType);
          if (!ok)
          {
               return false;
          }
          if (commandType == CommandType.Rectangular || commandType == CommandType.Concave)
          {
               var lines = FetchLinesBoundary(out ok, true, "Select the parts of the apartment boundary which are facade", false);
               if (!ok) return false;
               InputUser.Facades = lines;
          }
          if (commandType == CommandType.Rectangular)
          {
               ok = FetchInternalWalls();
               if (!ok) return false;
          }
          ok = commandType == CommandType.ParametricPlan ? FetchEntranceGeometry() : FetchEntrancePoint();
          if (!ok) return false;
          return true;
     }

     /// <summary>
     /// The stored entrance is the picked point projected onto the boundary, not the clicked
     /// location itself.
     /// </summary>
     private bool FetchEntrancePoint()
     {
          var getPoint = new Rhino.Input.Custom.GetPoint();
          getPoint.SetCommandPrompt("Set location entrance");
          getPoint.DynamicDraw += GetPoint_DynamicDraw;
          getPoint.Get();
          if (getPoint.CommandResult() != Rhino.Commands.Result.Success)
          {
               return false;
          }
          var point = getPoint.Point();
          ProjectPointToBoundary(point);
          return true;
     }

     /// <summary>
     /// Runs on every mouse move during the pick and previews the projection: a line from the
     /// cursor to the closest boundary point, plus that point.
     /// </summary>
     private void GetPoint_DynamicDraw(object sender, Rhino.Input.Custom.GetPointDrawEventArgs e)
     {
          var point = e.CurrentPoint;
          var closestInBoundary = InputUser.Boundary.ClosestPoint(point);
          var line = new Rhino.Geometry.Line(point, closestInBoundary);
          e.Display.DrawLine(line, System.Drawing.Color.Black);
          e.Display.DrawPoint(closestInBoundary, System.Drawing.Color.Black);
     }

     /// <summary>
     /// ClosestPoint yields the curve parameter of the nearest boundary point, and PointAt turns it
     /// back into a location. For example, a click at (5,-2) next to a boundary edge from (0,0) to
     /// (10,0) gives an entrance at (5,0).
     /// </summary>
     private void ProjectPointToBoundary(Rhino.Geometry.Point3d point)
     {
          InputUser.Boundary.ClosestPoint(point, out double param);
          InputUser.Entrance = InputUser.Boundary.PointAt(param);
     }

     /// <summary>
     /// Accepts 1 to 100 curves and returns true even when none of them is added. A get result
     /// other than Object also returns true with no walls.
     /// </summary>
     private bool FetchInternalWalls()
     {
          var getObject = new Rhino.Input.Custom.GetObject();
          getObject.SetCommandPrompt("Select internal walls");
          getObject.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
          getObject.DisablePreSelect();
          var getResult = getObject.GetMultiple(1, 100);
          if (getObject.CommandResult() != Rhino.Commands.Result.Success)
          {
               return false;
          }
          if (getResult == Rhino.Input.GetResult.Object)
          {
               foreach (var rhObject in getObject.Objects())
               {
                    var curve = rhObject.Curve();
                    // The distances to the boundary at the start, 30%, 70% and end of the curve
                    // are summed, so the sum exceeds the tolerance as soon as any one sample lies
                    // off the boundary. A curve lying wholly along the boundary is skipped without
                    // any message.
                    var distance = InputUser.Boundary.CPDistance(curve.PointAtStart)
                           + InputUser.Boundary.CPDistance(curve.PointAtNormalizedLength(0.3))
                           + InputUser.Boundary.CPDistance(curve.PointAtNormalizedLength(0.7))
                           + InputUser.Boundary.CPDistance(curve.PointAtEnd);
                    if (distance > Common.tolerance)
                    {
                         if (curve.IsAxisAligned())
                         {
                              InputUser.InternalWalls.Add(rhObject.Curve());
                         }
                         else
                         {
                              Rhino.RhinoApp.WriteLine("Didn't add internal wall because it wasn't axis aligned");
                         }
                    }

               }
          }
          return true;
     }

     /// <summary>
     /// Repeats the pick until a curve or point is chosen; only a failed or cancelled command
     /// leaves the loop with false.
     /// </summary>
     private bool FetchEntranceGeometry()
     {
          var getObject = new Rhino.Input.Custom.GetObject();
          getObject.SetCommandPrompt("Select entrance by segment of the boundary, or a point");
          getObject.DisablePreSelect();
          var geometryFilter = new Rhino.Input.Custom.GetObjectGeometryFilter(EntranceFilter);
          getObject.SetCustomGeometryFilter(geometryFilter);
          Rhino.Input.GetResult getResult;
          while (true)
          {
               ExplodeBoundaryAndAddLinesForPicking();
               getResult = getObject.Get();
               // The temporary segment lines are added before and deleted after each pick,
               // including a cancelled one, so they never stay in the document.
               Rhino.RhinoDoc.ActiveDoc.Objects.Delete(this.InputUser.ExplodedFacadeGuidsSet, true);
               if (getObject.CommandResult() != Rhino.Commands.Result.Success)
               {
                    return false;
               }
               if (getResult == Rhino.Input.GetResult.Object)
               {
                    var rhObject = getObject.Object(0);
                    var curve = rhObject.Curve();
                    // A curve is checked first, so a picked boundary segment becomes the single
                    // entrance curve; otherwise a picked point is projected onto the boundary.
                    if (curve != null)
                    {
                         InputUser.EntranceCurves = [curve];
                         break;
                    }
                    var point = rhObject.Point();
                    if (point != null)
                    {
                         var location = point.Location;
                         ProjectPointToBoundary(location);
                         break;
                    }
               }
          }
          Rhino.RhinoDoc.ActiveDoc.Objects.UnselectAll(true);
          Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
          return true;
     }

     /// <summary>
     /// Returns the picked curves with ok true, or an empty list with ok false on cancel. With
     /// multiple, up to as many curves as the boundary has segments may be picked, otherwise one.
     /// When entrance is true, EntrancePointSet is cleared so the entrance is taken from these
     /// lines.
     /// </summary>
     private List<Rhino.Geometry.Curve> FetchLinesBoundary(out bool ok, bool multiple, string prompt, bool entrance)
     {
          var getObject = new Rhino.Input.Custom.GetObject();
          getObject.SetCommandPrompt(prompt);
          getObject.DisablePreSelect();
          var geometryFilter = new Rhino.Input.Custom.GetObjectGeometryFilter(FacadeFilter);
          getObject.SetCustomGeometryFilter(geometryFilter);
          List<Rhino.Geometry.Curve> walls = [];
          Rhino.Input.GetResult getResult;
          do
          {
               ExplodeBoundaryAndAddLinesForPicking();
               getResult = getObject.GetMultiple(1, multiple ? InputUser.Boundary.DuplicateSegments().Length : 1);
               // Deletes the temporary lines after every attempt; the next attempt adds them
               // again. ExplodedFacadeGuidsSet keeps the ids of deleted lines too.
               Rhino.RhinoDoc.ActiveDoc.Objects.Delete(this.InputUser.ExplodedFacadeGuidsSet, true);
               if (getObject.CommandResult() != Rhino.Commands.Result.Success)
               {
                    ok = false;
                    return walls;
               }
          } while (getResult != Rhino.Input.GetResult.Object);
          foreach (var rhObject in getObject.Objects())
          {
               walls.Add(rhObject.Curve());
          }
          ok = true;
          Rhino.RhinoDoc.ActiveDoc.Objects.UnselectAll(true);
          Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
          if (entrance)
          {
               this.InputUser.EntrancePointSet = false;
          }
          return walls;
     }

     /// <summary>
     /// Lets through only the temporary segment lines added by
     /// ExplodeBoundaryAndAddLinesForPicking.
     /// </summary>
     private bool FacadeFilter(Rhino.DocObjects.RhinoObject rhObject, Rhino.Geometry.GeometryBase geometry, Rhino.Geometry.ComponentIndex componentIndex)
     {
          return InputUser.ExplodedFacadeGuidsSet.Contains(rhObject.Id);
     }

     /// <summary>
     /// Also accepts any point object in the document, so the entrance may be given by a point as
     /// well as a segment.
     /// </summary>
     private bool EntranceFilter(Rhino.DocObjects.RhinoObject rhObject, Rhino.Geometry.GeometryBase geometry, Rhino.Geometry.ComponentIndex componentIndex)
     {
          return FacadeFilter(rhObject, geometry, componentIndex) || geometry.ObjectType == Rhino.DocObjects.ObjectType.Point;
     }

     /// <summary>
     /// Each segment is added as a straight line between its end points, which matches the boundary
     /// because FetchBoundary made it straight-edged. Every call adds new objects with new ids to
     /// the set.
     /// </summary>
     private void ExplodeBoundaryAndAddLinesForPicking()
     {
          foreach (Rhino.Geometry.Curve segment in InputUser.Boundary.DuplicateSegments())
          {
               this.InputUser.ExplodedFacadeGuidsSet.Add(Rhino.RhinoDoc.ActiveDoc.Objects.AddLine(segment.PointAtStart, segment.PointAtEnd));
          }
     }

     /// <summary>
     /// Only closed curves can be picked. Validation restricts the boundary to the plan area for
     /// Concave and Rectangular, and checks containing layers for Concave only. On failure the
     /// message is printed and false is returned, although the boundary is still replaced by its
     /// straight-edged form.
     /// </summary>
     private bool FetchBoundary(CommandType commandType)
     {
          var getObject = new Rhino.Input.Custom.GetObject();
          getObject.SetCommandPrompt("Select the outer boundary of the apartment as closed polyline");
          getObject.GeometryAttributeFilter = Rhino.Input.Custom.GeometryAttributeFilter.ClosedCurve;
          getObject.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
          var getResult = getObject.Get();
          if (getObject.CommandResult() != Rhino.Commands.Result.Success)
          {
               return false;
          }
          if (getResult == Rhino.Input.GetResult.Object)
          {
               InputUser.Boundary = getObject.Object(0).Curve();
          }
          if (getObject.CommandResult() != Rhino.Commands.Result.Success)
          {
               return false;
          }
          var onlyPlanArea = commandType == CommandType.Concave || commandType == CommandType.Rectangular;
          var containingLayers = commandType == CommandType.Concave;
          var (ok, message) = InputUser.ValidateBoundary(onlyPlanArea, containingLayers);
          if (!ok)
          {
               Rhino.RhinoApp.WriteLine(message);
          }
          InputUser.Boundary = InputUser.Boundary.ToStraightEdged();
          return ok;
     }

     /// <summary>
     /// Other feedback combinations do nothing. A cancelled repick leaves the previous values in
     /// InputUser unchanged.
     /// </summary>
     public void RepickInput(InputFeedback inputFeedback)
     {
          if (inputFeedback.InputEntityType == InputEntityType.EntrancePoint)
          {
               if (inputFeedback.InputGeometryType == InputGeometryType.Point)
               {
                    FetchEntrancePoint();
               }
               else if (inputFeedback.InputGeometryType == InputGeometryType.Lines)
               {
                    var walls = FetchLinesBoundary(out bool ok, true, "Select the parts of the apartment boundary on which the entrance door may lie", true);
                    if (ok) InputUser.EntranceCurves = walls;
               }
          }
          else if (inputFeedback.InputEntityType == InputEntityType.Facade)
          {
               var walls = FetchLinesBoundary(out bool ok, true, "Select the part of the apartment boundary where a facade could be placed", false);
               if (ok) InputUser.Facades = walls;
          }
     }
}
