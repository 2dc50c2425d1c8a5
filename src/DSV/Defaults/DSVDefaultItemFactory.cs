using System;
using UnityEngine;

namespace DSV.Defaults {
    /// <summary>
    /// Makes rows by cloning a prefab row; ItemCreated lets the owner set up each new row once.
    /// </summary>
    public class DSVDefaultItemFactory : MonoBehaviour, IDSVItemFactory
    {
        [SerializeField] private DSVItem itemPrefab;

        public event Action<DSVItem> ItemCreated;

        public Vector2 ItemSize
        {
            get
            {
                if (itemPrefab == null || itemPrefab.RectTransform == null)
                {
                    return Vector2.zero;
                }
                return itemPrefab.RectTransform.sizeDelta;
            }
        }

        public IDSVItem Create(Transform parent)
        {
            DSVItem item = Instantiate(itemPrefab, parent);
            ItemCreated?.Invoke(item);
            return item;
        }
    }
}
