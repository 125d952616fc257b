// Plain stand-in for the Rhino program (not the real one): `Rhino.exe <plug-in dll> [model.3dm]`
// opens the model, or a new empty document in metres, loads the plug-in, then runs the command
// named on each input line with the active document; `Save <path>` writes the document as .3dm.
// It ends at the end of the input.
using System.Reflection;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;

namespace RhinoHost;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.WriteLine("Usage: Rhino.exe <plug-in dll> [model.3dm]");
            return 1;
        }
        var doc = RhinoDoc.ActiveDoc = args.Length > 1 ? RhinoDoc.OpenHeadless(args[1]) : RhinoDoc.CreateHeadless(null);
        var types = Assembly.LoadFrom(args[0]).GetTypes().Where(t => !t.IsAbstract).ToList();

        var plugIn = (PlugIn)Activator.CreateInstance(types.Single(t => typeof(PlugIn).IsAssignableFrom(t)));
        var errorMessage = "";
        if (plugIn.Load(ref errorMessage) != LoadReturnCode.Success)
        {
            Console.WriteLine($"The plug-in did not load: {errorMessage}");
            return 1;
        }
        var commands = types.Where(t => typeof(Command).IsAssignableFrom(t)).Select(t => (Command)Activator.CreateInstance(t)).ToList();
        Console.WriteLine($"Commands: {string.Join(" ", commands.Select(c => c.EnglishName))}");

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.StartsWith("Save ", StringComparison.OrdinalIgnoreCase))
            {
                doc.Write3dmFile(line.Substring(5).Trim(), new Rhino.FileIO.FileWriteOptions());
                Console.WriteLine($"Saved {line.Substring(5).Trim()}");
                continue;
            }
            var command = commands.FirstOrDefault(c => string.Equals(c.EnglishName, line, StringComparison.OrdinalIgnoreCase));
            if (command == null)
            {
                if (line.Length > 0)
                    Console.WriteLine($"Unknown command: {line}");
                continue;
            }
            Console.WriteLine($"{command.EnglishName}: {command.Run(doc)}");
        }
        return 0;
    }
}
