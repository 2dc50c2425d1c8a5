/*
 * Shows a dish component's localized name and the first line of its data description, and
 * refreshes both texts on every language change while the object is enabled.
 */
using Recipes;
using UnityEngine;
using UnityEngine.UI;

public class TVUIComponentInfo : MonoBehaviour
{
    [SerializeField]
    private Text nameText;

    [SerializeField]
    private Text ingredientsText;

    private DishComponentData displayedComponent;

    private void OnEnable()
    {
        Localization.OnLanguageChange += OnLanguageChange;
    }

    private void OnDisable()
    {
        Localization.OnLanguageChange -= OnLanguageChange;
    }

    public void SetData(DishComponentData component)
    {
        displayedComponent = component;
        // Fills the texts at once with the current language. Later refreshes come from the event,
        // and each one reads the component stored here, so SetData must run first.
        OnLanguageChange(Localization.language);
    }

    private void OnLanguageChange(string lang)
    {
        nameText.text = Localization.Get(displayedComponent);
        ingredientsText.text = displayedComponent.data.GetDescription()[0];
    }
}
