/*
 * Window that shows a location's lore: name, image, summary and a numbered list of unlocked
 * entries. Entry views are pooled. The template itself is slot 0, more copies are made only when a
 * lore has more entries than any earlier one, and unused slots are hidden. Opening and closing go
 * through the window animator, and the base close runs only after the hide animation finishes.
 * Under joystick control, Update drives the scrollbar.
 */
using System.Collections.Generic;
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;
using Shelter.Lore;

namespace Shelter.GUI
{
	public class GUIWorldMapLore : GUIGenericWindow
	{
		[Header("Lore window")]
		[SerializeField] private AutoLocalizedTextMeshProUGUI locationNameText = null;
		[SerializeField] private AutoLocalizedTextMeshProUGUI loreSummaryText = null;
		[SerializeField] private GUIWorldMapLoreEntry entryTemplate = null;
		[SerializeField] private Image locationImage = null;
		[SerializeField] private Button closeButton = null;
		[SerializeField] private GUIWindowAnimator windowAnimator = null;
		[SerializeField] private Scrollbar scrollbar = null;

		public bool IsAnimating => windowAnimator.IsPlaying;

		public LocationLore CurrentLore { get; private set; }

		/// <summary>
		/// Reused across openings, and it never shrinks. Its first element is the template itself.
		/// </summary>
		private readonly List<GUIWorldMapLoreEntry> spawnedEntries = new List<GUIWorldMapLoreEntry>();

		protected void Awake() { closeButton.onClick.AddListener(CloseWindow); }

		protected void Update() { if (Game.Input.JoystickControl && scrollbar.isActiveAndEnabled) { FakeCanvasPointer.ControlVerticalScroll(scrollbar, 1f); } }

		public void OpenWindow(LocationLore lore)
		{
			CurrentLore = lore;
			OpenWindow(lore.LocationLocId, lore.Icon, lore.SummaryLocId, lore.UnlockedEntries);
		}

		private void OpenWindow(string locationNameLocId, Sprite icon, string locationSummaryLocId, IReadOnlyList<string> loreEntries)
		{
			locationNameText.text = locationNameLocId;
			loreSummaryText.text = locationSummaryLocId;
			locationImage.sprite = icon;

			// The template is used as the first slot rather than kept as a hidden prototype.
			if (spawnedEntries.Count == 0) { spawnedEntries.Add(entryTemplate); }

			for (int loreIdx = 0; loreIdx < loreEntries.Count; loreIdx++)
			{
				// Grows by one copy only when the loop reaches past the existing pool, e.g. a pool
				// of 2 and 4 entries creates copies for indexes 2 and 3.
				if (spawnedEntries.Count == loreIdx) { spawnedEntries.Add(Instantiate(entryTemplate, entryTemplate.transform.parent)); }

				// Numbering starts at 1 for display.
				spawnedEntries[loreIdx].SetData(loreIdx + 1, loreEntries[loreIdx]);
				spawnedEntries[loreIdx].gameObject.SetActive(true);
			}

			// Disable all unused entries
			for (int loreIdx = loreEntries.Count; loreIdx < spawnedEntries.Count; loreIdx++) { spawnedEntries[loreIdx].gameObject.SetActive(false); }

			OpenWindow();
			windowAnimator.PlayShow();
		}

		/// <summary>
		/// The base close is passed as the completion callback, so the window stays open until the
		/// hide animation ends.
		/// </summary>
		public override void CloseWindow() { windowAnimator.PlayHide(base.CloseWindow); }

		/// <summary>
		/// Skips the animation, snapping the animator to hidden before closing.
		/// </summary>
		public void CloseInstant()
		{
			windowAnimator.HideInstant();
			base.CloseWindow();
		}
	}
}
