/*
 * Base classes for the archive's dish lists, which feed a dynamic scroll view from game data
 * without duplicate entries. The non-generic base lets the tab hold lists of different tile types
 * in one collection. UpdateData asks the subclass to pull its source items through the generic
 * UpdateData helper, which appends tile data only for ids not seen before. When anything was
 * added, the scroll view is initialized on first use, sorted by descending id and refreshed.
 * Entries are only added, never removed, so each list grows across shows.
 */
using System;
using System.Collections.Generic;
using DSV.Defaults;
using UnityEngine;

namespace Sushi.GUI.Phone.Orders
{
    [Serializable]
    public abstract class ArchivedDishList
    {
        /// <summary>
        /// This is the switch-button preset that corresponds to this list. The tab compares it with
        /// the button's current preset to decide which list starts selected.
        /// </summary>
        [SerializeField] private int switchButtonPreset;
        
        public abstract bool IsEmpty { get; }

        public int SwitchButtonPreset => switchButtonPreset;

        public abstract void UpdateData();
        
        public abstract void SetVisible(bool value);
        
        public abstract void HandleJoystickInput();
    }

    [Serializable]
    public abstract class ArchivedDishList<TGuiData> : ArchivedDishList
        where TGuiData : IArchiveTileData
    {
        [SerializeField] protected DSV.DynamicScrollView scrollView;
        [SerializeField] private DSVDefaultItemFactory itemFactory;
        
        /// <summary>
        /// Holds the ids already added to dataSource. HashSet.Add returns false for an id already
        /// present, and that is what skips duplicates.
        /// </summary>
        protected readonly HashSet<int> displayedDishes = new HashSet<int>();

        protected readonly DSVDefaultDataSource<TGuiData> dataSource = new DSVDefaultDataSource<TGuiData>();
        
        protected abstract void UpdateDataInternal(ref bool anyAdded);

        public override bool IsEmpty => dataSource.List.Count == 0;

        public override void SetVisible(bool value)
        {
            scrollView.gameObject.SetActive(value);
        }
        
        public sealed override void UpdateData()
        {
            bool anyAdded = false;
            
            UpdateDataInternal(ref anyAdded);

            // When nothing new was found, the list is neither sorted nor refreshed.
            if (anyAdded)
            {
                RefreshIfNeeded(anyAdded);
            }
        }

        protected void UpdateData<T>(ref bool anyAdded, IEnumerable<T> sourceData,
            Func<T, int> getId,
            Func<T, TGuiData> getGuiData)
        {
            var list = dataSource.List;
            foreach (var data in sourceData)
            {
                // Example: if ids 3 and 5 are displayed and the source yields 3, 5 and 7, only 7
                // is turned into tile data, and anyAdded becomes true.
                if (displayedDishes.Add(getId(data)))
                {
                    anyAdded = true;
                    var guiData = getGuiData(data);
                    list.Add(guiData);
                }
            }
        }

        private void RefreshIfNeeded(bool anyAdded)
        {
            if (anyAdded)
            {
                RefreshList();
            }
        }
        
        private void EnsureInitList()
        {
            // The scroll view is bound to dataSource and the item factory lazily, on the first
            // refresh that has new data.
            if (!scrollView.IsInitialized)
            {
                scrollView.Init(dataSource, itemFactory);
            }
        }

        /// <summary>
        /// Sorts descending by Id before refreshing. For example, ids 2, 9 and 4 are ordered 9, 4,
        /// 2.
        /// </summary>
        protected virtual void RefreshList()
        {
            EnsureInitList();
            
            // newest first
            dataSource.List.Sort((x,y)=>y.Id.CompareTo(x.Id));
            
            scrollView.Refresh();
        }

        protected static void ShowDishDetails(DetailsView.DishDetailsViewData data)
        {
            DetailsView.SushiOrderDetailsAppView.Show(data);
        }

        public override void HandleJoystickInput()
        {
            CS.GUI.GUIJoystickScrollViewUpdater.UpdateSelected(scrollView);
        }
    }
}
