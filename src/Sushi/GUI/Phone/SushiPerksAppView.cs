/*
 * Lists every perk from the skill system, lets bought perks be switched on or off, and opens a
 * purchase pop-up for perks that can be bought. Each show reloads the list, subscribes once to
 * language, controller and perk point changes, and selects the first row; hiding removes those
 * subscriptions. After any change, all displayed rows refresh their views.
 */
namespace Sushi.GUI.Phone
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Baking.GUI.PhoneUI;
    using Baking.GUI.PhoneUI.PerkHub;
    using CS.GUI;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using LanleTix;
    
    public class SushiPerksAppView : MobileAppView
    {
        [Serializable]
        public class PerksListPanel : UIContentPanel<SushiPerksAppView, SushiPerkListElement, BasicPerk>
        {
            protected override void SetData(SushiPerkListElement uiElement, BasicPerk dataElement)
            {
                // Each row gets the view's select and buy handlers as callbacks.
                uiElement.SetData(dataElement, parentBehaviour.HandlePerkElementOnSelect, parentBehaviour.HandlePerkElementOnBuy);
            }
        }
        
        [SerializeField]
        private PerksListPanel perksListPanel;

        [SerializeField]
        private BuyPerkPopUp buyPerkPopUp;

        [SerializeField]
        protected GUIJoystickScrollViewUpdater scrollTracker;
        
        [SerializeField]
        private Scrollbar scrollBar;
        
        /// <summary>
        /// Guards against subscribing twice across repeated shows without a hide in between.
        /// </summary>
        private bool attachedToEvents;
        
        protected override bool ShouldDisplayVirtualCursor => false;

        private IReadOnlyList<SushiPerkListElement> SpawnedPerkElements => perksListPanel.DisplayedElements;

        private void Update()
        {
            if (Game.Input.JoystickControl)
            {
                // The scroll tracker follows the selected row only while the vertical camera axis
                // is exactly zero, so it does not override manual scrolling.
                if (Game.Input.CameraVertical.GetAxis() == 0f)
                {
                    scrollTracker.Update(SpawnedPerkElements.Select(x => x.gameObject), false);
                }

                if (scrollBar.isActiveAndEnabled)
                {
                    // Scrolls by stick input at a fixed speed of 10 while the scrollbar is active.
                    FakeCanvasPointer.ControlVerticalScroll(scrollBar, 10f, false, false);
                }
            }
        }

        protected override void OnDisable()
        {
            // The pop-up is hidden before base disabling so it does not stay open when the view
            // returns.
            buyPerkPopUp.Hide();
            base.OnDisable();
        }

        protected override void OnShowView()
        {
            base.OnShowView();

            // Reloaded on every show, after which every row refreshes.
            UpdateView(TemporalSingleton<SkillSystem>.Me.GetAllPerks());

            if (!attachedToEvents)
            {
                Localization.OnLanguageChange += OnLanguageChange;
                Game.Input.OnControllerChanged += MeOnOnControllerChanged;
                Game.CurrentSushiGameService.PlayerStats.PerkPointsChanged += RefreshElementViews;
                attachedToEvents = true;
            }

            SelectFirstValid();
        }
        
        private void SelectFirstValid()
        {
            // Needs at least one displayed perk row; it is also called after controller changes to
            // restore a selection.
            EventSystem.current.SetSelectedGameObject(SpawnedPerkElements[0].gameObject);
        }
        
        private void MeOnOnControllerChanged(Rewired.ControllerType type)
        {
            SelectFirstValid();
        }

        protected override void OnHideView()
        {
            base.OnHideView();

            if (attachedToEvents)
            {
                Localization.OnLanguageChange -= OnLanguageChange;
                Game.Input.OnControllerChanged -= MeOnOnControllerChanged;
                Game.CurrentSushiGameService.PlayerStats.PerkPointsChanged -= RefreshElementViews;
                attachedToEvents = false;
            }
        }

        public override bool Back()
        {
            // While the pop-up is open, Back reports the input as handled and does nothing else.
            if (buyPerkPopUp.gameObject.activeSelf)
            {
                return true;
            }

            return base.Back();
        }
        
        /// <summary>
        /// Rebuilds the whole list so row texts follow the new language.
        /// </summary>
        private void OnLanguageChange(string language)
        {
            UpdateView(TemporalSingleton<SkillSystem>.Me.GetAllPerks());
        }

        private void UpdateView(List<BasicPerk> perksToDisplay)
        {
            perksListPanel.UpdateView(perksToDisplay);
            RefreshElementViews();
        }

        private void RefreshElementViews()
        {
            foreach (SushiPerkListElement perkListElement in perksListPanel.DisplayedElements)
            {
                perkListElement.RefreshView();
            }
        }

        private void HandlePerkElementOnSelect(SushiPerkListElement perkElement)
        {
            // Unbought perks ignore selection; a bought one flips its unlock state, e.g. unlocked
            // becomes locked.
            if (!TemporalSingleton<SkillSystem>.Me.IsPerkBought(perkElement.AssignedPerk.ID))
            {
                return;
            }

            perkElement.AssignedPerk.ForceSetUnlock(!perkElement.AssignedPerk.IsUnlock);

            foreach (SushiPerkListElement perkListElement in perksListPanel.DisplayedElements)
            {
                perkListElement.RefreshView();
            }
        }
        
        private void HandlePerkElementOnBuy(SushiPerkListElement perkElement)
        {
            // Nothing opens when the perk cannot be bought; otherwise the pop-up gets the perk and
            // its required points.
            if (!SushiSkillSystem.Me.CanBuyPerk(perkElement.AssignedPerk))
            {
                return;
            }

            buyPerkPopUp.Show(perkElement.AssignedPerk, SushiSkillSystem.Me.GetRequiredPerkPointsForPerk(perkElement.AssignedPerk),
                null, () =>
                {
                    SushiSkillSystem.Me.BuyPerk(perkElement.AssignedPerk);

                    foreach (SushiPerkListElement perkListElement in perksListPanel.DisplayedElements)
                    {
                        perkListElement.RefreshView();
                    }
                });
        }
    }
}
