/*
 * Saves a measuring cup's loose product ID and gram amount on top of the tool save. After loading,
 * the base recreates the movable first, and then the cup applies these values to itself.
 */
namespace Baking
{
    using Newtonsoft.Json;
    using UnityEngine;

    public class MeasuringCupSave : ToolSave
    {
        public int LooseProductID;
        public float LooseProductGrams;

        public override MovableSave Set(IMovable movable)
        {
            base.Set(movable);
            var measuringCup = (MeasuringCup) movable;
            LooseProductID = measuringCup.LooseProductID;
            LooseProductGrams = measuringCup.LooseProductGrams;
            return this;
        }

        public override IMovable AfterLoadMovable()
        {
            var movable = base.AfterLoadMovable();

            ((MeasuringCup) movable).AfterLoadApply(this);

            return movable;
        }
    }
}
