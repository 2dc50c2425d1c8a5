/*
 * Base list row for a pizza order: SetData stores the order and shows its localisation ID in the
 * name label, and derived rows add a reward, a timer or a score on top.
 */
using Pizza.GUI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Pizza.GUI.PhoneUI
{
    [AddComponentMenu("UI Pizza Order With Name")]
    public class OrderElementBase : UIBehaviour
    {
        public PizzaOrder Order { get; protected set; }

        [SerializeField]
        private AutoLocalizedTextMeshProUGUI orderNameLabel;

        /// <summary>
        /// Hides the row and returns its position among its siblings; hiding a GameObject does not
        /// change its sibling order.
        /// </summary>
        protected virtual int RemoveElement()
        {
            gameObject.SetActive(false);
            return transform.GetSiblingIndex();
        }

        public virtual void SetData(PizzaOrder order)
        {
            Order = order;

            // A NotImplementedException from reading the order's LocID is logged instead of
            // thrown, so the order stays stored and derived SetData code keeps running.
            try
            {
                orderNameLabel.text = order.LocID;
            }
            catch (System.NotImplementedException e)
            {
                Debug.LogException(e);
            }
        }
    }
}
