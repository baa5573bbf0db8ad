/*
 * The player's input actions, as Unity's Input System would generate them from an input actions
 * asset, but building the one action map "Player" in code. SetCallbacks hooks one IPlayerActions
 * instance to every action's started, performed and canceled, unhooking the previous one first.
 */
using System;
using UnityEngine.InputSystem;

public class PlayerControls
{
    /// <summary>
    /// The one map holding every action, so Enable and Disable switch all of them together.
    /// </summary>
    private readonly InputActionMap m_Player = new InputActionMap("Player");
    private readonly InputAction m_Player_Movement;
    private readonly InputAction m_Player_MouseDelta;
    private readonly InputAction m_Player_PrimaryInteract;
    private readonly InputAction m_Player_SecondaryInteract;
    private readonly InputAction m_Player_Jump;
    private readonly InputAction m_Player_Sprint;
    private readonly InputAction m_Player_ScrollDelta;
    private readonly InputAction m_Player_ScrollAction;
    private readonly InputAction m_Player_PrimaryAction;
    private readonly InputAction m_Player_SecondaryAction;
    private readonly InputAction m_Player_Menu;
    private readonly InputAction m_Player_CursorPosition;
    /// <summary>
    /// The last instance given to SetCallbacks, kept so its handlers can be removed before another
    /// is hooked.
    /// </summary>
    private IPlayerActions m_PlayerActionsCallbackInterface;

    public PlayerControls()
    {
        // Movement reads a Vector2 built from four keys: W and S for up and down, A and D for left
        // and right.
        m_Player_Movement = m_Player.AddAction("Movement", InputActionType.Value);
        m_Player_Movement.AddCompositeBinding("2DVector")
            .With("Up", "<Keyboard>/w")
            .With("Down", "<Keyboard>/s")
            .With("Left", "<Keyboard>/a")
            .With("Right", "<Keyboard>/d");
        // Value actions report continuous data; the Button actions below report presses.
        m_Player_MouseDelta = m_Player.AddAction("MouseDelta", InputActionType.Value, "<Mouse>/delta");
        m_Player_PrimaryInteract = m_Player.AddAction("PrimaryInteract", InputActionType.Button, "<Keyboard>/e");
        m_Player_SecondaryInteract = m_Player.AddAction("SecondaryInteract", InputActionType.Button, "<Keyboard>/r");
        m_Player_Jump = m_Player.AddAction("Jump", InputActionType.Button, "<Keyboard>/space");
        m_Player_Sprint = m_Player.AddAction("Sprint", InputActionType.Button, "<Keyboard>/leftShift");
        m_Player_ScrollDelta = m_Player.AddAction("ScrollDelta", InputActionType.Value, "<Mouse>/scroll");
        m_Player_ScrollAction = m_Player.AddAction("ScrollAction", InputActionType.Button, "<Mouse>/middleButton");
        m_Player_PrimaryAction = m_Player.AddAction("PrimaryAction", InputActionType.Button, "<Mouse>/leftButton");
        m_Player_SecondaryAction = m_Player.AddAction("SecondaryAction", InputActionType.Button, "<Mouse>/rightButton");
        m_Player_Menu = m_Player.AddAction("Menu", InputActionType.Button, "<Keyboard>/escape");
        m_Player_CursorPosition = m_Player.AddAction("CursorPosition", InputActionType.Value, "<Mouse>/position");
    }

    /// <summary>
    /// No action fires callbacks until the map is enabled.
    /// </summary>
    public void Enable()
    {
        m_Player.Enable();
    }

    public void Disable()
    {
        m_Player.Disable();
    }

    /// <summary>
    /// Each read makes a new struct, but it holds only a reference to this object, so every copy
    /// sees the same actions and callback field.
    /// </summary>
    public PlayerActions Player => new PlayerActions(this);

    public struct PlayerActions
    {
        private readonly PlayerControls m_Wrapper;
        public PlayerActions(PlayerControls wrapper) { m_Wrapper = wrapper; }
        public InputAction Movement => m_Wrapper.m_Player_Movement;
        public InputAction MouseDelta => m_Wrapper.m_Player_MouseDelta;
        public InputAction PrimaryInteract => m_Wrapper.m_Player_PrimaryInteract;
        public InputAction SecondaryInteract => m_Wrapper.m_Player_SecondaryInteract;
        public InputAction Jump => m_Wrapper.m_Player_Jump;
        public InputAction Sprint => m_Wrapper.m_Player_Sprint;
        public InputAction ScrollDelta => m_Wrapper.m_Player_ScrollDelta;
        public InputAction ScrollAction => m_Wrapper.m_Player_ScrollAction;
        public InputAction PrimaryAction => m_Wrapper.m_Player_PrimaryAction;
        public InputAction SecondaryAction => m_Wrapper.m_Player_SecondaryAction;
        public InputAction Menu => m_Wrapper.m_Player_Menu;
        public InputAction CursorPosition => m_Wrapper.m_Player_CursorPosition;

        public void SetCallbacks(IPlayerActions instance)
        {
            // Passing the same instance again unhooks it and hooks it once more, so handlers are
            // never doubled; passing null only unhooks.
            if (m_Wrapper.m_PlayerActionsCallbackInterface != null)
            {
                Hook(m_Wrapper.m_PlayerActionsCallbackInterface, false);
            }
            m_Wrapper.m_PlayerActionsCallbackInterface = instance;
            if (instance != null)
            {
                Hook(instance, true);
            }
        }

        private void Hook(IPlayerActions instance, bool add)
        {
            // This array and the next are parallel: index i of actions gets index i of methods, so
            // a new action must go in both at the same place.
            InputAction[] actions = { Movement, MouseDelta, PrimaryInteract, SecondaryInteract, Jump, Sprint, ScrollDelta, ScrollAction, PrimaryAction, SecondaryAction, Menu, CursorPosition };
            // The method groups make new delegates each call; removal still works because
            // delegates compare equal when target and method match.
            Action<InputAction.CallbackContext>[] methods = { instance.OnMovement, instance.OnMouseDelta, instance.OnPrimaryInteract, instance.OnSecondaryInteract, instance.OnJump, instance.OnSprint, instance.OnScrollDelta, instance.OnScrollAction, instance.OnPrimaryAction, instance.OnSecondaryAction, instance.OnMenu, instance.OnCursorPosition };
            for (int i = 0; i < actions.Length; i++)
            {
                if (add)
                {
                    // One handler receives all three phases and can tell them apart by the
                    // context's phase.
                    actions[i].started += methods[i];
                    actions[i].performed += methods[i];
                    actions[i].canceled += methods[i];
                }
                else
                {
                    actions[i].started -= methods[i];
                    actions[i].performed -= methods[i];
                    actions[i].canceled -= methods[i];
                }
            }
        }
    }

    public interface IPlayerActions
    {
        void OnMovement(InputAction.CallbackContext context);
        void OnMouseDelta(InputAction.CallbackContext context);
        void OnPrimaryInteract(InputAction.CallbackContext context);
        void OnSecondaryInteract(InputAction.CallbackContext context);
        void OnJump(InputAction.CallbackContext context);
        void OnSprint(InputAction.CallbackContext context);
        void OnScrollDelta(InputAction.CallbackContext context);
        void OnScrollAction(InputAction.CallbackContext context);
        void OnPrimaryAction(InputAction.CallbackContext context);
        void OnSecondaryAction(InputAction.CallbackContext context);
        void OnMenu(InputAction.CallbackContext context);
        void OnCursorPosition(InputAction.CallbackContext context);
    }
}
