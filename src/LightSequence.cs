/*
 * Cycles emission colors along a row of renderers. Every spacing-th light shows the secondary
 * color, and the pattern shifts by one light each interval. An endless coroutine started in Awake
 * drives this. Colors are set through a MaterialPropertyBlock, so the materials themselves stay
 * untouched.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class LightSequence : MonoBehaviour
{
    [SerializeField] private float interval = 0.5f;
    [SerializeField][ColorUsage(false, true)] private Color primaryColor;
    [SerializeField][ColorUsage(false, true)] private Color secondaryColor;
    [SerializeField] private int spacing = 1;
    [Space]
    [SerializeField] private Renderer[] lightsRenderers;

    
    private int currentIndex;
    private MaterialPropertyBlock propertyBlock;
    private WaitForSeconds waitInterval;
        
    private static readonly int Emission = Shader.PropertyToID("_Emission");

    private void Awake()
    {
        propertyBlock = new MaterialPropertyBlock();

        for (var i = 0; i < lightsRenderers.Length; i++)
        {
            var lightsRenderer = lightsRenderers[i];
            SetEmissionColor(lightsRenderer, primaryColor);
        }

        // Built once, so later changes to interval do not affect the running sequence.
        waitInterval = new WaitForSeconds(interval);
        StartCoroutine(LightSequenceCoroutine());
    }

    private System.Collections.IEnumerator LightSequenceCoroutine()
    {
        while (true)
        {
            yield return waitInterval;
            ToggleNextLight();
        }
    }
    
    private void ToggleNextLight()
    {
        // A spacing of 0 or 1 keeps every light on the primary color on each tick.
        if (spacing <= 1)
        {
            for (var i = 0; i < lightsRenderers.Length; i++)
            {
                var lightsRenderer = lightsRenderers[i];
                SetEmissionColor(lightsRenderer, primaryColor);
            }

            return;
        }
        
        for (var i = 0; i < lightsRenderers.Length; i++)
        {
            // With 6 lights and spacing 3, offset 0 gives the secondary color to lights 0 and 3,
            // and offset 1 gives it to lights 1 and 4.
            var lightIndex = (i + currentIndex) % lightsRenderers.Length;
            SetEmissionColor(lightsRenderers[lightIndex], i % spacing == 0 ? secondaryColor : primaryColor);
        }

        currentIndex = (currentIndex + 1) % lightsRenderers.Length;
    }

    private void SetEmissionColor(Renderer targetRenderer, Color color)
    {
        // Apply property block to renderer
        targetRenderer.GetPropertyBlock(propertyBlock);
        // GetPropertyBlock first reloads the block from this renderer, so the shared block carries
        // no values between renderers and the renderer's other overrides are kept.
        propertyBlock.SetColor(Emission, color);
        targetRenderer.SetPropertyBlock(propertyBlock);
    }
}
