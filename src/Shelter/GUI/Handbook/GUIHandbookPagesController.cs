/*
 * Builds a stack of handbook pages, one more than the number of views, and rotates them with
 * DOTween so that a chosen view lies open as a two-page spread. CreatePages fills each page's two
 * faces from neighbouring views, and must run before the show methods, which look pages up in
 * allPages. A show call picks the spread's left and right page, then either tweens every page to
 * its target angle or snaps it there. While tweens run, Update rebuilds sibling order, face
 * visibility and shadow scale each frame, and the last finished tween unblocks input and leaves
 * only the spread's two faces visible.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using LanleTix;
using System.Linq;

namespace Shelter.GUI.Handbook
{
	public class GUIHandbookPagesController : MonoBehaviour
	{
		public event Action TurnPageLeft;
		
		public event Action TurnPageRight;
		
		public IReadOnlyList<GUIHandbookPage> AllPages => allPages;

		public bool IsAnimating => activeTweenCount > 0;

		/// <summary>
		/// A page at local Y 0 lies on the right half of the book and at 180 it has been turned
		/// onto the left half; UpdatePagesVisualization treats 90 as the dividing line.
		/// </summary>
		private readonly Vector3 RightPageRotation = Vector3.zero;
		private readonly Vector3 LeftPageRotation = new Vector3(0f, 180f, 0f);
		
		[SerializeField]
		private float changePageAnimationSeconds = 0.5f;

		[SerializeField]
		private float changeMultiplePagesSecondsDelay = 0.1f;
		
		[SerializeField]
		private GUIHandbookPage pageTemplate;
		
		[SerializeField]
		private GameObject pagesParent;
		
		[SerializeField]
		private GameObject changingPagesInputBlockerGameObject;
		
		[SerializeField]
		private Transform leftShadowTransform;
		
		[SerializeField]
		private Transform rightShadowTransform;
		
		[SerializeField]
		private AnimationCurve leftPageAngleToShadowTransformScale;
		
		[SerializeField]
		private AnimationCurve rightPageAngleToShadowTransformScale;

		private List<GUIHandbookPage> allPages = new List<GUIHandbookPage>();
		
		/// <summary>
		/// Pending page tweens; each completion counts down, and the work done at zero ends the
		/// flip.
		/// </summary>
		private int activeTweenCount;

		private List<Tween> activeTweenCollection = new List<Tween>();
		
		private GUIHandbookPage currentLeftPage;
		
		private GUIHandbookPage currentRightPage;

		public void HidePages()
		{
			foreach (var page in allPages)
			{
				page.SetLeftSideContentVisible(false);
				page.SetRightSideContentVisible(false);
			}
		}

		/// <summary>
		/// Consecutive views share a page: a view's left content goes on the right face of the
		/// previous page and its right content on the left face of a new page. With three views,
		/// page0 right holds view0; page1 left holds view0 and right holds view1; page2 left holds
		/// view1 and right holds view2; page3 left holds view2, so four pages. Only the first view,
		/// having no previous page, creates two.
		/// </summary>
		public void CreatePages(List<GUIHandbookViewBase> handbookViews)
		{
			for (var index = 0; index < handbookViews.Count; index++)
			{
				var handbookView = handbookViews[index];
				
				if (index == 0)
				{
					var currentPageDuplicate = InsertNewPage();
					SetupViewContentOnPageRightSide(currentPageDuplicate, handbookView);
					
					currentPageDuplicate = InsertNewPage();
					SetupViewContentOnPageLeftSide(currentPageDuplicate, handbookView);
				}
				else if (index == handbookViews.Count - 1)
				{
					// using the last free place in the current book
					var lastFreeInTheCurrentBook = allPages.Last();
					SetupViewContentOnPageRightSide(lastFreeInTheCurrentBook, handbookView);
					
					// and insert new page for the left side (remember that the right side page was inserted already)
					var currentPageDuplicate = InsertNewPage();
					SetupViewContentOnPageLeftSide(currentPageDuplicate, handbookView);
				}
				// Else duplicate last page one time, and setup contents on left and right
				else
				{
					// using the last free place in the current book
					var lastFreeInTheCurrentBook = allPages.Last();
					SetupViewContentOnPageRightSide(lastFreeInTheCurrentBook, handbookView);
					
					// and insert new page for the left side (remember that the right side page was inserted already)
					var currentPageDuplicate = InsertNewPage();
					SetupViewContentOnPageLeftSide(currentPageDuplicate, handbookView);
				}
			}
		}

		/// <summary>
		/// Following CreatePages, view k has page k as its left page and page k+1 as its right
		/// page. The sign of the index change from the previous left page picks the direction. On
		/// the first call currentLeftPage is null, so IndexOf gives -1 and any found page gives a
		/// positive offset.
		/// </summary>
		public void ShowViewPages(GUIHandbookViewBase view)
		{
			activeTweenCollection.ForEach(x => x?.Kill());
			activeTweenCollection.Clear();
			
			activeTweenCount = 0;
			
			var leftPage = allPages.Find(x => x.RightSideConnectedView == view);
			var rightPage = allPages.Find(x => x.LeftSideConnectedView == view);
			
			// If either page of the target spread is already current, no flip is started.
			if (leftPage == currentLeftPage || rightPage == currentRightPage)
			{
				return;
			}
			
			var currentLeftPageIndex = allPages.IndexOf(currentLeftPage);

			var offset = allPages.IndexOf(leftPage) - currentLeftPageIndex;
			
			currentLeftPage = leftPage;
			currentRightPage = rightPage;
			
			if (offset > 0)
			{
				FlipPagesRightToLeft();
			}
			else
			{
				FlipPagesLeftToRight();
			}
		}

		/// <summary>
		/// Snaps instead of animating: pages up to and including the left page are set to 180
		/// degrees and the rest to 0. It returns early only when both spread pages are already
		/// current.
		/// </summary>
		public void ShowViewPageImmediate(GUIHandbookViewBase view)
		{
			activeTweenCollection.ForEach(x => x?.Kill());
			activeTweenCollection.Clear();
			
			activeTweenCount = 0;

			var leftPage = allPages.Find(x => x.RightSideConnectedView == view);
			var rightPage = allPages.Find(x => x.LeftSideConnectedView == view);
			
			if (leftPage == currentLeftPage && rightPage == currentRightPage)
			{
				return;
			}
			
			currentLeftPage = leftPage;
			currentRightPage = rightPage;
			
			var currentLeftPageIndex = allPages.IndexOf(currentLeftPage);

			for (var index = 0; index < allPages.Count; index++)
			{
				if (index <= currentLeftPageIndex)
				{
					allPages[index].transform.localRotation = Quaternion.Euler(LeftPageRotation);
				}
				else
				{
					allPages[index].transform.localRotation = Quaternion.identity;
				}
			}
			
			UpdatePagesVisualization();
			
			ShowPageContents();
			UpdatePageContentsVisibility();
		}

		protected virtual void Update()
		{
			if (IsAnimating)
			{
				UpdatePagesVisualization();
			}
		}

		private GUIHandbookPage InsertNewPage()
		{
			var newGuiHandbookPage = Instantiate(pageTemplate, pagesParent.transform);
			allPages.Add(newGuiHandbookPage);
			return newGuiHandbookPage;
		}

		/// <summary>
		/// A page turned past 90 degrees shows its right face on the book's left half, so the right
		/// face takes the view's left content and the left face takes its right content.
		/// </summary>
		private void SetupViewContentOnPageLeftSide(GUIHandbookPage page, GUIHandbookViewBase view)
		{
			page.SetupLeftSide(view, view.PageRightSideContent);
		}
		
		private void SetupViewContentOnPageRightSide(GUIHandbookPage page, GUIHandbookViewBase view)
		{
			page.SetupRightSide(view, view.PageLeftSideContent);
		}

		/// <summary>
		/// Every page is tweened, even one already at its target, and each adds one to the pending
		/// count; delays grow from index 0. With four pages, 0.1 s spacing and 0.5 s duration, the
		/// pages start at 0, 0.1, 0.2 and 0.3 s and the last settles at 0.8 s. Input stays blocked
		/// and shadows stay shown until the count reaches zero.
		/// </summary>
		private void FlipPagesRightToLeft()
		{
			var currentLeftPageIndex = allPages.IndexOf(currentLeftPage);
			
			SetChangingPagesInputBlockerState(true);

			SetShadowsActive(true);

			TurnPageLeft?.Invoke();
			
			for (var index = 0; index < allPages.Count; index++)
			{
				Vector3 rotation = index <= currentLeftPageIndex ? LeftPageRotation : RightPageRotation;
				activeTweenCount++;
				var delay = index * changeMultiplePagesSecondsDelay;
				var tween = allPages[index].transform.DOLocalRotate(rotation, changePageAnimationSeconds)
					.SetDelay(delay).OnComplete(HandleOnPageTweenCompleted);
				
				activeTweenCollection.Add(tween);
			}
			
			UpdatePagesVisualization();
		}
		
		/// <summary>
		/// Uses the same targets as FlipPagesRightToLeft, but the last page starts first with no
		/// delay and delays grow toward index 0.
		/// </summary>
		private void FlipPagesLeftToRight()
		{
			var currentLeftPageIndex = allPages.IndexOf(currentLeftPage);
			
			SetChangingPagesInputBlockerState(true);
			
			SetShadowsActive(true);

			TurnPageRight?.Invoke();
			
			for (var index = allPages.Count - 1; index >= 0; index--)
			{
				Vector3 rotation = index <= currentLeftPageIndex ? LeftPageRotation : RightPageRotation;
				activeTweenCount++;
				var delay = (allPages.Count - 1 - index) * changeMultiplePagesSecondsDelay;
				var tween = allPages[index].transform.DOLocalRotate(rotation, changePageAnimationSeconds)
					.SetDelay(delay).OnComplete(HandleOnPageTweenCompleted);
					
				activeTweenCollection.Add(tween);
			}

			UpdatePagesVisualization();
		}

		/// <summary>
		/// Runs from the last index down: flipped pages (Y at least 90) are moved to the front and
		/// unflipped ones to the back. This leaves flipped pages in ascending index followed by
		/// unflipped pages in descending index; with pages 0 and 1 flipped out of four, the order
		/// is 0, 1, 3, 2. The shadow step relies on finding at least one page of each kind.
		/// </summary>
		private void UpdatePagesVisualization()
		{
			Transform topPageTransform = null;
			Transform bottomPageTransform = null;
			
			for (var i = allPages.Count - 1; i >= 0; i--)
			{
				var isBehindMiddle = allPages[i].transform.localRotation.eulerAngles.y >= 90f;

				// page_0 -> is placed in the bottom
				// page_(Count-1) -> is placed on top
				
				// If is behind middle, move this page to the left side - so that the siblings order will be:
				// page_(i),page_(i+1),...,page_(Count-1)
				
				// if is not behind middle, move this page to the right side - so that the siblings order will be:
				// page_(Count-1),...,page_(i+1),page_(i),
				
				if (isBehindMiddle)
				{
					allPages[i].transform.SetAsFirstSibling();
					
					allPages[i].SetRightSideContentVisible(true);
					allPages[i].SetLeftSideContentVisible(false);

					topPageTransform = topPageTransform != null ? topPageTransform : allPages[i].transform;
				}
				else
				{
					allPages[i].transform.SetAsLastSibling();
					
					allPages[i].SetRightSideContentVisible(false);
					allPages[i].SetLeftSideContentVisible(true);
					
					bottomPageTransform = allPages[i].transform;
				}
			}

			// Places each shadow in the sibling order: the left one at the highest flipped page's
			// slot, and the right one just before the lowest unflipped page, which is the last
			// page sibling.
			leftShadowTransform.SetSiblingIndex(topPageTransform.GetSiblingIndex());
			rightShadowTransform.SetSiblingIndex(bottomPageTransform.GetSiblingIndex() - 1);

			var leftScale = leftShadowTransform.transform.localScale;
			// Curve input is the world Y angle minus 90, so a page at 135 degrees reads the curve
			// at 45. The right shadow reads its page's angle unchanged, and both shadows keep the
			// sign of their current X scale.
			leftScale.x = Mathf.Sign(leftScale.x) * leftPageAngleToShadowTransformScale.Evaluate(topPageTransform.rotation.eulerAngles.y - 90f);
			leftShadowTransform.transform.localScale = leftScale;
			
			var rightScale = rightShadowTransform.transform.localScale;
			rightScale.x = Mathf.Sign(rightScale.x) * rightPageAngleToShadowTransformScale.Evaluate(bottomPageTransform.rotation.eulerAngles.y);
			rightShadowTransform.transform.localScale = rightScale;
		}

		/// <summary>
		/// Only the last completion re-enables input, settles the stacking and hides every face
		/// outside the current spread.
		/// </summary>
		private void HandleOnPageTweenCompleted()
		{
			activeTweenCount--;
			if (activeTweenCount == 0)
			{
				SetChangingPagesInputBlockerState(false);
				UpdatePagesVisualization();
				UpdatePageContentsVisibility();
			}
		}

		private void SetChangingPagesInputBlockerState(bool state)
		{
			if (!changingPagesInputBlockerGameObject.IsNull())
			{
				changingPagesInputBlockerGameObject.SetActive(state);
			}
		}

		private void ShowPageContents()
		{
			foreach (var page in allPages)
			{
				page.SetLeftSideContentVisible(true);
				page.SetRightSideContentVisible(true);
			}
		}
		
		/// <summary>
		/// Keeps visible only the right page's left face and the left page's right face, and hides
		/// both shadows.
		/// </summary>
		public void UpdatePageContentsVisibility()
		{
			foreach (var page in allPages)
			{
				page.SetLeftSideContentVisible(page == currentRightPage);
				page.SetRightSideContentVisible(page == currentLeftPage);
			}
			
			SetShadowsActive(false);
		}

		private void SetShadowsActive(bool active)
		{
			leftShadowTransform.gameObject.SetActiveWithNullCheck(active);
			rightShadowTransform.gameObject.SetActiveWithNullCheck(active);
		}
	}
}
