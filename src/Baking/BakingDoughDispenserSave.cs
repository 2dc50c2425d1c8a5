/*
 * Saves the dispenser's ingredient amounts and its attachment's GlobalId, with -1 when nothing is
 * attached. Loading happens in two phases: AfterLoadMovable refills the dough, and
 * HandleAfterLoadAll, once all objects exist, finds the attachment by GlobalId and attaches it
 * without animation.
 */
using System.Collections.Generic;
using CS.GUI;
using Newtonsoft.Json;
using WanzyeeStudio.Json;

namespace Baking
{
    public class BakingDoughDispenserSave : ToolSave, ILoadActionsHandler
    {
        /// <summary>
        /// The custom converter handles the int-keyed dictionary.
        /// </summary>
        [JsonConverter(typeof(DictionaryConverter))]
        public Dictionary<int, float> doughIngredients;

        public int attachedAttachmendGlobalID;

        [JsonIgnore]
        private BakingDoughDispenser LoadedBakingDoughDispenser { get; set; }

        public override MovableSave Set(IMovable movable)
        {
            base.Set(movable);

            var dispenser = movable as BakingDoughDispenser;

            // Copying the entries means later changes to the dispenser do not alter the saved
            // data.
            doughIngredients = new Dictionary<int, float>();

            if (dispenser != null)
            {
                foreach (var element in dispenser.CurrentRawDoughIngredients)
                {
                    doughIngredients.Add(element.Key, element.Value);
                }

                attachedAttachmendGlobalID = dispenser.CurrentAttachment == null ? -1 : dispenser.CurrentAttachment.GlobalId;
            }

            return this;
        }

        /// <summary>
        /// Stores the loaded dispenser, because HandleAfterLoadAll uses it and so must run after
        /// this method.
        /// </summary>
        public override IMovable AfterLoadMovable()
        {
            LoadedBakingDoughDispenser = base.AfterLoadMovable() as BakingDoughDispenser;

            if (LoadedBakingDoughDispenser != null)
            {
                // Refilling goes through the dispenser's capacity clamp.
                LoadedBakingDoughDispenser.AddIngredients(doughIngredients);
            }

            return LoadedBakingDoughDispenser;
        }

        public void HandleAfterLoadAll()
        {
            // Without an object container, the attachment lookup is skipped and the dispenser
            // stays unattached.
            if (Game.KitchenServices?.ObjectContainer == null)
            {
                return;
            }

            var dispenserAttachments = Game.KitchenServices.ObjectContainer.GetObjects<BakingDoughDispenserAttachment>(); 
           
            // The first attachment with a matching GlobalId is attached. If none matches,
            // including the -1 case, nothing happens.
            foreach (var attachment in dispenserAttachments)
            {
                if(attachment.GlobalId == attachedAttachmendGlobalID)
                {
                    LoadedBakingDoughDispenser.SetAttachmentImmediate(attachment);
                    
                    return;
                }
            }
        }
    }
}
