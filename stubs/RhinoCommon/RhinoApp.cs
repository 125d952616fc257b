// Plain stand-in for Rhino 8's RhinoCommon (not the real program): the application, command,
// plug-in and toolbar types. Messages go to standard output; there is no main window.
namespace Rhino
{
    public static class RhinoApp
    {
        public static UI.ToolbarFileCollection ToolbarFiles { get; } = new();

        public static void WriteLine(string message) => Console.WriteLine(message);

        public static void WriteLine(string format, object arg0, object arg1) => Console.WriteLine(format, arg0, arg1);

        public static IntPtr MainWindowHandle() => IntPtr.Zero;
    }

    public enum UnitSystem { Millimeters = 2, Centimeters = 3, Meters = 4, Inches = 8, Feet = 9 }
}

namespace Rhino.UI
{
    /// <summary>
    /// No toolbars are shown here: opening a toolbar file only checks that it exists.
    /// </summary>
    public class ToolbarFileCollection
    {
        public bool Open(string path) => File.Exists(path);
    }
}

namespace Rhino.Commands
{
    public enum Result { Success = 0, Cancel = 1, Failure = 3 }

    public enum RunMode { Interactive = 0 }

    public abstract class Command
    {
        public abstract string EnglishName { get; }

        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

        internal Result Run(RhinoDoc doc) => RunCommand(doc, RunMode.Interactive);
    }
}

namespace Rhino.PlugIns
{
    public enum LoadReturnCode { Success = 1 }

    public abstract class PlugIn
    {
        protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;

        internal LoadReturnCode Load(ref string errorMessage) => OnLoad(ref errorMessage);
    }
}
