// Stand-in for MIConvexHull's Delaunay/Voronoi: 3D Delaunay tetrahedra from the lower hull of the points lifted to 4D.
using System.Collections.Generic;

namespace MIConvexHull
{
    public abstract class TriangulationCell<TVertex, TCell> where TVertex : IVertex where TCell : TriangulationCell<TVertex, TCell>
    {
        public TVertex[] Vertices { get; set; }
    }

    public class VoronoiEdge<TVertex, TCell> where TVertex : IVertex where TCell : TriangulationCell<TVertex, TCell>
    {
        public TCell Source { get; set; }
        public TCell Target { get; set; }
    }

    public class VoronoiMesh<TVertex, TCell, TEdge> where TVertex : IVertex where TCell : TriangulationCell<TVertex, TCell> where TEdge : VoronoiEdge<TVertex, TCell>
    {
        public IEnumerable<TEdge> Edges { get; internal set; }
    }

    public static class VoronoiMesh
    {
        // Cells are the Delaunay tetrahedra (the Voronoi vertices); an edge joins two cells that share a face.
        public static VoronoiMesh<TVertex, TCell, VoronoiEdge<TVertex, TCell>> Create<TVertex, TCell>(IList<TVertex> data)
            where TVertex : IVertex where TCell : TriangulationCell<TVertex, TCell>, new()
        {
            var points = new double[data.Count][];
            for (int i = 0; i < points.Length; i++) points[i] = data[i].Position;
            var edges = new List<VoronoiEdge<TVertex, TCell>>();
            var open = new Dictionary<long, TCell>();
            foreach (var f in Hull.Build(points, 4, 1e-10))
            {
                if (f.N[3] >= -1e-10) continue; // upper or vertical: not a tetrahedron of the triangulation
                var cell = new TCell { Vertices = new TVertex[4] };
                for (int k = 0; k < 4; k++) cell.Vertices[k] = data[f.V[k]];
                for (int skip = 0; skip < 4; skip++)
                {
                    long key = Hull.Key(Hull.Without(f.V, skip));
                    if (open.Remove(key, out var other)) edges.Add(new VoronoiEdge<TVertex, TCell> { Source = other, Target = cell });
                    else open.Add(key, cell);
                }
            }
            return new VoronoiMesh<TVertex, TCell, VoronoiEdge<TVertex, TCell>> { Edges = edges };
        }
    }
}
