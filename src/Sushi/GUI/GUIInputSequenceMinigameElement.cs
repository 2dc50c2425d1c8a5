/*
 * One pooled prompt of the input-sequence display. Init binds it to a sequence element and sets up
 * the tutorial graphic for that element's input, and Deinit unbinds it. The two calls must
 * alternate, because Init throws when the prompt is already bound and Deinit throws when it is
 * not. StartAnimation, SetSuccess and SetFail each set IsAnimatingOrComplete, which the owning
 * window reads so it does not start the animation again.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Sushi.GUI
{
	public class GUIInputSequenceMinigameElement : MonoBehaviour, IPoolableObject
	{
		#region Properties

		public bool IsAlive { get; private set; }

		[field: SerializeField, UsedImplicitly]
		private GUITimedInputTutorial inputTutorial;

		public Sushi.Minigames.InputSequenceElement TargetData { get; private set; }

		public bool IsAnimatingOrComplete { get; private set; }

		#endregion

		#region Methods

		public void SetAlive(bool alive)
		{
			IsAlive = alive;
			// Keeps IsAlive in step with whether the GameObject is active.
			gameObject.SetActive(alive);
		}

		public void Init([NotNull] Sushi.Minigames.InputSequenceElement data)
		{
			if (TargetData != null)
			{
				throw new InvalidOperationException("Can't initialize because is initialized already.");
			}

			// Resets state left over from the prompt's previous use from the pool.
			IsAnimatingOrComplete = false;
			inputTutorial.SetRingVisible(false);

			TargetData = data ?? throw new ArgumentNullException(nameof(data));
			
			// Configures the tutorial from the element's input data: the button's axis range and
			// the action name to show for the keyboard.
			inputTutorial.SetAxisRange(TargetData.InputData.Button.AxisRange);
			inputTutorial.SetKeyboardAction(TargetData.InputData.GetActionName());
		}

		public void Deinit()
		{
			if (TargetData == null)
			{
				throw new InvalidOperationException("Can't deinit because is not initialized.");
			}

			TargetData = null;
		}


		public void StartAnimation(float animationTime)
		{
			IsAnimatingOrComplete = true;

			inputTutorial.StartAnimation(animationTime, false);
		}

		public void SetSuccess()
		{
			IsAnimatingOrComplete = true;
			inputTutorial.PlayAnimationSuccess();
		}

		public void SetFail()
		{
			IsAnimatingOrComplete = true;
			inputTutorial.PlayAnimationFailure();
		}

		#endregion
	}
}
