/*
 * While the secondary action is held, mouse movement accumulates per axis and, once an axis passes
 * a whole unit, turns the target rotation by 90° about that axis. Every frame the local rotation
 * eases toward the target.
 */
using UnityEngine;

public class RotateCollectable : MonoBehaviour
{
    private InputManager input;
    private Quaternion previousTargetRotation;
    private Quaternion targetRotation = Quaternion.identity;

    public float rotateSpeed;
    public float rotationSensitivity;
    public PlayerLook playerLook;

    public Vector2 rotationFromMouse;
    public float mouseDeltaThreshold;

    private void Awake()
    {
        input = FindObjectOfType<InputManager>();
    }

    private void Update()
    {
        if(input.SecondaryAction)
        {
            Rotate();
        }

        transform.localRotation = Quaternion.Lerp(transform.localRotation, targetRotation, rotateSpeed * Time.deltaTime);
    }

    private void Rotate()
    {
        Vector2 mouseDelta = input.MouseDelta * playerLook.lookSensitivity * rotationSensitivity;
        mouseDelta.x = -mouseDelta.x;

        // Axis deltas below mouseDeltaThreshold are dropped so small mouse drift does not build
        // up.
        if(Mathf.Abs(mouseDelta.x) < mouseDeltaThreshold)
        {
            mouseDelta.x = 0;
        }

        if (Mathf.Abs(mouseDelta.y) < mouseDeltaThreshold)
        {
            mouseDelta.y = 0;
        }

        rotationFromMouse += mouseDelta;

        // Truncates toward zero and clamps to -1..1, so 1.7 gives 1 and -0.4 gives 0; at most one
        // 90° step per axis per call.
        Vector2Int quantized = new Vector2Int((rotationFromMouse.x < 0) ? Mathf.CeilToInt(rotationFromMouse.x) : Mathf.FloorToInt(rotationFromMouse.x),
            (rotationFromMouse.y < 0) ? Mathf.CeilToInt(rotationFromMouse.y) : Mathf.FloorToInt(rotationFromMouse.y));

        quantized.x = Mathf.Clamp(quantized.x, -1, 1);
        quantized.y = Mathf.Clamp(quantized.y, -1, 1);

        if(quantized.x != 0 || quantized.y != 0)
        {
            previousTargetRotation = Quaternion.Euler(targetRotation.eulerAngles);

            // previous × (inverse(previous) × E × previous) reduces to E × previous, so each turn
            // is about the parent's fixed axes rather than the object's own.
            targetRotation = previousTargetRotation * (Quaternion.Inverse(previousTargetRotation) *
                Quaternion.Euler(quantized.y * 90f, quantized.x * 90f, 0f) * previousTargetRotation);

            // The accumulator of an axis that stepped is reset, so the next step needs another
            // full unit.
            if (quantized.x != 0)
            {
                quantized.x = 0;
                rotationFromMouse.x = 0;
            }

            if (quantized.y != 0)
            {
                quantized.y = 0;
                rotationFromMouse.y = 0;
            }
        }
    }
}
