using System;

using UnityEngine;

public class FlickeringLights : MonoBehaviour
{
    public float MinIntensity = 0.8f;
    public float MaxIntensity = 1.2f;
    public float FlickerRate = 5;

    float randOffset;

    // Start is called before the first frame update
    void Start()
    {
        // Each light samples its own row of noise, so lights don't flicker in step.
        randOffset = UnityEngine.Random.Range(0f, 100f);
    }

    // Update is called once per frame
    void Update()
    {
        // FlickerRate sets how fast the noise changes. Lerp clamps it to 0..1 between MinIntensity
        // and MaxIntensity.
        float noise = Mathf.PerlinNoise(randOffset, Time.time * FlickerRate);
        GetComponent<Light>().intensity = Mathf.Lerp(MinIntensity, MaxIntensity, noise);
    }
}
