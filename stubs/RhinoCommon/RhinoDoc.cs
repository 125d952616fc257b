// Plain stand-in for Rhino 8's RhinoCommon (not the real program): an in-memory document with its
// object, layer, group, block, dimension-style and view tables. Nothing is drawn: the views only
// hand out their construction plane.
using System.Collections;
using System.Drawing;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;

namespace Rhino
{
    public class RhinoDoc
    {
        RhinoDoc()
        {
            Objects = new ObjectTable(this);
            InstanceDefinitions = new InstanceDefinitionTable(this);
            Groups = new GroupTable(this);
            Layers.Add(new Layer { Name = "Default" });
        }

        public static RhinoDoc ActiveDoc { get; set; }

        public UnitSystem ModelUnitSystem { get; set; } = UnitSystem.Meters;
        public double ModelAbsoluteTolerance { get; set; } = 0.001;
        public ObjectTable Objects { get; }
        public LayerTable Layers { get; } = new();
        public GroupTable Groups { get; }
        public InstanceDefinitionTable InstanceDefinitions { get; }
        public DimStyleTable DimStyles { get; } = new();
        public ViewTable Views { get; } = new();

        /// <summary>
        /// A new empty document in metres with one layer; no template is read.
        /// </summary>
        public static RhinoDoc CreateHeadless(string modelTemplateFileName) => new();

        public static RhinoDoc OpenHeadless(string filePath)
        {
            var doc = new RhinoDoc();
            File3dmIO.Read(doc, filePath, true);
            return doc;
        }

        /// <summary>
        /// Adds the file's layers, blocks and objects to this document, coordinates as they are.
        /// </summary>
        public bool Import(string filePath)
        {
            try
            {
                File3dmIO.Read(this, filePath, false);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Write3dmFile ignores the options and never returns false, whereas RhinoCommon reports a
        /// failed write by returning false.
        /// </summary>
        public bool Write3dmFile(string path, FileIO.FileWriteOptions options)
        {
            File3dmIO.Write(this, path);
            return true;
        }

        /// <summary>
        /// No undo history is kept here.
        /// </summary>
        public void ClearUndoRecords(bool purgeDeletedObjects) { }
    }
}

namespace Rhino.FileIO
{
    public class FileWriteOptions { }
}

namespace Rhino.DocObjects
{
    [Flags]
    public enum ObjectType : uint
    {
        None = 0, Point = 1, Curve = 4, Brep = 16, Mesh = 32, Annotation = 512, InstanceReference = 4096, Hatch = 65536, Extrusion = 1073741824
    }

    public class ObjectAttributes
    {
        internal List<int> groups = [];

        public string Name { get; set; }
        public int LayerIndex { get; set; }

        public ObjectAttributes Duplicate()
        {
            var copy = (ObjectAttributes)MemberwiseClone();
            copy.groups = [.. groups];
            return copy;
        }
    }

    public class RhinoObject
    {
        internal RhinoObject(GeometryBase geometry, ObjectAttributes attributes)
        {
            Geometry = geometry;
            Attributes = attributes;
        }

        public Guid Id { get; internal set; } = Guid.NewGuid();
        public GeometryBase Geometry { get; }
        public ObjectAttributes Attributes { get; }
        public ObjectType ObjectType => Geometry.ObjectType;
    }

    public class InstanceObject : RhinoObject
    {
        internal InstanceObject(RhinoDoc doc, InstanceReferenceGeometry geometry, ObjectAttributes attributes) : base(geometry, attributes)
        {
            geometry.Definition = doc.InstanceDefinitions.FindId(geometry.ParentIdefId);
        }

        public InstanceDefinition InstanceDefinition => ((InstanceReferenceGeometry)Geometry).Definition;
        public Transform InstanceXform => ((InstanceReferenceGeometry)Geometry).Xform;
        public Point3d InsertionPoint => InstanceXform * Point3d.Origin;
    }

