/*
 * Converts the raw Rhino geometry held in a DocumentGeometry into plan-library types through a
 * shared Conversion instance. Wall, window, virtual, kitchen and closet curves become polylines,
 * and exterior wall curves are joined into closed polygons. Door and furniture block instances
 * become BlockInstance values, and text objects become labels. Convert must run before
 * SetCustomBlockDefinitions, because the latter enumerates FurniturePoints. Custom definitions are
 * built by looking each block name up in the active Rhino document and reducing its geometry to
 * polylines.
 */
using Geometry;
using Rhino.DocObjects;
using Rhino.Geometry;
using RhinoUtils;
using System.Collections.Generic;
using System.Linq;
using Yolo.Furnishing.Entities.Block;
using Yolo.PlanLibrary;

#pragma warning disable IDE1006 // Naming Styles

namespace PlanFinderRhino8.Parsing;

internal class ConvertedDocumentGeometry
{
     internal DocumentGeometry DocumentGeometry { get; set; }
     internal Conversion Conversion { get; set; }
     internal IEnumerable<PFPolyline> CenterLinesInteriorWalls { get; set; }
     internal IEnumerable<PFPolygon> PolygonsExteriorWalls { get; set; }
     internal IEnumerable<PFPolyline> CenterLinesWindow { get; set; }
     internal IEnumerable<PFPolyline> CenterLinesVirtual { get; set; }
     internal IEnumerable<PFPolyline> ClosetLines { get; set; }
     internal IEnumerable<PFPolyline> KitchenLines { get; set; }
     internal IEnumerable<PFPolyline> KitchenDeepLines { get; set; }
     internal IEnumerable<BlockInstance> InteriorDoorPoints { get; set; }
     internal IEnumerable<BlockInstance> ExteriorDoorPoints { get; set; }
     internal IEnumerable<BlockInstance> FurniturePoints { get; set; }
     internal IEnumerable<TextLabel> RoomLabels { get; set; }
     internal IEnumerable<TextLabel> MetaLabels { get; set; }
     internal IEnumerable<BlockDefinition> CustomBlockDefinitions { get; set; }

     /// <summary>
     /// Bundles the seven line and polygon collections into one array, relying on IEnumerable
     /// covariance to view them as PFMultiPoint sequences; every entry is null until Convert has
     /// run.
     /// </summary>
     internal IEnumerable<PFMultiPoint>[] MultiPointCollections() =>
     [
          CenterLinesInteriorWalls,
          CenterLinesVirtual,
          CenterLinesWindow,
          PolygonsExteriorWalls,
          KitchenLines,
          KitchenDeepLines,
          ClosetLines
     ];

     /// <summary>
     /// Only stores its inputs; no conversion happens until Convert is called.
     /// </summary>
     public ConvertedDocumentGeometry(DocumentGeometry documentGeometry, Conversion conversion)
     {
          DocumentGeometry = documentGeometry;
          Conversion = conversion;
     }

     /// <summary>
     /// The Select and Where results are deferred LINQ sequences, so every enumeration of a
     /// property repeats its conversion against the current DocumentGeometry.
     /// </summary>
     public void Convert()
     {
          CenterLinesInteriorWalls = DocumentGeometry.CenterLinesInteriorWalls.Select(w => Conversion.CurveToPolyline(w));
          // JoinCurves merges exterior wall pieces that meet end to end, and open results are
          // dropped, so an exterior wall chain that does not close into a loop yields no polygon
          // at all.
          PolygonsExteriorWalls = Curve.JoinCurves(DocumentGeometry.CenterLinesExteriorWalls).Where(c => c.IsClosed).Select(w => Conversion.CurveToPolygon(w));
          CenterLinesWindow = DocumentGeometry.CenterLinesWindow.Select(w => Conversion.CurveToPolyline(w));
          CenterLinesVirtual = DocumentGeometry.CenterLinesVirtual.Select(w => Conversion.CurveToPolyline(w));
          KitchenLines = DocumentGeometry.KitchenLines.Select(w => Conversion.CurveToPolyline(w));
          KitchenDeepLines = DocumentGeometry.KitchenDeepLines.Select(w => Conversion.CurveToPolyline(w));
          ClosetLines = DocumentGeometry.ClosetLines.Select(w => Conversion.CurveToPolyline(w));
          // A door counts as interior when its insertion point touches none of the exterior
          // polygons; with no exterior polygons, All over an empty sequence is true, so every door
          // is interior.
          InteriorDoorPoints = DocumentGeometry
               .DoorPoints
               .Select(d => Conversion.RhinoBlockInstanceToBlockInstance(d))
               .Where(p => PolygonsExteriorWalls.All(polygon => !polygon.Touches(p.Transform.Translation)));
          // Exterior doors are chosen by block name alone, independently of the polygon test
          // above, so a "DoorEntrance" instance that touches no exterior polygon appears in both
          // door sequences.
          ExteriorDoorPoints = DocumentGeometry
               .DoorPoints
               .Select(d => Conversion.RhinoBlockInstanceToBlockInstance(d))
               .Where(p => p.Identifier.Name == "DoorEntrance");
          FurniturePoints = DocumentGeometry.FurniturePoints.Select(d => Conversion.RhinoBlockInstanceToBlockInstance(d));
          RoomLabels = DocumentGeometry.TextObjects.Select(t => Conversion.TextObjectToTextLabel(t));
          MetaLabels = DocumentGeometry.MetaTexts.Select(t => Conversion.TextObjectToTextLabel(t));
     }

