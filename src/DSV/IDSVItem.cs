/*
 * An item of a DSV list, reached through its RectTransform.
 */
using UnityEngine;

namespace DSV {
    public interface IDSVItem
    {
        RectTransform RectTransform { get; }
    }
}
