/*
 * Base for daily quests: it holds the quest asset set by Initialize, a completion flag that
 * notifies the attached UI item, and reward and description logic scaled by the
 * BetterDailyQuestRewards skill multiplier. Subclasses decide completion by overriding
 * CheckIfCompleted, usually by folding a condition into Completed.
 */
using System.Text;
using WI;

namespace CS.DailyQuests
{
    public abstract class BaseDailyQuest:IDailyQuest
    {
        public DailyQuest DailyQuestData;
        protected bool completed;
        public virtual bool Completed
        {
            get
            {
                return completed;
            }
            // The UI is told only when the flag is set to true. Assigning true again calls
            // FinishQuest again, and assigning false changes nothing in the UI.
            set
            {
                completed = value;
                if (UIRepresentation != null) {
                    if (completed)
                        UIRepresentation.FinishQuest();
                }
            }
        }
        
        public DQStandardQuestItem UIRepresentation;

        public virtual void Initialize(DailyQuest dailyQuestData)
        {
            DailyQuestData = dailyQuestData;
        }

        public virtual void StartQuest()
        {
        }

        /// <summary>
        /// Each reward is its base value times the skill multiplier, truncated by the int cast: 33
        /// money at 1.5 gives 49. If the skill lookup fails, nothing is granted.
        /// </summary>
        public virtual void GetReward()
        {
            if(!SkillSystem.TryGetSkillStatic<BetterDailyQuestRewards>(out var skill))
                return;
            PlayerStats.Me.ChangeCash((int)(DailyQuestData.Rewards.Money * skill.GetMultipler()),
                PlayerStats.CashType.PROFIT);
            PlayerStats.Me.AddExperience((int)(DailyQuestData.Rewards.Experience * skill.GetMultipler()),
                PlayerStats.ExperienceType.Quest);
        }

        public virtual bool CheckIfCompleted()
        {
            return Completed;
        }

        /// <summary>
        /// Builds "&lt;localized description&gt; [&lt;xp&gt; &lt;xp label&gt;,
        /// &lt;money&gt;&lt;icon&gt;]". For example, 100 xp and 50 money at multiplier 1.5 give
        /// "... [150 &lt;label&gt;, 75&lt;icon&gt;]". The money part is left out when base money is
        /// 0 or less, and without the skill the result is empty.
        /// </summary>
        public virtual string GetDescription()
        {
            if(!SkillSystem.TryGetSkillStatic<BetterDailyQuestRewards>(out var skill))
                return string.Empty;
            
            var stringBuilder = new StringBuilder();

            stringBuilder.Append(Localization.Get(DailyQuestData.DescriptionID));
            stringBuilder.Append(" [");
            stringBuilder.Append(((int)(DailyQuestData.Rewards.Experience * skill.GetMultipler())).ToString());
            stringBuilder.Append(" ");
            stringBuilder.Append(Localization.Get("ui_xp"));
            
            if (DailyQuestData.Rewards.Money > 0)
            {
                stringBuilder.Append(", ");
                stringBuilder.Append(((int)(DailyQuestData.Rewards.Money * skill.GetMultipler())).ToString());
                stringBuilder.Append(LanleTix.Singleton<TextIconsBank>.Me.textIconMoneyWhite);
            }
            
            stringBuilder.Append("]");
            
            return stringBuilder.ToString();
        }
    }
}
