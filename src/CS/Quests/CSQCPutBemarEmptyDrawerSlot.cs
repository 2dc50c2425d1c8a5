/*
 * Quest condition that finishes when a bemar meeting the configured rules is placed in a bemar
 * drawer slot. Apply may post the quest text and gathers the empty drawer slots, sorted by
 * distance to the player. It outlines the nearest slot and subscribes to each slot's registration
 * event; with no empty slot the step finishes immediately. When enabled, bemars already in any
 * drawer slot are also checked at start. IsBemarValid holds the rules for both paths, and
 * DetachFromEvents unsubscribes every slot on success or on disable.
 */
using System.Collections.Generic;
using UnityEngine;
using Pizza;
using LanleTix;

namespace CS.Quests
{
	public class CSQCPutBemarEmptyDrawerSlot : CSQuestCondition
	{
		/// <summary>
		/// When set, Apply also inspects occupied drawer slots, so a valid bemar already in place
		/// completes the step.
		/// </summary>
		[SerializeField] private bool checkBemarsInDrawerAtStart = false;
		/// <summary>
		/// When set, this overrides the insides-type, ID and grams rules: an empty bemar passes and
		/// any filled one fails.
		/// </summary>
		[SerializeField] private bool emptyBemarOnly = false;
		[SerializeField] private bool requireInsidesType = false;
		[SerializeField] private BemarInsidesType requiredInsidesType = default;
		[SerializeField] private bool requireConcreteID = false;
		[SerializeField] private int requiredConcreteID = 0;
		[SerializeField] private bool requireGramsQuantity = false;
		[SerializeField] private float requiredGramsQuantity = 0f;
		[SerializeField] private bool highlightClosestEmptySlot = false;
		/// <summary>
		/// Outline layer used by the nearest empty slot only while its tutorial outline is being
		/// switched on.
		/// </summary>
		[SerializeField] private int closestEmptySlotOutlineID = 0;
		[SerializeField] private bool createQuest = false;
		[SerializeField] private string textLocalizationKey = default;
		[SerializeField] private string[] textParametersLocalizationKeys = default;

		private List<SpawnPoint> SelectedSpawnPoints { get; set; } = null;

		public override void Apply()
		{
			base.Apply();

			// Create quests.
			if (createQuest == true)
			{
				createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { textLocalizationKey }, textParametersLocalizationKeys));
			}

			// Find valid spawnpoints.
			SelectedSpawnPoints = FindDrawerSpawnPoints(true);

			if (SelectedSpawnPoints.Count > 0)
			{
				// Index 0 is the nearest slot because FindDrawerSpawnPoints sorts the slots by
				// distance.
				SpawnPoint closestSpawnPoint = SelectedSpawnPoints[0];

				// The slot's own ID is swapped out only for the ShowTutorialOutline call and
				// restored straight after. The slot therefore keeps its usual layer afterwards.
				int oldOutlineID = closestSpawnPoint.OutlineID;

				// Set temp outline layer and have it highlighted.
				closestSpawnPoint.OutlineID = closestEmptySlotOutlineID;
				closestSpawnPoint.ShowTutorialOutline(true);

				// Return original outline layer.
				closestSpawnPoint.OutlineID = oldOutlineID;

				SelectedSpawnPoints.ForEach(x =>
				{
					x.MovableRegistered += HandleSpawnPointOnMovableRegistered;
				});
			}
			else
			{
				// With no empty slot there is nothing to subscribe to, so the step is finished at
				// once.
				FinishQuests();
			}

