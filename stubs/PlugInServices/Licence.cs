// Stand-in for the licence server and its client, and for the sign-up service (not the real
// services): no licence exists here and none can be made, so every check refuses and nobody is
// signed up.
namespace PluginUtils
{
    public class CheckResult
    {
        public bool LicenseExists { get; set; }
        public bool Ok { get; set; }
        public string FeedBack { get; set; }
        public int LicenseType { get; set; }
    }

    public class Check(string product)
    {
        public CheckResult CheckLicense(int daysToNotCheck) => new() { FeedBack = $"No {product} licence was found." };
    }
}

namespace RevitRhino
{
    public class LicenseUtils(IntPtr owner, string product)
    {
        public bool SignUp()
        {
            Rhino.RhinoApp.WriteLine($"Signing up for {product} is not available here.");
            return false;
        }
    }
}
