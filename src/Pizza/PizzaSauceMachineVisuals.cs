/*
 * Drives the sauce machine's feedback: two indicators tween a material's emission colour, two
 * toggle objects, a label shows the remaining time, steam emission switches on and off, and lid
 * animations run on one animator layer. TriggerOpenLid and TriggerCloseLid set IsAnimatingLid,
 * play the state, and wait until the layer reports the target state before clearing the flag and
 * calling back; while the flag is set, further triggers are ignored. The indicator, label and
 * steam methods skip references left unassigned.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;


namespace Pizza {
	
	public class PizzaSauceMachineVisuals : MonoBehaviour {
		[SerializeField]
		private Color indicatorOnColor = Color.white;

		[SerializeField]
		private Color indicatorOffColor = Color.black;

		[SerializeField]
		private float indicatorTransimisionTime = 0.2f;
		
		[SerializeField]
		private Material noBemarAttachedIndicator;
		
		[SerializeField]
		private Material machineIsEmptyIndicator;

		[SerializeField]
		private GameObject attachedBemarIsNotEmptyIndicator;
		
		[SerializeField]
		private GameObject machineIsFullIndicator;
		
		[SerializeField]
		private TextMeshProUGUI processingRemainingTimeLabel;
		
		[SerializeField]
		private string processingRemainingTimeLabelFormat = "{0:00}:{1:00}";
		
		[HeaderAttribute("[ Particles ]")]
		[SerializeField]
		private ParticleSystem steamParticleSystem;
		
		[HeaderAttribute("[ Animations ]")]
		[SerializeField]
		private Animator machineAnimator;
		
		[SerializeField]
		private int lidAnimationLayerIndex;
		
		[SerializeField]
		private AnimationInfo openLidAnimationInfo;
		
		[SerializeField]
		private AnimationInfo closeLidAnimationInfo;

		public bool IsAnimatingLid {
			get; private set;
		} = false;

		/// <summary>
		/// True tweens the emission to indicatorOffColor and false to indicatorOnColor, over
		/// indicatorTransimisionTime seconds.
		/// </summary>
		public void SetActiveNoBemarIndicator(bool isActive) {
			if (this.noBemarAttachedIndicator != null) {
				this.noBemarAttachedIndicator.DOColor(isActive ? this.indicatorOffColor : this.indicatorOnColor, "_EmissionColor", this.indicatorTransimisionTime);
			}
		}

		public void SetActiveBemarNotEmptyIndicator(bool isActive) {
			if (this.attachedBemarIsNotEmptyIndicator != null) {
				this.attachedBemarIsNotEmptyIndicator.SetActive(isActive);
			}
		}

		public void SetActiveMachineIsEmptyIndicator(bool isActive) {
			if (this.machineIsEmptyIndicator != null) {
				this.machineIsEmptyIndicator.DOColor(isActive ? this.indicatorOffColor : this.indicatorOnColor, "_EmissionColor", this.indicatorTransimisionTime);
			}
		}

		public void SetActiveMachineIsFullIndicator(bool isActive) {
			if (this.machineIsFullIndicator != null) {
				this.machineIsFullIndicator.SetActive(isActive);
			}
		}
		
		/// <summary>
		/// Formats whole minutes and the seconds part; for example 75 seconds
		/// gives 1 and 15.
		/// </summary>
		public void SetProcessingRemainingTime(float remainingSeconds) {
			if (this.processingRemainingTimeLabel != null) {
				// Truncated TotalMinutes keeps long times in minutes, so 3700 seconds shows 61 and
				// 40; the small negative value left on a run's last frame, such as -0.01, shows 0
				// and 0.
				TimeSpan time = TimeSpan.FromSeconds(remainingSeconds);
				this.processingRemainingTimeLabel.text = string.Format(this.processingRemainingTimeLabelFormat, (int)time.TotalMinutes, time.Seconds);
			}
		}

		public void TriggerOpenLid(Action finishedCallback) {
			if (IsAnimatingLid) {
				return;
			}
			IsAnimatingLid = true;
			// Key is the state played, while Value is the state name waited for, so the two may
			// differ.
			machineAnimator.Play(openLidAnimationInfo.Key);
			Game.Coroutines.StartWaitForPredicate(IsInLidOpenedStateInfo, delegate {
				IsAnimatingLid = false;
				finishedCallback?.Invoke();
			});
		}

		public void TriggerCloseLid(Action finishedCallback) {
			if (IsAnimatingLid) {
				return;
			}
			IsAnimatingLid = true;
			machineAnimator.Play(closeLidAnimationInfo.Key);
			Game.Coroutines.StartWaitForPredicate(IsInLidClosedStateInfo, delegate {
				IsAnimatingLid = false;
				finishedCallback?.Invoke();
			});
		}

		public bool IsInLidOpenedStateInfo() {
			return machineAnimator.GetCurrentAnimatorStateInfo(lidAnimationLayerIndex).IsName(openLidAnimationInfo.Value);
		}

		public bool IsInLidClosedStateInfo() {
			return machineAnimator.GetCurrentAnimatorStateInfo(lidAnimationLayerIndex).IsName(closeLidAnimationInfo.Value);
		}

		public void PlaySteamParticles() {
			if(steamParticleSystem!=null) {
				// The emission module is a handle, so setting enabled on this copy still changes
				// the particle system.
				ParticleSystem.EmissionModule em = steamParticleSystem.emission;
				em.enabled=true;
			}
		}
		
		public void StopSteamParticles() {
			if(steamParticleSystem!=null) {
				ParticleSystem.EmissionModule em = steamParticleSystem.emission;
				em.enabled=false;
			}
		}

		/// <summary>
		/// Pairs the animator state to play (Key) with the state name whose arrival marks the
		/// animation as finished (Value).
		/// </summary>
		[Serializable]
		private class AnimationInfo : LanleTix.SerializablePair<string, string> {
			
		}
	}
}
