/*
 * Shows a recipe's image with the localized pinned-template label. Show is virtual.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIRecipeTemplateNotification : MonoBehaviour
{
    [SerializeField]
    protected Image image;

    [SerializeField]
    protected TMPro.TMP_Text label;
 
    public virtual void Show(Recipe r)
    {
        image.sprite = r.image;
        label.text = Localization.Get("recipe_template_pinned");
    }
}
