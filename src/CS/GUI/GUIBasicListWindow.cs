/*
 * Builds a menu of buttons cloned from a template under a grid and wires their up/down navigation
 * as a chain. SpawnButton appends each new button and links it to the one before it.
 * CreateSnakeConnection can then join the last button back to the first so navigation wraps, and
 * SelectFirstButton gives the chain focus. The buttons list is the shared state: Clear destroys
 * every entry and empties it. Update closes the window on right click.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CS.GUI
{
    /*
     A basic window that is made up of a list of buttons.  This is
     the style of window that most normal GUI windows are made up
     of.
    */
    public class GUIBasicListWindow : GUIGenericWindow
    {
        [SerializeField]
        protected GUIBasicButton buttonTemplate = null;
        [SerializeField]
        protected Transform grid = null;
        [SerializeField]
        protected List<GUIBasicButton> buttons = null;

        protected virtual void Update()
        {
            if (Game.Input.RightClick.GetButtonDown())
                OnRightClick();
        }

        /// <summary>
        /// Virtual, so a subclass can replace the default of closing the window.
        /// </summary>
        protected virtual void OnRightClick()
        {
            CloseWindow();
        }

        /*
         Clear all the buttons
        */
        public void Clear()
        {
            // Unity defers Destroy until the end of the frame, so these objects may still exist
            // this frame. The list is emptied so later spawns never link to destroyed buttons.
            foreach (GUIBasicButton button in buttons)
            {
                Destroy(button.gameObject);
            }
            buttons.Clear();
        }

        /*
         Spawn a button in the list
        */
        public GUIBasicButton SpawnButton(string label, UnityAction a)
        {
            GUIBasicButton button = Instantiate(buttonTemplate).GetComponent<GUIBasicButton>();
            button.Label = label;
            button.Button.onClick.AddListener(a);
            // Passing false keeps the template's local layout under the grid instead of its world
            // position.
            button.transform.SetParent(grid, false);
            // Navigation is a struct, so the previous button's copy is edited and then assigned
            // back. After spawning A, B and C: A.down is B, B.up is A, B.down is C, and C.up is B.
            // A has no up link and C has no down link.
            if (buttons.Count > 0)
            {
                Navigation newButtonNavigation = new Navigation();
                newButtonNavigation.mode = Navigation.Mode.Explicit;
                GUIBasicButton prevButton = buttons[buttons.Count - 1];
                newButtonNavigation.selectOnUp = prevButton.Button;
                Navigation prevButtonNavigation = prevButton.Button.navigation;
                prevButtonNavigation.mode = Navigation.Mode.Explicit;
                prevButtonNavigation.selectOnDown = button.Button;
                button.Button.navigation = newButtonNavigation;
                prevButton.Button.navigation = prevButtonNavigation;
            }
            else
            {
                // A lone first button gets Mode.None. The next spawn switches it to Explicit and
                // gives it a down link.
                Navigation newButtonNavigation = new Navigation();
                newButtonNavigation.mode = Navigation.Mode.None;
                button.Button.navigation = newButtonNavigation;
            }
            buttons.Add(button);
            return button;
        }

        /// <summary>
        /// Returns false when the list is empty, so the caller knows nothing took focus.
        /// </summary>
        public bool SelectFirstButton()
        {
            if (buttons.Count > 0)
            {
                buttons[0].Button.Select();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Does not change modes; it relies on SpawnButton having made the ends Explicit. A button
        /// spawned afterwards replaces the last button's down link, so call this only after all
        /// spawns.
        /// </summary>
        public void CreateSnakeConnection()
        {
            if (buttons.Count == 0)
                return;
            GUIBasicButton firstButton = buttons[0];
            GUIBasicButton button = buttons[buttons.Count - 1];

            Navigation firstButtonNavigation = firstButton.Button.navigation;
            firstButtonNavigation.selectOnUp = button.Button;
            firstButton.Button.navigation = firstButtonNavigation;

            Navigation buttonNavigation = button.Button.navigation;
            buttonNavigation.selectOnDown = firstButton.Button;
            button.Button.navigation = buttonNavigation;
        }

    }

}
