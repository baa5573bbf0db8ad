/*
 * Animates one property of its GameObject (RectTransform size, local scale, local position, z
 * rotation or Image fill amount) and, optionally, a Graphic's color in response to hover and
 * click. Pointer callbacks, or listeners that Awake wires to another EventTrigger or
 * TransformButton, call HoverEnter, HoverExit, ClickDown and ClickUp. Those methods flip the
 * Hovering and Clicking flags, reset that state's timers and snapshot the current value into
 * lastSize and lastColor. Update then advances the active state's timer each frame and eases from
 * that snapshot toward the state's target: Clicking wins over Hovering, and the resting value is
 * used otherwise. Awake must run first, because it records the resting value, fetches the
 * components the mode needs and builds the ease delegates. UnityEvents report each transition, and
 * static Actions report hover enter, click down and click up across all instances.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[AddComponentMenu("UI/Custom/Transform Button", 0)]
/// <summary>
/// A modified Button UI component that applies animations to RectTransform.sizeDelta of the attached RectTransform.
/// </summary>
public class TransformButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    #region Global Variables

    private RectTransform rectTransform;
    /// <summary>
    /// Set only when changeColor is on; every color write in Update goes through this reference.
    /// </summary>
    private Graphic colorComponent;
    private Image imageComponent;
    public Mode mode;
    /// <summary>
    /// Selects the single property that Update animates and how values are snapshotted; Awake
    /// fetches only the components the chosen mode needs.
    /// </summary>
    public enum Mode { RectSize, Scale, Position, Rotation, ImageFill }

    /// <summary>
    /// Update tests Clicking before Hovering, so while both are true the click animation runs, and
    /// once Clicking clears a still-true Hovering resumes the hover animation.
    /// </summary>
    public bool Hovering { get; private set; } = false;
    public bool Clicking { get; private set; } = false;
    /// <summary>
    /// Drops the y of a position and returns (x, z), so Position mode with yPosIsZ moves the object
    /// along x and z.
    /// </summary>
    public Vector2 PositionXZ(Vector3 position)
    {
        Vector2 newPosition = new Vector2(position.x, position.z);
        return newPosition;
    }

    #endregion

    #region Normal

    /// <summary>
    /// Resting value that the normal state returns to; hover and click targets in RectSize, Scale,
    /// Position and Rotation are offsets from it. Awake sets it from the mode's property, and only
    /// SetOriginalSize changes it afterwards.
    /// </summary>
    public Vector2 OriginalSizeVector { get; private set; }
    /// <summary>
    /// Working value for the non-rotation modes, kept between frames so the last eased value is
    /// rewritten once a state's timer reaches 1.
    /// </summary>
    private Vector2 resize = new Vector2();
    /// <summary>
    /// Working rotation for Rotation mode, kept between frames for the same reason as resize.
    /// </summary>
    private Quaternion resizeAngle = new Quaternion();
    /// <summary>
    /// Resting rotation that Rotation mode's normal branch returns to; set in Awake and by the
    /// float SetOriginalSize.
    /// </summary>
    private Quaternion originalSizeRotation;
    [Tooltip("Speed of the animation that represents the return to normal size from another state.")]
    public float normalMotionSpeed = 1f;

    #endregion

    #region Hover

    /// <summary>
    /// In Rotation mode only hoverHorizontal is read, as degrees added to the resting angle; in
    /// ImageFill it is the absolute fill amount to reach, not an offset.
    /// </summary>
    [Tooltip("The amount that the size of the attached RectTransform should either horizontally increase, vertically increase, or both if ratio constraint is enabled.")]
    public float hoverHorizontal = 50f;
    [Tooltip("The amount that the size of the attached RectTransform should either vertically increase, horizontally increase, or both if ratio constraint is enabled.")]
    public float hoverVertical = 50f;
    [Tooltip("Speed of the animation relative to the hover state.")]
    public float hoverMotionSpeed = 1f;

    #endregion

    #region Click

    /// <summary>
    /// When false, Update clears Clicking by itself once the value nears its click target (within
    /// 0.5, or 0.1 in ImageFill), and it does so without firing OnClickUp.
    /// </summary>
    [Tooltip("If enabled, the button animation will ignore the limits defined by the Click vertical and horizontal size values, and animate a click until completion.\n\nSee 'OnClickUp' for further details when this is disabled.")]
    public bool useFullClick = true;
    /// <summary>
    /// Same roles as the hover amounts: offsets from rest, degrees in Rotation and absolute fill in
    /// ImageFill. clickVertical is not read in Rotation or ImageFill.
    /// </summary>
    [Tooltip("The amount that the size of the attached RectTransform should either horizontally increase, vertically increase, or both if ratio constraint is enabled.")]
    public float clickHorizontal = 100f;
    [Tooltip("The amount that the size of the attached RectTransform should either vertically increase, horizontally increase, or both if ratio constraint is enabled.")]
    public float clickVertical = 100f;
    [Tooltip("Speed of the animation relative to the click state.")]
    public float clickMotionSpeed = 1f;
    #endregion

    #region Color

    [Tooltip("If enabled, the attached Graphic component will change colors depending on User interaction.")]
    public bool changeColor = true;
    /// <summary>
    /// lastColor is the snapshot each color transition starts from; currentColor is the last color
    /// written, and comparing it with normalColor decides whether the resting branch still has work
    /// to do.
    /// </summary>
    private Color lastColor;
    private Color currentColor;
    [Tooltip("The Normal Color of the attached Graphic component.")]
    public Color normalColor = Color.white;
    [Tooltip("The Color of the attached Graphic component when hovering.")]
    public Color hoverColor = Color.white;
    [Tooltip("The Color of the attached Graphic component when clicking down.")]
    public Color clickColor = Color.white;
    /// <summary>
    /// Each state has its own size timer and color timer, running from 0 to 1 at deltaTime times
    /// the matching speed, so a speed of 2 finishes in half a second. Each entry method resets only
    /// the timers of the state that follows it.
    /// </summary>
    private float normalAnimationTime = 0;
    private float normalColorAnimationTime = 0;
    [Tooltip("Speed of the color transition animation when returning to normal from another state.")]
    public float normalColorSpeed = 1f;
    private float hoverAnimationTime = 0;
    private float hoverColorAnimationTime = 0;
    [Tooltip("Speed of the color transition animation when hovering.")]
    public float hoverColorSpeed = 1f;
    private float clickAnimationTime = 0;
    private float clickColorAnimationTime = 0;
    [Tooltip("Speed of the color transition animation when clicking down.")]
    public float clickColorSpeed = 1f;

    #endregion

    #region Events & Triggers

    // Events
    public UnityEvent OnHoverEnter;
    public UnityEvent OnHoverExit;
    public UnityEvent OnClickDown;
    public UnityEvent OnClickUp;
    public bool editorEventToggle = false;
    /// <summary>
    /// Shared by every instance, so one subscriber hears all TransformButtons; raised on hover
    /// enter, click down and click up, with no static counterpart for hover exit.
    /// </summary>
    public static Action<TransformButton> OnTransformButtonHover;
    public static Action<TransformButton> OnTransformButtonClickDown;
    public static Action<TransformButton> OnTransformButtonClickUp;

    // Triggers
    [Tooltip("If enabled, will disable all Pointer Event System calls to this button.")]
    public bool ignorePointerEvents = false;
    [Tooltip("If enabled, buttons within other modes will treat the Y-Value as the Z-value.")]
    public bool yPosIsZ = false;
    /// <summary>
    /// Read only in Awake and only when useOtherEventTrigger is set; useTransformButtonTrigger
    /// chooses otherButtonTrigger over otherEventTrigger.
    /// </summary>
    [Tooltip("Whether or not to attach a ClickDown trigger to a different EventTrigger component, other than the one attached to the same gameobject.")]
    public EventTrigger otherEventTrigger;
    [Tooltip("Whether or not to attach a ClickDown trigger to a different TransformButton component.")]
    public TransformButton otherButtonTrigger;
    [Tooltip("Whether or not to use another EventTrigger component for event triggers other than the one attached to the same gameobject.")]
    public bool useOtherEventTrigger;
    [Tooltip("Whether or not to use another TransformButton component for event triggers other than the one attached to the same gameobject.")]
    public bool useTransformButtonTrigger;
    [Tooltip("If enabled, click down and click up only register while the key input is pressed or released.")]
    public bool requireKeyInput = false;
    public KeyCode keyInput = KeyCode.Mouse0;

    #endregion

    #region Easing & AnimationCurve

    [Tooltip("The ease function used when returning to normal from another state.")]
    public EaseFunctions.EaseMode normalEaseMode = EaseFunctions.EaseMode.EaseOutQuintic;
    [Tooltip("The ease function used when hovering.")]
    public EaseFunctions.EaseMode hoverEaseMode = EaseFunctions.EaseMode.EaseOutQuintic;
    [Tooltip("The ease function used when clicking down.")]
    public EaseFunctions.EaseMode clickEaseMode = EaseFunctions.EaseMode.EaseOutQuintic;

    [Tooltip("The custom animation curve to evaluate when returning to normal from another state.")]
    public AnimationCurve normalCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    [Tooltip("The custom animation curve to evaluate when hovering.")]
    public AnimationCurve hoverCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    [Tooltip("The custom animation curve to evaluate when clicking down.")]
    public AnimationCurve clickCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    /// <summary>
    /// Each delegate maps a timer in 0..1 to eased progress for the unclamped lerps; they stay null
    /// until Awake or a SetEaseMode method assigns them.
    /// </summary>
    private EaseFunctions.EvaluateMode EvaluateNormal;
    private EaseFunctions.EvaluateMode EvaluateHover;
    private EaseFunctions.EvaluateMode EvaluateClick;

    #endregion

    #region Other Functions & Events


    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset; color changes are
    /// switched off without a Graphic, since Awake would otherwise throw.
    /// </summary>
    protected void Reset()
    {
        if (GetComponent<Graphic>() == false)
        {
            changeColor = false;
        }
    }
    protected void Awake()
    {
        // When useOtherEventTrigger is set, input comes from elsewhere. With
        // useTransformButtonTrigger this button mirrors the other TransformButton's four
        // UnityEvents; otherwise four entries are appended to otherEventTrigger. Either way the
        // state methods are called directly, and the pointer handlers below then ignore this
        // object's own events.
        if (useOtherEventTrigger)
        {
            if (useTransformButtonTrigger)
            {
                otherButtonTrigger.OnHoverEnter.AddListener(() => { HoverEnter(); });
                otherButtonTrigger.OnHoverExit.AddListener(() => { HoverExit(); });
                otherButtonTrigger.OnClickDown.AddListener(() => { ClickDown(); });
                otherButtonTrigger.OnClickUp.AddListener(() => { ClickUp(); });
            }
            else
            {
                // Pointer Enter Event
                EventTrigger.Entry enter = new EventTrigger.Entry();
                enter.eventID = EventTriggerType.PointerEnter;
                enter.callback.AddListener((eventData) => { HoverEnter(); });
                otherEventTrigger.triggers.Add(enter);

                // Pointer Exit Event
                EventTrigger.Entry exit = new EventTrigger.Entry();
                exit.eventID = EventTriggerType.PointerExit;
                exit.callback.AddListener((eventData) => { HoverExit(); });
                otherEventTrigger.triggers.Add(exit);

                // Pointer Down Event
                EventTrigger.Entry down = new EventTrigger.Entry();
                down.eventID = EventTriggerType.PointerDown;
                down.callback.AddListener((eventData) => { ClickDown(); });
                otherEventTrigger.triggers.Add(down);

                // Pointer Up Event
                EventTrigger.Entry up = new EventTrigger.Entry();
                up.eventID = EventTriggerType.PointerUp;
                up.callback.AddListener((eventData) => { ClickUp(); });
                otherEventTrigger.triggers.Add(up);
            }
        }
        // Only RectSize fetches the RectTransform and only ImageFill fetches the Image; later code
        // reads each reference only in its own mode.
        if (mode == Mode.RectSize)
        {
            rectTransform = GetComponent<RectTransform>();
        }
        else if (mode == Mode.ImageFill)
        {
            // Fails fast here because Update writes fillAmount every frame in ImageFill mode.
            if (TryGetComponent(out imageComponent) == false)
            {
                throw new Exception("Mode is set to ImageFill, but no Image component was found.");
            }
        }
        // Picks the resting value by mode. With yPosIsZ and local position (2, 5, 7) it gives (2,
        // 7); a z angle of 30 gives (30, 30); a fill of 0.25 gives (0.25, 0.25). Rotation and
        // ImageFill read only x later.
        OriginalSizeVector = mode == Mode.RectSize ? rectTransform.sizeDelta : mode == Mode.Scale ? (Vector2)transform.localScale : mode == Mode.Position ? yPosIsZ ? PositionXZ(transform.localPosition) : (Vector2)transform.localPosition : mode == Mode.Rotation ? Vector2.one * transform.localEulerAngles.z : Vector2.one * imageComponent.fillAmount;
        if (mode == Mode.Rotation)
        {
            originalSizeRotation = this.transform.localRotation;
        }

        // The Graphic's current color replaces the inspector's normalColor, so the resting color
        // is whatever the Graphic shows at Awake.
        if (changeColor == true)
        {
            if (TryGetComponent(out colorComponent) == false)
            {
                throw new Exception("changeColor is enabled, but no graphic component was found.");
            }
            normalColor = colorComponent.color;
            currentColor = normalColor;
        }
        // AnimationCurve mode evaluates the matching curve; every other mode uses the delegate
        // that EaseFunctions.SetEaseMode returns.
        EvaluateNormal = normalEaseMode == EaseFunctions.EaseMode.AnimationCurve ? new EaseFunctions.EvaluateMode(normalCurve.Evaluate) : EaseFunctions.SetEaseMode(normalEaseMode);
        EvaluateHover = hoverEaseMode == EaseFunctions.EaseMode.AnimationCurve ? new EaseFunctions.EvaluateMode(hoverCurve.Evaluate) : EaseFunctions.SetEaseMode(hoverEaseMode);
        EvaluateClick = clickEaseMode == EaseFunctions.EaseMode.AnimationCurve ? new EaseFunctions.EvaluateMode(clickCurve.Evaluate) : EaseFunctions.SetEaseMode(clickEaseMode);
    }
    /// <summary>
    /// Start point of the running animation, refreshed by SetLastSize at every state change.
    /// Rotation stores the z angle and ImageFill the fill amount in both components.
    /// </summary>
    private Vector2 lastSize = new Vector2();
    protected void Update()
    {
        // RectSize, Scale and Position share this branch because all three animate a Vector2;
        // Rotation and ImageFill follow with their own interpolation.
        if (mode != Mode.Rotation && mode != Mode.ImageFill)
        {
            // Button is being clicked
            if (Clicking)
            {
                // Resize from current size to new size
                if (clickAnimationTime < 1f)
                {
                    // At 60 frames per second with clickMotionSpeed 2, each frame adds about
                    // 0.033. The clamp makes the final step evaluate the ease at exactly 1.
                    clickAnimationTime += (Time.deltaTime * clickMotionSpeed);
                    if (clickAnimationTime > 1f) clickAnimationTime = 1f;
                    // Target is the resting value plus the click offsets, so an original sizeDelta
                    // of (100, 40) with offsets (100, 100) eases toward (200, 140). LerpUnclamped
                    // lets curves that overshoot past 1 push the value beyond the target.
                    resize = Vector2.LerpUnclamped(lastSize, new Vector2(clickHorizontal, clickVertical) + OriginalSizeVector, EvaluateClick(clickAnimationTime));
                }
                // Transition color from current to new color
                if (changeColor && clickColorAnimationTime < 1f)
                {
                    clickColorAnimationTime += (Time.deltaTime * clickColorSpeed);
                    // The color timer is not clamped, but Color.Lerp clamps its t to 0..1, so the
                    // color settles on clickColor and this block stops once the timer passes 1.
                    currentColor = Color.Lerp(lastColor, clickColor, clickColorAnimationTime);
                    colorComponent.color = currentColor;
                }
                // Early release watches the axis with the larger click offset, or y when the
                // offsets are equal. The next frame then falls to the hover or resting branch
                // without waiting for ClickUp.
                if (useFullClick == false)
                {
                    if (clickHorizontal > clickVertical)
                    {
                        if (clickHorizontal != 0f) if (resize.x >= this.OriginalSizeVector.x + clickHorizontal - 0.5f) Clicking = false;
                    }
                    else
                    {
                        if (resize.y >= this.OriginalSizeVector.y + clickVertical - 0.5f)
                            Clicking = false;
                    }
                }
                #region Assign Modes
                if (mode == Mode.RectSize)
                {
                    rectTransform.sizeDelta = resize;
                }
                else if (mode == Mode.Scale)
                {
                    // Scale mode always writes z as 1, whatever the previous local z scale was.
                    this.transform.localScale = new Vector3(resize.x, resize.y, 1);
                }
                else if (mode == Mode.Position)
                {
                    // With yPosIsZ, the eased y drives local z and the current local y is kept;
                    // otherwise the Vector2-to-Vector3 conversion sets local z to 0.
                    this.transform.localPosition = yPosIsZ ? new Vector3(resize.x, transform.localPosition.y, resize.y) : (Vector3)resize;
                }
                #endregion
            }
            else if (Hovering)
            {
                // Resize from current size to new size
                if (hoverAnimationTime < 1f)
                {
                    // Same stepping as the click branch, aiming at the resting value plus the
                    // hover offsets, with no early release.
                    hoverAnimationTime += (Time.deltaTime * hoverMotionSpeed);
                    if (hoverAnimationTime > 1f) hoverAnimationTime = 1f;
                    resize = Vector2.LerpUnclamped(lastSize, new Vector2(hoverHorizontal, hoverVertical) + OriginalSizeVector, EvaluateHover(hoverAnimationTime));

                }
                // Transition color from current to new color
                if (changeColor && hoverColorAnimationTime < 1f)
                {
                    hoverColorAnimationTime += (Time.deltaTime * hoverColorSpeed);
                    currentColor = Color.Lerp(lastColor, hoverColor, hoverColorAnimationTime);
                    colorComponent.color = currentColor;
                }
                #region Assign Modes
                if (mode == Mode.RectSize)
                {
                    rectTransform.sizeDelta = resize;
                }
                else if (mode == Mode.Scale)
                {
                    this.transform.localScale = new Vector3(resize.x, resize.y, 1);
                }
                else if (mode == Mode.Position)
                {
                    this.transform.localPosition = yPosIsZ ? new Vector3(resize.x, transform.localPosition.y, resize.y) : (Vector3)resize;
                }
                #endregion
            }
            else
            {
                // If any of the states don't match the original state
                if ((mode == Mode.RectSize ? new Vector2(rectTransform.rect.width, rectTransform.rect.height) : mode == Mode.Scale ? (Vector2)transform.localScale : yPosIsZ ? PositionXZ(transform.localPosition) : (Vector2)transform.localPosition) != OriginalSizeVector || changeColor && currentColor != normalColor)
                {
                    // Resize original size to new size
                    if (normalAnimationTime < 1f)
                    {
                        // Reached only while the current value or color differs from rest; for
                        // RectSize the rect's width and height are compared, not sizeDelta.
                        // HoverExit, ClickUp and SetOriginalSize restart this timer.
                        normalAnimationTime += (Time.deltaTime * normalMotionSpeed);
                        if (normalAnimationTime > 1f) normalAnimationTime = 1f;
                        // Eases from the snapshot back to OriginalSizeVector; after the clamp, the
                        // value at t = 1 is rewritten each frame while the mismatch test still
                        // holds.
                        resize = Vector2.LerpUnclamped(lastSize, OriginalSizeVector, EvaluateNormal(normalAnimationTime));
                    }
                    // Transition color from current to new color
                    if (changeColor && normalColorAnimationTime < 1f)
                    {
                        normalColorAnimationTime += (Time.deltaTime * normalColorSpeed);
                        currentColor = Color.Lerp(lastColor, normalColor, normalColorAnimationTime);
                        colorComponent.color = currentColor;
                    }
                    #region Assign Modes
                    if (mode == Mode.RectSize)
                    {
                        rectTransform.sizeDelta = resize;
                    }
                    else if (mode == Mode.Scale)
                    {
                        this.transform.localScale = new Vector3(resize.x, resize.y, 1);
                    }
                    else if (mode == Mode.Position)
                    {
                        this.transform.localPosition = yPosIsZ ? new Vector3(resize.x, transform.localPosition.y, resize.y) : (Vector3)resize;
                    }
                    #endregion
                }
            }
            return;
        }
        // Rotation Mode
        else if (mode == Mode.Rotation)
        {
            // Button is being clicked
            if (Clicking)
            {
                // Resize from current size to new size
                if (clickAnimationTime < 1f)
                {
                    clickAnimationTime += (Time.deltaTime * clickMotionSpeed);
                    if (clickAnimationTime > 1f) clickAnimationTime = 1f;
                    // Only the z angle moves: lastSize.x holds the snapshot angle and the target
                    // is the resting angle plus clickHorizontal degrees. For example, rest 0 with
                    // offset 45 slerps toward 45 degrees about z.
                    resizeAngle = Quaternion.SlerpUnclamped(Quaternion.Euler(0, 0, lastSize.x), Quaternion.Euler(0, 0, clickHorizontal + OriginalSizeVector.x), EvaluateClick(clickAnimationTime));
                }
                // Transition color from current to new color
                if (changeColor && clickColorAnimationTime < 1f)
                {
                    clickColorAnimationTime += (Time.deltaTime * clickColorSpeed);

                    currentColor = Color.Lerp(lastColor, clickColor, clickColorAnimationTime);
                    colorComponent.color = currentColor;
                }
                // eulerAngles.z is reported in 0..360, so release happens once the angle is within
                // half a degree of the resting angle plus clickHorizontal.
                if (useFullClick == false) if (resizeAngle.eulerAngles.z >= this.OriginalSizeVector.x + clickHorizontal - 0.5f) Clicking = false;
                #region Assign Modes
                this.transform.localRotation = resizeAngle;
                #endregion
            }
            // Button is being hovered
            else if (Hovering)
            {
                // Resize from current size to new size
                if (hoverAnimationTime < 1f)
                {
                    hoverAnimationTime += (Time.deltaTime * hoverMotionSpeed);
                    if (hoverAnimationTime > 1f) hoverAnimationTime = 1f;

                    // Hover rotation targets the resting angle plus hoverHorizontal degrees.
                    resizeAngle = Quaternion.SlerpUnclamped(Quaternion.Euler(0, 0, lastSize.x), Quaternion.Euler(0, 0, hoverHorizontal + OriginalSizeVector.x), EvaluateHover(hoverAnimationTime));
                }
                // Transition color from current to new color
                if (changeColor && hoverColorAnimationTime < 1f)
                {
                    hoverColorAnimationTime += (Time.deltaTime * hoverColorSpeed);

                    currentColor = Color.Lerp(lastColor, hoverColor, hoverColorAnimationTime);
                    colorComponent.color = currentColor;
                }
                #region Assign Modes
                this.transform.localRotation = resizeAngle;
                #endregion
            }
            // If none of the above states are conditional
            else
            {
                // If any of the states don't match the original state
                if (this.transform.localRotation != originalSizeRotation || changeColor && currentColor != normalColor)
                {
                    // Resize original size to new size
                    if (normalAnimationTime < 1f)
                    {
                        // The rotation comparison above uses originalSizeRotation, not
                        // OriginalSizeVector, to decide whether to keep easing.
                        normalAnimationTime += (Time.deltaTime * normalMotionSpeed);
                        if (normalAnimationTime > 1f) normalAnimationTime = 1f;

                        // Eases from the snapshot angle back to originalSizeRotation.
                        resizeAngle = Quaternion.SlerpUnclamped(Quaternion.Euler(0, 0, lastSize.x), originalSizeRotation, EvaluateNormal(normalAnimationTime));
                    }
                    // Transition color from current to new color
                    if (changeColor && normalColorAnimationTime < 1f)
                    {
                        normalColorAnimationTime += (Time.deltaTime * normalColorSpeed);
                        currentColor = Color.Lerp(lastColor, normalColor, normalColorAnimationTime);
                        colorComponent.color = currentColor;
                    }
                    #region Assign Modes
                    this.transform.localRotation = resizeAngle;
                    #endregion
                }
            }
        }
        // Image Fill Mode
        else
        {
            // Button is being clicked
            if (Clicking)
            {
                // Resize from current size to new size
                if (clickAnimationTime < 1f)
                {
                    clickAnimationTime += (Time.deltaTime * clickMotionSpeed);
                    if (clickAnimationTime > 1f) clickAnimationTime = 1f;
                    // Fill targets are absolute: clickHorizontal is the fill amount itself, such
                    // as 1 for full, not an offset from the resting fill. Only x of resize is
                    // used.
                    resize.x = Mathf.LerpUnclamped(lastSize.x, clickHorizontal, EvaluateClick(clickAnimationTime));
                }
                // Transition color from current to new color
                if (changeColor && clickColorAnimationTime < 1f)
                {
                    clickColorAnimationTime += (Time.deltaTime * clickColorSpeed);
                    currentColor = Color.Lerp(lastColor, clickColor, clickColorAnimationTime);
                    colorComponent.color = currentColor;
                }
                // Release once the fill is within 0.1 of the click target; this check is skipped
                // when clickHorizontal is 0.
                if (useFullClick == false) if (clickHorizontal != 0f) if (resize.x >= clickHorizontal - 0.1f) Clicking = false;
                #region Assign Modes
                imageComponent.fillAmount = resize.x;
                #endregion
            }
            // Button is being hovered
            else if (Hovering)
            {
                // Resize from current size to new size
                if (hoverAnimationTime < 1f)
                {
                    hoverAnimationTime += (Time.deltaTime * hoverMotionSpeed);
                    if (hoverAnimationTime > 1f) hoverAnimationTime = 1f;

                    // Hover fill eases to hoverHorizontal as an absolute amount.
                    resize.x = Mathf.LerpUnclamped(lastSize.x, hoverHorizontal, EvaluateHover(hoverAnimationTime));
                }
                // Transition color from current to new color
                if (changeColor && hoverColorAnimationTime < 1f)
                {
                    hoverColorAnimationTime += (Time.deltaTime * hoverColorSpeed);

                    currentColor = Color.Lerp(lastColor, hoverColor, hoverColorAnimationTime);
                    colorComponent.color = currentColor;
                }
                #region Assign Modes
                imageComponent.fillAmount = resize.x;
                #endregion

            }
            // If none of the above states are conditional
            else
            {
                // If any of the states don't match the original state
                if (imageComponent.fillAmount != OriginalSizeVector.x || changeColor && currentColor != normalColor)
                {
                    // Resize original size to new size
                    if (normalAnimationTime < 1f)
                    {
                        normalAnimationTime += (Time.deltaTime * normalMotionSpeed);
                        if (normalAnimationTime > 1f) normalAnimationTime = 1f;

                        // Returns the fill to the resting amount taken in Awake or set by
                        // SetOriginalSize.
                        resize.x = Mathf.LerpUnclamped(lastSize.x, OriginalSizeVector.x, EvaluateNormal(normalAnimationTime));
                    }
                    // Transition color from current to new color
                    if (changeColor && normalColorAnimationTime < 1f)
                    {
                        normalColorAnimationTime += (Time.deltaTime * normalColorSpeed);
                        currentColor = Color.Lerp(lastColor, normalColor, normalColorAnimationTime);
                        colorComponent.color = currentColor;
                    }
                    #region Assign Modes
                    imageComponent.fillAmount = resize.x;
                    #endregion
                }
            }
        }
    }
    /// <summary>
    /// Captures the value currently on screen, converted the same way as in Awake, as the start of
    /// the next animation. A state change mid-animation then eases on from where it stopped:
    /// leaving hover with the width at 125 on its way from 100 to 150 eases 125 back to 100.
    /// </summary>
    private void SetLastSize()
    {
        lastSize = mode == Mode.RectSize ? rectTransform.sizeDelta : mode == Mode.Scale ? (Vector2)transform.localScale : mode == Mode.Position ? yPosIsZ ? PositionXZ(transform.localPosition) : (Vector2)transform.localPosition : mode == Mode.Rotation ? Vector2.one * transform.localEulerAngles.z : Vector2.one * imageComponent.fillAmount;
    }

    // Hover enter event not set in editor if event trigger is used instead.
    public void OnPointerEnter(PointerEventData eventData)
    {
        // With useOtherEventTrigger set, Awake has routed the other source to the state methods,
        // so this object's own pointer events are dropped.
        if (!useOtherEventTrigger)
            HoverEnter();
    }

    // Hover exit event not set in editor if event trigger is used instead.
    public void OnPointerExit(PointerEventData eventData)
    {
        if (!useOtherEventTrigger)
            HoverExit();
    }

    // Click down event not set in editor if event trigger is used instead.
    public void OnPointerDown(PointerEventData eventData)
    {
        if (!useOtherEventTrigger)
            ClickDown();
    }

    // Click up event not set in editor if event trigger is used instead.
    public void OnPointerUp(PointerEventData eventData)
    {
        if (!useOtherEventTrigger)
            ClickUp();
    }

    public void HoverEnter()
    {
        if (ignorePointerEvents == false)
        {
            // Only the hover timers restart; the hover branch eases from the snapshot taken just
            // below.
            hoverAnimationTime = 0;
            hoverColorAnimationTime = 0;

            Hovering = true;
            SetLastSize();
            if (changeColor)
            {
                lastColor = colorComponent.color;
            }
            // Events fire after the flag changes, so a listener that calls SetClickState overrides
            // what this method just set.
            OnHoverEnter?.Invoke();
            OnTransformButtonHover?.Invoke(this);
        }
    }
    public void HoverExit()
    {
        if (ignorePointerEvents == false)
        {
            // Restarts the resting animation from the current value; the hover timers are left
            // alone.
            normalAnimationTime = 0;
            normalColorAnimationTime = 0;

            Hovering = false;
            SetLastSize();
            if (changeColor)
            {
                lastColor = colorComponent.color;
            }
            OnHoverExit?.Invoke();
        }
    }
    public void ClickDown()
    {
        if (ignorePointerEvents == false)
        {
            // The click timers reset before the key check, so with requireKeyInput they restart
            // even when the key was not pressed this frame and Clicking stays unchanged.
            clickAnimationTime = 0;
            clickColorAnimationTime = 0;

            if (!requireKeyInput)
            {
                Clicking = true;
                SetLastSize();
                if (changeColor)
                {
                    lastColor = colorComponent.color;
                }
                OnClickDown?.Invoke();
                OnTransformButtonClickDown?.Invoke(this);
            }
            else
            {
                // GetKeyDown is true only in the frame the key went down, so the pointer-down and
                // the key press must land in the same frame; with the default Mouse0 that is a
                // left mouse press.
                if (Input.GetKeyDown(keyInput))
                {
                    Clicking = true;
                    SetLastSize();
                    if (changeColor)
                    {
                        lastColor = colorComponent.color;
                    }
                    OnClickDown?.Invoke();
                    OnTransformButtonClickDown?.Invoke(this);
                }
            }
        }
    }
    public void ClickUp()
    {
        if (ignorePointerEvents == false)
        {
            // Both normal and hover timers restart because after release Update goes to the hover
            // branch if the pointer is still over the button, or to the resting branch otherwise.
            normalAnimationTime = 0;
            normalColorAnimationTime = 0;
            hoverAnimationTime = 0;
            hoverColorAnimationTime = 0;

            if (!requireKeyInput)
            {
                // Clicking is cleared before OnClickUp fires, so a listener that sets the click
                // state again, as the selection group does, keeps its value.
                Clicking = false;
                SetLastSize();
                if (changeColor)
                {
                    lastColor = colorComponent.color;
                }
                OnClickUp?.Invoke();
                OnTransformButtonClickUp?.Invoke(this);
            }
            else
            {
                // GetKeyUp is true only in the frame the key is released, so the release must
                // coincide with the pointer-up.
                if (Input.GetKeyUp(keyInput))
                {
                    Clicking = false;
                    SetLastSize();
                    if (changeColor)
                    {
                        lastColor = colorComponent.color;
                    }
                    OnClickUp?.Invoke();
                    OnTransformButtonClickUp?.Invoke(this);
                }
            }
        }
    }
    /// <summary>
    /// Sets the flags directly, ignoring ignorePointerEvents and leaving all timers as they are;
    /// value and color are snapshotted first. With invokeEvents, exactly one of OnClickDown or
    /// OnClickUp and one of OnHoverEnter or OnHoverExit fire, and no static Actions.
    /// </summary>
    public void SetClickState(bool hover, bool click, bool invokeEvents = false)
    {
        SetLastSize();
        if (changeColor)
        {
            lastColor = colorComponent.color;
        }
        if (click)
        {
            Clicking = true;
            if (invokeEvents)
                OnClickDown?.Invoke();
        }
        else
        {
            Clicking = false;
            if (invokeEvents)
                OnClickUp?.Invoke();
        }
        if (hover)
        {
            Hovering = true;
            if (invokeEvents)
                OnHoverEnter?.Invoke();
        }
        else
        {
            Hovering = false;
            if (invokeEvents)
                OnHoverExit?.Invoke();
        }
    }
    /// <summary>
    /// Changes the resting value and restarts the resting animation from the current value.
    /// originalSizeRotation, which Rotation's resting branch targets, is left unchanged, so
    /// Rotation mode needs the float overload.
    /// </summary>
    public void SetOriginalSize(Vector2 newVector)
    {
        OriginalSizeVector = newVector;
        SetLastSize();
        if (changeColor)
        {
            lastColor = colorComponent.color;
        }
        normalAnimationTime = 0;
    }
    /// <summary>
    /// Acts only in Rotation and ImageFill and does nothing in other modes; it takes the snapshot
    /// inline and leaves lastColor unchanged. In Rotation, 90 gives (90, 90) and a resting rotation
    /// of 90 degrees about z.
    /// </summary>
    public void SetOriginalSize(float newValue)
    {
        if (mode == Mode.Rotation)
        {
            OriginalSizeVector = Vector2.one * newValue;
            originalSizeRotation = Quaternion.Euler(Vector3.forward * newValue);
            lastSize = Vector2.one * transform.localEulerAngles.z;
            normalAnimationTime = 0;
        }
        else if (mode == Mode.ImageFill)
        {
            OriginalSizeVector = Vector2.one * newValue;
            lastSize = Vector2.one * imageComponent.fillAmount;
            normalAnimationTime = 0;
        }
    }
    /// <summary>
    /// Takes effect on the next Update. In AnimationCurve mode the delegate is bound to the curve
    /// object held now, so assigning a new normalCurve later needs another call; the hover and
    /// click setters work the same way.
    /// </summary>
    public void SetEaseModeNormal(EaseFunctions.EaseMode easeMode)
    {
        normalEaseMode = easeMode;
        EvaluateNormal = normalEaseMode == EaseFunctions.EaseMode.AnimationCurve ? new EaseFunctions.EvaluateMode(normalCurve.Evaluate) : EaseFunctions.SetEaseMode(normalEaseMode);
    }
    public void SetEaseModeHover(EaseFunctions.EaseMode easeMode)
    {
        hoverEaseMode = easeMode;
        EvaluateHover = hoverEaseMode == EaseFunctions.EaseMode.AnimationCurve ? new EaseFunctions.EvaluateMode(hoverCurve.Evaluate) : EaseFunctions.SetEaseMode(hoverEaseMode);
    }
    public void SetEaseModeClick(EaseFunctions.EaseMode easeMode)
    {
        clickEaseMode = easeMode;
        EvaluateClick = clickEaseMode == EaseFunctions.EaseMode.AnimationCurve ? new EaseFunctions.EvaluateMode(clickCurve.Evaluate) : EaseFunctions.SetEaseMode(clickEaseMode);
    }
    #endregion
}
