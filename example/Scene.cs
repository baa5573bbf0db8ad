/*
 * Builds the whole game scene in code. Build clears the registries and makes each object through
 * Make. It wires component fields either directly or through Set, and has SceneParts and SceneUI
 * add parts and interface. Only after the part templates are copied does it switch the inactive
 * roots on. Make keeps every top-level object inactive and records every object by name in
 * objects, which Host.Find and the other builders use for lookups, so a name must be made before
 * it is looked up.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Mewlist.MassiveClouds;
using Object = UnityEngine.Object;

// The game's scene, built in code as the scene file would hold it: objects under inactive roots, fields wired, roots switched on.
public static class Scene
{
    /// <summary>
    /// Maps a name to the object made with it through Make; a later object with the same name
    /// replaces the earlier entry.
    /// </summary>
    public static Dictionary<string, GameObject> objects = new();
    /// <summary>
    /// Inactive holder for templates; it is not in roots, so it stays off after Build.
    /// </summary>
    public static GameObject prefabs;
    public static Mesh cube;
    /// <summary>
    /// Top-level objects made through Make, switched on together at the end of Build.
    /// </summary>
    static readonly List<GameObject> roots = new();
    /// <summary>
    /// Every layer except 2 and 8. The player is put on layer 8 and the scene trigger on 2, so
    /// masks set from this ignore both.
    /// </summary>
    public static readonly LayerMask solid = ~((1 << 2) | (1 << 8));

    public static GameObject Make(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name);
        // Roots start inactive, so the components added here and the fields set later are all in
        // place before Unity wakes the objects when the roots are switched on.
        if (parent == null)
        {
            go.SetActive(false);
            roots.Add(go);
        }
        else
        {
            // SetParent keeps the world pose by default, so the local pose is reset to put the
            // child exactly at its parent's origin.
            go.transform.SetParent(parent);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
        }
        foreach (var type in components)
            go.AddComponent(type);
        objects[name] = go;
        return go;
    }

    public static Transform At(this GameObject go, float x, float y, float z, Vector3 scale = default, float yaw = 0)
    {
        var t = go.transform;
        t.localPosition = new Vector3(x, y, z);
        // Replaces the rotation with a pure yaw, clearing any earlier pitch or roll.
        t.localEulerAngles = new Vector3(0, yaw, 0);
        // A zero scale equals the default and leaves the current scale untouched.
        if (scale != default) t.localScale = scale;
        return t;
    }

    public static Material Mat(string name, Color color) => new Material((Shader)null) { name = name, color = color };

    // a placeholder box: cube mesh, renderer with a plain material, optional box collider
    public static MeshRenderer Box(GameObject go, Color color, bool collider = true)
    {
        // Every box shares the one cube mesh loaded in Build.
        go.AddComponent<MeshFilter>().mesh = cube;
        var r = go.AddComponent<MeshRenderer>();
        // Each box gets its own material, named after its object.
        r.material = Mat(go.name, color);
        if (collider) go.AddComponent<BoxCollider>();
        return r;
    }

    // sets fields or properties by name, private [SerializeField] ones included, as the scene file does
    public static void Set(object target, params (string name, object value)[] values)
    {
        // For each pair, walks the class chain from the most derived type to the base. At each
        // level a field is tried before a property, and the first level that declares the name
        // wins; a name found nowhere is ignored without error.
        foreach (var (name, value) in values)
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
                if (type.GetField(name, all) is FieldInfo f) { f.SetValue(target, Convert(value, f.FieldType)); break; }
                if (type.GetProperty(name, all) is PropertyInfo p) { p.SetValue(target, Convert(value, p.PropertyType)); break; }
            }
    }

    /// <summary>
    /// Converts only for primitive targets, so an int 6 becomes 6f for a float field; other values,
    /// such as LayerMask or objects, are stored as given.
    /// </summary>
    static object Convert(object value, Type type) =>
        value is IConvertible && type.IsPrimitive ? System.Convert.ChangeType(value, type) : value;

    /// <summary>
    /// A straight line through (0, from) and (1, to) with both tangents equal to the slope:
    /// Line(0.2, 0.6) gives 0.4 at 0.5.
    /// </summary>
    public static AnimationCurve Line(float from, float to) =>
        new AnimationCurve(new Keyframe(0, from, to - from, to - from), new Keyframe(1, to, to - from, to - from));

    public static void Build(int index)
    {
        // Both registries are emptied, so a rebuild starts from nothing.
        objects.Clear();
        roots.Clear();
        cube = Resources.Load("Meshes/Cube", typeof(Mesh)) as Mesh;
        // prefabs is made and switched off before any template is parented to it, Foliage's
        // included.
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);

        // Everything physical is placed under World Origin.
        var origin = Make("World Origin", null, typeof(FloatingWorldOrigin)).transform;
        // A 2 m high box centered at y = -1, so the island's top face is at y = 0.
        Box(Make("Start Island", origin), new Color(0.45f, 0.6f, 0.3f)).gameObject.At(0, -1, 0, new Vector3(30, 2, 30));
        BuildWorld(origin);

        var player = Make("Player", origin, typeof(Rigidbody), typeof(BoxCollider), typeof(InputManager), typeof(PlayerInteract),
            typeof(PlayerMovement), typeof(GrapplingHook), typeof(LineRenderer), typeof(MenuController));
        // Layer 8 is left out of solid, so the player's own collider is ignored by groundMask and
        // by the cameras' obstructionMask.
        player.layer = 8;
        player.At(0, 1, 0);
        player.GetComponent<BoxCollider>().size = new Vector3(1, 2, 1);
        var body = player.GetComponent<Rigidbody>();
        body.mass = 1;
        body.interpolation = RigidbodyInterpolation.Interpolate;
        // Set reaches private serialized fields, converting number values when the field is a
        // primitive of another type.
        Set(player.GetComponent<PlayerMovement>(), ("walkSpeed", 6), ("sprintSpeed", 11), ("jumpSpeed", 6), ("groundMask", solid),
            ("maxGroundVelocityChange", 1.5f), ("maxAirVelocityChange", 0.3f));
        var line = player.GetComponent<LineRenderer>();
        line.enabled = false;
        // The rope draws through the player's LineRenderer, which is disabled here.
        Set(player.GetComponent<GrapplingHook>(), ("rope", new VertletRope { segments = 16, maxLength = 60, lineRenderer = line }),
            ("retractSpeed", 8), ("minGrappleLength", 2), ("elasticity", 0.2f), ("boostForce", 8), ("boostUpForce", 4), ("boostCooldownTime", 1));

        // The main camera follows at a default distance of 6, kept between 1.75 and 20, and is
        // tagged MainCamera so that Camera.main finds it. The first-person one sits at height 0.6
        // with its PlayerLook disabled, so Host.Aim ignores it.
        var look = Look("Main Camera", origin, player, 1.2f, 6, 1.75f, 20);
        look.gameObject.tag = "MainCamera";
        Look("First Person Camera", origin, player, 0.6f, 0, 0, 0.01f).enabled = false;
        var interact = player.GetComponent<PlayerInteract>();
        interact.playerLook = look;
        interact.previewMaterialClear = Mat("Preview", new Color(0.5f, 0.8f, 1, 0.5f));
        interact.previewColorClear = new Color(0.5f, 0.8f, 1, 0.5f);
        interact.previewColorObstructed = new Color(1, 0.3f, 0.3f, 0.5f);
        interact.previewColorLerpSpeed = 10;
        interact.outlineMaskMaterial = Mat("Outline Mask", Color.white);
        interact.outlineFillMaterial = Mat("Outline Fill", Color.white);

        var wind = Make("Wind", null, typeof(Wind)).GetComponent<Wind>();
        wind.windDirection = new Vector3(1, 0, 0.3f).normalized;
        wind.windForce = 2;

        var clouds = Make("Clouds", null, typeof(AtmosPad), typeof(CloudsController)).GetComponent<CloudsController>();
        clouds.pad = clouds.GetComponent<AtmosPad>();
        clouds.time = 8;
        clouds.timeSpeed = 0.1f;
        clouds.overcast = 0.3f;
        clouds.sun = Make("Sun", clouds.transform, typeof(Light)).GetComponent<Light>();
        clouds.sun.transform.localEulerAngles = new Vector3(50, -30, 0);
        clouds.moon = Make("Moon", clouds.transform, typeof(Light)).GetComponent<Light>();
        clouds.moonIntensityCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.25f, 0), new Keyframe(0.75f, 0), new Keyframe(1, 1));
        clouds.moonIntensityMultiplier = 0.5f;

        var volume = Make("Post Processing", null, typeof(Volume)).GetComponent<Volume>();
        volume.profile = ScriptableObject.CreateInstance<VolumeProfile>();
        volume.profile.name = "Post Processing Profile";
        // The profile gets a vignette at 0.25 and a lens distortion override that starts inactive;
        // SceneParts later hands this volume to the spyglass.
        volume.profile.Add<Vignette>(true).intensity.value = 0.25f;
        volume.profile.Add<LensDistortion>(true).active = false;

        var death = Make("Death", null, typeof(PlayerDeath)).GetComponent<PlayerDeath>();
        death.player = player.transform;
        death.deathHeight = -250;
        death.startRespawnPoint = new Vector3(0, 1, 0);

        // Order matters. SceneParts.Build looks up Post Processing and Main Camera in objects, and
        // MakePrefabs copies parts that it made, the Part Spawner among them.
        SceneParts.Build();
        SceneUI.Build();
        SceneParts.MakePrefabs();

        // Roots are switched on only here, after all wiring is done.
        foreach (var root in roots)
            root.SetActive(true);
        Mirror.NetworkBehaviour.StartLocalPlayer(player);
    }

    /// <summary>
    /// Makes a camera with a PlayerLook that follows the player. height is the vertical offset and
    /// distance the default distance, min and max bound the distance, and pitch is limited to
    /// -40..75.
    /// </summary>
    static PlayerLook Look(string name, Transform origin, GameObject player, float height, float distance, float min, float max)
    {
        var look = Make(name, origin, typeof(Camera), typeof(PlayerLook)).GetComponent<PlayerLook>();
        look.playerMovement = player.GetComponent<PlayerMovement>();
        look.minYAngle = -40;
        look.maxYAngle = 75;
        look.minDistance = min;
        look.maxDistance = max;
        Set(look, ("offset", new Vector2(0, height)), ("defaultDistance", distance), ("obstructionMask", solid), ("objectFocusSpeed", 2));
        return look;
    }

    // "Procedural World": islands, their rocks, trees and bushes, and rock fields, in chunks around the player
    static void BuildWorld(Transform origin)
    {
        var world = Make("Procedural World", origin, typeof(ProceduralIslands), typeof(ProceduralRocks), typeof(RockFieldGenerator));
        var islands = world.GetComponent<ProceduralIslands>();
        var ease = AnimationCurve.EaseInOut(0, 0, 1, 1);
        islands.vertexColorsMaterial = Mat("Vertex Colors", Color.white);
        islands.chunkViewDistance = 1;
        islands.normalCurve = ease;
        // Starts flat and ends with slope 2, so the output grows slowly for low inputs and quickly
        // near 1.
        islands.sizeCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 2, 2));
        islands.maxObjectDistanceFromPlayer = 1000;
        islands.minObjectHeight = -300;
        islands.minObjectSubtypes = 1;
        islands.maxObjectSubtypes = 3;
        islands.objectWeightingCurve = Line(0.2f, 0.6f);
        islands.minObjetAbundance = 0;
        islands.maxObjectAbundance = 1;
        islands.objectAbundanceCurve = Line(0.02f, 0.06f);
        islands.woodBaseColor = new Color(0.4f, 0.26f, 0.13f);
        islands.woodBaseColorWeight = 0.5f;
        islands.objectScaleCurve = Line(0, 1);
        islands.objectScaleJitter = 0.1f;
        // All values of the Biome enum in declared order; the slices below need at least four of
        // them or they throw.
        var biomes = (Biomes.Biome[])Enum.GetValues(typeof(Biomes.Biome));
        // Round trees grow in the first two biomes, pine trees in the third and fourth, and bushes
        // in all four.
        islands.trees = new[] {
            Foliage("Round Tree", 1, 3, true, biomes[..2]),
            Foliage("Pine Tree", 1, 3, true, biomes[2..4]) };
        islands.bushes = new[] { Foliage("Bush", 0.5f, 1.5f, false, biomes[..4]) };

        var rocks = world.GetComponent<ProceduralRocks>();
        rocks.verticesPerMeter = 2;
        rocks.rockMaterial = Mat("Rock", new Color(0.5f, 0.5f, 0.5f));
        rocks.islandRockDensity = 0.004f;
        rocks.minSize = 0.5f;
        rocks.maxSize = 2;
        // One Line(0, 1) instance is shared by three fields.
        rocks.sizeCurve = rocks.sizeComponentVariationCurve = rocks.colorSaturationCurve = Line(0, 1);
        rocks.minJitter = 0.1f;
        rocks.maxJitter = 0.4f;
        rocks.islandColorWeight = 0.5f;
        rocks.colorJitter = 0.05f;

        var fields = world.GetComponent<RockFieldGenerator>();
        fields.yPositionCurve = ease;
        fields.minSize = 1;
        fields.maxSize = 4;
        fields.sizeCurve = fields.sizeComponentVariationCurve = fields.colorSaturationCurve = Line(0, 1);
        fields.sizeJitter = 0.3f;
        fields.minJitter = 0.1f;
        fields.maxJitter = 0.4f;
        fields.colorJitter = 0.05f;
        fields.fieldHeightRange = 50;
        fields.minDensity = 0.05f;
        fields.maxDensity = 0.15f;
        fields.minFieldSize = 100;
        fields.maxTorque = 5;
        fields.massPerMeter = 10;
        fields.rockLinearDrag = fields.rockAngularDrag = 0.5f;
    }

    // a tree or bush: a template (trunk, leaves as child 0) kept out of the world, and the biomes it grows in
    static ProceduralObject Foliage(string name, float min, float max, bool trunk, Biomes.Biome[] biomes)
    {
        // Made with new GameObject rather than Make, so templates are in neither objects nor
        // roots, and under prefabs they stay inactive.
        var variant = new GameObject(name);
        variant.transform.SetParent(prefabs.transform);
        Box(variant, new Color(0.4f, 0.26f, 0.13f), false);
        // Leaves are scaled relative to the base. A tree's 0.3 x 2 x 0.3 trunk with leaves scaled
        // 8 x 0.6 x 8 gives a 2.4 x 1.2 x 2.4 canopy 1.4 above the trunk's center. A bush's 0.2
        // base with leaves scaled 5 gives a 1 m block 0.4 above.
        variant.transform.localScale = trunk ? new Vector3(0.3f, 2, 0.3f) : Vector3.one * 0.2f;
        var leaves = new GameObject(name + " Leaves");
        leaves.transform.SetParent(variant.transform);
        Box(leaves, Color.green, false);
        leaves.transform.localPosition = new Vector3(0, trunk ? 0.7f : 2, 0);
        leaves.transform.localScale = trunk ? new Vector3(8, 0.6f, 8) : Vector3.one * 5;
        var foliage = ScriptableObject.CreateInstance<ProceduralObject>();
        foliage.name = name;
        foliage.variants = new[] { variant };
        // Each biome is wrapped in a ProceduralObject.Biome entry that has only its biome set.
        foliage.biomes = Array.ConvertAll(biomes, b => new ProceduralObject.Biome { biome = b });
        foliage.minSize = min;
        foliage.maxSize = max;
        return foliage;
    }
}
