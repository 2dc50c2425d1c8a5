/*
 * A serializable order record holding a unique id, the ordered sushi set and a base time, all
 * exposed as read-only properties.
 */
using System;
using UnityEngine;

namespace Sushi
{
    [Serializable]
    public class SushiOrderData
    {
        [SerializeField]
        private int uniqueId;
        [SerializeField]
        private SushiSet set;
        [SerializeField]
        private float baseTime;

        public int UniqueId => uniqueId;
        
        public SushiSet Set => set;
        
        public float BaseTime => baseTime;
    }
}
