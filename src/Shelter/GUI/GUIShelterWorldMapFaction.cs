/*
 * World map marker for a settlement faction that shows its lock, active or completed state and,
 * for active factions, the favourite product, radiation preferences, quest progress and mood cash
 * bonus.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Shelter.GUI
{
    public class GUIShelterWorldMapFaction : GUIWorldMapFactionButton
    {
        [SerializeField] private AutoLocalizedTextMeshProUGUI factionName;
        [SerializeField] private GameObject lockImage;
        [SerializeField] private GameObject completedInfo;
        [SerializeField] private GameObject activeInfo;
        [SerializeField] private TMP_Text favouriteProductName;

        [Header("Radiation")]
        [SerializeField] private GUIWorldMapFactionRadiation guiRadiation;

        [SerializeField] private Image cashBonusBackground;
        [SerializeField] private Sprite cashBonusActiveSprite;
        [SerializeField] private Sprite cashBonusInactiveSprite;
        [SerializeField] private TMP_Text cashBonusText;
        
        [Header("Quest progress")]
        [SerializeField] private Image questStateImage;
        [SerializeField] private List<Sprite> orderedQuestStateSprites;
        
        public override void UpdateState(bool isReadOnly)
        {
            base.UpdateState(isReadOnly);
            
            factionName.text = Faction.GetNameLocalizationdId();

            // At most one of the three indicators is shown: the lock for an inactive faction, the
            // active info for an active uncompleted one, and the completed info otherwise.
            lockImage.SetActive(!Faction.IsActive);
            activeInfo.SetActive(Faction.IsActive && !Faction.IsCompleted);
            completedInfo.SetActive(Faction.IsActive && Faction.IsCompleted);
            // Inactive and completed factions stop here, so their product, radiation, quest and
            // bonus visuals keep whatever they last showed.
            if (!Faction.IsActive || Faction.IsCompleted)
                return;
            
            UpdateFavouriteProduct();
            // The current radiation is passed as a one-element list against the preferred min and
            // max range.
            guiRadiation.SetData(
                Faction.MinPreferredRadiation, 
                Faction.MaxPreferredRadiation, 
                new List<int> { Faction.Radiation });

            UpdateQuestState();

            // A positive bonus gets colored formatting and the active background. A zero or
            // negative bonus gets plain formatting and the inactive sprite.
            var cashBonus = Game.Configurations.Shelter.Factions.GetMoodProfitBonus(Faction.CurrentMood);
            cashBonusText.text = cashBonus > 0
                ? ShelterPresentationUtils.FormatCashChangeColored(cashBonus)
                : ShelterPresentationUtils.FormatCashChange(cashBonus);
            
            cashBonusBackground.sprite = cashBonus > 0 ? cashBonusActiveSprite : cashBonusInactiveSprite;
        }

        private void UpdateQuestState()
        {
            // The sprite index equals the position of the first active quest in SortedQuests. For
            // example, [Completed, Active, ...] selects sprite 1. The sprite list must have at
            // least that many entries.
            for (var i = 0; i < Faction.SortedQuests.Count; i++)
            {
                var factionQuest = Faction.SortedQuests[i];
                if (factionQuest.State != FactionQuestState.Active)
                    continue;

                questStateImage.sprite = orderedQuestStateSprites[i];
                return;
            }
            
            // If no quest is active, the last sprite is used.
            questStateImage.sprite = orderedQuestStateSprites[orderedQuestStateSprites.Count - 1]; //complete
        }
        
        private void UpdateFavouriteProduct()
        {
            var productGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(Faction.FavouriteProductId);
            favouriteProductName.text = Localization.Get(productGroup);
        }

        private void OnDisable()
        {
            // OnPointerExit ignores its argument, so passing null clears the hover indicator and
            // IsSelected when the marker is disabled.
            OnPointerExit(null);
        }
    }
}
