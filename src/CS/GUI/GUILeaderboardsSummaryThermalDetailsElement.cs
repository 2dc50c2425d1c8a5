/*
 * One thermal row: a piece label plus serialized records, each tied to a goodness type and holding
 * its own parent, percentage label and unwanted icon. Present turns every record off, then turns
 * on and fills only the records whose type appears in the given scores, so types missing from the
 * scores stay hidden. Percentage colors come from the color collection by outcome type. An
 * unwanted outcome swaps the percentage for the icon.
 */
using System;
using System.Collections.Generic;
using Recipes.Scoring;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    class GUILeaderboardsSummaryThermalDetailsElement : MonoBehaviour
    {
        /// <summary>
        /// Links one goodness type to its UI pieces in the row.
        /// </summary>
        [Serializable]
        private class ThermalTypePresentationRecord
        {
            [SerializeField] private GoodnesType goodnessType = default;
            [SerializeField] private GameObject presentationParent = default;
            [SerializeField] private TextMeshProUGUI scorePercentageLabel = default;
            [SerializeField] private Image unwantedIconImage = default;

            public GoodnesType GoodnessType { get { return goodnessType; } }

            /// <summary>
            /// An unwanted score hides the label but still writes its text and color.
            /// </summary>
            public void Present(int scorePercentage, bool isUnwanted, Color percentageLabelColor)
            {
                if (scorePercentageLabel != null)
                {
                    scorePercentageLabel.gameObject.SetActive(!isUnwanted);
                    scorePercentageLabel.text = string.Format("{0}%", scorePercentage);
                    scorePercentageLabel.color = percentageLabelColor;
                }

                if (unwantedIconImage != null)
                {
                    unwantedIconImage.gameObject.SetActive(isUnwanted);
                }
            }

            public void Deactivate()
            {
                presentationParent?.SetActive(false);
            }

            public void Activate()
            {
                presentationParent?.SetActive(true);
            }
        }

        [SerializeField] private TextMeshProUGUI elementNameLabel = default;
        [SerializeField] private List<ThermalTypePresentationRecord> thermalTypePresentationRecords = default;
        [SerializeField] private ProductScoreColorCollection productScoreColorCollection = default;

        /// <summary>
        /// Each tuple holds the goodness type, the whole percentage and the outcome, in that order.
        /// </summary>
        public void Present(int pieceIndex, List<Tuple<GoodnesType, int, ProductScoreOutcomeType>> godnessTypeScores)
        {
            if (elementNameLabel != null)
            {
                elementNameLabel.text = string.Format("#{0}", pieceIndex);
            }

            // Resets first, so records shown for a previous piece do not stay visible.
            DeactivateAllElements();

            foreach (Tuple<GoodnesType, int, ProductScoreOutcomeType> goodnessTypeScore in godnessTypeScores)
            {
                var thermalTypeRecord = FindThermalTypeRecord(goodnessTypeScore.Item1);
                bool isUnwanted = goodnessTypeScore.Item3 == Recipes.Scoring.ProductScoreOutcomeType.Unwanted;

                // A score whose type has no record is skipped; if a type appears twice, the later
                // score overwrites the earlier one.
                if (thermalTypeRecord != null)
                {
                    thermalTypeRecord.Activate();
                    thermalTypeRecord.Present(
                        goodnessTypeScore.Item2, 
                        isUnwanted, 
                        productScoreColorCollection.GetScoreByScoreOutromeType(goodnessTypeScore.Item3)
                    );
                }
            }
        }

        private void DeactivateAllElements()
        {
            foreach (var thermalTypeRecord in thermalTypePresentationRecords)
            {
                thermalTypeRecord.Deactivate();
            }
        }

        /// <summary>
        /// Returns the first record with the matching type, or null when none matches.
        /// </summary>
        private ThermalTypePresentationRecord FindThermalTypeRecord(GoodnesType godnessType)
        {
            return thermalTypePresentationRecords.Find(thermalTypeRecord => thermalTypeRecord.GoodnessType == godnessType);
        }
    }
}
