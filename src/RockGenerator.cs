using System.Linq;
using System.Collections.Generic;
using MIConvexHull;
using UnityEngine;

/// <summary>
/// Generates rock meshes.
/// </summary>
public static class RockGenerator
{
    public static Mesh primitiveCube;

    /// <summary>
    /// Initializes the cube mesh.
    /// </summary>
    public static void InitializeCubeMesh()
    {
        if(primitiveCube == null)
        {
            primitiveCube = Resources.Load("Meshes/Cube", typeof(Mesh)) as Mesh;
        }
    }

    /// <summary>
    /// Generates a rock mesh.
    /// </summary>
    /// <param name="seed">The seed of the rock mesh.</param>
    /// <param name="verticesPerMeter">The amount of vertices per meter of size.</param>
    /// <param name="size">The size of the rock.</param>
    /// <param name="jitter">The amount of jitter in randomly generated jitter points.</param>
    /// <returns>The generated rock mesh.</returns>
    public static Mesh GenerateRock(int seed, int verticesPerMeter, Vector3 size, float jitter)
    {
        verticesPerMeter *= (int)size.magnitude;
        if(verticesPerMeter < 10)
        {
            verticesPerMeter = 10;
        }
        else if(verticesPerMeter > 200)
        {
            verticesPerMeter = 200;
        }

        Mesh mesh = DuplicateMesh(primitiveCube);

        Vector3[] vertices = mesh.vertices;
        for(int i = 0; i < vertices.Length; i++)
        {
            vertices[i] = new Vector3(vertices[i].x * size.x,
                vertices[i].y * size.y, vertices[i].z * size.z);
        }

        mesh.vertices = vertices;

        UnityEngine.Random.InitState(seed);

        vertices = new Vector3[verticesPerMeter];

        for(int i = 0; i < verticesPerMeter; i++)
        {
            Vector3 point = MeshUtilities.GetRandomPointOnMesh(mesh);

            float jitterMin = 1f - jitter * 0.5f;
            float jitterMax = 1f + jitter * 0.5f;

            point *= UnityEngine.Random.Range(jitterMin, jitterMax);
            vertices[i] = point;
        }

        Object.Destroy(mesh);
        mesh = MeshUtilities.FlattenMesh(GenerateVoronoiMesh(vertices, Vector3.zero));

        mesh.RecalculateNormals();
        return mesh;
    }

    private static Mesh GenerateVoronoiMesh(Vector3[] points, Vector3 origin)
    {
        Vertex3[] voronoiPoints = new Vertex3[points.Length + 1];

        for(int i = 0; i < points.Length; i++)
        {
            voronoiPoints[i] = new Vertex3(points[i] + origin);
        }

        voronoiPoints[voronoiPoints.Length - 1] = new Vertex3(origin);

        var voronoiMesh = VoronoiMesh.Create<Vertex3, Cell3>(voronoiPoints);

        var voronoiVertices = new List<Vector3>();

        foreach(var edge in voronoiMesh.Edges)
        {
            voronoiVertices.Add(edge.Source.Center);
        }

        voronoiVertices = voronoiVertices.Distinct().ToList();

        return ConvexHull.GenerateMesh(voronoiVertices.ToArray());
    }

    /// <summary>
    /// Duplicates a mesh.
    /// </summary>
    /// <param name="mesh">The mesh to be duplicated</param>
    /// <returns>A duplicate of the mesh.</returns>
    public static Mesh DuplicateMesh(Mesh mesh)
    {
        Mesh newMesh = new Mesh();

        newMesh.vertices = mesh.vertices;
        newMesh.triangles = mesh.triangles;
        newMesh.normals = mesh.normals;

        return newMesh;
    }
}
