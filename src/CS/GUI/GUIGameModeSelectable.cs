/*
 * A toggleable game-mode tile: clicking its button flips IsSelected, swaps the selected and
 * unselected visuals, and raises Clicked with the tile's recipe package and its new state. Pointer
 * enter/exit and select/deselect both show or hide the hovered border and fade the tooltip canvas
 * group in or out. Under joystick control, hovering also moves the EventSystem selection onto the
 * tile, so mouse and joystick reach the same highlight path. Fades run as coroutines on
 * Game.Coroutines, and currentFader tracks the one in flight so that each new fade stops the
 * previous one first.
 */
using System;
using System.Collections;
using DG.Tweening;
using Recipes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI
{
    public class GUIGameModeSelectable : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField]
        private Button targetButton;
        [SerializeField]
        private float tooltipAnimationSeconds = 0.5f;
        [SerializeField]
        private RecipePackage recipeType;
        [SerializeField]
        private GameObject selectedGO;
        [SerializeField]
        private GameObject unselectedGO;
        [SerializeField]
        private Image hoveredBorder;
        [SerializeField]
        private CanvasGroup tooltipCanvasGroup;

        /// <summary>
        /// Holds the running fade. TryFade stops it before starting another, and FadeRoutine clears
        /// it when it finishes, so at most one fade drives the tooltip at a time.
        /// </summary>
        private Coroutine currentFader;
        /// <summary>
        /// A single cached yield instruction reused by every frame of every fade.
        /// </summary>
        private WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();
        
        public event Action<RecipePackage, bool> Clicked;
        public RecipePackage RecipeType => recipeType;
        public bool IsSelected { get; private set; }

        private void OnEnable()
        {
            if (this.targetButton == null)
            {
                // Falls back to a Button on the same GameObject when none is assigned in the
                // inspector.
                this.targetButton = this.GetComponent<Button>();
            }
            
            if (this.targetButton != null)
            {
                // The listener is added here and removed in OnDisable, so repeated enable/disable
                // cycles do not stack TypeSelected calls.
                this.targetButton.onClick.AddListener(this.TypeSelected);
            }
        }

        private void OnDisable()
        {
            if (this.targetButton != null)
            {
                this.targetButton.onClick.RemoveListener(this.TypeSelected);
            }

            // OnDeselect ignores its argument, so null is passed to clear the border and fade the
            // tooltip out when the tile is disabled.
            this.OnDeselect(null);
        }

        private void OnDestroy()
        {
            // Drops all subscribers so the destroyed tile keeps no references to them.
            this.Clicked = null;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (Game.Input.JoystickControl)
            {
                // Making the tile the selected object also routes joystick navigation through
                // OnSelect/OnDeselect from here on.
                EventSystem.current.SetSelectedGameObject(this.gameObject);
            }

            this.ToggleHovered(true);
            this.TryFade(tooltipAnimationSeconds, this.tooltipCanvasGroup, true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Selection is cleared only while this tile still owns it, so leaving one tile does
            // not deselect another that has since taken focus.
            if (Game.Input.JoystickControl && EventSystem.current.currentSelectedGameObject == this.gameObject)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
            
            this.ToggleHovered(false);
            this.TryFade(tooltipAnimationSeconds, this.tooltipCanvasGroup, false);
        }

        public void OnSelect(BaseEventData eventData)
        {
            this.ToggleHovered(true);
            this.TryFade(tooltipAnimationSeconds, this.tooltipCanvasGroup, true);
        }

        public void OnDeselect(BaseEventData eventData)
        {
            this.ToggleHovered(false);
            this.TryFade(tooltipAnimationSeconds, this.tooltipCanvasGroup, false);
        }

        private void TryFade(float duration, CanvasGroup targetGroup, bool fadeIn)
        {
            // The tooltip is optional; with no canvas group assigned, no coroutine is started and
            // currentFader is left alone.
            if (!targetGroup.IsNull())
            {
                if (this.currentFader != null)
                {
                    Game.Coroutines.StopCoroutine(this.currentFader);
                }
                
                this.currentFader = Game.Coroutines.StartCoroutine(this.FadeRoutine(duration, targetGroup, fadeIn));
            }
        }

        public void ResetValues()
        {
            this.ChangeSelectedValue(false);
        }

        public void ToggleButtonInteractability(bool desiredValue)
        {
            // Activates or deactivates the border's whole GameObject, while ToggleHovered only
            // enables the Image; the border shows only when both are on.
            this.hoveredBorder.gameObject.SetActive(desiredValue);
        }

        private void ToggleHovered(bool desiredValue) =>
            this.hoveredBorder.enabled = desiredValue;

        private void TypeSelected()
        {
            this.ChangeSelectedValue(!this.IsSelected);
            // Listeners receive the state after the flip, e.g. true on the first click and false
            // on the second.
            this.Clicked?.Invoke(this.recipeType, this.IsSelected);
        }

        private void ChangeSelectedValue(bool desiredValue)
        {
            this.IsSelected = desiredValue;
            // selectedGO and unselectedGO are always set to opposite active states.
            this.selectedGO.SetActive(this.IsSelected);
            this.unselectedGO.SetActive(!this.IsSelected);
        }

        private IEnumerator FadeRoutine(float duration, CanvasGroup target, bool fadeIn)
        {
            // Starting from the current alpha lets a reversed fade continue from where the stopped
            // one left off; e.g. fading out from 0.6 with a duration of 0.5 takes about 0.3 s.
            var currentValue = target.alpha;
            float desiredValue = fadeIn ? 1 : 0;

            if (fadeIn)
            {
                while (currentValue < desiredValue)
                {
                    // Unscaled time keeps the fade running while timeScale is 0. Each second adds
                    // 1/duration of alpha, so a 0.5 s duration moves alpha by 2 per second.
                    var delta = Time.unscaledDeltaTime / duration;
                    currentValue += delta;
                    target.alpha = currentValue;
                    
                    yield return this.waitForEndOfFrame;
                }
            }
            else
            {
                while (currentValue > desiredValue)
                {
                    var delta = Time.unscaledDeltaTime / duration;
                    currentValue -= delta;
                    target.alpha = currentValue;
                    
                    yield return this.waitForEndOfFrame;
                }
            }

            // The last step usually overshoots past 0 or 1, so the exact end value is set here.
            target.alpha = fadeIn ? 1 : 0;
            // Cleared so that the next TryFade does not try to stop a finished coroutine.
            this.currentFader = null;
        }
    }
}
