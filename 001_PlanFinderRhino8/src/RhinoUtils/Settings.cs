using Rhino;

namespace RhinoUtils
{
    public static class Settings
    {
        /// <summary>
        /// Plan units (millimetres) in one model unit.
        /// </summary>
        public static readonly Dictionary<UnitSystem, double> rhinoScaleFactors = new()
        {
            [UnitSystem.Millimeters] = 1,
            [UnitSystem.Centimeters] = 10,
            [UnitSystem.Meters] = 1000,
            [UnitSystem.Inches] = 25.4,
            [UnitSystem.Feet] = 304.8
        };
    }
}
