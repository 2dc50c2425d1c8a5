/*
 * Editor-created quest requirement asset that builds an ObjectInteractionRequirement from its
 * switch type and required count for a given quest.
 */
using System;

using UnityEngine;
using Configuration;

namespace Shelter
{
	[CreateAssetMenu(fileName = "Object Interaction", menuName = "Shelter/Quest Requirement/ObjectInteraction")]
	public class ObjectInteractionRequirementNode : QuestRequirementNode
	{
		[SerializeField] private SwitchCustomType switchType;
		[SerializeField] private int requiredCount;

		public override FactionQuestRequirement CreateRuntimeRequirement(FactionQuest owner)
		{
			return new ObjectInteractionRequirement(owner, switchType, requiredCount);
		}
	}
}
