/*
 * Serializable description of one kitchen, set in the Inspector: identifiers, localization keys,
 * scenes to load, time settings and a per-game-mode array of default saves and screens.
 * GetDefaultSave and GetGameModeData search that array linearly by GameState and return the first
 * match.
 */
using UnityEngine;

namespace Configuration
{
	[System.Serializable]
	public class KitchenData
	{
		[System.Serializable] public class GameModeData
		{
			[SerializeField] GameState gameState;
			[SerializeField] TextAsset defaultSaveTextAsset;
			[SerializeField] TextAsset defaultTutorialSaveTextAsset;
			[SerializeField] Sprite screen;

			public GameState GameStateType => gameState;
			public TextAsset DefaultSaveTextAsset => defaultSaveTextAsset;
			public TextAsset DefaultTutorialSaveTextAsset => defaultTutorialSaveTextAsset;
			public Sprite Screen => screen;
		}

		[SerializeField] string id;
		[SerializeField] int orderForKitchenIdsList;
		[SerializeField] string nameLocalizationKey;
		[SerializeField] string descriptionLocalizationKey;
		[SerializeField] string kitchenSceneName;
		[SerializeField] string[] additionalScenesToLoad;
		[SerializeField] bool meshBakerInside;
		[SerializeField] GameModeData[] defaultGameModeDataCollection;
		/// <summary>
		/// Field initializers give new entries a 0.01 fixed step, scaled delta time and a time
		/// scale of 1.
		/// </summary>
		[SerializeField] float defaultFixedDeltaTime = 0.01f;
		[SerializeField] bool useUnscaledDeltaTime = false;
		[SerializeField] float defaultTimeScale = 1;

		public string ID => id;
		public string NameLocalizationKey => nameLocalizationKey;
		public string DescriptionLocalizationKey => descriptionLocalizationKey;
		public string KitchenSceneName => kitchenSceneName;
		public string[] AdditionalScenesToLoad => additionalScenesToLoad;
		public GameModeData[] GameModeDataCollection => defaultGameModeDataCollection;
		public bool UseUnscaledDeltaTime => useUnscaledDeltaTime;
		public float DefaultFixedDeltaTime => defaultFixedDeltaTime;
		public float DefaultTimeScale => defaultTimeScale;
		public int OrderForKitchenIdsList => orderForKitchenIdsList;

		public bool MeshBakerInside => meshBakerInside;
		

		/// <summary>
		/// Returns the tutorial save only when it is requested and assigned for that mode;
		/// otherwise it returns the mode's default save, which may itself be null. Example: asking
		/// for a tutorial save where none is set yields the normal default save. An unmatched game
		/// state returns null.
		/// </summary>
		public TextAsset GetDefaultSave(GameState gameType, bool getTutorialSaveIfPossible = false)
		{
			foreach (var gameMode in GameModeDataCollection)
			{
				if (gameMode.GameStateType != gameType) continue;

				if (getTutorialSaveIfPossible && gameMode.DefaultTutorialSaveTextAsset != null)
					return gameMode.DefaultTutorialSaveTextAsset;

				return gameMode.DefaultSaveTextAsset;
			}

			return null;
		}

		public GameModeData GetGameModeData(GameState gameType)
		{
			// An unset array or a missing mode both return null; with duplicate modes, the first
			// entry wins.
			if (GameModeDataCollection != null)
			{
				for (int i = 0; i < GameModeDataCollection.Length; i++)
				{
					if (GameModeDataCollection[i].GameStateType == gameType)
						return GameModeDataCollection[i];
				}
			}

			return null;
		}
	}
}
