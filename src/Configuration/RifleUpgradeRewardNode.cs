/*
 * Quest reward asset that unlocks one rifle upgrade on every Rifle in the kitchen object
 * container. Its localization key comes from Rifle's GetUpgradeLocId, and its single tile uses the
 * configured sprite.
 */
using UnityEngine;
using static Shelter.Rifle;

namespace Configuration
{
    using Shelter;

    [CreateAssetMenu(fileName = "RifleUpgrade", menuName = "Shelter/Quest Reward/Rifle Upgrade")]
    public class RifleUpgradeRewardNode : QuestRewardNode
    {
        [SerializeField] private Upgrade upgrade;
        [SerializeField] private Sprite sprite;

        public override string LocId => GetUpgradeLocId(upgrade);

        public override void Apply()
        {
            // Only rifles in the container at the moment Apply runs are changed; this method does
            // not reach rifles added later.
            foreach (Rifle rifle in Game.KitchenServices.ObjectContainer.GetObjects<Rifle>())
            {
                rifle.UnlockUpgrades(upgrade);
            }
        }

        public override System.Collections.Generic.List<TileData> GetRewardTiles()
        {
            return new System.Collections.Generic.List<TileData>(1)
            {
                new TileData(sprite, "shelter_rewardType_weaponUpgrade", LocId)
            };
        }
    }
}
