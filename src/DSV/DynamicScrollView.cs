using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DSV {
    /// <summary>
    /// A scroll view whose rows come from a data source and are made by an item factory. Rows are
    /// kept and reused between refreshes; a row shows data only while its index is within the
    /// item count.
    /// </summary>
    public class DynamicScrollView : MonoBehaviour
    {
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private float spacing;

        private readonly List<IDSVItem> allItems = new List<IDSVItem>();
        private readonly List<IDSVItem> activeItems = new List<IDSVItem>();
        private IDSVDataSource dataSource;
        private IDSVItemFactory factory;

        public ScrollRect ScrollRect => scrollRect;

        public bool IsInitialized { get; private set; }

        public IReadOnlyList<IDSVItem> AllItems => allItems;

        public IReadOnlyList<IDSVItem> ActiveItems => activeItems;

        public GameObject FirstElement => activeItems.Count > 0 ? activeItems[0].RectTransform.gameObject : null;

        private RectTransform Content
        {
            get
            {
                if (scrollRect != null && scrollRect.content != null)
                {
                    return scrollRect.content;
                }
                return transform as RectTransform;
            }
        }

        public void Init(IDSVDataSource dataSource, IDSVItemFactory factory)
        {
            this.dataSource = dataSource;
            this.factory = factory;
            IsInitialized = true;
            Refresh();
        }

        /// <summary>
        /// Makes the rows match the data source again: missing rows are created, every row within
        /// the count gets its data, the rest are hidden.
        /// </summary>
        public void Refresh()
        {
            if (!IsInitialized)
            {
                return;
            }

            int count = dataSource.ItemCount;
            RectTransform content = Content;
            while (allItems.Count < count)
            {
                allItems.Add(factory.Create(content));
            }

            activeItems.Clear();
            Vector2 itemSize = factory.ItemSize;
            for (int i = 0; i < allItems.Count; i++)
            {
                IDSVItem item = allItems[i];
                bool active = i < count;
                item.RectTransform.gameObject.SetActive(active);
                if (!active)
                {
                    continue;
                }
                item.RectTransform.anchoredPosition = new Vector2(0f, -i * (itemSize.y + spacing));
                dataSource.UpdateItem(item, i);
                activeItems.Add(item);
            }

            if (content != null)
            {
                content.sizeDelta = new Vector2(content.sizeDelta.x, count * itemSize.y + Mathf.Max(0, count - 1) * spacing);
            }
        }

        /// <summary>
        /// True when the object is one of the shown rows or lies inside one.
        /// </summary>
        public bool Contains(GameObject target)
        {
            if (target == null)
            {
                return false;
            }
            foreach (IDSVItem item in activeItems)
            {
                Transform itemTransform = item.RectTransform;
                if (target.transform == itemTransform || target.transform.IsChildOf(itemTransform))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
