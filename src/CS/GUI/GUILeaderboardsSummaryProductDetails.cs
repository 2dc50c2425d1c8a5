/*
 * Product detail panel of the leaderboard summary. On wake it collects the detail windows among
 * its children and hides them. ShowDetailedWindow then clears the shared scroll content, fills the
 * header from the first score entry and sets the title and subtitle rows from the chosen window.
 * Finally it lets that window spawn its rows into the scroll content and shows it. Only one window
 * is visible at a time, and all windows share the same scroll content parent.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Recipes.Scoring;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI
{
    public class GUILeaderboardsSummaryProductDetails : MonoBehaviour
    {
        [SerializeField] private Image productIcon = default;
        [SerializeField] private TextMeshProUGUI productName = default;
        [SerializeField] private AutoLocalizedText windowTitle = default;
        [SerializeField] private AutoLocalizedText windowTitleValue = default;
        [SerializeField] private AutoLocalizedText windowSubTitle = default;
        [SerializeField] private AutoLocalizedText windowSubTitleValue = default;
        [SerializeField] private GameObject SubTitleMainParent = default;
        [SerializeField] private Color baseTextColor = default;
        [SerializeField] private GameObject scrollViewContentParent = default;

        /// <summary>
        /// Kept in the order GetComponentsInChildren returns the windows; the window index passed
        /// to ShowDetailedWindow refers to this order.
        /// </summary>
        private List<GUILeaderboardsSummaryDetailBase> detailWindows = new List<GUILeaderboardsSummaryDetailBase>();

        private void Awake()
        {
            if (detailWindows.Count == 0)
            {
                // Without the includeInactive argument, only windows on active objects are found,
                // so they have to be active when Awake runs. Awake then hides them.
                detailWindows = GetComponentsInChildren<GUILeaderboardsSummaryDetailBase>().ToList();
            }

            if (detailWindows.Count == 0)
            {
                Debug.LogError("No detail windows detected udner " + gameObject.name);
            }
            else
            {
                HideAllDetailWindows();
            }
        }

        /// <summary>
        /// Also clears the spawned rows from the shared scroll content through DestroyChildren, so
        /// a newly shown window starts from an empty list.
        /// </summary>
        private void HideAllDetailWindows()
        {
            detailWindows.ForEach(window => window.Hide());
            scrollViewContentParent.DestroyChildren();
        }

        public void HandleVisibility(bool show)
        {
            gameObject.SetActive(show);
        }

        /// <summary>
        /// An index at or past the window count does nothing. The data must hold at least one
        /// entry, since First throws on an empty list.
        /// </summary>
        public void ShowDetailedWindow(int windowIndex, List<ProductDetailedScore> data)
        {
            if (detailWindows.Count > windowIndex)
            {
                HideAllDetailWindows();
                // The header shows the product of the first entry only.
                HandleHeader(data.First());
                HandleTitle(windowIndex, data);
                detailWindows[windowIndex].SetData(data, scrollViewContentParent);
                detailWindows[windowIndex].Show();
            }
        }

        public void HandleHeader(ProductDetailedScore productDetailedScore)
        {
            var productGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(productDetailedScore.ProductID);
            productIcon.sprite = productGroup.icon;
            productName.text = Localization.Get(productGroup);
        }

        /// <summary>
        /// An empty title hides the whole title row (the label's parent), while a title with an
        /// empty value hides just the value. The subtitle follows the same pattern through its own
        /// parent object.
        /// </summary>
        public void HandleTitle(int windowIndex, List<ProductDetailedScore> productDetailedScore)
        {
            if (string.IsNullOrEmpty(detailWindows[windowIndex].Title))
            {
                windowTitle.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                windowTitle.text = detailWindows[windowIndex].Title;
                windowTitle.transform.parent.gameObject.SetActive(true);
                var titleValue = detailWindows[windowIndex].GetTitleValue(productDetailedScore);
                if (string.IsNullOrEmpty(titleValue))
                {
                    windowTitleValue.gameObject.SetActive(false);
                }
                else
                {
                    windowTitleValue.text = titleValue;
                    windowTitleValue.gameObject.SetActive(true);
                }
            }

            if (string.IsNullOrEmpty(detailWindows[windowIndex].SubTitle))
            {
                SubTitleMainParent.SetActive(false);
            }
            else
            {
                SubTitleMainParent.SetActive(true);
                windowSubTitle.text = detailWindows[windowIndex].SubTitle;
                Color textColor;
                var subTitleValue = detailWindows[windowIndex].GetSubTitleValue(productDetailedScore, out textColor);
                if (string.IsNullOrEmpty(subTitleValue))
                {
                    windowSubTitleValue.gameObject.SetActive(false);
                }
                else
                {
                    // Color.clear from the window means no color was chosen, e.g. when no
                    // threshold matched in the technical window, so the base text color is used.
                    if (textColor == Color.clear)
                    {
                        windowSubTitleValue.color = baseTextColor;
                    } else {
                        windowSubTitleValue.color = textColor;
                    }

                    windowSubTitleValue.gameObject.SetActive(true);
                    windowSubTitleValue.text = subTitleValue;
                }
            }
        }


    }
}
