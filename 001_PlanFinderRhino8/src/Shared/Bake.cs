/*
 * Bakes a Plan into a Rhino document. It first ensures the PlanFinder layer tree and the 2D or 3D
 * block definitions exist, then builds a 2D or 3D Rhino representation of the plan. From that it
 * adds geometry, furniture block instances and text annotations to the object table. The id of
 * every added object is collected so the whole bake can optionally become one group before the
 * views are redrawn. The Add helpers are lazy iterators, so nothing is added until AddRange
 * enumerates them in Run.
 */
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using RhinoUtils;
using System;
using System.Collections.Generic;
using Yolo.Entities;
using Yolo.Furnishing;
using static Yolo.Settings.CustomSettingsPresenter;
using Rhino.DocObjects;
using System.Linq;
using Rhino.DocObjects.Tables;

namespace PlanFinderRhino8.Shared
{
    public static class Bake
    {
        public static void Run(Plan plan, Conversion c, RhinoDoc doc, bool bake3D)
        {
            AddLayers(doc);

            // Definitions must exist before AddBlocks looks them up by index, and the "2D"/"3D"
            // key passed here has to match the type string AddBlocks derives from its flat flag.
            Block.AddBlockDefinitions(doc, bake3D ? "3D" : "2D", c.UnitSystem);

            var objectTable = doc.Objects;

            var ids = new List<Guid>();

            // The 2D branch also bakes window frames, hatches and closet contents, which the 3D
            // branch leaves out.
            if (!bake3D)
            {
                var plan2d = new RhinoPlan2D(plan, plan.Drawing, c, doc);

                ids.AddRange(AddGeometries(objectTable, plan2d.InteriorWalls));
                ids.AddRange(AddGeometries(objectTable, plan2d.ExteriorWalls));
                ids.AddRange(AddGeometries(objectTable, plan2d.Glass));
                ids.AddRange(AddGeometries(objectTable, plan2d.WindowFrames));
                ids.AddRange(AddGeometries(objectTable, plan2d.Hatches));
                // Only the polygon furniture is gated here; doors placed as blocks are filtered
                // separately inside AddBlocks.
                if (CustomSettings.BakeFurniture)
                {
                    ids.AddRange(AddGeometries(objectTable, plan2d.FurniturePolygons));
                    ids.AddRange(AddGeometries(objectTable, plan2d.ClosetContents));
                }

                ids.AddRange(AddBlocks(doc, plan2d.FurniturePoints, true));
                ids.AddRange(AddAnnotations(objectTable, plan2d.Annotations, c.UnitSystem, doc));
            }
            else
            {
                var plan3d = new RhinoPlan3D(plan, plan.Drawing, c, doc);

                ids.AddRange(AddGeometries(objectTable, plan3d.InteriorWalls));
                ids.AddRange(AddGeometries(objectTable, plan3d.ExteriorWalls));
                ids.AddRange(AddGeometries(objectTable, plan3d.Glass));
                if (CustomSettings.BakeFurniture)
                {
                    ids.AddRange(AddGeometries(objectTable, plan3d.FurniturePolygons));
                }

                ids.AddRange(AddBlocks(doc, plan3d.FurniturePoints, false));
                ids.AddRange(AddAnnotations(objectTable, plan3d.Annotations, c.UnitSystem, doc));
            }

            // The group is built from every collected id, including text annotations and block
            // instances.
            if (CustomSettings.BakeRevitAssetAsGroup)
            {
                doc.Groups.Add(ids);
            }

            doc.Views.Redraw();
        }

