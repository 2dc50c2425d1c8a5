/*
 * Base for windows whose view is built once: Init runs InitView on its first call only, whether
 * that comes from Start or from Show. Show activates the window and stores the back and hide
 * callbacks. Hide deactivates it and runs the hide callback. Both report the new visibility, true
 * or false, through ObservableAction.
 */
using Rewired;
using System;
using UnityEngine;

namespace CS.GUI
{
    public abstract class GUISingleInitWindow : MonoBehaviour, IGUISingleInitWindow, IGUIInitializable, FENRATRA.Analytics.Interfaces.IGUITrackerObservable
    {
        public event System.Action<object[]> ObservableAction;

        public bool Initialized { get; private set; }
        public System.Action OnHide { get; private set; }
        public System.Action OnBack { get; private set; }

        protected virtual void Start()
        {
            Init();
        }

        protected bool UseBaseUpdate = true;
        protected virtual void Update()
        {
            // Subclasses can clear UseBaseUpdate to stop the cancel input from closing the window
            // here.
            if (UseBaseUpdate && Game.Input.UICancel.GetButtonDown(false))
            {
                BackToPrevious();
            }
        }

        public virtual void Hide()
        {
            ObservableAction?.Invoke(new object[] { false });

            gameObject.SetActive(false);
            OnHide?.Invoke();
        }

        public virtual void BackToPrevious()
        {
            Hide();
            // Hide runs first, so the hide callback fires before the back callback.
            OnBack();
        }

        public void Init()
        {
            if (!Initialized)
            {
                Initialized = true;
                InitView();
            }
        }

        protected virtual void InitView()
        {
        }

        public virtual void Show(Action onBack = null, Action onHide = null)
        {
            Init();
            gameObject.SetActive(true);

            ObservableAction?.Invoke(new object[] { true });

            OnBack = onBack;
            OnHide = onHide;
        }
    }
}
