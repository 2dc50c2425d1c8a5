/*
 * Implements IBemarInside by showing exactly one object from a list for a given normalized fill
 * volume, or none, and hiding all the others.
 */
using System;
using System.Collections.Generic;
using Pizza;
using UnityEngine;

namespace Sushi
{
    public class DiscreteStatesBemarInside: MonoBehaviour, IBemarInside
    {
        [Serializable]
        private class Entry
        {
            [SerializeField] private GameObject visualGameObject;
            [SerializeField] private float minimumNormalizedVolume;

            public GameObject VisualGameObject => visualGameObject;
            public float MinimumNormalizedVolume => minimumNormalizedVolume;
        }
        
        [SerializeField, Tooltip("Entries should be sorted ascending by minimum normalized volume.")] private List<Entry> entries;
        
        public void SetActiveVisual(float normalizedVolume)
        {
            // Starting at Count means that when the volume does not exceed any minimum, no index
            // matches and every visual is hidden. The loop keeps the last entry whose minimum is
            // strictly below the volume: with minimums 0 and 0.5, a volume of 0.5 picks entry 0,
            // 0.6 picks entry 1, and 0 hides all.
            var index = entries.Count;
            for (int i = 0; i < entries.Count; i++)
            {
                if (entries[i].MinimumNormalizedVolume < normalizedVolume)
                {
                    index = i;
                }
            }

            for (int i = 0; i < entries.Count; i++)
            {
                entries[i].VisualGameObject.SetActive(i == index);
            }
        }
    }
}
