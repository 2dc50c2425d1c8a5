/*
 * Heater spawn point that animates its look when its switch turns on or off. Awake takes the
 * renderer's own material instance. Switching on tweens the heater emission and, optionally, the
 * albedo, and plays particles. Switching off tweens back to black emission and white albedo. Both
 * the emission and diode colors are scaled by two to the power of an intensity.
 */
using DG.Tweening;
using UnityEngine;

public class ShelterHeaterSpawnPoint : HeaterSpawnPoint
{
    [SerializeField] private Renderer heaterRenderer;
    [SerializeField] private float heatingAnimationTime = 2f;
    [SerializeField] private float diodeColorIntensity = 2f;
    [SerializeField] private float emissionColorIntensity;
    [SerializeField] private bool hasCustomColor;
    [ColorUsage(true,true)] [SerializeField] private Color diodeEmissionColor = Color.white;
    [ColorUsage(true,true)] [SerializeField] private Color heaterEmissionColor = Color.white;
    [ColorUsage(true,true)] [SerializeField] private Color color = Color.white;

    [Header("Particles")] [SerializeField] private ParticleSystem switchParticles;
    
    private Material heaterMaterial;
    private Tweener heaterTween;
    private Tweener heaterAlbedoTween;
    
    public override void Awake()
    {
        base.Awake();
        if(heaterRenderer != null)
        {
            heaterMaterial = heaterRenderer.material;
        }
    }

    protected override void Sw_OnSwitchOn()
    {
        ChangeLightIndicatorColor(diodeEmissionColor);
        ChangeHeaterColor(color, heaterEmissionColor);
        switchParticles.Play();
    }

    protected override void Sw_OnSwitchOff()
    {
        ChangeLightIndicatorColor(Color.black);
        ChangeHeaterColor(Color.white, Color.black);
    }

    private void ChangeHeaterColor(Color albedoColor, Color emisisonColor)
    {
        // Without a material that has _EmissionColor, neither tween runs.
        if (heaterMaterial == null || !heaterMaterial.HasProperty("_EmissionColor")) return;
        if (hasCustomColor)
        {
            // Any running tween is killed first so that a new one does not fight it over the same
            // property.
            heaterAlbedoTween.Kill();
            heaterAlbedoTween = heaterMaterial.DOColor(albedoColor, "_Color", heatingAnimationTime);
        }
        heaterTween.Kill();
        // Each channel is scaled by 2^intensity and alpha is 1: intensity 2 turns white (1,1,1)
        // into (4,4,4), and the default 0 leaves the color unchanged.
        var result = new Color(emisisonColor.r * Mathf.Pow(2, emissionColorIntensity), emisisonColor.g * Mathf.Pow(2, emissionColorIntensity), emisisonColor.b * Mathf.Pow(2, emissionColorIntensity));
        heaterTween = heaterMaterial.DOColor(result, "_EmissionColor", heatingAnimationTime);
    }

    protected override void ChangeLightIndicatorColor(Color color)
    {
        var result = new Color(color.r * Mathf.Pow(2, diodeColorIntensity), color.g * Mathf.Pow(2, diodeColorIntensity), color.b * Mathf.Pow(2, diodeColorIntensity));
        base.ChangeLightIndicatorColor(result);
    }
}
