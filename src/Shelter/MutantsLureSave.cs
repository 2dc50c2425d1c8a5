using UnityEngine;

using Shelter.Mutants;

namespace Shelter
{
	public class MutantsLureSave : DummySave
	{
		public float timeElapsedSinceUse;

		public override MovableSave Set(IMovable movable)
		{
			var lure = movable as MutantsLure;
			// A lure that was never used is saved the plain way.
			if (lure.TimeOfUse == 0)
				return base.Set(movable);

			// A used lure is saved only if it is the active one, and any other used lure is
			// dropped from the save by returning null.
			if (MutantsLure.ActiveLure != null && lure.GlobalId == MutantsLure.ActiveLure.GlobalId)
			{
				// The field is named elapsed, but it stores the time left.
				timeElapsedSinceUse = lure.GetTimeLeft();
				return base.Set(movable);
			}
			return null;
		}

		/// <summary>
		/// Based on DummySave. Required for MutantsLure to sync its 'ApplySave' function with 'IsActive' (so that it would sync 'timeOfLastLureUse' when loaded) 
		/// </summary>
		public override IMovable AfterLoadMovable()
		{
			var lure = base.AfterLoadMovable() as MutantsLure;
			// Restores the lure timer after the base load has recreated the object.
			lure.ApplySave(timeElapsedSinceUse, lure);
			return lure;
		}
	}
}
