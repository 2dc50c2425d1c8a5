/*
 * Puts a paper towel into an empty oil drain container, taking the needed number of sheets from
 * the towel the player holds. The static CanExecute check is repeated inside ExecuteContext, which
 * always ends initialized as finished.
 */
using LanleTix;
using Sushi;

public class SushiFillOilDrainContainerStrategy : BaseContextStrategy
{
    public static bool CanExecute(IMovable playerMovable, SushiOilDrainContainer oilDrainContainer)
    {
        if (playerMovable.IsNull() || oilDrainContainer.IsNull())
            return false;

        SushiPaperTowel paperTowel = playerMovable as SushiPaperTowel;
        if (paperTowel == null)
            return false;

        bool paperTowelHasEnoughSheets = paperTowel.CurrentSheetCount >= oilDrainContainer.MaximumNumberOfSheets;
        // Empty means no real parts and no virtual part stats.
        bool containerIsEmpty = oilDrainContainer.parts.Count == 0 && oilDrainContainer.virtualProductPartStats.Count == 0;

        return paperTowelHasEnoughSheets && containerIsEmpty && !oilDrainContainer.HasPaperTowel;
    }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        SushiOilDrainContainer oilDrainContainer = destData.GetComponent<SushiOilDrainContainer>();
        SushiPaperTowel paperTowel = srcData.GetComponent<SushiPaperTowel>();

        // Rechecked with components read from the context objects. A failed check just finishes
        // without changes.
        if (CanExecute(paperTowel, oilDrainContainer))
        {
            oilDrainContainer.SetPaperTowel();
            // Sheets drop by the container's maximum. For example, 5 sheets with a maximum of 3
            // leave 2.
            paperTowel.DecreaseSheetCount(oilDrainContainer.MaximumNumberOfSheets);
        }

        Initialize(true);

        return this;
    }
}
