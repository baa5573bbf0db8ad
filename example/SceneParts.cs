/*
 * Fills the starting island with interactable ship parts, machines and props, all made through
 * Scene.Make under World Origin, and afterwards copies some of them into templates. Build runs
 * after Scene has made World Origin, Post Processing and Main Camera, which it looks up by name.
 * MakePrefabs runs after that and duplicates finished parts under Scene.prefabs for the spawner
 * and the death handler. Part gives every ship part the same box, collider, wind and
 * interaction-text setup, and Mount builds on it for the rotating inspectables.
 */
using UnityEngine;
using TMPro;
using static Scene;

// The ship parts and interactables around the player, and the part prefabs (inactive templates kept out of the world).
public static class SceneParts
{
    /// <summary>
    /// Mouse button labels with a leading space, for the right-hand key column of the interaction
    /// texts.
    /// </summary>
    static readonly string lm = " " + InputManager.leftMouse, rm = " " + InputManager.rightMouse;

    public static void Build()
    {
        var origin = objects["World Origin"].transform;
        var wood = new Color(0.55f, 0.38f, 0.2f);
        // Parts sit at y = 0.5, which rests a unit cube on the island's top at 0.
        Part<AirshipPart>("Wood Cube", origin, wood).At(-1.5f, 0.5f, 4);

        var engine = Part<Engine>("Wood Engine", origin, wood, "Toggle");
        engine.At(1.5f, 0.5f, 4);
        engine.power = 300;
        engine.spinUpSpeed = 1;
        engine.maxPropellerSpeed = 720;
        // The propeller is a gray box child 0.6 in front of the engine's center, with no collider.
        engine.propeller = Child("Propeller", engine, 0, 0, 0.6f, new Vector3(1.2f, 0.15f, 0.05f));

        Part<Wing>("Wing", origin, Color.white).At(-3, 0.5f, 4, new Vector3(1, 0.2f, 1));

        // Two cores that differ only in name and x position; only the first is copied as a
        // template.
        foreach (var (name, x) in new[] { ("Gravity Core", 3f), ("Gravity Core 2", -4.5f) })
        {
            var core = Part<GravityCore>(name, origin, new Color(0.3f, 0.3f, 0.9f));
            core.At(x, 0.5f, 4);
            core.innerRing = Child(name + " Inner Ring", core, 0, 0, 0, Vector3.one * 0.8f);
            core.outerRing = Child(name + " Outer Ring", core, 0, 0, 0, Vector3.one * 1.1f);
            core.horizontalRotateSpeed = 30;
            core.verticalRotateSpeed = 2;
            core.overloadTime = 0.5f;
            core.overloadForceRange = new Vector2(-0.5f, 0.5f);
        }

        var station = Part<RespawnStation>("Respawn Station", origin, new Color(0.9f, 0.8f, 0.3f), "Set Respawn");
        station.At(3, 0.5f, -3);
        // The beacon is a small gray box above the station and starts hidden.
        station.activeRenderer = Child("Respawn Beacon", station, 0, 0.8f, 0, Vector3.one * 0.3f).gameObject;
        station.activeRenderer.SetActive(false);
        station.respawnPoint = new Vector3(0, 1.5f, 0);
        station.rotateSpeed = 90;

        var spyglass = Mount<Spyglass>("Spyglass", origin, -3, -3);
        spyglass.fovSpeed = 2;
        spyglass.spyglassVignetteIntensity = 0.6f;
        spyglass.spyglassLensDistortionIntensity = 0.5f;
        spyglass.postProcessVolume = objects["Post Processing"].GetComponent<UnityEngine.Rendering.Volume>();

        Harpoon(origin);

        var rotator = Part<HorizontalRotator>("Horizontal Rotator", origin, Color.gray, "Toggle");
        rotator.At(-3, 0.5f, 7);
        // The plate is a bare object with a Rigidbody and no renderer or collider, 0.5 above the
        // base's center; At returns its Transform for the rotator field.
        rotator.rotator = Make("Rotator Plate", rotator.transform, typeof(Rigidbody)).At(0, 0.5f, 0);
        rotator.rotatorRigidbody = rotator.rotator.GetComponent<Rigidbody>();
        // The plate ignores gravity, and its drag and angular drag are both 5.
        rotator.rotatorRigidbody.useGravity = false;
        rotator.rotatorRigidbody.drag = rotator.rotatorRigidbody.angularDrag = 5;
        rotator.rotateSpeed = 1;
        rotator.inertiaTensorMultiplier = 1;

        var spawner = Station<SpawnShipParts>("Part Spawner", origin, 7, -3);
        // The spawn point's local position is scaled by the 2 m station: 1.5 local units become 3
        // m above its center, 2 m above its top.
        spawner.spawnPosition = Make("Spawn Position", spawner.transform).At(0, 1.5f, 0);
        spawner.spawnUpForce = 200;
        Station<Fabricator>("Fabricator", origin, -7, 12);

        // A heavy, gravity-free body with a box collider, 5 x 0.5 x 12, its top at y = 0.
        var platform = Make("Moving Platform", origin, typeof(Rigidbody), typeof(MovingPlatform));
        Box(platform, Color.gray);
        platform.At(18, -0.25f, 0, new Vector3(5, 0.5f, 12));
        var platformBody = platform.GetComponent<Rigidbody>();
        platformBody.useGravity = false;
        platformBody.mass = 1000;
        var moving = platform.GetComponent<MovingPlatform>();
        moving.moveSpeed = 0.25f;
        moving.targetVelocity = new Vector3(0, 0, 3);
        // The curve rises from 0 to 1 at half time and falls back to 0.
        moving.moveCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));

        // The ship's parts are made with body false, so they get no Rigidbody of their own and
        // their WindObject receives the part's unset rigidbody; the ship's Rigidbody is the only
        // body in this group.
        var ship = Make("Ship", origin, typeof(Rigidbody), typeof(ShipPrefab));
        ship.At(2, 0, 9);
        ship.GetComponent<Rigidbody>().drag = 1;
        ship.GetComponent<Rigidbody>().angularDrag = 2;
        Part<AirshipPart>("Ship Hull", ship.transform, wood, body: false).At(0, 0.5f, 0);
        Part<AirshipPart>("Ship Deck", ship.transform, wood, body: false).At(1, 0.5f, 0);
        Part<Wing>("Ship Wing", ship.transform, Color.white, body: false).At(2, 0.5f, 0, new Vector3(1, 0.2f, 1));

        var collectable = Make("Collectable", origin, typeof(RotateCollectable));
        Box(collectable, Color.yellow);
        collectable.At(-1.5f, 1.5f, -4, Vector3.one * 0.5f);
        var rotate = collectable.GetComponent<RotateCollectable>();
        rotate.rotateSpeed = 10;
        rotate.rotationSensitivity = 0.5f;
        rotate.mouseDeltaThreshold = 0.01f;
        // Requires the Main Camera that Scene.Build makes before calling Build.
        rotate.playerLook = objects["Main Camera"].GetComponent<PlayerLook>();

        var trigger = Make("Scene Trigger", origin, typeof(BoxCollider), typeof(LoadSceneOnTriggerEnter));
        // Layer 2 is excluded from Scene.solid; it is also Unity's built-in Ignore Raycast layer.
        trigger.layer = 2;
        trigger.GetComponent<BoxCollider>().isTrigger = true;
        trigger.At(-10, 1, -4, Vector3.one * 2);
    }

    // templates for the part spawner and the death screen's respawn: copies of the built parts, kept inactive
    public static void MakePrefabs()
    {
        // Instantiate puts the copy under the inactive prefabs holder, so it never shows in the
        // world, and it does not enter objects. The name is reset because Instantiate appends
        // "(Clone)".
        GameObject Prefab(string name)
        {
            var copy = Object.Instantiate(objects[name], Vector3.zero, Quaternion.identity, prefabs.transform);
            copy.name = name;
            return copy;
        }
        var spawner = objects["Part Spawner"].GetComponent<SpawnShipParts>();
        spawner.woodCube = Prefab("Wood Cube");
        spawner.woodEngine = Prefab("Wood Engine");
        spawner.gravityCore = Prefab("Gravity Core");
        spawner.harpoon = Prefab("Harpoon Gun");
        spawner.respawnStation = Prefab("Respawn Station");
        spawner.spyglass = Prefab("Spyglass");
        spawner.wing = Prefab("Wing");
        // The death handler gets its own copy of the spawner machine.
        objects["Death"].GetComponent<PlayerDeath>().partSpawner = Prefab("Part Spawner");
    }

    // a ship part: a unit cube with collider, renderer and material, a body unless it sits in a ship, and wind
    static T Part<T>(string name, Transform parent, Color color, string action = null, bool body = true) where T : AirshipPart
    {
        // WindObject comes from Make. The part component T is added after the box, so the renderer
        // and collider already exist when its fields are filled.
        var go = Make(name, parent, typeof(WindObject));
        var renderer = Box(go, color);
        var part = go.AddComponent<T>();
        if (body)
        {
            // Free parts get a Rigidbody with drag 1; parts inside a ship leave rigidbody unset.
            part.rigidbody = go.AddComponent<Rigidbody>();
            part.rigidbody.drag = 1;
        }
        part.windObject = go.GetComponent<WindObject>();
        part.windObject.rigidbody = part.rigidbody;
        // Each part lists its single renderer, the material it starts with and its box collider.
        part.renderers = new Renderer[] { renderer };
        part.baseMaterials = new[] { renderer.sharedMaterial };
        part.colliders = new Collider[] { go.GetComponent<BoxCollider>() };
        part.interactionTitleText = name;
        // The left column lists actions and the right column their keys, one line each. Without an
        // action there is one line, Pick Up on the left mouse button; with one, the action is
        // added on key E and the count becomes 2.
        part.interactionTextLeft = "Pick Up" + (action == null ? "" : "\n" + action);
        part.interactionTextRight = lm + (action == null ? "" : "\n E");
        part.interactionTextLines = action == null ? 1 : 2;
        // While the part is held there are three lines, each with its key beside it.
        part.interactionTextLeftCollected = "Place\nRotate\nMove Crosshair";
        part.interactionTextRightCollected = lm + "\n R + <i>012</i>\n" + rm;
        part.interactionTextLinesCollected = 3;
        return part;
    }

    /// <summary>
    /// A gray box child without a collider, placed at a local position and scale.
    /// </summary>
    static Transform Child(string name, Component parent, float x, float y, float z, Vector3 scale)
    {
        var go = Make(name, parent.transform);
        Box(go, Color.gray, false);
        return go.At(x, y, z, scale);
    }

    /// <summary>
    /// Component shortcut for Scene's At, with the yaw left at zero.
    /// </summary>
    static Transform At(this Component c, float x, float y, float z, Vector3 scale = default) => c.gameObject.At(x, y, z, scale);

    // a mount to inspect: base part, horizontal rotator, barrel (vertical rotator) and the camera's view point
    static T Mount<T>(string name, Transform parent, float x, float z) where T : RotatingInspectable
    {
        // The turret is an empty pivot 0.3 above the base's center and the barrel a gray box under
        // it; the view point sits 0.6 up and 0.6 toward -z from the center.
        var mount = Part<T>(name, parent, new Color(0.6f, 0.5f, 0.4f), "Mount");
        mount.At(x, 0.5f, z);
        mount.horizontalRotator = Make(name + " Turret", mount.transform).At(0, 0.3f, 0);
        mount.verticalRotator = Child(name + " Barrel", mount.horizontalRotator, 0, 0.1f, 0, Vector3.one);
        mount.cameraFocus = Make(name + " View", mount.transform).At(0, 0.6f, -0.6f);
        return mount;
    }

    static void Harpoon(Transform origin)
    {
        // The harpoon gun is a mount at (-7, 1) whose barrel carries the harpoon.
        var gun = Mount<HarpoonGun>("Harpoon Gun", origin, -7, 1);
        gun.fireForce = 60;
        gun.retractForce = 30;
        gun.retractSpeed = 5;
        gun.reloadRadius = 1.5f;
        // A hidden display scaled to 0.002, so its UI units become small world sizes.
        gun.canvas = Make("Harpoon Display", gun.transform, typeof(RectTransform));
        gun.canvas.At(0, 1.2f, 0, Vector3.one * 0.002f);
        gun.canvas.SetActive(false);

        // As a child of the barrel, the harpoon turns with it; it starts 2.11 forward of the
        // barrel's center.
        var harpoonObject = Make("Harpoon", gun.verticalRotator, typeof(Rigidbody), typeof(BoxCollider), typeof(LineRenderer), typeof(Harpoon));
        harpoonObject.At(0, 0.081f, 2.11f);
        var harpoon = harpoonObject.GetComponent<Harpoon>();
        harpoon.harpoonGun = gun;
        harpoon.gun = gun.verticalRotator;
        harpoon.rigidbody = harpoonObject.GetComponent<Rigidbody>();
        // Starts kinematic with its collider disabled; the collider's center of -0.6 and length of
        // 1.2 make it span from the harpoon's origin 1.2 backward.
        harpoon.rigidbody.isKinematic = true;
        harpoon.rigidbody.mass = 1;
        var collider = harpoonObject.GetComponent<BoxCollider>();
        collider.center = new Vector3(0, 0, -0.6f);
        collider.size = new Vector3(0.2f, 0.2f, 1.2f);
        collider.enabled = false;
        harpoon.collider = collider;
        harpoon.rope = new VertletRope { segments = 12, maxLength = 30, lineRenderer = harpoonObject.GetComponent<LineRenderer>() };
        harpoon.addedLengthOnAttach = 1;
        harpoon.leftText = "Detach";
        harpoon.rightText = " E";
        harpoon.textLines = 1;
        harpoon.attachedText = Text("Harpoon Status", gun.canvas, "Ready");
        harpoon.distanceText = Text("Harpoon Distance", gun.canvas, "Distance: 0m");
        // The distance line starts hidden while the status line shows Ready.
        harpoon.distanceText.gameObject.SetActive(false);
        gun.harpoon = harpoon;

        var rope = Make("Harpoon Rope", gun.transform, typeof(RideableRope)).GetComponent<RideableRope>();
        rope.transform = rope.gameObject.transform;
        rope.rideDistance = 1;
        rope.moveSpeed = 5;
        rope.moveSpeedAcceleration = 3;
        rope.titleText = "Rope";
        rope.leftText = "Ride\nJump Off";
        rope.rightText = " E\n SPACE";
        rope.textLines = 2;
        harpoon.rideableRope = rope;
    }

    static TextMeshProUGUI Text(string name, GameObject parent, string text)
    {
        // RectTransform replaces the plain Transform before the text component is added.
        var t = Make(name, parent.transform, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    // a machine to inspect: a static 2 m box and the camera's view point in front of it
    static T Station<T>(string name, Transform parent, float x, float z) where T : Inspectable
    {
        // T is added by Make. The 2 m box, with a collider, is centered at y = 1 and so spans 0 to
        // 2 on the island's top. The view point at local (0, 0.3, -1.5) lands 0.6 m above the
        // center and 3 m toward -z, because the parent is scaled by 2.
        var go = Make(name, parent, typeof(T));
        Box(go, new Color(0.35f, 0.35f, 0.45f));
        go.At(x, 1, z, Vector3.one * 2);
        var station = go.GetComponent<T>();
        station.cameraFocus = Make(name + " View", go.transform).At(0, 0.3f, -1.5f);
        return station;
    }
}
