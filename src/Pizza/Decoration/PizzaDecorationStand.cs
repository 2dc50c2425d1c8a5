/*
 * Decoration stand that finds its flow manager on its own GameObject at Start. A static lookup
 * returns that manager only while the locked stand is a decoration stand, and null otherwise.
 */
using UnityEngine;

namespace Pizza.Decoration
{
    public class PizzaDecorationStand : Stand
    {
        public static string standEnterLocID = "pizza_enter_decorate";

        private PizzaDecorationLadleComponent pizzaDecorationLadleComponent;
        /// <summary>
        /// Searches the children on every access while the backing field is null.
        /// </summary>
        public PizzaDecorationLadleComponent PizzaDecorationLadleComponent =>
            pizzaDecorationLadleComponent ?? GetComponentInChildren<PizzaDecorationLadleComponent>();

        public static PizzaDecorationFlowManager GetFlowManager()
        {
            if (LockedStand != null)
            {
                if (LockedStand is PizzaDecorationStand pizzaDecorationStand)
                return pizzaDecorationStand.FlowManager;
            }

            return null;
        }


        public PizzaDecorationFlowManager FlowManager { get; private set; }

        public override void Start()
        {
            base.Start();
            FlowManager = GetComponent<PizzaDecorationFlowManager>();
        }
    }
}
