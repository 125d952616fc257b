using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace RhinoUtils
{
    /// <summary>
    /// Works on the active document; layers are found by their exact name.
    /// </summary>
    public static class DocUtils
    {
        static RhinoDoc Doc => RhinoDoc.ActiveDoc;

        public static IEnumerable<T> GetGeometryByLayer<T>(string layerName) where T : GeometryBase =>
            Doc.Objects.FindByLayer(layerName).Select(o => o.Geometry).OfType<T>();

        public static IEnumerable<RhinoObject> GetRhinoObjectsLayerByGeometryType<T>(string layerName) where T : GeometryBase =>
            Doc.Objects.FindByLayer(layerName).Where(o => o.Geometry is T);

        public static IEnumerable<RhinoObject> GetRhinoObjectsLayerByObjectType(string layerName, ObjectType objectType) =>
            Doc.Objects.FindByLayer(layerName).Where(o => o.ObjectType == objectType);

        public static bool LayerExist(RhinoDoc doc, string layerName) => doc.Layers.FindName(layerName) != null;

        public static bool ImportFile(string path) => Doc.Import(path);

        /// <summary>
        /// Deletes every object and block definition; false when something is left.
        /// </summary>
        public static bool Clear()
        {
            Doc.Objects.Delete(Doc.Objects.Select(o => o.Id).ToList(), true);
            while (Doc.InstanceDefinitions.Count > 0)
                Doc.InstanceDefinitions.Delete(Doc.InstanceDefinitions.Count - 1, true, true);
            return Doc.Objects.Count == 0;
        }

        /// <summary>
        /// Writes the block's objects to a .3dm file of their own, in the document's units.
        /// </summary>
        public static void ExportBlock(string blockName, string path)
        {
            var export = RhinoDoc.CreateHeadless(null);
            export.ModelUnitSystem = Doc.ModelUnitSystem;
            foreach (var obj in Doc.InstanceDefinitions.Find(blockName).GetObjects())
                export.Objects.Add(obj.Geometry, new ObjectAttributes { Name = obj.Attributes.Name });
            export.Write3dmFile(path, new Rhino.FileIO.FileWriteOptions());
        }
    }
}
