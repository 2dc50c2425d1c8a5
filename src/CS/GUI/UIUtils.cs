/*
 * Static UI helpers. They map a SelectionState to a color or to per-state data, set or cross-fade
 * a Graphic's renderer color, and run a deferred layout pass. RebuildAndDisable enables a layout
 * group, waits one frame in a shared coroutine, then disables the group and copies its computed
 * sizes into an optional LayoutElement. Pending groups and elements sit in two parallel lists that
 * share indexes. Only one coroutine runs at a time, and it handles every request queued before it
 * resumes.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    public static class UIUtils
    {
        private static Coroutine disableRoutine;
        private static readonly List<LayoutGroup> groupsAwaitingDisable = new List<LayoutGroup>();
        private static readonly List<LayoutElement> layoutElements = new List<LayoutElement>();

        public static Color GetColor(SelectionState state, ColorBlock colors)
        {
            Color white = Color.white;

            switch (state)
            {
                case SelectionState.Normal:
                    return colors.normalColor;
                case SelectionState.Highlighted:
                    return colors.highlightedColor;
                case SelectionState.Pressed:
                    return colors.pressedColor;
                case SelectionState.Disabled:
                    return colors.disabledColor;
                default:
                    // Any state not listed gives white scaled by colorMultiplier, alpha included.
                    // A multiplier of 2 gives (2, 2, 2, 2).
                    return white * colors.colorMultiplier;
            }
        }

        public static T GetStateData<T>(this IUIStateSettings<T> settings, SelectionState state)
        {
            if (settings == null)
            {
                // Null settings, or an unknown state below, give default(T), which is null for
                // class types. ExtendableSelectableSpriteSwap checks for that case.
                return default;
            }

            switch (state)
            {
                case SelectionState.Normal:
                    return settings.NormalSettings;
                case SelectionState.Highlighted:
                    return settings.HighlightedSettings;
                case SelectionState.Pressed:
                    return settings.PressedSettings;
                case SelectionState.Disabled:
                    return settings.DisabledSettings;
                default:
                    return default;
            }
        }

        public static void TweenGraphicColor(Graphic targetGraphic, SelectionState state, ColorBlock colors, bool instant)
        {
            Color targetColor = GetColor(state, colors);
            // Instant maps to a zero duration, which takes the direct-set branch.
            TweenGraphicColor(targetGraphic, targetColor, instant ? 0f : colors.fadeDuration);
        }

        public static void TweenGraphicColor(Graphic targetGraphic, Color targetColor, float duration)
        {
            if (targetGraphic == null)
            {
                return;
            }

            if (duration == 0f)
            {
                // Sets the CanvasRenderer color directly, not Graphic.color. The cross-fade below
                // ignores time scale, so it still runs while the game is paused.
                targetGraphic.canvasRenderer.SetColor(targetColor);
            }
            else
            {
                targetGraphic.CrossFadeColor(targetColor, duration, ignoreTimeScale: true, useAlpha: true);
            }
        }

        public static void RebuildAndDisable(LayoutGroup lg, LayoutElement le = null)
        {
            groupsAwaitingDisable.Add(lg);
            // Added even when null, so layoutElements[i] always pairs with
            // groupsAwaitingDisable[i].
            layoutElements.Add(le);

            if (le != null)
            {
                // The element stays off until the coroutine has copied the group's sizes into it.
                le.enabled = false;
            }

            lg.enabled = true;

            // A second call made before the coroutine resumes joins the same batch instead of
            // starting another routine.
            if (disableRoutine == null)
            {
                disableRoutine = Game.Coroutines.StartCoroutine(DisableLayoutGroupsRoutine());
            }
        }

        public static void CopyLayoutElementProperties(ILayoutElement source, LayoutElement target)
        {
            target.minWidth = source.minWidth;
            target.minHeight = source.minHeight;
            target.preferredWidth = source.preferredWidth;
            target.preferredHeight = source.preferredHeight;
            target.flexibleWidth = source.flexibleWidth;
            target.flexibleHeight = source.flexibleHeight;
        }

        private static IEnumerator DisableLayoutGroupsRoutine()
        {
            // Waits one frame so the enabled group goes through a layout pass before its sizes are
            // read.
            yield return null;
            for (int i = 0; i < groupsAwaitingDisable.Count; i++)
            {
                LayoutGroup layoutGroup = groupsAwaitingDisable[i];

                // Groups destroyed meanwhile are skipped, and their paired element is not
                // re-enabled.
                if (layoutGroup == null)
                {
                    continue;
                }

                layoutGroup.enabled = false;
                LayoutElement layoutElement = layoutElements[i];
                if (layoutElement != null)
                {
                    // LayoutGroup implements ILayoutElement, so its calculated min, preferred and
                    // flexible sizes are copied.
                    CopyLayoutElementProperties(layoutGroup, layoutElement);
                    layoutElement.enabled = true;
                }
            }

            // Clearing both lists and the handle lets the next RebuildAndDisable start a fresh
            // routine.
            groupsAwaitingDisable.Clear();
            layoutElements.Clear();
            disableRoutine = null;
        }
    }
}
