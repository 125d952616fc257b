using Newtonsoft.Json;

namespace Utils;

public static class IO
{
    public static void CreateDirectoryIfNotExists(string path)
    {
        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);
    }

    /// <summary>
    /// Writes the object as indented JSON; addExtension appends ".json" to the path.
    /// </summary>
    public static void SaveSerialized(object value, string path, bool addExtension)
    {
        File.WriteAllText(addExtension ? path + ".json" : path, JsonConvert.SerializeObject(value, Formatting.Indented));
    }
}
