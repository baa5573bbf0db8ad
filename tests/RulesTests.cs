/*
 * Provides the shared base for all rule tests and checks world generation: biome choice, seeded
 * islands and rocks, object spawning, hull and Voronoi meshes, rock field unloading and cleanup of
 * far tracked objects. xUnit builds a new class instance for each test, so the base constructor
 * resets static engine and game state before every test. The mesh tests share one check that welds
 * nearby vertices and then requires a closed, outward-facing surface.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public abstract class RulesBase
{
    /// <summary>
    /// Clears the engine host and every static the tests touch: the local player, the world origin,
    /// its move callback, the wind and the cleanup list. This way no test sees objects or handlers
    /// left over from another.
    /// </summary>
    protected RulesBase()
    {
        EngineHost.Reset();
        Mirror.NetworkBehaviour.localPlayer = null;
        FloatingWorldOrigin.origin = null;
        FloatingWorldOrigin.OnOriginMoved = null;
        Wind.wind = Vector3.zero;
        ProceduralIslands.cleanupList.Clear();
    }

    /// <summary>
    /// Steps the engine at a fixed 1/60 s, so 60 frames make one simulated second.
    /// </summary>
    protected static void Frames(int n)
    {
        for (int i = 0; i < n; i++) EngineHost.Frame(1f / 60f);
    }

    /// <summary>
    /// Creates a fresh origin transform and stores it as the static world origin that helpers
    /// parent to.
    /// </summary>
    protected static Transform Origin() => FloatingWorldOrigin.origin = new GameObject("World Origin").transform;

    protected static GameObject Make(string name, Transform parent, Vector3 localPosition)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.localPosition = localPosition;
        return go;
    }
}

public class WorldRules : RulesBase
{
    /// <summary>
    /// Each pair of cases sits just below and exactly at a cut, pinning the cuts at 0.167, 0.475
    /// and 0.695 and the side each value falls on.
    /// </summary>
    [Theory]
    [InlineData(0.1669f, Biomes.Biome.Desert)]
    [InlineData(0.167f, Biomes.Biome.Lush)]
    [InlineData(0.4749f, Biomes.Biome.Lush)]
    [InlineData(0.475f, Biomes.Biome.Cold)]
    [InlineData(0.6949f, Biomes.Biome.Cold)]
    [InlineData(0.695f, Biomes.Biome.Exotic)]
    public void HueThresholds(float hue, Biomes.Biome biome) => Assert.Equal(biome, Biomes.GetBiome(hue));

    /// <summary>
    /// The hues of these colours: red (0) and yellow (about 0.1667) give Desert, green (1/3) gives
    /// Lush, blue (2/3) gives Cold and magenta (5/6) gives Exotic.
    /// </summary>
    [Theory]
    [InlineData(1f, 0f, 0f, Biomes.Biome.Desert)]
    [InlineData(1f, 1f, 0f, Biomes.Biome.Desert)]
    [InlineData(0f, 1f, 0f, Biomes.Biome.Lush)]
    [InlineData(0f, 0f, 1f, Biomes.Biome.Cold)]
    [InlineData(1f, 0f, 1f, Biomes.Biome.Exotic)]
    public void ColourAndGradientMiddleKeyGiveTheBiome(float r, float g, float b, Biomes.Biome biome)
    {
        var color = new Color(r, g, b);
        Assert.Equal(biome, Biomes.GetBiome(color));
        // The colour becomes the middle key at 0.5 between black and white, and the gradient must
        // give the same biome as the colour alone.
        var gradient = new Gradient { colorKeys = new[] { new GradientColorKey(Color.black, 0), new GradientColorKey(color, 0.5f), new GradientColorKey(Color.white, 1) } };
        Assert.Equal(biome, Biomes.GetBiome(gradient));
    }

    /// <summary>
    /// Generates the island for a seed at coordinate (2, -1) and returns it from the callback. The
    /// result is null unless GenerateIsland runs the callback before it returns.
    /// </summary>
    static Island Generate(int seed)
    {
        var gradient = new Gradient { colorKeys = new[] { new GradientColorKey(Color.yellow, 0), new GradientColorKey(Color.green, 0.5f), new GradientColorKey(Color.white, 1) } };
        Island island = null;
        IslandGenerator.GenerateIsland(new Island.Settings(seed, 40, 8, 6, 12, 4, 0.5f, gradient), new Vector2Int(2, -1), result =>
        {
            Assert.Equal(new Vector2Int(2, -1), result.Item2);
            island = result.Item1;
        });
        return island;
    }

    [Fact]
    public void SameSettingsGiveTheSameIslandAndAnotherSeedAnother()
    {
        Island a = Generate(11), b = Generate(11), c = Generate(12);
        Assert.Equal(a.topMeshData.vertices, b.topMeshData.vertices);
        Assert.Equal(a.topMeshData.colors, b.topMeshData.colors);
        Assert.Equal(a.bottomMeshData.vertices, b.bottomMeshData.vertices);
        Assert.NotEqual(a.topMeshData.vertices, c.topMeshData.vertices);
        // The gradient's middle key is green, so the biome is Lush.
        Assert.Equal(Biomes.Biome.Lush, a.biome);
    }

    [Theory]
    [InlineData(0.2f)]
    [InlineData(1f)]
    public void ObjectsSpawnByAbundanceUpToEveryTriangle(float abundance)
    {
        Island island = Generate(11);
        island.topGameObject = new GameObject("Island");
        var holder = new GameObject("Procedural World");
        holder.SetActive(false);
        var islands = holder.AddComponent<ProceduralIslands>();
        islands.minObjectSubtypes = 1;
        islands.maxObjectSubtypes = 2;
        islands.objectWeightingCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
        // Equal minimum and maximum fix the abundance, and the weighting curve is flat at 1.
        islands.minObjetAbundance = islands.maxObjectAbundance = abundance;
        islands.objectAbundanceCurve = islands.objectScaleCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        var variant = new GameObject("Tree");
        variant.AddComponent<MeshRenderer>().material = new Material((Shader)null);
        var tree = ScriptableObject.CreateInstance<ProceduralObject>();
        tree.variants = new[] { variant };
        // The single object type is allowed in the island's own biome, so it always qualifies.
        tree.biomes = new[] { new ProceduralObject.Biome { biome = island.biome } };
        islands.GenerateObjects(island, new[] { tree }, 1);
        int triangles = island.topMeshData.triangles.Length / 3;
        // Takes the curve value times the top mesh's vertex count, capped at one object per
        // triangle. For abundance 1 the curve gives 1, so the cap decides.
        int expected = Mathf.Min((int)(islands.objectAbundanceCurve.Evaluate(abundance) * island.topMeshData.vertices.Length), triangles);
        // Guards against a trivially small case: the expected count must exceed a quarter of the
        // triangles.
        Assert.True(expected > triangles / 4);
        Assert.Equal(expected, island.topGameObject.transform.childCount);
    }

    /// <summary>
    /// A triangle (a, b, c) adds the directed edges a→b, b→c and c→a, so the neighbour across a→b
    /// must hold b→a, exactly once. Each normal must point away from the vertex centroid.
    /// </summary>
    static void AssertClosedAndOutward(Mesh mesh)
    {
        Vector3[] v = mesh.vertices;
        int[] t = mesh.triangles;
        // At least 12 indices, meaning four triangles, the fewest a closed solid can have.
        Assert.True(t.Length >= 12);
        var ids = new Dictionary<(int, int, int), int>();
        int Id(Vector3 p)
        {
            // Rounding to 1e-4 gives vertices that share a position the same id, so edges join
            // across split vertices.
            var key = (Mathf.RoundToInt(p.x * 1e4f), Mathf.RoundToInt(p.y * 1e4f), Mathf.RoundToInt(p.z * 1e4f));
            if (!ids.TryGetValue(key, out int id)) ids[key] = id = ids.Count;
            return id;
        }
        Vector3 centre = Vector3.zero;
        foreach (var p in v) centre += p;
        centre /= v.Length;
        var edges = new Dictionary<(int, int), int>();
        for (int i = 0; i < t.Length; i += 3)
        {
            Vector3 a = v[t[i]], b = v[t[i + 1]], c = v[t[i + 2]];
            Assert.True(Vector3.Dot(Vector3.Cross(b - a, c - a), (a + b + c) / 3 - centre) > 0, $"triangle {i / 3} faces inward");
            int[] k = { Id(a), Id(b), Id(c) };
            for (int j = 0; j < 3; j++)
            {
                var edge = (k[j], k[(j + 1) % 3]);
                edges[edge] = edges.GetValueOrDefault(edge) + 1;
            }
        }
        foreach (var edge in edges)
        {
            Assert.Equal(1, edge.Value);
            Assert.True(edges.ContainsKey((edge.Key.Item2, edge.Key.Item1)), $"edge {edge.Key} has no opposite");
        }
    }

    /// <summary>
    /// A random vector in the unit cube centred on zero is normalised and scaled, putting each
    /// point on the sphere. The seed makes the set repeatable.
    /// </summary>
    static Vector3[] Points(int seed, int count, float radius)
    {
        var random = new System.Random(seed);
        var points = new Vector3[count];
        for (int i = 0; i < count; i++)
            points[i] = new Vector3((float)random.NextDouble() - 0.5f, (float)random.NextDouble() - 0.5f, (float)random.NextDouble() - 0.5f).normalized * radius;
        return points;
    }

    [Fact]
    public void HullMeshIsClosedAndKeepsOnlyOuterPoints()
    {
        // 40 points at radius 5 enclose 20 points at radius 2, so only the outer 40 may remain as
        // hull vertices.
        var points = new List<Vector3>(Points(3, 40, 5));
        points.AddRange(Points(4, 20, 2));
        Mesh mesh = ConvexHull.GenerateMesh(points.ToArray());
        AssertClosedAndOutward(mesh);
        Assert.Equal(40, mesh.vertexCount);
    }

    [Fact]
    public void VoronoiMeshIsClosed()
    {
        var points = Points(5, 30, 3);
        // Point i is scaled by 0.3 + i/30, from 0.3 up to about 1.27, so the points fill a volume
        // instead of a shell.
        for (int i = 0; i < points.Length; i++) points[i] *= 0.3f + i / 30f;
        AssertClosedAndOutward(Voronoi.GenerateVoronoiMesh(points, new Vector3(10, 0, -4)));
    }

    [Fact]
    public void RockIsClosedOfItsSizeAndTheSameForTheSameSeed()
    {
        // Called before GenerateRock as a required first step.
        RockGenerator.InitializeCubeMesh();
        var size = new Vector3(2, 1, 1.5f);
        Mesh rock = RockGenerator.GenerateRock(5, 4, size, 0.3f);
        AssertClosedAndOutward(rock);
        foreach (var (mesh, asked) in new[] { (rock, size), (RockGenerator.GenerateRock(5, 4, new Vector3(4, 1, 1.5f), 0.3f), new Vector3(4, 1, 1.5f)) })
        {
            Vector3 b = mesh.bounds.size;
            // Each bounds axis must lie between half and one and a half times the requested size,
            // checked for two sizes.
            Assert.All(new[] { b.x / asked.x, b.y / asked.y, b.z / asked.z }, ratio => Assert.InRange(ratio, 0.5f, 1.5f));
        }
        Assert.Equal(rock.vertices, RockGenerator.GenerateRock(5, 4, size, 0.3f).vertices);
        Assert.NotEqual(rock.vertices, RockGenerator.GenerateRock(6, 4, size, 0.3f).vertices);
    }

    [Fact]
    public void RockFieldUnloadLetsGoOfDriftedRocks()
    {
        Transform origin = Origin();
        float s = ProceduralIslands.chunkSize;
        var field = new RockFieldGenerator.RockField { coordinate = new Vector2Int(1, -1) };
        // Rocks are placed relative to the field: one 0.4 chunk sizes off on both axes, and four
        // 0.6 off along a single axis each.
        field.gameObject = Make("Rock Field", origin, new Vector3(1.5f * s, 40, -0.5f * s));
        GameObject Rock(float x, float z)
        {
            var rock = Make("Rock", field.gameObject.transform, new Vector3(x, 10, z));
            field.rocks.Add(rock);
            return rock;
        }
        GameObject inside = Rock(0.4f * s, -0.4f * s);
        var drifted = new[] { Rock(-0.6f * s, 0), Rock(0.6f * s, 0), Rock(0, -0.6f * s), Rock(0, 0.6f * s) };
        // Only the rock within range must stay listed and become inactive. Each drifted rock must
        // return to the world origin and stay active. Load reactivates the kept rock.
        field.Unload();
        Assert.Equal(new[] { inside }, field.rocks);
        Assert.False(inside.activeInHierarchy);
        foreach (var rock in drifted)
        {
            Assert.Same(origin, rock.transform.parent);
            Assert.True(rock.activeInHierarchy);
        }
        field.Load();
        Assert.True(inside.activeInHierarchy);
    }

    /// <summary>
    /// The holder is inactive, so Awake and Start of ProceduralIslands don't run. The test calls
    /// CleanupObjects itself, with one player at the origin, a distance limit of 100 and a lowest
    /// height of -50.
    /// </summary>
    static ProceduralIslands Cleaner(Transform origin)
    {
        var holder = new GameObject("Procedural World");
        holder.SetActive(false);
        var islands = holder.AddComponent<ProceduralIslands>();
        islands.players = new[] { Make("Player", origin, new Vector3(0, 0, 0)).transform };
        islands.maxObjectDistanceFromPlayer = 100;
        islands.minObjectHeight = -50;
        return islands;
    }

    /// <summary>
    /// Registers the object in the static list that CleanupObjects walks.
    /// </summary>
    static GameObject Tracked(string name, Transform origin, Vector3 position)
    {
        var go = Make(name, origin, position);
        ProceduralIslands.cleanupList.Add(go);
        return go;
    }

    /// <summary>
    /// Drains the cleanup coroutine in one go, then steps a frame so Unity's deferred Destroy takes
    /// effect before the == null checks.
    /// </summary>
    static void RunCleanup(ProceduralIslands islands)
    {
        var cleanup = islands.CleanupObjects();
        while (cleanup.MoveNext()) { }
        Frames(1);
    }

    [Fact]
    public void CleanupKeepsNearObjectsAndShipsWithAnActiveStation()
    {
        Transform origin = Origin();
        // Everything here, the player included, is a child of this moved origin.
        origin.position = new Vector3(100, -30, 0);
        var islands = Cleaner(origin);
        GameObject near = Tracked("Near", origin, new Vector3(10, 0, 10));
        // A local y of -60 is under -50 both locally and in world space (-90), while Near sits at
        // world y -30.
        GameObject low = Tracked("Low", origin, new Vector3(10, -60, 10));
        GameObject far = Tracked("Far", origin, new Vector3(300, 0, 0));
        // The ship part is as far away as Far, but it is grouped with an active respawn station,
        // so it must survive.
        GameObject ship = Tracked("Ship Part", origin, new Vector3(300, 0, 0));
        var station = Make("Respawn Station", origin, new Vector3(301, 0, 0)).AddComponent<RespawnStation>();
        station.isActive = true;
        AirshipGroup.CreateGroup(station).AddPart(ship.AddComponent<AirshipPart>());
        RunCleanup(islands);
        // The survivors stay listed in their original order, and the removed objects are
        // destroyed.
        Assert.Equal(new[] { near, ship }, ProceduralIslands.cleanupList);
        Assert.True(near && ship);
        Assert.True(low == null && far == null);
    }

    [Fact]
    public void CleanupLetsGoOfAFarLooseRock()
    {
        Transform origin = Origin();
        var islands = Cleaner(origin);
        GameObject rock = Tracked("Rock", origin, new Vector3(300, 0, 0));
        rock.AddComponent<FloatingRigidbody>();
        RunCleanup(islands);
        Assert.Empty(ProceduralIslands.cleanupList);
        Assert.True(rock == null);
    }
}
