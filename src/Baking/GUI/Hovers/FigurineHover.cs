/*
 * Fills a hover panel for a decoration item with its name, icon, optional price and hashtags.
 * Show(DecorationItem) stores the item and, when it is not null, activates the panel and writes
 * these fields. Update drives the scrollbar and hides the panel once the stored item is null.
 */
using System.Linq;

using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

using CS.GUI;


namespace Baking.GUI.Hovers
{
    public class FigurineHover : GUIObjectHover
    {
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI figurineNameLabel;
        [SerializeField]
        private Image figurineIcon;
        [SerializeField]
        private ProductHoverTagsView tagView;
        [SerializeField]
        private Scrollbar scrollbar;

        [SerializeField]
        private GameObject headerShadow;
        [SerializeField]
        private GameObject productInfoContent;

        [SerializeField]
        private TMPro.TextMeshProUGUI figurineCost;
        public bool Initialized { get; private set; }
        public DecorationItem HoveredDecoration { get; private set; }

        public void Show(DecorationItem decorationItem)
        {
            // The item is stored before the null check, so a null argument leaves the panel to be
            // hidden by the next Update.
            HoveredDecoration = decorationItem;

            if (HoveredDecoration == null) { return; }
            Show();
        }

        protected override void Update()
        {
            base.Update();

            if (scrollbar.isActiveAndEnabled)
            {
                FakeCanvasPointer.ControlVerticalScroll(scrollbar, 10, false);
            }

            if (HoveredDecoration == null)
            {
                Hide();
            }
        }

        private void Show()
        {
            gameObject.SetActive(true);

            figurineNameLabel.text = $"dummy_{HoveredDecoration.ID}";
            figurineIcon.sprite = HoveredDecoration.Icon;

            figurineIcon.enabled = figurineIcon.sprite != null;

            // The cost label is optional, and the price lookup runs only when one is assigned.
            if (figurineCost != null)
            {
                figurineCost.text = Game.Configurations.Common.Prices.GetPrice(HoveredDecoration.id, AssetBundleType.DUMMY).ToString();
            }

            ShowTags();

        }

        private void ShowTags()
        {
            var tags = Game.Configurations.Baking.DecorationItems.FindFigurinesHashtags(HoveredDecoration.ID).ToList();
            // With no tags, the info area is hidden, the header shadow is shown in its place and
            // the tag view is left untouched.
            bool anyTagAvailable = tags.Count != 0;
            productInfoContent.SetActive(anyTagAvailable);

            headerShadow.SetActive(!anyTagAvailable);

            if (anyTagAvailable)
            {
                tagView.Show(tags);
            }
        }
    }
}
