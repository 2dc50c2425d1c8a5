/*
 * Handles the recipe-menu transition. OnEnable hides the kitchen background and copies the fade
 * controller's background sprite. FadeoutFinished sets the material's _Radius to 0 and shows the
 * background, and AnimationEnded notifies the kitchen's custom menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIRecipeMenuAnimationHandler : MonoBehaviour
{
    [SerializeField]
    private Image kitchenBackground;

    private Image img;

    private void Awake()
    {
        img = GetComponent<Image>();
    }

    private void OnEnable()
    {
        kitchenBackground.enabled = false;
        kitchenBackground.sprite = FindObjectOfType<FadeController>().BgImage.sprite;
    }

    public void FadeoutFinished()
    {
        img.material.SetFloat("_Radius", 0f);
        kitchenBackground.enabled = true;
    }

    public void AnimationEnded()
    {
        CS.GUI.GUIKitchen.Me.BasicCustomMenu.AnimationEnded();
    }
}
