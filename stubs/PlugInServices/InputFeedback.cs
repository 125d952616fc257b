// Stand-in for the plan window's feedback types (WPF does not run here): which input the user asks
// to pick again.
namespace WPF.InputFeedback
{
    public enum InputEntityType { EntrancePoint, Facade }

    public enum InputGeometryType { Point, Lines }

    public class InputFeedback(InputEntityType inputEntityType, InputGeometryType inputGeometryType)
    {
        public InputEntityType InputEntityType { get; } = inputEntityType;
        public InputGeometryType InputGeometryType { get; } = inputGeometryType;
    }
}
