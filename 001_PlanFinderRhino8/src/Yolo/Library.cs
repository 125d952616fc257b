/*
 * Plain data types for a plan library in plan units. Each LibraryFloorplan holds one plan, and a
 * Planlibrary groups those plans with a list of custom block definitions. A plan's Meta record
 * holds its id, country, source and two flags, with further optional descriptive fields. TextLabel
 * places a text at a point. None of these types checks or changes the values it is given.
 */
using Geometry;
using Yolo.Entities;
using Yolo.Furnishing;
using Yolo.Furnishing.Entities.Block;
using Yolo.Library;

namespace Yolo.Library
{
    /// <summary>
    /// One plan of the library, in plan units (millimetres).
    /// </summary>
    public class LibraryFloorplan(FurniturePoint entrance, PFPolygon outline, PFPolyline[] windows, Room[] rooms,
        PFPolyline[] internalWalls, PFPolyline[] virtualWalls, FurniturePoint[] interiorDoors, PlanLibrary.Meta.Meta meta)
    {
        public FurniturePoint Entrance { get; set; } = entrance;
        public PFPolygon Outline { get; set; } = outline;
        public PFPolyline[] Windows { get; set; } = windows;
        public Room[] Rooms { get; set; } = rooms;
        public PFPolyline[] InternalWalls { get; set; } = internalWalls;
        /// <summary>
        /// Kept apart from InternalWalls as its own array, so code that reads walls can tell the
        /// two kinds apart.
        /// </summary>
        public PFPolyline[] VirtualWalls { get; set; } = virtualWalls;
        public FurniturePoint[] InteriorDoors { get; set; } = interiorDoors;
        public PlanLibrary.Meta.Meta Meta { get; set; } = meta;
    }
}

namespace Yolo.PlanLibrary
{
    public class Planlibrary(LibraryFloorplan[] plans)
    {
        public LibraryFloorplan[] Plans { get; set; } = plans;
        /// <summary>
        /// Not a constructor parameter: it starts empty and has to be filled after the library is
        /// built.
        /// </summary>
        public List<BlockDefinition> CustomBlocks { get; set; } = [];
    }

    /// <summary>
    /// A text of the drawing and where it stands, in plan units.
    /// </summary>
    public class TextLabel(string name, PFPoint point)
    {
        public string Name { get; set; } = name;
        public PFPoint Point { get; set; } = point;
    }
}

namespace Yolo.PlanLibrary.Meta
{
    /// <summary>
    /// Unknown comes first, so it has the value 0 and is what default(Country) gives.
    /// </summary>
    public enum Country { Unknown, Netherlands, Belgium, Germany, France, Switzerland, Austria, Denmark, UnitedKingdom }

    public class Meta(int id, Country country, string source, bool doorIndicatesDirection, bool removeDuplicatedLines)
    {
        public int Id { get; set; } = id;
        public Country Country { get; set; } = country;
        public string Source { get; set; } = source;
        public bool DoorIndicatesDirection { get; set; } = doorIndicatesDirection;
        public bool RemoveDuplicatedLines { get; set; } = removeDuplicatedLines;
        /// <summary>
        /// These four are not set by the constructor: City, Name and Project stay null and Year
        /// stays 0 until they are assigned.
        /// </summary>
        public string City { get; set; }
        public int Year { get; set; }
        public string Name { get; set; }
        public string Project { get; set; }
    }
}
