/*
 * Builds a Unity mesh from the convex hull of a point set using MIConvexHull. GenerateMesh wraps
 * the input as Vertex3, takes the hull's points and triangular faces, and turns each face into
 * three indices into the hull point list. GetMesh then builds the mesh with one shared vertex per
 * point. GetFlatMesh takes the same inputs but gives every triangle its own vertices and a face
 * normal.
 */
using System.Collections.Generic;
using UnityEngine;
using MIConvexHull;

public static class ConvexHull
{
    public static Mesh GenerateMesh(Vector3[] vertices)
    {
        Vertex3[] positions = new Vertex3[vertices.Length];

        for(int ii = 0; ii < vertices.Length; ii++)
        {
            positions[ii] = new Vertex3(vertices[ii]);
        }

        ConvexHullCreationResult<Vertex3, Face3> convexHull = MIConvexHull.ConvexHull.Create<Vertex3, Face3>(positions);
        List<Vertex3> convexHullVertices = new List<Vertex3>(convexHull.Result.Points);
        List<Face3> convexHullFaces = new List<Face3>(convexHull.Result.Faces);
        List<int> convexHullIndices = new List<int>();

        foreach(Face3 face in convexHullFaces)
        {
            // Each IndexOf is a linear search, so building the indices costs faces × hull points.
            convexHullIndices.Add(convexHullVertices.IndexOf(face.Vertices[0]));
            convexHullIndices.Add(convexHullVertices.IndexOf(face.Vertices[1]));
            convexHullIndices.Add(convexHullVertices.IndexOf(face.Vertices[2]));
        }

        return GetMesh(convexHullVertices.ToArray(), convexHullIndices.ToArray());

    }

    /// <summary>
    /// Emits three new vertices per triangle, so its triangle indices are simply ii, ii+1 and ii+2,
    /// e.g. 12 hull faces give 36 vertices. All three vertices share one normal from the cross
    /// product of two edges.
    /// </summary>
    static Mesh GetFlatMesh(Vertex3[] convexHullVertices, int[] convexHullIndices)
    {
        Mesh mesh = new Mesh();
        List<Vector3> vertices = new List<Vector3>();
        List<Vector3> normals = new List<Vector3>();
        List<int> triangles = new List<int>();

        for(int ii = 0; ii < convexHullIndices.Length; ii += 3)
        {
            int index0 = convexHullIndices[ii];
            int index1 = convexHullIndices[ii + 1];
            int index2 = convexHullIndices[ii + 2];

            Vector3 vertex0 = new Vector3((float)convexHullVertices[index0].x, (float)convexHullVertices[index0].y, (float)convexHullVertices[index0].z);
            Vector3 vertex1 = new Vector3((float)convexHullVertices[index1].x, (float)convexHullVertices[index1].y, (float)convexHullVertices[index1].z);
            Vector3 vertex2 = new Vector3((float)convexHullVertices[index2].x, (float)convexHullVertices[index2].y, (float)convexHullVertices[index2].z);
            Vector3 normal = Vector3.Cross(vertex0 - vertex1, vertex0 - vertex2);
            normal.Normalize();
            triangles.Add(ii);
            triangles.Add(ii + 1);
            triangles.Add(ii + 2);
            vertices.Add(vertex0);
            vertices.Add(vertex1);
            vertices.Add(vertex2);
            normals.Add(normal);
            normals.Add(normal);
            normals.Add(normal);

        }

        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.normals = normals.ToArray();
        mesh.RecalculateBounds();
        mesh.RecalculateTangents();
        return mesh;
    }

    /// <summary>
    /// Keeps one vertex per hull point and uses the point's direction from the local origin as its
    /// normal, e.g. the point (0, 2, 0) gets an upward normal.
    /// </summary>
    static Mesh GetMesh(Vertex3[] convexHullVertices, int[] convexHullIndices)
    {
        Mesh mesh = new Mesh();
        List<Vector3> vertices = new List<Vector3>();
        List<Vector3> normals = new List<Vector3>();
        List<int> triangles = new List<int>();

        for(int ii = 0; ii < convexHullVertices.Length; ii++)
        {
            Vector3 vertex = new Vector3((float)convexHullVertices[ii].x, (float)convexHullVertices[ii].y, (float)convexHullVertices[ii].z);
            vertices.Add(vertex);
            Vector3 normal = vertex.normalized;
            normals.Add(normal);
        }

        for (int ii = 0; ii < convexHullIndices.Length; ii += 3)
        {
            int index0 = convexHullIndices[ii];
            int index1 = convexHullIndices[ii + 1];
            int index2 = convexHullIndices[ii + 2];

            Vector3 vertex0 = new Vector3((float)convexHullVertices[index0].x, (float)convexHullVertices[index0].y, (float)convexHullVertices[index0].z);
            Vector3 vertex1 = new Vector3((float)convexHullVertices[index1].x, (float)convexHullVertices[index1].y, (float)convexHullVertices[index1].z);
            Vector3 vertex2 = new Vector3((float)convexHullVertices[index2].x, (float)convexHullVertices[index2].y, (float)convexHullVertices[index2].z);
            
            // Indices are found again by exact Vector3 match, and each ToArray call copies the
            // whole vertex list.
            triangles.Add(GetVertexIndex(vertex0, vertices.ToArray()));
            triangles.Add(GetVertexIndex(vertex1, vertices.ToArray()));
            triangles.Add(GetVertexIndex(vertex2, vertices.ToArray()));
        }

        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.normals = normals.ToArray();
        mesh.RecalculateBounds();
        mesh.RecalculateTangents();
        return mesh;
    }

    /// <summary>
    /// Returns the first index whose vector exactly equals v, or 0 when none matches.
    /// </summary>
    static int GetVertexIndex(Vector3 v, Vector3[] vertices)
    {
        int index = 0;

        for(int ii = 0; ii < vertices.Length; ii++)
        {
            if (v.Equals(vertices[ii]))
            {
                index = ii;
                break;
            }
        }

        return index;

    }
}

    /// <summary>
    /// Concrete face type that MIConvexHull's generic creation needs; it adds nothing to
    /// ConvexFace.
    /// </summary>
    public class Face3 : ConvexFace<Vertex3, Face3>
    {

    }
