using Rhino;
using Rhino.Geometry;
using Yolo.Furnishing;
using Yolo.Furnishing.Entities.Block;

namespace RhinoUtils
{
    public static class Block
    {
        /// <summary>
        /// Adds each block of the assets folder Blocks/&lt;type&gt; (one .3dm file a block, named by the
        /// file) that the document lacks, scaled from the file's units to the given ones.
        /// </summary>
        public static void AddBlockDefinitions(RhinoDoc doc, string type, UnitSystem unitSystem)
        {
            var folder = Path.Combine(PluginUtils.Utilities.GetAssetsPath(), "Blocks", type);
            foreach (var file in Directory.Exists(folder) ? Directory.GetFiles(folder, "*.3dm") : [])
            {
                var name = Path.GetFileNameWithoutExtension(file);
                if (doc.InstanceDefinitions.Find(name) != null)
                    continue;
                var block = RhinoDoc.OpenHeadless(file);
                var scale = Transform.Scale(Point3d.Origin, Settings.rhinoScaleFactors[block.ModelUnitSystem] / Settings.rhinoScaleFactors[unitSystem]);
                var objects = block.Objects.ToList();
                objects.ForEach(o => o.Geometry.Transform(scale));
                doc.InstanceDefinitions.Add(name, "", Point3d.Origin, objects.Select(o => o.Geometry), objects.Select(o => o.Attributes));
            }
        }

        /// <summary>
        /// A standard block is the definition PF_&lt;FurnitureType&gt;_&lt;type&gt;, a custom one the
        /// definition of its own name.
        /// </summary>
        public static int FindBlockDefinitionIndex(RhinoDoc doc, FurnitureType furnitureType, BlockIdentifier identifier, string type, out bool found)
        {
            var definition = doc.InstanceDefinitions.Find(identifier.Custom ? identifier.Name : $"PF_{furnitureType}_{type}");
            found = definition != null;
            return definition?.Index ?? -1;
        }
    }
}
