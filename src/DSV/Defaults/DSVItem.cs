using UnityEngine;

namespace DSV.Defaults {
    /// <summary>
    /// A row of a DynamicScrollView that is a plain UI component.
    /// </summary>
    public abstract class DSVItem : MonoBehaviour, IDSVItem
    {
        private RectTransform rectTransform;

        public RectTransform RectTransform
        {
            get
            {
                if (rectTransform == null)
                {
                    rectTransform = transform as RectTransform;
                }
                return rectTransform;
            }
        }

        protected virtual void Awake()
        {
            rectTransform = transform as RectTransform;
        }
    }

    /// <summary>
    /// A row that shows one data entry; Index and Data keep the last entry it was given.
    /// </summary>
    public abstract class DSVItem<T> : DSVItem, IDSVItem<T>
    {
        public int Index { get; private set; } = -1;

        public T Data { get; private set; }

        public void SetData(int index, T data)
        {
            Index = index;
            Data = data;
            ApplyValues(index, data);
        }

        protected abstract void ApplyValues(int index, T data);
    }
}
