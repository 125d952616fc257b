/*
 * Registers the plug-in's single instance when Rhino constructs it and, on load, opens a toolbar
 * file expected beside the plug-in assembly, warning on the command line if it is absent. A
 * numeric version field and a helper that echoes a list of error messages line by line are also
 * kept here.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.PlugIns;
using System.IO;
using System.Reflection;


namespace PlanFinderRhino8
{
    public class PlanFinderPlugin : PlugIn
    {
        public PlanFinderPlugin()
        {
            Instance = this;
        }

        public static PlanFinderPlugin Instance { get; private set; }

        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            var assemblyFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            var rui = "PlanFinderRhino8.rui";
            var ruiPath = Path.Combine(assemblyFolder, rui);
            if (File.Exists(ruiPath))
            {
                RhinoApp.ToolbarFiles.Open(ruiPath);
            }
            else
            {
                RhinoApp.WriteLine("Warning: the toolbar file '{0}' was not found in {1}", rui, assemblyFolder);
            }

            // Loading reports success whether or not the toolbar was found, so a missing toolbar
            // file never stops the plug-in from loading.
            return LoadReturnCode.Success;
        }
    }

    class PluginInfo
    {
        public static int version = 100000165;
    }

    public static class PlanFinderRhinoUtils
    {
        public static void WriteError(List<string> errorMessages)
        {
            foreach (var s in errorMessages)
            {
                RhinoApp.WriteLine(s);
            }
        }
    }
}
