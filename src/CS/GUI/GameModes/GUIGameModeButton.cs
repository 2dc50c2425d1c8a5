/*
 * Menu entry button for one game mode. SetData fills the icon, highlighted icon and name, and
 * stores the action to run when the entry is chosen. A click switches the icon to its selected
 * state and runs that action. Gaining UI selection, as with a controller, runs the action and
 * plays the Highlighted animation. DeselectButton restores the plain icon and plays Normal.
 */
namespace CS.GUI.GameModes
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;

    public class GUIGameModeButton : MonoBehaviour, ISelectHandler
    {
        [SerializeField]
        private Button button;
        [SerializeField]
        private Image image;
        [SerializeField]
        private SelectedDeselectedSpriteSwitcher iconSwitcher;
        [SerializeField]
        private AutoLocalizedText gameModeName;

        /// <summary>
        /// Set by SetData; until then it is null, which the null-conditional calls tolerate.
        /// </summary>
        public Action Selected;

        private void Awake()
        {
            if (button != null)
            {
                button.onClick.AddListener(() => ShowGameViewAction());
            }
        }

        public void SetData(Sprite icon, Sprite iconHighlight, string locID, Action onSelect)
        {
            // The plain icon serves both as the displayed sprite and as the deselected state.
            iconSwitcher.deselectedSprite = image.sprite = icon;
            iconSwitcher.selectedSprite = iconHighlight;
            gameModeName.text = locID;
            Selected = onSelect;
        }

        public void ShowGameViewAction(bool invokeSelection = true)
        {
            SelectButton();
            // Passing false only updates the icon, without running the selection action.
            if (invokeSelection)
            {
                Selected?.Invoke();
            }
        }

        public void SelectButton()
        {
            iconSwitcher.Select();
        }

        public void DeselectButton()
        {
            iconSwitcher.Deselect();

            // Restarts the Normal state on animator layer 0 from time 0.
            button.animator.Play("Normal", 0, 0f);
        }

        public void OnSelect(BaseEventData eventData)
        {
            Selected?.Invoke();

            button.animator.Play("Highlighted", 0, 0f);
        }

        void OnDestroy()
        {
            button.onClick.RemoveAllListeners();
        }
    }
}
