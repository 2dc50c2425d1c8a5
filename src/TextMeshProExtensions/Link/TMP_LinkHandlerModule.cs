using TMPro;
using UnityEngine;

namespace TextMeshProExtensions.Link
{
	/// <summary>
	/// One reaction of a link handler to the pointer entering, staying over and leaving a link in a
	/// text.
	/// </summary>
	public abstract class TMP_LinkHandlerModule : ScriptableObject
	{
		public abstract void OnPointerEnterLink(TMP_LinkInfo linkInfo);

		public abstract void OnPointerOverLink(TMP_LinkInfo linkInfo);

		public abstract void OnPointerExitLink(TMP_LinkInfo linkInfo);
	}
}
