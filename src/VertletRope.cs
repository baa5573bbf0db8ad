/*
 * Simulates a rope as a chain of points by Verlet integration, with the first point pinned to
 * startPosition and the last to endPosition. Setup lays the points on a straight line and
 * allocates the array, so it must run before Simulate or DrawRope. SetSegmentLength must also run
 * first: otherwise SegmentLength stays 0 and the constraints pull the points together. Each
 * Simulate call moves the inner points one fixed time step under gravity, then corrects every link
 * fifty times. DrawRope copies the points to the LineRenderer, offset by
 * FloatingWorldOrigin.origin.position.
 */
using UnityEngine;

[System.Serializable]
public class VertletRope
{
    public struct RopeSegment
    {
        public Vector3 posNow;
        public Vector3 posOld;
    }

    private const int constraintPasses = 50;

    public int segments = 20;
    public float maxLength = 30;
    public LineRenderer lineRenderer;
    public Vector3 startPosition;
    public Vector3 endPosition;
    public RopeSegment[] ropeSegments;
    public float SegmentLength { get; private set; }

    public void Setup()
    {
        ropeSegments = new RopeSegment[segments];
        for (int i = 0; i < segments; i++)
        {
            Vector3 position = Vector3.Lerp(startPosition, endPosition, i / (segments - 1f));
            ropeSegments[i].posNow = position;
            ropeSegments[i].posOld = position;
        }
    }

    public void SetSegmentLength(float ropeLength)
    {
        // Links between n points number n - 1, so a 30-unit rope over 20 segments gives 30 / 19 ≈
        // 1.58 per link.
        SegmentLength = ropeLength / (segments - 1);
    }

    public void Simulate()
    {
        // The Verlet displacement per step is g·dt², so a y gravity of -9.81 with a 0.02 s step
        // gives about -0.0039 per step.
        Vector3 gravityStep = Physics.gravity * Time.fixedDeltaTime * Time.fixedDeltaTime;
        for (int i = 1; i < segments - 1; i++)
        {
            Vector3 velocity = ropeSegments[i].posNow - ropeSegments[i].posOld;
            ropeSegments[i].posOld = ropeSegments[i].posNow;
            ropeSegments[i].posNow += velocity + gravityStep;
        }
        for (int pass = 0; pass < constraintPasses; pass++)
        {
            ApplyConstraints();
        }
    }

    private void ApplyConstraints()
    {
        // The integration skips both end points, so pinning them here is what brings the ends to
        // startPosition and endPosition when those fields change after Setup.
        ropeSegments[0].posNow = startPosition;
        ropeSegments[segments - 1].posNow = endPosition;
        for (int i = 0; i < segments - 1; i++)
        {
            Vector3 difference = ropeSegments[i].posNow - ropeSegments[i + 1].posNow;
            float distance = difference.magnitude;
            if (distance == 0)
            {
                continue;
            }
            // This moves the pair by the difference from SegmentLength, shortening a stretched
            // link and lengthening a compressed one. For example, a distance of 2 with a
            // SegmentLength of 1.5 gives a change of 0.5 along the link.
            Vector3 change = difference / distance * (distance - SegmentLength);
            bool firstPinned = i == 0;
            bool secondPinned = i + 1 == segments - 1;
            if (firstPinned && secondPinned)
            {
                continue;
            }
            if (firstPinned)
            {
                ropeSegments[i + 1].posNow += change;
            }
            else if (secondPinned)
            {
                ropeSegments[i].posNow -= change;
            }
            else
            {
                ropeSegments[i].posNow -= change * 0.5f;
                ropeSegments[i + 1].posNow += change * 0.5f;
            }
        }
    }

    public void DrawRope()
    {
        lineRenderer.positionCount = segments;
        for (int i = 0; i < segments; i++)
        {
            lineRenderer.SetPosition(i, FloatingWorldOrigin.origin.position + ropeSegments[i].posNow);
        }
    }
}
