/*
 * Drives the game headlessly from text commands. Start fixes the culture and random seed, builds
 * the scene and runs one frame. Each Execute call then turns one line into simulated input and
 * advances fixed 1/60 s frames through Step. Button presses go through the shared changed set,
 * which Step empties, so two changes of one control never land in the same frame. Click replays
 * the pointer event sequence on a named object, Aim steers the mouse until a ray from the screen
 * center hits the target, and Show prints an object's transform and public component members
 * through Describe.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

// Plays Unity's player: builds the scene, runs frames of 1/60 s and feeds the typed commands of the README.
public static class Host
{
    /// <summary>
    /// Controls given a new state since the last frame; Step empties it, and Button reads it to
    /// decide whether a frame must run first.
    /// </summary>
    static readonly HashSet<string> changed = new();

    public static void Start()
    {
        // With the invariant culture set for the thread and as the default, int.Parse in wait and
        // any number formatting behave the same whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        EngineHost.Reset();
        EngineHost.SceneBuilder = Scene.Build;
        // one world for every run (Unity seeds at random), so a typed session plays the same way again
        UnityEngine.Random.InitState(1);
        // The scene is built with index 0 and one frame runs before any command, so the first
        // command already acts on a stepped scene.
        Scene.Build(0);
        Step();
    }

    static void Step()
    {
        // Cleared before the frame, so controls set after this call count toward the next frame.
        changed.Clear();
        EngineHost.Frame(1f / 60f);
    }

    // one command; false when the run should end
    public static bool Execute(string line)
    {
        // Empty entries are dropped, so runs of spaces act as one, and rest rejoins the remaining
        // words with single spaces.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines whose first word starts with # are comments and keep the run
        // going.
        if (words.Length == 0 || words[0].StartsWith("#")) return true;
        string rest = string.Join(" ", words.Skip(1));
        try
        {
            switch (words[0])
            {
                case "quit": return false;
                case "press": case "release": Button(rest, words[0] == "press"); break;
                // A missing number raises IndexOutOfRangeException and a bad one FormatException;
                // both are caught below and reported as an unreadable line.
                case "mouse": InputDevices.SetMouseDelta(new Vector2(Number(words[1]), Number(words[2]))); break;
                case "scroll": InputDevices.SetScroll(new Vector2(0, Number(words[1]))); break;
                // Runs the given number of frames and stops early once the game asks to quit; zero
                // or a negative count runs none.
                case "wait": for (int i = int.Parse(words[1]); i > 0 && !EngineHost.QuitRequested; i--) Step(); break;
                case "click": Click(rest); break;
                // The last word is the value and every word before it is the slider's name, so
                // 'slide Volume Slider 0.5' sets 'Volume Slider' to 0.5. A bare 'slide' makes the
                // range 1..0, which throws ArgumentOutOfRangeException and is reported as
                // unreadable.
                case "slide": Slide(string.Join(" ", words[1..^1]), Number(words[^1])); break;
                case "aim": Aim(rest); break;
                case "show": Show(rest); break;
                default: Console.WriteLine($"unknown command {words[0]}: press, release, mouse, scroll, click, slide, aim, wait, show, quit"); break;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentOutOfRangeException)
        {
            Console.WriteLine($"cannot read '{line.Trim()}'");
        }
        catch (Exception e)
        {
            // Any other failure prints a one-line summary to standard output and the full
            // exception to standard error, and the run carries on.
            Console.WriteLine($"{e.GetType().Name}: {e.Message}");
            Console.Error.WriteLine(e);
        }
        // Returns false once the game itself has requested to quit, which ends the read loop even
        // without a quit command.
        return !EngineHost.QuitRequested;
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    // a second change of a control before a frame runs gets its own frame, so a press and release are both seen
    static void Button(string control, bool down)
    {
        // If this control already changed since the last frame, a frame runs first. With 'press
        // space' then 'release space', one frame sees the key down before the release is applied,
        // so the press is not overwritten unseen.
        if (changed.Contains(control)) Step();
        changed.Add(control);
        InputDevices.SetButton(control, down);
    }

    public static GameObject Find(string name)
    {
        // The dictionary holds the object last made under that name. A destroyed one fails Unity's
        // boolean test and falls through to the hierarchy search.
        if (Scene.objects.TryGetValue(name, out var go) && go) return go;
        // A depth-first search from each root finds objects created at run time. It skips the
        // inactive prefab holder, so templates are never returned.
        foreach (var root in EngineHost.RootObjects)
            if (root != Scene.prefabs && Search(root.transform, name) is Transform t) return t.gameObject;
        return null;
    }

    static Transform Search(Transform t, string name)
    {
        // Preorder: a parent is matched before its children, and earlier children before later
        // ones.
        if (t.name == name) return t;
        for (int i = 0; i < t.childCount; i++)
            if (Search(t.GetChild(i), name) is Transform found) return found;
        return null;
    }

    static GameObject Named(string name)
    {
        var go = Find(name);
        if (!go) Console.WriteLine($"no object named {name}");
        return go;
    }

    // pointer enter, down, up, click and exit, as Unity's EventSystem sends them over a UI object
    static void Click(string name)
    {
        var go = Named(name);
        if (!go) return;
        // Refuses objects that are inactive, either themselves or through an ancestor.
        if (!go.activeInHierarchy)
        {
            Console.WriteLine($"cannot click {name}: it is not shown");
            return;
        }
        // One event object, built without an EventSystem, is shared by all five calls.
        var data = new PointerEventData(null);
        // Enter goes to every handler up the chain, then a frame runs. The left button then goes
        // down and another frame runs, so input polling sees the button held before the down event
        // is sent.
        Send<IPointerEnterHandler>(go, h => h.OnPointerEnter(data), true);
        Step();
        Button("leftButton", true);
        Step();
        // pressed is the object that took the down event, or null when nothing up the chain
        // handles it.
        var pressed = Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
        Button("leftButton", false);
        Step();
        // Up goes to the object that took the down event, or to the clicked object when none did.
        Send<IPointerUpHandler>(pressed ?? go, h => h.OnPointerUp(data));
        // Click is sent only when nothing took the down event or the object that did is also the
        // nearest click handler. A down handler on a child therefore keeps a parent's click from
        // firing.
        if (pressed == null || pressed == Handler<IPointerClickHandler>(go)) Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
        // Exit again reaches every handler up the chain, and a last frame lets the scene react
        // before the next command.
        Send<IPointerExitHandler>(go, h => h.OnPointerExit(data), true);
        Step();
    }

    /// <summary>
    /// Disabled Behaviours are left out. Components that are not Behaviours have no enabled flag
    /// and always count.
    /// </summary>
    static IEnumerable<T> Handlers<T>(GameObject go) =>
        go.GetComponents<Component>().Where(c => c is T && (c as Behaviour)?.enabled != false).Cast<T>();

    /// <summary>
    /// Returns the object itself, or its nearest ancestor, that has an enabled handler of T; null
    /// if there is none.
    /// </summary>
    static GameObject Handler<T>(GameObject go)
    {
        for (var t = go.transform; t != null; t = t.parent)
            if (Handlers<T>(t.gameObject).Any()) return t.gameObject;
        return null;
    }

    // to the nearest object up the hierarchy that handles it (enter and exit: to every one)
    static GameObject Send<T>(GameObject go, Action<T> call, bool all = false)
    {
        GameObject first = null;
        // With all false, the walk stops after the first object that had a handler, once every
        // handler on that object has been called; with all true it goes on to the root. ToList
        // snapshots the handlers, so one that adds or removes components does not break the
        // enumeration.
        for (var t = go.transform; t != null && (all || first == null); t = t.parent)
            foreach (var h in Handlers<T>(t.gameObject).ToList())
            {
                call(h);
                first ??= t.gameObject;
            }
        return first;
    }

    static void Slide(string name, float value)
    {
        var go = Named(name);
        if (!go) return;
        // Only an active object with a Slider is changed; the value goes through the Slider's own
        // setter.
        if (go.GetComponent<Slider>() is Slider s && go.activeInHierarchy) s.value = value;
        else Console.WriteLine($"cannot slide {name}");
    }

    // turns the camera with the mouse until the crosshair's ray hits the object's collider
    static void Aim(string name)
    {
        var go = Named(name);
        if (!go) return;
        // Runs at most 60 frames, one second of game time, and re-reads the camera and look on
        // each pass.
        for (int i = 0; i < 60 && !Hits(go); i++)
        {
            var camera = Camera.main;
            // The first enabled PlayerLook drives the view; a disabled one, such as the
            // first-person camera's, is skipped.
            var look = UnityEngine.Object.FindObjectsOfType<PlayerLook>().FirstOrDefault(l => l.enabled);
            // Without a main camera or an enabled PlayerLook, the loop gives up and the target is
            // reported as not hit.
            if (!camera || !look) break;
            var collider = go.GetComponent<Collider>() ?? go.GetComponentInChildren<Collider>();
            // Aims at the collider's bounds center, so an object whose pivot lies off its shape is
            // still hit; without a collider the pivot is used.
            var target = collider ? collider.bounds.center : go.transform.position;
            // measured from the angles PlayerLook turns toward, as the camera may still be easing back to them
            Vector3 to = (target - camera.transform.position).normalized;
            // Reads the private fields x and y of the PlayerLook through reflection.
            float Angle(string axis) => (float)typeof(PlayerLook).GetField(axis, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(look);
            // DeltaAngle gives the shortest signed turn, in -180..180: from 350 to 10 it is 20,
            // not -340.
            float yaw = Mathf.DeltaAngle(Angle("x"), Yaw(to)), pitch = Mathf.DeltaAngle(Angle("y"), Pitch(to));
            // Divides by lookSensitivity and negates the pitch; a 30 degree yaw gap at sensitivity
            // 0.5 sends a mouse delta of 60.
            InputDevices.SetMouseDelta(new Vector2(yaw, -pitch) / look.lookSensitivity);
            Step();
        }
        // The delta goes back to zero and one frame runs before the final hit test, which then
        // reports what the camera sees once aiming stops.
        InputDevices.SetMouseDelta(Vector2.zero);
        Step();
        // On a miss, names the collider the last ray struck, which Hits leaves in hit.
        Console.WriteLine(Hits(go) ? $"aimed at {name}" : $"cannot aim at {name}" + (hit.collider ? $" ({hit.collider.name} is in the way)" : ""));
    }

    /// <summary>
    /// Heading around Y: 0 along +z and 90 along +x.
    /// </summary>
    static float Yaw(Vector3 v) => Mathf.Atan2(v.x, v.z) * Mathf.Rad2Deg;
    /// <summary>
    /// Negated arcsine of the height: a direction 30 degrees above level (y = 0.5) gives -30, so
    /// looking up is a negative pitch. The clamp keeps rounding from pushing y past ±1.
    /// </summary>
    static float Pitch(Vector3 v) => -Mathf.Asin(Mathf.Clamp(v.y, -1, 1)) * Mathf.Rad2Deg;

    /// <summary>
    /// Result of the last raycast, shared by Hits and the message in Aim; Hits resets it to default
    /// before each cast.
    /// </summary>
    static RaycastHit hit;

    static bool Hits(GameObject go)
    {
        var camera = Camera.main;
        hit = default;
        // Casts through the screen center, where the crosshair is, up to 1000 m, against the
        // layers in PlayerInteract's mask.
        if (!camera || !Physics.Raycast(camera.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f)), out hit, 1000f, PlayerInteract.raycastLayerMask))
            return false;
        // An object with its own collider must be hit exactly; otherwise a hit on any collider
        // below it in the hierarchy counts.
        if (go.GetComponent<Collider>()) return hit.collider.transform == go.transform;
        for (var t = hit.collider.transform; t != null; t = t.parent)
            if (t == go.transform) return true;
        return false;
    }

    static void Show(string name)
    {
        // Time and cursor state print even when the name is empty or not found.
        Console.WriteLine($"time={Format(Time.time)} timeScale={Format(Time.timeScale)} cursor={Cursor.lockState} visible={Cursor.visible}");
        var go = Named(name);
        if (!go) return;
        var t = go.transform;
        Console.WriteLine($"{go.name} active={go.activeInHierarchy} position={Format(t.position)} rotation={Format(t.eulerAngles)} parent={(t.parent ? t.parent.name : "none")} children={t.childCount}");
        for (int i = 0; i < t.childCount; i++)
            Console.WriteLine("  " + t.GetChild(i).name);
        foreach (var c in go.GetComponents<Component>())
        {
            var type = c.GetType();
            // FlattenHierarchy adds public static members of base classes; instance members of
            // base classes come in either way.
            foreach (var m in type.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy))
            {
                object value;
                try
                {
                    // Fields are read directly, and static ones with a null target. Write-only and
                    // indexed properties are skipped, as are properties with a shared counterpart.
                    if (m is FieldInfo f) value = f.GetValue(f.IsStatic ? null : c);
                    // the renderer's own material copy or the filter's mesh copy would be made by reading them: show the shared ones
                    else if (m is PropertyInfo p && p.CanRead && p.GetIndexParameters().Length == 0 && type.GetProperty("shared" + char.ToUpper(p.Name[0]) + p.Name[1..]) == null)
                        value = p.GetValue(p.GetMethod.IsStatic ? null : c);
                    else continue;
                }
                catch { continue; }
                // Members whose getter threw were skipped by the catch above.
                Console.WriteLine($"{type.Name}.{m.Name} = {Describe(value)}");
            }
        }
    }

    /// <summary>
    /// At most three decimals, with trailing zeros cut: 1.23456 prints 1.235 and 2 prints 2.
    /// </summary>
    static string Format(float f) => f.ToString("0.###", CultureInfo.InvariantCulture);
    /// <summary>
    /// Vectors always show two decimals per axis.
    /// </summary>
    static string Format(Vector3 v) => $"({v.x:F2}, {v.y:F2}, {v.z:F2})";

    /// <summary>
    /// Order matters: Mesh is tested before the general UnityEngine.Object case. A destroyed Unity
    /// object prints null through its boolean test, and newlines are escaped so each member stays
    /// on one output line.
    /// </summary>
    static string Describe(object value) => value switch
    {
        null => "null",
        Mesh m => m ? $"{m.name} ({m.vertexCount} vertices, {m.triangles.Length / 3} triangles)" : "null",
        UnityEngine.Object o => o ? o.name : "null",
        string s => s.Replace("\n", "\\n"),
        float f => Format(f),
        Vector3 v => Format(v),
        Delegate d => $"{d.GetInvocationList().Length} listener(s)",
        ICollection c => $"count {c.Count}",
        _ => value.ToString().Replace("\n", "\\n"),
    };
}
