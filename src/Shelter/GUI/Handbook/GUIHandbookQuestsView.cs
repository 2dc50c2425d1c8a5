/*
 * Runs the quests handbook page. Before the page opens, it refreshes the active quest and the
 * orders grid, then subscribes to faction-service events so that either part is rebuilt while the
 * page is open. Closing the page removes those subscriptions. Per-frame updates go only to the
 * quest panel, for scrolling.
 */
using UnityEngine;

namespace Shelter.GUI.Handbook
{
	public class GUIHandbookQuestsView : GUIHandbookViewBase
	{
		[SerializeField] private GUIHandbookFactionQuest factionQuest;
		[SerializeField] private GUIHandbookFactionOrdersGrid factionOrdersGrid;

		private ShelterFactionsService FactionsService => Game.CurrentShelterGameService.FactionsService;

		public override void HandbookBeforeOpen()
		{
			base.HandbookBeforeOpen();
			factionQuest.UpdateActiveQuestData();
			factionOrdersGrid.SpawnOrders();

			// These subscriptions are made after the first refresh and are paired with the
			// removals in HandbookAfterClose. Without that pairing, each opening would add another
			// set of handlers.
			FactionsService.QuestActivated += FactionsServiceHandleOnQuestActivated;
			FactionsService.OrderActivated += FactionsServiceHandleOnOrderActivated;
		}

		public override void HandbookAfterClose()
		{
			base.HandbookAfterClose();
			FactionsService.QuestActivated -= FactionsServiceHandleOnQuestActivated;
			FactionsService.OrderActivated -= FactionsServiceHandleOnOrderActivated;
		}

		private void FactionsServiceHandleOnQuestActivated(FactionQuest factionQuest)
		{
			this.factionQuest.UpdateActiveQuestData();
		}

		private void FactionsServiceHandleOnOrderActivated(FactionOrder factionOrder)
		{
			factionOrdersGrid.SpawnOrders();
		}

		public override void HandleUpdate()
		{
			factionQuest.HandleUpdate();
		}
	}
}
