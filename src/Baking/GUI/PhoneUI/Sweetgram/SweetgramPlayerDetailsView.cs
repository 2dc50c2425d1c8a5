/*
 * Shows the player's own ranking row and one score line per social reaction type, filtered by the
 * tabs of a button group. On show it fills the player row from the bakery ranking position, the
 * platform user name and the like points, then UpdateReactions spawns any missing lines and sets
 * each line's numbers. Tab 0 shows the player's totals per reaction; other tabs narrow each line's
 * group value to one reaction source.
 */
using System.Collections.Generic;
using BC.GamingPlatforms;
using CS.GUI;
using UnityEngine;
using LanleTix;

namespace Baking.GUI.PhoneUI.Sweetgram
{
    public class SweetgramPlayerDetailsView : SweetgramAppView
    {
        [SerializeField]
        private GUIButtonGroup filteringButtons;
        [SerializeField]
        GameObject socialReactionPrefab;
        [SerializeField]
        Transform socialReactionParent;
        [SerializeField]
        SweetgramRankingRow playerDetails;
        [SerializeField]
        GameObject rankingInfoStandard;
        [SerializeField]
        GameObject rankingInfoSandbox;

        private List<ReactionScoreLine> spawnedElements = new List<ReactionScoreLine>();

        public void Refresh()
        {
        }
        public GameObject RankingInfoStandard => rankingInfoStandard;
        public GameObject RankingInfoSandbox => rankingInfoSandbox;

        /// <summary>
        /// Searched again on each access, below the standard ranking info object.
        /// </summary>
        public SweetgramRankingRow RankingPlayerDetailsStandard => RankingInfoStandard.GetComponentInChildren<SweetgramRankingRow>();

        /// <summary>
        /// Searched again on each access, below the sandbox ranking info object.
        /// </summary>
        public SweetgramRankingRow RankingPlayerDetailsSandbox => RankingInfoSandbox.GetComponentInChildren<SweetgramRankingRow>();

        public SweetgramRankingRow PlayerDetails { get => playerDetails; set => playerDetails = value; }

        protected override void InitView()
        {
            base.InitView();
            if(Singleton<GameManager>.Me.GameState == GameState.Baking)
            {
                LeftArrowButton?.onClick.RemoveAllListeners();
                // In plain baking state the left arrow calls Back; listeners are cleared first so
                // only this one remains.
                LeftArrowButton?.onClick.AddListener(() => Back());
            }
        }

        private void Awake()
        {
            // Registered in Awake, so each tab change reruns UpdateReactions.
            filteringButtons.AddListenerToButtons(UpdateReactions);
        }

        protected override void OnShowView()
        {
            base.OnShowView();
            // The final true marks this row as the player's, which switches its highlight and text
            // colours.
            playerDetails.SetData(Game.Services.GetService<BakingService>().BakeryRanking.GetPlayerRankingPosition(),
                GamingPlatformManager.UserInformation.GetUserName(),
                Game.Services.GetService<BakingService>().PlayerStats.LikePoints,
                true);
            UpdateReactions();
        }

        private void SpawnMissingReactions()
        {
            // Tops the lines up to one per SocialReactionType value and never removes any; e.g. if
            // the enum had 5 values and 2 lines existed, 3 would be added, and a result of zero or
            // less spawns nothing.
            int missingReactions = System.Enum.GetValues(typeof(SocialReactionType)).Length - spawnedElements.Count;
            
            for (int i = 0; i < missingReactions; i++)
            {
                // The prefab must carry a ReactionScoreLine component for the line to be usable.
                spawnedElements.Add(Instantiate(socialReactionPrefab, socialReactionParent).GetComponent<ReactionScoreLine>());
            }
        }

        private SocialReactionSource GetCurrentTab()
        {
            // Index 1 and any unlisted index both map to SalesQuality; UpdateReactions only calls
            // this when the index is not 0.
            switch (filteringButtons.SelectedIndex)
            {
                case 1:
                    return SocialReactionSource.SalesQuality;
                case 2:
                    return SocialReactionSource.SpecialOrders;
                case 3:
                    return SocialReactionSource.Events;
                case 4:
                    return SocialReactionSource.Photos;
                default:
                    return SocialReactionSource.SalesQuality;
            }
        }
        private void UpdateReactions()
        {
            SpawnMissingReactions();

            var allReactionSources = System.Enum.GetValues(typeof(SocialReactionType));

            // Total of all gathered reactions, passed as the last argument so every bar is scaled
            // against the same player total.
            int allGatheredReactions = Game.Services.GetService<BakingService>().PlayerStats.AllGatheredReactions;
            for (int i = 0; i < allReactionSources.Length; i++)
            {
                SocialReactionType reactionType = (SocialReactionType)allReactionSources.GetValue(i);
                int playerPointsInThisReaction = Game.Services.GetService<BakingService>().PlayerStats.GetGatheredReactions(reactionType);
                // On tab 0 group and player values stay equal, so each line's fill is full
                // whenever its player value is positive.
                int groupPointsInThisReaction = playerPointsInThisReaction;

                if (filteringButtons.SelectedIndex != 0)
                {
                    groupPointsInThisReaction = Game.Services.GetService<BakingService>().PlayerStats.GetGatheredReactionsBySourceType(reactionType, GetCurrentTab());
                }
                // Lines are indexed in enum value order, so line i always shows the reaction at
                // position i of the enum values.
                spawnedElements[i].SetData(Game.Configurations.Baking.SocialReactions.GetReactionImage(reactionType), groupPointsInThisReaction, playerPointsInThisReaction, allGatheredReactions);
            }
        }
    }
}
