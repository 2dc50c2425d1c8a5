/*
 * On Start, gives the assigned syringe a default nozzle if it has none and no attachment change is
 * in progress. The nozzle is spawned from the object factory at this object's position and
 * rotation.
 */
using UnityEngine;

namespace Baking.Cream
{
    public class PastrySyringeDefaultAttachmentSetter : MonoBehaviour
    {
        [SerializeField]
        private PastrySyringeTool syringe;
        [SerializeField]
        private AssetBundleType attachmentAssetBundleType;
        [SerializeField]
        private int attachmentID;

        protected virtual void Start()
        {
            if (syringe != null && syringe.CurrentAttachement == null && !syringe.IsSettingAttachment)
            {
                ISyringeAttachement attachment = CreateAttachment();
                if (attachment != null)
                {
                    syringe.TryChangeAttachement(attachment);
                }
            }
        }

        /// <summary>
        /// The bundle type selects the tool or dummy factory. Any other type, a failed spawn or a
        /// spawned object without ISyringeAttachement yields null, and then nothing is attached.
        /// </summary>
        private ISyringeAttachement CreateAttachment()
        {
            switch (attachmentAssetBundleType)
            {
                case AssetBundleType.TOOLS:
                    Tool tool = Game.KitchenServices.ObjectsFactory.CreateTool(attachmentID, transform.position, transform.rotation, transform.localScale, false);
                    return tool != null ? tool.GetComponent<ISyringeAttachement>() : null;
                case AssetBundleType.DUMMY:
                    DummyMovable dummy = Game.KitchenServices.ObjectsFactory.CreateDummy(attachmentID, transform.position, transform.rotation, false);
                    return dummy != null ? dummy.GetComponent<ISyringeAttachement>() : null;
            }
            return null;
        }
    }
}
