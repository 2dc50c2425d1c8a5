/*
 * Bobs an object around its starting world position with a sine wave plus optional Perlin noise,
 * scaled per axis by a mask. Start records the position and a random time offset of up to one
 * second, so copies do not move in step.
 */
using UnityEngine;

public class TransformPositionSimpleAnimator : MonoBehaviour
{
    [SerializeField] private float frequency;
    [SerializeField] private float amplitude;
    [SerializeField] private Vector3 positionMask = Vector3.one;
    [SerializeField] private bool applyNoise;
    [SerializeField] private float noiseStrength = 1f;
    [SerializeField] private float noiseFrequencyBase = 2f;
    [SerializeField] private float amplitudeBase = 2f;
    [SerializeField] private int noiseOctaves = 4;
    [SerializeField] private bool applyTimeRandomization = true;

    private float Frequency => frequency;
    private float Amplitude => amplitude;
    private Vector3 PositionMask => positionMask;
    private bool ApplyNoise => applyNoise;
    private float NoiseStrength => noiseStrength;
    private float NoiseFrequencyBase => noiseFrequencyBase;
    private float AmplitudeBase => amplitudeBase;
    private int NoiseOctaves => noiseOctaves;
    private bool ApplyTimeRandomization => applyTimeRandomization;

    private float RandomTimeOffset { get; set; }
    private Vector3 OriginalPosition { get; set; }

    protected virtual void Start()
    {
        OriginalPosition = transform.position;
        if (ApplyTimeRandomization)
        {
            RandomTimeOffset = Random.Range(0f, 1f);
        }
    }

    protected virtual void Update()
    {
        var time = RandomTimeOffset + Time.time;
        var offset = Mathf.Sin(time * Frequency) * Amplitude;
        if (ApplyNoise)
        {
            offset += PerlinSample(time, NoiseOctaves, NoiseFrequencyBase) * NoiseStrength;
        }
        // The mask picks the axes, so (0,1,0) moves only y. With frequency 2 and amplitude 0.5,
        // the sine term peaks 0.5 above the start at about 0.785 seconds.
        transform.position = OriginalPosition + Vector3.Scale(Vector3.one * offset, PositionMask);
    }

    private float PerlinSample(float time, int octaves, float frequencyBase)
    {
        var result = 0f;
        for (var i = 0; i < octaves; i++)
        {
            // Octave i samples at frequencyBase to the power i, weighted by AmplitudeBase to the
            // power octaves minus i. The defaults give frequencies 1, 2, 4 and 8 with weights 16,
            // 8, 4 and 2, so the slowest octave dominates. Since Mathf.PerlinNoise returns values
            // around 0 to 1, the noise mainly pushes one way.
            var noiseFrequency = Mathf.Pow(frequencyBase, i);
            var noiseAmplitude = Mathf.Pow(AmplitudeBase, octaves - i);
            result += Mathf.PerlinNoise(time * noiseFrequency, time * noiseFrequency) * noiseAmplitude;
        }

        return result;
    }
}