        /// <summary>
        /// Places one block instance per furniture tuple, using Item2 as the furniture type, Item3
        /// as the block identifier, Item4 as the placement transform and Item5 as the object
        /// attributes. Doors are always placed, while other furniture is placed only when
        /// BakeFurniture is on. When no matching definition is found, a warning is printed and
        /// nothing is yielded, so the id list holds only instances that were actually added.
        /// </summary>
        private static IEnumerable<Guid> AddBlocks(RhinoDoc doc, List<Tuple<Point3d, FurnitureType, Yolo.Furnishing.Entities.Block.BlockIdentifier, Transform, ObjectAttributes>> furniturePoints, bool flat)
        {
            var type = flat ? "2D" : "3D";

            foreach (var furniturePoint in furniturePoints)
            {
                if (Yolo.Settings.Furniture.doors.Contains(furniturePoint.Item2) || CustomSettings.BakeFurniture)
                {
                    int index = Block.FindBlockDefinitionIndex
                        (doc, furniturePoint.Item2, furniturePoint.Item3, type, out bool found);

                    if (found)
                    {
                        var id = doc.Objects.AddInstanceObject(index, furniturePoint.Item4, furniturePoint.Item5);
                        yield return id;
                    }
                    else
                    {
                        Feedback.GiveWarning(
                            "Could not add the following block: "
                            + furniturePoint.Item3.Name + " in " + type +
                            ". Try adding the block to the required dimensions or rebuilding a library");
                    }
                }
            }
        }

        private static IEnumerable<Guid> AddAnnotations(ObjectTable ot, List<Tuple<Point3d, string, ObjectAttributes>> annotations, UnitSystem unitSystem, RhinoDoc doc)
        {
            var dimScale = doc.DimStyles.Current?.DimensionScale ?? 1.0;
            // Height is 100 divided by the unit scale factor and by the current dimension scale,
            // which falls back to 1.0 when there is no current style; for example, a factor of 10
            // and a dimension scale of 2 give 100 / 10 / 2 = 5.
            var textHeight = 100 / Settings.rhinoScaleFactors[unitSystem] / dimScale;

            foreach (var annotation in annotations)
            {
                // The active construction plane is copied for each annotation, so the text takes
                // that plane's orientation while only its origin moves to the annotation point.
                var plane = doc.Views.ActiveView.ActiveViewport.ConstructionPlane();
                plane.Origin = annotation.Item1;
                yield return ot.AddText(annotation.Item2, plane, textHeight, "Arial", false, false, annotation.Item3);
            }
        }

        /// <summary>
        /// Generic over the geometry type so wall, glass, hatch and furniture lists of different
        /// geometry classes share one loop, each item being added with its own attributes.
        /// </summary>
        private static IEnumerable<Guid> AddGeometries<T>(ObjectTable ot, IEnumerable<Tuple<T, ObjectAttributes>> curves)
            where T : GeometryBase
        {
            foreach (var curve in curves)
            {
                yield return ot.Add(curve.Item1, curve.Item2);
            }
        }

        private static void AddLayers(RhinoDoc doc)
        {
            var parentLayer = new Rhino.DocObjects.Layer() { Name = "PlanFinder" };
            doc.Layers.Add(parentLayer);

            // The parent is read back from the layer table by name so that its Id can serve as the
            // ParentLayerId of each child layer.
            var parent = doc.Layers.FindName(parentLayer.Name);

            var gray = System.Drawing.Color.FromArgb(80, 80, 80);
            var lightGray = System.Drawing.Color.FromArgb(50, 50, 50);
            var black = System.Drawing.Color.Black;

            AddLayer("PF_Walls", doc, parent, black, true);
            AddLayer("PF_Doors", doc, parent, black, true);
            AddLayer("PF_Glass", doc, parent, black, true);
            AddLayer("PF_WindowFrames", doc, parent, black, true);
            AddLayer("PF_Hatches", doc, parent, lightGray, true);
            AddLayer("PF_Furniture", doc, parent, gray, true);
            // Annotations are the only layer created hidden.
            AddLayer("PF_Annotations", doc, parent, lightGray, false);
        }

        /// <summary>
        /// Builds a child layer under the given parent with the given name, colour and visibility,
        /// then adds it to the document's layer table.
        /// </summary>
        private static void AddLayer(string name, RhinoDoc doc, Rhino.DocObjects.Layer parentLayer, System.Drawing.Color color, bool visible)
        {
            var l = new Rhino.DocObjects.Layer();
            l.ParentLayerId = parentLayer.Id;
            l.Name = name;
            l.Color = color;
            l.IsVisible = visible;

            doc.Layers.Add(l);
        }
    }
}
