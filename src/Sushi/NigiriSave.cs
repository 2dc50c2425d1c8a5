/*
 * Save record for a nigiri: Set copies rice and wasabi stats, shape progress and the nori flag
 * from the live object, and AfterLoadMovable lets the base class rebuild the object, reloads the
 * thermal data, and replays the values through Nigiri.Load.
 */
namespace Sushi
{
    public class NigiriSave : SushiProductPartSave
    {
        public ProductPartStats riceProductPartStats;
        public ProductPartStats wasabiProductPartStats;
        public float shapeProgress;
        public bool hasNoriWrap;

        public override MovableSave Set(IMovable movable)
        {
            base.Set(movable);

            var nigiri = (Nigiri)movable;

            riceProductPartStats = nigiri.RiceProductPartStats;
            wasabiProductPartStats = nigiri.WasabiProductPartStats;
            shapeProgress = nigiri.ShapeProgress;
            hasNoriWrap = nigiri.HasNoriWrap;
            
            return this;
        }

        public override IMovable AfterLoadMovable()
        {
            var movable = base.AfterLoadMovable();
            
            this.riceProductPartStats.thermalGoodness.LoadArea(0);
            // Wasabi stats are null when the nigiri had no wasabi, hence the conditional call.
            this.wasabiProductPartStats?.thermalGoodness.LoadArea(0);

            var nigiri = (Nigiri) movable;
            nigiri.Load(this);

            return movable;
        }
    }
}
