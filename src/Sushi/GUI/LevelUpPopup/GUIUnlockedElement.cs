/*
 * Shows one unlocked item in the level-up popup. The struct carries a sprite and a localization
 * id, and SetData copies both onto the UI, writing the text only when a text component is
 * assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI.LevelUpPopup
{
	public class GUIUnlockedElement : MonoBehaviour
	{
		[SerializeField] private Image image;
		[SerializeField] private AutoLocalizedTextMeshProUGUI text;

		public void SetData(UnlockedElementData dataElement)
		{
			image.sprite = dataElement.sprite;
			if (text != null)
			{
				text.text = dataElement.locId;
			}
		}
	}

	public readonly struct UnlockedElementData
	{
		public readonly Sprite sprite;
		public readonly string locId;

		public UnlockedElementData(Sprite sprite, string locId)
		{
			this.sprite = sprite;
			this.locId = locId;
		}
	}
}
