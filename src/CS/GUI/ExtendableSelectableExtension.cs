/*
 * Base class for components that react to an IExtendableSelectable on the same GameObject. On
 * enable it subscribes to the selectable's preset and selection-state events, then replays both
 * with instant set to true so the component starts in sync. It unsubscribes again on disable.
 * Subclasses implement OnStateChanged and may override OnPresetChanged, whose base stores the
 * number in CurrentPreset. SelectPreset turns a 1-based preset number into a list entry, where 0
 * means the default.
 */
using UnityEngine;
using LanleTix;

namespace CS.GUI
{
    [RequireComponent(typeof(IExtendableSelectable))]
    public abstract class ExtendableSelectableExtension : MonoBehaviour, IExtendableSelectableValidate
    {
        #region Variables
        protected IExtendableSelectable selectable;
        #endregion

        #region Properties
        /// <summary>
        /// Looks the component up lazily, so OnValidate can reach it in the editor before OnEnable
        /// has run.
        /// </summary>
        protected IExtendableSelectable Selectable
        {
            get
            {
                if (selectable == null)
                {
                    selectable = GetComponent<IExtendableSelectable>();
                }

                return selectable;
            }
        }

        protected SelectionState CurrentSelectionState => Selectable.CurrentSelectionState;
        protected int CurrentPreset { get; set; }
        #endregion

        #region Methods
        protected virtual void OnEnable()
        {
            // If no selectable is found, the component stays unsubscribed and skips its initial
            // sync.
            if (selectable == null && !this.TryGetComponent(out selectable))
            {
                return;
            }

            selectable.PresetChanged += OnPresetChanged;
            selectable.SelectionStateChanged += OnStateChanged;

            UpdateOnEnable();
        }

        protected virtual void OnDisable()
        {
            if (selectable == null)
            {
                return;
            }

            selectable.PresetChanged -= OnPresetChanged;
            selectable.SelectionStateChanged -= OnStateChanged;
        }

        protected void OnValidate()
        {
            if (Selectable != null)
            {
                // Passes the field, which the Selectable getter just filled in.
                OnSelectableValidate(selectable);
            }
        }

        public virtual void OnSelectableValidate(IExtendableSelectable selectable)
        {

        }

        protected virtual void UpdateOnEnable()
        {
            OnPresetChanged(selectable.CurrentPreset, instant: true);
            OnStateChanged(instant: true);
        }

        protected virtual void OnPresetChanged(int preset, bool instant)
        {
            CurrentPreset = preset;
        }

        protected static T SelectPreset<T>(T defaultValue, System.Collections.Generic.IReadOnlyList<T> presets, int preset)
        {
            // Preset numbers 1 to Count index the list; 0 or anything past Count gives the
            // default. Example with two presets: 1 returns presets[0], 2 returns presets[1], 3
            // returns defaultValue.
            if (preset == 0 || presets == null || preset > presets.Count)
            {
                return defaultValue;
            }

            return presets[preset - 1];
        }

        protected abstract void OnStateChanged(bool instant);
        #endregion
    }
}
