/*
 * Scatters rocks over an island's top surface. A coroutine walks the top triangles, picks some at
 * random, builds a mesh through RockGenerator, and places a coloured rock with a convex collider
 * on the triangle, yielding a frame between steps. Awake loads the cube mesh that RockGenerator
 * copies, so it must run before any rock is built. Both random sources are seeded from the island
 * seed, so placement and base colour follow from it.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using MIConvexHull;
using UnityEngine;

public class ProceduralRocks : MonoBehaviour
{
    public int verticesPerMeter;
    public Material rockMaterial;

    [Space(10)]
    public float islandRockDensity;
    [Space(20)]
    public float minSize;
    public float maxSize;
    public AnimationCurve sizeCurve;
    public AnimationCurve sizeComponentVariationCurve;

    [Space(10)]
    public float minJitter;
    public float maxJitter;

    [Space(10)]
    [Range(0, 1)]
    public float islandColorWeight;
    public AnimationCurve colorSaturationCurve;
    public float colorJitter;

    private void Awake()
    {
        RockGenerator.InitializeCubeMesh();
    }

    public void GenerateRocksOnIsland(Island island)
    {
        StartCoroutine(GenerateRocksOnIslandOverTime(island));
    }

    private IEnumerator GenerateRocksOnIslandOverTime(Island island)
    {
        // A triangle gets a rock when a uniform draw exceeds 1 - islandRockDensity, so a density
        // of 0.2 puts rocks on about 20% of triangles.
        float rockThreshold = 1 - islandRockDensity;

        System.Random random = new System.Random(island.settings.seed - 1);

        UnityEngine.Random.InitState(island.settings.seed - 1);
        Color averageIslandColor = Color.HSVToRGB(UnityEngine.Random.value, colorSaturationCurve.Evaluate(
            UnityEngine.Random.value), UnityEngine.Random.value);

        yield return null;

        // Vertices i, i+1 and i+2 are read as one triangle, so the top mesh must hold three
        // unshared vertices per triangle in triangle order; the triangles array is only used for
        // its length.
        for(int i = 0; i < island.topMeshData.triangles.Length; i += 3)
        {
            if((float)random.NextDouble() > rockThreshold)
            {
                Vector3 triangleCenter = (island.topMeshData.vertices[i] + island.topMeshData.vertices[i + 1] + island.topMeshData.vertices[i + 2]) / 3;
                // The centre is sunk half a unit here and raised by half the rock's vertical
                // extent once the mesh exists, leaving the rock partly buried.
                triangleCenter.y -= 0.5f;
                Vector3 normal =
                    Vector3.Cross(island.topMeshData.vertices[i + 1] - island.topMeshData.vertices[i],
                   island.topMeshData.vertices[i + 2] - island.topMeshData.vertices[i]);

                int seed = random.Next();
                Vector3 size = GenerateSizeCurve(random);
                float jitter = (float)random.NextDouble() * (maxJitter - minJitter) + minJitter;

                Mesh rockMesh = RockGenerator.GenerateRock(seed, verticesPerMeter, size, jitter);
                yield return null;

                GameObject gameObject = new GameObject();

                MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
                meshFilter.mesh = rockMesh;

                MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
                meshRenderer.material = rockMaterial;
                // The base colour gets per-channel noise of up to ±colorJitter, then is blended
                // toward the island's colour at the triangle's first vertex; islandColorWeight 0
                // keeps the rock colour and 1 copies the island.
                meshRenderer.material.color = Color.Lerp(new Color(averageIslandColor.r + (UnityEngine.Random.value * 2 - 1) * colorJitter,
                    averageIslandColor.g + (UnityEngine.Random.value * 2 - 1) * colorJitter, averageIslandColor.b + (UnityEngine.Random.value * 2 - 1) * colorJitter), island.topMeshData.colors[i], islandColorWeight);

                MeshCollider meshCollider = gameObject.AddComponent<MeshCollider>();
                meshCollider.convex = true;

                Transform transform = gameObject.transform;
                transform.parent = island.topGameObject.transform;

                triangleCenter.y += rockMesh.bounds.extents.y * 0.5f;

                transform.localPosition = triangleCenter;
                transform.rotation = Quaternion.FromToRotation(Vector3.up, normal * 0.5f);

                yield return null;
            }
        }
    }

    /// <summary>
    /// Each axis maps sizeCurve onto minSize..maxSize, so with min 1, max 3 and a curve value of
    /// 0.5 it is 2; y and z are then pulled toward x by sizeComponentVariationCurve, where 0 gives
    /// x and 1 keeps their own value.
    /// </summary>
    private Vector3 GenerateSizeCurve(System.Random random)
    {
        Vector3 size = new Vector3();
        size.x = sizeCurve.Evaluate((float)random.NextDouble()) * (maxSize - minSize) + minSize;
        size.y = sizeCurve.Evaluate((float)random.NextDouble()) * (maxSize - minSize) + minSize;
        size.z = sizeCurve.Evaluate((float)random.NextDouble()) * (maxSize - minSize) + minSize;

        size.y = Mathf.Lerp(size.x, size.y, sizeComponentVariationCurve.Evaluate((float)random.NextDouble()));
        size.z = Mathf.Lerp(size.x, size.z, sizeComponentVariationCurve.Evaluate((float)random.NextDouble()));

        return size;
    }
}
