/*
 * Fills the photo-of-the-day day-summary window. It shows only while the photo manager holds
 * current photo data. On opening, it copies that photo's sprite, the per-reaction counts, the
 * total reaction count, the score and the perk points into the bound UI fields. The cake data
 * tuple carries, in order, reaction counts keyed by reaction type, the score and the perk points.
 * Hashtags are drawn with the subset shared with today's hashtag list passed alongside, and an
 * achievement unlock is requested each time the window opens with data.
 */
using CS.GUI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;
using Baking.PhotoOfTheDay;

namespace Baking.GUI.DaySummary
{
    public class PhotoOfTheDaySummaryView : ConditionalAppearanceWindow
    {
        [Header("Best Photo Summary View")]
        [SerializeField]
        private Image photoImage;
        [SerializeField]
        private Text summaryReactionsCount;
        [SerializeField]
        private Text likeSocialReactionCount;
        [SerializeField]
        private Text heartSocialReactionCount;
        [SerializeField]
        private Text hahaSocialReactionCount;
        [SerializeField]
        private Text wowSocialReactionCount;
        [SerializeField]
        private Text score;
        [SerializeField]
        private FormattedHashTagsArea hashtags;
        [SerializeField]
        private Color tagColor;
        [SerializeField]
        private TextMeshProUGUI perkPointsValue;

        public Image PhotoImage { get => photoImage; set => photoImage = value; }
        public Text LikeSocialReactionCount { get => likeSocialReactionCount; set => likeSocialReactionCount = value; }
        public Text HeartSocialReactionCount { get => heartSocialReactionCount; set => heartSocialReactionCount = value; }
        public Text HahaSocialReactionCount { get => hahaSocialReactionCount; set => hahaSocialReactionCount = value; }
        public Text WowSocialReactionCount { get => wowSocialReactionCount; set => wowSocialReactionCount = value; }
        public Text SummarySocialReactionCount { get => summaryReactionsCount; set => summaryReactionsCount = value; }
        public Text Score { get => score; set => score = value; }
        public FormattedHashTagsArea Hashtags { get => hashtags; set => hashtags = value; }
        public TextMeshProUGUI PerkPointsValue { get => perkPointsValue; set => perkPointsValue = value; }

        protected override bool ShouldHideCursorForJoystick => true;

        /// <summary>
        /// Same null test that OpenWindow repeats, so the window stays hidden on days without a
        /// photo.
        /// </summary>
        public override bool ShouldShowWindow()
        {
            return LanleTix.TemporalSingleton<PhotoOfTheDayManager>.Me.PhotoOfTheDayDataComponent.CurrentPhotoOfTheDayData != null;
        }

        /// <summary>
        /// Intersect keeps distinct values in resultHashtags order: for [a, b, a] against today's
        /// [b, c], the common list is [b]. The tag tuple is rebuilt because a Tuple is immutable,
        /// and only its third item is swapped for tagColor.
        /// </summary>
        public void SetHashtags(List<string> resultHashtags)
        {
            IReadOnlyList<string> dayHashTags = Game.Services.GetService<BakingService>().DayHashtags.TodayHashtags;
            List<string> commonDayHashtags = resultHashtags.Intersect(dayHashTags).ToList();
            Hashtags.TagData = System.Tuple.Create(Hashtags.TagData.Item1, Hashtags.TagData.Item2, tagColor);
            Hashtags.CreateTags(resultHashtags, commonDayHashtags, true);
        }

        public override void OpenWindow()
        {
            base.OpenWindow();

            PhotoOfTheDayDataComponent.PhotoOfTheDayPictureData currentPhotoOfTheDayData = LanleTix.TemporalSingleton<PhotoOfTheDayManager>.Me.PhotoOfTheDayDataComponent.CurrentPhotoOfTheDayData;
            // Guards calls that skip ShouldShowWindow; the early return leaves every field with
            // its previous values.
            if (currentPhotoOfTheDayData == null)
            {
                return;
            }

            System.Tuple<Dictionary<SocialReactionType, int>, int, int> photoOfTheDayCakeData = LanleTix.TemporalSingleton<PhotoOfTheDayManager>.Me.CurrentPhotoOfTheDayCakeData;
            Sprite photoOfTheDay = LanleTix.TemporalSingleton<PhotoOfTheDayManager>.Me.PhotoOfTheDayDataComponent.CurrentPhotoOfTheDay;
            PhotoImage.sprite = photoOfTheDay;
            // The total sums every dictionary entry, so reaction types beyond the four shown still
            // count: Like 3, Heart 2, Haha 0 and Wow 1 give 6.
            int reactionsCount = photoOfTheDayCakeData.Item1.Values.Sum(value => value);

            SummarySocialReactionCount.text = reactionsCount.ToString();
            // The dictionary indexer throws KeyNotFoundException if any of these four reaction
            // types is missing.
            LikeSocialReactionCount.text = photoOfTheDayCakeData.Item1[SocialReactionType.Like].ToString();
            WowSocialReactionCount.text = photoOfTheDayCakeData.Item1[SocialReactionType.Wow].ToString();
            HahaSocialReactionCount.text = photoOfTheDayCakeData.Item1[SocialReactionType.Haha].ToString();
            HeartSocialReactionCount.text = photoOfTheDayCakeData.Item1[SocialReactionType.Heart].ToString();
            Score.text = photoOfTheDayCakeData.Item2.ToString();
            PerkPointsValue.SetText(photoOfTheDayCakeData.Item3.ToString());

            SetHashtags(currentPhotoOfTheDayData.Hashtags);
            BC.GamingPlatforms.GamingPlatformManager.StatsAchievements.UnlockAchievement("DLC_CC_FAMILY_PHOTO");
        }
    }

}
