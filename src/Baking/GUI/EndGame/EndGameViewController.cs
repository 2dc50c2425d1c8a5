/*
 * Shows the end-of-game window with the day's chosen photos when the player holds ranking position
 * 1 and is not yet flagged as a winner. The base window uses ShouldShowWindow to decide
 * visibility. OpenWindow then fills the photo slots in Order sequence and unlocks an achievement.
 * A black background turns on when closing starts and off once the fade-out ends, through handlers
 * hooked in Awake and released in OnDestroy.
 */
using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using Baking.PhotoOfTheDay;
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;
using Image = UnityEngine.UI.Image;

namespace Baking.GUI.EndGame
{
    public class EndGameViewController : ConditionalAppearanceWindow
    {
        /// <summary>
        /// The ranking position the player must hold; 1 means the window is only offered to the
        /// top-ranked bakery.
        /// </summary>
        private const int PlayerPlaceInRankingToShowEndGameView = 1;

        [Header("End game view controller")]
        [SerializeField] private List<EndGameViewPhotoOfTheDayElement> endGameViewPhotoOfTheDayElements;
        [SerializeField] private GameObject blackBackground;

        protected override bool ShouldHideCursorForJoystick => true;

        private void Awake()
        {
            // Subscribed once per instance; OnDestroy removes both handlers so a destroyed window
            // is not called back.
            WindowClosing += EndGameViewOnBeforeCloseWindow;
            FadeOutEnded += EndGameViewOnFadeOutEnd;
        }

        public override bool ShouldShowWindow()
        {
            // Both conditions must hold: position 1 with IsWinner already true returns false.
            return Game.Services.GetService<BakingService>().BakeryRanking.GetPlayerRankingPosition() == PlayerPlaceInRankingToShowEndGameView &&
                   Game.Services.GetService<BakingService>().PlayerStats.IsWinner == false;
        }
        
        public override void OpenWindow()
        {
            base.OpenWindow();
            
            // Set photos
            var photoOfTheDayPictures = LanleTix.TemporalSingleton<PhotoOfTheDayManager>.Me.PhotoOfTheDayDataComponent.DataCollection
                .Where(value => value.IsPhotoOfTheDay)
                .ToList();
            // Slots are paired with photos by ascending Order, not by list position, so the photo
            // at index 0 lands in the slot with the lowest Order.
            var endGameViewPhotoOfTheDayElementsSorted = endGameViewPhotoOfTheDayElements.OrderBy(value => value.Order).ToList();
            for (int i = 0; i < photoOfTheDayPictures.Count; i++)
            {
                // Photos beyond the slot count are dropped, and slots beyond the photo count keep
                // whatever sprite they had: with 5 photos and 3 slots only the first 3 photos
                // appear.
                if (i < endGameViewPhotoOfTheDayElementsSorted.Count)
                {
                    Sprite sprite = photoOfTheDayPictures[i]?.Picture.ToSprite();
                    endGameViewPhotoOfTheDayElementsSorted[i].Set(sprite);
                }
            }

            // Runs on every open, after the photos are set.
            BC.GamingPlatforms.GamingPlatformManager.StatsAchievements.UnlockAchievement("DLC_CC_ONE_DONUT_TO_RULE_THEM_ALL");
        }

        private void EndGameViewOnBeforeCloseWindow()
        {
            // Covers the screen from the moment closing begins until EndGameViewOnFadeOutEnd turns
            // it off again.
            blackBackground.SetActive(true);
        }

        private void EndGameViewOnFadeOutEnd()
        {
            blackBackground.SetActive(false);
        }

        private void OnDestroy()
        {
            WindowClosing -= EndGameViewOnBeforeCloseWindow;
            FadeOutEnded -= EndGameViewOnFadeOutEnd;
        }
    }
}
