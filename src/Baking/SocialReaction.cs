/*
 * A reaction entry whose type, name, image and like points are set through serialization and
 * exposed by read-only properties.
 */
using System;
using UnityEngine;

namespace Baking
{
    [Serializable]
    public class SocialReaction
    {
        [SerializeField]
        private SocialReactionType reactionType;

        [SerializeField]
        private string reactionName;

        [SerializeField]
        private Sprite reactionImage;

        /// <summary>
        /// Readable as LikePoints; without a setter, only serialization assigns it.
        /// </summary>
        [SerializeField]
        private int likepoints;

        public SocialReactionType ReactionType
        {
            get { return reactionType; }
        }

        public string ReactionName
        {
            get { return reactionName; }
        }

        public Sprite ReactionImage
        {
            get { return reactionImage; }
        }

        public int LikePoints
        {
            get { return likepoints; }
        }
    }
}
