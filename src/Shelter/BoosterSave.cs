/*
 * Saves a booster's remaining amount and, after the base load recreates the booster, writes that
 * amount back through ApplySave.
 */
namespace Shelter
{
	public class BoosterSave : DummySave
	{
		int QuantityLeft;
        public override MovableSave Set(IMovable movable)
        {
            var b = movable as Booster;
            QuantityLeft = b.FakeQuantity;
			return base.Set(movable);
        }

        public override IMovable AfterLoadMovable()
        {
            var b = base.AfterLoadMovable() as Booster;
            b.ApplySave(QuantityLeft);
            return b;
        }
    }
}
