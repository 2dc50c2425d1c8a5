/*
 * Shows a single pinned-recipe notification. It records the recipe, clones the template view under
 * itself and starts the base Appear coroutine with a 0.5 delay and a 0.5 animation length.
 */
using UnityEngine;

public class GUINotificationWithRecipeTemplate : GUINotificationBase
{
    [SerializeField]
    GUIRecipeTemplateNotification orderTemplate;

    [HideInInspector] public Recipe MyRecipe { get; private set; }

    public void ShowOrder(Recipe r, float time, Vector3 atPosition)
    {
        MyRecipe = r;
        SpawnOrder(r);

        StartCoroutine(Appear(atPosition.x, 0.5f/*delay*/, time, 0.5f/*anim*/));
    }

    GUIRecipeTemplateNotification SpawnOrder(Recipe r)
    {
        var order = Instantiate(orderTemplate);
        order.Show(r);

        order.transform.SetParent(transform, false);
        return order;
    }
}
