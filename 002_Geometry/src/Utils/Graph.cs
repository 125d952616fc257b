namespace Utils.Graph;

public class Edge(int from, int to)
{
    public int From { get; } = from;
    public int To { get; } = to;
}

/// <summary>
/// Nodes, and edges that refer to them by index.
/// </summary>
public class Graph<TNode, TEdge>(List<TNode> nodes, List<TEdge> edges) where TEdge : Edge
{
    public List<TNode> Nodes { get; } = nodes;
    public List<TEdge> Edges { get; } = edges;
}

/// <summary>
/// Each edge joins its two nodes both ways; an edge from a node to itself is allowed.
/// </summary>
public class UndirectedGraph<TNode, TEdge>(List<TNode> nodes, List<TEdge> edges) : Graph<TNode, TEdge>(nodes, edges) where TEdge : Edge;
