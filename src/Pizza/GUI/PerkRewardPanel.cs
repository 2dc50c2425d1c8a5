/*
 * Lets the player choose a single perk from a list, keeping the chosen id in PickedPerkID, where 0
 * means nothing is picked. The first SetData copies the candidates and resets the pick; the second
 * subscribes to controller changes, refreshes the summary icon and buttons, and fills the list.
 * Each row toggles through its callback: clicking the picked perk clears it, while clicking
 * another picks it and clears the check mark on every other row. The next and confirm buttons need
 * a pick and also ask the optional lock checks that the owning window installs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Configuration;
using CS.GUI;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace Pizza.GUI
{
    public class PerkRewardPanel : MonoBehaviour, IRewardSelectionPanel
    {
        [SerializeField]
        private Image perkIcon;

        [SerializeField]
        private Image perkIconBackground;

        [SerializeField]
        private PerksList perksList;

        [SerializeField]
        private Button nextButton;

        [SerializeField]
        private Button confirmButton;

        [SerializeField]
        private Sprite perkSelectedBackground;

        [SerializeField]
        private Sprite perkNotSelectedBackground;
        
        [SerializeField]
        protected GUIJoystickScrollViewUpdater scrollTracker;

        /// <summary>
        /// Null until the first SetData; the second SetData passes it to UpdateView, so the two
        /// calls must come in that order.
        /// </summary>
        private List<int> perksToPickFrom;

        [Serializable]
        private class PerksList : UIContentPanel<PerkRewardPanel, RewardSelectionPerk, int>
        {
            protected override void SetData(RewardSelectionPerk uiElement, int dataElement)
            {
                uiElement.Init(dataElement, delegate(int perkID)
                {
                    if (parentBehaviour.PickedPerkID == perkID)
                    {
                        parentBehaviour.ClearPerk();
                    }
                    else
                    {
                        parentBehaviour.PickPerk(perkID);
                    }
                    // The row redraws from this answer, so clicking the current pick shows it
                    // unselected.
                    return parentBehaviour.PickedPerkID == perkID;
                });
            }
        }

        public int PickedPerkID { get; private set; }

        public static event Action Showed;

        /// <summary>
        /// Treats perk ids as positive; 0 is the empty value set by SetData and ClearPerk.
        /// </summary>
        public bool RewardsSelected => PickedPerkID > 0;

        /// <summary>
        /// When set and returning true, the matching button stays disabled even with a perk picked;
        /// null means no outside lock.
        /// </summary>
        public Func<bool> NextButtonLockedCheck;
        public Func<bool> ConfirmButtonLockedCheck;

        private void Update()
        {
            if (Game.Input.JoystickControl)
            {
                scrollTracker.Update(perksList.DisplayedElements.Select(x => x.background.gameObject), false);
            }
        }
        
        private void OnDisable()
        {
            Game.Input.OnControllerChanged -= this.MeOnOnControllerChanged;
        }

        public void SetData(List<int> perksToPickFrom)
        {
            this.perksToPickFrom = new List<int>(perksToPickFrom);
            PickedPerkID = 0;
        }

        public void SetData(PrestigeLevelInfo levelInfo)
        {
            Game.Input.OnControllerChanged += this.MeOnOnControllerChanged;
            RefreshAfterPerk();
            perksList.UpdateView(perksToPickFrom);

            if(Game.Input.JoystickControl)
            {
                Game.Coroutines.StartWaitForNextFrame(() => 
                {
                    perksList.DisplayedElements.Select(x => x.SelectionButton).SetAutoNavigation(true);
                    EventSystem.current.SetSelectedGameObject(perksList.DisplayedElements[0].SelectionButton.gameObject);
                });
            }


            Showed?.Invoke();
        }

        protected virtual void OnDestroy()
        {
            // Drops the delegates, which the window installs as lambdas over its own state.
            NextButtonLockedCheck = null;
            ConfirmButtonLockedCheck = null;
        }
        private void PickPerk(int id)
        {
            PickedPerkID = id;
            RefreshAfterPerk();
            // Gives radio-button behaviour: other rows are cleared here, and the clicked row
            // redraws itself from the callback's return value.
            foreach (RewardSelectionPerk item in perksList.DisplayedElements)
            {
                if (item.Id != id)
                {
                    item.Clear();
                }
            }
        }

        private void ClearPerk()
        {
            PickedPerkID = 0;
            RefreshAfterPerk();
        }

        private void RefreshAfterPerk()
        {
            bool perkPicked = PickedPerkID > 0;
            perkIconBackground.sprite = (perkPicked ? perkSelectedBackground : perkNotSelectedBackground);
            perkIcon.enabled = perkPicked;
            // The icon sprite changes only when the perk resolves; otherwise the previous sprite
            // stays while the icon is enabled.
            if (perkPicked && SkillSystem.TryGetPerkStatic<BasicPerk>(PickedPerkID, out var perk))
            {
                perkIcon.sprite = PizzaSkillSystem.Me.GetPerkSprite(perk);
            }
			// Example: with a perk picked and NextButtonLockedCheck returning true, the next
			// button stays disabled; with a null check, it depends on the pick alone.
			nextButton.interactable = (perkPicked && ((NextButtonLockedCheck!=null) ? (!NextButtonLockedCheck()) : true));
			confirmButton.interactable = perkPicked && ((ConfirmButtonLockedCheck != null) ? (!ConfirmButtonLockedCheck()) : true);
        }

        private void MeOnOnControllerChanged(ControllerType type)
        {
            if (type == ControllerType.Joystick)
            {
                perksList.DisplayedElements.Select(x => x.SelectionButton).SetAutoNavigation(true);
                EventSystem.current.SetSelectedGameObject(perksList.DisplayedElements[0].SelectionButton.gameObject);
            }
        }
    }
}
