/*
 * Quest condition for walking to this object. Apply reports a go-to quest, or, when no quest is
 * made, hooks the shared quest-finished callback. It then points a highlighted path line from here
 * to the player. The player entering this object's trigger, or another quest finishing, raises
 * OnFinish, which hides the line.
 */
using System;
using UnityEngine;
using LanleTix;

namespace CS.Quests
{
	public class CSQCGoTo : CSQuestCondition
	{
		[SerializeField]
		private bool createQuest = true;

		[SerializeField]
		private string customLocalizationKey = string.Empty;

		/// <summary>
		/// The field is static, so one path line is created once and reused by every instance.
		/// </summary>
		protected static HighlightedPath hp;
		public event Action OnFinish;
		private bool otherQuestFinished;

		public override void Apply()
		{
			base.Apply();
			if (createQuest)
			{
				createdQuests.Add(QuestsPanel.Me.ReportQuestGoTo(TargetStep, this, customLocalizationKey));
			}
			else
			{
				// Plain assignment replaces whatever handler was set before.
				CSQuestCondition.OnAnyQuestFinished = FinishWithOtherQuest;
			}

			if (hp == null)
				hp = PathController.Me.Create<HighlightedPathLine>(null);
			else
				hp.Show();

			hp.transform.position = transform.position;
			hp.Target = Player.Me.transform;
			// Each call to Apply adds another Hide handler.
			OnFinish += hp.Hide;
		}

		public override bool Check()
		{
			return base.Check() || otherQuestFinished;
		}

		void OnTriggerEnter(Collider other)
		{
			// Only when createQuest is set does the player entering the trigger raise OnFinish.
			if (createQuest && other.GetComponentInParent<Player>() != null && OnFinish != null)
				OnFinish();
		}

		private void FinishWithOtherQuest()
		{
			otherQuestFinished = true;
			if (OnFinish != null)
				OnFinish();
		}
	}
}
