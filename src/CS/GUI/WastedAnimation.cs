/*
 * A BWAnimation that exposes itself through the static Me on Awake and plays the "Wasted" sound
 * after the base Appear.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

namespace CS.GUI
{
	public class WastedAnimation : BWAnimation
	{
		public static WastedAnimation Me { get; private set; }
		private void Awake()
		{
			Me = this;
		}

		public override void Appear(System.Action onComplete = null)
		{
			base.Appear(onComplete);
			MasterAudio.PlaySoundAndForget("Wasted");
		}
	}
}
