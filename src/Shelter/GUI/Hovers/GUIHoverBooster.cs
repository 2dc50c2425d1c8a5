/*
 * Shows either a dropped booster or a booster spawn spot, with the name, icon and quantity taken
 * from the farm configuration entry whose type matches. The spot variant also shows a description,
 * the spawner's current count and a warning for the C60 type; the booster variant hides those
 * parts. Both keep the shown object in displayed, and Update hides the hover once it is null.
 */
using TMPro;
using System.Linq;
using UnityEngine.UI;
using CS.GUI;
using UnityEngine;
using Configuration;
using Shelter.GUI;
using static Configuration.ShelterFarmConfigurationNode;

namespace Shelter.GUI.Hovers
{
	public class GUIHoverBooster : GUIObjectHover
	{
		[SerializeField] TMP_Text boosterDescription = null;
		[SerializeField] TMP_Text boosterName = null;
		[SerializeField] TMP_Text boosterQuantity = null;
        [SerializeField] Image boosterIcon = null;
        [SerializeField] TMP_Text spawnerCount = null;
        [SerializeField] private GameObject countBackground;
        [SerializeField] private GameObject separatorGameObject;
        [SerializeField] private GameObject descriptionGameObject;
        [SerializeField] private GameObject warningLayout;
        private Clickable displayed;

        public void Show (Booster booster)
		{
		    if (HideHoverDueToRifle())
		    {
		        return;
		    }

		    this.gameObject.SetActive(true);
            displayed = booster;
            // Count, separator and description are spawn-spot parts, so they are switched off for
            // a single booster, and the count text is cleared.
            countBackground.SetActive(false);
            separatorGameObject.SetActive(false);
            descriptionGameObject.SetActive(false);
            
            spawnerCount.text = "";
            
		    var boosterData = Game.Configurations.Shelter.Farm.BoostersData.FirstOrDefault (x => x.type == booster.CurrentType);
		    
            boosterName.text = Localization.Get(boosterData.nameLocalizationKey);
		    
            // Uses the booster's own FakeQuantity, while the spot overload shows the configured
            // boosterQuantity.
            boosterQuantity.text = PresentationUtils.GetBoosterQuantity(booster.FakeQuantity);
            
		    boosterIcon.sprite = boosterData.icon;
		}
		
		public void Show (BoosterSpawnSpot boosterSpawnSpot)
		{
		    if (HideHoverDueToRifle())
		    {
		        return;
		    }
		    
            this.gameObject.SetActive(true);
		    displayed = boosterSpawnSpot;
		    
            // The count background is hidden in sandbox mode.
            countBackground.SetActive(!GameManager.Me.IsSandboxMode);
            separatorGameObject.SetActive(true);
            descriptionGameObject.SetActive(true);
            
		    // The warning shows only for spots of type C60.
		    warningLayout.SetActive(boosterSpawnSpot.SpotType == Booster.Types.C60);
            var boosterData = Game.Configurations.Shelter.Farm.BoostersData.FirstOrDefault (x => x.type == boosterSpawnSpot.SpotType);
            
		    boosterDescription.text = Localization.Get(boosterData.descriptionLocalizationKey);
		    
		    spawnerCount.text = boosterSpawnSpot.GetCurrentBoosterCount().ToString();
            
		    boosterQuantity.text = PresentationUtils.GetBoosterQuantity(boosterData.boosterQuantity);
            
		    boosterName.text = Localization.Get(boosterData.nameLocalizationKey);
            
		    boosterIcon.sprite = boosterData.icon;

		}

        private static bool HideHoverDueToRifle()
        {
            if (GameManager.Me.GameState.HasFlag(GameState.Shelter) && Game.CurrentShelterGameService?.WeaponManager?.CurrentWeapon != null)
            {
                return true;
            }
            return false;
        }

        protected override void Update()
        {
            // While paused, base.Update, the pickup hint and the auto-hide are all skipped.
            if (GameManager.Paused)
            {
                return;
            }

            base.Update();

            // The pickup hint shows only while the player holds no movable.
            if (Player.Me.ActiveMovable == null)
            {
                Game.Input.LeftClick.ShowUIHint("tut_pickup");
            }

            if (displayed == null)
            {
                Hide();
            }
        }

        public override void Hide ()
		{
			// Guarded by IsShown, so the per-frame call from Update after displayed becomes null
			// does nothing once the hover is hidden.
			if (IsShown)
			{
			    base.Hide();
			}
		}
	}
}
