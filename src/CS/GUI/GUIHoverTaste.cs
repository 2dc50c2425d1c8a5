using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace CS.GUI {
	/// <summary>
	/// GUI element representing a group of GUIHoverTasteElement
	/// </summary>
	public class GUIHoverTaste : GUIObjectHover {
		/// <summary>
		/// Container whose tastes are currently being displayed.
		/// </summary>
		public Container HoveredContainer { get; private set; }

		#region Precise prefab locations

		/// <summary>
		/// Individual element (row) which replicates for each taste type.
		/// </summary>
		public GUIHoverTasteElement elementTemplate;

		/// <summary>
		/// Where newly spawned elements should be placed as a child.
		/// </summary>
		public RectTransform grid;

		/// <summary>
		/// Same as "grid", but on a level higher. New elements are being added visually in the "grid", but placed logically in this second transform.
		/// </summary>
		public RectTransform scrollViewContent;
		#endregion

		#region Window size

		/// <summary>
		/// Transform which changes its size depending on how many elements are inside of it.
		/// </summary>
		[SerializeField]
		private RectTransform rectToResize;
		/// <summary>
		/// Vertical space around the scroll content added to the window height.
		/// </summary>
		public float heightDiffBetweenContentAndWindow = 60.0f;

		/// <summary>
		/// Size to start when each refresh happens (the same every time).
		/// </summary>
		public float startHeight = 50.0f;

		/// <summary>
		/// Height of every GUIHoverTasteElement element.
		/// </summary>
		public float rowHeight = 58.0f;

		/// <summary>
		/// Gap between each GUIHoverTasteElement element.
		/// </summary>
		public float rowSpacing = 4.0f;

		/// <summary>
		/// Precise offset put on the final height.
		/// </summary>
		public float rowsHeightOffset = 8.0f;

		/// <summary>
		/// How much time does the entire presentation take.
		/// </summary>
		public float tastingTime = 3.5f;

		/// <summary>
		/// Maximum number of rows displayed without the need for scrolling. Works best if it's equal to 6 or more.
		/// </summary>
		public int maxRows = 7;

		/// <summary>
		/// Whether the window should be resized on refreshes.
		/// </summary>
		[SerializeField]
		private bool resize = true;

		/// <summary>
		/// All spawned elements. Regardless of if being displayed currently.
		/// </summary>
		[SerializeField]
		private List<GUIHoverTasteElement> spawned = new List<GUIHoverTasteElement>();

		[SerializeField]
		private GameObject additionalScrollIcon;

		[SerializeField]
		private AutoLocalizedTextMeshProUGUI containerName;

		[SerializeField]
		private Scrollbar scrollbar;

		[SerializeField]
		private GameObject visibleScrollbar;

		[SerializeField]
		private Image[] progressIndicatorParts;

		[SerializeField]
		private CanvasGroup progressIndicatorGroup;

		/// <summary>
		/// Last recorded width which the Window is expanded by. Based on the spawned element with the greatest width.
		/// </summary>
		[Header("Window size")]
		[SerializeField]
		private RectTransform windowTransform;

		[SerializeField, ReadOnly]
		private float WindowWidth;

		/// <summary>
		/// Number of frames to wait before the window width is fitted to its rows.
		/// </summary>
		[SerializeField]
		private int refreshRate;

		#endregion

		protected override void Update() {
			base.Update();

			if(visibleScrollbar.activeSelf) {
				FakeCanvasPointer.ControlVerticalScroll(this.scrollbar, 10.0f, false, true);
			}
		}

		public override void Hide() {
			if(IsShown) {
				base.Hide();
				HoveredContainer = null;
				ClearRows();

			}
		}

		/// <summary>
		/// Destroys all spawned elements and clears spawned list.
		/// </summary>
		public void ClearRows() {
			foreach(GUIHoverTasteElement element in spawned) {
				Destroy(element.gameObject);
			}

			spawned.Clear();
		}

		/// <summary>
		/// Whole routine.
		/// </summary>
		/// <param name="container">Container whose tastes are about to be displayed.</param>
		/// <param name="tastes">Dictionary of categories which is a pair of FlavorID and how many points of prominence it takes in the container.</param>
		public void Show(Container container, Dictionary<int, float> tastes) {
			gameObject.SetActive(true);
			HoveredContainer = container;

			if(rectToResize == null) {
				rectToResize = GetComponent<RectTransform>();
			}

			ClearRows();
			containerName.text = "tasting_tasting";
			// Strongest tastes first, so they appear first during the reveal.
			var sortedTastes = tastes.OrderByDescending(x => x.Value);
			foreach(KeyValuePair<int, float> categoryAndPoints in sortedTastes) {
				GUIHoverTasteElement element = Instantiate(elementTemplate, grid);
				spawned.Add(element);
				element.Fill(categoryAndPoints.Key, categoryAndPoints.Value);
				// Rows start hidden and are revealed by _showGradually.
				element.Hide();
			}

			progressIndicatorGroup.alpha = 1;

			rectToResize.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 50.0f);
			StartCoroutine(_showGradually());
			if(resize) {
				// Width is fitted after refreshRate frames so row widths are laid out.
				Game.Coroutines.StartWaitForFrames(refreshRate, () => {
					UpdateWindowSize();
				});
			}

		}

		private IEnumerator _showGradually() {
			visibleScrollbar.SetActive(false);
			if(additionalScrollIcon != null) {
				additionalScrollIcon.SetActive(false);
			}

			updateProgressCircle(0);
			// One frame wait so grid.rect reflects the newly added rows.
			yield return new WaitForEndOfFrame();

			float startSize = startHeight;
			float time = tastingTime;
			float elapsedTime = 0.0f;

			while(elapsedTime < time) {
				// progress is taken before adding deltaTime, so the last loop iteration stays
				// below 1.
				float progress = elapsedTime / time;
				elapsedTime += Time.deltaTime;

				// Window grows toward the smaller of the full grid and maxRows rows. Example
				// defaults: 7*58 + 6*4 + 8 = 438.
				float maxVerticalSize = Mathf.Min(grid.rect.height, maxRows * rowHeight + (maxRows - 1) * rowSpacing + rowsHeightOffset);
				float lerp = Mathf.Lerp(startSize, maxVerticalSize + heightDiffBetweenContentAndWindow, progress);
				rectToResize.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lerp);
				// The -0.5 delays each row by half a slot; with 4 rows, row 0 appears at progress
				// 0.125.
				int lastPosition = Mathf.FloorToInt(progress * spawned.Count - 0.5f);

				for(int a = 0; a <= lastPosition; a++) {
					if(!spawned[a].IsBeingShown) {
						spawned[a].ShowGradually(0.2f, 0.5f);
					}
				}

				// Scroll UI appears only once more than maxRows rows are revealed.
				if(lastPosition >= maxRows) {
					visibleScrollbar.SetActive(true);
					if(additionalScrollIcon != null) {
						additionalScrollIcon.SetActive(true);
					}
				}

				// With lastPosition -1 this yields rowsHeightOffset minus rowSpacing, a near-empty
				// content.
				float contentSize = (lastPosition + 1) * rowHeight + lastPosition * rowSpacing + rowsHeightOffset;
				scrollViewContent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentSize);

				updateProgressCircle(progress);
				yield return null;
			}

			// Snaps to the final height, since the loop ends short of progress 1.
			rectToResize.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Min(grid.rect.height, maxRows * rowHeight + (maxRows - 1) * rowSpacing + rowsHeightOffset) + heightDiffBetweenContentAndWindow);
			yield return new WaitForSeconds(0.3f);
			// Fades the progress circle out over about 0.42 seconds.
			for(float alpha = 1.0f; alpha >= 0.0f; alpha -= Time.deltaTime * 2.4f) {
				progressIndicatorGroup.alpha = alpha;
				yield return null;
			}

			progressIndicatorGroup.alpha = 0.0f;
		}

		/// <summary>
		/// Changes the amount of pie slices by changing their alpha. 
		/// </summary>
		/// <param name="progress">0 to 1. First starts from 0.</param>
		private void updateProgressCircle(float progress) {
			float floatIndex = progress * progressIndicatorParts.Length;
			int fullIndex = Mathf.FloorToInt(floatIndex);

			if(fullIndex >= progressIndicatorParts.Length) {
				// Clamped so progress 1 fills every slice without indexing past the array.
				fullIndex = progressIndicatorParts.Length;
			}

			int minIndex = fullIndex;
			float minProgress = floatIndex - fullIndex;

			//floor every index which has been already passed
			for(int a = 0; a < fullIndex; a++) {
				progressIndicatorParts[a].SetAlpha(1.0f);
			}

			//pass the progress on an upcoming image (which stads on minIndex)
			if(minIndex < progressIndicatorParts.Length) {
				// Squared so the current slice fades in slowly, e.g. half way shows alpha 0.25.
				progressIndicatorParts[minIndex].SetAlpha(minProgress * minProgress);
			}

			//clear everything which is upcoming
			for(int a = minIndex + 1; a < progressIndicatorParts.Length; a++) {
				progressIndicatorParts[a].SetAlpha(0.0f);
			}
		}

		[ContextMenu("Refresh size")]
		private void UpdateWindowSize() {
			WindowWidth = 0.0f;

			foreach(var row in spawned) {
				float rowWidth = (row.transform as RectTransform).sizeDelta.x;
				WindowWidth = Mathf.Max(WindowWidth, rowWidth);
			}

			windowTransform.sizeDelta = new Vector2(WindowWidth, windowTransform.sizeDelta.y);
		}
	}
}
