using Newtonsoft.Json;
using Yolo.Furnishing;

namespace Yolo.Settings
{
    public static class Furniture
    {
        public static readonly HashSet<FurnitureType> doors = [FurnitureType.DoorEntrance, FurnitureType.Door];

        /// <summary>
        /// Door widths in millimetres.
        /// </summary>
        public static readonly Dictionary<FurnitureType, double> doorWidths = new()
        {
            [FurnitureType.DoorEntrance] = 1000,
            [FurnitureType.Door] = 900
        };
    }

    /// <summary>
    /// The user's settings; widths in millimetres.
    /// </summary>
    public class CustomSettings
    {
        public bool Bake3D { get; set; }
        public bool BakeFurniture { get; set; } = true;
        public bool BakeRevitAssetAsGroup { get; set; }
        public int LicenseType { get; set; }
        public double InteriorWallWidth { get; set; } = 100;
        public double ExteriorWallWidth { get; set; } = 200;

        public double HalfWallWidthInterior() => InteriorWallWidth / 2;

        public double HalfWallWidthExterior() => ExteriorWallWidth / 2;
    }

    /// <summary>
    /// Holds the settings in use, kept as JSON at the path given.
    /// </summary>
    public static class CustomSettingsPresenter
    {
        public static CustomSettings CustomSettings { get; set; } = new();

        /// <summary>
        /// A missing file leaves the defaults.
        /// </summary>
        public static void Load(string path)
        {
            CustomSettings = File.Exists(path) ? JsonConvert.DeserializeObject<CustomSettings>(File.ReadAllText(path)) : new();
        }

        public static void Save(string path) => File.WriteAllText(path, JsonConvert.SerializeObject(CustomSettings, Formatting.Indented));
    }
}
