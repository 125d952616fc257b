/*
 * Starts the host with the plug-in and no model, checking the load messages and the command list
 * with and without a toolbar file beside the plug-in. It also checks that the plan commands stop
 * at the licence check.
 */
using Xunit;

public class LoadTests
{
    [Fact]
    public void LoadsWithOrWithoutToolbarFile()
    {
        // The toolbar file is looked for beside the plug-in assembly.
        var rui = Path.Combine(Path.GetDirectoryName(Host.PlugIn), "PlanFinderRhino8.rui");
        var output = Host.Run("");
        Assert.Contains("Warning: the toolbar file 'PlanFinderRhino8.rui' was not found", output);
        Assert.Contains("Commands: PFRectangular PFConcave PFParametricPlan PFDWG PFGenerateNetwork PFCreateLibrary PFGenerateGeometry", output);
        // An empty file is enough to silence the warning; finally deletes it, so other runs see no
        // toolbar file.
        File.WriteAllText(rui, "");
        try
        {
            Assert.DoesNotContain("Warning", Host.Run(""));
        }
        finally
        {
            File.Delete(rui);
        }
    }

    [Fact]
    public void PlanCommandsStopAtTheLicenceCheck()
    {
        // The sign-up declines, so no command gets past the check, nor asks for input.
        var output = Host.Run("PFRectangular\nPFDWG\n");
        Assert.Contains("Signing up for PlanFinder is not available here.", output);
        // The decline line appears once for each of the two commands.
        Assert.Equal(2, output.Split('\n').Count(l => l.Trim() == "Not a successful sign up"));
        Assert.Contains("PFRectangular: Failure", output);
        Assert.Contains("PFDWG: Failure", output);
        Assert.DoesNotContain("Select", output);
    }
}
