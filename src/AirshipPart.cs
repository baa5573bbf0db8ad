/*
 * Lets the player pick up a part, carry it as a preview that follows the crosshair, turn it in
 * 90-degree steps by dragging the mouse while secondary interact is held, and set it down either
 * inside an airship group or as a free rigidbody. Collect takes the part out of its group, turns
 * off its colliders and subscribes to the rotation input. While the part is held, FixedUpdate
 * raycasts to choose a target and tints the preview, and Update moves the preview and applies
 * rotation; both share the targeted and preview fields. Place repeats the raycast to compute the
 * final pose, runs the override, obstruction and side checks, starts the PlacePart coroutine and
 * calls Disable. manualRotation is reset on collect and is applied to both the preview and the
 * placed pose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Rendering.Universal;

public class AirshipPart : MonoBehaviour, ICollectable, IInteractInfo, IAirshipPart
{
    [UnityEngine.Space(20)]
    public string interactionTitleText;
    [TextArea]
    public string interactionTextLeft, interactionTextRight;
    public int interactionTextLines;

    [TextArea]
    public string interactionTextLeftCollected, interactionTextRightCollected;
    public int interactionTextLinesCollected;
    /// <summary>
    /// Bit flags, one per face. Everything is ~0, so it also holds bits beyond the six faces, and
    /// ValidSidesContains(Everything, x) is true for any x.
    /// </summary>
    [System.Flags]
    public enum Sides
    {
        Top = 1, Bottom = 2, Front = 4, Back = 8, Right = 16, Left = 32, Everything = ~0
    }

    /// <summary>
    /// Keys are exact unit axes, so a lookup only matches after a normal's components have been
    /// rounded to -1, 0 or 1, as ConnectedToTarget does before calling TryGetValue.
    /// </summary>
    public static Dictionary<Vector3, Sides> sideDictionary = new Dictionary<Vector3, Sides>()
    {
        {Vector3.up, Sides.Top },
        {Vector3.down, Sides.Bottom },
        {Vector3.forward, Sides.Front },
        {Vector3.back, Sides.Back },
        {Vector3.right, Sides.Right },
        {Vector3.left, Sides.Left }
    };

    public AirshipGroup AirshipGroup { get; set; }
    [HideInInspector] public bool heldByPlayer = false;
    /// <summary>
    /// When true, Disable switches the component off and Collect switches it back on, so Update and
    /// FixedUpdate only run while the part is held.
    /// </summary>
    public bool disableWhenNotHeld = false;

    private const float previewMoveSpeed = 10f;
    protected const float placeSpeed = 1.5f;
    private const float pocketScale = 0.3f;
    /// <summary>
    /// Offset in the player's local space where the part hangs, at pocketScale, when the crosshair
    /// hits nothing.
    /// </summary>
    private static Vector3 holdPosition = new Vector3(0f, 1.1f, 0.5f);

    public Renderer[] renderers;
    public Material[] baseMaterials;
    public Collider[] colliders;
    public int mass = 25;
    public Rigidbody rigidbody;
    public Rigidbody Rigidbody
    {
        get
        {
            return rigidbody;
        }
        set
        {
            rigidbody = value;
        }
    }

    public Sides validSides = Sides.Everything;
    public WindObject windObject;

    protected Transform player;
    protected PlayerInteract playerInteract;
    private const float rotationSensitivity = 0.0165f;
    private const float mouseDeltaThreshold = 0.01f;
    private const float mouseRotationDecay = 0.5f;
    /// <summary>
    /// Update counts rotationLockTimer up to this value. SetRotation ignores drags until it is
    /// reached and sets it back to zero after each 90-degree step.
    /// </summary>
    private const float rotationLockTime = 0.15f;
    private float rotationLockTimer = 0f;
    /// <summary>
    /// The player's accumulated rotation, made of 90-degree steps. It is multiplied onto the target
    /// rotation in LerpTransform and in Place.
    /// </summary>
    protected Quaternion manualRotation;
    private Quaternion previousManualRotation;
    private Vector2 rotationFromMouse;

    /// <summary>
    /// True while this part holds one increment of playerLook.RotationLockRequests, so the count is
    /// only decremented once.
    /// </summary>
    private bool camRotationLocked = false;
    /// <summary>
    /// The targeted fields are refreshed each FixedUpdate by RaycastForAirshipPart. The preview
    /// fields hold the exact target pose written by LerpTransform, with position relative to
    /// FloatingWorldOrigin.origin, and are read by the obstruction and connection checks.
    /// </summary>
    private Quaternion targetedObjectRotation;
    private Transform targetedObject;
    private RaycastHit targetedObjectHit;
    private Vector3 previewPosition;
    private Quaternion previewRotation;
    /// <summary>
    /// Kept so StopPlaceCoroutine can cancel a placement animation that is still running when the
    /// part is collected again.
    /// </summary>
    public IEnumerator placeCoroutine;
    private AirshipPart targetedAirshipPart;

    public virtual void OnCollect() { }
    public virtual void OnPlace() { }
    /// <summary>
    /// Lets other code take over when another part is placed onto this one. Returning true makes
    /// Place skip its own placement while still reporting success.
    /// </summary>
    public delegate bool OtherPlaceOnThisOverrides(AirshipPart otherPart, Vector3 targetPosition, Quaternion targetRotation, AirshipGroup group);

    public OtherPlaceOnThisOverrides otherPlaceOnThisOverrides;
    /// <summary>
    /// Subclasses return true to handle the placement themselves. The default false lets normal
    /// placement run.
    /// </summary>
    public virtual bool OverrideOtherPlaceOnThis(AirshipPart otherPart, Vector3 targetPosition, Quaternion targetRotation, AirshipGroup group)
    {
        return false;
    }

    public int GetMass()
    {
        return mass;
    }
    /// <summary>
    /// Requires rigidbody and windObject to be assigned. It also turns wind back on, which Collect
    /// switched off.
    /// </summary>
    public void SetRigidbodyValues()
    {
        rigidbody.mass = mass;
        rigidbody.drag = 1;
        windObject.rigidbody = rigidbody;
        windObject.enabled = true;
    }

    /// <summary>
    /// Puts the part in its resting state. playerInteract is still null here, so only heldByPlayer
    /// and enabled are affected.
    /// </summary>
    protected virtual void Awake()
    {
        if (rigidbody)
        {
            rigidbody.mass = mass;
        }
        Disable();
    }

    /// <summary>
    /// Undoes what Collect and OnRotationBegin set up. Removing a handler that is not subscribed
    /// has no effect, and the lock count only drops while camRotationLocked is set.
    /// </summary>
    protected void Disable()
    {
        heldByPlayer = false;

        if (disableWhenNotHeld)
        {
            enabled = false;
        }

        if (playerInteract != null)
        {
            playerInteract.input.SecondaryInteractPressed -= OnRotationBegin;
            playerInteract.input.SecondaryInteractReleased -= OnRotationEnd;
            playerInteract.lockCrosshairPosition = false;

            if (camRotationLocked)
            {
                camRotationLocked = false;
                playerInteract.playerLook.RotationLockRequests--;
                playerInteract.rotationArrows.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// A grouped part has no body of its own, so forces go to the group's shared rigidbody.
    /// </summary>
    public Rigidbody GetRigidbody()
    {
        if (!AirshipGroup)
        {
            return rigidbody;
        }
        return AirshipGroup.rigidbody;
    }

    /// <summary>
    /// Stops a running placement animation first so it cannot keep moving the transform. The part
    /// is then moved under the floating origin before its old parent is examined.
    /// </summary>
    public void Collect(Transform player, PlayerInteract playerInteract)
    {
        StopPlaceCoroutine();

        windObject.enabled = false;
        this.playerInteract = playerInteract;
        heldByPlayer = true;

        if (disableWhenNotHeld)
        {
            enabled = true;
        }
        manualRotation = Quaternion.identity;

        if (playerInteract != null)
        {
            playerInteract.input.SecondaryInteractPressed += OnRotationBegin;
            playerInteract.input.SecondaryInteractReleased += OnRotationEnd;
        }

        Transform parentTransform = transform.parent;
        transform.SetParent(FloatingWorldOrigin.origin);

        // If moving this part out leaves its former parent with at most one child, that parent is
        // dissolved. For example, in a group of two parts, childCount becomes 1; the remaining
        // part is moved to the origin, given its own Rigidbody, and the parent is destroyed.
        if (parentTransform != null)
        {
            int childCount = parentTransform.childCount;
            if (childCount <= 1)
            {
                if (childCount == 1)
                {
                    Transform child = parentTransform.GetChild(0);
                    IAirshipPart part = child.GetComponent<IAirshipPart>();

                    if (part is AirshipPart airshipPart)
                    {
                        airshipPart.StopPlaceCoroutine();
                    }

                    child.SetParent(FloatingWorldOrigin.origin);
                    part.Rigidbody = child.gameObject.AddComponent<Rigidbody>();
                    part.SetRigidbodyValues();
                    // FloatingRigidbody bodies float, so gravity is turned off after the default
                    // values are applied.
                    if (part is FloatingRigidbody)
                    {
                        part.Rigidbody.useGravity = false;
                    }
                    part.Rigidbody.mass = part.GetMass();
                }
                Destroy(parentTransform.gameObject);
            }
        }

        this.player = player;
        // Disabled colliders are ignored by raycasts and by Physics.CheckBox, so the held part
        // neither blocks the crosshair nor obstructs itself.
        EnableColliders(false);
        SetRendererMaterials(playerInteract.previewMaterialClear);

        // The part leaves its group before its own rigidbody is destroyed. AirshipGroup is cleared
        // only after OnCollect, so overrides can still read it.
        if (AirshipGroup)
        {
            AirshipGroup.RemovePart(this);
        }

        if (rigidbody != null)
        {
            Destroy(rigidbody);
        }

        OnCollect();
        AirshipGroup = null;
    }

    /// <summary>
    /// Tries to place at preview position/rotation and returns result
    /// </summary>
    public virtual bool Place()
    {
        // Raycasts again instead of reusing the preview pose, so the placement matches what the
        // crosshair hits at this moment.
        if (playerInteract.RaycastFromCamera(out RaycastHit hit))
        {
            Vector3 targetPosition;
            Vector3 targetWorldPosition;
            Quaternion targetRotation;
            AirshipGroup targetAirshipGroup = null;
            Transform hitTransform = hit.collider.transform;

            // A hit on an AirshipPart snaps the new part to the neighbouring grid cell, in the
            // group's local space.
            if (hitTransform.TryGetComponent<AirshipPart>(out var targetPart))
            {
                if (!targetPart.AirshipGroup)
                {
                    // If the hit part is not grouped yet, a group is created for it so both parts
                    // end up in the same group.
                    AirshipGroup.CreateGroup(targetPart);
                }
                targetAirshipGroup = targetPart.AirshipGroup;
                if (!targetAirshipGroup.allowPlacing)
                {
                    return false;
                }
                var localHitNormal = hitTransform.InverseTransformDirection(hit.normal);
                localHitNormal.x = Mathf.Round(localHitNormal.x);
                localHitNormal.y = Mathf.Round(localHitNormal.y);
                localHitNormal.z = Mathf.Round(localHitNormal.z);
                // The local normal is rounded to an axis and the offset is half the hit part's y
                // scale plus 0.5. For example, a unit cube at local (2,0,0) with identity
                // rotation, hit on its top face, gives (2,1,0).
                targetPosition = hitTransform.localPosition + hitTransform.localRotation * localHitNormal * (hitTransform.localScale.y / 2 + 0.5f);
                targetWorldPosition = targetAirshipGroup.transform.TransformPoint(targetPosition);
                // Turns the hit face into the new part's up, then converts that rotation into the
                // group's local frame.
                targetRotation = hitTransform.rotation * Quaternion.Inverse(Quaternion.FromToRotation(Quaternion.Inverse(hitTransform.rotation) * hit.normal, Vector3.up));
                targetRotation = Quaternion.Inverse(targetAirshipGroup.transform.rotation) * targetRotation;
            }
            else
            {
                // On any other surface the part sits half a unit off the hit point, relative to
                // the origin. Its up follows the normal, combined with the hit object's rotation
                // and the player's rotation.
                targetWorldPosition = hit.point + hit.normal * 0.5f;
                targetPosition = targetWorldPosition - FloatingWorldOrigin.origin.position;
                targetRotation = Quaternion.FromToRotation(hitTransform.up, hit.normal) * hitTransform.rotation * player.rotation;
                // A non-AirshipPart IAirshipPart, such as a FloatingRigidbody, is joined by moving
                // the pose into its group's space.
                if (hitTransform.TryGetComponent<IAirshipPart>(out var part))
                {
                    if (!part.AirshipGroup)
                    {
                        AirshipGroup.CreateGroup(part);
                    }
                    targetAirshipGroup = part.AirshipGroup;
                    if (!targetAirshipGroup.allowPlacing)
                    {
                        return false;
                    }
                    targetPosition = targetAirshipGroup.transform.InverseTransformPoint(targetWorldPosition);
                    targetRotation = Quaternion.Inverse(targetAirshipGroup.transform.rotation) * targetRotation;
                }
            }

            // The manual rotation goes last, so it acts in the frame of the snapped target
            // rotation.
            targetRotation *= manualRotation;

            bool overrideResult = false;
            if (targetPart && targetPart.otherPlaceOnThisOverrides != null)
            {
                // The delegate receives the unrounded world normal added to the hit part's local
                // position and a world-frame rotation. These differ from the group-local values
                // passed to OverrideOtherPlaceOnThis.
                overrideResult = targetPart.otherPlaceOnThisOverrides(this, hitTransform.localPosition + hit.normal, hitTransform.rotation * Quaternion.Inverse(Quaternion.FromToRotation(Quaternion.Inverse(hitTransform.rotation) * hit.normal, Vector3.up)) * manualRotation, targetAirshipGroup);
            }
            // Normal placement runs when no AirshipPart was hit, or when neither the delegate nor
            // the virtual override claimed the placement.
            if (!targetPart || !(overrideResult || targetPart.OverrideOtherPlaceOnThis(this, targetPosition, targetRotation, targetAirshipGroup)))
            {
                // The obstruction test needs a world rotation, so a group-local rotation is mapped
                // back through the group's rotation. The side check uses the target from the last
                // FixedUpdate raycast, not from this one.
                if (targetedAirshipPart ? (Obstructed(targetWorldPosition, targetAirshipGroup ? targetAirshipGroup.transform.rotation * targetRotation : targetRotation) || !ConnectedToTarget()) : (Obstructed(targetWorldPosition, targetAirshipGroup ? targetAirshipGroup.transform.rotation * targetRotation : targetRotation)))
                {
                    //obstructed
                    return false;
                }
                placeCoroutine = PlacePart(targetPosition, targetRotation, targetAirshipGroup);
                StartCoroutine(placeCoroutine);
            }

            heldByPlayer = false;
            Disable();
            SetRendererMaterialsToDefault();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Joins the group, or goes under the origin, then eases the local pose and scale toward the
    /// target. With placeSpeed 1.5 this takes about 0.67 seconds, and scale grows from 0.3 to 1 for
    /// a part carried in the pocket.
    /// </summary>
    protected virtual IEnumerator PlacePart(Vector3 targetPosition, Quaternion targetRotation, AirshipGroup group)
    {

        EnableColliders(true);
        if (group)
        {
            this.AirshipGroup = group;
            this.AirshipGroup.AddPart(this);
        }
        else
        {
            transform.SetParent(FloatingWorldOrigin.origin);
        }
        OnPlace();

        Vector3 startPosition = transform.localPosition;
        float startScale = transform.localScale.x;
        Quaternion startRotation = transform.localRotation;

        float time = 0;
        while (time < 1)
        {
            time += Time.deltaTime * placeSpeed;
            // Clamping to 1 makes the last frame land exactly on the target pose.
            if (time > 1) { time = 1; }

            float easedTime = EaseFunctions.EaseOutQuintic(time);

            transform.localPosition = Vector3.LerpUnclamped(startPosition, targetPosition, easedTime);
            transform.localScale = Vector3.one * Mathf.LerpUnclamped(startScale, 1f, easedTime);
            transform.localRotation = Quaternion.LerpUnclamped(startRotation, targetRotation, easedTime);
            yield return null;
        }

        // A free part gets its rigidbody only after the animation, so physics does not fight the
        // interpolation.
        if (!group)
        {
            rigidbody = gameObject.AddComponent<Rigidbody>();
            SetRigidbodyValues();
        }

        placeCoroutine = null;
    }

    public void StopPlaceCoroutine()
    {
        if (placeCoroutine != null)
        {
            StopCoroutine(placeCoroutine);
            // An interrupted animation can leave the scale partway, so the scale is reset.
            // Position and rotation stay where they stopped.
            transform.localScale = Vector3.one;
            placeCoroutine = null;
        }
    }

    private void SetRendererMaterials(Material material)
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].material = material;
        }
    }

    /// <summary>
    /// Renderers beyond the length of baseMaterials reuse the last base material. This requires at
    /// least one base material whenever there are renderers.
    /// </summary>
    protected void SetRendererMaterialsToDefault()
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].material = (i < baseMaterials.Length) ? baseMaterials[i] : baseMaterials[baseMaterials.Length - 1];
        }
    }

    public bool Obstructed(Vector3 position, Quaternion rotation)
    {
        // The half-extent of 0.35 gives a 0.7 box, smaller than a unit cell, so neighbours sitting
        // one unit away do not count as obstruction.
        return Physics.CheckBox(position, Vector3.one * 0.35f, rotation);
    }

    /// <summary>
    /// Must only be called while targetedAirshipPart and targetedObject are set. For each face this
    /// part allows, the check rotates the face by previewRotation and adds the hit normal; a zero
    /// result means the face points at the target. The hit face must also be allowed on the target.
    /// For example, with only Bottom valid, identity preview rotation and a hit on a top face:
    /// (0,-1,0) + (0,1,0) = 0, so the part is connected.
    /// </summary>
    public bool ConnectedToTarget()
    {
        if (validSides == Sides.Everything && targetedAirshipPart.validSides == Sides.Everything)
        {
            return true;
        }

        foreach (var side in sideDictionary)
        {
            if (ValidSidesContains(validSides, side.Value))
            {
                var localHitNormal = targetedObject.InverseTransformDirection(targetedObjectHit.normal);
                localHitNormal.x = Mathf.Round(localHitNormal.x);
                localHitNormal.y = Mathf.Round(localHitNormal.y);
                localHitNormal.z = Mathf.Round(localHitNormal.z);

                if (sideDictionary.TryGetValue(localHitNormal, out Sides hitSide) && ValidSidesContains(targetedAirshipPart.validSides, hitSide))
                {
                    var relativePosition = previewRotation * side.Key + targetedObjectHit.normal;
                    relativePosition.x = Mathf.Round(relativePosition.x);
                    relativePosition.y = Mathf.Round(relativePosition.y);
                    relativePosition.z = Mathf.Round(relativePosition.z);

                    if (relativePosition.x == 0 && relativePosition.y == 0 && relativePosition.z == 0)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public static bool ValidSidesContains(Sides validSides, Sides flags)
    {
        // True only if every bit of flags is set. For example, Top|Front contains Top but not
        // Top|Back.
        return (validSides & flags) == flags;
    }

    protected virtual void Update()
    {
        if (heldByPlayer)
        {
            SetTransform();
            SetRotation();
            if (rotationLockTimer < rotationLockTime)
            {
                rotationLockTimer += Time.deltaTime;
            }
        }
    }

    protected virtual void FixedUpdate()
    {
        if (heldByPlayer)
        {
            // The target is refreshed here, and Update uses it on the following frames.
            RaycastForAirshipPart();

            if (targetedAirshipPart ? (Obstructed(FloatingWorldOrigin.origin.position + previewPosition, previewRotation) || !ConnectedToTarget()) : (Obstructed(FloatingWorldOrigin.origin.position + previewPosition, previewRotation)))
            {
                for (int i = 0; i < renderers.Length; i++)
                {
                    // Moves the preview color a fraction of the way toward the obstructed color
                    // each step, so the tint fades rather than switching.
                    renderers[i].material.SetColor("BaseColor", playerInteract.SetPreviewColor(Color.Lerp(playerInteract.previewMaterialColor, playerInteract.previewColorObstructed, playerInteract.previewColorLerpSpeed * Time.deltaTime)));
                }
            }
            else
            {
                for (int i = 0; i < renderers.Length; i++)
                {
                    renderers[i].material.SetColor("BaseColor", playerInteract.SetPreviewColor(Color.Lerp(playerInteract.previewMaterialColor, playerInteract.previewColorClear, playerInteract.previewColorLerpSpeed * Time.deltaTime)));
                }
            }
        }
    }

    private void OnRotationBegin()
    {
        // Clears any drag left over from the previous gesture. The increment on
        // RotationLockRequests holds the camera still while dragging.
        rotationFromMouse = Vector2.zero;
        camRotationLocked = true;
        playerInteract.playerLook.RotationLockRequests++;
        playerInteract.lockCrosshairPosition = true;
        playerInteract.rotationArrows.gameObject.SetActive(true);
        playerInteract.rotating = true;
    }

    private void OnRotationEnd()
    {
        if (camRotationLocked)
        {
            playerInteract.playerLook.RotationLockRequests--;
        }
        camRotationLocked = false;
        playerInteract.lockCrosshairPosition = false;
        playerInteract.rotating = false;
    }

    /// <summary>
    /// Small deltas are treated as zero, and the accumulator decays by 0.5 per second toward zero
    /// while an axis is idle. Truncating toward zero means an axis steps only once its magnitude
    /// reaches 1. For example, four frames at 0.3 reach 1.2, which gives one 90-degree step.
    /// </summary>
    private void SetRotation()
    {
        if (playerInteract.input.SecondaryInteract && rotationLockTimer >= rotationLockTime)
        {
            Vector2 mouseDelta = playerInteract.input.MouseDelta;
            mouseDelta *= playerInteract.playerLook.lookSensitivity * rotationSensitivity;
            mouseDelta.x = -mouseDelta.x;

            if (Mathf.Abs(mouseDelta.x) < mouseDeltaThreshold) { mouseDelta.x = 0; }
            if (Mathf.Abs(mouseDelta.y) < mouseDeltaThreshold) { mouseDelta.y = 0; }

            //Mouse rotation decay
            if (mouseDelta.x == 0)
            {
                if (rotationFromMouse.x < 0)
                {
                    rotationFromMouse.x += mouseRotationDecay * Time.deltaTime;
                }
                else if (rotationFromMouse.x > 0)
                {
                    rotationFromMouse.x -= mouseRotationDecay * Time.deltaTime;
                }
            }
            if (mouseDelta.y == 0)
            {
                if (rotationFromMouse.y < 0)
                {
                    rotationFromMouse.y += mouseRotationDecay * Time.deltaTime;
                }
                else if (rotationFromMouse.y > 0)
                {
                    rotationFromMouse.y -= mouseRotationDecay * Time.deltaTime;
                }
            }
            rotationFromMouse += mouseDelta;

            var quantized = new Vector2Int(rotationFromMouse.x < 0 ? Mathf.CeilToInt(rotationFromMouse.x) : Mathf.FloorToInt(rotationFromMouse.x), rotationFromMouse.y < 0 ? Mathf.CeilToInt(rotationFromMouse.y) : Mathf.FloorToInt(rotationFromMouse.y));
            quantized.x = Mathf.Clamp(quantized.x, -1, 1);
            quantized.y = Mathf.Clamp(quantized.y, -1, 1);



            if (targetedAirshipPart)
            {
                // The arrows snap to the target's frame at the camera yaw rounded to 90 degrees,
                // so the drag axes match what the player sees.
                var rotationReference = targetedObject.rotation;
                var relativeLookRotation = Quaternion.Inverse(rotationReference) * Quaternion.Euler(new Vector3(0, playerInteract.playerLook.transform.eulerAngles.y, 0));
                var euler = relativeLookRotation.eulerAngles;
                euler.x = Mathf.Round(euler.x / 90) * 90;
                euler.y = Mathf.Round(euler.y / 90) * 90;
                euler.z = Mathf.Round(euler.z / 90) * 90;
                var snappedRotation = rotationReference * Quaternion.Euler(euler);

                playerInteract.rotationArrows.rotation = snappedRotation;

                // The arrow fill shows progress toward the next step; it is 0.5 when the
                // accumulator reaches 1.
                playerInteract.horizontalArrow.material.SetFloat("_FillAmount", rotationFromMouse.x * 0.5f);
                playerInteract.verticalArrow.material.SetFloat("_FillAmount", rotationFromMouse.y * 0.5f);
                if (quantized.x != 0 || quantized.y != 0)
                {
                    // A horizontal drag turns about y and a vertical drag about x, with the axes
                    // expressed in the snapped frame.
                    Quaternion rotationStep = Quaternion.Euler(Quaternion.Inverse(targetedObjectRotation) * snappedRotation * new Vector3(quantized.y * 90, quantized.x * 90, 0));

                    previousManualRotation = Quaternion.Euler(manualRotation.eulerAngles);
                    // This simplifies to rotationStep * previousManualRotation, so each new step
                    // is applied in the outer frame on top of the earlier steps.
                    manualRotation = previousManualRotation * ((Quaternion.Inverse(previousManualRotation) * rotationStep * previousManualRotation));

                    // Only the axis that stepped is reset, so the other axis keeps its progress.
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
                    rotationLockTimer = 0f;
                }
            }
            else if (targetedObject)
            {
                // Includes player.rotation because the free-surface preview rotation in
                // SetTransform is built with the player's rotation.
                var rotationReference = player.rotation * targetedObject.rotation;
                var relativeLookRotation = Quaternion.Inverse(rotationReference) * Quaternion.Euler(new Vector3(0, playerInteract.playerLook.transform.eulerAngles.y, 0));
                var euler = relativeLookRotation.eulerAngles;
                euler.x = Mathf.Round(euler.x / 90) * 90;
                euler.y = Mathf.Round(euler.y / 90) * 90;
                euler.z = Mathf.Round(euler.z / 90) * 90;
                var snappedRotation = rotationReference * Quaternion.Euler(euler);

                playerInteract.rotationArrows.rotation = targetedObjectRotation * Quaternion.Inverse(player.rotation) * snappedRotation;

                playerInteract.horizontalArrow.material.SetFloat("_FillAmount", rotationFromMouse.x * 0.5f);
                playerInteract.verticalArrow.material.SetFloat("_FillAmount", rotationFromMouse.y * 0.5f);
                if (quantized.x != 0 || quantized.y != 0)
                {
                    Quaternion rotationStep = Quaternion.Euler(Quaternion.Inverse(rotationReference) * snappedRotation * new Vector3(quantized.y * 90, quantized.x * 90, 0));

                    previousManualRotation = Quaternion.Euler(manualRotation.eulerAngles);
                    manualRotation = previousManualRotation * ((Quaternion.Inverse(previousManualRotation) * rotationStep * previousManualRotation));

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
                    rotationLockTimer = 0f;
                }
            }
        }
    }

    /// <summary>
    /// On a miss both targets are cleared. targetedObjectHit keeps its old value but is not read
    /// while targetedObject is null.
    /// </summary>
    private void RaycastForAirshipPart()
    {
        if (playerInteract.RaycastFromCamera(out RaycastHit hit))
        {
            targetedObject = hit.collider.transform;
            targetedObjectHit = hit;

            if (targetedObject.TryGetComponent<AirshipPart>(out var hitPart))
            {
                targetedAirshipPart = hitPart;
            }
            else
            {
                targetedAirshipPart = null;
            }
        }
        else
        {
            targetedAirshipPart = null;
            targetedObject = null;
        }
    }

    /// <summary>
    /// Chooses one of three preview poses: the neighbouring cell of a hit part, half a unit off a
    /// hit surface, or the pocket position in front of the player. Positions are relative to the
    /// floating origin, the parent set in Collect.
    /// </summary>
    private void SetTransform()
    {
        if (targetedObject)
        {
            Vector3 targetPosition;
            Vector3 rbVelocity;
            Rigidbody hitRigidbody;

            if (targetedAirshipPart)
            {
                // The centre plus the world normal puts the preview one unit away, which assumes
                // unit-sized parts.
                targetPosition = targetedObject.position - FloatingWorldOrigin.origin.position + targetedObjectHit.normal;
                targetedObjectRotation = targetedObject.rotation;
                targetedObjectRotation *= Quaternion.Inverse(Quaternion.FromToRotation(Quaternion.Inverse(targetedObjectRotation) * targetedObjectHit.normal, Vector3.up));

                playerInteract.rotationArrows.localPosition = targetPosition;
                // Adds the hit body's velocity so the preview keeps pace with a moving ship.
                if (targetedObjectHit.transform.TryGetComponent<Rigidbody>(out hitRigidbody))
                {
                    rbVelocity = hitRigidbody.velocity;
                }
                else
                {
                    rbVelocity = Vector3.zero;
                }

                LerpTransform(targetPosition, rbVelocity, 1, targetedObjectRotation);
            }
            else
            {
                targetPosition = targetedObjectHit.point - FloatingWorldOrigin.origin.position + targetedObjectHit.normal * 0.5f;
                targetedObjectRotation = Quaternion.FromToRotation(targetedObject.up, targetedObjectHit.normal) * targetedObject.rotation * player.rotation;

                playerInteract.rotationArrows.position = targetPosition + FloatingWorldOrigin.origin.position;
                if (targetedObjectHit.transform.TryGetComponent<Rigidbody>(out hitRigidbody))
                {
                    rbVelocity = hitRigidbody.velocity;
                }
                else
                {
                    rbVelocity = Vector3.zero;
                }

                LerpTransform(targetPosition, rbVelocity, 1, targetedObjectRotation);
            }
        }
        else
        {
            // The pocket pose follows the player and carries the velocity of the body the player
            // stands on.
            LerpTransform(player.TransformPoint(holdPosition) - FloatingWorldOrigin.origin.position, playerInteract.playerMovement.velocityFromConnectedRigidbody, pocketScale, player.rotation);
            return;
        }
    }

    /// <summary>
    /// Stores the exact target for the checks, then smooths the actual transform toward it. Each
    /// frame covers 10·deltaTime of the remaining gap, about 17% at 60 fps. The added velocity is
    /// applied first so the part moves along with its target.
    /// </summary>
    private void LerpTransform(Vector3 targetPosition, Vector3 extraVelocity, float targetScale, Quaternion targetRotation)
    {
        previewPosition = targetPosition;
        previewRotation = targetRotation * manualRotation;

        transform.localPosition += extraVelocity * Time.deltaTime;
        transform.localPosition = Vector3.Lerp(transform.localPosition, targetPosition, previewMoveSpeed * Time.deltaTime);
        transform.localScale = Vector3.one * Mathf.Lerp(transform.localScale.x, targetScale, previewMoveSpeed * Time.deltaTime);
        transform.rotation = Quaternion.Lerp(transform.rotation, previewRotation, previewMoveSpeed * Time.deltaTime);
    }

    public void EnableColliders(bool enable)
    {
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = enable;
        }
    }

    public string GetTitleText()
    {
        return interactionTitleText;
    }

    public string GetTextLeft()
    {
        // The text switches to the collected variant while the part is held.
        return (heldByPlayer) ? interactionTextLeftCollected : interactionTextLeft;
    }

    public string GetTextRight()
    {
        return (heldByPlayer) ? interactionTextRightCollected : interactionTextRight;
    }

    public int GetTextLines()
    {
        return (heldByPlayer) ? interactionTextLinesCollected : interactionTextLines;
    }

    /// <summary>
    /// Maps the interface's transform member to this component's transform.
    /// </summary>
    Transform IAirshipPart.transform => transform;
}