    public class TextObject(TextEntity geometry, ObjectAttributes attributes) : RhinoObject(geometry, attributes)
    {
        public TextEntity TextGeometry => (TextEntity)Geometry;
    }

    /// <summary>
    /// A block: its objects, placed with the base point at the origin.
    /// </summary>
    public class InstanceDefinition
    {
        internal RhinoObject[] objects;

        public string Name { get; internal set; }
        public string Description { get; internal set; }
        public int Index { get; internal set; }
        public Guid Id { get; internal set; } = Guid.NewGuid();

        public RhinoObject[] GetObjects() => objects.ToArray();
    }

    public class Layer
    {
        public string Name { get; set; }
        public Guid Id { get; internal set; } = Guid.NewGuid();
        public Guid ParentLayerId { get; set; }
        public Color Color { get; set; } = Color.Black;
        public bool IsVisible { get; set; } = true;
        public int Index { get; internal set; } = -1;
    }

    public class DimensionStyle
    {
        public double DimensionScale { get; set; } = 1;
    }

    public class ObjRef(RhinoObject rhinoObject)
    {
        public Curve Curve() => rhinoObject.Geometry as Curve;

        public Geometry.Point Point() => rhinoObject.Geometry as Geometry.Point;
    }
}

namespace Rhino.DocObjects.Tables
{
    public class ObjectTable(RhinoDoc doc) : IEnumerable<RhinoObject>
    {
        internal readonly List<RhinoObject> objects = [];

        public int Count => objects.Count;

        public Guid Add(GeometryBase geometry, ObjectAttributes attributes)
        {
            var obj = Create(doc, geometry, attributes?.Duplicate() ?? new ObjectAttributes());
            objects.Add(obj);
            return obj.Id;
        }

        public Guid AddCurve(Curve curve, ObjectAttributes attributes) => Add(curve, attributes);

        public Guid AddLine(Point3d from, Point3d to) => Add(new LineCurve(from, to), null);

        public Guid AddPoint(Point3d point) => Add(new Geometry.Point(point), null);

        /// <summary>
        /// The font name and the bold and italic flags are ignored here; RhinoCommon applies them
        /// to the new text's font.
        /// </summary>
        public Guid AddText(string text, Plane plane, double height, string fontName, bool bold, bool italic, ObjectAttributes attributes) =>
            Add(new TextEntity { PlainText = text, Plane = plane, TextHeight = height }, attributes);

        public Guid AddInstanceObject(int instanceDefinitionIndex, Transform instanceXform, ObjectAttributes attributes) =>
            Add(new InstanceReferenceGeometry(doc.InstanceDefinitions[instanceDefinitionIndex].Id, instanceXform), attributes);

        public int Delete(IEnumerable<Guid> objectIds, bool quiet)
        {
            var ids = new HashSet<Guid>(objectIds);
            return objects.RemoveAll(o => ids.Contains(o.Id));
        }

        /// <summary>
        /// This stub changes nothing and always returns 0, whereas RhinoCommon returns the number
        /// of objects it unselected.
        /// </summary>
        public int UnselectAll(bool ignorePersistentSelections) => 0;

        public RhinoObject FindId(Guid id) => objects.FirstOrDefault(o => o.Id == id);

        public RhinoObject[] FindByLayer(string layerName)
        {
            var layer = doc.Layers.FindName(layerName);
            return layer == null ? [] : objects.Where(o => o.Attributes.LayerIndex == layer.Index).ToArray();
        }

        internal static RhinoObject Create(RhinoDoc doc, GeometryBase geometry, ObjectAttributes attributes) => geometry switch
        {
            TextEntity text => new TextObject(text, attributes),
            InstanceReferenceGeometry reference => new InstanceObject(doc, reference, attributes),
            _ => new RhinoObject(geometry, attributes)
        };

