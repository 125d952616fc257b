/*
 * Builds a plan library from a folder of Rhino files. Read checks that the document is empty and
 * in meters, then creates a Library folder tree beside the files. ParsePlans imports each file
 * into that document in turn, validates it, exports its new custom blocks, turns it into a
 * LibraryFloorplan and clears the document again. Successful plans are saved to library.json
 * together with their custom block definitions, deduplicated by name.
 */
using Rhino;
using RhinoUtils;
using Yolo.Furnishing.Entities.Block;
using Yolo.Library;
using Yolo.PlanLibrary;
using RU = RhinoUtils.DocUtils;
using SIO = System.IO;

namespace PlanFinderRhino8.Parsing;

internal static class Reader
{
    internal static void Read(RhinoDoc doc)
    {
        if (!ValidDocument(doc)) return;

        var files = InputOutput.TryGetFolderWithRhinoFiles();
        if (files.Length == 0) return;

        // The folders are made before parsing because ParsePlan exports block files into
        // Library\Blocks\Rhino\2D and 3D.
        var libraryPath = SIO.Path.GetDirectoryName(files[0]) + "//Library";
        global::Utils.IO.CreateDirectoryIfNotExists(libraryPath);
        global::Utils.IO.CreateDirectoryIfNotExists(libraryPath + "//Blocks");
        global::Utils.IO.CreateDirectoryIfNotExists(libraryPath + "//Blocks//Rhino");
        global::Utils.IO.CreateDirectoryIfNotExists(libraryPath + "//Blocks//Rhino//2D");
        global::Utils.IO.CreateDirectoryIfNotExists(libraryPath + "//Blocks//Rhino//3D");

        var plans = ParsePlans(doc, files, out var customBlockDefinitions).ToArray();

        if (plans.Length == 0)
        {
            Shared.Feedback.GiveWarning("Couldn't read any plans");
            return;
        }

        var planLibrary = new Planlibrary(plans)
        {
            CustomBlocks = customBlockDefinitions
        };

        global::Utils.IO.SaveSerialized(planLibrary, $"{libraryPath}//library.json", addExtension: false);
        Shared.Feedback.GiveNeutral("Successfully created the library");
    }

    private static List<LibraryFloorplan> ParsePlans(RhinoDoc doc, string[] files, out List<BlockDefinition> customBlocks)
    {
        customBlocks = new List<BlockDefinition>();
        var plans = new List<LibraryFloorplan>();

        foreach (var file in files)
        {
            var plan = ParsePlan(doc, file, customBlocks, out var ok, out var stopParsing, out var customBlocksPlan);

            // stopParsing means the document could not be cleared, so the loop ends and only plans
            // already collected are kept.
            if (stopParsing) break;

            if (ok)
            {
                plans.Add(plan);
                // A block is added only if no listed block has the same name, so the first plan to
                // define a name wins.
                foreach (var customBlock in customBlocksPlan)
                {
                    var allDifferent = customBlocks.All(c => c.BlockIdentifier.Name != customBlock.BlockIdentifier.Name);
                    if (allDifferent) customBlocks.Add(customBlock);
                }
            }
        }
        return plans;
    }

    private static LibraryFloorplan? ParsePlan(RhinoDoc doc, string file, List<BlockDefinition> existingBlocks, out bool ok, out bool stopParsing, out IEnumerable<BlockDefinition> customBlocksPlan)
    {
        stopParsing = false;
        customBlocksPlan = new List<BlockDefinition>();

        // On an import failure stopParsing stays false and no blocks are returned, so ParsePlans
        // moves on to the next file.
        ok = RU.ImportFile(file);

        if (!ok)
        {
            Shared.Feedback.GiveWarning("Couldn't import the following file " + file);
            return null;
        }

        DocumentGeometry geo = new();
        geo.GetGeometry();
        Conversion conv = new(doc.ModelUnitSystem);
        ConvertedDocumentGeometry convertedGeometry = new(geo, conv);
        convertedGeometry.Convert();
        convertedGeometry.SetCustomBlockDefinitions();
        customBlocksPlan = convertedGeometry.CustomBlockDefinitions;

        Validation validation = new(convertedGeometry, 100, 200);
        ok = validation.Validate();

        if (!ok)
        {
            Shared.Feedback.GiveWarning("Couldn't validate the plan in the following file " + file);
            // ok is reused for the Clear result and forced to false afterwards, so the plan is
            // skipped whether or not clearing worked.
            ok = RU.Clear();

            if (!ok)
            {
                stopParsing = true;
                return null;
            }

            ok = false;
            return null;
        }

        foreach (var customBlockDefinition in customBlocksPlan)
        {
            // Blocks exported for an earlier plan are skipped. New ones go to the 2D or 3D folder
            // according to their TwoDimensional flag and are named after the block.
            if (existingBlocks.Any(b => b.BlockIdentifier.Name == customBlockDefinition.BlockIdentifier.Name))
            {
                continue;
            }

            var dirPath = SIO.Path.GetDirectoryName(file) + @"\Library\Blocks";
            var rhinoPath = $@"{dirPath}\Rhino";
            var twoDimThreeDimPath = customBlockDefinition.BlockIdentifier.TwoDimensional ? "2D" : "3D";
            var path = $@"{rhinoPath}\{twoDimThreeDimPath}\{customBlockDefinition.BlockIdentifier.Name}.3dm";

            RU.ExportBlock(customBlockDefinition.BlockIdentifier.Name, path);
        }

        PlanCreator planCreator = new(convertedGeometry);
        var plan = planCreator.Create();

        // A failed Clear here discards this plan even though it was parsed, and stops the run.
        ok = RU.Clear();
        if (!ok)
        {
            Shared.Feedback.GiveError("Failed at " + file);
            stopParsing = true;
            return null;
        }

        // Undo records are dropped after each file so that imports and clears do not pile up in
        // the undo history.
        RhinoDoc.ActiveDoc.ClearUndoRecords(true);

        return plan;
    }

    private static bool ValidDocument(RhinoDoc doc)
    {
        if (doc.Objects.Count != 0)
        {
            Shared.Feedback.GiveNeutral("Please run this command in a Rhino document that does not contain any objects");
            return false;
        }

        if (doc.ModelUnitSystem != UnitSystem.Meters)
        {
            Shared.Feedback.GiveNeutral("Please run this command in a Rhino Document which has the model unit system set to Meters");
            return false;
        }

        return true;
    }
}
