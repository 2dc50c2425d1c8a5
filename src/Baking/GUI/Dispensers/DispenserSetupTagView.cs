/*
 * Fills a panel of tag elements for a list entry. Tags are ordered by HashtagIntensity, strongest
 * first. Each element gets the icon the hashtag configuration returns for that intensity.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Baking.GUI.Dispensers
{
    public class DispenserSetupTagView : MonoBehaviour
    {
        [SerializeField]
        private TagContentPanel tagPanel = new TagContentPanel();

        public void SetData(List<BakingHashtag> bakingHashtags)
        {
            List<BakingHashtag> sortedList = bakingHashtags.OrderByDescending(x => x.HashtagIntensity).ToList();
            UpdateView(sortedList);
        }

        public void SetData(List<string> hashtags)
        {
            // Plain strings become hashtags with intensity -1. They sort after any tag with a
            // higher intensity and use whatever icon the configuration gives for -1.
            SetData(hashtags.Select(x => new BakingHashtag(x, -1)).ToList());
        }

        private void UpdateView(List<BakingHashtag> bakingHashtags)
        {
            tagPanel.UpdateView(bakingHashtags);
        }

        [System.Serializable]
        public class TagContentPanel : UIContentPanel<DispenserSetupTagView, DispenserSetupTagElement, BakingHashtag>
        {
            protected override void SetData(DispenserSetupTagElement uiElement, BakingHashtag dataElement)
            {
                uiElement.SetData(Game.Configurations.Baking.HashtagsConfiguration.GetStrengthIcon(dataElement.HashtagIntensity),
                                  dataElement.Hashtag);
            }
        }
    }
}
