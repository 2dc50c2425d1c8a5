/*
 * Shows the details of an archived special order. It hands the order to a serialized archive
 * element first, then lets the shared base details logic fill its own part.
 */
using Baking.GameplayFlow;
using Baking.GUI.PhoneUI.CookBay;
using UnityEngine;

namespace Baking.GUI.PhoneUI.PastryExpress
{
    public class SpecialOrderDetailsArchivedElement : SpecialOrdersDetailsElementBase
    {
        #region Serialized Fields

        [SerializeField]
        private SpecialOrderArchiveElement targetElement;

        #endregion

        #region Public Methods

        public void SetData(IBakingSpecialOrderRead order)
        {
            // The second argument is passed as null here. The archive element is filled before the
            // base call.
            targetElement.SetData(order, null);
            base.SetData(order);
        }

        #endregion
    }
}
