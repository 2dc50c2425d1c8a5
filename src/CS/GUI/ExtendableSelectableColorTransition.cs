/*
 * Tints one target graphic and a list of graphics with a Unity ColorBlock chosen by preset and
 * selection state. Preset 0 uses the base colors field, preset n from 1 to presets.Count uses
 * presets[n-1], and larger numbers fall back to the base colors. State changes, preset changes and
 * OnSelectableValidate all repaint through UpdateGraphicColor. With ExecuteAlways, that validation
 * path repaints instantly from the selectable's current preset and state in edit mode as well.
 * SetColors replaces a block and repaints only when that block belongs to the active preset.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using LanleTix;

namespace CS.GUI
{
    [ExecuteAlways]
    public class ExtendableSelectableColorTransition : ExtendableSelectableExtension
    {
        [SerializeField]
        Graphic targetGraphic;

        [SerializeField]
        List<Graphic> targetGraphics;


        [SerializeField]
        ColorBlock colors = ColorBlock.defaultColorBlock;

        [SerializeField]
        private List<Preset> presets;

        public ColorBlock Colors
        {
            get
            {
                // Presets are 1-based in this list: with 2 presets, CurrentPreset 2 reads
                // presets[1] and CurrentPreset 3 gets the base colors.
                if (CurrentPreset == 0 || CurrentPreset > presets.Count)
                    return colors;
                else
                    return presets[CurrentPreset-1].colors;
            }           
        }


        protected override void OnStateChanged(bool instant)
        {
            UpdateGraphicColor(Colors, CurrentSelectionState, instant);
        }

        public override void OnSelectableValidate(IExtendableSelectable selectable)
        {
            CurrentPreset = selectable.CurrentPreset;

            UpdateGraphicColor(Colors, selectable.CurrentSelectionState, true);
        }

        void UpdateGraphicColor(ColorBlock colors, SelectionState state, bool instant)
        {
            UpdateGraphicColor(targetGraphic, colors, state, instant);

            // targetGraphics may be null, and null entries are skipped by the overload below.
            if (targetGraphics != null)
                for (int i = 0; i < targetGraphics.Count; i++)
                    UpdateGraphicColor(targetGraphics[i], colors, state, instant);
        }

        void UpdateGraphicColor(Graphic graphic, ColorBlock colors, SelectionState state, bool instant)
        {
            if (graphic != null)
                UIUtils.TweenGraphicColor(graphic, state, colors, instant);
        }

        public  void SetColors(ColorBlock colors, bool instant)
        {
            this.colors = colors;

            // A repaint is needed only when the base block is the one in use.
            if(CurrentPreset == 0)
            {
                OnStateChanged(instant);
            }
        }

        public  void SetColors(ColorBlock colors, int preset, bool instant)
        {
            if (preset == 0)
            {
                SetColors(colors, instant);                
                return;
            }

            // This converts the preset to a 0-based list index, so preset 1 edits presets[0].
            // Indexes rejected by IndexWithinRange change nothing.
            preset--;

            if (!presets.IndexWithinRange(preset))
                return;

            presets[preset].colors = colors;

            if(CurrentPreset -1 == preset)
            {
                OnStateChanged(instant);
            }
        }

        protected override void OnPresetChanged(int preset, bool instant)
        {
            // The base handler runs first, then the graphics are repainted through Colors, which
            // reads CurrentPreset.
            base.OnPresetChanged(preset, instant);

            UpdateGraphicColor(Colors, CurrentSelectionState, instant);
        }

        [System.Serializable]
        class Preset : ISerializationCallbackReceiver
        {
            public ColorBlock colors = ColorBlock.defaultColorBlock;

            public void OnBeforeSerialize()
            {
                TrySetDefault();
            }

            public void OnAfterDeserialize()
            {
                TrySetDefault();
            }

            void TrySetDefault()
            {
                // A block with colorMultiplier 0 is treated as unset and replaced with Unity's
                // default block, on both serialize and deserialize.
                if (colors.colorMultiplier == 0)
                    colors = ColorBlock.defaultColorBlock;
            }
        }
    }
}
