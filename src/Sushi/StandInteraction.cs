/*
 * Base class for a stand interaction with a simple executing state: Execute starts it and Complete
 * ends it, and each throws if called in the wrong state. While executing, Update calls the
 * subclass's per-frame step. Highlighting asks the subclass to fill the outliner's list, then
 * applies it. Each frame the outliner is asked to drop its outlines if they were not refreshed in
 * the last frame.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace Sushi
{
    public abstract class StandInteraction : MonoBehaviour
    {
        private readonly StandInteractionsOutliner interactionsOutliner = new StandInteractionsOutliner();

        public abstract bool CanExecute(Clickable hoveredClickable);

        public void Execute(Clickable hoveredClickable)
        {
            if (IsExecuting)
            {
                throw new InvalidOperationException("Can't execute because is executing.");
            }

            // The flag is set before StartExecution, so a subclass may call Complete from within
            // its start.
            IsExecuting = true;
            StartExecution(hoveredClickable);
        }

        private void Update()
        {
            if (IsExecuting)
            {
                UpdateExecuting();
            }

            // Runs whether or not the interaction is executing, so outlines disappear once
            // HighlightInteractableObjects stops being called.
            interactionsOutliner.ExpireIfOutdated();
        }

        protected virtual void UpdateExecuting()
        {
        }

        public void Complete()
        {
            if (!IsExecuting)
            {
                throw new InvalidOperationException("Can't complete because is not executing.");
            }

            IsExecuting = false;
            OnCompleted();
        }

        public bool IsExecuting { get; private set; }

        protected abstract void StartExecution(Clickable hoveredClickable);

        protected virtual void OnCompleted()
        {
        }

        public void HighlightInteractableObjects(Clickable hoveredClickable)
        {
            GetObjectsToOutline(interactionsOutliner.objectsToOutline, hoveredClickable);
            interactionsOutliner.UpdateOutlinedObjects();
        }

        protected virtual void GetObjectsToOutline([NotNull] List<Clickable> targetList,
            [CanBeNull] Clickable hoveredClickable)
        {
        }
    }
}
