using System.Collections;
using UnityEngine;

public class PlayerLook : MonoBehaviour
{
    #region Properties

    [HideInInspector] public new Transform transform;
    [HideInInspector] public InputManager input;
    public PlayerMovement playerMovement;
    Transform playerTransform;
    [HideInInspector] public new Camera camera;

    //camera rotation around player
    float x, y;

    [Space(20f)]
    public float lookSensitivity = 0.05f;

    //camera offset of player
    [Space(20f)]
    [SerializeField] Vector2 offset;

    //camera angle bounds
    [Space(20f)]
    public float minYAngle;
    public float maxYAngle;

    //camera zoom on player
    public float zoomSensitivity = 2f;

    [Space(20f)]
    [SerializeField] float defaultDistance = 6.0f;
    public float minDistance = 1.75f;
    public float maxDistance = 20f;

    [SerializeField] float distanceLerpSpeed = 5f;
    [HideInInspector] public float distance;
    float targetDistance;
    float lastManualDistance;
    [SerializeField] LayerMask obstructionMask;
    Vector3 cameraHalfExtents;

    //for following the currently focused object (needed to balance feel and function)
    #region Following

    //what gameObject the player should focus on
    //player position by default, but could dynamically change to any object depending on context (example: player sits on ship, focus on ship)
    [HideInInspector] public Vector3 focusPosition;
    bool focusedOnObject;
    [SerializeField] float objectFocusSpeed;
    IEnumerator moveToFocusObjectCoroutine;

    //the factor by which the player moves the camera focus point towards the player
    [Space(20f)]

    //minimum distance the focus position is away from the player required before camera starts moving
    //if the focus position is any closer, camera doesn't move
    [Min(0f)] [SerializeField] float followDistance = 0.5f;

    //amount focus position gets centered to the player's position per second
    [Range(0f, 1f)] [SerializeField] float focusCentering = 0.9f;

