/*
 * Plays the hover animation, plus an optional 3D sound at the player, when the hovered flag turns
 * on. It stops the animation and rewinds the object to frame zero when the flag turns off. A call
 * with the unchanged value does nothing.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

namespace Shelter.GUI
{
	public class GUICampHover : MonoBehaviour
	{
		[SerializeField]
		private SimpleAnimator animator;
		[SerializeField]
		private AnimationClip hoverAnim;
		[SerializeField]
		private string hoverSound;
		private bool hovered;

		private void Start()
		{
			if (!hovered)
			{
				// Posing the object at time zero gives it the unhovered look before any hover
				// happens.
				hoverAnim.SampleAnimation(base.gameObject, 0f);
			}
		}

		public void SetHovered(bool value)
		{
			if (hovered != value)
			{
				hovered = value;
				if (hovered)
				{
					animator.Play(hoverAnim, null);
					if (!string.IsNullOrEmpty(hoverSound) && Player.Me != null)
					{
						MasterAudio.PlaySound3DAtTransform(hoverSound, Player.Me.transform);
					}
				}
				else
				{
					animator.StopAnimation();
					hoverAnim.SampleAnimation(base.gameObject, 0f);
				}
			}
		}
	}
}
