/*
 * Dictionary from text color to string that rebuilds itself from a serialized list on both
 * serialization callbacks: it clears its entries, treats a null list as empty and adds entries in
 * order, keeping the first when an id repeats.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RecipesComponentData
{
    [System.Serializable]
    public class ColorSelectionDictionary : Dictionary<TextColor, string>, ISerializationCallbackReceiver
    {
        [SerializeField]
        List<ColorSelection> colors;

        public void OnAfterDeserialize()
        {
            OnBeforeSerialize();
        }

        public void OnBeforeSerialize()
        {
            Clear();

            if (colors == null)
            {
                colors = new List<ColorSelection>();
            }

            for (int i = 0; i < colors.Count; i++)
            {
                if (!ContainsKey(colors[i].Id))
                {
                    Add(colors[i].Id, colors[i].Color);
                }
            }
        }
    }
}