    //for animation at end of critically damped spring:
    private static readonly Keyframe[] keys = new Keyframe[] {new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, 3.225f, 0)};
    private static readonly AnimationCurve returnToFollowCurve = new AnimationCurve(keys);
    [SerializeField] float returnToFollowSpeed = 0.4f;
    float followInterpolation;
    float followInterpolateAmount;

    #endregion

    //number of active requests to lock rotation -- player only allowed to rotate if == 0
    int _rotationLockRequests;
    public int RotationLockRequests { get => _rotationLockRequests;
        set {
            _rotationLockRequests = value;

            if (_rotationLockRequests < 0)
            {
                _rotationLockRequests = 0;
            }
        }
    }

    #endregion

    void Awake()
	{
        transform = gameObject.transform;
        playerTransform = playerMovement.gameObject.transform;
        camera = GetComponent<Camera>();
        input = playerMovement.GetComponent<InputManager>();
        input.ScrollAction += ResetDistance;

        distance = defaultDistance;
        targetDistance = defaultDistance;
        lastManualDistance = defaultDistance;
		
		SetCameraHalfExtents();

        focusPosition = playerTransform.localPosition;

        followInterpolation = 1f;

        Cursor.lockState = CursorLockMode.Locked;
		Cursor.visible = false;

        fov = camera.fieldOfView;
	}

    void LateUpdate()
    {
        if (!focusedOnObject)
        {
            if (RotationLockRequests == 0)
            {
                x += ClampAngle(input.MouseDelta.x * lookSensitivity);
                y -= ClampAngle(input.MouseDelta.y * lookSensitivity);
            }

            //to create turning facing momentum effect, player rotates less while camera is still moving horizontal only (forward facing direction will return to 0)
            float prevXAngle = x;
            if (playerMovement.LastConnectedRigidbody)
            {
                x += playerMovement.LastConnectedRigidbody.angularVelocity.y * Mathf.Rad2Deg * Time.deltaTime;
            }
            
            //clamping up/down
            if (y > maxYAngle)
            {
                y = maxYAngle;
            }
            else if (y < minYAngle)
            {
                y = minYAngle;
            }

            SetDistance();
            SetFocusPosition();

            Quaternion rotation = Quaternion.Euler(y, x, 0);
            Vector3 localPosition = (rotation * new Vector3(offset.x, offset.y, -distance)) + focusPosition;

            if (followInterpolation == 1f) //same as second to simplify in this case
            {
                transform.rotation = rotation;
                transform.localPosition = localPosition;
            }
            else
            {
                transform.rotation = Quaternion.LerpUnclamped(transform.localRotation, rotation, followInterpolation);
                transform.localPosition = Vector3.LerpUnclamped(transform.localPosition + playerMovement.velocityFromConnectedRigidbody * Time.deltaTime,
                                                                localPosition, followInterpolation);
            }

            playerMovement.targetRotation = prevXAngle;
        }
    }

    void FixedUpdate()
    {
        Quaternion rotation = transform.localRotation;
        Vector3 forward = rotation * Vector3.forward;
        Vector3 nearClipPlane = forward * camera.nearClipPlane;
        Vector3 diff = playerTransform.localPosition - forward * distance + nearClipPlane - playerTransform.localPosition;
        float rayLength = diff.magnitude + 1f;
        Vector3 direction = diff / rayLength;

        targetDistance = Physics.BoxCast(playerTransform.localPosition + playerMovement.velocityFromConnectedRigidbody * Time.fixedDeltaTime, cameraHalfExtents,
                                        direction, out RaycastHit hit, rotation, rayLength, obstructionMask) ? hit.distance : lastManualDistance;
        if (targetDistance > maxDistance)
        {
            targetDistance = maxDistance;
            return;
        }
        
        if (targetDistance < minDistance)
        {
            targetDistance = minDistance;
            return;
        }
    }

    void SetFocusPosition()
    {
        float distanceFromFocused = Vector3.Distance(playerTransform.localPosition, focusPosition);

        if (distanceFromFocused > 0.01f)
        {
            followInterpolateAmount = Mathf.Pow(1f - focusCentering, Time.unscaledDeltaTime);
        }

        //spring should never be able to exceed follow distance
        if (RotationLockRequests > 0 || distanceFromFocused > followDistance)
        {
            followInterpolateAmount = Mathf.Min(followInterpolateAmount, followDistance / distanceFromFocused);
        }

        focusPosition = Vector3.Lerp(playerTransform.localPosition, focusPosition, followInterpolateAmount);
    }

    public void FocusOnObject(Transform focus)
    {
        if (moveToFocusObjectCoroutine != null)
        {
            StopCoroutine(moveToFocusObjectCoroutine);
        }

        focusedOnObject = true;
        
        transform.SetParent(focus);

        moveToFocusObjectCoroutine = MoveToFocusObject();
        StartCoroutine(moveToFocusObjectCoroutine);
    }

    public void EndFocusOnObject()
    {
        if (moveToFocusObjectCoroutine != null)
        {
            StopCoroutine(moveToFocusObjectCoroutine);
        }

        transform.SetParent(FloatingWorldOrigin.origin);

        moveToFocusObjectCoroutine = EnableFollowPlayer();
        StartCoroutine(moveToFocusObjectCoroutine);

        focusedOnObject = false;
    }

    //re-enable player following camera movement
    IEnumerator EnableFollowPlayer()
    {
        followInterpolation = 0f;

        float time = 0f;

        while (time < 1f)
        {
            time += Time.deltaTime * returnToFollowSpeed;

            if (time > 1f)
            {
                time = 1f;
            }

            followInterpolation = returnToFollowCurve.Evaluate(time);

            yield return null;
        }

        moveToFocusObjectCoroutine = null;
    }

    //move behind currently focused object
    IEnumerator MoveToFocusObject()
    {
        Vector3 initialPosition = transform.localPosition;
        Quaternion initialRotation = transform.localRotation;

        float time = 0;

        while (time < 1)
        {
            time += Time.unscaledDeltaTime * objectFocusSpeed;

            if (time > 1)
            {
                time = 1;
            }

            float t = EaseFunctions.EaseOutQuintic(time);

            transform.localPosition = Vector3.LerpUnclamped(initialPosition, Vector3.zero, t);
            transform.localRotation = Quaternion.LerpUnclamped(initialRotation, Quaternion.identity, t);

            yield return null;
        }

        moveToFocusObjectCoroutine = null;
    }

    //manual zoom in and out
    void SetDistance()
    {
        if (input.ScrollDelta.y != 0f)
        {
            targetDistance += input.ScrollDelta.y * zoomSensitivity;
            lastManualDistance = targetDistance;
        }

        distance = Mathf.Lerp(distance, targetDistance, distanceLerpSpeed * Time.unscaledDeltaTime);
    }

    void ResetDistance()
    {
		targetDistance = defaultDistance;
		lastManualDistance = defaultDistance;
    }

	public void SetCameraHalfExtents()
	{
		//will never need horizontal half view without last line
		cameraHalfExtents = new Vector3(0, camera.nearClipPlane * Mathf.Tan(Mathf.Deg2Rad * 0.5f * camera.fieldOfView), 0);
		cameraHalfExtents.x = cameraHalfExtents.y * camera.aspect;
	}

    //FIXED FROM STACK OVERFLOW:
    //https://gamedev.stackexchange.com/questions/157597/camera-will-not-rotate-past-360dg-around-x-axis
    public static float ClampAngle(float angle)
    {
        if (angle < -360f)
        {
            angle += 360f;
        }
        else if (angle > 360f)
        {
            angle -= 360f;
        }

        return angle;
    }

    //fov
    [HideInInspector] public float fov;
}
