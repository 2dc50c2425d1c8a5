/*
 * Tile showing one customer trend: product icon and name, the trend value as a whole percent, and
 * an icon for growing, falling or stable. SetConfig supplies the sprite map and SetData the trend
 * before UpdateTile runs each frame. UpdateTile reloads everything when the product changes or the
 * trend's normalized time goes backwards; otherwise it samples the value only after the time has
 * advanced by trendCheckInterval, comparing with the last sample to pick the icon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Sushi.GUI.Phone.Orders.TrendsTab
{
    public class GUITrendTile : MonoBehaviour
    {
        [SerializeField]
        private Image productIcon;

        [SerializeField]
        private Image statusIcon;

        [SerializeField]
        private AutoLocalizedTextMeshProUGUI productName;

        /// <summary>
        /// At 0.01 the value is sampled at most about 100 times over one trend.
        /// </summary>
        [SerializeField, Tooltip("In trend normalized time")]
        private float trendCheckInterval = 0.01f;

        [SerializeField]
        private TMP_Text trendValue;

        private IReadOnlyDictionary<TrendChangeType, Sprite> trendChangeSprites;
        private ICustomersTrendLogic trendLogic;
        private int productId;
        /// <summary>
        /// Normalized trend time of the last sample, used both for the interval check and to detect
        /// a restart.
        /// </summary>
        private float previousCheckTime;
        private float previousValue;

        public void SetData(ICustomersTrendLogic dataElement)
        {
            trendLogic = dataElement;
            OnTrendChange();
        }

        public void SetConfig(IReadOnlyDictionary<TrendChangeType, Sprite> trendChangeSprites)
        {
            this.trendChangeSprites = trendChangeSprites;
        }

        public void UpdateTile()
        {
            float currTrendTime = trendLogic.TrendNormalizedTime;
            // Time dropping below the last check is treated as a new trend even when the product
            // is unchanged.
            if(productId != trendLogic.TrendProductId || previousCheckTime > currTrendTime)
            {
                OnTrendChange();
                return;
            }

            // With the last check at 0.30 and interval 0.01, a time of 0.305 returns here and
            // 0.312 samples.
            if(currTrendTime - previousCheckTime < trendCheckInterval)
            {
                return;
            }

            previousCheckTime = currTrendTime;
            float newTrendValue = trendLogic.GetTrendValue(currTrendTime);


            UpdateChangeSprite(previousValue, newTrendValue);

            previousValue = newTrendValue;
            UpdateTrendStrengthText(newTrendValue);
        }

        private void OnTrendChange()
        {
            if(!trendLogic.IsTrendSet)
            {
                // A tile without a set trend hides itself; TrendsTabView shows it again once the
                // trend is set.
                gameObject.SetActive(false);
                return;
            }
            productId = trendLogic.TrendProductId;
            var productGroup = ProductsManager.Me.GetProductGroup(productId);
            // When no product group is found, the icon and name keep their previous values.
            if(productGroup != null)
            {
                productIcon.sprite = productGroup.icon;
                productName.text = productGroup.NameLocId;
            }
            previousCheckTime = trendLogic.TrendNormalizedTime;
            previousValue = trendLogic.GetTrendValue(previousCheckTime);

            // The first direction icon comes from looking one interval ahead, clamped to 1; at
            // time 0.995 it compares with the value at 1.
            float currentTrendValue = trendLogic.GetTrendValue(Mathf.Clamp01(previousCheckTime + trendCheckInterval));

            UpdateChangeSprite(previousValue, currentTrendValue);

            UpdateTrendStrengthText(previousValue);
        }

        private void UpdateChangeSprite(float oldVal, float newVal)
        {
            // Equal values give Stable, as can happen at the end of a trend where the clamped
            // look-ahead time equals the current time.
            TrendChangeType currentChange = TrendChangeType.Stable;
            if(newVal > oldVal)
            {
                currentChange = TrendChangeType.Growing;
            }
            else if (newVal < oldVal)
            {
                currentChange = TrendChangeType.Falling;
            }

            UpdateChangeSprite(currentChange);
        }

        private void UpdateChangeSprite(TrendChangeType changeType)
        {
            // A change type with no configured sprite sets the icon's sprite to null.
            trendChangeSprites.TryGetValue(changeType, out Sprite sprite);
            statusIcon.sprite = sprite;
        }

        private void UpdateTrendStrengthText(float value)
        {
            // A value of 0.456 rounds to 46 and shows as 46%.
            trendValue.text = string.Format("{0}%", Mathf.RoundToInt(value * 100));
        }
    }
}
