/*
 * Wraps the folder picker and the save-file dialog. TryGetFolderWithRhinoFiles prompts again
 * through PickFolder until the chosen folder holds .3dm files, and PromptFileName asks for an
 * output path.
 */
using System.IO;
using Rhino;
using PlanFinderRhino8.Shared;
using Yolo;

namespace PlanFinderRhino8.Parsing
{
    class InputOutput
    {
        /// <summary>
        /// Returns the .3dm paths found directly in the picked folder, not in its subfolders;
        /// cancelling returns an empty array.
        /// </summary>
        internal static string[] TryGetFolderWithRhinoFiles()
        {
            var folderWithRhinoFiles = new string[0];

            do
            {
                var pickedFolder = PickFolder();

                // PickFolder returns an empty string on cancel, which ends the loop.
                if (pickedFolder == "") break;

                folderWithRhinoFiles = Directory.GetFiles(pickedFolder,
                    "*.3dm",
                    SearchOption.TopDirectoryOnly);
                
                if (folderWithRhinoFiles.Length == 0)
                {
                    RhinoApp.WriteLine("Please select a folder which contains .3dm files");
                }
            } while (folderWithRhinoFiles.Length == 0);

            return folderWithRhinoFiles;
        }

        internal static string PickFolder()
        {
            var dialog = new FolderPicker {InputPath = "c:"};
            if (dialog.ShowDialog() == true)
            {
                return dialog.ResultPath;
            }

            return "";
        }

        internal static string PromptFileName(out bool successful)
        {
            var dialog = new System.Windows.Forms.SaveFileDialog
            {
                Filter = "(*.json)|*.json|All(*.*)|*"
            };

            var result = dialog.ShowDialog();

            // Both OK and Yes count as success; any other result sets successful to false and
            // returns an empty string.
            if (result == System.Windows.Forms.DialogResult.OK || result == System.Windows.Forms.DialogResult.Yes)
            {
                successful = true;

                return dialog.FileName;
            }

            successful = false;
            return "";
        }
    }
}
