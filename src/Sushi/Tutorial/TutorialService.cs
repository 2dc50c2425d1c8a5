using System;
using System.Collections.Generic;
using Baking.GUI.PhoneUI;
using Initialization;
using Sushi.GUI.Phone.Tutorial;
using UnityEngine;

namespace Sushi.Tutorial
{
    /// <summary>
    /// Keeps which tutorial videos the player has unlocked, arms the tutorial triggers of the
    /// configuration when tutorials are on, and plays a video on the phone when a trigger fires.
    /// </summary>
    public class TutorialService : IInitializable, ISaveable
    {
        private readonly HashSet<int> unlockedTutorials = new HashSet<int>();
        private readonly List<TriggerableEventBase> registeredTriggers = new List<TriggerableEventBase>();

        public bool Initialized { get; private set; }
        public bool TutorialsActive { get; private set; }
        public IEnumerable<int> UnlockedTutorials => unlockedTutorials;

        public bool SaveInDefaultSave => false;
        public int SavePriority => 0;

        public event Action<int> TutorialUnlocked;

        public void Initialize(Action initialized)
        {
            this.AssertNotInitialized();
            unlockedTutorials.Clear();
            Game.SaveLoadManager.RegisterToSave(this);
            Initialized = true;
            initialized?.Invoke();
        }

        public void Deinitialize()
        {
            this.AssertInitialized();
            UnregisterTriggers();
            Game.SaveLoadManager.UnregisterFromSave(this);
            Initialized = false;
        }

        /// <summary>
        /// Set before the game starts; only an active tutorial arms the triggers.
        /// </summary>
        public void SetTutorialsActive(bool active)
        {
            TutorialsActive = active;
            if (!active)
            {
                UnregisterTriggers();
            }
        }

        /// <summary>
        /// Arms every trigger whose tutorial has not been unlocked yet. Each trigger unregisters
        /// itself when it fires.
        /// </summary>
        public void PrepareTutorials()
        {
            UnregisterTriggers();
            if (!TutorialsActive)
            {
                return;
            }

            foreach (TriggerableEventBase trigger in Game.Configurations.Sushi.Tutorial.Triggers)
            {
                if (trigger == null || IsUnlocked(trigger.TutorialId))
                {
                    continue;
                }
                trigger.Register();
                registeredTriggers.Add(trigger);
            }
        }

        public bool IsUnlocked(int tutorialId)
        {
            return unlockedTutorials.Contains(tutorialId);
        }

        public void UnlockTutorial(int tutorialId)
        {
            if (unlockedTutorials.Add(tutorialId))
            {
                TutorialUnlocked?.Invoke(tutorialId);
            }
        }

        /// <summary>
        /// Unlocks the tutorial and opens it in the phone's tutorial app.
        /// </summary>
        public void PlayTutorialVideo(int tutorialId)
        {
            UnlockTutorial(tutorialId);

            if (!Game.Configurations.Sushi.Tutorial.TryGetTutorialData(tutorialId, out TutorialConfiguration tutorial))
            {
                Debug.LogWarning($"Sushi tutorial {tutorialId} not found.");
                return;
            }

            PhoneController phone = PhoneController.Me;
            if (phone == null)
            {
                return;
            }
            phone.ForceShowPhone();
            phone.ForceOpenApp<TutorialApp, TutorialAppView>();
            phone.GetView<TutorialApp, TutorialAppView>().ShowFullView(tutorial);
        }

        public ISavePack SaveYourself()
        {
            return new TutorialServiceSave().Set(this);
        }

        public void SetDataFromSave(TutorialServiceSave saveData)
        {
            unlockedTutorials.Clear();
            if (saveData.unlockedTutorials != null)
            {
                unlockedTutorials.UnionWith(saveData.unlockedTutorials);
            }
        }

        private void UnregisterTriggers()
        {
            foreach (TriggerableEventBase trigger in registeredTriggers)
            {
                try
                {
                    trigger.Unregister();
                }
                catch (Exception exception)
                {
                    // A trigger whose event source is already gone cannot unsubscribe; the others
                    // are still released.
                    Debug.LogException(exception);
                }
            }
            registeredTriggers.Clear();
        }
    }
}
