/*
 * Shows a hover for one rifle. Show sets the name and icon once, and on every unpaused frame
 * Refresh redraws the loaded ammo against the magazine size, the carried ammo, and the locked or
 * unlocked state of each configured upgrade. Update also shows the pickup hint while the player
 * holds nothing, and hides the hover once no rifle is set.
 */
using System.Collections.Generic;
using CS.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI.Hovers
{
    /// <summary>
    /// Hover for the rifle lying in the world: name, icon, loaded ammo against the magazine size,
    /// the ammo carried for reloading, and which upgrades are unlocked.
    /// </summary>
    public class GUIHoverRifle : GUIObjectHover
    {
        /// <summary>
        /// There is one row per upgrade listed in the inspector; the name text may be left empty,
        /// but the two state objects are always toggled.
        /// </summary>
        [System.Serializable]
        private class UpgradeRow
        {
            public Rifle.Upgrade upgrade;
            public AutoLocalizedTextMeshProUGUI upgradeName;
            public GameObject unlockedObject;
            public GameObject lockedObject;
        }

        [SerializeField] private AutoLocalizedTextMeshProUGUI rifleName;
        [SerializeField] private Image rifleIcon;
        [SerializeField] private TMP_Text loadedAmmoText;
        [SerializeField] private TMP_Text reloadableAmmoText;
        [SerializeField] private GameObject reloadableAmmoBackground;
        [SerializeField] private List<UpgradeRow> upgradeRows = new List<UpgradeRow>();

        private Rifle displayed;

        public void Show(Rifle rifle)
        {
            displayed = rifle;
            gameObject.SetActive(true);

            rifleName.text = "dummy_" + rifle.id;
            rifleIcon.sprite = rifle.Icon;
            Refresh();
        }

        private void Refresh()
        {
            // For example, 3 loaded rounds in a 5-round magazine read "3/5".
            loadedAmmoText.text = displayed.LoadedAmmo + "/" + displayed.MagazineSize;

            // Carried ammo is not counted in sandbox play, as with the ammo spawner hover.
            reloadableAmmoBackground.SetActive(!GameManager.Me.IsSandboxMode);
            // The text is still set in sandbox mode; only its background is hidden.
            reloadableAmmoText.text = displayed.ReloadableAmmo.ToString();

            foreach (var row in upgradeRows)
            {
                bool unlocked = displayed.HasUpgrade(row.upgrade);
                if (row.upgradeName != null)
                {
                    row.upgradeName.text = Rifle.GetUpgradeLocId(row.upgrade);
                }
                row.unlockedObject.SetActive(unlocked);
                row.lockedObject.SetActive(!unlocked);
            }
        }

        protected override void Update()
        {
            base.Update();

            if (GameManager.Paused)
            {
                return;
            }

            if (displayed == null)
            {
                Hide();
                return;
            }

            if (Player.Me.ActiveMovable == null)
            {
                // The pickup hint shows only while the player holds no movable object.
                Game.Input.LeftClick.ShowUIHint("tut_pickup");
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
