using System;
using UnityEngine;

namespace CS.GUI
{
	/// <summary>
	/// Rolls the credits: the content moves up from its start position until its end has passed,
	/// in real time so a paused game does not stop it. At the end, or when the player backs out, the
	/// window hides and the finish callback runs once.
	/// </summary>
	public class GUICredits : GUISingleInitWindow
	{
		[SerializeField]
		private RectTransform content;

		[SerializeField]
		private float scrollSpeed = 60f;

		private Vector2 startPosition;
		private bool rolling;
		private Action onFinished;

		protected override void InitView()
		{
			base.InitView();
			if (content != null)
			{
				startPosition = content.anchoredPosition;
			}
		}

		public override void Show(Action onBack = null, Action onHide = null)
		{
			base.Show(onBack, onHide);
			StartRolling();
		}

		/// <summary>
		/// Shows the credits outside the menu; onFinished runs when they end or are skipped.
		/// </summary>
		public void RunCredits(Action onFinished)
		{
			Init();
			gameObject.SetActive(true);
			this.onFinished = onFinished;
			StartRolling();
		}

		public override void BackToPrevious()
		{
			if (OnBack != null)
			{
				base.BackToPrevious();
			}
			else
			{
				Hide();
			}
		}

		public override void Hide()
		{
			rolling = false;
			base.Hide();
			Action finished = onFinished;
			onFinished = null;
			finished?.Invoke();
		}

		protected override void Update()
		{
			base.Update();
			if (!rolling || content == null)
			{
				return;
			}

			content.anchoredPosition += new Vector2(0f, scrollSpeed * Time.unscaledDeltaTime);
			float end = startPosition.y + content.rect.height;
			if (content.anchoredPosition.y >= end)
			{
				Hide();
			}
		}

		private void StartRolling()
		{
			if (content != null)
			{
				content.anchoredPosition = startPosition;
			}
			rolling = true;
		}
	}
}
