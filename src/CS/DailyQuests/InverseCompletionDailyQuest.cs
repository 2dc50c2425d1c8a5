namespace CS.DailyQuests
{
    /// <summary>
    /// A daily quest that is met as long as something does not happen: Completed records that it
    /// happened (the quest failed), and CheckIfCompleted is true while it has not.
    /// </summary>
    public abstract class InverseCompletionDailyQuest : BaseDailyQuest
    {
        public override bool Completed
        {
            get
            {
                return completed;
            }
            // A failure is not shown as a finished quest.
            set
            {
                completed = value;
            }
        }

        public override bool CheckIfCompleted()
        {
            return !Completed;
        }
    }
}
