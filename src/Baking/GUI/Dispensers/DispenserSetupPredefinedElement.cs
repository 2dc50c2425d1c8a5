/*
 * Shows one entry the player can pick or buy: a built-in cake covering, a loose product or a
 * figurine bundle, each bound through its own SetData overload. Every overload sets the name, icon
 * and hashtags, then works out the unlocked state and price. The price panel is shown only for
 * locked entries. Each overload sets only its own data property and leaves the other two as they
 * were.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.Dispensers
{
    public class DispenserSetupPredefinedElement : DispenserSetupElementBase
    {
        [SerializeField]
        private Text priceLabel;

        [SerializeField]
        private GameObject pricePanel;

        [SerializeField]
        private DispenserSetupTagView tagsPanel;

        private bool isUnlocked;
        private float price;

        public override bool IsUnlocked => isUnlocked;
        public override float Price => price;

        public void SetData(CakeCoveringDefinitionInstance cakeCoveringDefinitionInstance)
        {
            CakeCoveringDefinitionInstance = cakeCoveringDefinitionInstance;
            SetNameLabel(CakeCoveringDefinitionInstance.OriginalDefinition.LocID);
            SetCoveringIcon(CakeCoveringDefinitionInstance.OriginalDefinition.IconSprite);
            SetHashtags(Game.Configurations.Baking.CakeCoverings.FindCoveringHashtags(CakeCoveringDefinitionInstance.OriginalDefinition.NameID));

            // Built-in coverings are always unlocked and free, so they never show a price.
            isUnlocked = true;
            price = 0;
            SetPrice(isUnlocked, price);
        }

        public void SetData(LooseProductDispenserData looseProductDispenserData)
        {
            LooseProductDispenserData = looseProductDispenserData;
            SetNameLabel(LooseProductDispenserData.LocID);
            SetCoveringIcon(LooseProductDispenserData.IconSprite);
            SetHashtags(Game.Configurations.Baking.Products.FindProductHashtags(looseProductDispenserData.ID).ToList());

            // In sandbox games every product counts as unlocked. The price is still looked up, but
            // it stays hidden while the product is unlocked.
            isUnlocked = ProductsManager.Me.IsProductUnlocked(LooseProductDispenserData.ID) || GameManager.Me.GameState.HasFlag(GameState.Sandbox);
            price = Game.Configurations.Common.Prices.GetPrice(LooseProductDispenserData.ID, AssetBundleType.PRODUCTS);
            SetPrice(isUnlocked, price);
        }

        public void SetData(FigurinesBundleData figurinesBundleData)
        {
            FigurinesBundleData = figurinesBundleData;

            SetNameLabel(FigurinesBundleData.LocID);
            SetCoveringIcon(FigurinesBundleData.IconSprite);
            SetHashtagsWithoutStrength(Game.Configurations.Baking.DecorationItems.FindFigurinesBundleHashtags(FigurinesBundleData.ID).ToList());

            isUnlocked = Game.Services.GetService<BakingService>().ContentUnlock.IsUnlocked(ContentUnlockType.FigurinesBundle, figurinesBundleData.ID);
            // Figurine bundles are priced in bake points from the content-unlock configuration,
            // not through the common price table. The number is displayed the same way.
            price = Game.Configurations.Baking.ContentUnlock.GetContentUnlockBakePoints(ContentUnlockType.FigurinesBundle, figurinesBundleData.ID);
            SetPrice(isUnlocked, price);
        }

        private void SetNameLabel(string locID)
        {
            if (nameLabel != null)
            {
                nameLabel.text = locID;
            }
        }

        private void SetCoveringIcon(Sprite sprite)
        {
            if (coveringIconImage != null)
            {
                coveringIconImage.sprite = sprite;
                // A null sprite disables the image rather than drawing it without a sprite.
                coveringIconImage.enabled = sprite != null;
            }
        }

        private void SetHashtags(List<BakingHashtag> hashtags)
        {
            tagsPanel.SetData(hashtags);
        }

        private void SetHashtagsWithoutStrength(List<string> hashtags)
        {
            // The tag view wraps these plain strings with intensity -1.
            tagsPanel.SetData(hashtags);
        }

        private void SetPrice(bool isUnlocked, float price)
        {
            pricePanel.SetActive(!isUnlocked);

            if (!isUnlocked)
            {
                // "F0" formats with no decimal places, so 149.6 is shown as 150.
                priceLabel.text = price.ToString("F0");
            }
        }

        public void HidePrice()
        {
            pricePanel.SetActive(false);
        }
    }
}
