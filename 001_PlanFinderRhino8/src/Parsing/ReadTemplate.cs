/*
 * Holds the layer names and meta keys expected in a drawing and checks a Rhino document against
 * them. ValidTemplate first requires every input and output layer to exist, then exactly one
 * closed curve on the Frame layer. Each failure prints its message to the Rhino command line and
 * returns false, and checking stops at the first failure.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;
using RhinoUtils;
using RU = RhinoUtils.DocUtils;
using Utils;

namespace PlanFinderRhino8.Parsing;

internal static class ReadTemplate
{
    internal const string layerNameInputInteriorWall = "Interior";
    internal const string layerNameInputExteriorWall = "Exterior";
    internal const string layerNameInputWindow = "Window";
    internal const string layerNameInputVirtual = "Virtual";
    internal const string layerNameInputMeta = "Meta";
    internal const string layerNameInputFrame = "Frame";
    internal const string layerNameInputFurniture = "Furniture";
    internal const string layerNameInputDoor = "Door";
    internal const string layerNameInputCloset = "Closet";
    internal const string layerNameInputKitchen = "Kitchen";
    internal const string layerNameInputKitchen900mm = "Kitchen 900mm";
    internal const string layerNameInputFunction = "Function";

    internal const string metaStringKeyCountry = "country";
    internal const string metaStringKeyName = "name";
    internal const string metaStringKeyCity = "city";
    internal const string metaStringKeyProject = "project";
    internal const string metaStringKeyYear = "year";

    internal const string layerNameGeneratedWall = "Generated Wall";
    internal const string layerNameGeneratedWindow = "Generated Window";
    internal const string layerNameGeneratedError = "Generated Error";
    internal const string layerNameGeneratedCloset = "Generated Closet";
    internal const string layerNameGeneratedKitchen = "Generated Kitchen";

    /// <summary>
    /// These keys match the literal strings CreateMeta looks up in PlanCreator, so a change here
    /// must be made there too.
    /// </summary>
    internal static string[] metaStringKeys = new[]
    {
        metaStringKeyCountry,
        metaStringKeyName,
        metaStringKeyCity,
        metaStringKeyProject,
        metaStringKeyYear
    };

    internal static HashSet<string> inputLayerNames = new HashSet<string>
    {
        layerNameInputInteriorWall,
        layerNameInputExteriorWall,
        layerNameInputWindow,
        layerNameInputVirtual,
        layerNameInputFrame,
        layerNameInputFurniture,
        layerNameInputDoor,
        layerNameInputCloset,
        layerNameInputKitchen,
        layerNameInputKitchen900mm,
        layerNameInputFunction,
        layerNameInputMeta,
    };

    internal static HashSet<string> outputLayerNames = new HashSet<string>
    {
        layerNameGeneratedWall,
        layerNameGeneratedWindow,
        layerNameGeneratedError,
        layerNameGeneratedCloset,
        layerNameGeneratedKitchen,
    };

    /// <summary>
    /// The match is exact and case-sensitive, because the set uses the default string comparer.
    /// </summary>
    internal static bool InputLayer(string layerName) => inputLayerNames.Contains(layerName);

    /// <summary>
    /// Returns false at the first missing layer. HashSet enumeration order is unspecified, so when
    /// several layers are missing, which one gets reported can vary, and only one is reported per
    /// run.
    /// </summary>
    private static bool EnsureLayers(RhinoDoc doc, HashSet<string> layerNames)
    {
        foreach (var layerName in layerNames)
        {
            if (!RU.LayerExist(doc, layerName))
                return InvalidWithPrompt(
                    "Error: The following layer does not exist in your file: "
                    + layerName + ". Please add the layer to your file again.");
        }

        return true;
    }

    internal static bool ValidTemplate(RhinoDoc doc)
    {
        // Do the layers exist?
        if (!EnsureLayers(doc, inputLayerNames)) return false;
        if (!EnsureLayers(doc, outputLayerNames)) return false;

        var frame = RU.GetGeometryByLayer<Curve>(layerNameInputFrame).ToList();
        if (frame.None()) return InvalidWithPrompt("There's no frame in your file. Please add a rectangle in the Frame layer.");
        if (frame.Count > 1) return InvalidWithPrompt("There are too many frames in your file. You can only have one frame in each file.");

        // The || short-circuits: a closed frame returns true with no prompt, otherwise
        // InvalidWithPrompt prints and supplies the false.
        return frame[0].IsClosed || InvalidWithPrompt("The geometry in the frame layer is not closed. Please close the curve.");
    }

    /// <summary>
    /// Returning false lets callers print and fail in one expression.
    /// </summary>
    private static bool InvalidWithPrompt(string prompt)
    {
        RhinoApp.WriteLine(prompt);
        return false;
    }
}
