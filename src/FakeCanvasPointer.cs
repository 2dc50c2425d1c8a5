/*
 * Drives UI hover, click and scroll events from a supplied screen position instead of the real
 * pointer. Each Update raycasts one GraphicRaycaster and collects the event handlers under that
 * position. It sends enter events to newly hovered handlers, a click or scroll to hovered ones,
 * and exit events to handlers no longer hovered, then keeps this frame's set as the previous one.
 * OnDisable sends exit events for whatever is still hovered. Static helpers turn D-pad, stick or
 * scroll-axis input into a scroll value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using LanleTix;

public class FakeCanvasPointer
{
    public static int counter = 0; // Just for logs/debug
    /// <summary>
    /// Static, so it holds the position from whichever instance called Update last.
    /// </summary>
    public static Vector2 lastPointerPosition = default;
    protected PointerEventData lastPointerEventData = default;

    int id = -1;
    public GraphicRaycaster raycaster;

    public bool CanScroll { get; private set; }

    public FakeCanvasPointer(GraphicRaycaster raycaster)
    {
        this.raycaster = raycaster;

        // Ids count up across all instances: the first pointer gets 1, the second gets 2.
        id = counter + 1;
        counter = id;
    }

    /// <summary>
    /// Handlers hovered in the last completed Update; these are compared with currentHovered to
    /// decide which get enter and exit events.
    /// </summary>
    protected List<IEventSystemHandler> previousHovered = new List<IEventSystemHandler>();
    protected List<IEventSystemHandler> currentHovered = new List<IEventSystemHandler>();

    public void Update(Vector2 position)
    {
        lastPointerPosition = position;
        CanScroll = false;

        lastPointerEventData = new PointerEventData(EventSystem.current)
        {
            button = PointerEventData.InputButton.Left,
            position = position,
        };
        var selectable = new List<RaycastResult>();
        // With no raycaster the method returns after resetting CanScroll and the event data,
        // leaving the hover lists untouched, so no exit events are sent.
        if (raycaster == null) return;

        raycaster.Raycast(lastPointerEventData, selectable);
        foreach (var raycast in selectable)
        {
            if (raycast.gameObject == null) continue;
            // A TutorialBlocker result stops collection, so graphics among the later results
            // receive no events.
            if (raycast.gameObject.CompareTag("TutorialBlocker"))
                break;

            var graphic = raycast.gameObject.GetComponent<Graphic>();
            // The nearest handler on the graphic or its parents is recorded, and Contains keeps
            // one entry per handler when several graphics share it.
            var button = graphic.GetComponentInParent<IEventSystemHandler>();
            if (!currentHovered.Contains(button))
                currentHovered.Add(button);
        }

        foreach (var selection in currentHovered)
        {
            var pointer = selection as IPointerEnterHandler;
            if (pointer == null) continue;

            if (!previousHovered.Contains(selection))
            {
                // For a Button, the TooltipTrigger on the same GameObject is notified before the
                // Button's own enter event.
                if(pointer as Button != null)
                {
                    Button buttonObject = pointer as Button;
                    if (buttonObject == null) return;
                    var pointerTooltip = buttonObject.gameObject.GetComponent<CS.GUI.TooltipTrigger>();
                    if (pointerTooltip != null)
                        pointerTooltip.OnPointerEnter(lastPointerEventData);
                }
                
                pointer.OnPointerEnter(lastPointerEventData);
            }
        }

        foreach (var selection in currentHovered)
        {
            var click = selection as IPointerClickHandler;
            // Only the first click handler gets the click while LeftClick is pressed this frame;
            // the break also skips scroll handling for the remaining handlers.
            if (click != null && Game.Input.LeftClick.GetButtonDown())
            {
                click.OnPointerClick(lastPointerEventData);
                break;
            }

            var scroll = selection as IScrollHandler;
            if (scroll != null)
            {
                float scrollValue = GetScrollInputValue();

                lastPointerEventData.scrollDelta = new Vector2(scrollValue, scrollValue);
                scroll.OnScroll(lastPointerEventData);
            }
        }

        foreach (var selection in previousHovered)
        {
            var pointer = selection as IPointerExitHandler;
            if (pointer == null) continue;

            if (!currentHovered.Contains(selection))
            {
                if(pointer as Button != null)
                {
                    Button buttonObject = pointer as Button;
                    if (buttonObject == null) return;
                    var pointerTooltip = buttonObject.gameObject.GetComponent<CS.GUI.TooltipTrigger>();
                    if (pointerTooltip != null)
                        pointerTooltip.OnPointerExit(lastPointerEventData);
                }
                
                pointer.OnPointerExit(lastPointerEventData);
            }
        }

        // This frame's hovered set becomes the previous set, and current starts empty for the next
        // Update.
        previousHovered.Clear();
        previousHovered.AddRange(currentHovered);
        currentHovered.Clear();

    }

    public void OnDisable()
    {
        // This stays null until Update has run once, so no exit events are sent before then.
        if (lastPointerEventData == null) return;

        foreach (var current in previousHovered)
        {
            if (current.IsNull()) continue;
            var pointer = current as IPointerExitHandler;
            pointer?.OnPointerExit(lastPointerEventData);
        }
        previousHovered.Clear();
        currentHovered.Clear();
    }

    public static void ControlVerticalScroll(Scrollbar scroll, float customScrollValueMultipler = 1, bool controlledWithStick = false, bool controlledWithDPad = true)
    {
        if (scroll.IsNull()) return;
        // A size of 1 means the content fits; returning here also keeps 1 - size from being zero
        // in the division below.
        if (!scroll.isActiveAndEnabled || scroll.size == 1) return;

        float scrollValue = GetScrollInputValue(customScrollValueMultipler, controlledWithStick, controlledWithDPad);

        // Smaller handles move faster: a size of 0.5 gives a factor of 2, so full input moves
        // value by 2 per second. Unscaled time keeps scrolling working when Time.timeScale is 0.
        float scrollValueMultipler = 1 / (1 - scroll.size);
        scroll.value += scrollValue * scrollValueMultipler * Time.unscaledDeltaTime;
    }

    public static float GetScrollInputValue(float customScrollValueMultipler = 1, bool controlledWithStick = false, bool controlledWithDPad = true)
    {
        if (Game.Input.JoystickControl)
        {
            float controlledWithStickValue = 0;
            float controlledWithDPadValue = 0;
            if (controlledWithStick)
            {
                controlledWithStickValue = Game.Input.CameraVertical.GetAxis();
            }
            if (controlledWithDPad)
            {
                bool dPadUpValue = Game.Input.DPadUp.GetButton();
                bool dPadDownValue = Game.Input.DPadDown.GetButton();
                controlledWithDPadValue = (dPadUpValue ? 1 : 0) + (dPadDownValue ? -1 : 0);
            }

            // Stick and D-pad add before clamping: D-pad up gives 1, plus a stick value of 0.6
            // gives 1.6, which is clamped to 1 and then scaled by the multiplier.
            return Mathf.Clamp(controlledWithDPadValue + controlledWithStickValue, -1, 1) * customScrollValueMultipler;
        }
        else
        {
            // Without joystick control only the Scroll axis counts, and the stick and D-pad flags
            // are ignored.
            return Game.Input.Scroll.GetAxis() * customScrollValueMultipler;
        }
    }
}
