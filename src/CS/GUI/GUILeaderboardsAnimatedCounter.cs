/*
 * Plays a looping counter animation on the attached Animator with a sound and optional start and
 * end callbacks, counting down a loop count that UpdateLabels writes into every label.
 * PlayAnimLooped must run as a coroutine: it waits one state length per loop, then sets the
 * completed flag and waits out the following state before calling onCompleted.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using DarkTonic.MasterAudio;

namespace CS.GUI
{
	public class GUILeaderboardsAnimatedCounter : MonoBehaviour
	{
		private readonly int counterAnimCompletedHash = Animator.StringToHash("isCounterAnimCompleted");
		private readonly int counterAnimStartedHash = Animator.StringToHash("isCounterAnimStarted");
		[SerializeField]
		private string counterSound;
		[SerializeField]
		private TextMeshProUGUI[] counterLabels;
		private WaitForSeconds waitForSecondsYield;
		private Animator animator;
		private int currentLoops;

		private void Awake()
		{
			animator = GetComponent<Animator>();
			animator.StopPlayback();
		}
		
		private void Start()
		{
			if (Player.Me.UseUnscaledDeltaTime)
			{
				animator.updateMode = AnimatorUpdateMode.UnscaledTime;
			}
		}

        public IEnumerator PlayAnimLooped(int numberOfLoops, Action onStarted = null, Action onCompleted = null)
        {
            MasterAudio.PlaySound(counterSound);

            onStarted?.Invoke();

            animator.SetBool(counterAnimStartedHash, true);

            // Read once, right after the start flag is set, and used as the duration of every
            // loop.
            float defaultStateLength = animator.GetCurrentAnimatorStateInfo(0).length;
            currentLoops = numberOfLoops;
            while (currentLoops > 0)
            {
                if (Player.Me.UseUnscaledDeltaTime)
                {
                    yield return new WaitForSecondsRealtime(defaultStateLength);
                }
                else
				{
					// The scaled wait is built on the first call and reused afterwards with the
					// length from that call.
					yield return this.waitForSecondsYield ?? (this.waitForSecondsYield = new WaitForSeconds(defaultStateLength));
				}

				// Labels updated mid-playback show the remaining count, e.g. 3, 2, 1, then 0 after
				// the loop.
				currentLoops--;
            }

            animator.SetBool(counterAnimCompletedHash, true);
            // Waiting one frame lets the Animator act on the completed flag before the length of
            // its current state is read.
            yield return null;

            if (Player.Me.UseUnscaledDeltaTime)
            {

                yield return new WaitForSecondsRealtime(animator.GetCurrentAnimatorStateInfo(0).length);
            }
            else
            {
                yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);
            }

            onCompleted?.Invoke();
        }

		public void UpdateLabels()
		{
			foreach (var label in counterLabels)
				label.text = currentLoops.ToString();
		}
	}
}
