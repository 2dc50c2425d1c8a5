/*
 * Drives the cutting machine's feedback. When the owner starts cutting, it plays a sound, fades
 * the button's emission to white and starts a per-frame coroutine that writes the remaining time.
 * When cutting ends, it stops the sound, fades to black, stops the coroutine and writes the final
 * time. The owner must call Init and Deinit to attach and detach these handlers.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi {
    public class SushiCuttingMachineVisuals : MonoBehaviour {
        [SerializeField] private SushiCuttingMachine owner;

        [SerializeField]
        private Text timeText;

        [SerializeField]
        private float indicatorAnimationDuration = 0.1f;

        [SerializeField] private MeshRenderer buttonRenderer;
        
        [SerializeField] private string cuttingSound = "cutter_sound";

        private Coroutine timerUpdateCoroutine;

        public void Init() {
            owner.CuttingStarted += OwnerOnCuttingStarted;
            owner.CuttingEnded += OwnerOnCuttingEnded;
        }

        public void Deinit() {
            owner.CuttingStarted -= OwnerOnCuttingStarted;
            owner.CuttingEnded -= OwnerOnCuttingEnded;
            
            if (timerUpdateCoroutine != null) {
                Game.Coroutines.StopCoroutine(timerUpdateCoroutine);
            }
        }

        private void OwnerOnCuttingStarted() {
            MasterAudio.PlaySoundAndForget(cuttingSound);
            buttonRenderer.material.DOColor(Color.white, "_EmissionColor", indicatorAnimationDuration);
            // The coroutine runs on the shared Game.Coroutines runner, so Deinit and the end
            // handler have to stop it there explicitly.
            timerUpdateCoroutine = Game.Coroutines.StartCoroutine(TimerUpdateRoutine());
        }

        private void OwnerOnCuttingEnded() {
            MasterAudio.StopAllOfSound(cuttingSound);
            buttonRenderer.material.DOColor(Color.black, "_EmissionColor", indicatorAnimationDuration);
            Game.Coroutines.StopCoroutine(timerUpdateCoroutine);
            UpdateTimeText();
        }

        private System.Collections.IEnumerator TimerUpdateRoutine() {
            while (true) {
                UpdateTimeText();
                yield return null;
            }
        }

        private void UpdateTimeText() {
            // Remaining seconds are rounded up, so 61.2 shows as 01:02, and the display reads
            // 00:00 only once the time reaches zero.
            var totalSecondsLeft = Mathf.CeilToInt(Mathf.Clamp(owner.WorkingRemainingTime,0f, owner.WorkingRemainingTime));
            var minutes = totalSecondsLeft / 60;
            var seconds = totalSecondsLeft - minutes * 60;
            timeText.text = minutes.ToString("D2") + ":" + seconds.ToString("D2");
        }
    }
}
