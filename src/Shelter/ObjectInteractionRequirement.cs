/*
 * Quest requirement that counts interactions with end-game switches of one type. It subscribes to
 * the switch event when the quest begins or an active quest is loaded, and unsubscribes when the
 * quest ends.
 */
using UnityEngine;

namespace Shelter
{
	public class ObjectInteractionRequirement : FactionQuestRequirement
	{
		private SwitchCustomType switchType;

		/// <summary>
		/// The description key is "Interact_" followed by the switch type's enum name.
		/// </summary>
		public override string LocalizedDescription => $"Interact_{switchType}";
		public override bool IsDishRequirement => false;

		public ObjectInteractionRequirement(FactionQuest owner, SwitchCustomType switchType, int requiredCount) : base(owner)
		{
			RequiredProgress = requiredCount;
			this.switchType = switchType;
		}

		public override void OnQuestBegin()
		{
			EndGameSwitch.OnSwitchInteracted += ProcessObjectInteraction;
		}

		public override void OnQuestEnd()
		{
			EndGameSwitch.OnSwitchInteracted -= ProcessObjectInteraction;
		}

		protected override void OnActiveQuestLoad()
		{
			EndGameSwitch.OnSwitchInteracted += ProcessObjectInteraction;
		}

		private void ProcessObjectInteraction(EndGameSwitch interactedObject)
		{
			// Each matching interaction adds one progress, and other switch types are ignored.
			if (interactedObject.SwitchCustomType == switchType)
				Progress++;
		}
	}
}
