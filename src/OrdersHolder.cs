/*
 * Holds order templates with the known products, categories and ingredient limit, and checks one
 * template against them, writing the result to the Unity log.
 */
using System.Collections.Generic;
using Pizza;
using UnityEngine;

public class OrdersHolder : MonoBehaviour
{
	[SerializeField]
	private int maxNumberOfSameIngredients = 2;

	[SerializeField]
	private List<int> knownProducts = new List<int>();

	[SerializeField]
	private List<ProductsCategory> productsCategories = new List<ProductsCategory>();

	[SerializeField]
	private List<PizzaOrderTemplate> templates = new List<PizzaOrderTemplate>();

	public void TestRecipe(int orderIndex)
	{
		// An index outside 0..Count-1 logs nothing.
		if (templates.Count > orderIndex && orderIndex >= 0)
		{
			Debug.Log(templates[orderIndex].CheckIngredients(knownProducts, productsCategories, maxNumberOfSameIngredients));
		}
	}
}
