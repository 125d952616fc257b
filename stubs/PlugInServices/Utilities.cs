// Stand-in for the maker's plug-in services (not the real ones): the plug-in's folders and its
// error log, kept in the user's application-data folder.
namespace PluginUtils
{
    public static class Utilities
    {
        internal static string AppDataFolder(string product) =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), product);

        public static void EnsureAppDataFolderExistence(string product) => Directory.CreateDirectory(AppDataFolder(product));

        public static string GetCustomSettingsPath(string product) => Path.Combine(AppDataFolder(product), "CustomSettings.json");

        /// <summary>
        /// The Assets folder beside the plug-in assembly.
        /// </summary>
        public static string GetAssetsPath() => Path.Combine(Path.GetDirectoryName(typeof(Utilities).Assembly.Location), "Assets");
    }
}

namespace PluginUtils.ErrorLogging
{
    public static class Logger
    {
        public static void LogError(Exception exception, string product, int version)
        {
            Utilities.EnsureAppDataFolderExistence(product);
            File.AppendAllText(Path.Combine(Utilities.AppDataFolder(product), "log.txt"), $"{DateTime.Now:u} version {version}: {exception}{Environment.NewLine}");
        }
    }
}
