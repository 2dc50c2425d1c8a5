using System;
using System.Collections.Generic;
using UnityEngine;

namespace DebugOptions
{
    /// <summary>
    /// Shared drawing helpers for the debug views.
    /// </summary>
    public static class DebugOptionUtils
    {
        /// <summary>
        /// Draws the items as buttons, buttonsPerRow to a row, in a scroll view of the given height;
        /// a click hands the item to itemClicked. An empty label draws no header.
        /// </summary>
        public static void DrawCollectionWithAction<T>(ref Vector2 scrollPos, IList<T> items, Func<T, string> itemName,
            Action<T> itemClicked, string label = "", int buttonsPerRow = 5, int height = 300)
        {
            if (!string.IsNullOrEmpty(label))
            {
                GUILayout.Label(label);
            }
            if (items == null || items.Count == 0)
            {
                return;
            }
            if (buttonsPerRow < 1)
            {
                buttonsPerRow = 1;
            }

            scrollPos = GUILayout.BeginScrollView(scrollPos, GUILayout.Height(height));
            GUILayout.BeginHorizontal();
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0 && (i % buttonsPerRow) == 0)
                {
                    GUILayout.EndHorizontal();
                    GUILayout.BeginHorizontal();
                }
                T item = items[i];
                if (GUILayout.Button(itemName(item)) && itemClicked != null)
                {
                    itemClicked(item);
                }
            }
            GUILayout.EndHorizontal();
            GUILayout.EndScrollView();
        }
    }
}
