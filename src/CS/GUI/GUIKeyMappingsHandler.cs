using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static BC.GamingPlatforms.GamingPlatformManager;

namespace CS.GUI
{
	/// <summary>
	/// Groups purchased add-on key mapping rows under one spawned header per add-on each time the
	/// object is enabled.
	/// </summary>
	public class GUIKeyMappingsHandler : MonoBehaviour
	{
		[SerializeField]
		private List<GUIKeyMappingRow> keyMappingRows;

		[SerializeField]
		private GameObject groupHeaderPrefab;

		[SerializeField]
		private Transform headersParent;

		private Dictionary<GameObject, DLCService.Dlcs> spawnedHeaders = new Dictionary<GameObject, DLCService.Dlcs>();

		private void OnEnable()
		{
			// Go through the defined DLCs and check if they are present. Add to a list
			List<DLCService.Dlcs> availableDlcs = new List<DLCService.Dlcs>();

			foreach (DLCService.DlcNameEnumPair pair in Game.DLC.DlcNameEnumPairs)
			{
				if (pair.Dlc == DLCService.Dlcs.Default)
				{
					// Just some safety against an improper config. There's no purpose for the user to see Default's localized as header.
					Debug.Log("Skipping base game key mappings, continue");
					continue;
				}

				// A pack counts as available only when the lookup succeeds and reports it as
				// purchased; a failed lookup leaves it out.
				if (InAppPurchases.IsDlcPurchased(pair.DlcName, out bool isPurchased))
				{
					if (isPurchased)
					{
						availableDlcs.Add(pair.Dlc);
					}
				}
			}

			// Go through the DLCs that are purhased, and use a header if there's some key mappings for it. Group them to same parent.
			foreach (DLCService.Dlcs availableDlc in availableDlcs)
			{
				// Is there any Key mappings available for this ? If the key mapping doesn't exists, just skip it.
				if (!this.keyMappingRows.Any(x => x.TargetDlc == availableDlc))
				{
					continue;
				}

				// Check if there is a header that we've already added
				if (!this.spawnedHeaders.ContainsValue(availableDlc))
				{
					GameObject spawnedGo = UnityEngine.Object.Instantiate(this.groupHeaderPrefab, this.headersParent);

					// Get loc for header
					DLCService.DlcLocalizationKeyPair locKeyPair = Game.DLC.DlcLocalizationPairs.FirstOrDefault(x => x.Dlc == availableDlc);

					// Without a localization pair the header still spawns and keeps the prefab's
					// text.
					if (locKeyPair != null)
					{
						spawnedGo.GetComponent<GUIKeyMappingGroupHeader>().SetText(locKeyPair.LocalizationKey);
					}

					this.spawnedHeaders.Add(spawnedGo, availableDlc);
				}
			}

			// Loop through all the rows, and set to the correct parent, if the DLC is purchased
			foreach (GUIKeyMappingRow keyMappingRow in this.keyMappingRows)
			{
				if (availableDlcs.Contains(keyMappingRow.TargetDlc))
				{
					// Every row whose pack is available has a header here, since the loop above
					// creates one whenever any row targets that pack.
					KeyValuePair<GameObject, DLCService.Dlcs> spawnedHeaderForDlc = this.spawnedHeaders.FirstOrDefault(x => x.Value == keyMappingRow.TargetDlc);
					Transform parent = spawnedHeaderForDlc.Key.transform;

					// Rows for packs not purchased keep their current parent.
					keyMappingRow.transform.SetParent(parent);
				}
			}
		}
	}
}
