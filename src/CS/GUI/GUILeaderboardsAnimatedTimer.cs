/*
 * Drives a timer display: ShowTimer sets the Animator's start flag and UpdateElapsedTimeLabel
 * writes the given text, each doing nothing when its component is null.
 */
using TMPro;
using UnityEngine;

namespace CS.GUI
{
	public class GUILeaderboardsAnimatedTimer : MonoBehaviour
	{
		private readonly int timerAnimStartHash = Animator.StringToHash("isTimerStarted");

		[SerializeField]
		private TextMeshProUGUI elapsedTimeLabel;

		private Animator animator;

		private void Awake()
		{
			animator = GetComponent<Animator>();
		}

		public void ShowTimer()
		{
			if (animator != null)
			{
				animator.SetBool(timerAnimStartHash, true);
			}
		}

		public void UpdateElapsedTimeLabel(string newValue)
		{
			if (elapsedTimeLabel != null)
			{
				elapsedTimeLabel.text = newValue;
			}
		}
	}
}
