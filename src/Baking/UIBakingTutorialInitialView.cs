/*
 * Runs a three-step intro: a screen dismissed by a left click, a fade into a slide show, and,
 * after the last slide, a fade into a closing screen. A left click on the closing screen hides the
 * window and fires the callback given to Show. The hint labels hold localization keys as their
 * serialized text. Start records those keys and replaces each label with localized text filled
 * with input sprites, and a controller change re-renders the labels from the recorded keys so the
 * sprites match the new device.
 */
using System.Collections.Generic;
using UnityEngine;
using CS.GUI;
using System;
using Rewired;

namespace Baking
{
    public class UIBakingTutorialInitialView : GUIGenericWindow
    {
        [SerializeField] private List<AutoLocalizedTextMeshProUGUI> hintLabelsToUpdateWithSprites = null;
        /// <summary>
        /// Holds the localization keys in the same order as hintLabelsToUpdateWithSprites, matched
        /// by index.
        /// </summary>
        private List<string> hintLabelsKeys = null;

        [SerializeField] private GameObject beforeSlideShowScreen = null;
        [SerializeField] private GameObject afterSlideShowScreen = null;
        [SerializeField] private GUISlideShow introductionSlideShow = null;

        private Action FinishedCallbackToInvoke { get; set; }

        public void Show(Action finishedCallback)
        {
            FinishedCallbackToInvoke = finishedCallback;

            OpenWindow();
            beforeSlideShowScreen.gameObject.SetActive(true);
            Game.Coroutines.StartWaitForPredicate(() => Game.Input.LeftClick.GetButtonDown(), () =>
            {
                GUIKitchen.Me.FadeController.FadeOutIn(ShowSlideShow, null);
            });
        }

        public override void HideWindow()
        {
            base.HideWindow();
        }

        protected virtual void Awake()
        {
            // The list is created here so Start can append to it.
            hintLabelsKeys = new List<string>();
            Game.Input.OnControllerChanged += OnControllerChanged;
        }

        protected virtual void OnDestroy()
        {
            Game.Input.OnControllerChanged -= OnControllerChanged;
        }

        protected virtual void Start()
        {
            foreach (var hintLabelToUpdate in hintLabelsToUpdateWithSprites)
            {
                // The label's text at Start is its key. It is stored before being overwritten
                // because otherwise the key would be lost for later re-localization.
                hintLabelsKeys.Add(hintLabelToUpdate.text);
                hintLabelToUpdate.text = LocalizationHelpers.GetTextFilledWithSprites(Localization.Get(hintLabelToUpdate.text));
            }
        }

        private void ShowSlideShow()
        {
            beforeSlideShowScreen.gameObject.SetActive(false);
            Game.Coroutines.StartWaitForNextFrame(() =>
            {
                // The cursor is updated one frame later, visible only when a joystick is not in
                // control.
                Game.KitchenServices.KitchenInput.SetCursor(Game.Input.JoystickControl, !Game.Input.JoystickControl);
            });
            introductionSlideShow.gameObject.SetActive(true);
            introductionSlideShow.OpenWindow(null, HandleIntroductionSlideShowOnPassedLastSlide, false);
        }

        private void HandleIntroductionSlideShowOnPassedLastSlide()
        {
            GUIKitchen.Me.FadeController.FadeOutIn(HideSlideShow, ShowAfterSlideShow);
        }

        private void HideSlideShow()
        {
            introductionSlideShow.CloseWindow();      
        }

        private void ShowAfterSlideShow()
        {
            afterSlideShowScreen.gameObject.SetActive(true);
            Game.Coroutines.StartWaitForNextFrame(() =>
            {
                Game.KitchenServices.KitchenInput.SetCursor(Game.Input.JoystickControl, !Game.Input.JoystickControl);
            });
            Game.Coroutines.StartWaitForPredicate(() => Game.Input.LeftClick.GetButtonDown(), () =>
            {
                afterSlideShowScreen.gameObject.SetActive(false);
                HideWindow();
                FinishedCallbackToInvoke?.Invoke();
                // Cleared after the call so each Show fires its callback once.
                FinishedCallbackToInvoke = null;
            });
        }

        private void OnControllerChanged(ControllerType type)
        {
            for (int i = 0; i < hintLabelsToUpdateWithSprites.Count; ++i)
            {
                // Relies on hintLabelsKeys having the same count and order as the labels, as Start
                // built it.
                hintLabelsToUpdateWithSprites[i].text = LocalizationHelpers.GetTextFilledWithSprites(Localization.Get(hintLabelsKeys[i]));
            }
        }
    }
}