        public IEnumerator<RhinoObject> GetEnumerator() => objects.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class LayerTable : IEnumerable<Layer>
    {
        readonly List<Layer> layers = [];

        public Layer this[int index] => layers[index];

        /// <summary>
        /// -1 when a layer of that name already stands under the same parent.
        /// </summary>
        public int Add(Layer layer)
        {
            if (layers.Any(l => l.Name == layer.Name && l.ParentLayerId == layer.ParentLayerId))
                return -1;
            layer.Index = layers.Count;
            layers.Add(layer);
            return layer.Index;
        }

        public Layer FindName(string layerName) => layers.FirstOrDefault(l => l.Name == layerName);

        public IEnumerator<Layer> GetEnumerator() => layers.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class GroupTable(RhinoDoc doc)
    {
        int count;

        public int Count => count;

        public int Add(IEnumerable<Guid> objectIds)
        {
            foreach (var id in objectIds)
                doc.Objects.FindId(id)?.Attributes.groups.Add(count);
            return count++;
        }

        public RhinoObject[] GroupMembers(int groupIndex) => doc.Objects.Where(o => o.Attributes.groups.Contains(groupIndex)).ToArray();
    }

    public class InstanceDefinitionTable(RhinoDoc doc) : IEnumerable<InstanceDefinition>
    {
        readonly List<InstanceDefinition> definitions = [];

        public int Count => definitions.Count;

        public InstanceDefinition this[int index] => definitions[index];

        /// <summary>
        /// The geometry is kept as given, so it is expected around the origin as the base point.
        /// -1 when the name is taken.
        /// </summary>
        public int Add(string name, string description, Point3d basePoint, IEnumerable<GeometryBase> geometry, IEnumerable<ObjectAttributes> attributes)
        {
            if (Find(name) != null)
                return -1;
            var definition = new InstanceDefinition { Name = name, Description = description, Index = definitions.Count };
            definition.objects = geometry.Zip(attributes, (g, a) => ObjectTable.Create(doc, g, a.Duplicate())).ToArray();
            definitions.Add(definition);
            return definition.Index;
        }

        public InstanceDefinition Find(string instanceDefinitionName) => definitions.FirstOrDefault(d => d.Name == instanceDefinitionName);

        internal InstanceDefinition FindId(Guid id) => definitions.FirstOrDefault(d => d.Id == id);

        /// <summary>
        /// Removes the definition and, when asked, the objects that place it.
        /// </summary>
        public bool Delete(int idefIndex, bool deleteReferences, bool quiet)
        {
            var definition = definitions[idefIndex];
            if (deleteReferences)
                doc.Objects.objects.RemoveAll(o => o is InstanceObject i && i.InstanceDefinition == definition);
            definitions.RemoveAt(idefIndex);
            // Later definitions are renumbered here, so an index held from before the delete may
            // now name a different block. RhinoCommon keeps the deleted entry in its slot, so
            // other indices stay the same.
            for (var i = 0; i < definitions.Count; i++)
                definitions[i].Index = i;
            return true;
        }

        public IEnumerator<InstanceDefinition> GetEnumerator() => definitions.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DimStyleTable
    {
        public DimensionStyle Current { get; } = new();
    }

    public class ViewTable
    {
        public Display.RhinoView ActiveView { get; } = new();

        public void Redraw() { }
    }
}

namespace Rhino.Display
{
    public class RhinoView
    {
        public RhinoViewport ActiveViewport { get; } = new();
    }

    public class RhinoViewport
    {
        /// <summary>
        /// This stub always returns world XY, whereas RhinoCommon returns the viewport's own
        /// construction plane, which may have been moved or rotated.
        /// </summary>
        public Plane ConstructionPlane() => Plane.WorldXY;
    }

    /// <summary>
    /// Nothing is drawn here.
    /// </summary>
    public class DisplayPipeline
    {
        public void DrawLine(Line line, Color color) { }

        public void DrawPoint(Point3d point, Color color) { }
    }
}
