/*
 * Completes dough and baking-form tutorials from baking-service events. The kneading machine's
 * batter-made and dough-made events both complete the same forming trigger. Adding dough or batter
 * to a form completes the baking-forms-and-times trigger. Each subscription in AttachToEvents has
 * a matching removal in DetachFromEvents.
 */
using Baking;

public class BakingFormsTutorialTracker : BaseBakingTutorialTracker
{
    [UnityEngine.SerializeField]
    private BakingTutorialTriggerData formingDoughOrBatterTrigger;
    [UnityEngine.SerializeField]
    private BakingTutorialTriggerData bakingFormsAndTimesTrigger;

    protected override void AttachToEvents()
    {
        base.AttachToEvents();

        if (Game.Services.TryGetService(out BakingService bakingService))
        {
            bakingService.KneadingMachineEvents.KneadingMachineBatterMade += HandleOnKneadingMachineBatterMade;
            bakingService.KneadingMachineEvents.KneadingMachineDoughMade += HandleOnKneadingMachineDoughMade;
            bakingService.OthersEvents.DoughOrBatterAddedToForm += HandleOnDoughOrBatterAddedToForm;
        }
    }

    protected override void DetachFromEvents()
    {
        base.DetachFromEvents();

        if (Game.Services.TryGetService(out BakingService bakingService))
        {
            bakingService.KneadingMachineEvents.KneadingMachineBatterMade -= HandleOnKneadingMachineBatterMade;
            bakingService.KneadingMachineEvents.KneadingMachineDoughMade -= HandleOnKneadingMachineDoughMade;
            bakingService.OthersEvents.DoughOrBatterAddedToForm -= HandleOnDoughOrBatterAddedToForm;
        }
    }

    /// <summary>
    /// Dough from any kneading machine completes the trigger, because the stand passed in is not
    /// examined.
    /// </summary>
    private void HandleOnKneadingMachineDoughMade(KneadingMachineStand kneadingMachineStand)
    {
        CompleteTutorial(formingDoughOrBatterTrigger);
    }

    /// <summary>
    /// Batter counts the same as dough, so whichever is made first completes the shared forming
    /// trigger.
    /// </summary>
    private void HandleOnKneadingMachineBatterMade(KneadingMachineStand kneadingMachineStand)
    {
        CompleteTutorial(formingDoughOrBatterTrigger);
    }

    private void HandleOnDoughOrBatterAddedToForm()
    {
        CompleteTutorial(bakingFormsAndTimesTrigger);
    }
}
