/*
 * Shows a hover for one plant pot and redraws it on every unpaused frame from the pot's live
 * state. It shows the seedling or empty-pot header and the watered or not-watered object. It also
 * shows the monster chance while the seedling grows, and one row per active booster. Show refuses
 * to open while the shelter player holds a weapon, and Update hides the hover once no pot is set.
 */
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using Shelter.Farm;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI.Hovers
{
    /// <summary>
    /// Hover for a farm plant pot: the seedling in it (or the empty pot), whether it is watered,
    /// the chance that it grows a monster and the boosters applied to it. It refreshes every frame,
    /// since watering and boosters change while the pot is hovered.
    /// </summary>
    public class GUIHoverPlantPot : GUIObjectHover
    {
        /// <summary>
        /// There is one prefab row per booster slot; rows beyond the number of active boosters are
        /// hidden.
        /// </summary>
        [System.Serializable]
        private class BoosterRow
        {
            public GameObject root;
            public Image icon;
            public TMP_Text description;
        }

        [SerializeField] private AutoLocalizedTextMeshProUGUI headerText;
        [SerializeField] private Image headerIcon;
        [SerializeField] private string emptyPotLocId;
        [SerializeField] private Sprite emptyPotIcon;
        [SerializeField] private GameObject wateredObject;
        [SerializeField] private GameObject notWateredObject;
        [SerializeField] private GameObject monsterChanceLayout;
        [SerializeField] private TMP_Text monsterChanceText;
        [SerializeField] private List<BoosterRow> boosterRows = new List<BoosterRow>();

        private PlantPot displayed;

        public void Show(PlantPot plantPot)
        {
            // No pot hover opens while a weapon is equipped in the shelter; the previously
            // displayed pot stays as it was.
            if (GameManager.Me.GameState.HasFlag(GameState.Shelter) && Game.CurrentShelterGameService?.WeaponManager?.CurrentWeapon != null)
            {
                return;
            }

            displayed = plantPot;
            gameObject.SetActive(true);
            Refresh();
        }

        private void Refresh()
        {
            Seedling seedling = displayed.Seedling;

            if (seedling != null)
            {
                // The header gets a key built from the seedling id; an empty pot uses the
                // configured key and icon instead.
                headerText.text = "dummy_" + seedling.id;
                headerIcon.sprite = seedling.Icon;
            }
            else
            {
                headerText.text = emptyPotLocId;
                headerIcon.sprite = emptyPotIcon;
            }

            wateredObject.SetActive(displayed.IsWatered);
            notWateredObject.SetActive(!displayed.IsWatered);

            // The monster chance only matters while the seedling is still growing.
            bool growing = seedling != null && (seedling.CurrentState == Seedling.SeedlingState.Default || seedling.CurrentState == Seedling.SeedlingState.FirstDayGrown);
            monsterChanceLayout.SetActive(growing);
            if (growing)
            {
                // The chance is a fraction shown as a rounded percent; for example, 0.237 becomes
                // "24%".
                monsterChanceText.text = Mathf.RoundToInt(displayed.CurrentChanceToSpawnMonster * 100f) + "%";
            }

            IReadOnlyList<Booster.Types> boosters = displayed.PlantPotBoosters.ActiveBoosters;
            for (int i = 0; i < boosterRows.Count; i++)
            {
                if (i < boosters.Count)
                {
                    // Active booster i fills row i with the icon and localized short description
                    // of the first configuration entry of its type. Boosters beyond the row count
                    // are not shown.
                    var boosterData = Game.Configurations.Shelter.Farm.BoostersData.FirstOrDefault(x => x.type == boosters[i]);
                    boosterRows[i].root.SetActive(true);
                    boosterRows[i].icon.sprite = boosterData.icon;
                    boosterRows[i].description.text = Localization.Get(boosterData.shortDescriptionLocalizationKey);
                }
                else
                {
                    boosterRows[i].root.SetActive(false);
                }
            }
        }

        protected override void Update()
        {
            base.Update();

            // While the game is paused, the hover neither refreshes nor closes.
            if (GameManager.Paused)
            {
                return;
            }

            if (displayed == null)
            {
                Hide();
                return;
            }

            Refresh();
        }

        public override void Hide()
        {
            // Hide only reaches the base when the hover is shown, so repeated calls do nothing.
            if (IsShown)
            {
                base.Hide();
            }
        }
    }
}
