/*
 * Drives a save/load window that lists save files as rows and acts on the selected row. Show picks
 * load or save mode, and ReloadElements rebuilds the rows from the files on disk, newest first,
 * with a leading "new save" row in save mode. A row click goes through Select, which records the
 * row in selectedElement and shows its details. The save, overwrite, delete and copy popups act on
 * that row when confirmed. spawnedElements holds the rows in on-screen order, and after each
 * change to it the row navigation is rebuilt one frame later.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CS.GUI.Popups;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;
using Object = UnityEngine.Object;

namespace CS.GUI
{
	public class GUISaveLoad : GUISingleInitWindow
	{
		/// <summary>
		/// Assigned in InitView, so it points to the window that was initialized last.
		/// </summary>
		public static GUISaveLoad Me { get; private set; }

		/// <summary>
		/// Rows currently spawned, in display order. In save mode index 0 is the placeholder row,
		/// which has no file behind it.
		/// </summary>
		private List<GUISaveLoadElement> spawnedElements = new();
		/// <summary>
		/// Saves read from disk, sorted newest first. The placeholder row is never in this list.
		/// </summary>
		private List<BasicSavegameData> displayedSaves = new();

		[SerializeField] private GUISaveLoadElement elementPrefab;
		[SerializeField] private Transform contentParent;
		[SerializeField] private GUINewSaveNamePopup newSaveNamePopup;
		[SerializeField] private GUIPopup defaultPopup;
		[SerializeField] private Button actionButton;
		[SerializeField] private Button deleteButton;
		[SerializeField] private Button copyButton;
		[SerializeField] private AutoLocalizedText actionButtonText;
		[SerializeField] private AutoLocalizedText headerText;
		[SerializeField] private GUIButtonGroup selectionController;
		[SerializeField] private GUISaveInfo saveInfo;
		[SerializeField] private GUIJoystickScrollViewUpdater scrollTracker;
		[SerializeField] private LastSaveLoader lastSaveLoader;
		/// <summary>
		/// Set only by Select. Every save, load, delete and copy action reads it.
		/// </summary>
		private GUISaveLoadElement selectedElement;
		private Action onLoad;
		private GUISaveLoadElement copyElement;
		private bool LoadWindow { get; set; }
		private bool SaveWindow => !LoadWindow;

		/// <summary>
		/// True when the event system has any row focused. Update uses it to decide whether
		/// joystick focus must be moved before it acts.
		/// </summary>
		private bool ButtonsHaveEventSystemFocus => spawnedElements.Any(x => x.gameObject == EventSystem.current.currentSelectedGameObject);
		private bool EventSystemIsFocusedOnSelectedButton => selectedElement.gameObject == EventSystem.current.currentSelectedGameObject;

		protected override void Update()
		{
			if (GUIPopup.AnyPopupActive) return;

			// With a joystick, the focused row may differ from the selected one. Delete (Cancel2)
			// and copy (Accept2) first click the focused row, so they act on the row the player is
			// on.
			if (Game.Input.JoystickControl)
			{
				if (Game.Input.UIAccept.GetButtonDown() && !ButtonsHaveEventSystemFocus)
				{
					FocusOnSelectedElement();
				}

				if (Game.Input.UICancel2.GetButtonDown())
				{
					if (ButtonsHaveEventSystemFocus && !EventSystemIsFocusedOnSelectedButton)
					{
						SelectFromEventSystem();
					}

					ShowDeleteSavePopup();
				}

				if (Game.Input.UIAccept2.GetButtonDown())
				{
					if (ButtonsHaveEventSystemFocus && !EventSystemIsFocusedOnSelectedButton)
					{
						SelectFromEventSystem();
					}

					ShowCopyPopup();
				}
			}

			if (Game.Input.UICancel.GetButtonDown())
			{
				BackToPrevious();
			}

			scrollTracker.Update(spawnedElements.Select(x => x.gameObject));
		}

		protected override void InitView()
		{
			base.InitView();
			Me = this;
			// Listeners are removed before they are added, so a second init cannot stack duplicate
			// handlers.
			deleteButton.onClick.RemoveAllListeners();
			deleteButton.onClick.AddListener(ShowDeleteSavePopup);
			copyButton.onClick.RemoveAllListeners();
			copyButton.onClick.AddListener(ShowCopyPopup);
		}
		public void Show(bool load, Action onLoad, Action onBack, Action onHide = null)
		{
			base.Show(onBack, onHide);
			LoadWindow = load;
			this.onLoad = onLoad;
			// The action button is rebound on each Show, so only the current mode's handler fires.
			actionButton.onClick.RemoveAllListeners();

			if (LoadWindow)
			{
				actionButton.onClick.AddListener(LoadGame);
				actionButtonText.text = "save_load";
				headerText.text = "save_loadheader";
			}
			else
			{
				actionButton.onClick.AddListener(ShowSavePopup);
				actionButtonText.text = "save_save";
				headerText.text = "save_saveheader";
			}

			ReloadElements(!load);

			// In load mode with no save files there are no rows, so nothing is selected.
			if (spawnedElements.Count > 0)
				EventSystem.current.SetSelectedGameObject(spawnedElements[0].gameObject);
		}

		public override void Hide()
		{
			base.Hide();
			ClearElements();
		}

		private void ReloadElements(bool save)
		{
			ClearElements();
			Game.SaveLoadManager.LoadSheet();

			if (save)
			{
				string text = Localization.Get("save_newLabel");
				// DateTime.MinValue marks the placeholder, and GUISaveLoadElement shows no date
				// for it. The localized label serves as both its name and its path.
				InstantiateElement(new BasicSavegameData(text, text, DateTime.MinValue));
			}

			displayedSaves = GetSavesToDisplay();
			// The placeholder was spawned before this list, so it stays first whatever the file
			// dates are.
			displayedSaves = displayedSaves.OrderByDescending(x => x.date).ToList();
			for (int i = 0; i < displayedSaves.Count; i++)
			{
				InstantiateElement(displayedSaves[i]);
			}

			Game.Coroutines.StartWaitForNextFrame(() =>
			{
				// In load mode with no files the list is empty, and the selection controller is
				// not set up.
				if (spawnedElements.Count == 0) return;
				selectionController.InitDynamically(spawnedElements.Select(x => x.gameObject).ToList(), spawnedElements[0].gameObject);
				spawnedElements.Select(x => x.GetComponent<Selectable>()).ToArray().SetAutoNavigation(false, true);
			});
		}

		private void ClearElements()
		{
			foreach (GUISaveLoadElement el in spawnedElements)
			{
				Destroy(el.gameObject);
				// The row's thumbnail texture is destroyed together with the row.
				Destroy(el.Data.miniature);
			}

			spawnedElements.Clear();
		}
		/// <summary>
		/// Strips the last extension from each file. For "C:/Saves/My.Game.sav" the name is
		/// "My.Game", the path is "C:/Saves/My.Game" and the date is the file's last write time. A
		/// file name with no dot gives one piece and is skipped.
		/// </summary>
		private List<BasicSavegameData> GetSavesToDisplay()
		{
			string[] saveFiles = Game.SaveLoadManager.GetSaveFiles();
			List<BasicSavegameData> displayedData = new();

			for (int i = 0; i < saveFiles.Length; i++)
			{
				string[] pieces = Path.GetFileName(saveFiles[i]).Split('.');
				string filename = String.Join(".", pieces.Take(pieces.Length - 1).ToArray());
				string[] filePath = saveFiles[i].Split('.');
				string filenamePath = String.Join(".", filePath.Take(filePath.Length - 1).ToArray());
				if (pieces.Length > 1)
				{
					File.GetLastWriteTime(saveFiles[i]);
					displayedData.Add(new BasicSavegameData(filename, filenamePath, File.GetLastWriteTime(saveFiles[i])));
				}
			}

			return displayedData;
		}
		/// <summary>
		/// With addToList false the caller places the row itself, as CopySelected does through
		/// InsertElement.
		/// </summary>
		private GUISaveLoadElement InstantiateElement(BasicSavegameData data, bool addToList = true)
		{
			GUISaveLoadElement element = Instantiate(elementPrefab, contentParent);
			element.SetData(data, Select);
			if (addToList) spawnedElements.Add(element);
			return element;
		}

		private void Select(GUISaveLoadElement element)
		{
			// With a joystick, clicking the row that is already selected confirms it: save mode
			// opens the save popup and load mode loads. A mouse click only selects.
			if (Game.Input.JoystickControl && selectedElement == element)
			{
				if (SaveWindow)
				{
					ShowSavePopup();
				}
				else
				{
					LoadGame();
				}
				return;
			}

			selectedElement = element;
			saveInfo.SetData(selectedElement.Data);
		}
		public void LoadGame()
		{
			if (GUIPopup.AnyPopupActive) return;
			// Hide destroys the rows, but Unity's Destroy takes effect at the end of the frame, so
			// selectedElement.Data can still be read below.
			Hide();
			onLoad?.Invoke();
			Singleton<GameManager>.Me.LoadGame(selectedElement.Data.path, false);
		}

		#region Save
		public void ShowSavePopup()
		{
			//save to new
			if (spawnedElements.IndexOf(selectedElement) == 0)
			{
				// The name typed and confirmed here goes to SetNewFileNameAndSave.
				newSaveNamePopup.Show("", "save_instructions", "save_save", "save_cancel", SetNewFileNameAndSave, FocusOnSelectedElement, true, true, FocusOnSelectedElement);
			}
			//save
			else
			{
				defaultPopup.Show("", "save_warning", "save_overwrite", "save_cancel", ApplyOverwrite, FocusOnSelectedElement);
			}
		}
		/// <summary>
		/// Closes the window, then saves under the selected row's name. If a tutorial is active, no
		/// fresh save is made. Instead the save GetFirstSave returns for that tutorial's marker is
		/// copied under the chosen name. The ignore array only records whether any tutorial is
		/// active, and the first active one (FD, then PT, then ST) picks the marker.
		/// </summary>
		public void SaveAndClose()
		{
			BackToPrevious();
			var pizzaTutorial = TemporalSingleton<PizzaTutorialController>.Me;

			string[] ignore = { };
			if (FirstPlayTutorial.Active)
			{
				ignore = ignore.Append("FD").ToArray();
			}
			if (pizzaTutorial && pizzaTutorial.Active)
			{
				ignore = ignore.Append("PT").ToArray();
			}
			if (Game.CurrentShelterGameService?.Tutorial?.IsActive == true)
			{
				ignore = ignore.Append("ST").ToArray();
			}

			if (ignore.Any())
			{
				string toClear = string.Empty;
				if (FirstPlayTutorial.Active)
				{
					toClear = "/FD";
				}
				else if (pizzaTutorial && pizzaTutorial.Active)
				{
					toClear = "/PT";
				}
				else if (Game.CurrentShelterGameService?.Tutorial?.IsActive == true)
				{
					toClear = "/ST";
				}
				string firstSave = Game.SaveLoadManager.GetFirstSave(toClear);
				Game.SaveLoadManager.CopySave(firstSave, selectedElement.Data.name);
				return;
			}

			Game.SaveLoadManager.Save(selectedElement.Data.name);
		}
		public void SetNewFileNameAndSave(string filename)
		{
			// The placeholder row takes the typed name as both its name and its path, so
			// SaveAndClose saves under that name. Its click handler becomes null.
			selectedElement.SetData(new BasicSavegameData(filename, filename, DateTime.Now), null);
			SaveAndClose();
		}
		public void ApplyOverwrite()
		{
			SaveAndClose();
		}
		#endregion
		#region Delete
		public void ShowDeleteSavePopup()
		{
			// In save mode index 0 is the placeholder with no file, so delete is refused for it.
			if (SaveWindow && spawnedElements.IndexOf(selectedElement) == 0) return;
			defaultPopup.Show("", "save_deleteWarning", "save_remove", "save_cancel", ApplyDelete, FocusOnSelectedElement);
		}
		public void ApplyDelete()
		{
			// The file is removed by its extension-less path, then the row is dropped.
			Game.SaveLoadManager.RemoveSaveFile(selectedElement.Data.path);
			RemoveElement(selectedElement);
		}
		/// <summary>
		/// Selection moves to the row that takes the removed row's place, or to the new last row.
		/// Removing index 2 of 3 rows leaves 2, and Clamp(2, 0, 1) gives 1. If no rows remain, the
		/// window goes back instead.
		/// </summary>
		private void RemoveElement(GUISaveLoadElement element)
		{
			int index = spawnedElements.IndexOf(element);
			spawnedElements.Remove(element);

			if (spawnedElements.Count == 0)
			{
				BackToPrevious();
				return;
			}

			var toSelect = spawnedElements[Mathf.Clamp(index, 0, spawnedElements.Count - 1)].gameObject;
			Object.Destroy(element.gameObject);

			Game.Coroutines.StartWaitForNextFrame(() =>
			{
				selectionController.InitDynamically(spawnedElements.Select(x => x.gameObject).ToList(), toSelect.gameObject);
				spawnedElements.Select(x => x.GetComponent<Selectable>()).ToArray().SetAutoNavigation(false, true);
				FocusOnSelectedElement();
			});
		}
		#endregion
		#region General
		public void FocusOnSelectedElement()
		{
			if (Game.Input.JoystickControl)
				EventSystem.current.SetSelectedGameObject(selectedElement.gameObject);
		}
		/// <summary>
		/// Runs the click handlers of the focused object's Button, so it goes through the same path
		/// as a real click.
		/// </summary>
		private void SelectFromEventSystem()
		{
			EventSystem.current.currentSelectedGameObject.GetComponent<Button>().onClick.Invoke();
		}
		#endregion
		#region Copy
		public void ShowCopyPopup()
		{
			// The placeholder row has nothing to copy.
			if (SaveWindow && spawnedElements.IndexOf(selectedElement) == 0) return;
			newSaveNamePopup.Show("", "save_instructions", "save_save", "save_cancel", CopySelected, FocusOnSelectedElement, true, true);
		}
		private void CopySelected(string copyName)
		{
			string savedPath = CopySave(selectedElement.Data.path, copyName);
			// The copy's date is read from the written file (path plus extension), and its
			// thumbnail is loaded from the saved path.
			var copyData = new BasicSavegameData(copyName, savedPath, File.GetLastWriteTime(savedPath + Game.SaveLoadManager.SaveFileExtension), Game.SaveLoadManager.LoadSavesPic(savedPath));

			var newCopyElement = InstantiateElement(copyData, false);
			// The copy is placed right after the row it was copied from.
			InsertElement(newCopyElement, spawnedElements.IndexOf(selectedElement) + 1);
		}

		private void InsertElement(GUISaveLoadElement element, int index, bool selectNew = false)
		{
			// An index at or past the end appends the row instead of inserting it.
			if (spawnedElements.Count <= index)
			{
				spawnedElements.Add(element);
			}
			else
			{
				spawnedElements.Insert(index, element);
			}

			// The row is placed right after the row listed before it, so the rows keep the list's
			// order whatever else contentParent holds.
			element.transform.SetSiblingIndex(spawnedElements[index - 1].transform.GetSiblingIndex() + 1);

			Game.Coroutines.StartWaitForNextFrame(() =>
			{
				selectionController.InitDynamically(spawnedElements.Select(x => x.gameObject).ToList(), spawnedElements[0].gameObject);
				spawnedElements.Select(x => x.GetComponent<Selectable>()).ToArray().SetAutoNavigation(false, true);
				if (selectNew)
				{
					EventSystem.current.SetSelectedGameObject(element.gameObject);
				}
			});
		}

		private string CopySave(string fromPath, string copyName)
		{
			return Game.SaveLoadManager.CopySave(fromPath, copyName);
		}
		#endregion

		/// <summary>
		/// Holds what a row shows and acts on: the display name, the path without extension used
		/// for load, delete and copy, the date, and an optional thumbnail that ClearElements
		/// destroys with the row.
		/// </summary>
		public class BasicSavegameData
		{
			public string name;
			public string path;
			public DateTime date;
			public Texture2D miniature;

			public BasicSavegameData(string name, string path, DateTime date, Texture2D miniature = null)
			{
				this.name = name;
				this.path = path;
				this.date = date;
				this.miniature = miniature;
			}
		}
	}
}
