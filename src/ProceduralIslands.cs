/*
 * Streams procedurally generated chunks around each player and builds islands on them. Every
 * Update, UpdateChunks marks the square of chunks within chunkViewDistance of each player as
 * active. It generates unseen ones as a rock field or island and, when a player has moved, unloads
 * chunks no longer covered. Islands come back from IslandGenerator through a queue, and
 * InstantiateIsland turns at most one per frame into placed meshes with rocks, trees and bushes.
 * The static chunks dictionary ties this together, with null meaning claimed but not yet built,
 * while CleanupObjects prunes the static cleanupList over several frames.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ProceduralIslands : MonoBehaviour
{
    [Header("Rendering")]
    public Material vertexColorsMaterial;
    public int chunkViewDistance;
    public Transform[] players;
    /// <summary>
    /// There is one entry per player, filled in Start and refreshed after each player's pass in
    /// UpdateChunks; comparing against it decides whether an unload pass runs.
    /// </summary>
    Vector3[] prevPlayerPosition;
    [Space(10f)]
    public static int chunkSize = 500;
    /// <summary>
    /// The dictionary is static, so it is shared and outlives this component. A null value marks a
    /// coordinate already claimed whose chunk object has not been stored yet, which stops it being
    /// generated twice.
    /// </summary>
    public static Dictionary<Vector2Int, IChunkObject> chunks = new();
    [Space(10f)]
    public int minIslandSize = 10;
    public int maxIslandSize = 150;
    public float minNoiseScale = 0.03f;
    public float maxNoiseScale = 0.7f;
    public float minTopHeight = 0.08f;
    public float maxTopHeight = 0.24f;
    public float minBottomHeight = 0.2f;
    public float maxBottomHeight = 0.6f;
    public int minOctaves = 4;
    public int maxOctaves = 6;
    public float minPersistence = 1f;
    public float maxPersistence = 10f;
    public AnimationCurve normalCurve;
    public AnimationCurve sizeCurve;
    /// <summary>
    /// Finished islands wait here with their chunk coordinate until Update instantiates them.
    /// </summary>
    private readonly Queue<(Island, Vector2Int)> islandGenerationQueue = new();
    private ProceduralRocks proceduralRocks;
    private RockFieldGenerator rockFieldGenerator;
    public float verticesPerMeter = 15;
    public int maxObjectDistanceFromPlayer;
    /// <summary>
    /// These are the bounds for RandomHeight, the y at which each island's top is placed.
    /// </summary>
    public static float minHeight = -230, maxHeight = 260;
    public int minObjectHeight;
    [Space(10f)]
    [Space(20f)]
    public ProceduralObject[] trees;
    public ProceduralObject[] bushes;
    public static float RandomHeight
    {
        get
        {
            return Random.Range(minHeight, maxHeight);
        }
    }
    public int minObjectSubtypes;
    public int maxObjectSubtypes;
    public AnimationCurve objectWeightingCurve;
    [Range(0f, 1f)]
    public float minObjetAbundance;
    [Range(0f, 1f)]
    public float maxObjectAbundance;
    public AnimationCurve objectAbundanceCurve;
    [Range(0f, 1f)]
    public float foliageVertexColorWeighting = 0.6f, woodVertexColorWeighting = 0.2f;
    [Range(0f, 1f)]
    public float foliageColorJitter = 0.2f, woodColorJitter = 0.0f;
    public Color woodBaseColor;
    [Range(0f, 1f)]
    public float woodBaseColorWeight;
    public AnimationCurve objectScaleCurve;
    public float objectScaleJitter;
    /// <summary>
    /// Holds the chunks currently loaded; LoadChunk adds to it and the unload pass removes whatever
    /// no player's view square covered.
    /// </summary>
    public List<Vector2Int> activeChunks = new();
    /// <summary>
    /// Holds objects that CleanupObjects checks and may destroy; being static, one list is shared
    /// by every instance.
    /// </summary>
    public static List<GameObject> cleanupList = new();
    private void Start()
    {
        // The static dictionary keeps its entries across scene loads, so stale chunks from an
        // earlier run are dropped before the first pass.
        chunks.Clear();
        proceduralRocks = GetComponent<ProceduralRocks>();
        rockFieldGenerator = GetComponent<RockFieldGenerator>();
        prevPlayerPosition = new Vector3[players.Length];
        for (int i = 0; i < players.Length; i++)
        {
            prevPlayerPosition[i] = players[i].localPosition;
        }
        // Passing false makes every player count as moved, so the unload pass runs on this first
        // call.
        UpdateChunks(false);
    }
    private void Update()
    {
        // At most one queued island becomes GameObjects per frame, spreading mesh and object
        // creation over several frames.
        if (islandGenerationQueue.Count > 0)
        {
            InstantiateIsland(islandGenerationQueue.Dequeue());
        }
        UpdateChunks(true);
    }
    void UpdateChunks(bool checkPlayerPos)
    {
        // Collects every coordinate inside some player's view square this pass, whether newly
        // loaded or already active; the unload pass keeps only these.
        HashSet<Vector2Int> activatedChunks = new();
        void LoadChunk(Vector2Int coordinate)
        {
            // A coordinate that is already active is only recorded in activatedChunks; otherwise
            // it is reloaded if known or generated if new.
            if (!activeChunks.Contains(coordinate))
            {
                // check if chunk has already been generated
                if (chunks.ContainsKey(coordinate))
                {
                    // The ?. skips coordinates that are still null because their island is queued
                    // or still being generated.
                    chunks[coordinate]?.Load();
                }
                // chunk has not been generated, generate it
                else
                {
                    // Claiming the key with null before generating makes later passes take the
                    // Load branch instead of generating again.
                    chunks.Add(coordinate, null);
                    // About one new chunk in ten becomes a rock field and the rest become islands.
                    if (UnityEngine.Random.value > 0.9f)
                    {
                        rockFieldGenerator.GenerateRockField(coordinate);
                    }
                    else
                    {
                        // The island comes back through QueueIsland, so it is instantiated later
                        // in Update rather than here.
                        IslandGenerator.GenerateIsland(RandomSettings(), coordinate, QueueIsland);
                    }
                }
                activeChunks.Add(coordinate);
            }
            activatedChunks.Add(coordinate);
        }
        bool unloadInactiveChunks = false;
        // activate chunks around each player
        for (int i = 0; i < players.Length; i++)
        {
            // only a player who moved calls for the unload pass; a player standing still keeps their chunks active all the same
            if (!checkPlayerPos || Vector3.Distance(players[i].localPosition, prevPlayerPosition[i]) != 0)
            {
                unloadInactiveChunks = true;
            }
            // Example with chunkSize 500: a player at x = 1200, z = -30 is in chunk (2, -1),
            // because FloorToInt rounds negative values down rather than toward zero.
            Vector2Int playerChunk = new(Mathf.FloorToInt(players[i].localPosition.x / chunkSize), Mathf.FloorToInt(players[i].localPosition.z / chunkSize));
            Vector2Int coordinate = playerChunk;
            LoadChunk(coordinate);
            // Ring j walks the perimeter of the square of radius j. Starting at corner (+j, +j),
            // it takes 2j steps down in y, 2j left in x, 2j up in y and 2j right in x, loading 8j
            // chunks. For j = 1 that is (1,1), (1,0), (1,-1), (0,-1), (-1,-1), (-1,0), (-1,1),
            // (0,1) relative to the player's chunk. The centre plus rings 1..V therefore fill a
            // (2V+1) by (2V+1) square.
            for (int j = 1; j <= chunkViewDistance; j++)
            {
                coordinate.x = playerChunk.x + j;
                coordinate.y = playerChunk.y + j;
                int sideLength = j * 2;
                for (int k = 0; k < sideLength; k++)
                {
                    LoadChunk(coordinate);
                    coordinate.y--;
                }
                for (int k = 0; k < sideLength; k++)
                {
                    LoadChunk(coordinate);
                    coordinate.x--;
                }
                for (int k = 0; k < sideLength; k++)
                {
                    LoadChunk(coordinate);
                    coordinate.y++;
                }
                for (int k = 0; k < sideLength; k++)
                {
                    LoadChunk(coordinate);
                    coordinate.x++;
                }
            }
            // The position is updated after loading, so the next frame compares against this
            // frame's position.
            prevPlayerPosition[i] = players[i].localPosition;
        }
        if (unloadInactiveChunks)
        {
            // Removing at i and stepping i back keeps the element that slid into slot i from being
            // skipped.
            for (int i = 0; i < activeChunks.Count; i++)
            {
                if (!activatedChunks.Contains(activeChunks[i]))
                {
                    // A null entry has nothing built yet to unload; InstantiateIsland hides such
                    // an island when it arrives.
                    if (chunks[activeChunks[i]] != null)
                    {
                        chunks[activeChunks[i]].Unload();
                    }
                    activeChunks.RemoveAt(i);
                    i--;
                }
            }
        }
    }

    private void InstantiateIsland((Island, Vector2Int) island)
    {
        try
        {
            island.Item1.topGameObject = new($"Island {island.Item2.ToString()} (Top)");
        }
        catch (System.Exception)
        {
            print("ISLAND FAILED TO GENERATE");
        }
        island.Item1.topGameObject.transform.parent = FloatingWorldOrigin.origin;
        // The top is placed at a random x and z inside its chunk and at a random height. For
        // example, chunk (2, -1) with size 500 gives x in [1000, 1500] and z in [-500, 0].
        island.Item1.topGameObject.transform.localPosition = new Vector3(Random.Range(island.Item2.x * chunkSize, island.Item2.x * chunkSize + chunkSize), RandomHeight, Random.Range(island.Item2.y * chunkSize, island.Item2.y * chunkSize + chunkSize));
        AddMeshComponents(island.Item1.topGameObject, island.Item1.topMeshData.CreateMesh());
        island.Item1.bottomGameObject = new($"Island {island.Item2.ToString()} (Bottom)");
        island.Item1.bottomGameObject.transform.parent = FloatingWorldOrigin.origin;
        AddMeshComponents(island.Item1.bottomGameObject, island.Item1.bottomMeshData.CreateMesh());
        // Turning 180° about x and scaling z by -1 together mirror the bottom mesh in y only: a
        // local point (x, y, z) ends up at (x, -y, z).
        island.Item1.bottomGameObject.transform.eulerAngles = new Vector3(180, 0, 0);
        island.Item1.bottomGameObject.transform.localScale = new Vector3(1, 1, -1);
        // The bottom keeps the top's x and z; its y is built from the top's y and the heights of
        // both meshes' lowest vertices as transformed by the top's transform.
        island.Item1.bottomGameObject.transform.localPosition = new Vector3(island.Item1.topGameObject.transform.localPosition.x, -island.Item1.topGameObject.transform.localPosition.y + island.Item1.topGameObject.transform.TransformPoint(Vector3.up * island.Item1.topMeshData.MinVertexHeight).y + island.Item1.topGameObject.transform.TransformPoint(Vector3.up * island.Item1.bottomMeshData.MinVertexHeight).y, island.Item1.topGameObject.transform.localPosition.z);

        // Replaces the null placeholder that LoadChunk set.
        chunks[island.Item2] = island.Item1;
        // If the chunk left every player's view while the island was queued, the island is hidden
        // at once.
        if (!activeChunks.Contains(island.Item2))
        {
            chunks[island.Item2].SetActive(false);
        }

        proceduralRocks.GenerateRocksOnIsland(island.Item1);
        // The offsets 1 and 2 give trees and bushes separate but repeatable random streams from
        // the island seed.
        GenerateObjects(island.Item1, trees, 1);
        GenerateObjects(island.Item1, bushes, 2);
    }
    void AddMeshComponents(GameObject gameObject, Mesh mesh)
    {
        // The same mesh serves both the renderer and the collider.
        gameObject.AddComponent<MeshFilter>().mesh = mesh;
        gameObject.AddComponent<MeshRenderer>().material = vertexColorsMaterial;
        gameObject.AddComponent<MeshCollider>().sharedMesh = mesh;
    }
    void QueueIsland((Island, Vector2Int) island)
    {
        islandGenerationQueue.Enqueue(island);
    }
    public Island.Settings RandomSettings()
    {
        // Reseeding the global Random with the chosen seed makes the gradient and every setting
        // below follow from that seed. It also resets the sequence seen by any other user of
        // Random.
        int seed = Random.Range(-100000, 100000);
        Random.InitState(seed);

        Gradient gradient = new();
        gradient.colorKeys = new GradientColorKey[] {
            new(Random.ColorHSV(), 0f),
            new(Random.ColorHSV(), 0.5f),
            new(Random.ColorHSV(), 1f)
        };

        // Size comes from sizeCurve. Noise scale and both heights are drawn as fractions and
        // multiplied by size, so size 100 with a top-height draw of 0.16 gives 16. Octaves are
        // rounded to the nearest int.
        int size = (int)WeightedRandom(sizeCurve, minIslandSize, maxIslandSize);
        return new Island.Settings(seed, size, WeightedRandom(normalCurve, minNoiseScale, maxNoiseScale) * size, WeightedRandom(normalCurve, minTopHeight, maxTopHeight) * size, WeightedRandom(normalCurve, minBottomHeight, maxBottomHeight) * size, Mathf.RoundToInt(WeightedRandom(normalCurve, minOctaves, maxOctaves)), WeightedRandom(normalCurve, minPersistence, maxPersistence), gradient);
    }
    /// <summary>
    /// Maps a uniform draw through the curve onto [min, max]. With a linear 0-to-1 curve, min 10,
    /// max 150 and a draw of 0.5, the result is 80.
    /// </summary>
    static float WeightedRandom(AnimationCurve curve, float min, float max)
    {
        return curve.Evaluate(Random.value) * (max - min) + min;
    }
    public void GenerateObjects(Island island, ProceduralObject[] proceduralObjects, int seedIncrease)
    {
        float weight;
        // Reseeding from the island seed makes the chosen object, counts, colours and positions
        // repeatable for the same island and offset.
        Random.InitState(island.settings.seed + seedIncrease);

        // get a list of proceduralObjects that can spawn in current onland biome
        #region
        ProceduralObject proceduralObject = null;
        List<int> objectIndexes = Enumerable.Range(0, proceduralObjects.Length).ToList();
        // Each index is checked once in random order and then removed. The inner break only ends
        // the biome scan, so the object kept is the last match visited; it stays null if none
        // lists the island's biome.
        while (objectIndexes.Count > 0)
        {
            int index = objectIndexes[Random.Range(0, objectIndexes.Count - 1)];
            for (int i = 0; i < proceduralObjects[index].biomes.Length; i++)
            {
                if (proceduralObjects[index].biomes[i].biome == island.biome)
                {
                    proceduralObject = proceduralObjects[index];
                    break;
                }
            }
            objectIndexes.Remove(index);
        }
        #endregion

        // The int overload of Random.Range excludes its upper bound, so subtypes runs from
        // minObjectSubtypes to maxObjectSubtypes - 1.
        int subtypes = Random.Range(minObjectSubtypes, maxObjectSubtypes); // how many different object types we'll generate, also how many times we'll spawn object instances

        float abundance = objectAbundanceCurve.Evaluate(Random.Range(minObjetAbundance, maxObjectAbundance)); // 0-1
        Color randColor = Random.ColorHSV(); // color for base subtype colors, some subtypes are inverted or slightly color shifted from this color
        List<int> triangles = Enumerable.Range(0, island.topMeshData.triangles.Length / 3).ToList(); // list of indicies to spawn trees at which gets removed of indicies as we spawn objects

        void SpawnObject()
        {
            // One scale is drawn per SpawnObject call, so all instances of a subtype share it
            // before per-instance jitter.
            float scale = objectScaleCurve.Evaluate(Random.value) * (proceduralObject.maxSize - proceduralObject.minSize) + proceduralObject.minSize;
            // Example: weight 0.5, abundance 0.4 and 3000 vertices give 600 instances, cut down to
            // the number of triangles still unused.
            int spawnableVertices = (int)(weight * abundance * island.topMeshData.vertices.Length);
            if (spawnableVertices > triangles.Count)
            {
                spawnableVertices = triangles.Count;
            }
            for (int v = 0; v < spawnableVertices; v++)
            {
                int spawnVertexIndex = triangles[Random.Range(0, triangles.Count)];
                // Taking the triangle out of the list keeps two objects, of any subtype, from
                // landing on the same triangle.
                triangles.Remove(spawnVertexIndex);
                // Triangle t's corners are read as vertices 3t, 3t+1 and 3t+2, so the top mesh is
                // expected to store three vertices per triangle.
                spawnVertexIndex *= 3;
                // The object sits at the triangle's centroid, lowered by 0.5 in y.
                Vector3 position = (island.topMeshData.vertices[spawnVertexIndex] + island.topMeshData.vertices[spawnVertexIndex + 1] + island.topMeshData.vertices[spawnVertexIndex + 2]) / 3;
                position.y -= 0.5f;
                // This is an unnormalised face normal whose direction follows the corner order;
                // FromToRotation only uses its direction.
                Vector3 normal = Vector3.Cross(island.topMeshData.vertices[spawnVertexIndex + 1] - island.topMeshData.vertices[spawnVertexIndex], island.topMeshData.vertices[spawnVertexIndex + 2] - island.topMeshData.vertices[spawnVertexIndex]);

                // spawn anywhere in triangle and align to normals
                Transform spawnedObject = Instantiate(proceduralObject.variants[Random.Range(0, proceduralObject.variants.Length)], Vector3.zero, Quaternion.FromToRotation(Vector3.up, normal) * Quaternion.Euler(0, Random.Range(-360, 360), 0), island.topGameObject.transform).transform;
                spawnedObject.localPosition = position;
                // Jitter adds up to ±objectScaleJitter to the subtype scale; for example, scale
                // 1.2 with jitter 0.1 gives 1.1 to 1.3.
                spawnedObject.localScale *= scale + ((Random.value * 2) - 1) * objectScaleJitter;

                // Foliage colour is randColor shifted by up to ±foliageColorJitter per channel,
                // then moved foliageVertexColorWeighting of the way toward the colour of the
                // triangle's first vertex.
                Color foliageColor = Color.Lerp(new Color(
                    randColor.r + ((Random.value * 2) - 1) * foliageColorJitter,
                    randColor.g + ((Random.value * 2) - 1) * foliageColorJitter,
                    randColor.b + ((Random.value * 2) - 1) * foliageColorJitter
                ), island.topMeshData.colors[spawnVertexIndex], foliageVertexColorWeighting);
                // Wood colour is the same mix using woodColorJitter and woodVertexColorWeighting,
                // then blended from woodBaseColor. At woodBaseColorWeight 0 the result is
                // woodBaseColor, and at 1 it is the jittered mix.
                Color woodColor = Color.Lerp(woodBaseColor, Color.Lerp(new Color(
                    randColor.r + ((Random.value * 2) - 1) * woodColorJitter,
                    randColor.g + ((Random.value * 2) - 1) * woodColorJitter,
                    randColor.b + ((Random.value * 2) - 1) * woodColorJitter
                ), island.topMeshData.colors[spawnVertexIndex], woodVertexColorWeighting), woodBaseColorWeight);

                // modify wood color for mesh element 1
                spawnedObject.GetComponent<Renderer>().material.color = woodColor;

                // Only the first child is checked for a foliage renderer; a prefab without one
                // gets the wood colour alone.
                if (spawnedObject.childCount > 0 && spawnedObject.GetChild(0).TryGetComponent(out Renderer renderer))
                {
                    // modify foliage color for mesh element 2
                    renderer.material.color = foliageColor;
                }
            }
        }
        {
            // The weights add up to at most 1. Draws of 0.5 then 0.7 give 0.5 and 0.5, and any
            // later subtype gets 0 and spawns nothing.
            float weightUsed = 0;
            for (int i = 0; i < subtypes; i++)
            {
                // weight dictates the percentage of total abundance to spawn this type of instance, if total weight is 1 we should run out of vertices to generate on
                weight = objectWeightingCurve.Evaluate(Random.value);
                if (weightUsed + weight > 1)
                {
                    weight = 1 - weightUsed;
                }
                weightUsed += weight;
                SpawnObject();
            }
        }
    }
    public System.Collections.IEnumerator CleanupObjects()
    {
        // Walking backwards lets Remove shrink the list without shifting items not yet visited.
        // Yielding after each object spreads the checks one per frame.
        for (int i = cleanupList.Count - 1; i >= 0; i--)
        {
            GameObject gameObject = cleanupList[i];
            if (!IsObjectClean(gameObject))
            {
                cleanupList.Remove(gameObject);
                Destroy(gameObject);
            }
            yield return null;
        }
    }
    /// <summary>
    /// Returns true to keep an object. It must be at least minObjectHeight above the origin, and
    /// then within maxObjectDistanceFromPlayer of some player or in an airship group with an active
    /// RespawnStation. Positions are made origin-relative by subtracting the origin's world
    /// position.
    /// </summary>
    bool IsObjectClean(GameObject gameObject)
    {
        // The height check comes first, so a low object is removed even when it is next to a
        // player.
        if (gameObject.transform.position.y - FloatingWorldOrigin.origin.position.y < minObjectHeight)
        {
            return false;
        }
        for (int i = 0; i < players.Length; i++)
        {
            if (Vector3.Distance(gameObject.transform.position - FloatingWorldOrigin.origin.position, players[i].localPosition) < maxObjectDistanceFromPlayer)
            {
                return true;
            }
        }
        if (gameObject.TryGetComponent(out IAirshipPart airshipPart) && airshipPart.AirshipGroup)
        {
            for (int i = 0; i < airshipPart.AirshipGroup.parts.Count; i++)
            {
                if (airshipPart.AirshipGroup.parts[i] is RespawnStation respawnStation)
                {
                    if (respawnStation.isActive)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
}
