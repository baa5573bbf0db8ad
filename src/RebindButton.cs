/*
 * Rebinds one control from a menu button. Pressing it asks MenuController to remap the chosen
 * InputBindings entry and makes the button ignore pointer events until the callback reports a
 * bound input, which then becomes the label.
 */
using UnityEngine;
using TMPro;

public class RebindButton : MonoBehaviour
{
    private TransformButton button;
    public TextMeshProUGUI text;
    public MenuController menuController;
    public InputBindings inputBinding;

  
    private void Start()
    {
        button = GetComponent<TransformButton>();
        button.OnClickDown.AddListener(() => { menuController.RemapInput(inputBinding, OnInputActionBound); });
        button.OnClickDown.AddListener(() => { button.ignorePointerEvents = true; });
        text.text = menuController.GetInputKeybind(inputBinding);
    }

    /// <summary>
    /// A null input leaves both the label and the ignored pointer state unchanged.
    /// </summary>
    private void OnInputActionBound(string input)
    {
        if (input != null)
        {
            text.text = input;
            button.ignorePointerEvents = false;
        }
    }

    public enum InputBindings
    {
        Movement,
        Jump,
        Sprint,
        PrimaryAction,
        SecondaryAction,
        PrimaryInteract,
        SecondaryInteract,
        ScrollAction
    }
}
