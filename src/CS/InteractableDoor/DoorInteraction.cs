/*
 * DoorInteraction is the contract a door controller polls: whether it applies now, a hint, and a
 * click action. DoorParcelInteraction applies when the player holds no movable, stands in the
 * trigger, and a parcel is pending. A click marks the first pending parcel received and spawns a
 * box with copies of its items at the player's main spawn point. Subclasses supply the
 * ParcelsManager and may override the box ID or the action.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CS.InteractableDoor
{
    public abstract class DoorInteraction : MonoBehaviour
    {
        public abstract bool IsValidForInteraction();
        public abstract void ShowHint();
        public abstract void OnLeftClick();
    }
    
    public abstract class DoorParcelInteraction : DoorInteraction
    {
        [SerializeField]
        private PlayerTrigger playerTrigger;

        protected virtual int ParcelBoxID => 2007;
        protected abstract Parcel.ParcelsManager ParcelsManager { get; }
        
        public override bool IsValidForInteraction()
        {
            return IsValidForInteraction(ParcelsManager.PendingParcels.FirstOrDefault());
        }
        
        public override void ShowHint()
        {
        }

        public override void OnLeftClick()
        {
            // The parcel is fetched once and passed to both the check and the action, so both act
            // on the same parcel.
            var parcel = ParcelsManager.PendingParcels.FirstOrDefault();
            
            if(IsValidForInteraction(parcel))
                PerformInteraction(parcel);
        }
        protected bool HasAnyPendingParcel()
        {
            return ParcelsManager.PendingParcels.FirstOrDefault() != null;
        }
        
        protected virtual void PerformInteraction(Parcel.ParcelData parcel)
        {
            parcel.SetAsReceived();
            SpawnParcelBox(parcel.ItemsInParcel);
        }

        protected void SpawnParcelBox(IReadOnlyList<Parcel.ParcelElementData> parcelItems)
        {
            var parcelBoxGameObject =
                Game.KitchenServices.ObjectsFactory.CreateDummy(ParcelBoxID, Player.Me.MainSpawnPoint, false, false).gameObject;
            
            var newParcelBoxComponent = parcelBoxGameObject.GetComponent<Parcel.ParcelBox>();
            // Each element goes through Clone into a new list, so the box does not share the
            // parcel's list.
            newParcelBoxComponent.ItemsInParcel = new List<Parcel.ParcelElementData>(parcelItems.Select(x => x.Clone()));
        }

        private bool IsValidForInteraction(Parcel.ParcelData parcelData)
        {
            return Player.Me.ActiveMovable == null && parcelData != null && playerTrigger.InTrigger;
        }
    }
}
