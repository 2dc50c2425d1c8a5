/*
 * Link handler module that remembers the hovered TextMeshPro link and raises hover and unhover
 * events carrying a link ID.
 */
using System;
using TMPro;
using UnityEngine;

namespace TextMeshProExtensions.Link
{
	public class TMP_LHM_Link : TMP_LinkHandlerModule
	{
		public event Action<string> OnLinkHover;
		public event Action<string> OnLinkUnhover;

		public bool HasLink => LinkInfo != null;

		public TMP_LinkInfo? LinkInfo { get; protected set; }

		/// <summary>
		/// LinkID and LinkText return string.Empty while no link is stored.
		/// </summary>
		public string LinkID => HasLink ? LinkInfo.Value.GetLinkID() : string.Empty;
		public string LinkText => HasLink ? LinkInfo.Value.GetLinkText() : string.Empty;

		public override void OnPointerEnterLink(TMP_LinkInfo linkInfo)
		{
			LinkInfo = linkInfo;

			OnLinkHover?.Invoke(LinkID);
		}

		public override void OnPointerOverLink(TMP_LinkInfo linkInfo)
		{
		}

		public override void OnPointerExitLink(TMP_LinkInfo linkInfo)
		{
			LinkInfo = null;

			OnLinkUnhover?.Invoke(LinkID);
		}
	}
}
