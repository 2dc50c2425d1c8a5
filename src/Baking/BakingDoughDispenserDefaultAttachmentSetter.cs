/*
 * When the object starts, it spawns one configured attachment from either the dummy factory or the
 * tool factory at its own transform and gives it to the owner dispenser. This happens only if the
 * dispenser has no attachment and is not already setting one. Passing null as the callback means
 * nothing runs once the attach animation ends.
 */
using UnityEngine;
using LanleTix;

namespace Baking
{
    /// <summary>
    /// This class is used for spawning default attachment to a dough dispenser.
    /// </summary>
    public class BakingDoughDispenserDefaultAttachmentSetter : MonoBehaviour
    {
        [SerializeField] private BakingDoughDispenser ownerDoughDispenser;

        [SerializeField] private AssetBundleType attachmentAssetBundleType;
        [SerializeField] private int attachmentID;

        /// <summary>
        /// The IsSettingAttachment check matters because SetAttachment ignores a call only after an
        /// attachment is registered, not while one is still moving.
        /// </summary>
        protected virtual void Start()
        {
            if (ownerDoughDispenser != null && ownerDoughDispenser.CurrentAttachment == null && !ownerDoughDispenser.IsSettingAttachment)
            {
                var attachment = CreateAttachment();

                if (attachment != null)
                {
                    ownerDoughDispenser.SetAttachment(attachment, null);
                }
            }
        }

        /// <summary>
        /// Returns null for any bundle type other than DUMMY or TOOLS, when the factory returns
        /// nothing, or when the spawned object has no attachment component.
        /// </summary>
        private IBakingDoughDispenserAttachment CreateAttachment()
        {
            switch (attachmentAssetBundleType)
            {
                case AssetBundleType.DUMMY:
                    {
                        var dummy = Game.KitchenServices.ObjectsFactory.CreateDummy(attachmentID, transform.position, transform.rotation);
                        return dummy != null ? dummy.GetComponent<IBakingDoughDispenserAttachment>() : null;
                    }
                case AssetBundleType.TOOLS:
                    {
                        var tool = Game.KitchenServices.ObjectsFactory.CreateTool(attachmentID, transform.position, transform.rotation, transform.localScale);
                        return tool != null ? tool.GetComponent<IBakingDoughDispenserAttachment>() : null;
                    }
            }

            return null;
        }
    }
}
