/*
 * Push button that lights its model during a click. Emission is set to white, the base click
 * animation runs to completion as a nested coroutine, and then emission returns to black.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using LanleTix;

public class ShelterPushButton : PushButton
{
    [SerializeField] private MeshRenderer modelRenderer;
    private Material rendererMaterial;

    protected override void Start()
    {
        if (!modelRenderer.IsNull())
        {
            rendererMaterial = modelRenderer.material;
        }
        base.Start();
    }

    protected override IEnumerator ClickAnimation(bool playSound = true)
    {
        ChangeMaterialEmission(Color.white);
        yield return StartCoroutine(base.ClickAnimation(playSound));
        ChangeMaterialEmission(Color.black);
    }

    private void ChangeMaterialEmission(Color color)
    {
        if (!rendererMaterial.IsNull() && rendererMaterial.HasProperty("_EmissionColor"))
        {
            // A zero duration makes the tween apply the color at once.
            rendererMaterial.DOColor(color, "_EmissionColor", 0);
        }
    }
}
