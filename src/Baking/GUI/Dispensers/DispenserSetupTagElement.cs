/*
 * Shows one hashtag as a strength icon and its localized name prefixed with "#". The icon is
 * hidden when no sprite is given.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.Dispensers
{
    public class DispenserSetupTagElement : MonoBehaviour
    {
        [SerializeField]
        private Image strengthIcon;
        [SerializeField]
        private TextMeshProUGUI tagName;

        public void SetData(Sprite icon, string tag)
        {
            strengthIcon.sprite = icon;
            strengthIcon.enabled = strengthIcon.sprite != null;
            tagName.text = "#" + Localization.GetBakingHashtag(tag);
        }
    }
}
