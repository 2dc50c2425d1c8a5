/*
 * Menu panel for sandbox play. It lists the kitchens of all five sandbox game states in one
 * selector and launches the sandbox that matches the chosen kitchen. Changing the kitchen
 * recomputes whether a DLC check applies and which DLC id to check, then re-runs the DLC panel's
 * Show, so the play button switches between play and buy. The selected index is saved to player
 * prefs on Hide and restored on Show.
 */
using System.Collections.Generic;
using BC.GamingPlatforms;
using UnityEngine;

namespace CS.GUI.GameModes
{
	public class GUISandboxGameMode : GUIDLCGameMode
	{
		private const string KITCHEN_SELECTION_PREF_ID = "kitchenSandboxSelectionPref";
		
		private const string BAKING_KITCHEN_ID  = "BakingKitchen";
		private const string PIZZA_KITCHEN_ID   = "PizzaKitchen";
		private const string SHELTER_KITCHEN_ID = "ShelterKitchen";
		private const string SUSHI_KITCHEN_ID   = "SushiKitchen";

		[SerializeField] protected GUIKitchenSceneSelection sceneSelection;
		[SerializeField] protected GUIGameModeExtraSettings extraSettings;

		private readonly GameState[] gameTypes = new GameState[] {GameState.Sandbox, GameState.BakingSandbox, GameState.PizzaSandbox, GameState.ShelterSandbox, GameState.SushiSandbox};

		/// <summary>
		/// Maps the selector's kitchen id through the kitchen configuration to the data ID that
		/// Play and the DLC checks compare against.
		/// </summary>
		public string SelectedKitchenId => Game.Configurations.Common.Kitchens.GetKitchenData(sceneSelection.SelectedKitchenID).ID;

		protected override void Play()
		{
			// Each branch passes on the selector's own id, while the comparison uses the data ID;
			// for example, data ID PizzaKitchen starts the pizza sandbox.
			if (SelectedKitchenId == BAKING_KITCHEN_ID)
			{
				GUIMenu.Me.GameModesUI.BakingSandboxGame(sceneSelection.SelectedKitchenID);
				return;
			}

			if (SelectedKitchenId == PIZZA_KITCHEN_ID)
			{
				GUIMenu.Me.GameModesUI.PizzaSandboxGame(sceneSelection.SelectedKitchenID);
				return;
			}

			if (SelectedKitchenId == SHELTER_KITCHEN_ID)
			{
				GUIMenu.Me.GameModesUI.ShelterSandboxGame(sceneSelection.SelectedKitchenID);
                return;
            }

            if (SelectedKitchenId == SUSHI_KITCHEN_ID)
			{
				GUIMenu.Me.GameModesUI.SushiSandboxGame(sceneSelection.SelectedKitchenID);
				return;
			}

			// Any kitchen not matched above runs as a base sandbox.
			GUIMenu.Me.GameModesUI.BaseSandboxGame(sceneSelection.SelectedKitchenID);
		}

		private int GetDefaultSelection()
		{
			// A first visit defaults to index 0.
			return PlayerPrefs.GetInt(KITCHEN_SELECTION_PREF_ID, 0);
		}

		public override void Init()
		{
			base.Init();

			sceneSelection.Arrows.OnValueChanged += KitchenSelectionOnValueChanged;

			var kitchenIDs = new List<string>();
			// Kitchen IDs are appended per game state in gameTypes order, so the selector lists
			// the base sandbox kitchens first.
			foreach (var gameType in gameTypes)
				kitchenIDs.AddRange(Game.Configurations.Common.Kitchens.GetAllKitchenIDsWithGameMode(gameType));

			sceneSelection.SetKitchenIDs(kitchenIDs.ToArray(), gameTypes, null, GetDefaultSelection());
			extraSettings.Init(SelectedKitchenId);

			// Only the four listed kitchens turn the ownership check on; for any other kitchen the
			// DLC panel shows the play view directly.
			ShouldCheckDlcStatus = IsDlcKitchen();
		}

		private void UpdateExtraSettingVisibility()
		{
			extraSettings.UpdateState(SelectedKitchenId);
		}

		public readonly Dictionary<string, string> DlcIDToGameStateBindsCollection = new Dictionary<string, string>()
		{
			{BAKING_KITCHEN_ID, DLCService.BAKING_DLC_NAME},
			{PIZZA_KITCHEN_ID, DLCService.PIZZA_DLC_NAME},
			{SHELTER_KITCHEN_ID, DLCService.SHELTER_DLC_NAME},
			{SUSHI_KITCHEN_ID, DLCService.SUSHI_DLC_NAME},
		};

		private void KitchenSelectionOnValueChanged(int id)
		{
			ShouldCheckDlcStatus = IsDlcKitchen();
			
			// Reset first, so a non-DLC kitchen keeps no id from the previous choice. For example,
			// moving from PizzaKitchen to a base kitchen empties DlcID and turns the check off.
			DlcID = string.Empty;
			if(DlcIDToGameStateBindsCollection.TryGetValue(SelectedKitchenId, out var value))
				DlcID = value;

			UpdateExtraSettingVisibility();
			// Calls the DLC panel's Show rather than this class's override, which would reset the
			// selector to the saved index and undo the player's choice.
			base.Show();
		}

		private bool IsDlcKitchen() => SelectedKitchenId == BAKING_KITCHEN_ID || SelectedKitchenId == PIZZA_KITCHEN_ID || SelectedKitchenId == SHELTER_KITCHEN_ID || SelectedKitchenId == SUSHI_KITCHEN_ID;

		public override void Show()
		{
			base.Show();
			sceneSelection.Value = GetDefaultSelection();
			UpdateExtraSettingVisibility();
		}

		public override void Hide()
		{
			base.Hide();
			// The index is stored, not the kitchen id, so restoring depends on the kitchen list
			// keeping its order.
			PlayerPrefs.SetInt(KITCHEN_SELECTION_PREF_ID, sceneSelection.Value);
		}
	}
}
