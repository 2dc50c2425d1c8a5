/*
 * Holds the custom menu's flags, whether it is enabled and whether it was already introduced, and
 * owns an items manager that is created on demand. The menu counts as active only when both flags
 * are set and the items manager reports enough recipes. Both flags are saved through
 * PizzaCustomMenuServiceSave.
 */
using System;

namespace Pizza
{
    public class PizzaCustomMenuService : Initialization.IInitializable, ISaveable
	{
        public bool IsMenuEnabled { get; private set; } = true;

		private PizzaCustomMenuItemsManager menuItemsManager;

		/// <summary>
		/// Created and registered for saving on first access, and again after Deinitialize has
		/// cleared it.
		/// </summary>
		public PizzaCustomMenuItemsManager MenuItemsManager
		{
			get
			{
				if (menuItemsManager == null)
				{
					menuItemsManager = new PizzaCustomMenuItemsManager();
					menuItemsManager.Initialize();
				}
				return menuItemsManager;
			}
		}

		public bool IsMenuEnabledAndActive => IsMenuEnabled && WasAlreadyIntroduced && MenuItemsManager.IsRecipeThresholdReached;
		public bool WasAlreadyIntroduced { get; private set; }

		
		public bool Initialized { get; private set; }
		
		/// <summary>
		/// The callback runs before the service registers for saving.
		/// </summary>
		public void Initialize(Action initialized)
		{
			Initialized = true;
			initialized?.Invoke();
			Game.SaveLoadManager.RegisterToSave(this);
		}
		
		/// <summary>
		/// Puts the flags back to their defaults, enabled and not introduced.
		/// </summary>
		public void Deinitialize()
		{
			Game.SaveLoadManager.UnregisterFromSave(this);
			MenuItemsManager?.Deinitialize();
			menuItemsManager = null;
			IsMenuEnabled = true;
			SetWasAlreadyIntroduced(false);
			Initialized = false;
		}
		
		public void SetIsMenuEnabled(bool desiredValue)
        {
            IsMenuEnabled = desiredValue;
        }
		
		public void SetWasAlreadyIntroduced(bool desiredValue)
		{
			WasAlreadyIntroduced = desiredValue;
		}
		
        public bool SaveInDefaultSave { get; }
        public int SavePriority { get; }
        public ISavePack SaveYourself()
        {
            return new PizzaCustomMenuServiceSave().Set(this);
        }

        public void LoadSaveData( bool wasAlreadyIntroduced, bool isMenuEnabled)
		{
			SetWasAlreadyIntroduced(wasAlreadyIntroduced);
			SetIsMenuEnabled(isMenuEnabled);
		}

		public void ChangeMenuState(bool desiredState)
		{
			IsMenuEnabled = desiredState;
		}
	}
}
