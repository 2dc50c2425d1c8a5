/*
 * A selectable option picker that steps an integer index through a list of text keys, using its
 * left and right buttons or horizontal UI input while it has focus. It shows the localized text
 * for the current index and one bar per option, with the current bar highlighted. The Value setter
 * clamps the index and calls UpdateValue, which redraws the control and raises ValueChanged. Init
 * runs once from Awake to wire the buttons and spawn the bars. Language changes refresh only the
 * label.
 */
using CS.GUI.ScreenUI;
using Rewired;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    public class GUISettingsArrows : Selectable
    {
        public event Action<int> ValueChanged;

        public const float joystickResetTime = 0.5f;

        /// <summary>
        /// When set, Init writes defaultValue straight into the backing field, so it skips the
        /// setter's range clamp and change check.
        /// </summary>
        [SerializeField]
        private bool setDefaultValue;
        [SerializeField]
        private int defaultValue;
        [SerializeField]
        private string[] textValues;
        [SerializeField]
        private GUIStylesheet stylesheet;
        [SerializeField]
        private Transform barsParent;
        [SerializeField]
        private Text valueText;
        [SerializeField]
        private Image backgroundImage;
        [SerializeField]
        private Button leftButton;
        [SerializeField]
        private Button rightButton;

        private bool initialized;
        /// <summary>
        /// Holds one bar per text value, matched by index. Init fills it once, so replacing
        /// TextValues afterwards does not change the bar count.
        /// </summary>
        private List<Image> spawnedBars = new List<Image>();
        private int _currentValue;

        public int Value
        {
            get { return _currentValue; }
            set
            {
                // An equal value is ignored with no redraw or event. The comparison runs before
                // clamping: with 3 texts and Value 2, setting 5 clamps back to 2 but still calls
                // UpdateValue.
                if (value != _currentValue)
                {
                    _currentValue = value;

                    // An over-range value lands on the last index: with 3 texts, 7 becomes 2.
                    if (_currentValue >= TextValues.Length)
                    {
                        _currentValue = OptionsCount;
                    }

                    if (_currentValue < 0)
                    {
                        _currentValue = 0;
                    }

                    UpdateValue();
                }
            }
        }
        /// <summary>
        /// This is the highest valid index rather than a count: 3 texts give 2.
        /// </summary>
        public int OptionsCount
        {
            get
            {
                return TextValues.Length - 1;
            }
        }
        public string[] TextValues
        {
            get
            {
                return textValues;
            }
            set
            {
                textValues = value;
            }
        }
        /// <summary>
        /// Hides Selectable.interactable so the arrows follow it. When enabled, each arrow is
        /// usable only if a step that way exists; when disabled, both are off. The bars are then
        /// redrawn.
        /// </summary>
        public new bool interactable
        {
            get { return base.interactable; }
            set
            {
                base.interactable = value;

                if (value)
                {
                    rightButton.interactable = Value < OptionsCount;
                    leftButton.interactable = Value > 0;
                }
                else
                {
                    leftButton.interactable = rightButton.interactable = value;
                }

                UpdateValue();
            }
        }

        protected override void Awake()
        {
            base.Awake();

            Localization.OnLanguageChange += OnLanguageChange;

            Init();
        }
        private void Update()
        {
            // The background is highlighted while the control or either arrow has EventSystem
            // focus.
            GameObject activeObject = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

            bool isSelected = gameObject == activeObject || leftButton.gameObject == activeObject || rightButton.gameObject == activeObject;
            backgroundImage.sprite = isSelected ? stylesheet.highlightSprite : stylesheet.normalSprite;

            if (isSelected)
            {
                // Input fires the buttons' onClick rather than calling Left or Right, so listeners
                // added through AddListenerToButtons also run.
                if (Game.Input.UIHorizontal.GetButtonDown(AxisRange.Positive))
                {
                    rightButton.onClick.Invoke();
                }
                else if (Game.Input.UIHorizontal.GetButtonDown(AxisRange.Negative))
                {
                    leftButton.onClick.Invoke();
                }
            }
        }
        protected override void OnDestroy()
        {
            Localization.OnLanguageChange -= OnLanguageChange;
        }

        public void Init()
        {
            // The guard keeps repeated calls from adding duplicate listeners and bars.
            if (initialized)
            {
                return;
            }

            leftButton.onClick.AddListener(Left);
            rightButton.onClick.AddListener(Right);

            // Destroys whatever sits under barsParent first; Unity's Destroy takes effect at the
            // end of the frame.
            ClearBars();
            InitBars();

            if (setDefaultValue)
            {
                _currentValue = defaultValue;
            }

            UpdateValue();

            initialized = true;
        }
        public void Left()
        {
            Value--;
        }
        public void Right()
        {
            Value++;
        }

        private void InitBars()
        {
            for (int i = 0; i < TextValues.Length; i++)
            {
                Image spawnedBar = Instantiate<Image>(stylesheet.image, barsParent);

                spawnedBars.Add(spawnedBar);
            }
        }

        public void AddListenerToButtons(UnityEngine.Events.UnityAction action)
        {
            leftButton.onClick.AddListener(action);
            rightButton.onClick.AddListener(action);
        }

        protected virtual void OnValueChanged()
        {
            ValueChanged?.Invoke(Value);
        }
        /// <summary>
        /// Redraws the text, raises ValueChanged, then sets arrow states and bar colours. The event
        /// fires on every call, including from Init and the interactable setter, not only on real
        /// changes.
        /// </summary>
        public void UpdateValue()
        {
            valueText.text = Localization.Get(TextValues[Value]);
            OnValueChanged();

            if (interactable)
            {
                rightButton.interactable = Value < OptionsCount;
                leftButton.interactable = Value > 0;
            }

            for (int i = 0; i < spawnedBars.Count; i++)
            {
                // Only the bar at Value is highlighted, and none is while the control is not
                // interactable.
                spawnedBars[i].color = (interactable && i == Value) ? stylesheet.highlightColor : stylesheet.normalColor;
            }
        }
        private void ClearBars()
        {
            foreach (Transform child in barsParent)
            {
                Destroy(child.gameObject);
            }

            spawnedBars.Clear();
        }
        private void OnLanguageChange(string newLang)
        {
            // Only the label is refreshed here, and no event is raised.
            valueText.text = Localization.Get(TextValues[Value]);
        }
    }
}
