/*
 * A Button that also tints a separate Text by selection state, using its own ColorBlock. It runs
 * next to the Button's usual transition.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
	public class TextButton : Button
	{
		private GUIStaticInputTutorial inputButton;
		public GUIStaticInputTutorial InputButton
		{
			get
			{
				// The child lookup is cached once found. If none exists the getter returns null
				// and searches again on the next read.
				if (inputButton == null)
				{
					inputButton = GetComponentInChildren<GUIStaticInputTutorial>();
				}
				return inputButton;
			}
		}

		[SerializeField] private Text targetText;
		[SerializeField]
		private ColorBlock textColors = new ColorBlock
		{
			normalColor = Color.white,
			highlightedColor = Color.white,
			pressedColor = Color.white,
			disabledColor = Color.grey,
			colorMultiplier = 1.0f,
			fadeDuration = 0.0f
		};
		[SerializeField] private Transition textTransition = Transition.ColorTint;
		public Text Text
		{
			get => targetText;
			private set => targetText = value;
		}

		public ColorBlock TextColors { get => textColors; set => textColors = value; }
		public Color TextBaseColor { get => textColors.normalColor; set => textColors.normalColor = value; }

		public Transition TextTransition { get => textTransition; private set => textTransition = value; }

		protected override void InstantClearState()
		{
			base.InstantClearState();
			switch (TextTransition)
			{
				case Transition.ColorTint:
					// Clearing state snaps the text to white, not to normalColor.
					StartColorTween(Color.white, true);
					break;
			}
		}

		protected override void DoStateTransition(SelectionState state, bool instant)
		{
			base.DoStateTransition(state, instant);
			Color targetColor;
			switch (state)
			{
				case SelectionState.Normal:
					targetColor = TextColors.normalColor;
					break;
				case SelectionState.Highlighted:
					targetColor = TextColors.highlightedColor;
					break;
				case SelectionState.Pressed:
					targetColor = TextColors.pressedColor;
					break;
				case SelectionState.Disabled:
					targetColor = TextColors.disabledColor;
					break;
				default:
					// Any selection state not listed above tints the text black.
					targetColor = Color.black;
					break;
			}
			// Colors only change while the object is active in the hierarchy.
			if (gameObject.activeInHierarchy)
			{
				switch (textTransition)
				{
					case Transition.ColorTint:
						// The color is scaled by colorMultiplier, so a multiplier of 1 leaves it
						// unchanged.
						StartColorTween(targetColor * TextColors.colorMultiplier, instant);
						break;
				}
			}
		}

		private void StartColorTween(Color targetColor, bool instant)
		{
			if (Text == null)
				return;

			// Fades ignore time scale and include alpha. An instant transition uses zero duration.
			Text.CrossFadeColor(targetColor, instant ? 0f : TextColors.fadeDuration, true, true);
		}

		public void SetText(string text)
		{
			if (Text == null)
				return;

			// The cast sends the value to AutoLocalizedText's own text member.
			if (Text is AutoLocalizedText albl)
			{
				albl.text = text;
			}
			else
			{
				Text.text = text;
			}
		}

		public void Refresh()
		{
			// Reapplies the current state's color instantly, for example after TextColors has
			// changed.
			DoStateTransition(currentSelectionState, true);
		}
	}
}
