using PlanFinderRhino8;

/// <summary>
/// Runs the host program in this process with the plug-in, typing the given lines.
/// </summary>
static class Host
{
    internal static readonly string PlugIn = typeof(PlanFinderPlugin).Assembly.Location;

    internal static string Run(string input, string model = null)
    {
        var output = new StringWriter();
        var (stdin, stdout) = (Console.In, Console.Out);
        Console.SetIn(new StringReader(input));
        Console.SetOut(output);
        try
        {
            RhinoHost.Program.Main(model == null ? [PlugIn] : [PlugIn, model]);
        }
        finally
        {
            Console.SetIn(stdin);
            Console.SetOut(stdout);
        }
        return output.ToString();
    }
}
