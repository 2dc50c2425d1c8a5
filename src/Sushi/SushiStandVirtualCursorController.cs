/*
 * Base class for a virtual cursor that tracks which clickable on the Ingredient and IngredientArea
 * layers it hovers. Activate and Deactivate toggle the active state and show or hide the cursor,
 * and each throws if called in the wrong state. While active and shown, each frame refreshes the
 * hovered clickable, then runs the subclass's OnUpdate hook. Subscribers are told only when the
 * hovered clickable actually changes, with both the old and the new value.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Sushi
{
    public abstract class SushiStandVirtualCursorController : MonoBehaviour
    {
        private readonly VirtualCursorSelector cursorSelector = new();

        public bool IsActive { get; private set; }
        [CanBeNull] public Clickable CurrentHoveredClickable { get; private set; }

        public event ClickableChangedHandler HoveredClickableChanged;

        public virtual void Activate()
        {
            if (IsActive)
            {
                throw new InvalidOperationException("Can't activate because is active.");
            }

            IsActive = true;
            // The layer mask is set on each activation, before the cursor is shown.
            cursorSelector.SetLayerMask(LayerMask.GetMask("Ingredient", "IngredientArea"));
            ShowVirtualCursor();
        }

        public virtual void Deactivate()
        {
            if (!IsActive)
            {
                throw new InvalidOperationException("Can't deactivate because is not active.");
            }

            // The cursor is hidden while still marked active because HideVirtualCursor throws once
            // inactive.
            HideVirtualCursor();
            IsActive = false;
        }

        public void ShowVirtualCursor()
        {
            if (!IsActive)
            {
                throw new InvalidOperationException("Can't show virtual cursor when not active.");
            }

            cursorSelector.Show();
        }

        public void HideVirtualCursor()
        {
            if (!IsActive)
            {
                throw new InvalidOperationException("Can't hide virtual cursor when not active.");
            }

            cursorSelector.Hide();
            // Hiding clears the hovered clickable, so subscribers get a change to null.
            SetCurrentClickable(null);
        }

        private void Update()
        {
            if (!IsActive || !cursorSelector.IsShown)
            {
                return;
            }

            UpdateCurrentHoveredClickable();
            OnUpdate();
        }

        protected virtual void OnUpdate()
        {
        }

        private void UpdateCurrentHoveredClickable()
        {
            cursorSelector.UpdateTarget();
            // The out value is used whether or not the lookup succeeded.
            cursorSelector.TryGetTarget(out Clickable clickable);
            SetCurrentClickable(clickable);
        }

        private void SetCurrentClickable([CanBeNull] Clickable clickable)
        {
            // Returns early if the clickable is unchanged, so the event fires only on a real
            // change.
            if (CurrentHoveredClickable == clickable) return;
            Clickable from = CurrentHoveredClickable;
            CurrentHoveredClickable = clickable;
            HoveredClickableChanged?.Invoke(from, CurrentHoveredClickable);
        }

        public delegate void ClickableChangedHandler([CanBeNull] Clickable from, [CanBeNull] Clickable to);
    }
}
