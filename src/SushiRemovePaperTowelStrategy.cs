/*
 * Takes the paper towel out of an oil-drain container and spawns a dummy object with ID 6801 at
 * the player's hand spawn point, then completes at once.
 */
using LanleTix;
using System;
using Sushi;

[Serializable]
public class SushiRemovePaperTowelStrategy : BaseContextStrategy
{
    /// <summary>
    /// Returns false when IsNotNull reports a movable or IsNull reports no container. Otherwise the
    /// result depends only on whether the container holds a paper towel.
    /// </summary>
    public static bool CanExecute(IMovable playerMovable, SushiOilDrainContainer oilDrainContainer)
    {
        if (playerMovable.IsNotNull() || oilDrainContainer.IsNull())
            return false;

        return oilDrainContainer.HasPaperTowel;
    }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        var container = destData.GetComponent<SushiOilDrainContainer>();
        container.RemovePaperTowel();

        var hand = Player.Me.HandSpawnPoint;
        Game.KitchenServices.ObjectsFactory.CreateDummy(6801, hand, false, false);

        Initialize(true);

        return this;
    }
}
