/*
 * Turns a wave source off after disableAfterTime seconds. The coroutine zeroes the source's input
 * intensity, waits one more frame, removes the source from wsList, then destroys the whole
 * GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using QuaraVan.SurfaceWaves;

[RequireComponent(typeof(QuaraVan.SurfaceWaves.WaveSource))]
public class DisableWaveSource : MonoBehaviour
{
    public float disableAfterTime;
    WaveSource ws;
    public WaveSourceList wsList;

    void Start()
    {
        ws = GetComponent<WaveSource>();

        StartCoroutine(Disable());
    }

    IEnumerator Disable()
    {
        yield return new WaitForSeconds(disableAfterTime);
        ws.inputIntensity = 0;
        // The frame between zeroing and removal lets one update run with zero input intensity.
        yield return null;
        wsList.RemoveStep(ws);
        Destroy(gameObject);
    }


}
