/*
 * Drives the key-binding settings page: it gathers the GUIKeyMappingRow children, shows each row's
 * current binding from the selected controller type's Rewired map, and rebinds through a Rewired
 * InputMapper. Clicking a row starts a coroutine that waits a frame, starts the mapper and
 * disables the player's UI map category. The mapper's stop event clears the listening guard and
 * redraws, then re-enables UI maps and tab switching a few frames later. Keyboard conflicts
 * confined to other layouts are added silently, and other conflicts go to a yes/no popup. Right
 * click, or the joystick cancel button, deletes a binding; reset restores the default maps for the
 * selected type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI.Settings
{
    public class GUIInputSettings : GUISettingsContent
    {
        /// <summary>
        /// One entry per GUIKeyMappingRow found under this object; click handlers capture indexes
        /// into this list, and it is cleared and refilled only in InitializeUI.
        /// </summary>
        private List<GUIKeyMappingRow> rows = new List<GUIKeyMappingRow>();

        [SerializeField] private GameObject noJoystickInfo;

        [SerializeField] private Dropdown layoutDropdown;

        [SerializeField] private GUIJoystickScrollViewUpdater scrollTracker;
        [SerializeField] private Button btnReset;
        [SerializeField] private GUI.Popups.GUIPopup conflictPopup;
        /// <summary>
        /// Order matters: the dropdown options are built from this list, so a dropdown index maps
        /// straight to a layout name, e.g. 1 selects "AZERTY".
        /// </summary>
        private List<string> keyboardLayouts = new List<string>() {"QWERTY", "AZERTY"};
        [SerializeField] private GameObject noGravityKeyboardKeymapRow;
        [SerializeField] private GameObject noGravityControllerKeymapRowNoButton;
        private GUISettings GUISettings;

        private InputMapper inputMapper = new InputMapper();
        private Rewired.ControllerType selectedControllerType = Rewired.ControllerType.Keyboard;
        /// <summary>
        /// 0 for keyboard and mouse; for joysticks it is the first attached joystick's id, or -1
        /// when none is attached (see SetSelectedController).
        /// </summary>
        private int selectedControllerId = 0;
        /// <summary>
        /// Map category switched off on the player while a key is being captured, so UI actions do
        /// not fire on the key being bound.
        /// </summary>
        private const string uiCategory = "UI";

        private Rewired.Player player
        {
            get { return Game.Input.PlayerInput; }
        }

        /// <summary>
        /// Resolved on every access from the selected type and id; RedrawUI and OnInputFieldClicked
        /// treat a null result as no usable controller.
        /// </summary>
        private Rewired.Controller controller
        {
            get { return player.controllers.GetController(selectedControllerType, selectedControllerId); }
        }

        /// <summary>
        /// Non-null from the moment listening is scheduled until the mapper's StoppedEvent;
        /// OnInputFieldClicked uses it to refuse a second rebind while one is pending.
        /// </summary>
        private Coroutine listenRoutine;
        private string activeTextColor = "DDAF58";
        
        private void Awake()
        {
            GUISettings = GetComponentInParent<GUISettings>();
        }

        private void OnEnable()
        {
            if (!ReInput.isReady) return;

            inputMapper.options.timeout = 0;
            inputMapper.options.ignoreMouseXAxis = false;
            inputMapper.options.ignoreMouseYAxis = false;
            // A keyboard modifier such as Shift can be bound on its own once it is held for 0.1
            // seconds.
            inputMapper.options.allowKeyboardModifierKeyAsPrimary = true;
            inputMapper.options.holdDurationToMapKeyboardModifierKeyAsPrimary = 0.1f;
            inputMapper.options.isElementAllowedCallback = OnIsElementAllowed;

            ReInput.ControllerConnectedEvent += OnControllerChanged;
            ReInput.ControllerDisconnectedEvent += OnControllerChanged;
            inputMapper.InputMappedEvent += OnInputMapped;
            inputMapper.StoppedEvent += OnStopped;
            inputMapper.ConflictFoundEvent += OnConflictFound;

            InitializeUI();
            btnReset.gameObject.SetActive(true);
        }

        private void OnDisable()
        {
            inputMapper.Stop();

            inputMapper.RemoveAllEventListeners();
            Rewired.ReInput.ControllerConnectedEvent -= OnControllerChanged;
            Rewired.ReInput.ControllerDisconnectedEvent -= OnControllerChanged;
            inputMapper.ConflictFoundEvent -= OnConflictFound;
            btnReset.gameObject.SetActive(false);
        }
        

        protected override void Update()
        {
            // Every frame the row buttons' objects are handed to the scroll tracker, skipping rows
            // without a button.
            scrollTracker.Update(rows.Where(x => x.Button != null).Select(x => x.Button.gameObject), false);

            // With joystick control, a UICancel3 press acts as a right click on whichever row
            // button is selected, deleting that row's binding through the handler set in RedrawUI.
            if (Game.Input.JoystickControl && Game.Input.UICancel3.GetButtonDown())
            {
                foreach (var row in rows)
                {
                    if (row.Button != null && EventSystem.current.currentSelectedGameObject == row.Button.gameObject)
                    {
                        row.Button.GetComponent<RightClickHandler>().onRight.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the row list, refills the layout dropdown from keyboardLayouts, selects the
        /// saved layout, wires the layout and reset handlers, then draws the bindings.
        /// RemoveAllListeners before AddListener keeps the reset button to one handler across
        /// repeated enables.
        /// </summary>
        private void InitializeUI()
        {
            rows.Clear();
        
            layoutDropdown.ClearOptions();
            layoutDropdown.AddOptions(keyboardLayouts);
            LoadSelectedLayout();
            layoutDropdown.onValueChanged.AddListener(OnLayoutChanged);

            btnReset.onClick.RemoveAllListeners();
            btnReset.onClick.AddListener(ResetToDefault);

            // The true argument includes inactive children, so rows hidden for the current
            // controller type are still collected and bound.
            foreach (var child in GetComponentsInChildren<GUIKeyMappingRow>(true))
            {
                rows.Add(child);
            }

            RedrawUI();
        }

        /// <summary>
        /// The label is the first element mapped to the row's action that ShowInField accepts for
        /// the row's ActionRange. The click and right-click handlers are replaced with ones bound
        /// to that element map's id and the map. A row whose action has no map gets an empty label
        /// and no handlers.
        /// </summary>
        private void RedrawUI()
        {
            if (controller == null)
            {
                ClearUI();
                return;
            }

            noJoystickInfo.SetActive(false);
            for (var i = 0; i < rows.Count; i++)
            {
                var row = rows[i];
                if (row.Button == null) continue;
                
                var iteratedAction = rows[i].Action;
                var sinstantiatedNameText = string.Empty;
                // Stays -1 when no element map is shown for the row, and that id is what the click
                // and right-click handlers then receive.
                var actionElementMapId = -1;
                var map = Game.Input.GetMapForAction(selectedControllerType, iteratedAction.name);
                if (map == null)
                {
                    row.Button.SetText(sinstantiatedNameText);
                    row.Button.onClick.RemoveAllListeners();
                    row.Button.GetComponent<RightClickHandler>().onRight.RemoveAllListeners();
                    continue;
                }

                var actionElements = map.ElementMapsWithAction(iteratedAction.id);
                foreach (var actionElementMap in actionElements)
                {
                    if (actionElementMap.ShowInField(row.ActionRange))
                    {
                        sinstantiatedNameText = actionElementMap.elementIdentifierName;
                        actionElementMapId = actionElementMap.id;
                        break;
                    }
                }

                // Copy of the loop index for the lambda below: a for-loop variable is one variable
                // shared by every iteration, so capturing i would give every handler its final
                // value, rows.Count.
                var row1 = i;
                row.Button.SetText(sinstantiatedNameText);
                row.Button.onClick.RemoveAllListeners();
                row.Button.onClick.AddListener(() => OnInputFieldClicked(row1, actionElementMapId, map));

                row.Button.GetComponent<RightClickHandler>().onRight.RemoveAllListeners();
                // Right click removes the binding captured here and redraws; the joystick cancel
                // path in Update invokes this same listener.
                row.Button.GetComponent<RightClickHandler>().onRight.AddListener(() => { DeleteActionFromMap(actionElementMapId, map); });
            }
        }

        private void ClearUI()
        {
            // The no-joystick notice appears only when the joystick type is selected; the keyboard
            // type with no controller just shows blank labels.
            noJoystickInfo.SetActive(selectedControllerType == Rewired.ControllerType.Joystick);

            for (var i = 0; i < rows.Count; i++)
            {
                rows[i].Button?.SetText(string.Empty);
            }
        }

        /// <summary>
        /// Picks the controller for a type and redraws only if the type or the resolved id changed.
        /// Joysticks resolve to the player's first joystick, or -1 when none is attached, while
        /// keyboard and mouse always use id 0. Example: with the joystick type selected and the
        /// only pad unplugged, the id moves to -1, so the mapper is stopped and the rows redrawn.
        /// </summary>
        private void SetSelectedController(Rewired.ControllerType controllerType)
        {
            var refreshRequired = false;

            if (controllerType != selectedControllerType)
            {
                selectedControllerType = controllerType;
                refreshRequired = true;
            }

            var oldControllerId = selectedControllerId;
            if (selectedControllerType == Rewired.ControllerType.Joystick)
            {
                if (player.controllers.joystickCount > 0)
                    selectedControllerId = player.controllers.Joysticks[0].id;
                else
                    selectedControllerId = -1;
            }
            else
            {
                selectedControllerId = 0;
            }

            if (selectedControllerId != oldControllerId)
            {
                refreshRequired = true;
            }

            if (refreshRequired)
            {
                inputMapper.Stop();
                RedrawUI();
            }
        }

        /// <summary>
        /// Entry point for the controller tabs; the int is cast straight to Rewired.ControllerType.
        /// The two optional rows are swapped only when both are assigned, and the keyboard row is
        /// shown for any type other than Joystick.
        /// </summary>
        public void OnControllerSelected(int controllerType)
        {
            var type = (Rewired.ControllerType) controllerType;
            SetSelectedController(type);
            if (noGravityKeyboardKeymapRow != null && noGravityControllerKeymapRowNoButton != null)
            {
                if(type == Rewired.ControllerType.Joystick)
                    ShowAppropriateUIElements(false);
                else ShowAppropriateUIElements(true);
            }
        }

        /// <summary>
        /// Ignored without a controller or while a capture is already pending; otherwise tab
        /// switching is locked and StartListeningDelayed starts the capture.
        /// </summary>
        private void OnInputFieldClicked(int index, int actionElementMapToReplaceId, Rewired.ControllerMap map)
        {
            if (controller == null) return;

            if (listenRoutine != null) return;

            SetIsTabSwitchable(false);
            
            listenRoutine = StartCoroutine(StartListeningDelayed(index, actionElementMapToReplaceId, map));
        }

        private void ShowAppropriateUIElements(bool showForKeyboard)
        {
            noGravityKeyboardKeymapRow.SetActive(showForKeyboard);
            noGravityControllerKeymapRowNoButton.SetActive(!showForKeyboard);
        }

        /// <summary>
        /// Shows the localized prompt on the row and yields one frame, so the mapper only starts
        /// after the frame of the click. It then starts the mapper for the row's action and
        /// ActionRange, targeting the element map clicked on, and turns UI maps off last; OnStopped
        /// turns them back on.
        /// </summary>
        private IEnumerator StartListeningDelayed(int index, int actionElementMapToReplaceId,
            Rewired.ControllerMap map)
        {
            if (rows[index].Button == null)
                yield break;
            rows[index].Button.SetText(Localization.Get("input_press_key"));
            yield return null;

            inputMapper.Start(new InputMapper.Context()
            {
                actionId = rows[index].Action.id,
                controllerMap = map,
                actionRange = rows[index].ActionRange,
                actionElementMapToReplace = map.GetElementMap(actionElementMapToReplaceId)
            });

            player.controllers.maps.SetMapsEnabled(false, uiCategory);
        }

        /// <summary>
        /// Connect and disconnect both re-run selection for the current type, so the joystick id
        /// follows the first attached pad and the rows refresh when it changes.
        /// </summary>
        private void OnControllerChanged(ControllerStatusChangedEventArgs args)
        {
            SetSelectedController(selectedControllerType);
        }

        /// <summary>
        /// Each successful mapping is written to Rewired's user data store at once, and cached
        /// input icons are dropped so prompts pick up the new binding.
        /// </summary>
        private void OnInputMapped(InputMapper.InputMappedEventData data)
        {
            Rewired.ReInput.userDataStore.Save();
            Game.Input.ClearInputIconsCache();
        }

        /// <summary>
        /// Runs whenever the mapper stops: after a mapping, on a cancel or on Stop. The guard is
        /// cleared so rows accept clicks again. UI maps return after two frames and tab switching
        /// after three, so a press that ended the capture on this frame does not reach either.
        /// </summary>
        private void OnStopped(InputMapper.StoppedEventData data)
        {
            listenRoutine = null;

            RedrawUI();

            Game.Coroutines.StartWaitForFrames(2, () => { player.controllers.maps.SetMapsEnabled(true, uiCategory); });
            Game.Coroutines.StartWaitForFrames(3, () => { SetIsTabSwitchable(true); });
        }

        /// <summary>
        /// Rejects and stops on keyboard Escape and on elements named "Center 2", "Start" or
        /// "Options", so these act as cancel keys and can never be bound here; every other element
        /// is accepted.
        /// </summary>
        private bool OnIsElementAllowed(ControllerPollingInfo info)
        {
            if (info.controllerType == Rewired.ControllerType.Keyboard && info.keyboardKey == KeyCode.Escape)
            {
                inputMapper.Stop();
                return false;
            }

            string elementName = info.elementIdentifierName;
            if (elementName == "Center 2" || elementName == "Start" || elementName == "Options")
            {
                inputMapper.Stop();
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Keyboard conflicts whose maps all use a layout other than the new assignment's get Add,
        /// so one key can mean different actions in QWERTY and AZERTY. Otherwise a popup built by
        /// ConflictInfo asks: yes answers Replace, no answers Cancel.
        /// </summary>
        private
            void OnConflictFound(InputMapper.ConflictFoundEventData data)
        {
            //if all conflicts are in other layouts, just add the assignment
            if (selectedControllerType == Rewired.ControllerType.Keyboard)
                if (data.conflicts.All((x) => (x.controllerMap.layoutId != data.assignment.controllerMap.layoutId)))
                {
                    // All is true for an empty conflict list, so a keyboard conflict event with no
                    // entries is also answered with Add.
                    data.responseCallback(InputMapper.ConflictResponse.Add);
                    return;
                }

            var conflictData = data;
            
            conflictPopup.Show(
                "",
                ConflictInfo(data),
                Localization.Get("menu_yes"),
                Localization.Get("menu_no"),
                () => { conflictData.responseCallback(InputMapper.ConflictResponse.Replace); },
                () => { conflictData.responseCallback(InputMapper.ConflictResponse.Cancel); },
                "", "", "", "",
                true, true, true, true
            );
        }

        /// <summary>
        /// The dropdown index picks the layout name, which is enabled and saved for the keyboard;
        /// the user data store is then saved and the rows redrawn from the new layout's maps.
        /// </summary>
        private void OnLayoutChanged(int value)
        {
            Game.Input.Layout.EnableAndSaveLayout(Rewired.ControllerType.Keyboard, keyboardLayouts[value]);
            Rewired.ReInput.userDataStore.Save();
            RedrawUI();
        }

        /// <summary>
        /// Asks for confirmation first; the message names the selected type through the key
        /// "input_" plus its lowercase name, e.g. "input_keyboard". Confirming runs
        /// ApplyDefaultSettings, declining does nothing.
        /// </summary>
        public override void ResetToDefault()
        {
            string resetForeginModString = string.Format(Localization.Get("input_mod_reset"),
                Localization.Get("input_" + selectedControllerType.ToString().ToLower()));
            
            GUISettings.ResetSettingsPopup.Show("GUIPopup_ResetInput", "", resetForeginModString, Localization.Get("menu_yes"),
                Localization.Get("menu_no"), ApplyDefaultSettings, null);
        }

        private void ApplyDefaultSettings()
        {
            Game.Input.DefaultMaps.ResetDefaultMaps(selectedControllerType);
            RedrawUI();
            Game.Input.ClearInputIconsCache();
        }

        /// <summary>
        /// Removes the element map with the given id when the map holds one; otherwise only the
        /// redraw happens.
        /// </summary>
        public void DeleteActionFromMap(int actionElementMapToReplaceId, Rewired.ControllerMap map)
        {
            var elementMap = map.GetElementMap(actionElementMapToReplaceId);
            if (elementMap != null)
            {
                map.DeleteElementMap(elementMap.id);
            }
            
            RedrawUI();
        }

        /// <summary>
        /// Selects the dropdown entry for the saved keyboard layout name; a name missing from
        /// keyboardLayouts gives an IndexOf of -1.
        /// </summary>
        private void LoadSelectedLayout()
        {
            string layoutNameFromUserData = Game.Input.Layout.GetCurrentLayoutName(Rewired.ControllerType.Keyboard);
            layoutDropdown.value = keyboardLayouts.IndexOf(layoutNameFromUserData);
        }

        /// <summary>
        /// Fills the localized "input_conflict" template: [BUTTON] gets the pressed element,
        /// [FUNCTIONS] the other actions already on it, and [MODIFIED FUNCTION] the action being
        /// rebound, each bracketed and coloured with activeTextColor.
        /// </summary>
        private string ConflictInfo(InputMapper.ConflictFoundEventData data)
        {
            var conflictInfo = Localization.Get("input_conflict").FormatColor(Color.white);

            var keyName = data.assignment.elementIdentifier.name;
            // For an axis, the half that was moved is named, e.g. the positive name for
            // AxisRange.Positive; a full-range axis and buttons keep the element's name.
            if (data.assignment.elementType == ControllerElementType.Axis)
            {
                switch (data.assignment.axisRange)
                {
                    case AxisRange.Positive:
                        keyName = data.assignment.elementIdentifier.positiveName;
                        break;
                    case AxisRange.Negative:
                        keyName = data.assignment.elementIdentifier.negativeName;
                        break;
                }
            }

            keyName = "[" + keyName + "]";
            conflictInfo = conflictInfo.Replace("[BUTTON]", keyName.FormatColor(activeTextColor));

            var conflictingActionsNames = string.Empty;
            var conflictingActions = new List<string>();
            for (int i = 0; i < data.conflicts.Count; i++)
            {
                var actionName = data.conflicts[i].action.descriptiveName;
                // Axis actions are named by the pole the conflicting binding drives, so one axis
                // action can appear under its positive or negative name.
                if (data.conflicts[i].action.type == InputActionType.Axis)
                {
                    switch (data.conflicts[i].elementMap.axisContribution)
                    {
                        case Pole.Positive:
                            actionName = data.conflicts[i].action.positiveDescriptiveName;
                            break;
                        case Pole.Negative:
                            actionName = data.conflicts[i].action.negativeDescriptiveName;
                            break;
                    }
                }

                conflictingActions.Add(actionName);
            }

            conflictingActions = conflictingActions.Distinct().ToList();

            var modifiedKeyName = data.assignment.action.descriptiveName;
            if (data.assignment.action.type == InputActionType.Axis)
            {
                switch (data.assignment.axisContribution)
                {
                    case Pole.Positive:
                        modifiedKeyName = data.assignment.action.positiveDescriptiveName;
                        break;
                    case Pole.Negative:
                        modifiedKeyName = data.assignment.action.negativeDescriptiveName;
                        break;
                }
            }

            // The action being rebound is dropped from the list. Example: conflicts Jump, Jump and
            // Crouch while rebinding Crouch give [Jump, Crouch] after Distinct, then [Jump]; if
            // nothing is left, [FUNCTIONS] becomes "[]".
            conflictingActions.Remove(modifiedKeyName);

            // Names are kept unlocalized until here and looked up with the "inputAction_" prefix;
            // the loop below joins them with ", " and adds no trailing separator.
            modifiedKeyName = "[" + Localization.Get("inputAction_" + modifiedKeyName) + "]";

            for (int i = 0; i < conflictingActions.Count; i++)
            {
                conflictingActionsNames += Localization.Get("inputAction_" + conflictingActions[i]);
                if (i < conflictingActions.Count - 1)
                {
                    conflictingActionsNames += ", ";
                }
            }

            conflictingActionsNames = "[" + conflictingActionsNames + "]";

            conflictInfo = conflictInfo.Replace("[FUNCTIONS]", conflictingActionsNames.FormatColor(activeTextColor));
            conflictInfo = conflictInfo.Replace("[MODIFIED FUNCTION]", modifiedKeyName.FormatColor(activeTextColor));
            return conflictInfo;
        }

        [ContextMenu("Save maps")]
        public void SaveMaps()
        {
            Game.Input.SaveMap();
        }
    }
}
