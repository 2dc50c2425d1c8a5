/*
 * Asset wrapper that lets one transformation data set be created from the editor menu and
 * referenced.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Pizza/TransformationData", fileName = "Pizza Transformation Data", order = 116)]
public class PizzaTransformationData_SO : ScriptableObject
{
    [SerializeField]
    private PizzaTransformationData pizzaTransformationData;
    public PizzaTransformationData PizzaTransformationData => pizzaTransformationData;
}
