// Plain stand-in for Rhino 8's RhinoCommon (not the real program): .3dm files read and written
// through the NuGet package Rhino3dm, by way of .NET streams so that MONO_IOMAP maps the paths.
extern alias R3dm;
using Rhino.DocObjects;
using Rhino.Geometry;
using R = R3dm::Rhino;

namespace Rhino
{
    static class File3dmIO
    {
        internal static void Read(RhinoDoc doc, string path, bool takeUnits)
        {
            var file = R.FileIO.File3dm.FromByteArray(File.ReadAllBytes(path)) ?? throw new IOException($"{path} is not a .3dm file");
            if (takeUnits)
                doc.ModelUnitSystem = (UnitSystem)(int)file.Settings.ModelUnitSystem;
            var layers = new Dictionary<int, int>();
            var layerIds = new Dictionary<Guid, Guid>();
            foreach (var layer in file.AllLayers)
            {
                var index = doc.Layers.FindName(layer.Name)?.Index ?? doc.Layers.Add(new Layer
                {
                    Name = layer.Name, Color = layer.Color, IsVisible = layer.IsVisible,
                    ParentLayerId = layerIds.TryGetValue(layer.ParentLayerId, out var parent) ? parent : Guid.Empty
                });
                layers[layer.Index] = index;
                layerIds[layer.Id] = doc.Layers[index].Id;
            }
            // Only the object's name and layer are carried over, with unknown layers falling back
            // to index 0; colors and other attributes in the file are not read, unlike a real
            // Rhino import.
            ObjectAttributes Attributes(R.DocObjects.ObjectAttributes a) =>
                new() { Name = a.Name, LayerIndex = layers.TryGetValue(a.LayerIndex, out var i) ? i : 0 };

            var fileObjects = file.Objects.ToDictionary(o => o.Id);
            var definitions = new Dictionary<Guid, Guid>();
            var inDefinitions = new HashSet<Guid>();
            foreach (var definition in file.AllInstanceDefinitions)
            {
                var members = definition.GetObjectIds().Where(fileObjects.ContainsKey).Select(id => fileObjects[id]).ToList();
                inDefinitions.UnionWith(members.Select(m => m.Id));
                var converted = members.Select(m => (geometry: FromFile(m.Geometry, definitions), m.Attributes)).Where(m => m.geometry != null).ToList();
                var index = doc.InstanceDefinitions.Add(definition.Name, definition.Description, Point3d.Origin,
                    converted.Select(m => m.geometry), converted.Select(m => Attributes(m.Attributes)));
                if (index >= 0)
                    definitions[definition.Id] = doc.InstanceDefinitions[index].Id;
            }
            foreach (var obj in file.Objects.Where(o => !inDefinitions.Contains(o.Id)))
            {
                var geometry = FromFile(obj.Geometry, definitions);
                // Objects whose geometry has no case in FromFile are skipped without notice, where
                // Rhino would read every object in the file.
                if (geometry != null)
                    doc.Objects.Add(geometry, Attributes(obj.Attributes));
            }
        }

        internal static void Write(RhinoDoc doc, string path)
        {
            var file = new R.FileIO.File3dm();
            file.Settings.ModelUnitSystem = (R.UnitSystem)(int)doc.ModelUnitSystem;
            foreach (var layer in doc.Layers)
                file.AllLayers.Add(new R.DocObjects.Layer { Name = layer.Name, Color = layer.Color, IsVisible = layer.IsVisible, Id = layer.Id, ParentLayerId = layer.ParentLayerId });
            R.DocObjects.ObjectAttributes Attributes(ObjectAttributes a) => new() { Name = a.Name, LayerIndex = a.LayerIndex };

            var definitions = new Dictionary<Guid, Guid>();
            foreach (var definition in doc.InstanceDefinitions)
            {
                var members = definition.GetObjects().Select(o => (geometry: ToFile(o.Geometry, definitions), o.Attributes)).Where(m => m.geometry != null).ToList();
                var index = file.AllInstanceDefinitions.Add(definition.Name, definition.Description ?? "", R.Geometry.Point3d.Origin,
                    members.Select(m => m.geometry), members.Select(m => Attributes(m.Attributes)));
                definitions[definition.Id] = file.AllInstanceDefinitions.ElementAt(index).Id;
            }
            foreach (var obj in doc.Objects)
            {
                var geometry = ToFile(obj.Geometry, definitions);
                if (obj.Geometry is Hatch hatch)
                    file.Objects.AddHatch(R.Geometry.Hatch.Create(R.Geometry.Plane.WorldXY, (R.Geometry.Curve)ToFile(hatch.Boundary, definitions), [], 0, 0, 1),
                        Attributes(obj.Attributes));
                else if (obj.Geometry is TextEntity text)
                    file.Objects.AddText(text.PlainText, new R.Geometry.Plane(ToFile(text.Plane.Origin), R.Geometry.Vector3d.ZAxis), text.TextHeight,
                        "Arial", false, false, Attributes(obj.Attributes));
                else if (geometry != null)
                    file.Objects.Add(geometry, Attributes(obj.Attributes));
            }
            File.WriteAllBytes(path, file.ToByteArray());
        }

