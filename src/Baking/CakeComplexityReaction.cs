/*
 * Serializable, inspector-set entry that pairs a hashtag with bonus points and a list of social
 * reaction types, all exposed read-only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Baking
{
    [Serializable]
    public class CakeComplexityReaction
    {
        public string Hashtag
        {
            get
            {
                return this.hashtag;
            }
        }

        public List<SocialReactionType> Reactions
        {
            get
            {
                return this.reactions;
            }
        }

        public int BonusPoints
        {
            get
            {
                return this.bonusPoints;
            }
        }

        [SerializeField]
        private string hashtag;

        [SerializeField]
        private int bonusPoints;

        /// <summary>
        /// Starts as an empty list, so Reactions is not null on a newly created instance.
        /// </summary>
        [SerializeField]
        private List<SocialReactionType> reactions = new List<SocialReactionType>();
    }
}
