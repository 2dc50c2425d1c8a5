/*
 * Shows one numbered lore entry. SetData writes the 1-based index followed by "#" (e.g. 3 gives
 * "3#") and hands the entry's localization id to the auto-localized text.
 */
using TMPro;
using UnityEngine;

namespace Shelter.GUI
{
	public class GUIWorldMapLoreEntry : MonoBehaviour
	{
		[SerializeField] private TMP_Text separatorText = null;
		[SerializeField] private AutoLocalizedTextMeshProUGUI entryText = null;

		public void SetData(int index, string textLocId)
		{
			separatorText.text = $"{index}#";
			entryText.text = textLocId;
		}
	}
}
