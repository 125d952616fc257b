/*
 * Extension helpers that turn imported block instances into furniture points and recognise block
 * names shaped PF_<FurnitureType>_2D or PF_<FurnitureType>_3D.
 */
using Geometry;
using RhinoUtils;
using Yolo.Entities;
using Yolo.Furnishing;
using Yolo.Furnishing.Entities.Block;
using Yolo.Library;

namespace PlanFinderRhino8.Parsing;

/// <summary>
/// This class contains extension methods that are used in the rhino package.
/// </summary>
internal static class Utils
{
    internal static FurniturePoint ToFurniturePoint(this BlockInstance blockInstance)
    {
        // Only X and Y are kept. A name that parses as a FurnitureType gives that type. Any other
        // name gives a LifestyleBillboard carrying a custom identifier with the original name and
        // 2D flag. This TryParse is case-sensitive and also accepts numeric strings.
        var p = new PFPoint(blockInstance.Transform.Translation.X, blockInstance.Transform.Translation.Y);

        var success = Enum.TryParse(blockInstance.Identifier.Name, out FurnitureType result);
        if (success)
        {
            return new FurniturePoint(p, result, blockInstance.Transform.Reflection, blockInstance.Transform.Rotation);
        }

        return new FurniturePoint(p, FurnitureType.LifestyleBillboard, blockInstance.Transform.Reflection, blockInstance.Transform.Rotation)
        {
            Identifier = new BlockIdentifier(blockInstance.Identifier.Name, custom: true, twoDimensional: blockInstance.Identifier.TwoDimensional)
        };
    }

    /// <summary>
    /// Checks if the name is a block defined by PlanFinder.
    /// </summary>
    /// <param name="name">Name of the block instance.</param>
    internal static bool PlanFinderBlockName(this string? name)
    {
        // Splitting must give exactly three parts, so a type name containing an underscore never
        // matches. For example, PF_Closet_3D passes and pf_Closet_3D fails.
        char underScore = '_';
        if (name == null) return false;
        if (!name.Contains(underScore)) return false;
        var splitted = name.Split(underScore);

        if (splitted.Length != 3) return false;
        if (!splitted[0].Equals("PF")) return false;
        if (!(splitted[2].Equals("2D") || splitted[2].Equals("3D"))) return false;

        var furnitureType = splitted[1];

        return Enum.IsDefined(typeof(FurnitureType), furnitureType);
    }
}
