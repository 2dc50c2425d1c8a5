/*
 * Fills the perks window each time it is shown. InitView runs once and, in Sandbox, spawns a
 * toggleable item for every sandbox-enabled perk. Outside Sandbox, PrepareView rebuilds the bought
 * perks plus locked slots whenever the bought count differs from the last build.
 * RefreshLocalization then relocalizes the spawned items if the language changed in the meantime.
 * ToggleViewElements sets the scroll area's height and turns scrolling on for Sandbox and off
 * otherwise, while spawnedElements tracks every spawned object so ClearView can destroy them.
 */
namespace CS.GUI.ScreenUI
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.UI;

	public class ScreenGUIPerks : ScreenGUIWindowBase
	{
		[SerializeField]
		private GUIPerkItem prefabPerk;
		[SerializeField]
		private GUILockedItem prefabLockedPerk;
		[SerializeField]
		private RectTransform content;
		[SerializeField]
		private GameObject sandboxPerksInfo;
		[SerializeField]
		private TooltipAgent tooltipReceiver;
		
		[Header("ScrollRect Data")]
		[SerializeField] private RectTransform scrollArea;
		[SerializeField] private ScrollRect scrollRect;
		[SerializeField] private Mask viewportMask;
		[SerializeField] private Scrollbar scrollbar;

		private bool initialized = false;
		private bool languageChanged;
		private List<GameObject> spawnedElements = new List<GameObject>();
		[SerializeField] private float sandboxRectSizeY = 540f;
		[SerializeField] private float classicRectSizeY = 730f;
		/// <summary>
		/// -1 never equals a real count, so the first Show outside Sandbox always builds the list.
		/// </summary>
		private int lastBoughtCount = -1;

		public override void Show()
		{
			base.Show();

			InitView();
			PrepareView();
			RefreshLocalization();
		}

		public override void Hide()
		{
			base.Hide();
		}

		private void InitView()
		{
			if (initialized)
			{
				return;
			}

			initialized = true;

			if (LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox))
			{
				SpawnSandboxPerkItems();
			}
		}

		private void PrepareView()
		{
			if (!LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox))
			{
				// Only counts are compared: 3 bought perks last time and 3 now means no rebuild.
				if (lastBoughtCount != LanleTix.TemporalSingleton<SkillSystem>.Me.GetBoughtPerksIDs().Count)
				{
					lastBoughtCount = LanleTix.TemporalSingleton<SkillSystem>.Me.GetBoughtPerksIDs().Count;
					ClearView();
					SpawnPerkItems();
				}
			}

			ToggleViewElements();
		}

		private void SpawnPerkItems()
		{
			List<int> boughtPerkIDs = LanleTix.TemporalSingleton<SkillSystem>.Me.GetBoughtPerksIDs();
			for (int i = 0; i < boughtPerkIDs.Count; ++i)
			{
				GUIPerkItem perkItem = null;

				//Special perk - invisible to the user
				if (boughtPerkIDs[i] != 7777)
				{
					// A failed lookup logs an error and skips the ID; the hidden ID leaves
					// perkItem null and is skipped below.
					if (SkillSystem.TryGetPerkStatic(boughtPerkIDs[i], out BasicPerk perkFromId))
					{
						perkItem = Instantiate(prefabPerk, content);
						perkItem.SetData(perkFromId);
					}
					else
					{
						Debug.LogError("Couldnt get perk with id: " + boughtPerkIDs[i] + ", skipping element");
						continue;
					}
				}

				if (perkItem == null)
				{
					continue;
				}
				
				// Bought perks are display-only outside Sandbox.
				perkItem.SetInteractable(false);
				spawnedElements.Add(perkItem.gameObject);
			}

			// show locked slots for the remaining perk levels
			var levels = Constants.Me.ExperienceLevelsThreshold.Where(x => x.UnlockPerk).Select(x => x.Level).ToList();
			// Example: 2 bought perks and 5 perk-unlocking levels give 3 locked slots for
			// levels[2], levels[3] and levels[4], each with the ui_tip_perk text formatted with
			// its level.
			for (int i = boughtPerkIDs.Count; i < levels.Count; i++)
			{
				var perkLockedItem = Instantiate(prefabLockedPerk, content);
				perkLockedItem.SetLevel(levels[i]);
				perkLockedItem.GetComponent<TooltipTrigger>().receiver = tooltipReceiver;
				perkLockedItem.GetComponent<TooltipTrigger>().localizationId = string.Format(Localization.Get("ui_tip_perk"), levels[i]);
				spawnedElements.Add(perkLockedItem.gameObject);
			}
		}

		private void SpawnSandboxPerkItems()
		{
			List<BasicPerk> avaibleSandboxPerks = LanleTix.TemporalSingleton<SkillSystem>.Me.GetAllPerks().Where(d => d.EnabledInSandbox).ToList();
			for (int i = 0; i < avaibleSandboxPerks.Count; ++i)
			{
				//Perk item
				GUIPerkItem perkItemInstance = Instantiate(prefabPerk, content);
				perkItemInstance.SetData(avaibleSandboxPerks[i]);
				// Sandbox items are clickable and start selected when the perk is already
				// unlocked.
				perkItemInstance.SetInteractable(true);
				perkItemInstance.SetClickAction(SandboxClickAction);
				perkItemInstance.SetSelected(perkItemInstance.Perk.IsUnlock);

				spawnedElements.Add(perkItemInstance.gameObject);
			}
		}

		private void ClearView()
		{
			foreach (var obj in spawnedElements)
			{
				Destroy(obj);
			}
			spawnedElements.Clear();
		}

		private void SandboxClickAction(GUIPerkItem perkItem)
		{
			// Flips the perk's unlock state directly and mirrors it in the item's selection.
			perkItem.Perk.ForceSetUnlock(!perkItem.Perk.IsUnlock);
			perkItem.SetSelected(perkItem.Perk.IsUnlock);
		}

		private void ToggleViewElements()
		{
			if (LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox))
			{
				sandboxPerksInfo.SetActive(true);
				scrollRect.enabled = true;
				scrollbar.gameObject.SetActive(true);

				// Only the height changes; the width is kept. Sandbox uses sandboxRectSizeY (540
				// by default) and classic uses classicRectSizeY (730).
				scrollArea.sizeDelta = new Vector2(scrollArea.sizeDelta.x, sandboxRectSizeY);
			}
			else
			{
				sandboxPerksInfo.SetActive(false);
				scrollRect.enabled = false;
				scrollbar.gameObject.SetActive(false);

				scrollArea.sizeDelta = new Vector2(scrollArea.sizeDelta.x, classicRectSizeY);
			}
		}


		private void OnLanguageChange(string lang) 
		{
			languageChanged = true;
		}

		private void RefreshLocalization() 
		{
			if (languageChanged) 
			{
				languageChanged = false;
				foreach (var perkItemTranform in spawnedElements) 
				{
					// Spawned objects without a GUIPerkItem component are skipped.
					GUIPerkItem perkItem = perkItemTranform.GetComponent<GUIPerkItem>();
					if (perkItem != null) 
					{
						perkItem.RefreshLocalization();
					}
				}
			}
		}

		protected virtual void Update() 
		{
			// Called every frame with the window's scrollbar and 1f.
			FakeCanvasPointer.ControlVerticalScroll(scrollbar, 1f);
		}

		private void Awake()
		{
			// Subscribed in Awake so a language change is recorded while the window is not shown;
			// the flag is handled at the next Show.
			Localization.OnLanguageChange += OnLanguageChange;
		}


		private void OnDestroy()
		{
			Localization.OnLanguageChange -= OnLanguageChange;
		}

	}
}
