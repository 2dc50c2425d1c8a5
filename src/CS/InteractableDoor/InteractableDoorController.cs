/*
 * Clickable door that picks, each frame, the first valid entry of doorInteractions as the current
 * interaction. Optionally, it enables its click colliders only while such an interaction exists,
 * and it shows that interaction's hint while hovered. A click goes to the interaction cached by
 * the last Update. The door registers with the kitchen object container on Awake and unregisters
 * when destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CS.InteractableDoor
{
    public class InteractableDoorController : Clickable
    {
        [SerializeField]
        private List<DoorInteraction> doorInteractions;
        [SerializeField]
        private List<Collider> clickableColliders;
        [SerializeField]
        private bool disableClickableCollidersIfNoInteraction;

        public event Action DoorClicked;

        public DoorInteraction CurrentAvailableInteraction { get; private set; }
        public bool IsAnyInteraction => CurrentAvailableInteraction != null;

        public override void Awake()
        {
            base.Awake();
            Game.KitchenServices?.ObjectContainer?.RegisterObject<InteractableDoorController>(this);
        }
        
        private void OnDestroy()
        {
            Game.KitchenServices?.ObjectContainer?.UnRegisterObject<InteractableDoorController>(this);
        }

        public override void OnLeftClick()
        {
            if (GameManager.Paused)
                return;

            // DoorClicked fires on every unpaused click, even when no interaction is available.
            DoorClicked?.Invoke();
            
            if (CurrentAvailableInteraction == null)
                return;
            
            CurrentAvailableInteraction.OnLeftClick();
        }

        protected virtual void Update()
        {
            UpdateCurrentAvailableInteraction();
            UpdateClickableColliders();

            if (Game.KitchenServices.KitchenInput.CurrentHovered == this && IsAnyInteraction)
            {
                CurrentAvailableInteraction.ShowHint();
            }
        }

        /// <summary>
        /// List order sets priority: an earlier valid entry wins, and if no entry is valid the
        /// current interaction is cleared.
        /// </summary>
        private void UpdateCurrentAvailableInteraction()
        {
            foreach (var doorInteraction in doorInteractions)
            {
                if (doorInteraction.IsValidForInteraction())
                {
                    CurrentAvailableInteraction = doorInteraction;
                    return;
                }
            }

            CurrentAvailableInteraction = null;
        }

        #region DisableColliders

        private void UpdateClickableColliders()
        {
            if (!disableClickableCollidersIfNoInteraction)
                return;

            var colliderShoudBeActive = IsAnyInteraction;
            
            foreach (var clickableCollider in clickableColliders)
            { 
                // Enabled is written only when it differs from the target state.
                if (clickableCollider.enabled != colliderShoudBeActive)
                    clickableCollider.enabled = colliderShoudBeActive;
            }
        }
        #endregion DisableColliders
    }
}
