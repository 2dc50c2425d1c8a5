/*
 * Draws a row of process step elements from a single step index: elements before it look
 * completed, the one at it looks active, and those after it look inactive. GUIStandProcessElement
 * renders these three looks through the large background color, the small background, icon alpha,
 * a check mark and an optional arrow. The arrow takes the border color only when progress is
 * allowed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI.Stands
{
	public class GUIStandProcessState : MonoBehaviour
	{
		[SerializeField]
		private List<GUIStandProcessElement> elements = null;

		public void SetProcessState(int stateIdx, bool isCurrentCompleted, bool canProgress)
		{
			// stateIdx is a step enum cast to int, so list order must match the enum. For example,
			// stateIdx 1 with 3 elements makes element 0 completed, 1 active and 2 inactive. An
			// index at or past the count marks every element completed.
			for (int i = 0; i < elements.Count; i++)
			{
				GUIStandProcessElement element = elements[i];

				if (stateIdx > i)
				{
					element.SetCompleted();
				}
				else if (stateIdx == i)
				{
					element.SetActive(isCurrentCompleted, canProgress);
				}
				else
				{
					element.SetInactive();
				}
			}
		}
	}

	public class GUIStandProcessElement : MonoBehaviour
	{
		[SerializeField]
		private Color borderColor = Color.white;

		[SerializeField]
		private Color inactiveColor = Color.white;

		[SerializeField]
		private float inactiveOpacity = 0.5f;

		[SerializeField]
		private Image largeBg = null;

		[SerializeField]
		private Image smallBg = null;

		[SerializeField]
		private Image icon = null;

		[SerializeField]
		private Image arrow = null;

		[SerializeField]
		private GameObject checkMark = null;

		public void SetInactive()
		{
			largeBg.color = inactiveColor;
			smallBg.enabled = false;
			// Inactive steps dim their icon to inactiveOpacity, while active and completed steps
			// keep it fully opaque.
			PresentationUtils.SetAlpha(icon, inactiveOpacity);
			checkMark.SetActive(false);
			SetCanProgress(false);
		}

		public void SetActive(bool isCompleted, bool canProgress)
		{
			largeBg.color = borderColor;
			smallBg.enabled = true;
			PresentationUtils.SetAlpha(icon, 1f);
			checkMark.SetActive(isCompleted);
			SetCanProgress(canProgress);
		}

		public void SetCompleted()
		{
			largeBg.color = inactiveColor;
			smallBg.enabled = false;
			PresentationUtils.SetAlpha(icon, 1f);
			checkMark.SetActive(true);
			SetCanProgress(false);
		}

		/// <summary>
		/// arrow is optional; when it is null there is nothing to tint.
		/// </summary>
		private void SetCanProgress(bool value)
		{
			if (arrow != null)
			{
				arrow.color = value ? borderColor : inactiveColor;
			}
		}
	}
}
