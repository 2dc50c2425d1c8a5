/*
 * Sets its own RectTransform's height to the content's height, capped at maxHeight. This happens
 * every frame when fitInUpdate is set, or whenever Fit is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI.Utils
{
	[RequireComponent(typeof(RectTransform))]
	public class FitHeightToContentUpToSize : MonoBehaviour
	{
		[SerializeField] private RectTransform contentTransform;
		[SerializeField] private float maxHeight;
		[SerializeField] private bool fitInUpdate;
		private RectTransform myRectTransform;

		void Awake()
		{
			myRectTransform = (RectTransform)transform;
		}

		void Update()
		{
			if (fitInUpdate)
				Fit();
		}

		public void Fit(bool forceRebuild = false)
        {
			// forceRebuild recomputes the content layout first so that its rect is current.
			if (forceRebuild)
			{
				LayoutRebuilder.ForceRebuildLayoutImmediate(contentTransform);
			}

			// Content 300 high with maxHeight 200 gives 200; content 120 high gives 120.
			float height = Mathf.Min(contentTransform.rect.height, maxHeight);
			myRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
		}
	}
}
