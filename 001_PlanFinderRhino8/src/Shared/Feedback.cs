/*
 * Writes messages to the Rhino command line, each prefixed with a PlanFinder tag that marks it as
 * neutral feedback, a warning or an error.
 */
using Rhino;

namespace PlanFinderRhino8.Shared
{
    internal class Feedback
    {
        /// <summary>
        /// The distinct prefixes let users tell the three message kinds apart in the shared
        /// command-line output.
        /// </summary>
        private const string feedbackIndication = "[PlanFinder Feedback] ";
        private const string warningIndication = "[PlanFinder Warning] ";
        private const string errorIndication = "[PlanFinder Error] ";

        internal static void GiveNeutral(string message)
        {
            RhinoApp.WriteLine(feedbackIndication + message);
        }

        internal static void GiveWarning(string message)
        {
            RhinoApp.WriteLine(warningIndication + message);
        }

        internal static void GiveError(string message)
        {
            RhinoApp.WriteLine(errorIndication + message);
        }
    }
}
