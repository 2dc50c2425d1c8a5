/*
 * Fills one quest requirement row. A null requirement hides the row; otherwise the row shows the
 * italic description and sets the mark from the requirement's completion.
 */
using TMPro;
using UnityEngine;

namespace Shelter.GUI
{
	public class GUIQuestRequirement : MonoBehaviour
	{
		[SerializeField]
		private GUIShelterQuestMark questMark;
		[SerializeField]
		private TMP_Text description;

		public void SetData(FactionQuestState questState, FactionQuestRequirement requirement)
		{
			if (requirement == null)
			{
				gameObject.SetActive(value: false);
				return;
			}

			// The progress count is appended only while the quest isn't completed and progress
			// display is on; for example, Progress 2 of RequiredProgress 5 appends [2/5] in
			// orange.
			description.text = ((questState == FactionQuestState.Completed || !requirement.DisplayProgress) ? ("<i>" + requirement.LocalizedDescription + "</i>") : $"<i>{requirement.LocalizedDescription}</i> <color=#B35909>[{requirement.Progress}/{requirement.RequiredProgress}]</color>");
			questMark.SetState((!requirement.IsCompleted) ? FactionOrderState.Active : FactionOrderState.Completed);
			gameObject.SetActive(value: true);
		}
	}
}