			// Check if current state already contains quest conditions.
			TryFinishAtStart();
		}

		private void TryFinishAtStart()
		{
			if (checkBemarsInDrawerAtStart == true)
			{
				// Every drawer slot, occupied or not, is scanned. The first one holding a valid
				// bemar finishes the step.
				List<SpawnPoint> bemarDrawerSpawnPointsCollection = FindDrawerSpawnPoints(false);
				foreach (SpawnPoint spawnPoint in bemarDrawerSpawnPointsCollection)
				{
					if (spawnPoint.spawn != null)
					{
						if (spawnPoint.spawn is BemarBase bemar)
						{
							if (IsBemarValid(bemar) == true)
							{
								FinishQuests();

								return;
							}
						}
					}
				}
			}
		}

		protected virtual void OnDisable()
		{
			DetachFromEvents();
		}

		private void DetachFromEvents()
		{
			if (SelectedSpawnPoints != null && SelectedSpawnPoints.Count > 0)
			{
				SelectedSpawnPoints.ForEach(x =>
				{
					x.MovableRegistered -= HandleSpawnPointOnMovableRegistered;
				});
			}

			// The list is also cleared, so a later call finds nothing left to unsubscribe.
			SelectedSpawnPoints?.Clear();
		}

		private List<SpawnPoint> FindDrawerSpawnPoints(bool emptySlotsOnly)
		{
			List<SpawnPoint> spawnPoints = Game.KitchenServices.Tools.FindTools<SpawnPoint>();

			// Remove all spawnpoints that are not valid.
			// First: Filter spawn points to ones which are empty (if required) and that support bemar spawns. 
			for (int i = 0; i < spawnPoints.Count; i++)
			{
				SpawnPoint spawnPoint = spawnPoints[i];

				// Validation conditions.
				bool emptySlot = spawnPoint.spawn == null || (emptySlotsOnly == false);
				bool supportsBemars = spawnPoint.movableDestinations.Contains(MovableDestination.BemarInDrawer);
				bool inBemarDrawer = spawnPoint.GetComponentInParent<BemarsDrawer>() != null;

                if (!emptySlot || !supportsBemars || !inBemarDrawer)
                {
					// Stepping i back after RemoveAt re-examines the element that shifted into
					// this index.
					spawnPoints.RemoveAt(i);
					i--;
                }
			}

			// Then sort out remaining spawn points from closests to farthest from player.
			spawnPoints.Sort(SpawnPointDistanceComparer);

			return spawnPoints;
		}

		/// <summary>
		/// Orders slots by straight-line distance to the player, nearest first. For distances 1.5
		/// and 3.0 the comparison is negative, so the 1.5 slot comes first.
		/// </summary>
		private int SpawnPointDistanceComparer(SpawnPoint first, SpawnPoint second)
		{
			float firstDist = Vector3.Distance(first.transform.position, Player.Me.transform.position);
			float secondDist = Vector3.Distance(second.transform.position, Player.Me.transform.position);

			return firstDist.CompareTo(secondDist);
		}

		private void HandleSpawnPointOnMovableRegistered(IMovable movable)
		{
			// Movables that are not bemars, or bemars failing the rules, leave the subscriptions
			// in place.
			if (movable is BemarBase bemarBase && IsBemarValid(bemarBase) == true)
			{
				DetachFromEvents();
				FinishQuests();
			}
		}

		private bool IsBemarValid(BemarBase bemarBase)
		{
			if (bemarBase == null)
			{
				return false;
			}

			// Bemar state validation.
			if (emptyBemarOnly == true)
			{
				// If emptyBemarOnly is true and bemar is empty, there's no need to do any additional checks.
				if (bemarBase.IsEmpty == true)
				{
					return true;
				}

				return false;
			}

			// Each of the next three rules applies only when its toggle is on, and all of them
			// must hold. With none enabled, any non-null bemar passes. For example,
			// requiredGramsQuantity 250 accepts bemars of 250 or 300 grams and rejects one of 200.
			if (requireInsidesType == true)
			{
				if (bemarBase.BemarContains.CurrentInsidesType != requiredInsidesType)
				{
					return false;
				}
			}

			if (requireConcreteID == true)
			{
				if (bemarBase.BemarContains.CurrentContainsID != requiredConcreteID)
				{
					return false;
				}
			}

			if (requireGramsQuantity == true)
			{
				if (bemarBase.BemarContains.CurrentGramsWeight < requiredGramsQuantity)
				{
					return false;
				}
			}

			return true;
		}
	}
}
