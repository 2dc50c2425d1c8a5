/*
 * Reads a milestone number from the event data and records it as achieved for the player when the
 * action ends.
 */
using WI;
public class AchieveMilestoneAction : BaseCsimEventAction
{
    public PlayerStats.Milestones F_Milestone;

    public override void Initialize(CsimEventAction cEvent)
    {
        // The float is truncated before the enum cast, so 2.9 becomes milestone 2.
        F_Milestone = (PlayerStats.Milestones)(int)cEvent.GetFloatPropertyValue("F_Milestone");
        base.Initialize(cEvent);
    }

    public override void EndAction()
    {
        PlayerStats.Me.AchieveMilestone(F_Milestone);
        IsFinished = true;
        base.EndAction();
    }
}
