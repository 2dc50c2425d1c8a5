/*
 * Renders a camera into a screen-sized RenderTexture shown by the RawImage on the same object, and
 * rebuilds that texture whenever the screen resolution changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class RenderDisplay : MonoBehaviour
{
    public Camera camera;
    public RenderTexture texture;
    private int width, height;

    void Start()
    {
        width = Screen.width;
        height = Screen.height;

        SetUpTexture();

        GetComponent<RawImage>().enabled = true;
    }

    void Update()
    {
        if (Screen.width != width || Screen.height != height)
        {
            width = Screen.width;
            height = Screen.height;
            // The old texture is released and destroyed only after the camera and image point at
            // the new one.
            RenderTexture oldTexture = texture;
            SetUpTexture();
            if (oldTexture != null)
            {
                oldTexture.Release();
                Destroy(oldTexture);
            }
        }
    }

    void SetUpTexture()
    {
        // Depth buffer bits of 0 give a colour-only texture.
        texture = new RenderTexture(width, height, 0);
        camera.targetTexture = texture;
        camera.enabled = true;
        GetComponent<RawImage>().texture = texture;
    }
}
