// Stand-in for Unity's Input System devices and update (UnityEngine.InputSystem): keyboard and mouse set by the host, delivered to enabled actions once a frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        internal static readonly List<InputAction> enabledActions = new();
        internal static readonly List<InputActionRebindingExtensions.RebindingOperation> rebinds = new();
        internal static List<InputControl> pressed = new(), released = new();
        static List<InputControl> lastDown = new();

        /// <summary>
        /// Unity's Input System updates actions on its own each frame; this stub delivers input
        /// only when ProcessFrame is called.
        /// </summary>
        internal static void ProcessFrame()
        {
            var down = InputDevices.down;
            pressed = down.Except(lastDown).ToList();
            released = lastDown.Except(down).ToList();
            lastDown = down.ToList();
            var fresh = pressed.ToList();
            foreach (var operation in rebinds.ToArray())
                fresh.Remove(operation.Take(pressed));
            foreach (var action in enabledActions.ToArray())
                if (action.enabled)
                    action.Update(fresh);
        }

        internal static void ResetState()
        {
            enabledActions.Clear();
            rebinds.Clear();
            pressed.Clear();
            released.Clear();
            lastDown.Clear();
            InputDevices.down.Clear();
            InputDevices.delta = InputDevices.scroll = InputDevices.MousePosition = Vector2.zero;
        }
    }

    public static class InputDevices
    {
        internal static readonly List<InputControl> down = new();
        internal static Vector2 delta, scroll;
        public static Vector2 MousePosition { get; internal set; }

        public static void SetButton(string controlName, bool down)
        {
            var control = InputControl.Get(controlName);
            InputDevices.down.Remove(control);
            if (down)
                InputDevices.down.Add(control);
        }
        public static void SetMouseDelta(Vector2 value) => delta = value;
        public static void SetScroll(Vector2 value) => scroll = value;
        public static void SetMousePosition(Vector2 value) => MousePosition = value;

        internal static Vector2 Read(InputControl control, string part)
        {
            float b = down.Contains(control) ? 1f : 0f;
            switch (part?.ToLowerInvariant())
            {
                case "up": return new Vector2(0f, b);
                case "down": return new Vector2(0f, -b);
                case "left": return new Vector2(-b, 0f);
                case "right": return new Vector2(b, 0f);
            }
            switch (control.name)
            {
                case "delta": return delta;
                case "scroll": return scroll;
                case "position": return MousePosition;
                default: return new Vector2(b, 0f);
            }
        }
    }

    public class InputControl
    {
        /// <summary>
        /// Controls are keyed by the last path segment alone, so "&lt;Keyboard&gt;/a" and "a" give
        /// the same control; Unity's Input System resolves the full path against the devices
        /// present.
        /// </summary>
        static readonly Dictionary<string, InputControl> all = new(StringComparer.OrdinalIgnoreCase);
        static readonly string[] mouse = { "leftButton", "rightButton", "middleButton", "forwardButton", "backButton", "delta", "scroll", "position" };

        public string name { get; }
        public string path { get; }

        InputControl(string name)
        {
            this.name = name;
            path = (mouse.Contains(name, StringComparer.OrdinalIgnoreCase) ? "/Mouse/" : "/Keyboard/") + name;
        }

        internal static InputControl Get(string pathOrName)
        {
            string n = pathOrName.Substring(pathOrName.LastIndexOf('/') + 1);
            if (!all.TryGetValue(n, out var control))
                all[n] = control = new InputControl(n);
            return control;
        }

        internal bool Matches(string otherPath) =>
            string.Equals(otherPath.Replace("<", "").Replace(">", "").TrimStart('/'), path.TrimStart('/'), StringComparison.OrdinalIgnoreCase);

        public override string ToString() => path;
    }
}
