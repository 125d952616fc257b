/*
 * Chooses which plan the runner builds, and forms each PF command's name.
 */
namespace RhinoUtils
{
    public enum CommandType { Rectangular, Concave, ParametricPlan, DWG, GenerateNetwork }
}
