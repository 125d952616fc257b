/*
 * Checks the PlanFinder license, offering sign-up when none exists, and on success writes the
 * license type into the custom settings file.
 */
using PluginUtils;
using Rhino;
using System.Windows.Interop;
using Yolo.Settings;

#pragma warning disable IDE1006 // Naming Styles

namespace PlanFinderRhino8.Shared;

static class Utils
{
     internal const string PlanFinderFeedbackPrefix = "[PlanFinder] ";

     /// <summary>
     /// When no license exists, the sign-up dialog is shown and the check is repeated, with 5
     /// rather than daysToNotCheck. Failure is reported on the Rhino command line.
     /// </summary>
     internal static Rhino.Commands.Result CheckLicense(int daysToNotCheck, out CheckResult licenseResult)
     {
          PluginUtils.Utilities.EnsureAppDataFolderExistence("PlanFinder");
          var check = new PluginUtils.Check("PlanFinder");
          licenseResult = check.CheckLicense(daysToNotCheck);
          if (!licenseResult.LicenseExists)
          {
               var licenseUtilities = new RevitRhino.LicenseUtils(RhinoApp.MainWindowHandle(), "PlanFinder");
               var signedUp = licenseUtilities.SignUp();
               if (!signedUp)
               {
                    RhinoApp.WriteLine("Not a successful sign up");
                    return Rhino.Commands.Result.Failure;
               }
               licenseResult = check.CheckLicense(5);
          }
          if (!licenseResult.Ok)
          {
               Rhino.RhinoApp.WriteLine(licenseResult.FeedBack);
               return Rhino.Commands.Result.Failure;
          }
          SaveLicenseTypeToSettings(licenseResult.LicenseType);
          return Rhino.Commands.Result.Success;
     }

     /// <summary>
     /// Loads the settings before changing only LicenseType, so the other loaded values are written
     /// back unchanged.
     /// </summary>
     private static void SaveLicenseTypeToSettings(int licenseType)
     {
          var path = PluginUtils.Utilities.GetCustomSettingsPath("PlanFinder");
          CustomSettingsPresenter.Load(path);
          CustomSettingsPresenter.CustomSettings.LicenseType = licenseType;
          CustomSettingsPresenter.Save(path);
     }
}
