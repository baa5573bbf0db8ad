/*
 * Holds vertex, triangle and colour arrays until CreateMesh copies them into a new Mesh with
 * normals and bounds recalculated.
 */
using UnityEngine;

// Mesh arrays made off the main thread's Unity objects; flat: vertices[i] belongs to triangles[i].
public class MeshData
{
    public Vector3[] vertices;
    public int[] triangles;
    public Color[] colors;

    public MeshData(Vector3[] vertices, int[] triangles, Color[] colors)
    {
        this.vertices = vertices;
        this.triangles = triangles;
        this.colors = colors;
    }

    public float MinVertexHeight
    {
        get
        {
            float min = float.MaxValue;
            for (int i = 0; i < vertices.Length; i++)
            {
                min = Mathf.Min(min, vertices[i].y);
            }
            // With no vertices the answer is 0 rather than float.MaxValue.
            return vertices.Length > 0 ? min : 0;
        }
    }

    public Mesh CreateMesh()
    {
        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.colors = colors;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        return mesh;
    }
}
