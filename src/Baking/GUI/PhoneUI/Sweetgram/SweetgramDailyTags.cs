/*
 * Screen of the social app showing today's hashtags and the current photo of the day. On each show
 * it copies the baking service's hashtags into the tag area, sets the photo sprite and notifies
 * the smartphone events; in plain baking state its right arrow opens the ranking view.
 */
using System.Collections.Generic;
using Baking.PhotoOfTheDay;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Baking.GUI.PhoneUI.Sweetgram
{
    public class SweetgramDailyTags : SweetgramAppView
    {
        [SerializeField]
        private FormattedHashTagsArea allTags;
        [SerializeField]
        private UnityEngine.UI.Image photoOfTheDay;

        protected override void InitView()
        {
            base.InitView();
            // Exact equality, so a state with other flags set does not rewire the arrow; listeners
            // are cleared first so only this handler remains.
            if (Singleton<GameManager>.Me.GameState == GameState.Baking)
            {
                RightArrowButton?.onClick.RemoveAllListeners();
                RightArrowButton?.onClick.AddListener(() => PhoneController.Me.GetView<SweetgramRankingView>().Show());
            }
        }

        protected override void OnShowView()
        {
            base.OnShowView();
            // Passes a fresh list copy of today's hashtags to the tag area.
            SetDailyTags(new List<string>(Game.Services.GetService<BakingService>().DayHashtags.TodayHashtags));
            SetPhotoOfTheDay();
            Game.Services.GetService<BakingService>()?.SmartphoneEvents?.NotifySmartphoneHashtagsApplicationOpened();
        }

        public void SetDailyTags(List<string> tags)
        {
            allTags.CreateTags(tags, null, true);
        }

        public void SetPhotoOfTheDay()
        {
            // Reads the current photo of the day from the photo manager each time the view is
            // shown.
            photoOfTheDay.sprite = LanleTix.TemporalSingleton<PhotoOfTheDayManager>.Me.PhotoOfTheDayDataComponent.CurrentPhotoOfTheDay;
        }
    }
}
