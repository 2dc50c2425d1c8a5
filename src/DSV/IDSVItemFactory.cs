/*
 * Creates DSV items under a parent Transform and reports their size as a Vector2.
 */
using UnityEngine;

namespace DSV {
    public interface IDSVItemFactory
    {
        Vector2 ItemSize { get; }
        IDSVItem Create(Transform parent);
    }
}
