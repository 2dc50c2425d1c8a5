/*
 * Save record for the syringe, storing its cream data and the global id of the attached nozzle, or
 * -1 when none is attached. Loading runs in two phases. AfterLoadMovable restores the cream data
 * on the rebuilt tool. HandleAfterLoadAll then runs once all objects exist, finds the attachment
 * by id and reattaches it immediately.
 */
using System.Linq;

namespace Baking.Cream
{
    public class PastrySyringeToolSave : ToolSave, ILoadActionsHandler
    {
        public int attachedAttachmendGlobalID;
        public CreamDataDefinitionInstance creamDataInstance;
        
        private PastrySyringeTool loadedTool;

        public override MovableSave Set(IMovable movable)
        {
            base.Set(movable);
            
            var syringeTool = (PastrySyringeTool)movable;
            // Reading CreamData here also runs the getter, which rebinds or creates the instance
            // before it is stored.
            this.creamDataInstance = syringeTool.CreamData;
            this.attachedAttachmendGlobalID = syringeTool.CurrentAttachement != null ? syringeTool.CurrentAttachement.GlobalId : -1;
            
            return this;
        }
        
        public override IMovable AfterLoadMovable()
        {
            var loadedMovable = base.AfterLoadMovable();
            loadedTool = (PastrySyringeTool)loadedMovable;
            loadedTool.AfterLoadApply(this);
            
            return loadedMovable;
        }
        
        public void HandleAfterLoadAll()
        {
            // Without an object container there is nothing to search, so the syringe stays without
            // an attachment.
            if (Game.KitchenServices?.ObjectContainer == null)
                return;
            
            var attachedAttachemnt = Game.KitchenServices.ObjectContainer.GetObjects<PastrySyringeAttachement>(false).FirstOrDefault(
                item => item.GlobalId == attachedAttachmendGlobalID);

            // When no attachment has the saved id, the syringe stays empty.
            if (attachedAttachemnt != null)
                loadedTool.AttachAttachemntImmediate(attachedAttachemnt);
        }
    }
}
