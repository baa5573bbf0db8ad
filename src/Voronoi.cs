/*
 * Builds a mesh from a Voronoi diagram. The given points, offset by origin, plus origin itself go
 * to MIConvexHull's Voronoi builder. The distinct Center values of every edge's Source cell then
 * become the points meshed by ConvexHull.GenerateMesh.
 */
using System.Collections.Generic;
using UnityEngine;
using MIConvexHull;
using System.Linq;

public static class Voronoi
{
    public static Mesh GenerateVoronoiMesh(Vector3[] points, Vector3 origin)
    {
        Vertex3[] positions = new Vertex3[points.Length + 1];

        for(int ii = 0; ii < points.Length; ii++)
        {
            positions[ii] = new Vertex3(points[ii] + origin);
        }
        // Origin goes in the last slot, which is why the array is one longer than points.
        positions[positions.Length - 1] = new Vertex3(origin);
        

        VoronoiMesh<Vertex3, Cell3, VoronoiEdge<Vertex3, Cell3>> mesh = MIConvexHull.VoronoiMesh.Create<Vertex3, Cell3>(positions);

        List<Vector3> voronoiVertices = new List<Vector3>();

        foreach(var edge in mesh.Edges)
        {
            voronoiVertices.Add(edge.Source.Center);
        }
        // Distinct uses Vector3 equality, dropping centers that several edges share.
        voronoiVertices = voronoiVertices.Distinct().ToList();       

        return ConvexHull.GenerateMesh(voronoiVertices.ToArray());

    }

}
