/*
 * Orders app tab listing customer trends as tiles. On show it builds the change-type-to-sprite map
 * from the serialized list and spawns one tile per trend, handing each tile the map as it spawns.
 * Every frame it walks the trends by index, pairing each with the spawned tile at the same index,
 * hiding tiles whose trend is not set and showing and updating the others.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Sushi.GUI.Phone.Orders.TrendsTab
{
    public class TrendsTabView : OrderAppTabView
    {
        [System.Serializable]
        private class TrendsList : UIContentPanel<TrendsTabView, GUITrendTile, ICustomersTrendLogic>
        {
            protected override void OnElementSpawned(GUITrendTile uiElement)
            {
                base.OnElementSpawned(uiElement);
                // The map is handed over on spawn, so it must exist before UpdateView; OnShowView
                // builds it first.
                uiElement.SetConfig(parentBehaviour.trendChangeSpritesDict);
            }

            protected override void SetData(GUITrendTile uiElement, ICustomersTrendLogic dataElement)
            {
                uiElement.SetData(dataElement);
            }
        }

        [System.Serializable]
        private struct TrendChangeWithSprite
        {
            public TrendChangeType changeType;
            public Sprite sprite;
        }

        [SerializeField]
        private TrendsList trendsList;

        [SerializeField]
        private List<TrendChangeWithSprite> trendChangeSpritesConfig;

        private Dictionary<TrendChangeType, Sprite> trendChangeSpritesDict;

        private void Start()
        {
            trendsList.ObjectPrefab.gameObject.SetActive(false);
        }

        public override void HandleJoystickInput()
        {
            
        }

        protected override void OnShowView()
        {
            EnsureDictionaryExists();
            trendsList.UpdateView(Game.CurrentSushiGameService.CustomersPreferences.Trends);
        }

        protected override void OnHideView()
        {
        }

        private void Update()
        {
            IReadOnlyList<ICustomersTrendLogic> trends = Game.CurrentSushiGameService.CustomersPreferences.Trends;

            // Tiles are matched to trends by index, so the spawned list must hold at least as many
            // tiles as there are trends.
            for(int i=0; i<trends.Count; i++)
            {
                GUITrendTile tile = trendsList.SpawnedElements[i];
                var gameObject = tile.gameObject;

                var currentTrend = trends[i];
                if(!currentTrend.IsTrendSet)
                {
                    if(gameObject.activeSelf)
                    {
                        gameObject.SetActive(false);
                        continue;
                    }
                }
                else
                {
                    // Reactivates a tile that hid itself or was hidden here while its trend was
                    // unset.
                    if(!gameObject.activeSelf)
                    {
                        gameObject.SetActive(true);
                    }
                    // Only tiles with a set trend are updated, so UpdateTile never runs here on an
                    // unset trend.
                    tile.UpdateTile();
                }
            }

        }

        private void EnsureDictionaryExists()
        {
            if(trendChangeSpritesDict == null)
            {
                // Built once from the serialized list; ToDictionary throws if a change type
                // appears twice.
                trendChangeSpritesDict = trendChangeSpritesConfig.ToDictionary(x => x.changeType, x => x.sprite);
            }
        }
    }
}
