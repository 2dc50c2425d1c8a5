/*
 * A serializable record pairing a content unlock type and ID with the number of bake points needed
 * to unlock it.
 */
using System;
using UnityEngine;

namespace Baking
{
    [Serializable]
    public class ContentUnlockData
    {
        [SerializeField]
        private ContentUnlockType unlockType;

        [SerializeField]
        private int unlockID;

        [SerializeField]
        private int requiredBakePoints;

        public ContentUnlockType UnlockType => unlockType;

        public int UnlockID => unlockID;

        public int RequiredBakePoints => requiredBakePoints;

        /// <summary>
        /// With this constructor, all three fields stay at their zero defaults until serialized
        /// data or code sets them.
        /// </summary>
        public ContentUnlockData()
        {
            
        }
        
        /// <summary>
        /// Used to build entries in code. The values cannot be changed afterwards because the
        /// properties have no setters.
        /// </summary>
        public ContentUnlockData(ContentUnlockType contentUnlockType, int unlockID, int requiredBakePoints)
        {
            unlockType = contentUnlockType;
            this.unlockID = unlockID;
            this.requiredBakePoints = requiredBakePoints;
        }
    }
}
