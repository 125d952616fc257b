// Plain stand-in for Rhino 8's RhinoCommon (not the real program): user picks are typed on the
// command line. The prompt is printed and a line is read from standard input: objects by their name
// or their index in the document, a point as x,y[,z]; an empty line cancels.
using System.Globalization;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Input
{
    public enum GetResult { Cancel = 1, Point = 4, Object = 12 }
}

namespace Rhino.Input.Custom
{
    public delegate bool GetObjectGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex);

    [Flags]
    public enum GeometryAttributeFilter { None = 0, ClosedCurve = 2 }

    public class GetObject
    {
        string prompt = "";
        GetObjectGeometryFilter customFilter;
        Result result = Result.Cancel;
        ObjRef[] picked = [];

        public ObjectType GeometryFilter { get; set; }
        public GeometryAttributeFilter GeometryAttributeFilter { get; set; }

        public void SetCommandPrompt(string prompt) => this.prompt = prompt;

        /// <summary>
        /// Nothing is selected beforehand here: every pick is typed.
        /// </summary>
        public void DisablePreSelect() { }

        public void SetCustomGeometryFilter(GetObjectGeometryFilter filter) => customFilter = filter;

        public GetResult Get() => GetMultiple(1, 1);

        /// <summary>
        /// Asks again until the typed objects pass the filters and their number is within the bounds.
        /// </summary>
        public GetResult GetMultiple(int minimumNumber, int maximumNumber)
        {
            var objects = RhinoDoc.ActiveDoc.Objects.objects;
            var candidates = objects.Where(Accepts).Select(o => o.Attributes.Name ?? objects.IndexOf(o).ToString(CultureInfo.InvariantCulture));
            while (true)
            {
                RhinoApp.WriteLine($"{prompt} ({string.Join(" ", candidates)}):");
                var line = Console.ReadLine();
                if (string.IsNullOrWhiteSpace(line))
                {
                    (result, picked) = (Result.Cancel, []);
                    return GetResult.Cancel;
                }
                var typed = line.Split([' ', ','], StringSplitOptions.RemoveEmptyEntries)
                    .Select(t => objects.FirstOrDefault(o => o.Attributes.Name == t)
                        ?? (int.TryParse(t, out var i) && i >= 0 && i < objects.Count ? objects[i] : null)).ToList();
                // A maximum of 0 accepts no pick here, while RhinoCommon treats 0 as no upper
                // limit.
                if (typed.All(o => o != null && Accepts(o)) && typed.Count >= minimumNumber && typed.Count <= maximumNumber)
                {
                    (result, picked) = (Result.Success, typed.Select(o => new ObjRef(o)).ToArray());
                    return GetResult.Object;
                }
                RhinoApp.WriteLine($"Not a valid pick: {line}");
            }
        }

        bool Accepts(RhinoObject o) =>
            (GeometryFilter == ObjectType.None || (GeometryFilter & o.ObjectType) != 0)
            && (!GeometryAttributeFilter.HasFlag(GeometryAttributeFilter.ClosedCurve) || o.Geometry is Curve { IsClosed: true })
            && (customFilter == null || customFilter(o, o.Geometry, ComponentIndex.Unset));

        public Result CommandResult() => result;

        public ObjRef Object(int index) => picked[index];

        public ObjRef[] Objects() => picked.ToArray();
    }

    public class GetPointDrawEventArgs(Point3d currentPoint) : EventArgs
    {
        public Point3d CurrentPoint { get; } = currentPoint;
        public DisplayPipeline Display { get; } = new();
    }

    public class GetPoint
    {
        string prompt = "";
        Result result = Result.Cancel;
        Point3d point;

        /// <summary>
        /// Raised once, for the typed point.
        /// </summary>
        public event EventHandler<GetPointDrawEventArgs> DynamicDraw;

        public void SetCommandPrompt(string prompt) => this.prompt = prompt;

        public GetResult Get()
        {
            while (true)
            {
                RhinoApp.WriteLine($"{prompt} (x,y[,z]):");
                var line = Console.ReadLine();
                if (string.IsNullOrWhiteSpace(line))
                {
                    result = Result.Cancel;
                    return GetResult.Cancel;
                }
                // Commas only separate values here, so a number must use a point as its decimal
                // mark, and a typed x,y gets z = 0.
                var values = line.Split(',').Select(v => double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : double.NaN).ToList();
                if ((values.Count == 2 || values.Count == 3) && values.All(v => !double.IsNaN(v)))
                {
                    point = new Point3d(values[0], values[1], values.Count == 3 ? values[2] : 0);
                    DynamicDraw?.Invoke(this, new GetPointDrawEventArgs(point));
                    result = Result.Success;
                    return GetResult.Point;
                }
                RhinoApp.WriteLine($"Not a point: {line}");
            }
        }

        public Result CommandResult() => result;

        public Point3d Point() => point;
    }
}
