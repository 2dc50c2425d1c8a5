/*
 * Editor-created quest requirement asset that builds an ObjectPlacementRequirement from its
 * destination and required count for a given quest.
 */
using System;

using UnityEngine;
using Configuration;

namespace Shelter
{
	[CreateAssetMenu(fileName = "Object Placement", menuName = "Shelter/Quest Requirement/ObjectPlacement")]
	public class ObjectPlacementRequirementNode : QuestRequirementNode
	{
		[SerializeField] private MovableDestination destination;
		[SerializeField] private int requiredCount;

		public override FactionQuestRequirement CreateRuntimeRequirement(FactionQuest owner)
		{
			return new ObjectPlacementRequirement(owner, destination, requiredCount);
		}
	}
}
