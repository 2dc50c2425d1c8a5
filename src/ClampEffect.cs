/*
 * Image effect that sends the cutoff value to the effect material on every rendered frame and
 * blits the camera image through it.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[ExecuteInEditMode]
public class ClampEffect : ImageEffectBase
{
    [Range(0f, 20f)]
    public float cutoff = 3f;

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        material.SetFloat("_Cutoff", cutoff);
        Graphics.Blit(source, destination, material);
    }
}
