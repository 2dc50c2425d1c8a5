/*
 * Saves a parcel box's item list on top of the base movable save, and restores those items onto
 * the box that the base class rebuilds on load.
 */
using Parcel;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Parcel
{
    public class ParcelBoxSave : DummySave
    {
        public List<ParcelElementData> ItemsInParcel;


        public override MovableSave Set(IMovable movable)
        {
            ParcelBoxSave parcelBoxSave = (ParcelBoxSave)base.Set(movable);
            parcelBoxSave.ItemsInParcel = ((ParcelBox)movable).ItemsInParcel;

            return parcelBoxSave;
        }

        public override IMovable AfterLoadMovable()
        {
            ParcelBox parcelBox = (ParcelBox)base.AfterLoadMovable();
            // Entries with null PriceData are dropped, so a box saved with three items, one of
            // them lacking price data, comes back with two.
            IEnumerable<ParcelElementData> elements = ItemsInParcel.Where(x => x.PriceData != null);
            parcelBox.ItemsInParcel = elements.ToList();

            return parcelBox;
        }

    }
}
