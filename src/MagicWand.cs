/*
 * Lets the player reset the kitchen with a held wand. While the wand is the player's active
 * movable and the game is not paused, a press of the special action button resets all paint
 * materials and removes fractured objects. In pizza and pizza sandbox states it also destroys
 * infinite products with an empty quantity, all firewood, and product parts from broken packages.
 * SetProperPosition places the wand at a tagged scene object, or at a fixed fallback point when
 * none is found.
 */
using System.Linq;
using UnityEngine;
using LanleTix;

public class MagicWand : MovableTool
{
    private const string MAGIC_WAND_SPAWN_POSITION_TAG = "MagicWandSpawnPosition";
    private static readonly Vector3 DEFAULT_WAND_SPAWN_POSITION = new Vector3(-3.6f, 1f, 1.7f);

    public override void Update()
    {
        base.Update();
        // The pattern both null-checks the active movable and compares its gameObject, so only the
        // wand the player is holding reacts.
        if (Player.Me.ActiveMovable is not null and var myMovable && myMovable.gameObject == gameObject && !GameManager.Paused)
        {
            if (Game.Input.SpecialAction.GetButtonDown(true, "tut_fairytouch"))
            {
                this.ClearKitchen();
            }
        }
    }

    public void SetProperPosition()
    {
        var spawnPositionObject = GameObject.FindWithTag(MAGIC_WAND_SPAWN_POSITION_TAG);
        // With no tagged object the fixed fallback is used, and the error message reports the
        // position that was actually set.
        if (spawnPositionObject == null)
        {
            transform.position = DEFAULT_WAND_SPAWN_POSITION;
            Debug.LogError($"Couldn't find GameObject with {MAGIC_WAND_SPAWN_POSITION_TAG} tag. Default position is set: {transform.position}");
            return;
        }

        transform.position = spawnPositionObject.transform.position;
    }

    private void ClearKitchen()
    {
        Singleton<PaintManager>.Me.ResetAllMaterials();
        Game.KitchenServices.FracturedObjects.DestroyAllFracturedObject();
        if (Singleton<GameManager>.Me.GameState is GameState.Pizza or GameState.PizzaSandbox)
        {
            this.ClearPizzaKitchen();
        }
    }

    private void ClearPizzaKitchen()
    {
        var infiniteProducts = FindObjectsOfType<InfiniteProduct>();
        var firewoods = FindObjectsOfType<Firewood>();
        // ToArray takes a snapshot of the filtered parts before any of them are destroyed.
        var brokenProductParts = FindObjectsOfType<ProductPart>().Where(x => x.FromBrokenPackage).ToArray();
        for (var i = infiniteProducts.Length - 1; i >= 0; i--)
        {
            // Only products whose Quantity equals its type's default value are destroyed; others
            // stay.
            if (infiniteProducts[i].Quantity == default)
            {
                Destroy(infiniteProducts[i].gameObject);
            }
        }

        for (var i = 0; i < firewoods.Length; i++)
        {
            Destroy(firewoods[i].gameObject);
        }

        for (var i = 0; i < brokenProductParts.Length; i++)
        {
            Destroy(brokenProductParts[i].gameObject);
        }
    }
}
