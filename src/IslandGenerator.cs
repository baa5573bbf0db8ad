/*
 * Makes a seeded random source from the settings, lays a square grid over a disc whose rim wobbles
 * with noise, and computes a top height and a bottom depth for every grid point. BuildMeshData
 * turns each height field into flat-shaded triangles, the top coloured from the gradient by height
 * and the bottom darkened from the gradient's start colour; the finished island goes to the
 * callback with its coordinate.
 */
using System;
using System.Linq;
using UnityEngine;

// Builds an island's meshes from its settings alone (same settings, same island); makes no Unity objects.
public static class IslandGenerator
{
    public static void GenerateIsland(Island.Settings settings, Vector2Int coordinate, Action<(Island, Vector2Int)> onGenerated)
    {
        Island island = new Island(settings);
        System.Random random = new System.Random(settings.seed);
        // Grid resolution grows with size but is held between 8 and 60 cells: size 50 gives 25
        // cells and 26 points per row, size 10 gives 8.
        int cells = Mathf.Clamp(settings.size / 2, 8, 60);
        int row = cells + 1;
        int octaves = Mathf.Max(settings.octaves, 1);
        float noiseScale = Mathf.Max(settings.noiseScale, 0.01f);
        // offsets[0] shapes the rim, offsets[1] the underside, and offsets[2] onward one per
        // octave; all come from the seed in that order.
        Vector2[] offsets = new Vector2[octaves + 2];
        for (int i = 0; i < offsets.Length; i++)
        {
            offsets[i] = new Vector2((float)random.NextDouble() * 2000 - 1000, (float)random.NextDouble() * 2000 - 1000);
        }

        Vector2[] ground = new Vector2[row * row];
        float[] top = new float[row * row];
        float[] bottom = new float[row * row];
        for (int j = 0; j < row; j++)
        {
            for (int i = 0; i < row; i++)
            {
                // square grid onto a disc, whose rim wobbles with noise around the angle
                float u = i * 2f / cells - 1, v = j * 2f / cells - 1;
                // Maps the square onto the unit disc: the corner u = v = 1 goes to about (0.707,
                // 0.707), radius 1.
                float x = u * Mathf.Sqrt(1 - v * v * 0.5f), z = v * Mathf.Sqrt(1 - u * u * 0.5f);
                // Clamped to 1 so the falloffs below stay real and non-negative.
                float rho = Mathf.Min(1, Mathf.Sqrt(x * x + z * z));
                float angle = Mathf.Atan2(z, x);
                // Perlin noise lies roughly in 0 to 1, so the rim radius runs from about 0.375 to
                // 0.625 of size.
                float edge = settings.size * 0.5f * (0.75f + 0.5f * Mathf.PerlinNoise(offsets[0].x + Mathf.Cos(angle) * 1.5f, offsets[0].y + Mathf.Sin(angle) * 1.5f));
                x *= edge;
                z *= edge;

                float noise = 0, amplitude = 1, frequency = 1, total = 0;
                for (int o = 0; o < octaves; o++)
                {
                    noise += amplitude * Mathf.PerlinNoise(x / noiseScale * frequency + offsets[o + 2].x, z / noiseScale * frequency + offsets[o + 2].y);
                    total += amplitude;
                    // Persistence above 1 is inverted, so amplitudes always shrink: 2 acts as 0.5.
                    amplitude *= settings.persistence > 1 ? 1 / settings.persistence : settings.persistence;
                    frequency *= 2;
                }
                int k = j * row + i;
                ground[k] = new Vector2(x, z);
                // Dividing by total normalises the octave sum; the factor 1 - rho⁴ flattens the
                // top to zero at the rim.
                top[k] = settings.topHeight * Mathf.Clamp01(noise / total) * (1 - Mathf.Pow(rho, 4));
                float under = Mathf.Clamp01(Mathf.PerlinNoise(x / noiseScale + offsets[1].x, z / noiseScale + offsets[1].y));
                // The underside follows a half-ellipse sqrt(1 - rho²), scaled by noise to between
                // 0.6 and 1 of bottomHeight.
                bottom[k] = settings.bottomHeight * Mathf.Sqrt(1 - rho * rho) * (0.6f + 0.4f * under);
            }
        }

        // The floor stops division by zero when every height is 0.
        float topMax = Mathf.Max(top.Max(), 0.0001f);
        float bottomMax = Mathf.Max(bottom.Max(), 0.0001f);
        Color underside = settings.gradient.Evaluate(0);
        island.topMeshData = BuildMeshData(cells, ground, top, h => settings.gradient.Evaluate(h / topMax));
        // The deepest underside triangle is halfway from the gradient's start colour to black.
        island.bottomMeshData = BuildMeshData(cells, ground, bottom, h => Color.Lerp(underside, Color.black, 0.5f * h / bottomMax));
        island.biome = Biomes.GetBiome(settings.gradient);
        // The callback runs synchronously, before GenerateIsland returns.
        onGenerated((island, coordinate));
    }

    // Flat triangles, two per grid cell, wound so their normals face up; one colour per triangle.
    static MeshData BuildMeshData(int cells, Vector2[] ground, float[] heights, Func<float, Color> color)
    {
        int row = cells + 1;
        // Six vertices per grid cell, none shared, so each triangle keeps its own colour and
        // normal.
        Vector3[] vertices = new Vector3[cells * cells * 6];
        int[] triangles = new int[vertices.Length];
        Color[] colors = new Color[vertices.Length];
        int n = 0;
        void Add(int a, int b, int c)
        {
            // A triangle's colour comes from the mean of its three corner heights.
            Color triangleColor = color((heights[a] + heights[b] + heights[c]) / 3);
            foreach (int k in new[] { a, b, c })
            {
                vertices[n] = new Vector3(ground[k].x, heights[k], ground[k].y);
                colors[n] = triangleColor;
                triangles[n] = n;
                n++;
            }
        }
        for (int j = 0; j < cells; j++)
        {
            for (int i = 0; i < cells; i++)
            {
                int a = j * row + i;
                // True in the lower-left and upper-right quadrants: with 8 cells, i and j both
                // below 4 or both 4 or above.
                if ((i < cells / 2) == (j < cells / 2))
                {
                    // diagonals toward the centre, so no triangle has all three corners on the rim
                    Add(a, a + row, a + row + 1);
                    Add(a, a + row + 1, a + 1);
                }
                else
                {
                    Add(a, a + row, a + 1);
                    Add(a + row, a + row + 1, a + 1);
                }
            }
        }
        return new MeshData(vertices, triangles, colors);
    }
}
