/*
 * Checks interface rules: ease curves, keybind labels, angle wrapping, button clicks and
 * rebinding, shape mesh sizes, material animation and selection groups. Most components are added
 * to inactive objects and wired before activation, because Unity runs Awake and OnEnable only when
 * the object becomes active. Pointer events are called directly with null data, and keys go
 * through InputDevices with one frame per press or release.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using Xunit;

public class UiRules : RulesBase
{
    /// <summary>
    /// At t = 0.25: 2t² = 0.125, 1 − (1 − t)³ = 0.578125, 1 − (1 − t)⁵ = 0.7626953 and 16t⁵ =
    /// 0.015625. The AnimationCurve mode must match the quintic ease out.
    /// </summary>
    [Theory]
    [InlineData(EaseFunctions.EaseMode.EaseInOutQuadratic, 0.125f)]
    [InlineData(EaseFunctions.EaseMode.EaseOutCubic, 0.578125f)]
    [InlineData(EaseFunctions.EaseMode.EaseOutQuintic, 0.7626953f)]
    [InlineData(EaseFunctions.EaseMode.EaseInOutQuintic, 0.015625f)]
    [InlineData(EaseFunctions.EaseMode.AnimationCurve, 0.7626953f)]
    public void EaseModesRunFromZeroToOne(EaseFunctions.EaseMode mode, float atQuarter)
    {
        var ease = EaseFunctions.SetEaseMode(mode);
        Assert.Equal(0f, ease(0f), 1e-6f);
        Assert.Equal(1f, ease(1f), 1e-6f);
        Assert.Equal(atQuarter, ease(0.25f), 1e-6f);
    }

    /// <summary>
    /// Mouse buttons map to InputManager's constants and keys come out in upper case. Every label
    /// starts with a space.
    /// </summary>
    [Theory]
    [InlineData("leftButton", InputManager.leftMouse)]
    [InlineData("rightButton", InputManager.rightMouse)]
    [InlineData("middleButton", InputManager.middleMouse)]
    [InlineData("forwardButton", InputManager.forwardMouse)]
    [InlineData("backButton", InputManager.backMouse)]
    [InlineData("leftShift", "LEFTSHIFT")]
    public void KeybindStrings(string control, string shown) => Assert.Equal(" " + shown, InputManager.FormatKeybindString(control));

    /// <summary>
    /// Angles past one full turn lose 360 degrees: -370 becomes -10, 370 becomes 10, and -45 is
    /// kept.
    /// </summary>
    [Theory]
    [InlineData(-370f, -10f)]
    [InlineData(370f, 10f)]
    [InlineData(-45f, -45f)]
    public void ClampAngleWrapsOneTurn(float angle, float clamped) => Assert.Equal(clamped, PlayerLook.ClampAngle(angle), 1e-4f);

    /// <summary>
    /// Gives each of the four events a UnityEvent, so none is null when the button invokes it.
    /// </summary>
    static void Events(TransformButton button)
    {
        button.OnHoverEnter = new UnityEvent();
        button.OnHoverExit = new UnityEvent();
        button.OnClickDown = new UnityEvent();
        button.OnClickUp = new UnityEvent();
    }

    static void Click(TransformButton button)
    {
        button.OnPointerEnter(null);
        button.OnPointerDown(null);
        button.OnPointerUp(null);
        button.OnPointerExit(null);
    }

    /// <summary>
    /// Holds the control down for one frame and releases it for the next, so both the press and the
    /// release are seen.
    /// </summary>
    static void Tap(string control)
    {
        InputDevices.SetButton(control, true);
        Frames(1);
        InputDevices.SetButton(control, false);
        Frames(1);
    }

    [Theory]
    [InlineData("k", " K")]
    [InlineData("escape", " SPACE")]
    public void RebindTakesTheNextKeyAndEscapeKeepsTheOld(string key, string label)
    {
        // Player and camera stay inactive until PlayerInteract has its PlayerLook and the menu
        // exists. Likewise, the rebind button gets its text, menu and binding before it starts.
        var look = new GameObject("Main Camera");
        look.SetActive(false);
        var player = new GameObject("Player");
        player.SetActive(false);
        var input = player.AddComponent<InputManager>();
        player.AddComponent<PlayerInteract>().playerLook = look.AddComponent<PlayerLook>();
        var menu = player.AddComponent<MenuController>();
        player.SetActive(true);
        var go = new GameObject("Rebind Jump");
        go.SetActive(false);
        go.AddComponent<RectTransform>();
        go.AddComponent<ColoredRect>();
        var button = go.AddComponent<TransformButton>();
        Events(button);
        var rebind = go.AddComponent<RebindButton>();
        rebind.text = Make("Text", go.transform, Vector3.zero).AddComponent<TextMeshProUGUI>();
        rebind.menuController = menu;
        rebind.inputBinding = RebindButton.InputBindings.Jump;
        go.SetActive(true);
        Frames(1);
        Assert.Equal(" SPACE", rebind.text.text);
        Click(button);
        // A click starts listening for a key, and pointer events are ignored while it listens.
        Assert.True(button.ignorePointerEvents);
        Tap(key);
        // Tapping k rebinds Jump to K. Escape cancels, so both the label and the binding stay
        // SPACE.
        Assert.Equal(label, rebind.text.text);
        Assert.Equal(label, menu.GetInputKeybind(RebindButton.InputBindings.Jump));
        if (key != "escape") Assert.False(button.ignorePointerEvents);
        // The label, trimmed and lower-cased, names the control to press: k after a rebind, space
        // after a cancel.
        InputDevices.SetButton(label.Trim().ToLowerInvariant(), true);
        Frames(1);
        Assert.True(input.Jump, "the bound key jumps after the rebind ends");
    }

    /// <summary>
    /// Sides 0 keeps each shape's default, and a triangle count of -1 is not checked.
    /// </summary>
    [Theory]
    [InlineData(typeof(ColoredRect), 0, 4, 2)]
    [InlineData(typeof(RectGradient), 0, 4, 2)]
    [InlineData(typeof(RectOutline), 0, 8, 8)]
    [InlineData(typeof(Polygon), 5, 6, -1)]
    [InlineData(typeof(Polygon), 2, 4, -1)]
    [InlineData(typeof(PolygonRay), 6, 7, 3)]
    [InlineData(typeof(PolygonOutline), 5, 10, 10)]
    [InlineData(typeof(PolygonGradient), 5, 10, 10)]
    [InlineData(typeof(PolygonOutlineGradient), 5, 10, 10)]
    public void ShapeMeshesFollowTheirSides(Type type, int sides, int vertices, int triangles)
    {
        var go = new GameObject(type.Name);
        go.AddComponent<RectTransform>();
        var shape = go.AddComponent(type);
        Frames(1);
        // SetSides is found by reflection, since the shape is only known as a Type. The frames on
        // both sides let the mesh be built and then rebuilt.
        if (sides > 0) type.GetMethod("SetSides").Invoke(shape, new object[] { sides });
        Frames(1);
        var renderer = go.GetComponent<CanvasRenderer>();
        Assert.Equal(vertices, renderer.vertexCount);
        if (triangles >= 0) Assert.Equal(triangles, renderer.triangleCount);
    }

    [Fact]
    public void RotationClickEndsAtItsLimitWithoutAFullClick()
    {
        var go = new GameObject("Back");
        go.SetActive(false);
        var button = go.AddComponent<TransformButton>();
        button.mode = TransformButton.Mode.Rotation;
        button.changeColor = false;
        button.useFullClick = false;
        button.clickHorizontal = 10;
        button.clickMotionSpeed = 5;
        Events(button);
        go.SetActive(true);
        button.OnPointerEnter(null);
        button.OnPointerDown(null);
        // Held down for 30 frames (half a second) with no release, the click must still end once
        // the rotation reaches its limit.
        Frames(30);
        Assert.False(button.Clicking);
    }

    [Theory]
    [InlineData(AnimateValue.RendererType.Renderer3D)]
    [InlineData(AnimateValue.RendererType.CanvasGraphic)]
    public void MaterialValueFollowsTheEaseOnItsOwnMaterial(AnimateValue.RendererType type)
    {
        var go = new GameObject("Options");
        go.SetActive(false);
        go.AddComponent<RectTransform>();
        var animate = go.AddComponent<AnimateValue>();
        animate.eventMode = AnimateValue.EventMode.None;
        animate.valueType = AnimateValue.ValueType.Material;
        animate.rendererType = type;
        animate.normalMaterialValue = new Material((Shader)null) { color = Color.black };
        animate.hoverMaterialValue = new Material((Shader)null) { color = Color.yellow };
        if (type == AnimateValue.RendererType.Renderer3D) animate.renderer3D = go.AddComponent<MeshRenderer>();
        else animate.rendererUI = go.AddComponent<ColoredRect>();
        go.SetActive(true);
        Material Shown() => type == AnimateValue.RendererType.Renderer3D ? animate.renderer3D.material : animate.rendererUI.material;
        Color start = Shown().color;
        animate.HoverEnter();
        // 15 frames at 1/60 s make 0.25 s. The colour must be within 0.01 of the EaseOutQuintic
        // value at 0.25 between the start colour and yellow.
        Frames(15);
        Color expected = Color.Lerp(start, Color.yellow, EaseFunctions.EaseOutQuintic(0.25f));
        Color shown = Shown().color;
        Assert.True(Mathf.Abs(expected.r - shown.r) + Mathf.Abs(expected.g - shown.g) + Mathf.Abs(expected.b - shown.b) < 0.01f, $"{shown} for {expected}");
        // The shared default UI material must stay white, so the animation must change a material
        // of its own.
        Assert.Equal(Color.white, UnityEngine.UI.Graphic.defaultGraphicMaterial.color);
    }

    [Fact]
    public void SelectionGroupKeepsOneButtonSelected()
    {
        var tabs = new GameObject("Tabs");
        tabs.SetActive(false);
        var buttons = new TransformButton[3];
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i] = Make("Tab " + i, tabs.transform, Vector3.zero).AddComponent<TransformButton>();
            buttons[i].mode = TransformButton.Mode.Scale;
            buttons[i].changeColor = false;
            Events(buttons[i]);
        }
        var group = tabs.AddComponent<TransformButtonSelectionGroup>();
        group.initialSelection = true;
        group.initialSelectedButton = 1;
        group.OnButtonSelected = new UnityEvent();
        int selections = 0;
        // Only the two changes of selection, to 2 and then to 0, may fire the event. Neither the
        // initial selection nor clicking the selected tab again counts.
        group.OnButtonSelected.AddListener(() => selections++);
        tabs.SetActive(true);
        // The selected button must be the only one held clicking and ignoring pointer events.
        void AssertSelected(int selected)
        {
            Assert.Equal(selected, group.selectedButton);
            for (int i = 0; i < buttons.Length; i++)
            {
                Assert.Equal(i == selected, buttons[i].Clicking);
                Assert.Equal(i == selected, buttons[i].ignorePointerEvents);
            }
        }
        AssertSelected(1);
        Click(buttons[2]);
        AssertSelected(2);
        Click(buttons[2]);
        AssertSelected(2);
        Click(buttons[0]);
        AssertSelected(0);
        Assert.Equal(2, selections);
    }
}
