/*
 * Save pack for MenuService's three flags. Set captures them, and AfterLoad passes them to
 * LoadSaveData, skipping the restore when no ClassicGameService is registered. IsMenuEnabled is
 * stored under the isMenuTutorialEnabled name.
 */
using System.Collections.Generic;

namespace RecipeMenu
{
	public class MenuServiceSave : ISavePack
	{
		public bool wasAlreadyIntroduced;
		public bool isMenuTutorialEnabled;
		public bool isTutorialFinished;

		#region Save

		public ISavePack Set(MenuService menuService)
		{
			wasAlreadyIntroduced = menuService.wasAlreadyIntroduced;
			isMenuTutorialEnabled = menuService.IsMenuEnabled;
			isTutorialFinished = menuService.IsTutorialFinished;

			return this;
		}

		public void AfterLoad()
		{
			if (Game.Services.TryGetService(out ClassicGameService classicGameService))
			{
				classicGameService.MenuService.LoadSaveData(wasAlreadyIntroduced, isMenuTutorialEnabled, isTutorialFinished);
			}
		}

		public void BeforeSave()
		{
		}

		/// <summary>
		/// Declines binary export by returning false.
		/// </summary>
		public bool BinaryData(out int id, out byte[] data)
		{
			id = int.MinValue;
			data = null;

			return false;
		}

		public void DeserializeBinary(Dictionary<int, byte[]> data)
		{
		}

		public bool SaveInDefaultSave { get; }
		public int SavePriority { get; }

		#endregion
	}
}
