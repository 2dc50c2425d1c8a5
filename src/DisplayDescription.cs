/*
 * Copies a recipe description's text into the Text component on the same object every frame, in
 * edit mode as well as play mode; OnEnable replaces any inspector-assigned Text with that
 * component.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class DisplayDescription : MonoBehaviour
{
    [SerializeField]
    Text txtDisplayed;

    [SerializeField]
    RecipesComponentData.RecipeDescription recipeDescription;

    void OnEnable()
    {
        txtDisplayed = GetComponent<Text>();
    }

    void Update()
    {
        if(txtDisplayed != null && recipeDescription != null)
        {
            txtDisplayed.text = recipeDescription.ToString();
        }
    }
}
