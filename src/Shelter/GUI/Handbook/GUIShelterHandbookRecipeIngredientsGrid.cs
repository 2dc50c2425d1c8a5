/*
 * Fills a grid of ingredient slots from a list of products and grows a reusable set of spawned
 * elements as needed. At least minimumElementsToSpawn slots are shown. Slots past the product
 * count are set empty, and spawned slots past the shown count stay hidden.
 */
using Baking.GUI.PhoneUI.Bakedex;
using UnityEngine;
using System.Collections.Generic;

namespace Shelter.GUI.Handbook{

	/// <summary>Defines the <see cref="GUIShelterHandbookRecipeIngredientsGrid" />.</summary>
	public class GUIShelterHandbookRecipeIngredientsGrid : MonoBehaviour {
		
		[SerializeField] private int minimumElementsToSpawn;
		
	    [SerializeField] private RecipeIngredientElement templateToSpawn;
	    [SerializeField] private Transform spawnRoot;

	    private List<RecipeIngredientElement> spawnedElements = new List<RecipeIngredientElement>();

	    public void SetData(List<ProductGroup> products) {
	        // For example, 3 products with a minimum of 5 give 5 slots, 3 filled and 2 empty; 7
	        // products give 7 slots.
	        int numElementsToSpawn = Mathf.Max(products.Count, minimumElementsToSpawn);

	        // Hides every slot first, so slots left over from a longer earlier list do not stay
	        // visible.
	        spawnedElements.ForEach(x => x.SetVisible(false));

		    for (int i = 0; i < numElementsToSpawn; i++) {
		        if (i >= spawnedElements.Count) {
		            // New slots are only added at the end, so index i always exists before it is
		            // used.
		            spawnedElements.Add(Instantiate(templateToSpawn, spawnRoot));
		        }
		        spawnedElements[i].SetVisible(true);
		        
		        if (i < products.Count) {
		            // The text argument is built from the product id; id 12 gives product_12.
		            spawnedElements[i].SetData(products[i].icon, $"product_{products[i].id}");
                }
		        else {
		            spawnedElements[i].SetEmpty();
                }
		    }
		}
	}
}
