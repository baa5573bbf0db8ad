// Stand-in for Unity's Input System interactive rebinding (InputActionRebindingExtensions) and the RebindActionUI sample's type.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1) =>
            new RebindingOperation(action, Math.Max(bindingIndex, 0));

        public sealed class RebindingOperation : IDisposable
        {
            readonly int bindingIndex;
            readonly List<string> excluded = new();
            string cancelPath;
            Action<RebindingOperation> onComplete, onCancel;
            List<InputControl> held;

            internal RebindingOperation(InputAction action, int bindingIndex)
            {
                this.action = action;
                this.bindingIndex = bindingIndex;
            }

            public InputAction action { get; }
            public InputControl selectedControl { get; private set; }
            public bool canceled { get; private set; }

            public RebindingOperation WithControlsExcluding(string path)
            {
                excluded.Add(path);
                return this;
            }
            public RebindingOperation WithCancelingThrough(string path)
            {
                cancelPath = path;
                return this;
            }
            /// <summary>
            /// The wait time is ignored in this stub, so the first press completes the rebind at
            /// once; Unity waits that long for a better-matching control.
            /// </summary>
            public RebindingOperation OnMatchWaitForAnother(float seconds) => this;
            public RebindingOperation OnComplete(Action<RebindingOperation> callback)
            {
                onComplete = callback;
                return this;
            }

            public RebindingOperation OnCancel(Action<RebindingOperation> callback)
            {
                onCancel = callback;
                return this;
            }

            public RebindingOperation Start()
            {
                canceled = false;
                selectedControl = null;
                held = new List<InputControl>(InputDevices.down);
                InputSystem.rebinds.Remove(this);
                InputSystem.rebinds.Add(this);
                return this;
            }

            public void Dispose() => InputSystem.rebinds.Remove(this);

            // The first fresh press ends the operation: the canceling control cancels it (binding kept), any other binds it.
            internal InputControl Take(List<InputControl> pressed)
            {
                held.RemoveAll(c => !InputDevices.down.Contains(c));
                foreach (var control in pressed)
                {
                    if (held.Contains(control)) continue;
                    if (cancelPath != null && control.Matches(cancelPath))
                    {
                        canceled = true;
                        InputSystem.rebinds.Remove(this);
                        onCancel?.Invoke(this);
                        return control;
                    }
                    if (excluded.Exists(control.Matches)) continue;
                    selectedControl = control;
                    // This replaces the bound control outright; Unity instead applies the choice
                    // as an override path on the binding and keeps the original path.
                    action.paths[bindingIndex] = control;
                    InputSystem.rebinds.Remove(this);
                    onComplete?.Invoke(this);
                    return control;
                }
                return null;
            }
        }
    }
}

namespace UnityEngine.InputSystem.Samples.RebindUI
{
    /// <summary>
    /// This class is empty in the stub, unlike the Input System sample's RebindActionUI, which
    /// drives a rebind from its UI.
    /// </summary>
    public class RebindActionUI : MonoBehaviour
    {
    }
}
