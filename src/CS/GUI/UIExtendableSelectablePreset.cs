/*
 * Serializable base holding one settings value per selection state: normal, highlighted, pressed
 * and disabled. These are exposed read-only through IUIStateSettings for UIUtils.GetStateData.
 * Subclasses fix T.
 */
using System;
using UnityEngine;

namespace CS.GUI
{
    [Serializable]
    public abstract class UIExtendableSelectablePreset<T> : IUIStateSettings<T>
    {
        [SerializeField]
        private T normalSettings;
        [SerializeField]
        private T highlightedSettings;
        [SerializeField]
        private T pressedSettings;
        [SerializeField]
        private T disabledSettings;

        public T NormalSettings => normalSettings;
        public T HighlightedSettings => highlightedSettings;
        public T PressedSettings => pressedSettings;
        public T DisabledSettings => disabledSettings;
    }
}
