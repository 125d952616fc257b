using System.Collections.Generic;
using Utils;
using System.Linq;
using System;
using Newtonsoft.Json;
using Utils.Graph;
using ClipperLib;

namespace Geometry
{
	public class HalfEdge
	{
		readonly Graph<IntPoint, Edge> graph;
		public Graph<IntPoint, Edge> Graph => graph;

		// We create a graph out a of lines. A line will be a edge made of two points.
		// One point can be shared between edges, that is the key to create an graph of connecting lines.
		public HalfEdge(IEnumerable<PFLine> lines)
		{
			// Duplicate lines are dropped first so that each segment yields exactly one pair of
			// opposite half-edges.
			var uniqueLines = Geo.RemoveDuplicates(lines.ToList());

			// We need to create a point only once. Here we group them by it's coordinates. 
			var points = uniqueLines.SelectMany(a => a.Points).GroupBy(a => new {X = a.X, Y = a.Y}).Select(a => a.First()).ToList();
			// Edges refer to nodes by index into the deduplicated point list; IndexOf relies on
			// each endpoint equalling one of the kept points.
			List<Edge> edges = uniqueLines.Select(a => new Edge(points.IndexOf(a.Points[0]), points.IndexOf(a.Points[1]))).ToList();

			// We add edges in both directions.
			edges.AddRange(uniqueLines.Select(a => new Edge(points.IndexOf(a.Points[1]), points.IndexOf(a.Points[0]))).ToList());

			graph = new Graph<IntPoint, Edge>(points, edges);
		}

		public IEnumerable<PFPolygon> ConstructInternalPolygons()
		{
			// Every half-edge ends up in exactly one face, so the outer boundary of each connected
			// set of lines also comes back as a face.
			var polys = ConstructPolygons().ToList();
			for (int t = 0; t < polys.Count; t++)
			{
				polys[t].MakeCCW();
			}

			// Now order it by area but remove the biggest since that is the outer contour
			List<PFPolygon> sorted = polys.OrderBy(a => a.Area()).ToList();
			// With CCW winding the outer contour has the largest area; a single connected
			// component is assumed, otherwise other outer contours stay in the list. Empty input
			// throws here.
			sorted.RemoveLast();
			
			sorted.ForEach(a => a.Simplify());
			return sorted;
		}

		public IEnumerable<PFPolygon> ConstructPolygons()
		{
			return CreatePolygons().Select(ConstructPolygon);
		}

		IEnumerable<List<int>> CreatePolygons()
		{
			var polygons = new List<List<int>>();
			// Loops until every half-edge belongs to some face; each face starts from the lowest
			// unused edge index.
			while (polygons.Sum(a => a.Count) < Graph.Edges.Count)
			{
				polygons.Add(new List<int> { Enumerable.Range(0, Graph.Edges.Count).Except(polygons.SelectMany(a => a)).First() });
				while (true)
				{
					var selectedPolygon = polygons.Last();

					var sortedEdges = PossibleEdges(polygons, selectedPolygon);
					if (sortedEdges.None())
						break;

					var first = sortedEdges.First();
					var start = Graph.Nodes[Graph.Edges[selectedPolygon.First()].From];
					var end = Graph.Nodes[Graph.Edges[selectedPolygon.Last()].To];

					// Once the walk is back at its start, it only closes if the start edge turns
					// at least as sharply as the best unused candidate; otherwise it continues
					// through the shared node.
					if (Geo.SamePoint(start, end))
					{
						var a1 = Geo.Angle(start, Graph.Nodes[Graph.Edges[selectedPolygon.Last()].From], Graph.Nodes[Graph.Edges[first].To]);
						var a2 = Geo.Angle(start, Graph.Nodes[Graph.Edges[selectedPolygon.Last()].From], Graph.Nodes[Graph.Edges[selectedPolygon.First()].To]);
						if (a1 < a2)
						{
							break;			
						}
					}

					selectedPolygon.Add(first);
				}
			}
			
			return polygons;
		}

		/// <summary>
		/// Candidates are unused half-edges leaving the current end node, ordered by turning angle
		/// so the first one is the sharpest turn, which keeps the walk on one face.
		/// </summary>
		IOrderedEnumerable<int> PossibleEdges(List<List<int>> polygons, List<int> selectedPolygon)
		{
			// Make sure we cannot go over the same edge twice
			return Enumerable.Range(0, Graph.Edges.Count).Except(polygons.SelectMany(a => a)).Where(a => Graph.Edges[a].From == Graph.Edges[selectedPolygon.Last()].To)
				.OrderByDescending(a => Geo.Angle(Graph.Nodes[Graph.Edges[selectedPolygon.Last()].To], Graph.Nodes[Graph.Edges[selectedPolygon.Last()].From], Graph.Nodes[Graph.Edges[a].To]));
		}

		PFPolygon ConstructPolygon(List<int> polyIn)
		{
			// Each half-edge adds its From node, so the closing point is not repeated.
			return new PFPolygon(polyIn.Select(a => Graph.Nodes[Graph.Edges[a].From]));
		}
	}
}
