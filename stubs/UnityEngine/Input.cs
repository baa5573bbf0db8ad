// Stand-in for Unity's legacy input (UnityEngine.Input, KeyCode): reads the devices of the Input System stand-in.
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public enum KeyCode
    {
        Mouse0 = 323
    }

    public static class Input
    {
        static InputControl Control(KeyCode key) => InputControl.Get(key == KeyCode.Mouse0 ? "leftButton" : key.ToString());

        public static bool GetKeyDown(KeyCode key) => InputSystem.InputSystem.pressed.Contains(Control(key));
        public static bool GetKeyUp(KeyCode key) => InputSystem.InputSystem.released.Contains(Control(key));
    }
}
