using CS.GUI;
using Shelter.Requirements;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI.Hovers
{
    /// <summary>
    /// Hover for a dish waiting at a checkout: the recipe it was scored as, its stars and
    /// radiation, and the faction it is assigned to with whether it meets the assignment.
    /// </summary>
    public class CheckoutDishHover : GUIObjectHover
    {
        [SerializeField] private TMP_Text dishNameText;
        [SerializeField] private Image dishImage;
        [SerializeField] private GUIShelterStars starsGui;
        [SerializeField] private TMP_Text radiationText;
        [SerializeField] private GameObject factionLayout;
        [SerializeField] private TMP_Text factionNameText;
        [SerializeField] private Image factionIcon;
        [SerializeField] private GameObject requirementsMetObject;
        [SerializeField] private GameObject requirementsNotMetObject;

        public ShelterCheckoutDish HoveredDish { get; private set; }

        public void Show(ShelterCheckoutDish dish)
        {
            if (GameManager.Me.GameState.HasFlag(GameState.Shelter) && Game.CurrentShelterGameService?.WeaponManager?.CurrentWeapon != null)
            {
                return;
            }

            HoveredDish = dish;
            gameObject.SetActive(true);

            ShelterCheckoutDishScore score = dish.Score;
            dishNameText.text = Localization.Get(score.Recipe);
            dishImage.sprite = score.Recipe?.image;

            // Stars are adjusted against the quest's dish requirement, as in the checkout window.
            DishRequirement dishRequirement = dish.CheckoutChoices?.QuestRequirement as DishRequirement;
            starsGui.SetCount(Game.CurrentShelterGameService.CheckoutService.GetAdjustedDishStars(score, dishRequirement));

            // The dish's radiation next to the value the recipe should have, e.g. "12/15".
            radiationText.text = score.Recipe != null ? $"{score.Radiation}/{RadiationCalculator.Calculate(score.Recipe)}" : score.Radiation.ToString();

            ShelterFaction faction = dish.CheckoutChoices?.Faction;
            factionLayout.SetActive(faction != null);
            if (faction != null)
            {
                factionNameText.text = faction.GetLocalizedName();
                factionIcon.sprite = faction.Icon;
            }

            // Only an order or a quest requirement has anything to meet: a dish not assigned yet or
            // assigned to a simple trade shows neither message.
            bool assigned = dish.CheckoutChoices?.SpecialOrder != null || dish.CheckoutChoices?.QuestRequirement != null;
            requirementsMetObject.SetActive(assigned && dish.DoesMeetAssignedRequirements);
            requirementsNotMetObject.SetActive(assigned && !dish.DoesMeetAssignedRequirements);
        }

        protected override void Update()
        {
            base.Update();

            // Once the dish leaves the checkout (served or taken away) the hover closes.
            if (HoveredDish != null && HoveredDish.DishContainer == null)
            {
                Hide();
            }
        }

        public override void Hide()
        {
            if (IsShown)
            {
                base.Hide();
                HoveredDish = null;
            }
        }
    }
}
