/*
 * Each test drives the game through the example's host with typed command lines and then checks
 * scene objects looked up by name. Host.Start comes first in each test, and Run feeds command
 * lines to Host.Execute in order while it captures whatever the game prints to the console. The
 * constructor clears static state left over from earlier tests. The Collect, Place and Interact
 * helpers expand into fixed sequences of aim, press, release and wait commands. Vec lets vector
 * assertions pass within a tolerance.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Mewlist.MassiveClouds;
using Xunit;
using Object = UnityEngine.Object;

// One test a job of shared/jobs.md, played through the example's host as typed commands.
public class JobTests
{
    // statics a fresh game starts with, which Host.Start does not reset and other tests (Rules*) leave set
    public JobTests()
    {
        ProceduralIslands.cleanupList.Clear();
        Wind.wind = Vector3.zero;
        FloatingWorldOrigin.OnOriginMoved = null;
    }

    /// <summary>
    /// Swaps Console.Out for a StringWriter, runs act, and restores the old writer in the finally
    /// block even when act throws. It then returns everything that was printed, which tests search
    /// for text such as "Exception" or "RGBA".
    /// </summary>
    static string Log(Action act)
    {
        var old = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { act(); }
        finally { Console.SetOut(old); }
        return output.ToString();
    }
    /// <summary>
    /// Executes the lines one after another and returns their combined console output. The value
    /// Host.Execute returns is dropped here, which is why Job12 calls Host.Execute directly to read
    /// the result of "click Quit".
    /// </summary>
    static string Run(params string[] lines) => Log(() => { foreach (var line in lines) Host.Execute(line); });

    static GameObject Find(string name) => Host.Find(name);
    static T Get<T>(string name) => Find(name).GetComponent<T>();
    /// <summary>
    /// The player is looked up again on every use, because Main Menu, the Scene Trigger and
    /// EngineHost.Reset build a new Player object and a cached Transform would still point at the
    /// old one.
    /// </summary>
    static Transform Player => Find("Player").transform;
    /// <summary>
    /// Sets the position relative to the player's parent, not in world space, and zeroes the
    /// velocity so motion from earlier frames does not carry into the next wait.
    /// </summary>
    static void Put(Vector3 localPosition)
    {
        Player.localPosition = localPosition;
        Get<Rigidbody>("Player").velocity = Vector3.zero;
    }
    /// <summary>
    /// Aims at the part, clicks once and waits 5 frames; Job04 checks heldByPlayer right after this
    /// sequence.
    /// </summary>
    static string[] Collect(string part) => new[] { "aim " + part, "press leftButton", "release leftButton", "wait 5" };
    /// <summary>
    /// Entries 0 and 1 are the aim and the 10-frame wait, and the click starts at entry 2. Job04
    /// and Job06 use Take(2) and Skip(2) to splice rotate commands in between, so that split point
    /// must stay where it is.
    /// </summary>
    static string[] Place(string on) => new[] { "aim " + on, "wait 10", "press leftButton", "release leftButton", "wait 60" };
    static string[] Interact(string on) => new[] { "aim " + on, "press e", "release e", "wait 2" };

    [Fact]
    public void Job01_World()
    {
        Host.Start();
        Run("wait 12");
        // Keeps only islands whose top object exists, relying on Unity's implicit bool conversion
        // of objects.
        var islands = ProceduralIslands.chunks.Values.OfType<Island>().Where(i => i.topGameObject).ToList();
        // Exactly nine chunks must be loaded 12 frames after start.
        Assert.Equal(9, ProceduralIslands.chunks.Count);
        Assert.NotEmpty(islands);
        foreach (var island in islands)
            foreach (var part in new[] { island.topGameObject, island.bottomGameObject })
            {
                var mesh = part.GetComponent<MeshFilter>().sharedMesh;
                // Every island half must have a mesh with vertices and exactly one color per
                // vertex.
                Assert.True(mesh.vertexCount > 0 && mesh.colors.Length == mesh.vertexCount);
            }
        // Islands must differ in biome unless only one island was generated.
        Assert.True(islands.Select(i => i.biome).Distinct().Count() > 1 || islands.Count == 1);
        // Collects the direct children of every island top, which is where the colliders, trees
        // and bushes are expected to be.
        var children = islands.SelectMany(i => Enumerable.Range(0, i.topGameObject.transform.childCount).Select(c => i.topGameObject.transform.GetChild(c).gameObject)).ToList();
        Assert.Contains(children, c => c.GetComponent<MeshCollider>());
        Assert.Contains(children, c => c.name.StartsWith("Round Tree") || c.name.StartsWith("Pine Tree"));
        Assert.Contains(children, c => c.name.StartsWith("Bush"));

        RockFieldGenerator.RockField field = null;
        // Moves the player one chunk further along x on each pass, up to x = 59 chunks. Once the
        // generator has queued work or a "Rock Field" object exists, the inner loop waits up to
        // 200 more frames for a RockField chunk to be registered.
        for (int x = 1; x < 60 && field == null; x++)
        {
            Put(new Vector3(x * ProceduralIslands.chunkSize, 1, 0));
            Run("wait 1");
            if (Object.FindObjectOfType<RockFieldGenerator>().generationQueue.Count > 0 || Object.FindObjectsOfType<Transform>().Any(t => t.name == "Rock Field"))
                for (int i = 0; i < 200 && field == null; i++)
                {
                    Run("wait 1");
                    field = ProceduralIslands.chunks.Values.OfType<RockFieldGenerator.RockField>().FirstOrDefault();
                }
        }
        Assert.NotNull(field);
        // Gives the index of the chunk after the player's. For example, with the player at 4.2
        // chunk sizes, FloorToInt gives 4 and ahead is 5, so chunk key (5, 1) must already be
        // loaded.
        int ahead = Mathf.FloorToInt(Player.localPosition.x / ProceduralIslands.chunkSize) + 1;
        Assert.True(ProceduralIslands.chunks.ContainsKey(new Vector2Int(ahead, 1)));
        Assert.NotEmpty(field.rocks);
        // Every rock must float, be pushed by wind and carry a non-empty mesh.
        Assert.All(field.rocks, r => Assert.True(r.GetComponent<FloatingRigidbody>() && r.GetComponent<WindObject>() && r.GetComponent<MeshFilter>().sharedMesh.vertexCount > 0));

        var first = islands[0];
        // Three chunks to the negative side, the first island's halves must be deactivated, and
        // returning to the origin must reactivate both.
        Put(new Vector3(-3 * ProceduralIslands.chunkSize, 1, 0));
        Run("wait 1");
        Assert.False(first.topGameObject.activeSelf || first.bottomGameObject.activeSelf);
        Put(new Vector3(0, 1, 0));
        Run("wait 1");
        Assert.True(first.topGameObject.activeSelf && first.bottomGameObject.activeSelf);

        // a second player standing still keeps the chunks around them while the first moves
        EngineHost.Reset();
        // Rebuilds scene 0 directly without Host.Start, so the second player can be added before
        // the world runs any frame.
        Scene.Build(0);
        var world = Get<ProceduralIslands>("Procedural World");
        var still = new GameObject("Second Player").transform;
        still.SetParent(Find("World Origin").transform);
        // At 3.5 chunk sizes, the second player stands in the middle of chunk x = 3, the same
        // floor division as on the ahead line (3.5 floors to 3).
        still.localPosition = new Vector3(3.5f * ProceduralIslands.chunkSize, 1, 0);
        world.players = new[] { Player, still };
        Run("wait 2");
        Put(new Vector3(5, 1, 0));
        Run("wait 2");
        // Although the first player is back near the origin, chunk (3, 0) must stay active because
        // of the still player.
        Assert.Contains(new Vector2Int(3, 0), world.activeChunks);
    }

    [Fact]
    public void Job02_WalkSprintJump()
    {
        Host.Start();
        var body = Get<Rigidbody>("Player");
        // After 30 frames of w, the player must be more than 1.5 forward along local z and moving
        // faster than 4.
        Run("press w", "wait 30");
        float walk = body.velocity.magnitude;
        Assert.True(Player.localPosition.z > 1.5f && walk > 4, $"walk {walk}");
        Run("press leftShift", "wait 30");
        // Sprinting must add more than 3 to the walking speed.
        Assert.True(body.velocity.magnitude > walk + 3, $"sprint {body.velocity.magnitude}");
        Run("release w", "release leftShift", "press d", "wait 20");
        Assert.True(Player.localPosition.x > 0.5f);
        // Releases d and waits 30 frames so the player settles before the ground height is read
        // for the jump check.
        Run("release d", "wait 30");
        float ground = Player.localPosition.y;
        // A tap of space must lift the player more than 0.5 above that ground height within 12
        // frames.
        Run("press space", "release space", "wait 12");
        Assert.True(Player.localPosition.y > ground + 0.5f);
    }

    [Fact]
    public void Job03_Camera()
    {
        Host.Start();
        var look = Get<PlayerLook>("Main Camera");
        Run("wait 30");
        float yaw = look.transform.eulerAngles.y, distance = look.distance;
        // Scrolls for 10 frames and then settles for 60, which must pull the camera out by more
        // than 2.
        Run("scroll 1", "wait 10", "scroll 0", "wait 60");
        Assert.True(look.distance > distance + 2, look.distance.ToString());
        // The middle button must bring the distance back to its starting value within 0.3.
        Run("press middleButton", "release middleButton", "wait 90");
        Assert.Equal(distance, look.distance, 0.3f);
        // Moving the mouse 200 on x must turn the camera yaw by more than 20 degrees. DeltaAngle
        // handles wraparound, so 359 and 1 count as 2 degrees apart.
        Run("mouse 200 0", "wait 10", "mouse 0 0", "wait 60");
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(yaw, look.transform.eulerAngles.y)) > 20);
        // The player's yaw must follow the camera's to within 5 degrees.
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(look.transform.eulerAngles.y, Player.eulerAngles.y)) < 5);
    }

    [Fact]
    public void Job04_BuildShips()
    {
        Host.Start();
        Run(Collect("Wood Cube"));
        var cube = Get<AirshipPart>("Wood Cube");
        // A held part has its first collider disabled.
        Assert.True(cube.heldByPlayer && !cube.colliders[0].enabled);
        // While the held cube is aimed at the engine, holding r and moving the mouse 100 on x for
        // 20 frames turns it before the click places it.
        Run(Place("Wood Engine").Take(2).Concat(new[] { "press r", "mouse 100 0", "wait 20", "mouse 0 0", "release r" }).Concat(Place("Wood Engine").Skip(2)).ToArray());
        var group = cube.AirshipGroup;
        Assert.NotNull(group);
        Assert.Same(group, Get<AirshipPart>("Wood Engine").AirshipGroup);
        Assert.Equal(2, group.parts.Count);
        // A mass of 50 for the two joined parts; the lone engine later weighs 25.
        Assert.Equal(50, group.rigidbody.mass);
        var turn = Quaternion.Inverse(Find("Wood Engine").transform.localRotation) * cube.transform.localRotation;
        // The cube must sit a quarter turn about y relative to the engine, within one degree
        // either way (near 90 or 270).
        Assert.True(turn.eulerAngles.y is > 89 and < 91 or > 269 and < 271, turn.eulerAngles.ToString());
        Run(Collect("Wood Cube"));
        var engine = Find("Wood Engine");
        // Taking the cube back destroys the two-part group, so it tests false, and the engine
        // returns under World Origin as a free body.
        Assert.False(group);
        Assert.False(engine.GetComponent<AirshipPart>().AirshipGroup);
        Assert.Equal("World Origin", engine.transform.parent.name);
        Assert.Equal(25, engine.GetComponent<Rigidbody>().mass);
        var ship = Get<AirshipGroup>("Ship");
        // Puts the held cube down on the Start Island and then takes the Ship Wing, which must
        // leave the ship with two parts and a mass of 50.
        Run(Place("Start Island").Concat(Collect("Ship Wing")).ToArray());
        Assert.True(ship && Get<AirshipPart>("Ship Wing").heldByPlayer);
        Assert.Equal(2, ship.parts.Count);
        Assert.Equal(50, ship.rigidbody.mass);

        // turning a held part while aiming at nothing
        Assert.DoesNotContain("Exception", Run("mouse 0 40", "wait 30", "mouse 0 0", "press r", "mouse 30 0", "wait 20", "mouse 0 0", "release r", "mouse 0 -40", "wait 30", "mouse 0 0"));

        // placed on a floating rock, away from the world's origin
        var origin = Find("World Origin").transform;
        // Shifts the world origin so that placement is checked with world and local coordinates
        // differing.
        origin.position = new Vector3(500, 0, -300);
        var rock = new GameObject("Rock");
        rock.transform.SetParent(origin);
        // The rock goes 3 ahead of and 0.5 above the player, in World Origin's local space, the
        // same space the player's localPosition uses.
        rock.transform.localPosition = Player.localPosition + new Vector3(0, 0.5f, 3);
        rock.AddComponent<BoxCollider>();
        var floating = rock.AddComponent<FloatingRigidbody>();
        floating.Rigidbody = rock.AddComponent<Rigidbody>();
        // Gravity is turned off so the rock stays where it was put during Place's waits.
        floating.Rigidbody.useGravity = false;
        Run(Place("Rock"));
        var wing = Find("Ship Wing").transform;
        // The wing must be parented under the group that the FloatingRigidbody belongs to, and
        // must end up within 1.5 of the rock in world space.
        Assert.Same(floating.AirshipGroup.transform, wing.parent);
        Assert.True(Vector3.Distance(wing.position, rock.transform.position) < 1.5f, wing.position + " " + rock.transform.position);
    }

    [Fact]
    public void Job05_Interact()
    {
        Host.Start();
        var engine = Find("Wood Engine").transform;
        var propeller = Find("Propeller").transform;
        Vector3 start = engine.position;
        // Switching the engine on must turn the propeller by more than a degree in one frame, and
        // over 90 frames must move the engine more than 0.5 along its own forward.
        Run(Interact("Wood Engine"));
        var spin = propeller.localRotation;
        Run("wait 1");
        Assert.True(Quaternion.Angle(spin, propeller.localRotation) > 1);
        Run("wait 90");
        Assert.True(Vector3.Dot(engine.position - start, engine.forward) > 0.5f, (engine.position - start).ToString());

        var station = Get<RespawnStation>("Respawn Station");
        Run(Interact("Respawn Station"));
        // Interacting must register the station with the player's PlayerInteract and show its
        // active renderer.
        Assert.Same(station, Get<PlayerInteract>("Player").respawnStation);
        Assert.True(station.isActive && station.activeRenderer.activeSelf);

        Run(Collect("Wood Cube"));
        // The cube is placed on the rotator's plate, so starting the Horizontal Rotator must turn
        // it by more than 10 degrees in 60 frames.
        Run(Place("Rotator Plate"));
        Run(Interact("Horizontal Rotator"));
        var cube = Find("Wood Cube").transform;
        Assert.Equal("Rotator Plate", cube.parent.name);
        var turned = cube.rotation;
        Run("wait 60");
        Assert.True(Quaternion.Angle(turned, cube.rotation) > 10);
    }

    [Fact]
    public void Job06_ShipBehaviour()
    {
        Host.Start();
        var ship = Get<AirshipGroup>("Ship");
        Assert.Equal(3, ship.parts.Count);
        Assert.Equal(75, ship.mass);
        Assert.All(new[] { "Ship Hull", "Ship Deck", "Ship Wing" }, n => Assert.Same(ship, Get<AirshipPart>(n).AirshipGroup));
        // Lifts the ship 30 and pitches it 30 degrees. Comparing against a rotation with the same
        // yaw only measures pitch and roll, which must drop below 25 degrees within 30 frames.
        ship.transform.position += Vector3.up * 30;
        ship.transform.rotation = Quaternion.Euler(30, 0, 0);
        Run("wait 30");
        Assert.True(Quaternion.Angle(ship.transform.rotation, Quaternion.Euler(0, ship.transform.eulerAngles.y, 0)) < 25);

        var cube = Find("Wood Cube").transform;
        Vector3 start = cube.position;
        Run("wait 60");
        // The Wood Cube must drift more than 0.02 along the wind direction over 60 frames.
        Assert.True(Vector3.Dot(cube.position - start, Get<Wind>("Wind").windDirection) > 0.02f, (cube.position - start).ToString());

        Run(Collect("Wood Cube"));
        Put(new Vector3(3, 1, 1)); // facing the Gravity Core's free side
        Run(Place("Gravity Core"));
        var group = Get<AirshipPart>("Wood Cube").AirshipGroup;
        Assert.Equal(2, group.parts.Count);
        // Joining a Gravity Core to the cube must turn off gravity for the resulting group.
        Assert.False(group.rigidbody.useGravity);
        Run(Collect("Gravity Core 2"));
        Run(Place("Wood Cube"));
        // With a second core added, the group must refuse further placing; after 150 frames it
        // must be gone, with each of the three parts standing alone and keeping its own Rigidbody.
        Assert.False(group.allowPlacing);
        Run("wait 150");
        Assert.False(group);
        Assert.All(new[] { "Wood Cube", "Gravity Core", "Gravity Core 2" }, n =>
        {
            Assert.Null(Get<AirshipPart>(n).AirshipGroup);
            Assert.NotNull(Get<Rigidbody>(n));
        });

        // a Wing levels a group the player built tilted
        Run(Collect("Wood Engine"));
        // Holding r and moving the mouse 100 on y pitches the held engine before it is placed,
        // which the next assertion confirms as more than 80 degrees off level.
        Run(Place("Start Island").Take(2).Concat(new[] { "press r", "mouse 0 100", "wait 20", "mouse 0 0", "release r" }).Concat(Place("Start Island").Skip(2)).ToArray());
        Assert.True(Quaternion.Angle(Find("Wood Engine").transform.rotation, Quaternion.Euler(0, Find("Wood Engine").transform.eulerAngles.y, 0)) > 80);
        Run(Collect("Wing"));
        Run(Place("Wood Engine"));
        var winged = Get<AirshipPart>("Wing").AirshipGroup;
        // After 180 frames, the loop checks six times, 10 frames apart, that the winged group
        // stays within 10 degrees of level. The increment runs Run("wait 10") after each check.
        Run("wait 180");
        for (int i = 0; i < 6; i++, Run("wait 10"))
            Assert.True(Quaternion.Angle(winged.transform.rotation, Quaternion.Euler(0, winged.transform.eulerAngles.y, 0)) < 10);
    }

    [Fact]
    public void Job07_Inspect()
    {
        Host.Start();
        var camera = Get<Camera>("Main Camera");
        float fov = camera.fieldOfView;
        var profile = Get<UnityEngine.Rendering.Volume>("Post Processing").profile;
        // The profile's vignette and lens distortion overrides are fetched once, and their values
        // are read again after the spyglass changes them.
        profile.TryGet(out Vignette vignette);
        profile.TryGet(out LensDistortion lens);
        Run(Interact("Spyglass"));
        var turret = Find("Spyglass Turret").transform.rotation;
        Run("wait 40", "mouse 60 0", "wait 20", "mouse 0 0");
        // Zoomed in through the spyglass, the field of view is 4.8 and the vignette is 0.6, and
        // the 60-pixel mouse move must turn the turret by more than 5 degrees.
        Assert.Equal(4.8f, camera.fieldOfView, 0.1f);
        Assert.Equal(0.6f, vignette.intensity.value, 0.01f);
        Assert.True(lens.active && lens.intensity.value > 0.4f);
        Assert.True(Quaternion.Angle(turret, Find("Spyglass Turret").transform.rotation) > 5);
        // Leaving with e must restore the original field of view and switch the lens distortion
        // off.
        Run("press e", "release e", "wait 40");
        Assert.Equal(fov, camera.fieldOfView, 0.1f);
        Assert.False(lens.active);

        Run(Interact("Harpoon Gun"));
        var harpoon = Get<Harpoon>("Harpoon");
        var gun = Get<HarpoonGun>("Harpoon Gun");
        // A left click fires the harpoon, and 30 frames later it must be attached.
        Run("wait 30", "press leftButton", "release leftButton", "wait 30");
        Assert.True(harpoon.attached);
        Assert.Equal("Hook Attached", harpoon.attachedText.text);
        // Clicking again and holding the right button for 60 frames must leave the gun unfired,
        // with the label back at "Ready".
        Run("press leftButton", "release leftButton", "press rightButton", "wait 60", "release rightButton");
        Assert.False(gun.harpoonFired);
        Assert.Equal("Ready", harpoon.attachedText.text);
        Run("press leftButton", "release leftButton", "wait 30");
        float length = harpoon.length;
        // After a fresh shot, holding the right button must shorten the rope by more than 1.
        Run("press rightButton", "wait 20", "release rightButton");
        Assert.True(harpoon.attached && harpoon.length < length - 1);
        length = harpoon.length;
        // After r is tapped, the same right button must lengthen the rope by more than 1.
        Run("press r", "release r", "press rightButton", "wait 20", "release rightButton");
        Assert.True(harpoon.length > length + 1);
        Run("press e", "release e", "wait 30");

        foreach (var station in new[] { "Part Spawner", "Fabricator" })
        {
            // Stands 4 behind the station along local z before interacting. Each station must free
            // the cursor and move the camera under a "<station> View" object.
            Put(Find(station).transform.localPosition + new Vector3(0, 0, -4));
            Run(Interact(station).Append("wait 30").ToArray());
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Assert.Equal(station + " View", camera.transform.parent.name);
            if (station == "Part Spawner")
            {
                int cubes = Object.FindObjectsOfType<AirshipPart>().Count(p => p.name.StartsWith("Wood Cube"));
                // Clicks the on-screen buttons by label. The spawner must add exactly one Wood
                // Cube, and exactly two Wing components must exist afterwards.
                Run("click Spawn Wood Cube", "click Spawn Wing", "wait 2");
                Assert.Equal(cubes + 1, Object.FindObjectsOfType<AirshipPart>().Count(p => p.name.StartsWith("Wood Cube")));
                Assert.Equal(2, Object.FindObjectsOfType<Wing>().Count(w => w.name.StartsWith("Wing")));
            }
            // Leaving a station with e must lock the cursor again.
            Run("press e", "release e", "wait 30");
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        }
    }

    [Fact]
    public void Job08_Ropes()
    {
        Host.Start();
        var hook = Get<GrapplingHook>("Player");
        // Aiming at the Part Spawner and holding r must switch on the grappling hook and show its
        // rope.
        Run("aim Part Spawner", "press r", "wait 2");
        Assert.True(hook.enabled && hook.rope.lineRenderer.enabled);
        var target = Find("Part Spawner").transform.position;
        float distance = Vector3.Distance(Player.position, target);
        // Holding the left button for 60 frames must pull the player more than 2 closer to the
        // target.
        Run("press leftButton", "wait 60", "release leftButton");
        Assert.True(Vector3.Distance(Player.position, target) < distance - 2);
        float rope = hook.rope.SegmentLength;
        // Holding the right button must lengthen the rope segments.
        Run("press rightButton", "wait 30", "release rightButton");
        Assert.True(hook.rope.SegmentLength > rope);
        var body = Get<Rigidbody>("Player");
        // The first jump gets the player off the ground; the second, taken while airborne on the
        // rope, must change the velocity by more than 4 within one frame.
        Run("press space", "release space", "wait 10");
        Assert.False(Get<PlayerMovement>("Player").Grounded);
        Vector3 velocity = body.velocity;
        Run("press space", "release space", "wait 1");
        Assert.True(Vector3.Distance(body.velocity, velocity) > 4, body.velocity - velocity + "");
        // Releasing r must end the grapple.
        Run("release r", "wait 2");
        Assert.False(hook.enabled);

        Put(new Vector3(0, 1, 0));
        Run(Interact("Harpoon Gun"));
        // Fires the harpoon and then leaves the gun, so the attached harpoon rope can be ridden.
        Run("wait 30", "press leftButton", "release leftButton", "wait 30", "press e", "release e", "wait 30");
        var ride = Get<RideableRope>("Harpoon Rope");
        Assert.True(Get<Harpoon>("Harpoon").attached);
        Run(Interact("Harpoon Rope"));
        Run("wait 5");
        Assert.True(ride.attached);
        Vector3 before = Player.position;
        var segments = Get<Harpoon>("Harpoon").rope.ropeSegments;
        // The direction from the first rope segment to the last, which the ride is expected to
        // follow.
        Vector3 along = (segments[^1].posNow - segments[0].posNow).normalized;
        // Holding w for 60 frames must move the rider more than 1.5 along that direction.
        Run("press w", "wait 60", "release w");
        Assert.True(Vector3.Distance(before, Player.position) > 1);
        Assert.True(Vector3.Dot(Player.position - before, along) > 1.5f, "along the rope " + (Player.position - before));
        // Jumping must drop the player off the rope and release every interaction lock it held.
        Run("press space", "release space", "wait 2");
        Assert.False(ride.attached);
        Assert.Equal(0, Get<PlayerInteract>("Player").InteractionLockRequests);

        // the hooked object is destroyed: the grapple ends
        Put(new Vector3(0, 1, 0));
        Run("aim Wood Cube", "press r", "wait 2");
        Assert.True(hook.enabled);
        // Destroying the hooked object must end the grapple within 10 frames, with nothing printed
        // about an exception.
        Object.Destroy(Find("Wood Cube"));
        Assert.DoesNotContain("Exception", Run("wait 10"));
        Assert.False(hook.enabled || hook.rope.lineRenderer.enabled);
    }

    [Fact]
    public void Job09_Death()
    {
        Host.Start();
        var death = Get<PlayerDeath>("Death");
        // Placed at local y = -245, the player must reach the death screen within 60 frames, which
        // sets timeScale to 0. With no station activated, the station button stays hidden.
        Put(new Vector3(0, -245, 0));
        Run("wait 60");
        Assert.True(death.deathCanvas.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Assert.False(Find("Respawn At Station").activeSelf);
        int spawners = Object.FindObjectsOfType<SpawnShipParts>().Length;
        // Respawning at start puts the player back at local (0, 1, 0) within 0.2, resumes time and
        // adds exactly one more SpawnShipParts.
        Run("click Respawn At Start");
        Assert.Equal(new Vector3(0, 1, 0), Player.localPosition, new Vec(0.2f));
        Assert.Equal(1, Time.timeScale);
        Assert.False(death.deathCanvas.activeSelf);
        Assert.Equal(spawners + 1, Object.FindObjectsOfType<SpawnShipParts>().Length);

        // Once the station is active, a second death must offer it.
        Run(Interact("Respawn Station"));
        Put(new Vector3(0, -245, 0));
        Run("wait 60");
        Assert.True(Find("Respawn At Station").activeSelf);
        Run("click Respawn At Station");
        var station = Find("Respawn Station").transform;
        // The player must come back within 1 of the point 1.5 above the station in the station's
        // own space.
        Assert.True(Vector3.Distance(Player.position, station.TransformPoint(new Vector3(0, 1.5f, 0))) < 1);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void Job10_FloatingOrigin()
    {
        Host.Start();
        var island = Find("Start Island").transform;
        // Puts the player at local (1005, 1, -1002). After one frame the origin must be at (-999,
        // 0, 999), which leaves the player's world position at (6, 1, -3).
        Put(new Vector3(1005, 1, -1002));
        Run("wait 1");
        Assert.Equal(new Vector3(-999, 0, 999), Find("World Origin").transform.position);
        Assert.True(Mathf.Abs(Player.position.x) < 999 && Mathf.Abs(Player.position.z) < 999);
        // The island stays at local (0, -1, 0), so it ends up at the origin's offset with y = -1.
        Assert.Equal(new Vector3(-999, -1, 999), island.position, new Vec(0.01f));
    }

    [Fact]
    public void Job11_DayCycle()
    {
        Host.Start();
        var clouds = Get<CloudsController>("Clouds");
        float hour = clouds.time;
        Run("wait 60");
        // 60 frames must advance the clock by exactly timeSpeed, within 0.01, and the AtmosPad
        // hour must match it.
        Assert.Equal(hour + clouds.timeSpeed, clouds.time, 0.01f);
        Assert.Equal(clouds.time, Get<AtmosPad>("Clouds").Hour);
        // Set just before midnight, the clock must wrap to below 0.01 within 2 frames.
        clouds.time = 23.999f;
        Run("wait 2");
        Assert.True(clouds.time < 0.01f);
        // The moon must face exactly away from the sun.
        Assert.Equal(-clouds.sun.transform.forward, clouds.moon.transform.forward, new Vec(0.01f));
    }

    [Fact]
    public void Job12_Menu()
    {
        Host.Start();
        var menu = Get<MenuController>("Player");
        var look = Get<PlayerLook>("Main Camera");
        // Escape opens the menu and frees the cursor. The menu panel slides to x = -800, Options
        // moves it on to -1600, and the Controls tab shifts the sub-menus to y = 600.
        Run("press escape", "release escape", "wait 60");
        Assert.True(menu.menu.activeSelf);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.Equal(-800, menu.menuMove.localPosition.x, 1f);
        Run("click Options", "wait 60");
        Assert.Equal(-1600, menu.menuMove.localPosition.x, 1f);
        Run("click Controls Tab", "wait 60");
        Assert.Equal(600, menu.optionsSubMenus.localPosition.y, 1f);
        // A slider value of 4 must give a look sensitivity of 0.02, and a value of 3 a zoom
        // sensitivity of exactly 3.
        Run("slide Look Sensitivity 4", "slide Zoom Sensitivity 3");
        Assert.Equal(0.02f, look.lookSensitivity, 0.0001f);
        Assert.Equal(3, look.zoomSensitivity);
        // The two view buttons must each enable one PlayerLook and disable the other.
        Run("click First Person");
        Assert.True(Get<PlayerLook>("First Person Camera").enabled && !look.enabled);
        Run("click Third Person");
        Assert.True(look.enabled && !Get<PlayerLook>("First Person Camera").enabled);
        // The first escape backs out of Options and the second closes the menu, locking the cursor
        // again.
        Run("press escape", "release escape", "wait 60", "press escape", "release escape", "wait 90");
        Assert.False(menu.menu.activeSelf);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        // The menu's Death Screen button must show the death canvas and pause time.
        Run("press escape", "release escape", "wait 30", "click Death Screen", "wait 2");
        Assert.True(Get<PlayerDeath>("Death").deathCanvas.activeSelf);
        Assert.Equal(0, Time.timeScale);

        // Main Menu reloads the scene: the old Player object tests false, and a new Player can be
        // found.
        var player = Find("Player");
        Run("press escape", "release escape", "wait 30", "click Main Menu", "wait 2");
        Assert.False(player);
        Assert.NotNull(Find("Player"));
        Run("press escape", "release escape", "wait 30");
        // "click Quit" must make Host.Execute return false and set EngineHost.QuitRequested.
        Assert.False(Host.Execute("click Quit"));
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void Job13_Rebind()
    {
        Host.Start();
        Run("press escape", "release escape", "wait 30", "click Options", "wait 30", "click Controls Tab", "wait 30");
        var label = Find("Rebind Jump").GetComponent<RebindButton>().text;
        // Key labels carry a leading space, matching FormatKeybindString in Job16.
        Assert.Equal(" SPACE", label.text);
        // Rebinding Jump to k must relabel the button and print "REBOUND KEY TO".
        string log = Run("click Rebind Jump", "wait 2", "press k", "wait 10", "release k", "wait 2");
        Assert.Equal(" K", label.text);
        Assert.Contains("REBOUND KEY TO", log);
        var sprint = Find("Rebind Sprint").GetComponent<RebindButton>().text;
        string old = sprint.text;
        // Escape pressed while a rebind waits for a key must leave the Sprint label unchanged.
        Run("click Rebind Sprint", "wait 2", "press escape", "release escape", "wait 10");
        Assert.Equal(old, sprint.text);
        Run("press escape", "release escape", "wait 30", "press escape", "release escape", "wait 90");
        Assert.False(Get<MenuController>("Player").menu.activeSelf);
        float y = Player.localPosition.y;
        // With the menu closed, k must now make the player jump more than 0.5.
        Run("press k", "release k", "wait 12");
        Assert.True(Player.localPosition.y > y + 0.5f);
    }

    [Fact]
    public void Job14_Widgets()
    {
        Host.Start();
        Run("press escape", "release escape", "wait 30");
        var options = Get<TransformButton>("Options");
        var animate = Get<AnimateValue>("Options");
        var graphic = Get<UnityEngine.UI.Graphic>("Options");
        Color color = graphic.color;
        Vector3 scale = options.transform.localScale;
        Run("click Options");
        // Clicking must enlarge the button and change its color.
        Assert.True(options.transform.localScale.x > scale.x + 0.01f);
        Assert.NotEqual(color, graphic.color);
        Assert.True(animate.FloatValue > 0.25f, animate.FloatValue.ToString()); // past hover's 0.5 lerp toward click's 1
        // After 120 frames the scale must be back within 0.01 and the animated value below 0.05.
        Run("wait 120");
        Assert.Equal(scale.x, options.transform.localScale.x, 0.01f);
        Assert.True(animate.FloatValue < 0.05f);

        var tabs = Find("Option Tabs").GetComponent<TransformButtonSelectionGroup>();
        // The tab group must start on index 0. Clicking the Controls tab selects index 1 and
        // leaves only that tab in the Clicking state.
        Assert.Equal(0, tabs.selectedButton);
        Run("wait 30", "click Controls Tab", "wait 30");
        Assert.Equal(1, tabs.selectedButton);
        Assert.True(Get<TransformButton>("Controls Tab").Clicking && !Get<TransformButton>("Camera Tab").Clicking);

        var back = Get<TransformButton>("Back");
        var fill = Get<UnityEngine.UI.Image>("Rebind Jump");
        float amount = fill.fillAmount;
        float angle = back.transform.localEulerAngles.z;
        // Starting a rebind must change the Rebind Jump fill, and clicking Back must turn the Back
        // button about z.
        Run("click Rebind Jump", "press escape", "release escape", "click Back");
        Assert.NotEqual(amount, fill.fillAmount);
        Assert.NotEqual(angle, back.transform.localEulerAngles.z);
    }

    [Fact]
    public void Job15_PlatformCollectableTrigger()
    {
        Host.Start();
        var platform = Find("Moving Platform").transform;
        var direction = Get<MovingPlatform>("Moving Platform").targetVelocity.normalized;
        Vector3 p0 = platform.position;
        // Stands the player 1.3 above the platform in local space. After 120 frames the platform
        // must have moved more than 2 along its target velocity, with the player riding 1.25 above
        // it within 0.5.
        Put(platform.localPosition + Vector3.up * 1.3f);
        Run("wait 120");
        Vector3 p1 = platform.position;
        Assert.True(Vector3.Dot(p1 - p0, direction) > 2);
        Assert.True(Vector3.Distance(Player.position, p1 + Vector3.up * 1.25f) < 0.5f, Player.position - p1 + "");
        // 300 frames later the platform must have come back more than 2 against that direction.
        Run("wait 300");
        Assert.True(Vector3.Dot(platform.position - p1, direction) < -2);

        var collectable = Find("Collectable").transform;
        // Dragging the mouse 50 on x for one frame while holding the right button must turn the
        // collectable 90 degrees, within 1.
        Run("press rightButton", "mouse 50 0", "wait 1", "mouse 0 0", "wait 60", "release rightButton");
        Assert.Equal(90, Quaternion.Angle(Quaternion.identity, collectable.localRotation), 1f);

        var player = Find("Player");
        // Starts 2.2 on the trigger's +z side and walks backward into it. That reloads the scene,
        // so the old player is destroyed and the new collectable is unturned.
        Put(Find("Scene Trigger").transform.localPosition + new Vector3(0, 0, 2.2f));
        Run("wait 2", "press s", "wait 30");
        Assert.False(player);
        Assert.True(Find("Player") && Quaternion.Angle(Quaternion.identity, Find("Collectable").transform.localRotation) < 1);
    }

    [Fact]
    public void Job16_CallsFromOtherCode()
    {
        Host.Start();
        var gradient = new Gradient { colorKeys = new[] { new GradientColorKey(new Color(1, 0, 0), 0), new GradientColorKey(new Color(0, 0, 1), 1) } };
        // Covers GetBiome's color, float and gradient overloads. The gradient runs from red at 0
        // to blue at 1.
        Assert.Equal(Biomes.Biome.Desert, Biomes.GetBiome(new Color(1, 0, 0)));
        Assert.Equal(Biomes.Biome.Lush, Biomes.GetBiome(0.3f));
        Assert.True(Enum.IsDefined(typeof(Biomes.Biome), Biomes.GetBiome(gradient)));
        Assert.Equal(Biomes.Biome.Cold, Biomes.GetBiome(gradient)); // the middle key, blue
        var points = new[] { Vector3.zero, Vector3.right, Vector3.up, Vector3.forward, Vector3.one };
        var hull = ConvexHull.GenerateMesh(points);
        // Five points with one inside-or-extra corner still need at least 12 triangle indices,
        // four faces, for a closed hull.
        Assert.True(hull.triangles.Length >= 12);
        var rock = RockGenerator.GenerateRock(1, 2, Vector3.one, 0.2f);
        Assert.True(rock.vertexCount > 0 && rock.triangles.Length > 0);
        // Stretching the rock's scale on x to 3 must widen its bounds on x.
        Assert.True(RockGenerator.GenerateRock(1, 2, new Vector3(3, 1, 1), 0.2f).bounds.size.x > rock.bounds.size.x);
        // Builds eight points from the powers of two. For i = 1: (1%3-1, 1%5-2, 1%7-3) = (0, -1,
        // -2), plus 0.1 times (1%4) on each axis gives (0.1, -0.9, -1.9).
        var near = new[] { 1, 2, 4, 8, 16, 32, 64, 128 }.Select(i => new Vector3(i % 3 - 1, i % 5 - 2, i % 7 - 3) + Vector3.one * 0.1f * (i % 4)).ToArray();
        var offset = new Vector3(10, 0, -4);
        var voronoi = Voronoi.GenerateVoronoiMesh(near, offset);
        Assert.True(voronoi.vertexCount > 0);
        // Once the offset is removed, every Voronoi vertex must lie no farther from the origin
        // than the farthest input point.
        Assert.All(voronoi.vertices, v => Assert.True((v - offset).magnitude <= near.Max(p => p.magnitude), v + "")); // among the points about the origin

        var child = new PowerSource { ConnectedParts = new() };
        var source = new PowerSource { ConnectedParts = new() { child }, PoweredParent = true };
        // Interacting with the powered source must power it and set PoweredParent on its connected
        // child; SetPower(false) must clear the child again.
        source.Interact(Get<PlayerInteract>("Player"));
        Assert.True(source.Powered() && child.PoweredParent);
        source.SetPower(false);
        Assert.False(child.PoweredParent);

        // The nested initializer sets position on the object's existing transform; it does not
        // assign a new transform.
        ProceduralIslands.cleanupList.Add(new GameObject("Fallen") { transform = { position = Vector3.down * 1000 } });
        // Steps the cleanup coroutine to its end by hand, then runs one frame, after which the
        // list must be empty.
        var cleanup = Get<ProceduralIslands>("Procedural World").CleanupObjects();
        while (cleanup.MoveNext()) { }
        Run("wait 1");
        Assert.Empty(ProceduralIslands.cleanupList);

        Assert.Equal(" K", InputManager.FormatKeybindString("k"));
        // ClampAngle(730) must give 370, one full turn less, not 10.
        Assert.Equal(370, PlayerLook.ClampAngle(730));
        var movement = Get<PlayerMovement>("Player");
        // No torque when the target is the current rotation, and a positive y torque when the
        // target is turned 90 degrees about y.
        Assert.Equal(Vector3.zero, movement.ComputeTorque(Player.rotation), new Vec(0.01f));
        Assert.True(movement.ComputeTorque(Player.rotation * Quaternion.Euler(0, 90, 0)).y > 1);

        var canvas = Find("Canvas").transform;
        foreach (var type in new[] { typeof(ColoredRect), typeof(RectOutline), typeof(RectGradient), typeof(Polygon), typeof(PolygonRay), typeof(PolygonOutline), typeof(PolygonGradient), typeof(PolygonOutlineGradient) })
        {
            // Builds each shape on a RectTransform under the Canvas. SetSides and SetThickness are
            // called through reflection only on types that declare them; the ?. skips the rest.
            var shape = new GameObject(type.Name, typeof(RectTransform), type);
            shape.transform.SetParent(canvas);
            ((RectTransform)shape.transform).sizeDelta = new Vector2(100, 100);
            type.GetMethod("SetSides")?.Invoke(shape.GetComponent(type), new object[] { 5 });
            type.GetMethod("SetThickness")?.Invoke(shape.GetComponent(type), new object[] { 3f });
        }
        // One frame lets each shape build its mesh before the counts below are read.
        Run("wait 1");
        // vertex counts with 5 sides (8 by default)
        var vertices = new[] { (typeof(ColoredRect), 4), (typeof(RectOutline), 8), (typeof(RectGradient), 4), (typeof(Polygon), 6), (typeof(PolygonRay), 6), (typeof(PolygonOutline), 10), (typeof(PolygonGradient), 10), (typeof(PolygonOutlineGradient), 10) };
        foreach (var (type, count) in vertices)
        {
            var shape = Find(type.Name).GetComponent(type);
            Assert.True(((UnityEngine.UI.Graphic)shape).canvasRenderer.vertexCount > 0, type.Name);
            Assert.Equal(count, ((UnityEngine.UI.Graphic)shape).canvasRenderer.vertexCount);
            // Types without a thickness field fall back to 3 through ??, so only the types that
            // have the field are really checked.
            Assert.Equal(3f, type.GetField("thickness")?.GetValue(shape) ?? 3f);
        }

        var test = new GameObject("Test", typeof(RectTransform), typeof(ColoredRect), typeof(TestScript));
        var menu = Get<MenuController>("Player");
        // Adding TestScript must make the next frame print something containing "RGBA".
        string log = Run("wait 1");
        Assert.Contains("RGBA", log);
        log = Log(() => { menu.RebindTest(null, null); menu.RebindTest1(null, null, null, null); });
        // The output is split on newlines with empty entries removed and each entry trimmed, so
        // "\r\n" line endings still compare as "0" and "e".
        Assert.Equal(new[] { "0", "e" }, log.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
    }

    /// <summary>
    /// Compares vectors as equal when they lie within tolerance of each other, for the Assert.Equal
    /// overloads that take a comparer.
    /// </summary>
    class Vec : System.Collections.Generic.IEqualityComparer<Vector3>
    {
        readonly float tolerance;
        public Vec(float tolerance) => this.tolerance = tolerance;
        public bool Equals(Vector3 a, Vector3 b) => Vector3.Distance(a, b) <= tolerance;
        /// <summary>
        /// A constant hash keeps hashing consistent with the tolerance-based Equals, since vectors
        /// that are close but not identical must hash alike.
        /// </summary>
        public int GetHashCode(Vector3 v) => 0;
    }
}
