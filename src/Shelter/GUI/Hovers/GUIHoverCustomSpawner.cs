/*
 * Shows a custom spawner's name and item icon, with an item count badge that is hidden when the
 * count is zero or in sandbox mode. Nothing is shown in Shelter state while a weapon is equipped,
 * and Update hides the hover once the displayed spawner is null.
 */
using CS.GUI;
using Shelter;
using Shelter.Farm;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI.Hovers
{
    public class GUIHoverCustomSpawner : GUIObjectHover
    {
        [SerializeField] private AutoLocalizedTextMeshProUGUI spawnerName;
        [SerializeField] private Image spawnerIcon;
        [SerializeField] private TMP_Text itemCount;
        [SerializeField] private GameObject itemCountBackground;

        private CustomSpawner displayed;
        public void Show(CustomSpawner customSpawner)
        {
            if (GameManager.Me.GameState.HasFlag(GameState.Shelter) && Game.CurrentShelterGameService?.WeaponManager?.CurrentWeapon != null)
            {
                return;
            }
            
            displayed = customSpawner;
            gameObject.SetActive(true);

            spawnerName.text = customSpawner.GetLocalizationString();
            
            spawnerIcon.sprite = customSpawner.GetItemIconTemplate();


            if (customSpawner.ItemCount == 0 || GameManager.Me.IsSandboxMode)
            {
                itemCountBackground.SetActive(false);
            }
            else
            {
                // The text is written only in this branch, so when the badge is hidden it keeps
                // its last value.
                itemCount.text = customSpawner.ItemCount.ToString();
                itemCountBackground.SetActive(true);
            }
        }

        private void Update()
        {
            if (displayed == null)
            {
                Hide();
            }
        }
    }
}
