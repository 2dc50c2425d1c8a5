/*
 * Drives kitchen choice through a pair of selection arrows. SetKitchenIDs hands the arrows
 * localization keys built from the kitchen ids. Every value change shows the preview screen of the
 * kitchen's game mode whose state type is among the given game types. SelectedKitchenID reads the
 * id at the arrows' current index.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
	public class GUIKitchenSceneSelection : MonoBehaviour
	{
		[SerializeField] private GUISelectionArrows arrows;
		[SerializeField] private Image kitchenPreview;
		[SerializeField] private Text kitchenName;
		private string[] kitchenIDsToSelect;
		private GameState[] thisGameTypes;
		public int Value { get { return arrows.Value; } set { arrows.Value = value; } }
		public string SelectedKitchenID => kitchenIDsToSelect[arrows.Value];
		public GUISelectionArrows Arrows => arrows;

		public void SetKitchenIDs(string[] IDs, GameState[] gameTypes, Action<int> OnValueChanged = null, int defaultSelection = 0)
		{
			kitchenIDsToSelect = IDs;
			thisGameTypes = gameTypes;
			SetArrowsValues(IDs);
			SetArrowsActions(OnValueChanged);
			UpdateInfo(defaultSelection);
			arrows.Value = defaultSelection;
		}

		void SetArrowsValues(string[] kitchenIDs)
		{
			string[] kitchenNames = kitchenIDs.Select(x => $"kitchen_{x}").ToArray();
			for(int i = 0; i < kitchenNames.Length; i++)
			{
				if(kitchenNames[i] == "kitchen_ShelterKitchen")
				{
					// The shelter kitchen uses its map label key instead of the kitchen_ prefix
					// key.
					kitchenNames[i] = "shelter_mapLabel_shelter";
				}
			}
			arrows.SetValues(kitchenNames);
			arrows.gameObject.SetActive(kitchenNames.Length > 0);
		}

		void SetArrowsActions(Action<int> OnValueChanged)
		{
			if (OnValueChanged != null)
			{
				// Handlers are added on each SetKitchenIDs call and none are removed here.
				arrows.OnValueChanged += OnValueChanged;
			}

			arrows.OnValueChanged += UpdateInfo;
		}

		void UpdateInfo(int value)
		{
			if (kitchenIDsToSelect.Length == 0)
				return;
			var gameMode = Game.Configurations.Common.Kitchens.GetKitchenData(kitchenIDsToSelect[value]);
			// Takes the first game mode entry whose state type is among thisGameTypes; the kitchen
			// must have one.
			var screen = gameMode.GameModeDataCollection.ToList().Find(x => thisGameTypes.Contains(x.GameStateType)).Screen;

			kitchenPreview.sprite = screen;
		}
	}
}
