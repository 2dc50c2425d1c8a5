/*
 * A Selectable that steps an index through textValues with left and right buttons or the
 * horizontal UI axis. The entry under the index is shown in valueText. Value clamps the index to
 * the array and raises OnValueChanged; Init hooks UpdateText to that event when
 * updateTextOnChangeValue is set. LeftSelected and RightSelected are raised after each step. Start
 * runs Init and subscribes to language changes, which re-translate the shown entry.
 */
using Rewired;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CS.GUI
{
    public class GUISelectionArrows : Selectable
    {
        [SerializeField] private AutoLocalizedText valueText;
        [SerializeField] private Button leftButton;
        [SerializeField] private Button rightButton;
        [SerializeField] private string[] textValues;
        [SerializeField] private bool updateTextOnChangeValue;

        [SerializeField] private Image buttonSelected;

        public event Action LeftSelected;
        public event Action RightSelected;
        public event Action<int> OnValueChanged;

        private bool initialized;
        private int currentValue;

        public int Value
        {
            get
            {
                return currentValue;
            }
            set
            {
                // The event fires whenever the requested value differs from the stored one, even
                // when clamping brings it back. At the last of 3 entries, Value++ asks for 3,
                // stores 2 again and still raises OnValueChanged with 2.
                if (value != currentValue)
                {
                    currentValue = value;
                    if (currentValue >= textValues.Length)
                    {
                        currentValue = textValues.Length - 1;
                    }
                    if (currentValue < 0)
                    {
                        currentValue = 0;
                    }

                    OnValueChanged?.Invoke(currentValue);
                }
            }
        }

        public string TextValue
        {
            get
            {
                return textValues[Value];
            }
        }

        protected override void Start()
        {
            base.Start();
            Init();

            Localization.OnLanguageChange += OnLanguageChange;
        }

        protected override void OnDestroy()
        {
            Localization.OnLanguageChange -= OnLanguageChange;
        }

        private void Update()
        {
            GameObject selectedGo = EventSystem.current.currentSelectedGameObject;
            // Axis input is read only while this control or one of its arrow buttons holds the
            // selection.
            if (gameObject == selectedGo || leftButton.gameObject == selectedGo || rightButton.gameObject == selectedGo)
            {
                if (Game.Input.UIHorizontal.GetButtonDown(AxisRange.Positive, false))
                {
                    RightAction();
                }
                else if (Game.Input.UIHorizontal.GetButtonDown(AxisRange.Negative, false))
                {
                    LeftAction();
                }
            }
            // The arrow buttons are disabled at the ends of the range; with a single entry both
            // are disabled.
            leftButton.interactable = Value != 0;
            rightButton.interactable = Value != (textValues.Length - 1);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            buttonSelected.enabled = true;
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            base.OnDeselect(eventData);
            buttonSelected.enabled = false;
        }

        public void Init()
        {
            // Runs once. The listeners are replaced rather than added to, so each button calls
            // only this control's action.
            if (initialized)
                return;

            leftButton.onClick.RemoveAllListeners();
            leftButton.onClick.AddListener(LeftAction);

            rightButton.onClick.RemoveAllListeners();
            rightButton.onClick.AddListener(RightAction);

            if (updateTextOnChangeValue)
            {
                OnValueChanged += UpdateText;
            }

            UpdateText(Value);

            initialized = true;
        }

        public void LeftAction()
        {
            Value--;
            LeftSelected?.Invoke();
        }

        public void RightAction()
        {
            Value++;
            RightSelected?.Invoke();
        }

        private void UpdateText(int value)
        {
            valueText.text = textValues[value];
        }

        /// <summary>
        /// Passes the entry through Localization.Get, while UpdateText writes the entry as it is.
        /// </summary>
        private void OnLanguageChange(string language)
        {
            valueText.text = Localization.Get(textValues[Value]);
        }

        public void SetValues(string[] newValues)
        {
            textValues = newValues;
            // Re-clamps the current index for the new array and refreshes the label, also when the
            // index stays the same.
            Value = Mathf.Clamp(currentValue, 0, textValues.Length - 1);
            if (updateTextOnChangeValue)
            {
                UpdateText(Value);
            }
        }

        /// <summary>
        /// Removes every OnValueChanged subscriber, including UpdateText when Init hooked it, so
        /// the label stops following the value; Init will not hook it again.
        /// </summary>
        public void ClearActions()
        {
            OnValueChanged = null;
        }
    }
}
