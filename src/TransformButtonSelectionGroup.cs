/*
 * Keeps one selected TransformButton held in its click state, radio-button style. Awake gathers
 * the buttons, from direct children unless setGroupManually is set, and subscribes to each one's
 * chosen UnityEvent so it calls GetSelectedButton with its index. Selection releases the previous
 * button and re-enables its pointer events, then forces the new one into its click state and
 * blocks its pointer events.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[AddComponentMenu("UI/Custom/Transform Button Selection Group", 0)]
public class TransformButtonSelectionGroup : MonoBehaviour
{
    public TransformButton[] buttons;
    public bool setGroupManually = false;
    public int selectedButton = 0;
    public bool initialSelection = false;
    public int initialSelectedButton = 0;
    public TriggerEvent triggerEvent = TriggerEvent.ClickUp;
    public enum TriggerEvent { Hover, ClickDown, ClickUp }
    public bool setChildButtons = false;

    public UnityEvent OnButtonSelected;

    /// <summary>
    /// Listeners are wired first; the initial selection bypasses GetSelectedButton, so
    /// OnButtonSelected does not fire and child buttons are not touched.
    /// </summary>
    protected void Awake()
    {
        InitializeButtonGroup();
        if (initialSelection)
        {
            buttons[initialSelectedButton].ignorePointerEvents = true;
            buttons[initialSelectedButton].SetClickState(false, true, false);
            selectedButton = initialSelectedButton;
        }
    }
    /// <summary>
    /// Choosing the already-selected index resets that button and immediately reselects it. Only
    /// direct children that have a TransformButton are handled, and only when setChildButtons is
    /// on.
    /// </summary>
    public void GetSelectedButton(int buttonIndex)
    {
        buttons[selectedButton].ignorePointerEvents = false;
        buttons[selectedButton].SetClickState(false, false, false);
        if (setChildButtons)
        {
            for (int i = 0; i < buttons[selectedButton].transform.childCount; i++)
            {
                if (buttons[selectedButton].transform.GetChild(i).TryGetComponent<TransformButton>(out TransformButton child))
                {
                    child.ignorePointerEvents = false;
                    child.SetClickState(false, false, false);
                }
            }
        }
        // With pointer events ignored, the selected button cannot react to hover or click, so it
        // stays held until another button is chosen.
        buttons[buttonIndex].ignorePointerEvents = true;
        buttons[buttonIndex].SetClickState(false, true, false);
        if (setChildButtons)
        {
            for (int i = 0; i < buttons[buttonIndex].transform.childCount; i++)
            {
                if (buttons[buttonIndex].transform.GetChild(i).TryGetComponent<TransformButton>(out TransformButton child))
                {
                    child.ignorePointerEvents = true;
                    child.SetClickState(false, true, false);
                }
            }
        }
        selectedButton = buttonIndex;
        OnButtonSelected.Invoke();
    }
    public void InitializeButtonGroup()
    {
        if (!setGroupManually)
        {
            buttons = new TransformButton[transform.childCount];
            for (int i = 0; i < buttons.Length; i++)
            {
                if (transform.GetChild(i).TryGetComponent(out buttons[i]) == false)
                {
                    // Throws on the first direct child that has no TransformButton, leaving the
                    // array partly filled.
                    throw new Exception("Found child without TransformButton component. All immediate children of a TransformButtonGroup must be a TransformButton.");
                }
            }
        }
        for (int i = 0; i < buttons.Length; i++)
        {
            // Copying i into a fresh local gives each listener its own index; capturing the loop
            // variable would give every listener its final value.
            int buttonIndex = i;
            if (triggerEvent == TriggerEvent.Hover)
            {
                buttons[buttonIndex].OnHoverEnter.AddListener(() => { GetSelectedButton(buttonIndex); });
            }
            else if (triggerEvent == TriggerEvent.ClickDown)
            {
                buttons[buttonIndex].OnClickDown.AddListener(() => { GetSelectedButton(buttonIndex); });
            }
            else if (triggerEvent == TriggerEvent.ClickUp)
            {
                buttons[buttonIndex].OnClickUp.AddListener(() => { GetSelectedButton(buttonIndex); });
            }
        }
    }
}
