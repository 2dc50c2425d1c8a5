/*
 * Shows one savegame's details: its thumbnail picture and the statistics that Game.SaveLoadManager
 * holds under the save's name. SetData fills every field. When no statistics exist it writes zeros
 * and hides the option rows. OnDisable destroys the thumbnail texture.
 */
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI
{
    public class GUISaveInfo : MonoBehaviour
    {
        [SerializeField] private Image saveImage;
        [SerializeField] private Text daysValue;
        [SerializeField] private Text moneyValue;
        [SerializeField] private Text timeValue;
        [SerializeField] private GUIFameLevel fameLevel;
        [SerializeField] private GUIDifficultyLevel difficultyLevel;
        [SerializeField] private Text customMenuStatus;
        [SerializeField] private Text relaxModeStatus;

        private string SettingEnabled => Localization.Get("setting_on");
        private string SettingDisabled => Localization.Get("setting_off");

        public void SetData(GUISaveLoad.BasicSavegameData data)
        {
            // The picture is loaded from the save path only when data holds none yet; if that also
            // yields null, the image is switched off.
            if (data.miniature == null)
            {
                data.miniature = Game.SaveLoadManager.LoadSavesPic(data.path);
            }

            saveImage.sprite = data.miniature == null ? null : data.miniature.ToSprite();
            saveImage.enabled = saveImage.sprite != null;

            SaveSheet.Thumbnail stats = Game.SaveLoadManager.GetThumbnail(data.name);
            if (stats != null)
            {
                // The stored day counts from zero, so a stored day 0 is shown as 1.
                daysValue.text = (stats.day + 1).ToString("F0");
                moneyValue.text = stats.money.ToString("F0");
                timeValue.text = stats.dayTime.ToString("F2");
                fameLevel.SetFameLevel(stats.fameLevel);
                customMenuStatus.text = stats.isCustomMenuOn > 0 ? SettingEnabled : SettingDisabled;
                relaxModeStatus.text = stats.isRelaxModeOn > 0 ? SettingEnabled : SettingDisabled;

                // Each option flag has three states: above 0 shows on, 0 shows off, and a negative
                // value hides the option's parent row.
                customMenuStatus.transform.parent.gameObject.SetActive(stats.isCustomMenuOn >= 0);
                relaxModeStatus.transform.parent.gameObject.SetActive(stats.isRelaxModeOn >= 0);
            }
            else
            {
                daysValue.text = "0";
                moneyValue.text = "0";
                timeValue.text = "0";
                fameLevel.SetFameLevel(0);
                customMenuStatus.text = SettingDisabled;
                relaxModeStatus.text = SettingDisabled;

                customMenuStatus.transform.parent.gameObject.SetActive(false);
                relaxModeStatus.transform.parent.gameObject.SetActive(false);
            }
            // Difficulty is set to 1 for every save, whatever the statistics hold.
            difficultyLevel.SetDifficulty(1, false);
        }

        private void OnDisable()
        {
            // Only the texture of the current sprite is destroyed, and SetData builds a new sprite
            // from data.miniature on each call.
            if (saveImage.sprite != null)
            {
                Destroy(saveImage.sprite.texture);
            }
        }
    }
}
