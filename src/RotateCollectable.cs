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

        if(Mathf.Abs(mouseDelta.x) < mouseDeltaThreshold)
        {
            mouseDelta.x = 0;
        }

        if (Mathf.Abs(mouseDelta.y) < mouseDeltaThreshold)
        {
            mouseDelta.y = 0;
        }

        rotationFromMouse += mouseDelta;

        Vector2Int newRotation = new Vector2Int((rotationFromMouse.x < 0) ? Mathf.CeilToInt(rotationFromMouse.x) : Mathf.FloorToInt(rotationFromMouse.x),
            (rotationFromMouse.y < 0) ? Mathf.CeilToInt(rotationFromMouse.y) : Mathf.FloorToInt(rotationFromMouse.y));

        newRotation.x = Mathf.Clamp(newRotation.x, -1, 1);
        newRotation.y = Mathf.Clamp(newRotation.y, -1, 1);

        if(newRotation.x != 0 || newRotation.y != 0)
        {
            previousTargetRotation = Quaternion.Euler(targetRotation.eulerAngles);

            targetRotation = previousTargetRotation * (Quaternion.Inverse(previousTargetRotation) *
                Quaternion.Euler(newRotation.y * 90f, newRotation.x * 90f, 0f) * previousTargetRotation);

            if (newRotation.x != 0)
            {
                newRotation.x = 0;
                rotationFromMouse.x = 0;
            }

            if (newRotation.y != 0)
            {
                newRotation.y = 0;
                rotationFromMouse.y = 0;
            }
        }
    }
}
