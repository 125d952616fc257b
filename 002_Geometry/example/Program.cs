// Splits an L-shaped floor plan (millimetres) into rooms with a divider line, prints each room's
// area, then the largest empty rectangle of the L-shaped room.
using ClipperLib;
using Geometry;

var plan = new PFPolygon(new[]
{
    new IntPoint(0, 0), new IntPoint(8000, 0), new IntPoint(8000, 4000),
    new IntPoint(5000, 4000), new IntPoint(5000, 7000), new IntPoint(0, 7000)
});
var divider = new PFLine(6500, 0, 6500, 4000);

var rooms = plan.Split([divider]).ToList();
foreach (var room in rooms)
    Console.WriteLine($"room {string.Join(" ", room.Points)}: {room.Area() / 1e6:0.00} m2");

var largestRoom = rooms.OrderBy(r => r.Area()).Last();
var rectangle = largestRoom.LargestEmptyRectangle(true, []);
Console.WriteLine($"largest empty rectangle: x {rectangle.X.Va}..{rectangle.X.Vb}, y {rectangle.Y.Va}..{rectangle.Y.Vb}, {rectangle.Area() / 1e6:0.00} m2");
