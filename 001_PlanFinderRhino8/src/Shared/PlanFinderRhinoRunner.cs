/*
 * Runs one plan command end to end. It checks the license, gathers input through Input, converts
 * it with ConvertInput, and shows the plan window as a modal dialog. It reopens the window for as
 * long as the window asks to repick input, and bakes the resulting plan when requested. Any
 * exception is logged, and the command still reports Success.
 */
using Geometry;
using PluginUtils.ErrorLogging;
using RhinoUtils;
using System;
using System.Windows;
using System.Windows.Interop;
using Utils;
using Yolo.Settings;

#pragma warning disable IDE1006 // Naming Styles

namespace PlanFinderRhino8.Shared;

public class PlanFinderRhinoRunner
{
     private readonly Rhino.RhinoDoc doc;

     public PlanFinderRhinoRunner(Rhino.RhinoDoc doc)
     {
          this.doc = doc;
     }

     internal Rhino.Commands.Result Run(CommandType commandType)
     {
          try
          {
               var result = Utils.CheckLicense(5, out _);
               if (result != Rhino.Commands.Result.Success)
               {
                    return result;
               }
               // These two command types return right after the license check; nothing else in
               // this method handles them.
               if (commandType == CommandType.DWG || commandType == CommandType.GenerateNetwork)
               {
                    return Rhino.Commands.Result.Success;
               }

               var unitSystem = doc.ModelUnitSystem;
               var inputUser = new InputUser(commandType == CommandType.Rectangular, unitSystem);
               var input = new Input(inputUser);
               if (!input.FetchInput(commandType))
               {
                    return Rhino.Commands.Result.Failure;
               }

               var convertInput = new ConvertInput(inputUser, unitSystem);

               // The boundary polygon is built once; repicking only changes entrance or facade
               // data, so it stays valid across window iterations.
               var polygon = convertInput.Conversion.CurveToPolygon2D(inputUser.Boundary);
               var assetsPath = PluginUtils.Utilities.GetAssetsPath();
               WPF.WindowRhino windowRhino;
               bool repickInput;
               do
               {
                    windowRhino = new WPF.WindowRhino(
                         convertInput.Boundary,
                         convertInput.InternalWalls,
                         convertInput.Facades,
                         convertInput.EntrancePoints,
                         convertInput.EntranceLines,
                         commandType,
                         assetsPath, polygon);

                    // Sets Rhino's main window as the owner of the dialog.
                    new WindowInteropHelper(windowRhino).Owner = Rhino.RhinoApp.MainWindowHandle();
                    if (!windowRhino.ParsedCorrectly)
                    {
                         PlanFinderRhinoUtils.WriteError(windowRhino.ErrorMessages);
                         return Rhino.Commands.Result.Failure;
                    }

                    windowRhino.WindowState = WindowState.Maximized;
                    windowRhino.WindowState = WindowState.Normal;
                    windowRhino.ShowDialog();
                    // A non-null InputFeedBack means the window asked for a repick. InputUser is
                    // updated in place, ConvertInput is rebuilt from it, and a new window is
                    // created on the next pass.
                    repickInput = windowRhino.InputFeedBack != null;
                    if (repickInput)
                    {
                         input.RepickInput(windowRhino.InputFeedBack);
                         convertInput = new ConvertInput(inputUser, unitSystem);
                    }
               } while (repickInput);

               if (windowRhino.Bake)
               {
                    // Uses the Conversion from the last ConvertInput, which matches the input
                    // shown in the final window.
                    Bake.Run(windowRhino.Model.PlanModel.GetRotatedPlan(), convertInput.Conversion, this.doc, CustomSettingsPresenter.CustomSettings.Bake3D);
               }
          }
          catch (Exception e)
          {
               // After logging, control falls through to the Success return below.
               LogError(e);
          }

          return Rhino.Commands.Result.Success;
     }

     private void LogError(Exception e)
     {
          Logger.LogError(e, "PlanFinder", PluginInfo.version);
          Rhino.RhinoApp.WriteLine(e.ToString());
     }
}
