/*
 * Base class for a single quest goal. Progress is counted toward RequiredProgress, and the setter
 * raises StateChanged whenever the clamped value changes. Subclasses supply the description, the
 * dish flag and the begin, end and active-load hooks, and can override DoesDishMeetRequirement,
 * which accepts every dish by default. On load, progress is restored and the active-load hook runs
 * only if the owning quest is already Active.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Shelter
{
    public abstract class FactionQuestRequirement
    {
        public event Action<FactionQuestRequirement> StateChanged;

        public FactionQuest Owner { get; }

        /// <summary>
        /// A counter is only worth showing when more than one step is needed. A target of 1 is a
        /// simple done or not-done goal.
        /// </summary>
        public bool DisplayProgress => RequiredProgress > 1;

        /// <summary>
        /// With RequiredProgress at 0, the requirement counts as completed immediately.
        /// </summary>
        public bool IsCompleted => Progress >= RequiredProgress;

        public abstract string LocalizedDescription { get; }

        public abstract bool IsDishRequirement { get; }

        public int RequiredProgress { get; protected set; }

        public int Progress
        {
            get => progress;
            set
            {
                // Clamping keeps Progress within 0..RequiredProgress. With a target of 3, setting
                // 5 stores 3 and setting -1 stores 0. This relies on RequiredProgress being set
                // before any progress is assigned, including from a save.
                value = Mathf.Clamp(value, 0, RequiredProgress);
                if (progress == value)
                    return;
                progress = value;
                StateChanged?.Invoke(this);
            }
        }

        private int progress;

        public FactionQuestRequirement(FactionQuest owner)
        {
            Owner = owner;
        }

        public virtual bool DoesDishMeetRequirement(Container dishContainer, ShelterCheckoutDishScore dishScore)
        {
            return true;
        }

        public abstract void OnQuestBegin();

        public abstract void OnQuestEnd();

        protected abstract void OnActiveQuestLoad();

        /// <summary>
        /// Lets subclasses signal a change that does not go through the Progress setter.
        /// </summary>
        protected void InvokeStateChanged() => StateChanged?.Invoke(this);

        public void ApplySave(Save save)
        {
            // Goes through the clamping setter, so a saved value above the current target is cut
            // down to it.
            Progress = save.progress;
            if (Owner.State == FactionQuestState.Active)
                OnActiveQuestLoad();
        }

        public Save CreateSave()
        {
            // Saves the raw backing field, which is already clamped.
            return new Save(progress);
        }

        [Serializable]
        public class Save
        {
            public int progress;

            public Save(int progress)
            {
                this.progress = progress;
            }
        }
    }
}
