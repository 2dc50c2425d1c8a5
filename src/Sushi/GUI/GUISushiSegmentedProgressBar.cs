/*
 * A segmented bar with a handle. Init takes ascending thresholds in 0..1 and splits the bar into
 * one segment per threshold, plus a trailing segment up to 1 when the last threshold falls short
 * of it. It lays out one indicator per segment, reusing the template as the first. SetValue finds
 * the segment holding a value, reparents the handle into that segment's indicator, gives only that
 * segment its active color, and places the handle by its progress inside the segment. SetValue
 * does nothing until Init has succeeded once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

namespace Sushi.GUI {
    public class GUISushiSegmentedProgressBar : MonoBehaviour {
        [SerializeField] private float spacing = 2f;
        [SerializeField] private RectTransform thresholdIndicatorTemplate;
        [SerializeField] private RectTransform thresholdsParent;

        [SerializeField] private RectTransform handle;

        [SerializeField] private Color[] inactiveColors;
        [SerializeField] private Color[] activeColors;

        /// <summary>
        /// Segment rectangles in order: index 0 is the template itself and the rest are spawned
        /// copies.
        /// </summary>
        private readonly List<RectTransform> thresholdIndicators = new List<RectTransform>();
        /// <summary>
        /// The image of each indicator in the same order, so index i matches color slot i.
        /// </summary>
        private readonly List<UnityEngine.UI.Image> thresholdImages = new List<UnityEngine.UI.Image>();

        private IReadOnlyList<float> thresholds;

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Thresholds are read as ascending values in 0..1; each segment needs an active and an
        /// inactive colour, or init is aborted.
        /// </summary>
        public void Init(IReadOnlyList<float> thresholds) {
            if (IsInitialized) {
                Debug.LogError("Already initialized!");
                return;
            }

            // For example, thresholds 0.3 and 0.7 give three segments, the last covering 0.7 to 1.
            // Thresholds ending at 1 add no trailing segment, and an empty list gives one segment
            // spanning the whole bar.
            int segmentCount = thresholds.Count + ((thresholds.Count == 0 || thresholds[thresholds.Count - 1] < 1) ? 1 : 0);
            if (segmentCount > activeColors.Length || segmentCount > inactiveColors.Length) {
                Debug.LogError("Missing colors! Aborting init.");
                return;
            }

            this.thresholds = thresholds;

            // The template becomes segment 0 here because SpawnThresholdElement instantiates
            // copies only for indices above 0.
            thresholdIndicators.Add(thresholdIndicatorTemplate);

            SpawnThresholdElements(thresholds);

            // Captured after spawning so the list covers each indicator, the template included.
            thresholdImages.AddRange(thresholdIndicators.Select(x => x.GetComponent<UnityEngine.UI.Image>()));

            IsInitialized = true;
        }

        public void SetValue(float value) {
            if (IsInitialized == false) {
                Debug.LogError("Not initialized!");
                return;
            }

            float rangeMin = 0;
            for (int i = 0; i < thresholds.Count; i++) {
                float rangeMax = thresholds[i];
                // Uses the first threshold at or above the value. For example, with 0.3 and 0.7, a
                // value of 0.5 lands in segment 1 at progress (0.5 - 0.3) / (0.7 - 0.3) = 0.5.
                if (value <= rangeMax) {
                    // InverseLerp clamps to 0..1, so a value below 0 sits at the start of segment
                    // 0.
                    UpdateHandle(i, Mathf.InverseLerp(rangeMin, rangeMax, value));
                    return;
                }

                rangeMin = rangeMax;
            }

            // Values past the last threshold go into the trailing segment; it exists only if the
            // last threshold is below 1, and the colour check counts it.
            UpdateHandle(thresholds.Count, Mathf.InverseLerp(rangeMin, 1, value));
        }

        private void SpawnThresholdElements(IReadOnlyList<float> thresholds) {
            float rangeMin = 0;
            int i = 0;
            for (; i < thresholds.Count; i++) {
                float rangeMax = thresholds[i];
                SpawnThresholdElement(i, rangeMin, rangeMax);
                rangeMin = rangeMax;
            }

            // Adds the trailing segment only when the thresholds stop short of 1, which matches
            // the count checked in Init.
            if (rangeMin < 1) {
                SpawnThresholdElement(i, rangeMin, 1);
            }
        }

        private void SpawnThresholdElement(int i, float rangeMin, float rangeMax) {
            RectTransform instance = thresholdIndicatorTemplate;
            if (i > 0) {
                instance = Instantiate(thresholdIndicatorTemplate, thresholdsParent);
                thresholdIndicators.Add(instance);
            }

            // The anchors stretch the indicator across its share of the parent's width. For
            // example, 0.3 to 0.7 covers the middle 40 percent.
            instance.anchorMin = instance.anchorMin.With(x: rangeMin);
            instance.anchorMax = instance.anchorMax.With(x: rangeMax);
            // The x offset becomes minus spacing, so each segment is spacing units narrower than
            // its anchor span, which opens gaps between neighbours.
            instance.sizeDelta = -instance.sizeDelta.With(x: spacing);
            instance.anchoredPosition = Vector2.zero;
        }

        private void UpdateHandle(int thresholdIdx, float thresholdProgress) {
            var thresholdIndicatorRect = thresholdIndicators[thresholdIdx];

            // Reparenting and recoloring happen only when the value moves into a different
            // segment; within one segment only the anchors change.
            if (thresholdIndicatorRect != handle.parent) {
                handle.SetParent(thresholdIndicatorRect);
                UpdateThresholdColors(thresholdIdx);
            }

            // Both anchors share one point, so the handle keeps its own size and sits at the
            // progress fraction of the segment's width. Zeroing the anchored position removes any
            // earlier offset.
            var anchorMin = handle.anchorMin.With(x: thresholdProgress);
            handle.anchorMin = anchorMin;
            handle.anchorMax = anchorMin;

            handle.anchoredPosition = Vector2.zero;
        }

        private void UpdateThresholdColors(int thresholdIdx) {
            for (int i = 0; i < thresholdImages.Count; i++) {
                // Each segment takes its color from its own index in one of the two arrays, whose
                // lengths Init checked.
                thresholdImages[i].color = (i == thresholdIdx ? activeColors : inactiveColors)[i];
            }
        }
    }
}
