/*
 * Shows a recipe's image in a notification and picks the background by whether the recipe has a
 * special-order icon.
 */
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

public class GUICancelOrderInNotification : MonoBehaviour {
    [SerializeField]
    protected Image image;

    [SerializeField]
    protected Image background;

    [SerializeField]
    protected Image specialIcon;

    [SerializeField]
    private Sprite standard;

    [SerializeField]
    private Sprite standardMod;

    public virtual void Show(Recipe r) {
        this.image.sprite = r.image;

        SetSpecialIcon(r);
    }

    void SetSpecialIcon(Recipe r)
    {
        TemporalSingleton<SpecialOrderIcon>.Me.SetSpecialIcon(r, this.specialIcon);
        // The special-icon helper runs first, so its result decides the background: standardMod if
        // it left a sprite on specialIcon, standard otherwise.
        this.background.sprite = this.specialIcon.sprite != null ? this.standardMod : this.standard;
    }
}
