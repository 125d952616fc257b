/*
 * Collects the plan's input geometry from named document layers, clipped to the XY extent of the
 * first polyline on the "Frame" layer. GetGeometry must run first. It sets box and then assigns
 * each property a deferred LINQ query, so the layer reads and box tests happen each time a
 * property is enumerated, using whatever box holds at that moment. Curves pass only if they are
 * polylines lying wholly inside the box. Block instances and text objects are filtered by their
 * bounding box or their insertion point.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using RhinoUtils;
using Yolo;

namespace PlanFinderRhino8.Parsing
{
    class DocumentGeometry 
    {
        /// <summary>
        /// Holds the frame extent, widened by GetGeometry to Z from -1 to 1. Every Where filter
        /// below reads it lazily, so reassigning it changes what the properties yield.
        /// </summary>
        internal Rhino.Geometry.BoundingBox box { get; set; }
        internal IEnumerable<Rhino.Geometry.Curve> CenterLinesInteriorWalls { get; set; }
        internal IEnumerable<Rhino.Geometry.Curve> CenterLinesExteriorWalls { get; set; }
        internal IEnumerable<Rhino.Geometry.Curve> CenterLinesWindow { get; set; }
        internal IEnumerable<Rhino.Geometry.Curve> CenterLinesVirtual { get; set; }
        internal IEnumerable<Rhino.Geometry.Curve> ClosetLines { get; set; }
        internal IEnumerable<Rhino.Geometry.Curve> KitchenLines { get; set; }
        internal IEnumerable<Rhino.Geometry.Curve> KitchenDeepLines { get; set; }
        internal IEnumerable<RhinoObject> DoorPoints { get; set; }
        internal IEnumerable<RhinoObject> FurniturePoints { get; set; }
        internal IEnumerable<TextObject> TextObjects { get; set; }
        internal IEnumerable<TextObject> MetaTexts { get; set; }

        /// <summary>
        /// Only polyline curves are accepted; any other curve on the layer is dropped without
        /// notice.
        /// </summary>
        private bool AllowedInputCurveType(Curve curve)
        {
            return curve.IsPolyline();
        }

        private IEnumerable<Rhino.Geometry.Curve> GetAllowedCurvesLayer(string layerName)
        {
            return  RhinoUtils.DocUtils.GetGeometryByLayer<Curve>(layerName)
                .Where(AllowedInputCurveType);
        }

        private IEnumerable<Rhino.Geometry.Curve> GetAllowedBIMCurves(string layerName)
        {
            // The whole bounding box must be contained, so a curve that crosses the frame edge is
            // excluded rather than clipped.
            return GetAllowedCurvesLayer(layerName)
                .Where(curve => box.Contains(curve.GetBoundingBox(false)));
        }

        internal void GetGeometry()
        {
            // First() throws if the Frame layer has no polyline, and any further frame curves are
            // ignored.
            box = GetAllowedCurvesLayer("Frame").First().GetBoundingBox(false);

            // Example: a frame from (0,0,0) to (12000,9000,0) becomes (0,0,-1)-(12000,9000,1), so
            // only geometry within one unit of Z=0 passes.
            box = new BoundingBox(new Point3d(box.Min.X, box.Min.Y, -1), new Point3d(box.Max.X, box.Max.Y, 1));


            CenterLinesInteriorWalls = GetAllowedBIMCurves("Interior");
            CenterLinesExteriorWalls = GetAllowedBIMCurves("Exterior");
            CenterLinesWindow = GetAllowedBIMCurves("Window");
            CenterLinesVirtual = GetAllowedBIMCurves("Virtual");
            ClosetLines = GetAllowedBIMCurves("Closet");
            KitchenLines = GetAllowedBIMCurves("Kitchen");
            KitchenDeepLines = GetAllowedBIMCurves("Kitchen 900mm");

            // Doors need their whole block bounding box inside the frame, whereas furniture below
            // only needs its insertion point inside.
            DoorPoints = RhinoUtils.DocUtils.GetRhinoObjectsLayerByGeometryType<InstanceReferenceGeometry>("Door")
                .Where(obj => box.Contains(obj.Geometry.GetBoundingBox(false)));

            FurniturePoints =
                RhinoUtils.DocUtils.GetRhinoObjectsLayerByGeometryType<InstanceReferenceGeometry>("Furniture")
                    .Where(obj => box.Contains(((InstanceObject)obj).InsertionPoint));

            TextObjects = RhinoUtils.DocUtils.GetRhinoObjectsLayerByObjectType("Function", ObjectType.Annotation)
                .OfType<TextObject>()
                .Where(obj => box.Contains(obj.Geometry.GetBoundingBox(false)));

            MetaTexts = RhinoUtils.DocUtils.GetRhinoObjectsLayerByObjectType("Meta", ObjectType.Annotation)
                .OfType<TextObject>()
                .Where(obj => box.Contains(obj.Geometry.GetBoundingBox(false)));
        }

        internal IEnumerable<Curve> GetRoomBoundingInteriorWallCurves()
        {
            // Yields the interior wall centerlines first and then the virtual ones, both lazily.
            foreach (var c in CenterLinesInteriorWalls) yield return c;
            foreach (var c in CenterLinesVirtual) yield return c;
        }
        
    }
}
