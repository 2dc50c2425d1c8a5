/*
 * Base popup component. Show fills in the title, description and button labels, wires up the
 * callbacks, decides which buttons appear and react, and picks the focused button; Hide
 * deactivates the object. Init runs once per instance through Show: it hooks the buttons to
 * AcceptAction and CancelAction and registers the instance in the static allPopups list, which
 * OnDestroy prunes. Callbacks are stored with Hide appended, so a confirmed action closes the
 * popup after the caller's code runs. While the popup is active, Update also maps accept and
 * cancel input to the same actions, unless checkInput was switched off for that Show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CS.GUI.Popups
{
    public class GUIPopup : MonoBehaviour
    {
        [SerializeField] protected TMP_Text txtTitle;
        [SerializeField] protected TMP_Text txtDescription;
        [SerializeField] protected TextButton btnAccept;
        [SerializeField] protected TextButton btnCancel;

        protected System.Action onAccept;
        protected System.Action onCancel;

        protected bool initialized = false;
        protected bool canAccept;
        protected bool canCancel;
        protected bool checkInput = true;
        /// <summary>
        /// These names go to a button's InputButton when a Show caller passes an empty action name.
        /// Update reads input through Game.Input properties instead.
        /// </summary>
        private const string DEFAULT_KEYBOARD_ACCEPT_ACTION_NAME = "Run";
        private const string DEFAULT_JOYSTICK_ACCEPT_ACTION_NAME = "UISubmit";
        private const string DEFAULT_CANCEL_ACTION_NAME = "UICancel";

        // Active Popup Management
        public static List<GUIPopup> allPopups = new List<GUIPopup>();

        /// <summary>
        /// Skips destroyed entries and counts only popups active in the hierarchy, unlike IsActive,
        /// which reads activeSelf.
        /// </summary>
        public static bool AnyPopupActive
        {
            get
            {
                return allPopups.Where(x => x != null).Any(x => x.gameObject.activeInHierarchy);
            }
        }

        public bool IsActive
        {
            get { return gameObject.activeSelf; }
        }

        private string DefaultKeyboardAcceptInput
        {
            get
            {
                return Game.Input.JoystickControl 
                    ? DEFAULT_JOYSTICK_ACCEPT_ACTION_NAME 
                    : DEFAULT_KEYBOARD_ACCEPT_ACTION_NAME;
            }
        }

        void Update()
        {
            // Gamepads use the general Cancel action, other controllers use UICancel.
            // A popup shown with checkInput off answers its buttons only.
            if (!checkInput)
            {
                return;
            }
            bool cancel = Game.Input.JoystickControl ? Game.Input.Cancel.GetButtonDown() : Game.Input.UICancel.GetButtonDown();
            if(canCancel && cancel)
            {
                CancelAction();
            }

            // Unity calls Update only while the object is active, so a hidden popup ignores input.
            // canAccept and canCancel come from the last Show.
            bool accept = Game.Input.JoystickControl ? Game.Input.UIAccept.GetButtonDown():  Game.Input.UIAccept2.GetButtonDown();
            if(canAccept && accept)
            {
                AcceptAction();
            }
        }

        protected virtual void OnDestroy()
        {
            // Removes every list entry that refers to this instance.
            allPopups?.RemoveAll(x => x == this);
        }

        protected virtual void Show()
        {
            gameObject.SetActive(true);
        }
        
        public virtual void Show(string title = "", string description = "", string acceptInfo = "",
                                 string cancelInfo = "", Action onAccept = null, Action onCancel = null, 
                                 string acceptInputNameKeyboard = "",
                                 string acceptInputNameJoystick = "",
                                 string declineInputNameKeyboard = "",
                                 string declineInputNameJoystick = "",
                                 bool canAccept = true, bool canCancel = true, bool showCancel = true, bool showAccept = true,
                                 bool checkInput = true, bool popupStacking = true)
        {
            // Without stacking, the popups already open are hidden and this one takes their place.
            if (!popupStacking)
            {
                // Every other registered popup that is open gets hidden; this one is skipped even
                // if it is already open.
                allPopups.Where(x => x != null && x != this && x.IsActive).ToList().ForEach(x => x.Hide());
            }
            // Set before activation, so the first Update after showing already uses it.
            this.checkInput = checkInput;

            // Runs before activation, so listeners and list registration exist when the popup
            // appears.
            Init();
            
            Show();

            SetButtonInfo(btnAccept, acceptInputNameKeyboard, acceptInputNameJoystick, true);
            SetButtonInfo(btnCancel, declineInputNameKeyboard, declineInputNameJoystick, false);

            // For example, showAccept false with canAccept true gives false, so a hidden button
            // can't be triggered through Update either.
            this.canAccept = showAccept ? canAccept : false;
            this.canCancel = showCancel ? canCancel : false;

            if(btnCancel != null)
            {
                btnCancel.gameObject.SetActive(showCancel);
            }

            if(btnAccept != null)
            {
                btnAccept.gameObject.SetActive(showAccept);
            }

            if(this.canAccept)
            {
                SetAcceptAction(onAccept);
                if(btnAccept != null)
                {
                    btnAccept.interactable = true;
                    // Under mouse control nothing is preselected, and a button whose navigation
                    // mode is None is never selected.
                    if(!Game.Input.CurrentControllerType.Equals(Rewired.ControllerType.Mouse))
                    {
                        if(!btnAccept.navigation.mode.Equals(Navigation.Mode.None))
                        {
                            EventSystem.current.SetSelectedGameObject(btnAccept.gameObject);
                        }  
                    }
                }
            }
            else if(btnAccept != null)
            {
                btnAccept.interactable = false;
            }

            if(this.canCancel)
            {
                SetCancelAction(onCancel);
                if(btnCancel != null)
                {
                    btnCancel.interactable = true;
                    //if this popup doesnt have accept button set cancel as a selected button
                    if(!this.canAccept && !Game.Input.CurrentControllerType.Equals(Rewired.ControllerType.Mouse))
                    {
                        EventSystem.current.SetSelectedGameObject(btnCancel.gameObject);
                    }
                }
            }
            else if(btnCancel != null)
            {
                btnCancel.interactable = false;
            }

            if(txtTitle != null)
            {
                // An empty title hides the text object instead of showing a blank line. A
                // non-empty title is passed through Localization.Get, so callers pass a key.
                if(title.Equals(string.Empty))
                {
                    txtTitle.gameObject.SetActive(false);
                }
                else
                {
                    txtTitle.gameObject.SetActive(true);
                    txtTitle.text = Localization.Get(title);
                }
            }

            if(txtDescription != null)
            {
                if(description.Equals(string.Empty))
                {
                    txtDescription.gameObject.SetActive(false);
                }
                else
                {
                    txtDescription.gameObject.SetActive(true);
                    txtDescription.text = Localization.Get(description);
                }
            }

            if(btnAccept != null)
            {
                // Unlike the title, labels are used exactly as given. Only a null or empty label
                // falls back to the localized default.
                btnAccept.SetText(string.IsNullOrEmpty(acceptInfo) ? Localization.Get("button_ok"): acceptInfo);
            }

            if(btnCancel != null)
            {
                btnCancel.SetText(string.IsNullOrEmpty(cancelInfo) ? Localization.Get("button_cancel") : cancelInfo);
            }
        }

        /// <summary>
        /// When a name is empty, a default is used. An accept button gets "Run" for keyboard and
        /// "UISubmit" for joystick; a cancel button gets "UICancel" for both. Nothing happens if
        /// the button or its InputButton is missing.
        /// </summary>
        private void SetButtonInfo(TextButton targetButton, string keyboardActionName, string joystickActionName, bool accept)
        {
            if (targetButton != null && targetButton.InputButton != null)
            {
                if(!keyboardActionName.Equals(string.Empty))
                {
                    targetButton.InputButton.SetKeyboardAction(keyboardActionName);
                }
                else
                {
                    keyboardActionName = accept? DEFAULT_KEYBOARD_ACCEPT_ACTION_NAME: DEFAULT_CANCEL_ACTION_NAME;
                    targetButton.InputButton.SetKeyboardAction(keyboardActionName);
                }
                
                if(!joystickActionName.Equals(string.Empty))
                {
                    targetButton.InputButton.SetJoystickAction(joystickActionName);
                }
                else
                {
                    joystickActionName = accept ? DEFAULT_JOYSTICK_ACCEPT_ACTION_NAME : DEFAULT_CANCEL_ACTION_NAME;
                    targetButton.InputButton.SetJoystickAction(joystickActionName);
                }
            }
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        protected virtual void Init()
        {
            if(!initialized)
            {
                // Set first, so later Show calls skip this block until ReInit clears the flag.
                initialized = true;

                if(btnAccept != null)
                {
                    btnAccept.onClick.AddListener(AcceptAction);
                }
                if(btnCancel != null)
                {
                    btnCancel.onClick.AddListener(CancelAction);
                }

                // Add to list of popups
                if(!allPopups.Contains(this))
                {
                    allPopups.Add(this);
                }
            }
        }

        /// <summary>
        /// Clears the flag so Init runs its whole body again, including AddListener on both
        /// buttons.
        /// </summary>
        protected void ReInit()
        {
            initialized = false;
            Init();
        }

        protected void SetAcceptAction(Action action)
        {
            onAccept = action;
            // Hide is appended after the caller's action, so it runs last; with a null action the
            // delegate is only Hide.
            onAccept += this.Hide;
        }

        protected void SetCancelAction(Action action)
        {
            onCancel = action;
            onCancel += this.Hide;
        }

        protected virtual void AcceptAction()
        {
            // Null when the accept action was never allowed by any Show.
            if(onAccept != null)
            {
                onAccept();
            }
        }

        protected virtual void CancelAction()
        {
            if(onCancel != null)
            {
                onCancel();
            }
        }
    }
}
