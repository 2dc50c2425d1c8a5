/*
 * Base for one kind of leaderboard detail window. The product details panel reads its localized
 * title and subtitle, asks it for the value strings shown beside them, then hands it the scores so
 * it can spawn rows under a given parent. Every member has a default, so a subclass overrides only
 * what it shows.
 */
using System.Collections.Generic;
using Recipes.Scoring;
using UnityEngine;


namespace CS.GUI
{
    public abstract class GUILeaderboardsSummaryDetailBase : MonoBehaviour
    {
        [SerializeField] protected GameObject spawnPrefab = default;
        [SerializeField] protected string titleKey = default;
        [SerializeField] protected string subTitleKey = default;
        
        /// <summary>
        /// Empty when no key is set, which makes the panel hide the title row.
        /// </summary>
        public virtual string Title
        {
            get
            {
                if (!string.IsNullOrEmpty(titleKey))
                {
                    return Localization.Get(titleKey);
                }

                return "";
            }
        }

        public virtual string SubTitle
        {
            get
            {
                if (!string.IsNullOrEmpty(subTitleKey))
                {
                    return Localization.Get(subTitleKey);
                }

                return "";
            }
        }

        public virtual string GetTitleValue(List<ProductDetailedScore> singleData)
        {
            return "";
        }

        /// <summary>
        /// Color.clear means no specific color, and the panel then falls back to its base text
        /// color.
        /// </summary>
        public virtual string GetSubTitleValue(List<ProductDetailedScore> singleData, out Color textColor)
        {
            textColor = Color.clear;
            return "";
        }

        /// <summary>
        /// Does nothing by default; subclasses spawn their rows and then call this.
        /// </summary>
        public virtual void SetData(List<ProductDetailedScore> data, GameObject parentToSpawnInto) {}

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

    }
}
