/*
 * Tests airship rules by building small scenes in code: parts grouped under one body, a wing
 * levelling a tilted group, two gravity cores breaking a group, power passed from a source to its
 * parts, the floating origin shift, a rope and player torque. Helpers parent parts to
 * FloatingWorldOrigin.origin. The base constructor clears that static before each test, so tests
 * call Origin() before creating parts. Time moves only through Frames, so frame counts in the
 * asserts act as the test's clock.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ShipRules : RulesBase
{
    /// <summary>
    /// Builds a part under the world origin with a BoxCollider, the given mass and its own
    /// WindObject. It needs FloatingWorldOrigin.origin to be set first.
    /// </summary>
    static T Part<T>(string name, int mass, Vector3 position) where T : AirshipPart
    {
        var go = Make(name, FloatingWorldOrigin.origin, position);
        go.AddComponent<BoxCollider>();
        var part = go.AddComponent<T>();
        part.mass = mass;
        part.windObject = go.AddComponent<WindObject>();
        return part;
    }

    [Fact]
    public void GroupMassIsTheSumOfItsParts()
    {
        Origin();
        var a = Part<AirshipPart>("Wood Cube", 25, Vector3.zero);
        // The part gets its own Rigidbody before grouping, so the asserts below can check that
        // CreateGroup takes it away.
        a.Rigidbody = a.gameObject.AddComponent<Rigidbody>();
        var b = Part<AirshipPart>("Wood Engine", 10, Vector3.up);
        var group = AirshipGroup.CreateGroup(a);
        Assert.Same(group.transform, a.transform.parent);
        Assert.Same(group, a.AirshipGroup);
        Assert.Null(a.Rigidbody);
        group.AddPart(b);
        // Adding the same part twice must count it once: 25 + 10 gives 35, not 45.
        group.AddPart(b);
        Assert.Equal(35, group.mass);
        Assert.Equal(35f, group.rigidbody.mass);
        Assert.True(group.rigidbody.useGravity);
        // A FloatingRigidbody joins through the same AddPart. Its mass of 5 raises the body to 40,
        // and it is expected to switch the group's gravity off through neverUseGravity.
        var rock = Make("Rock", FloatingWorldOrigin.origin, Vector3.right).AddComponent<FloatingRigidbody>();
        rock.mass = 5;
        group.AddPart(rock);
        Assert.Equal(40f, group.rigidbody.mass);
        Assert.True(group.neverUseGravity);
        Assert.False(group.rigidbody.useGravity);
        group.RemovePart(a);
        // Removing a part that is already gone must leave the mass at 40 - 25 = 15.
        group.RemovePart(a);
        Assert.Equal(15, group.mass);
        group.RemovePart(b);
        group.RemovePart(rock);
        Assert.Equal(0, group.mass);
        // With no parts the summed mass is 0, yet the body's mass is expected to be 1.
        Assert.Equal(1f, group.rigidbody.mass);
        Frames(1);
        // Uses == because a destroyed Unity object compares equal to null.
        Assert.True(a.GetComponent<Rigidbody>() == null);
    }

    [Theory]
    [InlineData(30f, 0f)]
    [InlineData(330f, 0f)]
    [InlineData(0f, 30f)]
    [InlineData(0f, 330f)]
    public void WingTurnsATiltedGroupBackToLevel(float pitch, float roll)
    {
        Origin();
        var group = AirshipGroup.CreateGroup(Part<Wing>("Wing", 2, Vector3.zero));
        // Gravity is off, so only the wing acts on the rotation during the two frames.
        group.rigidbody.useGravity = false;
        group.transform.rotation = Quaternion.Euler(pitch, 0, roll);
        Frames(2);
        // Moves the angular velocity into the group's local axes, so pitch shows on x and roll on
        // z.
        Vector3 spin = Quaternion.Inverse(group.transform.rotation) * group.rigidbody.angularVelocity;
        // DeltaAngle folds 330 into -30. For pitch 330, tilt is -30, so spin.x must be positive to
        // turn the group back.
        float tilt = Mathf.DeltaAngle(0, pitch + roll), turn = pitch != 0 ? spin.x : spin.z, other = pitch != 0 ? spin.z : spin.x;
        Assert.True(turn * tilt < 0, $"spin {spin} for tilt {tilt}");
        // The off-axis spin must stay under 1% of the turning spin, so a pitch tilt must not also
        // roll the group.
        Assert.True(Mathf.Abs(other) < Mathf.Abs(turn) * 0.01f, $"spin {spin}");
    }

    /// <summary>
    /// Builds a gravity core of mass 10 with fresh ring transforms and the same overload settings,
    /// so both cores in a test behave alike.
    /// </summary>
    static GravityCore Core(string name, Vector3 position)
    {
        var core = Part<GravityCore>(name, 10, position);
        core.innerRing = new GameObject("Inner Ring").transform;
        core.outerRing = new GameObject("Outer Ring").transform;
        core.overloadTime = 6;
        core.overloadForceRange = new Vector2(-1, 1);
        return core;
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SecondGravityCoreOverloadsAndBreaksTheGroup(bool overloadingCoreFirst)
    {
        Origin();
        GravityCore a = Core("Gravity Core", Vector3.zero), b = Core("Gravity Core 2", Vector3.up);
        var group = AirshipGroup.CreateGroup(a);
        a.OnPlace();
        Assert.False(group.rigidbody.useGravity);
        Frames(20);
        Assert.True(group && group.allowPlacing);
        group.AddPart(b);
        (overloadingCoreFirst ? a : b).OnPlace();
        Assert.False(group.allowPlacing);
        Frames(20);
        // Within twenty frames the group must be destroyed, which the == null check detects.
        Assert.True(group == null);
        foreach (var core in new[] { a, b })
        {
            // Each core must end up loose: no group, parented to the world origin again, and
            // owning a Rigidbody with its mass of 10.
            Assert.Null(core.AirshipGroup);
            Assert.Same(FloatingWorldOrigin.origin, core.transform.parent);
            Assert.True(core.Rigidbody && core.Rigidbody == core.GetComponent<Rigidbody>());
            Assert.Equal(10f, core.Rigidbody.mass);
        }
    }

    /// <summary>
    /// A minimal electrical part that only stores the powered state handed to it.
    /// </summary>
    class Consumer : IElectrical
    {
        public bool PoweredParent { get; set; }
    }

    [Theory]
    [InlineData(true, true)]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void PowerSourcePassesOnItsCombinedState(bool self, bool parent)
    {
        var consumer = new Consumer { PoweredParent = true };
        // The consumer starts powered, so a false result shows the source wrote to it.
        var source = new PowerSource { ConnectedParts = new List<IElectrical> { consumer }, PoweredParent = parent };
        source.SetPower(self);
        Assert.Equal(self && parent, source.Powered());
        Assert.Equal(self && parent, consumer.PoweredParent);
    }

    [Fact]
    public void InteractTogglesThePowerSource()
    {
        var consumer = new Consumer();
        var source = new PowerSource { ConnectedParts = new List<IElectrical> { consumer }, PoweredParent = true };
        // Interact flips the source's own switch. With the parent feed on, the first call powers
        // the consumer and the second call cuts the power.
        source.Interact(null);
        Assert.True(consumer.PoweredParent);
        source.Interact(null);
        Assert.False(consumer.PoweredParent);
    }

    [Theory]
    [InlineData(1000f, -1000f, -999f, 999f)]
    [InlineData(-1000f, 1000f, 999f, -999f)]
    [InlineData(999f, -999f, 0f, 0f)]
    public void WorldOriginShiftsOnlyPast999(float x, float z, float shiftX, float shiftZ)
    {
        var origin = new GameObject("World Origin").AddComponent<FloatingWorldOrigin>();
        // The player is at y 5000, yet every expected shift has y 0. For (1000, -1000) the origin
        // must move to (-999, 0, 999). At 999 on both axes nothing moves.
        var player = Make("Player", origin.transform, new Vector3(x, 5000, z));
        origin.hostPlayer = player.transform;
        int moved = 0;
        FloatingWorldOrigin.OnOriginMoved = () => moved++;
        var shift = new Vector3(shiftX, 0, shiftZ);
        Frames(1);
        Assert.Equal(shift, origin.transform.position);
        Assert.Equal(shift, FloatingWorldOrigin.originDelta);
        Frames(1);
        Assert.Equal(shift, origin.transform.position);
        // One frame later originDelta is back to zero and the origin has not moved again, so
        // OnOriginMoved fires once per shift and otherwise never.
        Assert.Equal(Vector3.zero, FloatingWorldOrigin.originDelta);
        Assert.Equal(shiftX == 0 ? 0 : 1, moved);
    }

    [Fact]
    public void RopeKeepsItsLengthAndEnds()
    {
        // Twenty points span a gap of 8 while the rope is set to a length of 12, so the rope has
        // to sag.
        var rope = new VertletRope { segments = 20, startPosition = Vector3.zero, endPosition = new Vector3(8, 0, 0) };
        rope.SetSegmentLength(12);
        rope.Setup();
        for (int i = 0; i < 150; i++)
        {
            // Halfway through the 150 steps the end jumps to (6, 3, 2), which is 7 from the start.
            if (i == 75) rope.endPosition = new Vector3(6, 3, 2);
            rope.Simulate();
        }
        float length = 0;
        // Sums the 19 gaps between consecutive points. The total must be within 0.2 of 12, and
        // both ends must sit exactly on their positions.
        for (int i = 1; i < rope.segments; i++) length += Vector3.Distance(rope.ropeSegments[i - 1].posNow, rope.ropeSegments[i].posNow);
        Assert.Equal(12f, length, 0.2f);
        Assert.Equal(rope.startPosition, rope.ropeSegments[0].posNow);
        Assert.Equal(rope.endPosition, rope.ropeSegments[rope.segments - 1].posNow);
    }

    [Fact]
    public void ComputeTorqueReachesTheRotationInOneStep()
    {
        // The player is built while inactive, so every component exists before any of them starts.
        // It is then made the local player.
        new GameObject("World Origin").AddComponent<FloatingWorldOrigin>();
        new GameObject("Procedural World").AddComponent<ProceduralIslands>();
        var player = new GameObject("Player");
        player.SetActive(false);
        var body = player.AddComponent<Rigidbody>();
        player.AddComponent<BoxCollider>();
        player.AddComponent<InputManager>();
        var movement = player.AddComponent<PlayerMovement>();
        player.transform.rotation = Quaternion.Euler(0, 0, 90);
        player.SetActive(true);
        Mirror.NetworkBehaviour.StartLocalPlayer(player);
        body.inertiaTensor = new Vector3(2, 3, 4);
        body.angularVelocity = new Vector3(0, 10, 0);
        // The target is the current rotation turned a further 90 degrees about world y. Reaching
        // it in one fixed step needs an angular speed of (π/2) / fixedDeltaTime.
        Vector3 torque = movement.ComputeTorque(Quaternion.Euler(0, 90, 0) * player.transform.rotation);
        Assert.Equal(0f, torque.x, 0.01f);
        // The 90 degree roll lays the body's x axis, with inertia 2, along world y. The torque
        // must cancel the spin of 10 and add the needed speed: 2 · (π/2 / dt − 10). There should
        // be no torque on x or z.
        Assert.Equal(2 * (Mathf.PI / 2 / Time.fixedDeltaTime - 10), torque.y, 0.05f);
        Assert.Equal(0f, torque.z, 0.01f);
    }
}
