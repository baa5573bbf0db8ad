// Stand-in for Unity's Input System actions (InputAction, CallbackContext, InputActionMap, setup extensions): bindings to control paths, phases and callbacks.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button }

    public class InputAction
    {
        internal readonly List<string> parts = new();
        internal readonly List<InputControl> paths = new();
        Vector2 value;
        bool inProgress;

        public string name { get; }
        public InputActionType type { get; }
        public bool enabled { get; private set; }
        public event Action<CallbackContext> started, performed, canceled;

        public InputAction(string name = null, InputActionType type = default, string binding = null)
        {
            this.name = name;
            this.type = type;
            if (binding != null)
                AddBinding(null, binding);
        }

        internal void AddBinding(string part, string path)
        {
            parts.Add(part);
            paths.Add(InputControl.Get(path));
        }

        public InputControl[] controls => paths.Distinct().ToArray();

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            InputSystem.enabledActions.Add(this);
        }

        public void Disable()
        {
            if (!enabled) return;
            enabled = false;
            InputSystem.enabledActions.Remove(this);
            value = Vector2.zero;
            if (inProgress)
            {
                inProgress = false;
                Fire(canceled, 3);
            }
        }

        public TValue ReadValue<TValue>() where TValue : struct => As<TValue>(value);

        internal static TValue As<TValue>(Vector2 v) => (TValue)(typeof(TValue) == typeof(float) ? v.x : (object)v);

        internal void Update(List<InputControl> pressed)
        {
            if (type == InputActionType.Button)
            {
                if (!inProgress && paths.Any(pressed.Contains))
                {
                    inProgress = true;
                    value = new Vector2(1f, 0f);
                    Fire(started, 1);
                    Fire(performed, 2);
                }
                else if (inProgress && !paths.Any(InputDevices.down.Contains))
                {
                    inProgress = false;
                    value = Vector2.zero;
                    Fire(canceled, 3);
                }
                return;
            }
            Vector2 v = Vector2.zero;
            for (int i = 0; i < paths.Count; i++)
                v += InputDevices.Read(paths[i], parts[i]);
            if (parts[0] != null)
                v = v.normalized;
            if (v == value) return;
            value = v;
            if (v == Vector2.zero)
            {
                inProgress = false;
                Fire(canceled, 3);
                return;
            }
            if (!inProgress)
            {
                inProgress = true;
                Fire(started, 1);
            }
            Fire(performed, 2);
        }

        void Fire(Action<CallbackContext> callbacks, int phase) => callbacks?.Invoke(new CallbackContext(phase, value));

        public struct CallbackContext
        {
            readonly int phase;
            readonly Vector2 value;

            internal CallbackContext(int phase, Vector2 value)
            {
                this.phase = phase;
                this.value = value;
            }

            public bool started => phase == 1;
            public bool canceled => phase == 3;
            public TValue ReadValue<TValue>() where TValue : struct => As<TValue>(value);
            /// <summary>
            /// Any nonzero value counts as pressed in this stub; Unity compares the value's
            /// magnitude with the button press point from the input settings.
            /// </summary>
            public bool ReadValueAsButton() => value != Vector2.zero;
        }
    }

    public class InputActionMap
    {
        internal readonly List<InputAction> actions = new();

        public string name { get; }

        public InputActionMap(string name = null) => this.name = name;

        public void Enable() => actions.ForEach(a => a.Enable());
        public void Disable() => actions.ForEach(a => a.Disable());
    }

    public static class InputActionSetupExtensions
    {
        public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = default, string binding = null)
        {
            var action = new InputAction(name, type, binding);
            map.actions.Add(action);
            return action;
        }

        /// <summary>
        /// The composite name is ignored in this stub, which sums each part's direction and
        /// normalizes the sum when the first binding is a part; Unity builds the named composite
        /// type instead.
        /// </summary>
        public static CompositeSyntax AddCompositeBinding(this InputAction action, string composite) => new CompositeSyntax(action);

        public struct CompositeSyntax
        {
            readonly InputAction action;

            internal CompositeSyntax(InputAction action) => this.action = action;

            public CompositeSyntax With(string name, string binding)
            {
                action.AddBinding(name, binding);
                return this;
            }
        }
    }
}
