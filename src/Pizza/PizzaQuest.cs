/*
 * Base asset for pizza quests, along with its reward and save types. A quest holds a float
 * progress value, is switched on by Activate with a completion callback and off by Deactivate, and
 * subclasses call Complete when their goal is met. Complete grants the reward only while active
 * and then reports to the callback. Save and Load carry the id and the progress value.
 */
namespace Pizza
{
    using System;
    using System.Text;
    using UnityEngine;

    public abstract class PizzaQuest : ScriptableObject
    {
        [SerializeField]
        protected int id;
        
        [SerializeField]
        private int tier;
        [SerializeField]
        private PizzaQuestCategory category;
        [SerializeField]
        private bool challenge;
        [SerializeField]
        private PizzaQuestReward reward;
        /// <summary>
        /// Progress toward the goal; each subclass decides what it counts, and Save persists it.
        /// </summary>
        protected float value;

        private Action<PizzaQuest> onCompleted;
        private bool active;

        public int Id => id;
        public PizzaQuestCategory Category => category;
        public int Tier => tier;
        public PizzaQuestReward Reward => reward;
        public bool Challenge => challenge;
        public virtual string LocalizationKey => "pizzaQuest_" + id;
        public bool Active => active;

        public string GetLocalization()
        {
            return Localization.Format(LocalizationKey, GetLocalizationParams());
        }

        public string GetLocalizationDebug()
        {
            var formatNumbers = new StringBuilder();
            var localizationParams = GetLocalizationParams();

            for (int i = 0; i < localizationParams.Length; i++)
            {
                // Writes one line per argument, such as "{0} -> 3", matching the placeholders used
                // by the localized text.
                formatNumbers.Append("{").Append(i).Append("} -> ").Append(localizationParams[i]).AppendLine();
            }

            return formatNumbers.ToString();
        }

        protected virtual object[] GetLocalizationParams()
        {
            return null;
        }

        public abstract string GetDebug();

        public virtual void Activate(Action<PizzaQuest> onCompleted, bool reset)
        {
            active = true;

            this.onCompleted = onCompleted;
        }

        public virtual void Deactivate()
        {
            active = false;
        }

      /// <summary>
      /// The reward is granted only while active, but the callback stored by the last Activate is
      /// invoked even after Deactivate.
      /// </summary>
      public void Complete()
      {
         if (active)
         {
            reward?.Consume();
         }

         onCompleted?.Invoke(this);
      }

        public virtual PizzaQuestSave Save()
        {
            return new PizzaQuestSave(Id, value);
        }

        public virtual void Load(PizzaQuestSave save)
        {
            value = save.value;
        }
    }

    [Serializable]
    public class PizzaQuestReward
    {
        [SerializeField]
        private int prestige;
        [SerializeField]
        private int perkId;

        public int Prestige => prestige;

        public int PerkId => perkId;

        public void Consume()
        {
            // Prestige is added only when a PizzaService is registered.
            Game.Services.GetService<PizzaService>()?.PlayerStats.AddPrestige(prestige);

            // A perkId of zero or below means no perk; otherwise the perk is recorded as bought
            // and, if it is found, unlocked.
            if(perkId > 0)
            {
                LanleTix.TemporalSingleton<SkillSystem>.Me.SaveBoughtPerkID(this.PerkId);

                if (SkillSystem.TryGetPerkStatic<BasicPerk>(this.PerkId, out var perk))
                {
                    perk.Unlock();
                }
            }
        }
    }

    public class PizzaQuestSave
    {
        public int questId;
        public float value;

        public PizzaQuestSave()
        { }

        public PizzaQuestSave(int questId, float value)
        {
            this.questId = questId;
            this.value = value;
        }
    }
}
