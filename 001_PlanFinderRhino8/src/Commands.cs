/*
 * Registers the plan commands. Each plan command is named PF plus its CommandType member, and it
 * runs a new PlanFinderRhinoRunner on the document with that type. PFCreateLibrary hands the
 * document to Reader and reports success whatever the reader does. PFGenerateGeometry checks the
 * open template first, then collects the document's geometry, converts the wall widths to model
 * units and hands both to Generator.
 */
using PlanFinderRhino8.Parsing;
using PlanFinderRhino8.Shared;
using Rhino;
using Rhino.Commands;
using RhinoUtils;
using Yolo.Settings;

namespace PlanFinderRhino8
{
    /// <summary>
    /// A plan command: PF followed by its command type.
    /// </summary>
    public abstract class PlanCommand(CommandType commandType) : Command
    {
        /// <summary>
        /// For example, CommandType.Rectangular gives "PFRectangular", the same as the subclass's
        /// own name.
        /// </summary>
        public override string EnglishName => "PF" + commandType;

        /// <summary>
        /// A new runner is built on every run, so no state from an earlier run is carried into the
        /// next.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode) => new PlanFinderRhinoRunner(doc).Run(commandType);
    }

    public class PFRectangular() : PlanCommand(CommandType.Rectangular);

    public class PFConcave() : PlanCommand(CommandType.Concave);

    public class PFParametricPlan() : PlanCommand(CommandType.ParametricPlan);

    public class PFDWG() : PlanCommand(CommandType.DWG);

    public class PFGenerateNetwork() : PlanCommand(CommandType.GenerateNetwork);

    /// <summary>
    /// Reads a folder of plan drawings into Library/library.json.
    /// </summary>
    public class PFCreateLibrary : Command
    {
        public override string EnglishName => "PFCreateLibrary";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Reader.Read(doc);
            return Result.Success;
        }
    }

    /// <summary>
    /// Draws the wall, window, kitchen and closet outlines of the open template.
    /// </summary>
    public class PFGenerateGeometry : Command
    {
        public override string EnglishName => "PFGenerateGeometry";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // An invalid template ends the command before anything is read or drawn.
            if (!ReadTemplate.ValidTemplate(doc))
                return Result.Failure;
            var geometry = new DocumentGeometry();
            // The geometry has to be gathered here, before Generator reads it.
            geometry.GetGeometry();
            var conversion = new Conversion(doc.ModelUnitSystem);
            var settings = CustomSettingsPresenter.CustomSettings;
            // The settings give half widths, so each one is doubled into a full width in plan
            // units. YoloScalarToRhinoScalar then divides that width by the document's unit
            // factor.
            new Generator(geometry, conversion,
                conversion.YoloScalarToRhinoScalar(2 * settings.HalfWallWidthInterior()),
                conversion.YoloScalarToRhinoScalar(2 * settings.HalfWallWidthExterior())).GenerateAdditionalGeometry();
            return Result.Success;
        }
    }
}
