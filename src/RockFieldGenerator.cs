/*
 * Builds floating rock fields one chunk at a time. GenerateRockField queues a coroutine per chunk
 * coordinate, and Update starts the next queued one only while none is running, so fields never
 * build in parallel. Each coroutine reseeds UnityEngine.Random, picks the field's extent,
 * position, average rock size and colour, then spawns gravity-free, drag-damped rigidbody rocks
 * that wind pushes, yielding a frame between steps. Only at the end is the field stored in
 * ProceduralIslands.chunks. RockField holds that state and lets the chunk system show, hide and
 * unload the field.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class RockFieldGenerator : MonoBehaviour
{
    public class RockField : IChunkObject
    {
        public List<GameObject> rocks = new List<GameObject>();

        public GameObject gameObject;
        public Vector2Int coordinate;

        public int seed;
        public Vector3 size;
        public float height;

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        public void Load()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Walks the list backwards so removing an entry does not skip the one after it.
        /// </summary>
        public void Unload()
        {
            for(int i = rocks.Count - 1; i >= 0; i--)
            {
                // The field's local position plus the rock's local position gives the rock's place
                // relative to the field's parent, which is then tested against the chunk bounds.
                Vector3 position = gameObject.transform.localPosition + rocks[i].transform.localPosition;
                // Bounds run from coordinate times chunkSize to one chunkSize further on x, and
                // coordinate.y maps to world z.
                if(position.x < coordinate.x * ProceduralIslands.chunkSize ||
                    position.x > coordinate.x * ProceduralIslands.chunkSize + ProceduralIslands.chunkSize ||
                   position.z < coordinate.y * ProceduralIslands.chunkSize ||
                   position.z > coordinate.y * ProceduralIslands.chunkSize + ProceduralIslands.chunkSize)
                {
                    // Rocks that drifted out of the chunk move to the world origin and leave the
                    // list, so they stay active when this field is hidden.
                    rocks[i].transform.SetParent(FloatingWorldOrigin.origin);
                    rocks.Remove(rocks[i]);
                }
            }
            gameObject.SetActive(false);
        }
    }

    public Queue<IEnumerator> generationQueue = new Queue<IEnumerator>();

    private ProceduralRocks proceduralRocks;
    /// <summary>
    /// Set when a field coroutine starts and cleared when it finishes; Update reads it to hold back
    /// the queue.
    /// </summary>
    private bool generating;
    public AnimationCurve yPositionCurve;


    /// <summary>
    /// Evaluated once from the ProceduralIslands height limits.
    /// </summary>
    public static float heightRange = ProceduralIslands.maxHeight - ProceduralIslands.minHeight;

    [Space(20)]
    public float minSize;
    public float maxSize;
    public AnimationCurve sizeCurve;
    public AnimationCurve sizeComponentVariationCurve;
    public float sizeJitter;

    [Space(10)]
    public float minJitter;
    public float maxJitter;

    [Space(10)]
    public AnimationCurve colorSaturationCurve;
    public float colorJitter;

    [Space(10)]
    public float fieldHeightRange;

    public float minDensity;
    public float maxDensity;

    public float minFieldSize;

    public float maxTorque;
    public float massPerMeter;

    public float rockLinearDrag;
    public float rockAngularDrag;

    private void Awake()
    {
        proceduralRocks = GetComponent<ProceduralRocks>();
    }

    private void Update()
    {
        if(!generating && generationQueue.Count > 0)
        {
            StartCoroutine(generationQueue.Dequeue());
        }
    }

    public void GenerateRockField(Vector2Int coordinate)
    {
        generationQueue.Enqueue(GenerateRockFieldOverTime(coordinate));
    }

    private IEnumerator GenerateRockFieldOverTime(Vector2Int coordinate)
    {
        generating = true;

        RockField rockField = new RockField();
        // The seed is drawn from the current global state, so each field differs; InitState then
        // ties the draws that follow to it.
        rockField.seed = UnityEngine.Random.Range(-100000, 100000);
        rockField.gameObject = new GameObject("Rock Field");

        UnityEngine.Random.InitState(rockField.seed);

        // Extents: x and z lie between minFieldSize and chunkSize, y between 0 and
        // fieldHeightRange.
        rockField.size = new Vector3(UnityEngine.Random.Range(minFieldSize, ProceduralIslands.chunkSize), UnityEngine.Random.value * fieldHeightRange, UnityEngine.Random.Range(minFieldSize, ProceduralIslands.chunkSize));
        rockField.height = ProceduralIslands.RandomHeight;
        rockField.gameObject.transform.parent = FloatingWorldOrigin.origin;
        // The field sits in the middle of its chunk; with chunkSize 100 and coordinate (2, -1) it
        // is at x 250, z -50. Height maps yPositionCurve of a uniform draw onto
        // minHeight..minHeight + heightRange.
        rockField.gameObject.transform.localPosition = new Vector3(
            coordinate.x * ProceduralIslands.chunkSize + (ProceduralIslands.chunkSize * 0.5f), yPositionCurve.Evaluate(UnityEngine.Random.value) * heightRange + ProceduralIslands.minHeight, coordinate.y * ProceduralIslands.chunkSize + (ProceduralIslands.chunkSize * 0.5f));
        rockField.coordinate = coordinate;

        yield return null;

        float sizeRange = maxSize - minSize;
        Vector3 averageSize = new Vector3()
        {
            x = sizeCurve.Evaluate(UnityEngine.Random.value) * sizeRange + minSize,
            y = sizeCurve.Evaluate(UnityEngine.Random.value) * sizeRange + minSize,
            z = sizeCurve.Evaluate(UnityEngine.Random.value) * sizeRange + minSize,
        };
        averageSize.y = Mathf.Lerp(averageSize.x, averageSize.y, sizeComponentVariationCurve.Evaluate(UnityEngine.Random.value));
        averageSize.z = Mathf.Lerp(averageSize.x, averageSize.z, sizeComponentVariationCurve.Evaluate(UnityEngine.Random.value));

        // Density is inversely proportional to the average rock size, so larger rocks give fewer
        // per field.
        float density = UnityEngine.Random.Range(minDensity, maxDensity) / averageSize.magnitude;

        Color averageColor = Color.HSVToRGB(UnityEngine.Random.value, colorSaturationCurve.Evaluate(UnityEngine.Random.value), UnityEngine.Random.value);

        yield return null;

        // Rock count is density times the field size magnitude: a draw of 4, an average size
        // magnitude of 2 and a field size magnitude of 50 give 2 × 50 = 100 rocks.
        int iterations = (int)(density * rockField.size.magnitude);
        for(int i = 0; i < iterations; i++)
        {
            float angle = UnityEngine.Random.value * Mathf.PI * 2;

            // x and z span up to (2 × extent - 1) scaled by the cosine and sine of a random angle,
            // and y spans ±size.y; an x extent of 10 allows x within ±19.
            Vector3 position = new Vector3(UnityEngine.Random.value * (rockField.size.x * 2 - 1) * Mathf.Cos(angle),
                UnityEngine.Random.Range(-rockField.size.y, rockField.size.y), UnityEngine.Random.value * (rockField.size.z * 2f - 1) * Mathf.Sin(angle));

            GameObject gameObject = new GameObject();
            rockField.rocks.Add(gameObject);

            Vector3 size = GenerateSizeCurveWithAverage(averageSize);

            MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
            // seed + i gives each rock its own mesh; GenerateRock reseeds UnityEngine.Random with
            // it, so the draws after this call follow from that value.
            meshFilter.mesh = RockGenerator.GenerateRock(rockField.seed + i, proceduralRocks.verticesPerMeter, size,
                UnityEngine.Random.Range(minJitter, maxJitter));

            MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
            meshRenderer.material = proceduralRocks.rockMaterial;
            meshRenderer.material.color = new Color(averageColor.r + (UnityEngine.Random.value * 2f - 1f) * colorJitter,
                averageColor.g + (UnityEngine.Random.value * 2f - 1f) * colorJitter,
                averageColor.b + (UnityEngine.Random.value * 2f - 1f) * colorJitter);

            MeshCollider meshCollider = gameObject.AddComponent<MeshCollider>();
            meshCollider.convex = true;

            Transform transform = gameObject.transform;
            transform.parent = rockField.gameObject.transform;

            transform.localPosition = position;
            transform.localRotation = UnityEngine.Random.rotation;

            // Mesh, renderer and collider are set up in one frame and physics in the next,
            // splitting the work per rock.
            yield return null;

            FloatingRigidbody floatingRigidbody = gameObject.AddComponent<FloatingRigidbody>();
            floatingRigidbody.Rigidbody = gameObject.AddComponent<Rigidbody>();

            WindObject windObject = gameObject.AddComponent<WindObject>();
            windObject.rigidbody = floatingRigidbody.Rigidbody;

            floatingRigidbody.Rigidbody.useGravity = false;
            // Mass is the size magnitude times massPerMeter, rounded to a whole number; mass and
            // both drags are written to the FloatingRigidbody and to the Rigidbody alike.
            floatingRigidbody.mass = Mathf.RoundToInt(size.magnitude * massPerMeter);
            floatingRigidbody.Rigidbody.mass = floatingRigidbody.mass;
            floatingRigidbody.Rigidbody.drag = rockLinearDrag;
            floatingRigidbody.drag = rockLinearDrag;
            floatingRigidbody.Rigidbody.angularDrag = rockAngularDrag;
            floatingRigidbody.angularDrag = rockAngularDrag;
            // insideUnitSphere has length below 1, so the one-off spin impulse stays under
            // maxTorque.
            floatingRigidbody.Rigidbody.AddTorque(UnityEngine.Random.insideUnitSphere * maxTorque, ForceMode.Impulse);

            yield return null;
        }

        // The field is registered only after every rock exists; clearing generating lets Update
        // start the next queued field.
        ProceduralIslands.chunks[coordinate] = rockField;
        generating = false;
    }

    private Vector3 GenerateSizeCurveWithAverage(Vector3 averageSize)
    {
        // Each axis is the average plus up to ±2 × sizeJitter, so an average of 3 with sizeJitter
        // 0.5 gives 2 to 4.
        Vector3 size = new Vector3()
        {
            x = (UnityEngine.Random.value * 2f - 1f) * sizeJitter * 2f + averageSize.x,
            y = (UnityEngine.Random.value * 2f - 1f) * sizeJitter * 2 + averageSize.y,
            z = (UnityEngine.Random.value * 2f - 1f) * sizeJitter * 2 + averageSize.z
        };

        return size;
    }
}
