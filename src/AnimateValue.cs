/*
 * Drives one value (a float, Vector2, Vector3, Color or a material) toward a normal, hover or
 * click target with an easing function as pointer events arrive. Awake picks the ease delegates,
 * hooks the pointer callbacks from a TransformButton or an EventTrigger, and binds LerpValue and
 * SetLastValue to the chosen ValueType, so the type is fixed from then on. Each pointer callback
 * resets the timer of the state it enters and snapshots the current value as the start point.
 * Update then advances only the highest-priority active timer (click, then hover, then normal) and
 * interpolates from that snapshot to the state's target. Numbers are published through the
 * properties and the On...ValueChanged actions, while materials are written into the renderer's
 * material.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class AnimateValue : MonoBehaviour
{
    /// <summary>
    /// Where pointer events come from; with None, SetEvents hooks nothing, so other code must call
    /// HoverEnter, HoverExit, ClickDown and ClickUp itself.
    /// </summary>
    public enum EventMode
    {
        TransformButton,
        EventTrigger,
        None
    }
    public enum ValueType
    {
        Float,
        Vector2,
        Vector3,
        Color,
        Material
    }
    public enum RendererType
    {
        Renderer3D,
        CanvasGraphic
    }

    /// <summary>
    /// Easing delegates read by the Lerp methods, rebuilt by SetEaseModes from the matching
    /// EaseMode, or from the matching AnimationCurve when that mode is AnimationCurve.
    /// </summary>
    public EaseFunctions.EvaluateMode EvaluateNormal;
    public EaseFunctions.EaseMode normalEaseMode = EaseFunctions.EaseMode.EaseOutQuintic;
    public AnimationCurve normalAnimationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public EaseFunctions.EvaluateMode EvaluateHover;
    public EaseFunctions.EaseMode hoverEaseMode = EaseFunctions.EaseMode.EaseOutQuintic;
    public AnimationCurve hoverAnimationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public EaseFunctions.EvaluateMode EvaluateClick;
    public EaseFunctions.EaseMode clickEaseMode = EaseFunctions.EaseMode.EaseOutQuintic;
    public AnimationCurve clickAnimationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    public EventMode eventMode;
    public TransformButton eventButton;
    public EventTrigger eventTrigger;

    /// <summary>
    /// Each frame a timer advances by speed × deltaTime, so a transition lasts 1/speed seconds; for
    /// example, hoverSpeed 4 finishes in 0.25 s. With a speed of 0 the timer never advances and
    /// that transition never finishes.
    /// </summary>
    [Min(0)] public float normalSpeed = 1;
    [Min(0)] public float hoverSpeed = 1;
    [Min(0)] public float clickSpeed = 1;

    /// <summary>
    /// Start point of the current transition, captured by SetLastValue whenever a pointer callback
    /// fires; only the field matching valueType is used.
    /// </summary>
    private float lastFloatValue;
    public float normalFloatValue;
    public float hoverFloatValue;
    public float clickFloatValue;

    private Vector2 lastVector2Value;
    public Vector2 normalVector2Value;
    public Vector2 hoverVector2Value;
    public Vector2 clickVector2Value;

    private Vector3 lastVector3Value;
    public Vector3 normalVector3Value;
    public Vector3 hoverVector3Value;
    public Vector3 clickVector3Value;

    private Color lastColorValue;
    public Color normalColorValue = Color.white;
    public Color hoverColorValue = Color.white;
    public Color clickColorValue = Color.white;

    /// <summary>
    /// For materials, lastMaterialValue holds a copy, so Lerp writing into the renderer's material
    /// does not move the start point.
    /// </summary>
    private Material lastMaterialValue;
    public Material normalMaterialValue;
    public Material hoverMaterialValue;
    public Material clickMaterialValue;
    public Renderer renderer3D;
    public UnityEngine.UI.Graphic rendererUI;
    public RendererType rendererType;

    /// <summary>
    /// Progress of each transition in 0..1; at 1 the transition is finished and Update stops
    /// calling LerpValue for that state.
    /// </summary>
    private float normalTime;
    private float hoverTime;
    private float clickTime;

    public ValueType valueType;
    /// <summary>
    /// Both are bound in Awake to the routines for valueType and are null until then. The int
    /// passed to LerpValue is 2 for click, 1 for hover and anything else for normal.
    /// </summary>
    private System.Action<int> LerpValue;
    private System.Action SetLastValue;

    public float FloatValue { get; private set; }
    public System.Action<float> OnFloatValueChanged;

    public Vector2 Vector2Value { get; private set; }
    public System.Action<Vector2> OnVector2ValueChanged;

    public Vector3 Vector3Value { get; private set; }
    public System.Action<Vector3> OnVector3ValueChanged;

    public Color ColorValue { get; private set; }
    public System.Action<Color> OnColorValueChanged;

    public bool Hovering { get; private set; }
    public bool Clicking { get; private set; }

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor. It picks
    /// TransformButton if one sits on the same object, otherwise EventTrigger, and leaves eventMode
    /// unchanged if neither exists.
    /// </summary>
    private void Reset()
    {
        if (TryGetComponent(out eventButton))
        {
            eventMode = EventMode.TransformButton;
        }
        else if (TryGetComponent(out eventTrigger))
        {
            eventMode = EventMode.EventTrigger;
        }
    }

    /// <summary>
    /// Runs when inspector values change, so edits to ease modes or curves rebuild the delegates.
    /// </summary>
    private void OnValidate ()
    {
        SetEaseModes();
    }

    private void Awake ()
    {  
        SetEaseModes();
        SetEvents();

        switch (valueType)
        {
            case ValueType.Float:
                LerpValue = LerpFloatValue;

                FloatValue = normalFloatValue;
                SetLastValue = () => lastFloatValue = FloatValue;
                break;

            case ValueType.Vector2:
                LerpValue = LerpVector2Value;

                Vector2Value = normalVector2Value;
                SetLastValue = () => lastVector2Value = Vector2Value;
                break;

            case ValueType.Vector3:
                LerpValue = LerpVector3Value;

                Vector3Value = normalVector3Value;
                SetLastValue = () => lastVector3Value = Vector3Value;
                break;

            case ValueType.Color:
                LerpValue = LerpColorValue;

                ColorValue = normalColorValue;
                SetLastValue = () => lastColorValue = ColorValue;
                break;

            case ValueType.Material:

                switch (rendererType)
                {
                    case RendererType.Renderer3D:
                        LerpValue = LerpMaterialValue3D;

                        // The 3D renderer starts on normalMaterialValue; reading
                        // renderer3D.material afterwards yields this renderer's own material
                        // instance, which Lerp then rewrites in place.
                        renderer3D.material = normalMaterialValue;
                        SetLastValue = () => lastMaterialValue = new Material(renderer3D.material);
                        break;

                    case RendererType.CanvasGraphic:
                        LerpValue = LerpMaterialValueUI;

                        // Gives the UI graphic its own copy of its current material, so Lerp does
                        // not alter a material shared with other graphics.
                        rendererUI.material = new Material(rendererUI.material);
                        SetLastValue = () => lastMaterialValue = new Material(rendererUI.material);
                        break;
                }
                    
                break;
        }

        // Seeds the start point with the initial value so the first transition begins from it.
        SetLastValue();

        // Marks the normal transition as already finished so Update does nothing until the first
        // pointer event; the hover and click timers are read only while their flags are set.
        normalTime = 1;
    }

    /// <summary>
    /// For each state, resolves the AnimationCurve's Evaluate method when that state's mode is
    /// AnimationCurve, otherwise the delegate EaseFunctions.SetEaseMode returns for the mode.
    /// </summary>
    private void SetEaseModes ()
    {
        EvaluateNormal = normalEaseMode == EaseFunctions.EaseMode.AnimationCurve ? 
            normalAnimationCurve.Evaluate : EaseFunctions.SetEaseMode(normalEaseMode);

        EvaluateHover = hoverEaseMode == EaseFunctions.EaseMode.AnimationCurve ?
            hoverAnimationCurve.Evaluate : EaseFunctions.SetEaseMode(hoverEaseMode);

        EvaluateClick = clickEaseMode == EaseFunctions.EaseMode.AnimationCurve ?
            clickAnimationCurve.Evaluate : EaseFunctions.SetEaseMode(clickEaseMode);
    }

    /// <summary>
    /// Interpolates from the snapshot to the target of the given state using that state's eased
    /// timer. LerpUnclamped lets an ease that leaves 0..1 overshoot: last 0, hover 10 and eased t
    /// 1.1 give 11. The result is stored, then passed to any subscriber.
    /// </summary>
    private void LerpFloatValue (int state)
    {
        FloatValue =
            state == 2 ? Mathf.LerpUnclamped(lastFloatValue, clickFloatValue, EvaluateClick(clickTime)) :
            state == 1 ? Mathf.LerpUnclamped(lastFloatValue, hoverFloatValue, EvaluateHover(hoverTime)) :
            Mathf.LerpUnclamped(lastFloatValue, normalFloatValue, EvaluateNormal(normalTime));

        OnFloatValueChanged?.Invoke(FloatValue);
    }

    /// <summary>
    /// Same scheme as LerpFloatValue, applied to each component of the Vector2.
    /// </summary>
    private void LerpVector2Value(int state)
    {
        Vector2Value =
            state == 2 ? Vector2.LerpUnclamped(lastVector2Value, clickVector2Value, EvaluateClick(clickTime)) :
            state == 1 ? Vector2.LerpUnclamped(lastVector2Value, hoverVector2Value, EvaluateHover(hoverTime)) :
            Vector2.LerpUnclamped(lastVector2Value, normalVector2Value, EvaluateNormal(normalTime));

        OnVector2ValueChanged?.Invoke(Vector2Value);
    }

    private void LerpVector3Value(int state)
    {
        Vector3Value =
            state == 2 ? Vector3.LerpUnclamped(lastVector3Value, clickVector3Value, EvaluateClick(clickTime)) :
            state == 1 ? Vector3.LerpUnclamped(lastVector3Value, hoverVector3Value, EvaluateHover(hoverTime)) :
            Vector3.LerpUnclamped(lastVector3Value, normalVector3Value, EvaluateNormal(normalTime));

        OnVector3ValueChanged?.Invoke(Vector3Value);
    }

    private void LerpColorValue(int state)
    {
        ColorValue =
            state == 2 ? Color.LerpUnclamped(lastColorValue, clickColorValue, EvaluateClick(clickTime)) :
            state == 1 ? Color.LerpUnclamped(lastColorValue, hoverColorValue, EvaluateHover(hoverTime)) : 
            Color.LerpUnclamped(lastColorValue, normalColorValue, EvaluateNormal(normalTime));

        OnColorValueChanged?.Invoke(ColorValue);
    }

    /// <summary>
    /// Material.Lerp blends the properties of the two materials into the renderer's material; no
    /// change action is raised for materials.
    /// </summary>
    private void LerpMaterialValue3D (int state)
    {
        if (state == 2) renderer3D.material.Lerp(lastMaterialValue, clickMaterialValue, EvaluateClick(clickTime));
        else if (state == 1) renderer3D.material.Lerp(lastMaterialValue, hoverMaterialValue, EvaluateHover(hoverTime));
        else renderer3D.material.Lerp(lastMaterialValue, normalMaterialValue, EvaluateNormal(normalTime));
    }

    /// <summary>
    /// Same as the 3D version, but on the UI graphic's material copy made in Awake.
    /// </summary>
    private void LerpMaterialValueUI (int state)
    {
        if (state == 2)
        {
            rendererUI.material.Lerp(lastMaterialValue, clickMaterialValue, EvaluateClick(clickTime));
            print(1);
        }
        else if (state == 1) rendererUI.material.Lerp(lastMaterialValue, hoverMaterialValue, EvaluateHover(hoverTime));
        else rendererUI.material.Lerp(lastMaterialValue, normalMaterialValue, EvaluateNormal(normalTime));
    }

    /// <summary>
    /// Only one state advances per frame, by priority: click over hover over normal. For example,
    /// hovering and then pressing runs the click timer while hover time stays frozen until ClickUp
    /// resets it. Time is clamped to 1 so the last frame lands exactly on the eased end value;
    /// after that the branch stops calling LerpValue.
    /// </summary>
    private void Update ()
    {
        if (Clicking)
        {
            if (clickTime < 1)
            {
                clickTime += clickSpeed * Time.deltaTime;
                if (clickTime > 1) clickTime = 1;

                LerpValue(2);
            }
        }
        else if (Hovering)
        {
            if (hoverTime < 1)
            {
                hoverTime += hoverSpeed * Time.deltaTime;
                if (hoverTime > 1) hoverTime = 1;

                LerpValue(1);
            }
        }
        else if (normalTime < 1)
        {
            normalTime += normalSpeed * Time.deltaTime;
            if (normalTime > 1) normalTime = 1;

            LerpValue(0);
        }
    }

    /// <summary>
    /// Each entry point restarts the timer of the state it moves into and snapshots the current
    /// value, so the new transition begins from wherever the previous one had reached instead of
    /// jumping.
    /// </summary>
    public void HoverEnter()
    {
        hoverTime = 0;
        SetLastValue();
        Hovering = true;
    }
    public void HoverExit()
    {
        // Leaving hover restarts the normal transition; if a click is still held, Update keeps
        // running the click state until ClickUp.
        normalTime = 0;
        SetLastValue();
        Hovering = false;
    }
    public void ClickDown()
    {
        clickTime = 0;
        SetLastValue();
        Clicking = true;
    }
    public void ClickUp()
    {
        // Both normal and hover restart, because after release Update runs hover if the pointer is
        // still over the object and normal otherwise.
        normalTime = 0;
        hoverTime = 0;
        SetLastValue();
        Clicking = false;
    }

    /// <summary>
    /// Registers the four pointer callbacks on the chosen source, which needs eventButton or
    /// eventTrigger assigned for its mode. Each call adds another set of listeners, so calling it
    /// again after Awake makes each event run its method twice.
    /// </summary>
    public void SetEvents ()
    {
        if (eventMode == EventMode.TransformButton)
        {
            eventButton.OnHoverEnter.AddListener(() => HoverEnter());
            eventButton.OnHoverExit.AddListener(() => HoverExit());
            eventButton.OnClickDown.AddListener(() => ClickDown());
            eventButton.OnClickUp.AddListener(() => ClickUp());
        }
        else if (eventMode == EventMode.EventTrigger)
        {
            // Each EventTrigger entry maps an EventTriggerType to a callback; the eventData
            // argument is not used.
            EventTrigger.Entry entryEnter = new EventTrigger.Entry();
            entryEnter.eventID = EventTriggerType.PointerEnter;
            entryEnter.callback.AddListener((eventData) => HoverEnter());
            eventTrigger.triggers.Add(entryEnter);

            EventTrigger.Entry entryExit = new EventTrigger.Entry();
            entryExit.eventID = EventTriggerType.PointerExit;
            entryExit.callback.AddListener((eventData) => HoverExit());
            eventTrigger.triggers.Add(entryExit);

            EventTrigger.Entry entryDown = new EventTrigger.Entry();
            entryDown.eventID = EventTriggerType.PointerDown;
            entryDown.callback.AddListener((eventData) => ClickDown());
            eventTrigger.triggers.Add(entryDown);

            EventTrigger.Entry entryUp = new EventTrigger.Entry();
            entryUp.eventID = EventTriggerType.PointerUp;
            entryUp.callback.AddListener((eventData) => ClickUp());
            eventTrigger.triggers.Add(entryUp);
        }
    }
}
