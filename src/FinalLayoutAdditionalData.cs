/*
 * Extra data for one layout component: additional ingredient ids with their counts, and a weight
 * that defaults to 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class FinalLayoutAdditionalData : MonoBehaviour
{
    public int targetComponent;
    public List<int> AdditionalIngredients;
    public List<float> CountsOfAdditionalIngredients;
    public float weight = 1;
}
