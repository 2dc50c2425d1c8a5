/*
 * Adds to the dummy save the global ID of the movable a decoration item is attached to. Set copies
 * that ID from the live item. AfterLoadMovable writes it onto the recreated item and keeps that
 * item. HandleAfterLoadAll then uses the kept item and ID to reattach it to its cake.
 * SubstituteCakeId remaps the ID and moves the saved position along with it.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Baking
{
    public class DecorationItemSave : DummySave, ILoadActionsHandler
    {
        [JsonProperty]
        private int attachedCakeGlobalID;
        IDecorationItem createdDecorationItem;

        public override IMovable AfterLoadMovable()
        {
            // The cast throws if the base movable is not an IDecorationItem.
            createdDecorationItem = (IDecorationItem)base.AfterLoadMovable();
            createdDecorationItem.AttachedMovableGlobalID = attachedCakeGlobalID;
            return createdDecorationItem as IMovable;
        }

        public override MovableSave Set(IMovable movable)
        {
            base.Set(movable);
            var decorationItem = movable as IDecorationItem;

            if(decorationItem == null)
                Debug.LogError("Problem with saving decorationItem");
            attachedCakeGlobalID = decorationItem.AttachedMovableGlobalID;

            return this;
        }

        public void SubstituteCakeId(int oldID, int newId, Vector3 offset)
        {
            // Only a matching ID is remapped. For example, old 5 becomes new 9 and an offset of
            // (1,0,0) moves the saved position one unit along x.
            if(attachedCakeGlobalID == oldID)
            {
                attachedCakeGlobalID = newId;
                position += offset;                
            }
        }

        public void HandleAfterLoadAll()
        {
            // Relies on AfterLoadMovable having run first to set createdDecorationItem.
            DecorationItemsHelper.TryAttachToCake(createdDecorationItem, attachedCakeGlobalID);
        }
    }
}
