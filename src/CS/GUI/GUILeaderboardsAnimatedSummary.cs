/*
 * Starts the summary's entrance animation, setting whether the background transition is skipped
 * before firing the start trigger.
 */
using UnityEngine;

namespace CS.GUI
{
	public class GUILeaderboardsAnimatedSummary : MonoBehaviour
	{
		private static readonly int SkipBgInTransitionHash = Animator.StringToHash("skipBgInTransition");
		private static readonly int BeginInTransitionHash = Animator.StringToHash("startInTransition");
		private Animator animator;


		private void Awake()
		{
			animator = GetComponent<Animator>();
		}

		public void PlayAnimation(bool skipInTransition = false)
		{
			Debug.Log(nameof(GUILeaderboardsAnimatedSummary) + ":PlayAnimation " + skipInTransition);
			// The skip flag is set first so the transition the trigger starts can read it.
			animator.SetBool(SkipBgInTransitionHash, skipInTransition);
			animator.SetTrigger(BeginInTransitionHash);
		}
	}
}
