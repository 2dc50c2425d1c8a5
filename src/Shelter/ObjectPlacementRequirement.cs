/*
 * Quest requirement that counts movables placed at one destination. While the quest runs it
 * listens for placement events. When the quest begins, it also counts, at end of frame, matching
 * movables already sitting on end-game spawn points.
 */
using UnityEngine;

namespace Shelter
{
	public class ObjectPlacementRequirement : FactionQuestRequirement
	{
		private MovableDestination destination;

		public override string LocalizedDescription => $"Place_{destination}";
		public override bool IsDishRequirement => false;

		public ObjectPlacementRequirement(FactionQuest owner, MovableDestination destination, int requiredCount) : base(owner)
		{
			RequiredProgress = requiredCount;
			this.destination = destination;
		}

		public override void OnQuestBegin()
		{
			EndGameMovable.OnMovablePlaced += MovablePlaced;
			// Waits until end of frame before counting placements that already exist.
			Game.Coroutines.StartWaitForEndOfFrame(TryFinishAtBegin);
		}

		public override void OnQuestEnd()
		{
			EndGameMovable.OnMovablePlaced -= MovablePlaced;
		}

		protected override void OnActiveQuestLoad()
		{
			EndGameMovable.OnMovablePlaced += MovablePlaced;
		}

		private void MovablePlaced(EndGameMovable placedMovable)
		{
			if (placedMovable.MainDestination == destination)
				Progress++;
		}

		private void TryFinishAtBegin()
		{
			// An already completed requirement gets no further progress from this count.
			if (IsCompleted)
				return;

			var movables = Game.KitchenServices.ObjectContainer.GetObjects<EndGameMovable>(false);
			foreach (var movable in movables)
			{
				// Each existing match adds one progress and asks the factions service to process
				// quest progress.
				if (movable.MainDestination == destination && movable.OwnerSpawnPoint is EndGameSpawnPoint)
				{
					Progress++;
					Game.CurrentShelterGameService.FactionsService.ProgressQuests();
				}
			}
		}
	}
}
