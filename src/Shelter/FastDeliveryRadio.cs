/*
 * Clickable radio that opens the fast-delivery window, but only while trade reports fast delivery
 * active and Lock has not locked it. Hover handling, the left-click hint and the click action all
 * depend on CanInteract. After each scene load it moves itself to the Default layer if fast
 * delivery is inactive. The scene-load handler is subscribed in Awake and removed in OnDestroy.
 */
using DarkTonic.MasterAudio;
using Shelter.GUI;
using UnityEngine;
using LanleTix;

namespace Shelter
{
    public class FastDeliveryRadio : Clickable
    {
        [SerializeField] private string radioInteractionSound;
        [SerializeField] private float radioInteractionSoundDelay;

        private bool locked;

        public bool CanInteract => Game.CurrentShelterGameService.Trade.IsFastDeliveryActive && !locked;
        
        public override void Awake()
        {
            base.Awake();
            GameManager.Me.OnLoadSceneComplete += SetState;
        }

        public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
        {
            // Skipping the base call means no hover feedback at all while the radio cannot be
            // used.
            if (!CanInteract) return;

            base.OnHover(over, beforeClick, LookForRange);
        }

        private void SetState()
        {
            if (!Game.CurrentShelterGameService.Trade.IsFastDeliveryActive)
            {
                // The layer is only ever switched to Default here and is not switched back in this
                // class.
                gameObject.layer = LayerMask.NameToLayer("Default");
            }
        }

        public void Lock(bool isLocked = true)
        {
            locked = isLocked;
        }

        private void OnDestroy()
        {
            GameManager.Me.OnLoadSceneComplete -= SetState;
        }

        private void Update()
        {
            if (IsHovered && CanInteract)
            {
                Game.Input.LeftClick.ShowUIHint("tut_fastDelivery");
            }
        }

        public override void OnLeftClick()
        {
            // The base click runs before the check, so it happens even when the radio cannot be
            // used.
            base.OnLeftClick();

            if (CanInteract)
            {
                // The sound starts after the configured delay, while the window opens right away.
                MasterAudio.PlaySound3DAtTransformAndForget(radioInteractionSound, this.transform, 1f, null, radioInteractionSoundDelay);
                GUIShelter.Me.FastDelivery.OpenWindow();
            }
        }
    }
}
