/*
 * A popup the player can switch off for good. If its toggle is on when it hides, a PlayerPrefs int
 * under showPopupPrefID is set to 0. After that, each Show opens it, answers at once according to
 * autoAction and hides it again. Accept and cancel record the choice under the key plus "_action",
 * and Init reads that back into LastAction so the Last mode can replay it after a restart. The
 * prefID overload switches to another key and reruns Init, so one instance can serve several
 * prompts. While shown, focus sits on the toggle, and Hide returns it to the object selected
 * before.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using CS.Settings.INI;

namespace CS.GUI.Popups
{
    public class GUIDismissablePopup : GUIPopup
    {

        /// <summary>
        /// The "_action" key is derived from this one, so two popups sharing a key also share the
        /// shown flag and the remembered choice.
        /// </summary>
        [SerializeField] protected string showPopupPrefID = "GUIPopup_";
        [SerializeField] protected Toggle dismissToggle;
        string lastActionPrefID;

        public enum AutomaticAction
        {
            Last,
            Accept,
            Cancel
        }
        /// <summary>
        /// Set in the inspector; decides what a dismissed popup does each time Show is called.
        /// </summary>
        [SerializeField] AutomaticAction autoAction;

        /// <summary>
        /// Holds the overriding method itself, so invoking it runs the base action and records the
        /// same choice again.
        /// </summary>
        System.Action LastAction { get; set; }

        /// <summary>
        /// A missing key reads as 1, so the popup keeps showing until a dismissal has stored 0.
        /// </summary>
        bool CanShow { get { return PlayerPrefs.GetInt(showPopupPrefID, 1) == 1; } }
        GameObject lastUISelectedObject;

        protected override void Init()
        {
            if(!initialized)
            {
                base.Init();

                // Derived key, e.g. the default "GUIPopup_" gives "GUIPopup__action".
                lastActionPrefID = showPopupPrefID + "_action";
                // The stored choice is only restored for a dismissed popup; a visible one waits
                // for the player.
                if(!CanShow)
                {
                    if(PlayerPrefs.GetString(lastActionPrefID, string.Empty) == "cancel")
                    {
                        LastAction = CancelAction;
                    }
                    else if(PlayerPrefs.GetString(lastActionPrefID, string.Empty) == "accept")
                    {
                        LastAction = AcceptAction;
                    }
                }
            }
        }

        public void Show(string title = "", string description = "", string acceptInfo = "",
                         string cancelInfo = "", System.Action onAccept = null, System.Action onCancel = null, 
                         bool canAccept = true, bool canCancel = true, bool showCancel = true, bool showAccept = true)
        {
            // Input names are passed empty, so GUIPopup falls back to its default action names.
            base.Show(title, description, acceptInfo, cancelInfo, onAccept, onCancel, "", "", "", "", canAccept, canCancel, true, true);
            // The toggle is cleared on every show, so each dismissal needs a fresh tick.
            PrepareToggle();
            // Captured before focus moves to the toggle, so Hide can put it back.
            lastUISelectedObject = EventSystem.current.currentSelectedGameObject;
            EventSystem.current.SetSelectedGameObject(dismissToggle.gameObject);
            // By now the popup is already active with its toggle cleared, so a dismissed popup
            // opens and closes within this one call.
            if(!CanShow)
            {
                switch(autoAction)
                {
                    case AutomaticAction.Last:
                        // If nothing was stored under the action key, LastAction is null and no
                        // action runs.
                        if(LastAction != null) LastAction.Invoke();
                        break;
                    case AutomaticAction.Accept:
                        AcceptAction();
                        break;
                    case AutomaticAction.Cancel:
                        CancelAction();
                        break;
                }
                // The toggle is off here, so Hide writes nothing and the stored 0 stays.
                Hide();
            }
        }

        // Possible to show multiple popups
        public void Show(string prefID, string title = "", string description = "", string acceptInfo = "",
                         string cancelInfo = "", System.Action onAccept = null, System.Action onCancel = null, 
                         bool canAccept = true, bool canCancel = true, bool showCancel = true, bool showAccept = true)
        {
            // Set before ReInit so Init derives the action key and restores LastAction for the new
            // ID.
            showPopupPrefID = prefID;
            ReInit();

            Show(title, description, acceptInfo, cancelInfo, onAccept, onCancel, canAccept, canCancel, showCancel, showAccept);
        }

        protected override void AcceptAction()
        {
            base.AcceptAction();
            // The base call runs the caller's callback and then Hide, which SetAcceptAction
            // appends, so the dismissal flag is written before the choice is recorded.
            LastAction = AcceptAction;
            PlayerPrefs.SetString(lastActionPrefID, "accept");
        }

        protected override void CancelAction()
        {
            base.CancelAction();
            // Same order as AcceptAction: callback, Hide and dismissal flag first, then the
            // "cancel" record.
            LastAction = CancelAction;
            PlayerPrefs.SetString(lastActionPrefID, "cancel");
        }

        public override void Hide()
        {
            base.Hide();

            // Only the toggle decides dismissal; when it is unticked nothing is written, so an
            // earlier 0 is kept.
            if(dismissToggle.isOn)
            {
                PlayerPrefs.SetInt(showPopupPrefID, 0);
            }

            // Restore last object if available
            EventSystem.current.SetSelectedGameObject(lastUISelectedObject);
        }

        void PrepareToggle()
        {
            dismissToggle.isOn = false;
        }
    }
}
