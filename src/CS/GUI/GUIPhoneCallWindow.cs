/*
 * Lists the phonebook's possible entries as buttons, followed by a "none" button. Clicking a
 * button passes its entry, or null for "none", to the callback and closes the window.
 */
using UnityEngine.Events;

namespace CS.GUI
{
	public class GUIPhoneCallWindow : GUIBasicListWindow
	{
		private Phone phone;

		public void Show(Phonebook pb, System.Action<PhonebookEntry> pickDelegate, Phone phone)
		{
			OpenWindow();
			this.phone = phone;
			Clear();
			foreach (PhonebookEntry possibleEntry in pb.GetPossibleEntries())
			{
				// Each button's closure captures its own per-iteration clone.
				PhonebookEntry inner = possibleEntry.Clone();
				SpawnButton(Localization.Get(possibleEntry.Label), delegate
				{
					pickDelegate(inner);
					CloseWindow();
				});
			}
			SpawnButton(Localization.Get("none"), delegate
			{
				pickDelegate(null);
				CloseWindow();
			});
			CreateSnakeConnection();
			SelectFirstButton();
		}

		protected override void OnRightClick()
		{
			// Right-click closing is ignored while the locked stand is locking.
			if (!Stand.LockedStand.locking)
			{
				base.OnRightClick();
			}
		}
	}
}
