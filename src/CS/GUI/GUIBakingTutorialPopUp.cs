/*
 * A pop-up that shows one baking tutorial and pauses game time while it is open. OpenWindow
 * pauses, stores a callback, rebuilds the layout, hooks the exit button and the context-complete
 * event, then presents the tutorial chosen by ID. CloseWindow undoes each of those steps, then
 * runs the stored callback once and clears it. An unknown tutorial ID logs an error and closes the
 * pop-up straight away, so the caller's callback still runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    public class GUIBakingTutorialPopUp : GUIGenericWindow
    {
        #region Fields

        [SerializeField]
        private GUIBakingTutorialView tutorialView;
        [SerializeField]
        private Button exitButton;

        #endregion

        #region Properties

        /// <summary>
        /// Cleared after it is invoked, so a later CloseWindow does not call the same callback
        /// again.
        /// </summary>
        private Action ClosedCallbackToInvoke { get; set; }

        #endregion

        #region Methods

        public void OpenWindow(string tutorialID, Action closedCallbackToInvoke)
        {
            base.OpenWindow();

            LanleTix.Singleton<GameManager>.Me.PauseTime();

            ClosedCallbackToInvoke = closedCallbackToInvoke;

            // Forces the layout to be rebuilt before content is presented, so sizes are up to date
            // on the frame the window opens.
            LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
            AttachToEvents();
            Present(tutorialID);
        }

        public override void CloseWindow()
        {
            base.CloseWindow();

            LanleTix.Singleton<GameManager>.Me.UnpauseTime();

            DetachFromEvents();

            ClosedCallbackToInvoke?.Invoke();
            ClosedCallbackToInvoke = null;
        }

        protected virtual void Update()
        {
            if (Game.Input.UICancel.GetButtonDown())
            {
                CloseWindow();
            }
        }

        private void Present(string tutorialID)
        {
            Baking.BakingTutorialConfigurationData tutorialData = Game.Configurations.Baking.Tutorial.FindTutorialData(tutorialID);

            if (tutorialData != null)
            {
                tutorialView.Present(tutorialData, true);
            }
            else
            {
                // The close below happens inside OpenWindow, so time is unpaused, events detached
                // and the callback invoked before OpenWindow returns.
                Debug.LogError($"Failed to present tutorial data for tutorial {tutorialID}");

                CloseWindow();
            }
        }

        private void AttachToEvents()
        {
            exitButton?.onClick.AddListener(CloseWindow);

            if (LanleTix.Singleton<ContextStrategyController>.Me != null)
            {
                // Subscribes only when the controller exists; DetachFromEvents makes the same
                // check before unsubscribing.
                LanleTix.Singleton<ContextStrategyController>.Me.OnContextComplete += HandleOnContextComplete;
            }
        }

        private void DetachFromEvents()
        {
            exitButton?.onClick.RemoveListener(CloseWindow);

            if (LanleTix.Singleton<ContextStrategyController>.Me != null)
            {
                LanleTix.Singleton<ContextStrategyController>.Me.OnContextComplete -= HandleOnContextComplete;
            }
        }

        private void HandleOnContextComplete(ContextObjectData srcData, ContextObjectData destData)
        {
            // Each completed context re-runs CheckCursor with false while the pop-up is attached.
            CheckCursor(false);
        }

        #endregion
    }
}
