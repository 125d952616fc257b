using Geometry;
using Yolo.Furnishing.Entities;
using Yolo.Furnishing.Entities.Block;

namespace Yolo.Furnishing
{
    /// <summary>
    /// Standard blocks are named PF_&lt;FurnitureType&gt;_2D or _3D; DoorEntrance is the entrance door.
    /// </summary>
    public enum FurnitureType
    {
        DoorEntrance,
        Door,
        LifestyleBillboard,
        Closet,
        KitchenUnit600,
        KitchenUnit900
    }

    /// <summary>
    /// A block placed at Point: mirrored first when Reflection is set, then turned by Rotation
    /// (radians, counter-clockwise).
    /// </summary>
    public class FurniturePoint(PFPoint point, FurnitureType type, bool reflection, double rotation)
    {
        public PFPoint Point { get; set; } = point;
        public FurnitureType Type { get; set; } = type;
        public bool Reflection { get; set; } = reflection;
        public double Rotation { get; set; } = rotation;
        public BlockIdentifier Identifier { get; set; } = new(type.ToString(), custom: false, twoDimensional: true);
    }

    /// <summary>
    /// Furniture along a line, such as a closet or a kitchen run.
    /// </summary>
    public class FurnitureLine(PFPolyline line, FurnitureType type)
    {
        public PFPolyline Line { get; set; } = line;
        public FurnitureType Type { get; set; } = type;
    }

    public class FurnitureSet(List<FurniturePoint> points, List<FurnitureLine> lines, List<FurnitureCorner> corners)
    {
        public List<FurniturePoint> Points { get; set; } = points;
        public List<FurnitureLine> Lines { get; set; } = lines;
        public List<FurnitureCorner> Corners { get; set; } = corners;
    }
}

namespace Yolo.Furnishing.Entities
{
    public class FurnitureCorner { }
}

namespace Yolo.Furnishing.Entities.Block
{
    /// <summary>
    /// A standard block is named by its FurnitureType; a custom one keeps its own name.
    /// </summary>
    public class BlockIdentifier(string name, bool custom, bool twoDimensional)
    {
        public string Name { get; set; } = name;
        public bool Custom { get; set; } = custom;
        public bool TwoDimensional { get; set; } = twoDimensional;
    }

    /// <summary>
    /// A block placed in a plan; the translation is the block's origin in plan units.
    /// </summary>
    public class BlockInstance(BlockIdentifier identifier, Transform transform)
    {
        public BlockIdentifier Identifier { get; set; } = identifier;
        public Transform Transform { get; set; } = transform;
    }

    /// <summary>
    /// A custom block drawn as polylines seen from above, in plan units around its origin.
    /// </summary>
    public class BlockDefinition(BlockIdentifier blockIdentifier, IEnumerable<PFPolyline> representation)
    {
        public BlockIdentifier BlockIdentifier { get; set; } = blockIdentifier;
        public List<PFPolyline> Representation { get; set; } = representation.ToList();
    }
}
