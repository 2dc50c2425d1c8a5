/*
 * Every frame, copies the current cheese and sauce masks and reruns the covering computation
 * without a callback, so the controller's ratios stay current for inspection.
 */
using UnityEngine;

namespace Pizza
{
    [RequireComponent(typeof(PizzaIngredientsCoveringController))]
    public class PizzaIngredientsCoveringDebug : MonoBehaviour
    {
        private PizzaIngredientsCoveringController pizzaCoveringIngredientsController;

        private void OnEnable()
        {
            pizzaCoveringIngredientsController = GetComponent<PizzaIngredientsCoveringController>();
        }

        private void Update()
        {
            pizzaCoveringIngredientsController.UpdateRenderTextures();
            pizzaCoveringIngredientsController.Process();
        }
    }
}
