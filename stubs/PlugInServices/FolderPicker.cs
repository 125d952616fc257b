// Stand-in for the Windows shell folder dialog, a COM object that does not exist here: the folder
// is typed on the command line, as the host's picks are. An empty line cancels.
namespace Yolo
{
    public class FolderPicker
    {
        public string InputPath { get; set; }
        public string ResultPath { get; set; }

        /// <summary>
        /// Asks again until an existing folder is typed.
        /// </summary>
        public bool? ShowDialog()
        {
            while (true)
            {
                Rhino.RhinoApp.WriteLine("Folder:");
                var line = Console.ReadLine()?.Trim();
                if (string.IsNullOrEmpty(line))
                    return false;
                if (Directory.Exists(line))
                {
                    ResultPath = line;
                    return true;
                }
                Rhino.RhinoApp.WriteLine($"No such folder: {line}");
            }
        }
    }
}