        static GeometryBase FromFile(R.Geometry.GeometryBase geometry, Dictionary<Guid, Guid> definitions) => geometry switch
        {
            R.Geometry.Curve curve => FromFile(curve),
            R.Geometry.Point point => new Geometry.Point(FromFile(point.Location)),
            R.Geometry.TextEntity text => new TextEntity
            {
                PlainText = text.PlainText, TextHeight = text.TextHeight,
                Plane = new Plane(FromFile(text.Plane.Origin), new(1, 0, 0), new(0, 1, 0))
            },
            R.Geometry.InstanceReferenceGeometry reference when definitions.ContainsKey(reference.ParentIdefId) =>
                new InstanceReferenceGeometry(definitions[reference.ParentIdefId], FromFile(reference.Xform)),
            R.Geometry.Mesh mesh => FromFile(mesh),
            R.Geometry.Extrusion extrusion => Extrusion.Create(FromFile(extrusion.Profile3d(0, 0)), extrusion.PathStart.DistanceTo(extrusion.PathEnd), true),
            R.Geometry.Hatch hatch => Hatch.Create(FromFile(hatch.Get3dCurves(true)[0]), 0, 0, 1, 0)[0],
            R.Geometry.Brep brep => new Brep { Edges = brep.Edges.Select(e => FromFile(e)).ToList(), Source = brep },
            _ => null
        };

        static R.Geometry.GeometryBase ToFile(GeometryBase geometry, Dictionary<Guid, Guid> definitions) => geometry switch
        {
            NurbsCurve circle => new R.Geometry.ArcCurve(new R.Geometry.Circle(ToFile(circle.Circle.Center), circle.Circle.Radius)),
            Curve curve => new R.Geometry.PolylineCurve(curve.points.Select(ToFile)),
            Geometry.Point point => new R.Geometry.Point(ToFile(point.Location)),
            InstanceReferenceGeometry reference when definitions.ContainsKey(reference.ParentIdefId) =>
                new R.Geometry.InstanceReferenceGeometry(definitions[reference.ParentIdefId], ToFile(reference.Xform)),
            Mesh mesh => ToFile(mesh),
            Extrusion extrusion => R.Geometry.Extrusion.Create((R.Geometry.Curve)ToFile(extrusion.Profile, definitions), extrusion.Height, true),
            Brep brep => brep.Source as R.Geometry.Brep,
            _ => null
        };

        static Curve FromFile(R.Geometry.Curve curve)
        {
            if (curve.TryGetPolyline(out var polyline))
                return new PolylineCurve(polyline.Select(FromFile));
            if (curve is R.Geometry.LineCurve line)
                return new LineCurve(FromFile(line.PointAtStart), FromFile(line.PointAtEnd));
            if (curve.TryGetCircle(out var circle))
                return new Circle(FromFile(circle.Center), circle.Radius).ToNurbsCurve();
            // Other curves are followed at 64 points.
            return new PolylineCurve(Enumerable.Range(0, 65).Select(i => FromFile(curve.PointAt(curve.Domain.ParameterAt(i / 64.0)))));
        }

        static Mesh FromFile(R.Geometry.Mesh mesh)
        {
            var result = new Mesh();
            foreach (var v in mesh.Vertices)
                result.Vertices.Add(v.X, v.Y, v.Z);
            foreach (var f in mesh.Faces)
                result.Faces.Add(f.IsQuad ? [f.A, f.B, f.C, f.D] : [f.A, f.B, f.C]);
            return result;
        }

        static R.Geometry.Mesh ToFile(Mesh mesh)
        {
            var result = new R.Geometry.Mesh();
            foreach (var v in mesh.Vertices)
                result.Vertices.Add(v.X, v.Y, v.Z);
            foreach (var f in mesh.Faces)
                if (f.Length == 4) result.Faces.AddFace(f[0], f[1], f[2], f[3]);
                else result.Faces.AddFace(f[0], f[1], f[2]);
            return result;
        }

        static Point3d FromFile(R.Geometry.Point3d p) => new(p.X, p.Y, p.Z);

        static R.Geometry.Point3d ToFile(Point3d p) => new(p.X, p.Y, p.Z);

        static Transform FromFile(R.Geometry.Transform t) => new()
        {
            M00 = t.M00, M01 = t.M01, M02 = t.M02, M03 = t.M03, M10 = t.M10, M11 = t.M11, M12 = t.M12, M13 = t.M13,
            M20 = t.M20, M21 = t.M21, M22 = t.M22, M23 = t.M23
        };

        static R.Geometry.Transform ToFile(Transform t) => new(1)
        {
            M00 = t.M00, M01 = t.M01, M02 = t.M02, M03 = t.M03, M10 = t.M10, M11 = t.M11, M12 = t.M12, M13 = t.M13,
            M20 = t.M20, M21 = t.M21, M22 = t.M22, M23 = t.M23
        };
    }
}
