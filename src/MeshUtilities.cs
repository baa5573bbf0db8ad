/*
 * Two mesh helpers: one picks a random surface point on a random triangle, the other returns an
 * unshared-vertex copy of a mesh so its normals come out flat.
 */
using UnityEngine;

public static class MeshUtilities
{
    // A point on a random triangle of the mesh, drawn with UnityEngine.Random.
    public static Vector3 GetRandomPointOnMesh(Mesh mesh)
    {
        Vector3[] vertices = mesh.vertices;
        int[] triangles = mesh.triangles;
        // Index of a random triangle's first entry; every triangle is equally likely whatever its
        // area.
        int triangle = Random.Range(0, triangles.Length / 3) * 3;
        float a = Random.value;
        float b = Random.value;
        // Folding a + b > 1 back keeps the point inside the triangle while staying uniform over
        // it; a = 0.7, b = 0.6 becomes 0.3, 0.4.
        if (a + b > 1)
        {
            a = 1 - a;
            b = 1 - b;
        }
        Vector3 v0 = vertices[triangles[triangle]];
        return v0 + a * (vertices[triangles[triangle + 1]] - v0) + b * (vertices[triangles[triangle + 2]] - v0);
    }

    // A copy in which every triangle has its own three vertices.
    public static Mesh FlattenMesh(Mesh mesh)
    {
        Vector3[] vertices = mesh.vertices;
        Color[] colors = mesh.colors;
        int[] triangles = mesh.triangles;
        Vector3[] flatVertices = new Vector3[triangles.Length];
        // Colours are copied only when there is exactly one per vertex; otherwise the copy has
        // none.
        Color[] flatColors = new Color[colors != null && colors.Length == vertices.Length ? triangles.Length : 0];
        int[] flatTriangles = new int[triangles.Length];
        for (int i = 0; i < triangles.Length; i++)
        {
            flatVertices[i] = vertices[triangles[i]];
            if (flatColors.Length > 0)
            {
                flatColors[i] = colors[triangles[i]];
            }
            flatTriangles[i] = i;
        }
        Mesh flat = new Mesh();
        flat.vertices = flatVertices;
        flat.triangles = flatTriangles;
        if (flatColors.Length > 0)
        {
            flat.colors = flatColors;
        }
        flat.RecalculateNormals();
        flat.RecalculateBounds();
        return flat;
    }
}