     /// <summary>
     /// Must run after Convert, since it enumerates FurniturePoints. Each furniture instance with a
     /// qualifying name adds its own definition, so two instances of the same block give two
     /// entries.
     /// </summary>
     internal void SetCustomBlockDefinitions()
     {
          var customBlockDefinitions = new List<BlockDefinition>();
          foreach (var furniturePoint in FurniturePoints)
          {
               // Only names for which PlanFinderBlockName returns false get a custom definition.
               if (!furniturePoint.Identifier.Name.PlanFinderBlockName())
               {
                    var customBlockDefinition = CreateCustomBlockDefinition(furniturePoint.Identifier.Name, out bool ok);
                    if (ok) customBlockDefinitions.Add(customBlockDefinition);
               }
          }
          CustomBlockDefinitions = customBlockDefinitions;
     }

     /// <summary>
     /// Sets ok to false and returns null when the active document has no block definition with
     /// that name. Flatness is judged from one bounding box around all of the block's objects.
     /// </summary>
     private BlockDefinition CreateCustomBlockDefinition(string blockName, out bool ok)
     {
          ok = true;
          var instanceDefinition = Rhino.RhinoDoc.ActiveDoc.InstanceDefinitions.Find(blockName);
          if (instanceDefinition == null)
          {
               ok = false;
               return null;
          }
          var geometries = instanceDefinition.GetObjects().Select(r => r.Geometry);
          var flat = RhinoGeometry.CreateBoundingBox(geometries).IsFlat();
          var representation = CreateCustomBlockRepresentation(geometries, flat);
          return new BlockDefinition(new BlockIdentifier(blockName, true, flat), representation);
     }

     /// <summary>
     /// A flat block keeps only its curves that are polylines; other curves are dropped. A non-flat
     /// block is reduced to mesh outlines on the XY plane plus the edge curves of its extrusions
     /// and breps. Any other geometry type contributes nothing.
     /// </summary>
     private IEnumerable<PFPolyline> CreateCustomBlockRepresentation(IEnumerable<GeometryBase> geometries, bool flat)
     {
          if (flat)
          {
               return
                    geometries
                    .FilterByGeometryType<Curve>()
                    .Where(curve => curve.IsPolyline())
                    .Select(curve => Conversion.CurveToPolyline(curve));
          }

          List<Polyline> polylines = [];

          var meshes = geometries.FilterByGeometryType<Mesh>();
          polylines.AddRange(meshes.Select(mesh => mesh.GetOutlines(RhinoGeometry.XYPlane)).SelectMany(p => p));

          var extrusions = geometries.FilterByGeometryType<Extrusion>();
          // Extrusions are first turned into breps so their edges can be read the same way as the
          // breps below.
          polylines.AddRange(extrusions.SelectMany(extrusion => extrusion.ToBrep().DuplicateEdgeCurves().Select(p => RhinoGeometry.ToPolyline(p))));

          var breps = geometries.FilterByGeometryType<Brep>();
          polylines.AddRange(breps.SelectMany(brep => brep.DuplicateEdgeCurves().Select(p => RhinoGeometry.ToPolyline(p))));

          return polylines.Select(curve => Conversion.PolylineToPolyline(curve));
     }
}
