/*
 * Restarts the RawImage's movie texture from its beginning each time this object is enabled.
 */
using UnityEngine.UI;
using UnityEngine;

public class AutoPlay : MonoBehaviour
{


    void OnEnable()
    {

        (GetComponent<RawImage>().texture as MovieTexture).Stop();
        (GetComponent<RawImage>().texture as MovieTexture).Play();

    }
}
