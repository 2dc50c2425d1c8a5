/*
 * Bankrupt variant of the reveal animation: it registers itself as the static instance and starts
 * hidden, and its Appear adds a fire-and-forget "Bankrupt" sound to the base sequence.
 */
using DarkTonic.MasterAudio;
using System;
using UnityEngine;

namespace CS.GUI
{
    public class BankruptAnimation : BWAnimation
    {
        public static BankruptAnimation Me { get; private set; }

        private void Awake()
        {
            Me = this;
            gameObject.SetActive(false);
        }

        public override void Appear(Action onComplete = null)
        {
            base.Appear(onComplete);
            MasterAudio.PlaySoundAndForget("Bankrupt", 1f, null, 1f);
        }
    }
}
