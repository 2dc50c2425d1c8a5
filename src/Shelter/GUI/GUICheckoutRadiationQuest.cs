/*
 * Panel that stands in for the quest element list when the quest has a radiation requirement. Show
 * stores the requirement and context, sets the texts, and refreshes at once. While the panel is
 * enabled it listens for checkout point choice changes: on each one it redraws the faction's
 * current and predicted radiation and, for the selected point, chooses between the assign button
 * and the info button. Both buttons forward to the checkout selection window's simple-trade
 * actions.
 */
using System.Collections.Generic;
using Shelter.Requirements;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI
{
    public class GUICheckoutRadiationQuest : MonoBehaviour
    {
        [SerializeField] private Button assignButton;
        [SerializeField] private Button infoButton;
        [SerializeField] private Image factionIcon;
        [SerializeField] private AutoLocalizedTextMeshProUGUI objectiveText;
        [SerializeField] private AutoLocalizedTextMeshProUGUI hintText;
        [SerializeField] private GUIWorldMapFactionRadiation guiRadiation;
        [SerializeField] private List<GUIConnectingLine> lines;
        
        private RadiationRequirement rr;
        private GUIShelterCheckout.Context checkoutContext;

        public bool IsActive => this.gameObject.activeSelf;
        public Button ActiveButton => this.assignButton.gameObject.activeSelf ? this.assignButton : this.infoButton;

        private void Start()
        {
            // The listeners are bound through the GUIShelter singleton at Start, so it must exist
            // the first time this panel starts.
            this.assignButton.onClick.AddListener(LanleTix.TemporalSingleton<GUIShelter>.Me.Checkout.Selection.SelectSimpleTrade);
            this.infoButton.onClick.AddListener(LanleTix.TemporalSingleton<GUIShelter>.Me.Checkout.Selection.ShowSimpleTradeInfo);
        }

        private void OnEnable()
        {
            ShelterCheckoutSpawnPoint.ChoicesChanged += OnAssignmentChanged;
        }

        private void OnDisable()
        {
            ShelterCheckoutSpawnPoint.ChoicesChanged -= OnAssignmentChanged;
        }

        public void Show(GUIShelterCheckout.Context checkoutContext, RadiationRequirement rr)
        {
            this.objectiveText.text = rr.LocalizedDescription;
            // Both hints are localization keys for the auto-localized text. Only GreaterEqual gets
            // the "above" hint, and every other comparison gets "below".
            this.hintText.text = rr.ComparisonType == ComparisonType.GreaterEqual
                ? "shelter_checkout_radiationAboveCamp"
                : "shelter_checkout_radiationBelowCamp";
            this.rr = rr;
            this.checkoutContext = checkoutContext;
            // The context's own point is passed so that the buttons and the graph reflect the
            // current assignment before the panel is activated.
            OnAssignmentChanged(checkoutContext.checkoutPoint);
            
            this.gameObject.SetActive(true);
        }

        private void UpdateRadiation()
        {
            // Missing requirement or dish score hides the panel; Hide's default context has no
            // score, so later refreshes after Hide also land here.
            if (this.rr == null || this.checkoutContext.dishScore == null)
            {
                this.gameObject.SetActive(false);
                return;
            }
            var faction = this.rr.Owner.Faction;
            var predictionAfter = Game.CurrentShelterGameService.CheckoutService.GetPredictedFactionRadiation(faction, this.checkoutContext.dishScore);
            
            // The graph receives two values against the faction's preferred range: the radiation
            // now, then the prediction if this dish's score is applied.
            this.guiRadiation.SetData(faction.MinPreferredRadiation, faction.MaxPreferredRadiation, new List<int>()
            {
                faction.Radiation, predictionAfter
            });
            foreach (var guiConnectingLine in this.lines)
            {
                guiConnectingLine.UpdateLine();
            }
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
            // Resetting the context drops the stored dish score and checkout point.
            this.checkoutContext = default;
        }
        
        private void OnAssignmentChanged(ShelterCheckoutSpawnPoint checkoutPoint)
        {
            // The redraw runs before the filter, so a change at any checkout point updates the
            // graph.
            this.UpdateRadiation();
            
            // is selected dish
            if (checkoutPoint != this.checkoutContext.checkoutPoint)
            {
                return;
            }
            
            var dish = checkoutPoint.CurrentlySlottedDish;
            // A dish is "allowed" when nothing is slotted or it is assigned to a quest or special
            // order. Otherwise the info button replaces assign. The same rule is used in
            // GUICheckoutSelection.
            var dishIsAllowed = dish == null || dish.CheckoutChoices.FactionQuest != null ||
                                dish.CheckoutChoices.SpecialOrder != null;
            this.assignButton.gameObject.SetActive(dishIsAllowed);
            this.infoButton.gameObject.SetActive(!dishIsAllowed);
        }
    }
}
