using UnityEngine;

namespace Sushi.GUI.Stands
{
	/// <summary>
	/// The hint line of a sushi stand. It shows the localized text of the given id, hides itself
	/// when there is none, and switches to its warning look for warnings.
	/// </summary>
	public class GUIStandHint : MonoBehaviour
	{
		[SerializeField]
		private AutoLocalizedTextMeshProUGUI label = null;

		[SerializeField]
		private GameObject visibleParent = null;

		[SerializeField]
		private GameObject warningIcon = null;

		[SerializeField]
		private Color normalColor = Color.white;

		[SerializeField]
		private Color warningColor = Color.red;

		public string LocId { get; private set; }

		public bool IsWarning { get; private set; }

		public void Set(string locId, bool isWarning)
		{
			LocId = locId;
			IsWarning = isWarning;

			bool visible = !string.IsNullOrEmpty(locId);
			GameObject parent = visibleParent != null ? visibleParent : gameObject;
			parent.SetActive(visible);

			if (label != null)
			{
				label.text = locId ?? string.Empty;
				label.color = isWarning ? warningColor : normalColor;
			}

			if (warningIcon != null)
			{
				warningIcon.SetActive(visible && isWarning);
			}
		}
	}
}
