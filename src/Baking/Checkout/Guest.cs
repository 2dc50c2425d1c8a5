/*
 * A guest belonging to a BakingClient, carrying one randomly chosen hashtag; its hashtag match
 * count adds that hashtag to the owner's demand count.
 */
using System;
using System.Collections.Generic;
using BC.GamingPlatforms;
using UnityEngine;

namespace Baking.Checkout
{
    public class Guest
    {
        private string hashtag;

        private BakingClient owner;
        
        public string Hashtag => hashtag;

        public Guest(BakingClient bakingClient, List<string> availableHashtags)
        {
            owner = bakingClient;
            AssignHashtag(availableHashtags);
        }

        /// <summary>
        /// The pool is the available hashtags plus every in-game hashtag the owner does not demand,
        /// so a hashtag in both lists appears twice and is twice as likely. If the pool is empty
        /// the hashtag stays null.
        /// </summary>
        private void AssignHashtag(List<string> availableHashtags)
        {
            List<string> hashtagPool = new List<string>();
            availableHashtags.ForEach(x =>
            {
                hashtagPool.Add(x);
            });
            AddHashtags(hashtagPool);
            if (hashtagPool.Count > 0)
            {
                hashtag = hashtagPool[UnityEngine.Random.Range(0, hashtagPool.Count)];
            }

        }

        private void AddHashtags(List<string> hashtagPool)
        {
            IReadOnlyList<string> allInGameHashtags = Game.Configurations.Baking.HashtagsConfiguration.GetAllInGameHashtags();
            for (int i = 0; i < allInGameHashtags.Count; i++)
            {
                if (!owner.hashtagsDemand.Contains(allInGameHashtags[i]))
                {
                    hashtagPool.Add(allInGameHashtags[i]);
                }
            }
        }

        /// <summary>
        /// Example: the owner matches 2 demanded hashtags and the list also holds the guest's own
        /// hashtag, giving 3.
        /// </summary>
        public int CheckHashtagMet(List<string> hashtagsToCheck)
        {
            int output = owner.CheckHashtagsMet(hashtagsToCheck);
            if (hashtagsToCheck.Contains(Hashtag))
            {
                output++;
            }

            return output;
        }
    }
}
