/*
 * Runs the player's pause menu and its settings screens. The first menu press opens the menu at
 * level 1, frees and shows the cursor, and adds one to the look and interaction lock counters.
 * Each later press goes back one level, and the counters and cursor are released when the level
 * reaches 0. While the menu is open, Update eases the menu strip, the title and the options panel
 * toward targets set by the current levels, and hides everything once back at level 0 near x 0. UI
 * callbacks here also set sensitivities, switch cameras, quit, load scenes and run interactive key
 * rebinding.
 */
using UnityEngine;
using static RebindButton;
using static UnityEngine.Resources;
using static UnityEngine.SceneManagement.SceneManager;
using static UnityEngine.UI.Slider;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Samples.RebindUI;
using static UnityEngine.InputSystem.InputActionRebindingExtensions;

public class MenuController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake from components on this GameObject; used by all the menu methods.
    /// </summary>
    InputManager inputManager;
    PlayerInteract playerInteract;
    PlayerMovement playerMovement;
    PlayerLook playerLook;

    /// <summary>
    /// Update animates only while this is true; MenuPressed sets it and Update clears it when the
    /// menu has slid shut.
    /// </summary>
    bool active;

    public GameObject menu;
    public RectTransform menuMove;
    public RectTransform optionsSubMenus;
    public RectTransform title;
    /// <summary>
    /// The title's target x is titleOutPosition at level 0 and titleInPosition at any other level.
    /// </summary>
    public float titleOutPosition;
    public float titleInPosition;

    // Main menu (0 = closed, 1 = main, 2 = submenu, etc)
    int subMenu = 0;
    // Options menu (0 = main, 1 = graphics, 2 = camera, 3 = options, etc)
    int optionsSubMenu = 0;
    [Space(10)]
    public float menuLength;
    public float subMenuHeight;
    /// <summary>
    /// Lerp factor per second; e.g. 10 at 0.016 s per frame moves 16% of the remaining distance
    /// each frame, so motion slows as it nears the target.
    /// </summary>
    public float menuMoveSpeed;

    // 3rd person camera and first person camera (temporary)

    // 3rd person
    [Space(50)]

    // 3rd
    public PlayerLook thirdPerson;
    // 1st
    public PlayerLook firstPerson;

    /// <summary>
    /// The other view is disabled first, so only one PlayerLook is left enabled afterwards.
    /// </summary>
    public void SwitchToFirstPerson()
    {
        thirdPerson.enabled = false;
        firstPerson.enabled = true;
    }
    public void SwitchToThirdPerson() 
    {
        firstPerson.enabled = false;
        thirdPerson.enabled = true;
    }

    /// <summary>
    /// playerLook comes from PlayerInteract and playerMovement from playerLook, so this order
    /// matters and both components must be on this GameObject.
    /// </summary>
    private void Awake()
    {
        playerInteract = GetComponent<PlayerInteract>();
        inputManager = GetComponent<InputManager>();
        playerLook = GetComponent<PlayerInteract>().playerLook;
        playerMovement = playerLook.playerMovement;
    }
    private void OnEnable()
    {
        inputManager.MenuPressed += MenuPressed;
    }
    private void OnDisable()
    {
        // Unsubscribing keeps a disabled controller from reacting to menu presses.
        inputManager.MenuPressed -= MenuPressed;
    }

    private void Update()
    {
        if (active) // if menu is active (true)
        {
            // Move menu to index point
            Vector2 pos = menuMove.localPosition;
            // pos was read before this assignment, so the close check below uses last frame's x.
            menuMove.localPosition = new Vector2(
                Mathf.Lerp(pos.x, subMenu * menuLength, menuMoveSpeed * Time.deltaTime), pos.y);
            title.localPosition = new Vector2(
                Mathf.Lerp(title.localPosition.x, subMenu == 0 ? titleOutPosition : titleInPosition,
                menuMoveSpeed * Time.deltaTime), title.localPosition.y);

            // Move to options sub menu
            optionsSubMenus.localPosition = new Vector2(optionsSubMenus.localPosition.x,
                Mathf.Lerp(optionsSubMenus.localPosition.y, optionsSubMenu * subMenuHeight,
                menuMoveSpeed * Time.deltaTime));

            // Set sub menu to 0 and deactivate menu if menu pos is close to 0 and sub menu is back to main menu
            if (subMenu == 0 && Mathf.Abs(pos.x) < 0.01f)
            {
                // Reached once level 0 has slid to within 0.01 of x 0; the menu is hidden where it
                // stands rather than snapped to 0.
                active = false;
                menu.SetActive(false);
                title.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// From level 2, two presses give 1 and then 0, and only the step to 0 releases the locks; the
    /// menu stays visible until Update finishes sliding it back.
    /// </summary>
    public void MenuPressed()
    {
        if (subMenu == 0)
        {
            active = true;
            menu.SetActive(true);
            title.gameObject.SetActive(true);
            subMenu = 1;
            // These counters go up once per opening and must come back down exactly once when the
            // level returns to 0.
            playerLook.RotationLockRequests++;
            playerInteract.InteractionLockRequests++;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
        else
        {
            subMenu--;
            if (subMenu == 0)
            {
                playerLook.RotationLockRequests--;
                playerInteract.InteractionLockRequests--;
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
        }
    }

    /// <summary>
    /// Goes one level deeper without touching the locks or cursor, since the menu is already open.
    /// </summary>
    public void IncreaseSubMenu()
    {
        subMenu++;
    }

    /// <summary>
    /// Matches the back step in MenuPressed, including releasing the locks on reaching 0.
    /// </summary>
    public void DecreaseSubMenu()
    {
        subMenu--;
        if (subMenu == 0)
        {
            playerLook.RotationLockRequests--;
            playerInteract.InteractionLockRequests--;
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
    }

    /// <summary>
    /// Forces level 0 and decrements both lock counters once, whatever the current level is.
    /// </summary>
    public void OpenDeathScreenTEMP()
    {
        subMenu = 0;
        playerLook.RotationLockRequests--;
        playerInteract.InteractionLockRequests--;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        // With subMenu now 0 this places the strip at x 0 at once, so the next Update hides the
        // menu if it is active.
        menuMove.localPosition = new Vector2(subMenu * menuLength, menuMove.localPosition.y);
        title.localPosition = new Vector2(titleOutPosition, title.localPosition.y);
        // Uses the first PlayerDeath found in the scene.
        FindObjectOfType<PlayerDeath>().InitiateDeath();
    }

    /// <summary>
    /// Update moves the options panel to y = n * subMenuHeight, e.g. n 2 with height 500 gives
    /// 1000.
    /// </summary>
    public void SetOptionsSubMenu(int n)
    {
        optionsSubMenu = n;
    }

    public void SetLookSensitivity(float value)
    {
        // Scales the slider value, e.g. 100 becomes 0.5.
        playerLook.lookSensitivity = value * 0.005f;
    }

    public void SetZoomSensitivity(float value)
    {
        playerLook.zoomSensitivity = value;
    }

    public void QuitToDesktop()
    {
        Application.Quit();
    }

    /// <summary>
    /// Loads by build index and replaces the current scene.
    /// </summary>
    public static void LoadScene(int scene)
    {
        SceneManager.LoadScene(scene);
    }

    /// <summary>
    /// Maps the enum to one Player action; an unknown value throws before any input is disabled.
    /// </summary>
    public void RemapInput(InputBindings binding, Action<string> callback)
    {
        InputAction action;
        switch (binding)
        {
            case InputBindings.Movement:
                action = inputManager.controls.Player.Movement;
                break;
            case InputBindings.Jump:
                action = inputManager.controls.Player.Jump;
                break;
            case InputBindings.Sprint:
                action = inputManager.controls.Player.Sprint;
                break;
            case InputBindings.PrimaryAction:
                action = inputManager.controls.Player.PrimaryAction;
                break;
            case InputBindings.SecondaryAction:
                action = inputManager.controls.Player.SecondaryAction;
                break;
            case InputBindings.PrimaryInteract:
                action = inputManager.controls.Player.PrimaryInteract;
                break;
            case InputBindings.SecondaryInteract:
                action = inputManager.controls.Player.SecondaryInteract;
                break;
            case InputBindings.ScrollAction:
                action = inputManager.controls.Player.ScrollAction;
                break;
            default:
                throw new Exception("No input binding selected for RemapInput.");
        }
        // Inputs stay off until the rebind completes or is canceled; both handlers turn them back
        // on.
        inputManager.OnDisable(); // disable inputs
        // Escape cannot be chosen as a key and instead cancels; after a match, the operation waits
        // 0.1 s for a better one.
        action.PerformInteractiveRebinding()
            .WithControlsExcluding("/Keyboard/Escape")
            .WithCancelingThrough("/Keyboard/Escape")
            .OnMatchWaitForAnother(0.1f)
            .OnComplete(operation => {
                // The callback gets null on cancel, otherwise the formatted name of the chosen
                // control.
                callback(operation.canceled ?
                null : InputManager.FormatKeybindString(operation.selectedControl.name)); // callback to set input

                // https://docs.unity3d.com/Packages/com.unity.inputsystem@1.1/manual/Actions.html#an-action-having-more-than-one-control-binding

                var path = operation.selectedControl?.path;


                // Disposed here because each handler owns the operation once it ends.
                operation.Dispose();
                inputManager.OnEnable(); // reenable inputs
                print("REBOUND KEY TO " + path);
            })
            .OnCancel(operation => { callback(null); operation.Dispose(); inputManager.OnEnable(); })
            .Start();
    }

    /// <summary>
    /// Reports only the first control bound to each action; an action with no resolved controls
    /// makes controls[0] throw.
    /// </summary>
    public string GetInputKeybind(InputBindings binding)
    {
        switch (binding)
        {
            case InputBindings.Movement:
                return InputManager.FormatKeybindString(inputManager.controls.Player.Movement.controls[0].name);
            case InputBindings.Jump:
                return InputManager.FormatKeybindString(inputManager.controls.Player.Jump.controls[0].name);
            case InputBindings.Sprint:
                return InputManager.FormatKeybindString(inputManager.controls.Player.Sprint.controls[0].name);
            case InputBindings.PrimaryAction:
                return InputManager.FormatKeybindString(inputManager.controls.Player.PrimaryAction.controls[0].name);
            case InputBindings.SecondaryAction:
                return InputManager.FormatKeybindString(inputManager.controls.Player.SecondaryAction.controls[0].name);
            case InputBindings.PrimaryInteract:
                return InputManager.FormatKeybindString(inputManager.controls.Player.PrimaryInteract.controls[0].name);
            case InputBindings.SecondaryInteract:
                return InputManager.FormatKeybindString(inputManager.controls.Player.SecondaryInteract.controls[0].name);
            case InputBindings.ScrollAction:
                return InputManager.FormatKeybindString(inputManager.controls.Player.ScrollAction.controls[0].name);
            default:
                throw new Exception("No input binding selected for RemapInput.");
        }
    }

    /// <summary>
    /// Only prints 0.
    /// </summary>
    public void RebindTest(RebindActionUI rebindActionUI, RebindingOperation operation)
    {
        print(0);
    }

    public void RebindTest1(RebindActionUI rebindActionUI, string displayString, string deviceLayoutName, string controlPath)
    {
        // Unity's object check also skips an InputManager that has been destroyed.
        if (inputManager)
        {
            // Registers inputManager again as the callback target for all Player actions, then
            // prints the current first PrimaryInteract control.
            inputManager.controls.Player.SetCallbacks(inputManager);
            print(inputManager.controls.Player.PrimaryInteract.controls[0].name);
        }
    }

    
}
