/*
 * Extends the dummy movable save with a parcel box's item list, taking it from the box on save and
 * putting it back after load.
 */
using System.Collections.Generic;
using Parcel;

namespace Baking
{
	public class ParcelBoxSave : DummySave
	{
		public List<ParcelElementData> ItemsInParcel;
		
		public override MovableSave Set(IMovable movable)
		{
			var self = (ParcelBoxSave)base.Set(movable);
			// The cast throws if the movable is not a ParcelBox, and the list reference is shared
			// rather than copied.
			self.ItemsInParcel = ((ParcelBox)movable).ItemsInParcel;
			return self;
		}
		
		public override IMovable AfterLoadMovable()
		{
			var movable = (ParcelBox)base.AfterLoadMovable();
			movable.ItemsInParcel = ItemsInParcel;
			return movable;
		}
	}
}
