/*
 * Recreates a dummy asset through the objects factory from its saved asset id, position, rotation
 * and scale.
 */
using UnityEngine;
using LanleTix;

public class DummySave : MovableSave
{
    public override IMovable AfterLoadMovable()
    {
        return Game.KitchenServices.ObjectsFactory.CreateAsset(assetId, position, rotation, scale, AssetBundleType.DUMMY);
    }
}
