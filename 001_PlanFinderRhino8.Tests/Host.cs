using PlanFinderRhino8;

/// <summary>
/// Runs the host program, or a step of the plug-in, in this process, typing the given lines.
/// </summary>
static class Host
{
    internal static readonly string PlugIn = typeof(PlanFinderPlugin).Assembly.Location;

    internal static string Run(string input, string model = null) =>
        Type(input, () => RhinoHost.Program.Main(model == null ? [PlugIn] : [PlugIn, model]) == 0, out _);

    /// <summary>
    /// What the action prints while it reads the lines as standard input.
    /// </summary>
    internal static string Type(string lines, Func<bool> action, out bool result)
    {
        var output = new StringWriter();
        var (stdin, stdout) = (Console.In, Console.Out);
        Console.SetIn(new StringReader(lines));
        Console.SetOut(output);
        try
        {
            result = action();
        }
        finally
        {
            Console.SetIn(stdin);
            Console.SetOut(stdout);
        }
        return output.ToString();
    }
}
