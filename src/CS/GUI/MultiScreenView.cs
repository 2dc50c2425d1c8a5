/*
 * Runs a sequence of sub-windows shown one at a time, with back and forward buttons and gamepad
 * accept and cancel. Opening the view initialises it once, keeps only the configured windows whose
 * ShouldShowWindow check passes, and opens the first. The forward button advances, and on the last
 * window it ends the flow. Ending marks Ended, either at once or when the fade-out finishes, and
 * closes the view. Back is hidden and cancel is ignored on the first window, and forward ends the
 * flow on the last, which keeps currentWindowIndex inside visibleWindows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CS.GUI
{
    public class MultiScreenView : GUIGenericWindow, IGUIInitializable
    {
        [SerializeField, Header("Multi Screen View")] 
        private List<ConditionalAppearanceWindow> windowsInAppearingOrder = null;
        [SerializeField] private TMPButton backBtn = null;
        [SerializeField] private TMPButton forwardBtn = null;
        [SerializeField] private string locIDBack = null;
        [SerializeField] private string locIDNext = null;
        [SerializeField] private string locIDEnd = null;
        /// <summary>
        /// Set to true by End, and reset to false each time the flow is shown.
        /// </summary>
        public bool Ended { get; internal set; } = false;
        /// <summary>
        /// Raised after a back or forward step, not when the flow first opens or ends.
        /// </summary>
        public event Action OnScreenChange = null;
        public bool Initialized { get; private set; } = false;

        private List<ConditionalAppearanceWindow> visibleWindows = null;
        private int currentWindowIndex = 0;
        protected int CurrentWindowIndex => currentWindowIndex;
        /// <summary>
        /// Throws until OpenWindow has filled visibleWindows, and also when no window qualified.
        /// </summary>
        public ConditionalAppearanceWindow CurrentWindow => visibleWindows[currentWindowIndex];
        public IReadOnlyList<ConditionalAppearanceWindow> VisibleWindows => visibleWindows;

        public void Init()
        {
            if (Initialized)
            {
                return;
            }

            InitView();
            
            Initialized = true;
        }
        
        protected virtual void Update()
        {
            // Gamepad input mirrors the buttons: accept on the last window ends the flow, and
            // cancel on the first does nothing. visibleWindows must already be filled.
            if (Game.Input.JoystickControl)
            {
                if (Game.Input.UIAccept.GetButtonDown())
                {
                    if (currentWindowIndex == visibleWindows.Count - 1)
                    {
                        (forwardBtn.Text as AutoLocalizedTextMeshProUGUI).text = locIDEnd;
                        EndFlowAction();
                    }
                    else
                    {
                        NextWindowAction();
                    }
                }

                if (Game.Input.UICancel.GetButtonDown())
                {
                    if (currentWindowIndex == 0)
                    {
                        return;
                    }
                    else
                    {
                        PreviousWindowAction();
                    }
                }
            }
        }
        
        protected virtual void InitView()
        {
            // Clearing first keeps the back button bound to exactly one handler.
            backBtn.onClick.RemoveAllListeners();
            backBtn.onClick.AddListener(PreviousWindowAction);
            (backBtn.Text as AutoLocalizedTextMeshProUGUI).text = locIDBack;
        }

        public override void OpenWindow()
        {
            Init();
            base.OpenWindow();
            
            ShowFlow();
        }
        
        private void ShowFlow()
        {
            Ended = false;
            currentWindowIndex = 0;
            
            visibleWindows = GetWindowsToShow();
            if(visibleWindows.Count > 0)
            {
                UpdateButtons();
                visibleWindows[currentWindowIndex].OpenWindow();
                // With two or more windows, the last one's GameObject is deactivated up front, but
                // only while its component is enabled.
                if (visibleWindows.Count >= 2)
                {
                    if (visibleWindows[visibleWindows.Count - 1].enabled)
                    {
                        visibleWindows[visibleWindows.Count - 1].gameObject.SetActive(false);

                        return;
                    }
                }
            }
            else
            {
                // When no window qualifies, the flow ends straight away.
                End();
            }
        }

        private void PreviousWindowAction()
        {
            // Close current window
            visibleWindows[currentWindowIndex].CloseWindow();
            // Besides CloseWindow, the GameObject is deactivated while the window component is
            // enabled.
            if (visibleWindows[currentWindowIndex].enabled)
            {
                visibleWindows[currentWindowIndex].gameObject.SetActive(false);
            }
            currentWindowIndex--;
            
            // Open previous window
            UpdateButtons();
            visibleWindows[currentWindowIndex].OpenWindow();
            OnScreenChange?.Invoke();
        }

        private void NextWindowAction()
        {
            // Close current window
            visibleWindows[currentWindowIndex].CloseWindow();
            if (visibleWindows[currentWindowIndex].enabled)
            {
                visibleWindows[currentWindowIndex].gameObject.SetActive(false);
            }
            currentWindowIndex++;

            // Open next window
            UpdateButtons();
            visibleWindows[currentWindowIndex].OpenWindow();
            OnScreenChange?.Invoke();
        }

        public void EndFlowAction()
        {
            visibleWindows[currentWindowIndex].CloseWindow();
            End();
        }

        /// <summary>
        /// Gets windowsInAppearingOrder and checks if they should appear before showing the flow.
        /// </summary>
        /// <returns>Windows to show.</returns>
        private List<ConditionalAppearanceWindow> GetWindowsToShow()
        {
            List<ConditionalAppearanceWindow> windows = new List<ConditionalAppearanceWindow>();

            foreach (var window in windowsInAppearingOrder)
            {
                try
                {
                    if (window.ShouldShowWindow())
                    {
                        windows.Add(window);
                    }
                }
                catch (NotImplementedException) { }
            }
            
            return windows;
        }

        private void UpdateButtons()
        {
            // With three visible windows, index 0 hides back and wires forward to NextWindowAction
            // with locIDNext. Index 2 shows back and wires forward to EndFlowAction with locIDEnd.
            // A single window is both first and last.
            bool firstElement = currentWindowIndex == 0;
            bool lastElement = currentWindowIndex == visibleWindows.Count - 1; 
            
            backBtn.gameObject.SetActive(!firstElement);
            forwardBtn.onClick.RemoveAllListeners();
            forwardBtn.onClick.AddListener(lastElement ? EndFlowAction : NextWindowAction);
            (forwardBtn.Text as AutoLocalizedTextMeshProUGUI).text = lastElement ? locIDEnd : locIDNext;
        }

        private void TriggerEnded()
        {
            Ended = true;
        }

        private void End()
        {
            // When the view fades out, Ended waits for the FadeOutEnded event; otherwise it is set
            // at once. The close is deferred until FullyVisible is true.
            if (FadeOut || MoveFadeOut)
            {
                FadeOutEnded += TriggerEnded;
            }
            else
            {
                TriggerEnded();
            }
            
            Game.Coroutines.StartWaitForPredicate(() => FullyVisible, CloseWindow);
        }
    }
}
