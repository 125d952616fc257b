using Rhino;
using Yolo.Furnishing;
using Yolo.Furnishing.Entities.Block;

namespace RhinoUtils
{
    public static class Block
    {
        public static void AddBlockDefinitions(RhinoDoc doc, string type, UnitSystem unitSystem)
        {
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
