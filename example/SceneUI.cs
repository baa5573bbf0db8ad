/*
 * Builds the scene's on-screen UI and the 3D rotation arrows in code, then hands the created
 * objects to components already on named scene objects in Scene.objects. Every element starts in
 * Rect, which makes an object with a RectTransform, sets its local position and size; Text,
 * Button, Slide, Trigger and Arrow build on it or on Scene.Make. Build fills fields of
 * PlayerInteract, PlayerDeath and MenuController with these references and numbers, and hides each
 * panel that should start closed. Build reads the "Player", "World Origin", "Death", "Part
 * Spawner", "Main Camera" and "First Person Camera" entries, so they must exist when it runs.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;
using Mode = TransformButton.Mode;

// The scene's screen-space "Canvas" (crosshair, interaction info, death screen, spawner buttons, menu) and the rotation arrows.
public static class SceneUI
{
    public static void Build()
    {
        var o = Scene.objects;
        var interact = o["Player"].GetComponent<PlayerInteract>();
        var menu = o["Player"].GetComponent<MenuController>();
        // Root of all screen elements; every child below is placed by its offset from this
        // object's local origin.
        var canvas = Rect("Canvas", null, 960, 540, 1920, 1080);

        // The crosshair is a 12 by 12 polygon at the centre, with a 28 by 28 outline ring two
        // units thick as its child.
        interact.crosshair = Rect("Crosshair", canvas, 0, 0, 12, 12, typeof(Polygon));
        Rect("Crosshair Ring", interact.crosshair, 0, 0, 28, 28, typeof(PolygonOutline)).GetComponent<PolygonOutline>().thickness = 2;

        // interaction info: a title box and a detail box, each a background with an outline and texts
        interact.interactionTitleBKG = Rect("Interaction Title", canvas, 0, 0, 0, 90, typeof(ColoredRect));
        interact.interactionTitleOutline = Rect("Interaction Title Outline", interact.interactionTitleBKG, 0, 0, 0, 90, typeof(RectOutline));
        // The RectOutline component is kept apart from its RectTransform so its thickness can be
        // set directly.
        interact.interactionInfoTitleOutline = interact.interactionTitleOutline.GetComponent<RectOutline>();
        interact.interactionTitleText = Text("Interaction Title Text", interact.interactionTitleBKG, "");
        interact.interactionDetailBKG = Rect("Interaction Detail", canvas, 0, 0, 0, 90, typeof(ColoredRect));
        interact.interactionDetailOutline = Rect("Interaction Detail Outline", interact.interactionDetailBKG, 0, 0, 0, 90, typeof(RectOutline));
        interact.interactionInfoDetailOutline = interact.interactionDetailOutline.GetComponent<RectOutline>();
        // The two detail texts sit 100 units left and right of the detail box's centre.
        interact.interactionTextLeft = Text("Interaction Text Left", interact.interactionDetailBKG, "", -100);
        interact.interactionTextRight = Text("Interaction Text Right", interact.interactionDetailBKG, "", 100);
        interact.interactionInfoTitleOutline.thickness = interact.interactionInfoDetailOutline.thickness = 4;
        // Both boxes start hidden, so nothing shows until PlayerInteract enables them.
        interact.interactionTitleBKG.gameObject.SetActive(false);
        interact.interactionDetailBKG.gameObject.SetActive(false);
        interact.interactInfoSpeed = 10;
        interact.interactTitleWidth = interact.interactDetailWidth = 400;
        interact.interactionInfoOffset = new Vector3(250, 60);
        interact.interactionInfoRotateAmount = 10;
        // EaseInOut(0, 0.8, 1, 1) gives a curve that starts at scale 0.8 at time 0 and eases to 1
        // at time 1.
        interact.interactionInfoScaleCurve = AnimationCurve.EaseInOut(0, 0.8f, 1, 1);

        // rotation arrows: 3D, placed in the world relative to the origin while a held part turns
        var arrows = Scene.Make("Rotation Arrows", o["World Origin"].transform).transform;
        // The arrows hang under "World Origin", so they move with it.
        interact.rotationArrows = arrows;
        interact.horizontalArrow = Arrow("Horizontal Arrow", arrows);
        interact.verticalArrow = Arrow("Vertical Arrow", arrows);
        interact.arrowScaleSpeed = 10;
        // Zero scale plus inactive keeps the arrows invisible until enabled; arrowScaleSpeed is
        // the rate PlayerInteract receives for growing them.
        arrows.localScale = Vector3.zero;
        arrows.gameObject.SetActive(false);

        // death screen: its buttons answer through EventTriggers
        var death = o["Death"].GetComponent<PlayerDeath>();
        // A full 1920 by 1080 child of the canvas, so it covers the whole screen when shown.
        var deathCanvas = Rect("Death Canvas", canvas, 0, 0, 1920, 1080, typeof(RectGradient));
        Text("Death Text", deathCanvas, "You Fell", 0, 200);
        // The button gets no OnClickUp listener (onClick is null); the respawn call comes only
        // from the PointerClick entry Trigger adds, and Trigger returns the GameObject stored
        // here.
        death.respawnStationButton = Trigger(Button("Respawn At Station", deathCanvas, 0, 0, null), death.RespawnAtRespawnStation);
        Trigger(Button("Respawn At Start", deathCanvas, 0, -100, null), death.RespawnAtStart);
        death.deathCanvas = deathCanvas.gameObject;
        // The death screen starts hidden.
        deathCanvas.gameObject.SetActive(false);

        // part spawner: one button per public Spawn… method
        var spawner = o["Part Spawner"].GetComponent<SpawnShipParts>();
        var spawnPanel = Rect("Spawner Buttons", canvas, 750, 0, 320, 600);
        float y = 240;
        // Public instance methods declared on SpawnShipParts itself, minus special-name members
        // such as property accessors, and only those taking no parameters; reflection does not
        // promise their order, so the button order follows whatever GetMethods returns.
        foreach (var m in typeof(SpawnShipParts).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
            .Where(m => !m.IsSpecialName && m.GetParameters().Length == 0))
        {
            // "\B([A-Z])" puts a space before every capital not at a word start, so a name like
            // "SpawnSmallPart" becomes "Spawn Small Part"; CreateDelegate binds the method to the
            // spawner and throws if the method does not return void.
            Button(Regex.Replace(m.Name, "\\B([A-Z])", " $1"), spawnPanel, 0, y, (UnityAction)m.CreateDelegate(typeof(UnityAction), spawner), Mode.Position);
            // Buttons step down 70 units from 240: 240, 170, 100 and so on.
            y -= 70;
        }

        // menu: pages side by side in "Menu Move" (x = subMenu * menuLength), option pages stacked in "Options Sub Menus"
        var title = Rect("Title", canvas, -1200, 420, 500, 120, typeof(PolygonGradient));
        Text("Title Text", title, "Paused");
        var menuObject = Rect("Menu", canvas, 0, 0, 1920, 1080);
        // A zero-size container; MenuController moves it to slide between the pages placed inside
        // it.
        var move = Rect("Menu Move", menuObject, 0, 0, 0, 0);
        var main = Rect("Main Page", move, 800, 0, 400, 600);
        Button("Resume", main, 0, 200, menu.DecreaseSubMenu);
        // The Options button scales on hover and click, and its AnimateValue is driven by this
        // button's events with targets 0.5 and 1 at speed 4.
        var optionsButton = Button("Options", main, 0, 100, menu.IncreaseSubMenu, Mode.Scale);
        var animate = optionsButton.gameObject.AddComponent<AnimateValue>();
        animate.eventMode = AnimateValue.EventMode.TransformButton;
        animate.eventButton = optionsButton;
        animate.hoverFloatValue = 0.5f;
        animate.clickFloatValue = 1;
        animate.normalSpeed = animate.hoverSpeed = animate.clickSpeed = 4;
        Button("Main Menu", main, 0, 0, () => MenuController.LoadScene(0));
        Button("Death Screen", main, 0, -100, menu.OpenDeathScreenTEMP);
        Button("Quit", main, 0, -200, menu.QuitToDesktop);

        var options = Rect("Options Page", move, 1600, 0, 1200, 800);
        Button("Back", options, -450, 340, menu.DecreaseSubMenu, Mode.Rotation);
        var tabs = Rect("Option Tabs", options, 0, 340, 600, 80, typeof(TransformButtonSelectionGroup));
        var subMenus = Rect("Options Sub Menus", options, 0, 0, 1000, 600);
        // Select's index i is captured per tab, so tab 0 ("Camera") sits at x = -150 with its page
        // at y = 0, and tab 1 ("Controls") at x = 150 with its page at y = -600.
        var pages = new[] { "Camera", "Controls" }.Select((n, i) =>
        {
            // colour stays off: the group may select a tab before the tab has woken
            Button(n + " Tab", tabs, -150 + 300 * i, 0, () => menu.SetOptionsSubMenu(i), Mode.Scale).changeColor = false;
            return Rect(n + " Options", subMenus, 0, -600 * i, 1000, 600);
        }).ToArray();
        var group = tabs.GetComponent<TransformButtonSelectionGroup>();
        // A fresh UnityEvent so the group has an event to invoke and listeners can be added to it.
        group.OnButtonSelected = new UnityEvent();
        group.initialSelection = true;

        Button("First Person", pages[0], -200, 200, menu.SwitchToFirstPerson);
        Button("Third Person", pages[0], 200, 200, menu.SwitchToThirdPerson);
        // Slide caps both sliders at 20; they start at 10 and 2, placed at y = 100 and y = 0 on
        // the Camera page.
        Slide("Look Sensitivity", pages[0], 100, 10, menu.SetLookSensitivity);
        Slide("Zoom Sensitivity", pages[0], 0, 2, menu.SetZoomSensitivity);

        // One rebind button per enum value, placed at y = 270 - 70 * value: value 0 at 270, value
        // 2 at 130.
        foreach (RebindButton.InputBindings b in Enum.GetValues(typeof(RebindButton.InputBindings)))
        {
            // No click action and an Image graphic: ImageFill mode works on the Image's
            // fillAmount, and RebindButton handles the press itself.
            var button = Button("Rebind " + b, pages[1], 0, 270 - 70 * (int)b, null, Mode.ImageFill, typeof(Image));
            var rebind = button.gameObject.AddComponent<RebindButton>();
            // The true argument also searches inactive children, finding the label Button made.
            rebind.text = button.GetComponentInChildren<TextMeshProUGUI>(true);
            rebind.menuController = menu;
            rebind.inputBinding = b;
        }

        menu.menu = menuObject.gameObject;
        menu.menuMove = move;
        menu.optionsSubMenus = subMenus;
        menu.title = title;
        menu.titleOutPosition = -1200;
        menu.titleInPosition = -700;
        // With menuLength -800, sub menu 0 leaves "Menu Move" at x = 0 so the main page shows at
        // 800, and sub menu 1 moves it to -800 so the options page (at 1600) also shows at 800.
        menu.menuLength = -800;
        // Matches the 600-unit spacing of the option pages, so each SetOptionsSubMenu index lines
        // up one page.
        menu.subMenuHeight = 600;
        menu.menuMoveSpeed = 10;
        // ??= keeps any camera already assigned and fills only empty fields; it tests plain
        // reference null, not Unity's destroyed-object equality.
        menu.thirdPerson ??= o["Main Camera"].GetComponent<PlayerLook>();
        menu.firstPerson ??= o["First Person Camera"].GetComponent<PlayerLook>();
        // The menu and title start hidden.
        menuObject.gameObject.SetActive(false);
        title.gameObject.SetActive(false);
    }

    /// <summary>
    /// RectTransform goes first in the component list passed to Scene.Make, ahead of any graphic or
    /// behaviour types the caller adds.
    /// </summary>
    static RectTransform Rect(string name, Transform parent, float x, float y, float w, float h, params Type[] components)
    {
        var t = Scene.Make(name, parent, components.Prepend(typeof(RectTransform)).ToArray()).GetComponent<RectTransform>();
        t.localPosition = new Vector3(x, y);
        t.sizeDelta = new Vector2(w, h);
        return t;
    }

    /// <summary>
    /// Labels are 300 by 60 and centred on their parent unless x or y is given.
    /// </summary>
    static TextMeshProUGUI Text(string name, Transform parent, string text, float x = 0, float y = 0)
    {
        var t = Rect(name, parent, x, y, 300, 60, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    // A TransformButton on a placeholder graphic with a label; onClick answers its click (pointer up).
    static TransformButton Button(string name, Transform parent, float x, float y, UnityAction onClick, Mode mode = Mode.RectSize, Type graphic = null)
    {
        // Every button is 260 by 60; the graphic defaults to ColoredRect unless a type such as
        // Image is given.
        var r = Rect(name, parent, x, y, 260, 60, graphic ?? typeof(ColoredRect), typeof(TransformButton));
        r.GetComponent<Graphic>().color = new Color(0.16f, 0.14f, 0.22f);
        var b = r.GetComponent<TransformButton>();
        b.mode = mode;
        // hover and click targets per mode: size (px), scale, position (px), rotation (deg), fill
        float hover = new[] { 20, 0.1f, 10, 5, 0.5f }[(int)mode], click = new[] { 40, 0.2f, 20, 10, 1f }[(int)mode];
        b.hoverHorizontal = hover;
        b.clickHorizontal = click;
        // Only RectSize shrinks the vertical change to a quarter: hover 20 wide but 5 tall, click
        // 40 wide but 10 tall.
        b.hoverVertical = mode == Mode.RectSize ? hover / 4 : hover;
        b.clickVertical = mode == Mode.RectSize ? click / 4 : click;
        b.normalMotionSpeed = b.hoverMotionSpeed = b.clickMotionSpeed = 5;
        b.normalColorSpeed = b.hoverColorSpeed = b.clickColorSpeed = 5;
        b.hoverColor = new Color(0.47f, 0.78f, 0.95f);
        b.clickColor = new Color(0.64f, 0.49f, 0.91f);
        // All four events are created here so AddListener below and the button's own invokes have
        // an event to use.
        b.OnHoverEnter = new UnityEvent();
        b.OnHoverExit = new UnityEvent();
        b.OnClickDown = new UnityEvent();
        b.OnClickUp = new UnityEvent();
        if (onClick != null) b.OnClickUp.AddListener(onClick);
        // ImageFill buttons start one fifth filled; this line needs the Image graphic that such
        // callers pass.
        if (mode == Mode.ImageFill) r.GetComponent<Image>().fillAmount = 0.2f;
        Text(name + " Text", r, name);
        return b;
    }

    /// <summary>
    /// Adds a PointerClick entry, which the EventSystem fires on press and release over the same
    /// object; the event data is discarded.
    /// </summary>
    static GameObject Trigger(TransformButton button, UnityAction onClick)
    {
        var trigger = button.gameObject.AddComponent<EventTrigger>();
        var entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
        entry.callback.AddListener(_ => onClick());
        trigger.triggers.Add(entry);
        return button.gameObject;
    }

    static void Slide(string name, Transform parent, float y, float value, UnityAction<float> onChanged)
    {
        var slider = Rect(name, parent, 0, y, 600, 40, typeof(Slider)).GetComponent<Slider>();
        slider.maxValue = 20;
        // The value is set before the listener is added, so the starting value does not call
        // onChanged.
        slider.value = value;
        slider.onValueChanged.AddListener(onChanged);
        // The label is a child of the 600-wide slider, 450 units left of its centre, just past the
        // slider's left end at -300.
        Text(name + " Text", slider.transform, name, -450);
    }

    static Renderer Arrow(string name, Transform parent)
    {
        // The arrow gets a mesh filter and renderer under the arrows root, and a material from
        // Scene.Mat in the hover-click colour used for buttons.
        var renderer = Scene.Make(name, parent, typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        renderer.material = Scene.Mat(name, new Color(0.64f, 0.49f, 0.91f));
        return renderer;
    }
}
