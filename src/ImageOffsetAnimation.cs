/*
 * Scrolls a RawImage's texture to the left by lowering its UV x offset each frame, and jumps back
 * to 0 after one full pattern period.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageOffsetAnimation : MonoBehaviour
{
    [SerializeField]
    private RawImage image;

    [SerializeField]
    private float animTime = 1f;

    float boundaryVal = 0f;

    private void Reset()
    {
        image = GetComponent<RawImage>();
    }

    private void Start()
    {
        // A repeating texture loops after an offset of 1. A mirrored texture needs 2, because the
        // mirrored copy makes the pattern two tiles long. Any other wrap mode logs an error and
        // disables the component.
        switch(image.texture.wrapModeU)
        {
            case TextureWrapMode.Repeat:
                boundaryVal = -1f;
                break;
            case TextureWrapMode.Mirror:
            case TextureWrapMode.MirrorOnce:
                boundaryVal = -2f;
                break;
            default:
                boundaryVal = 0f;
                break;
        }

        if(boundaryVal == 0)
        {
            Debug.LogError("Assigned texture has incorrect WrapMode setting!", this);
            enabled = false;
        }
    }

    private void Update()
    {
        float xOffset = image.uvRect.x;

        if(xOffset <= boundaryVal)
        {
            xOffset = 0f;
        }
        else
        {
            // animTime is seconds per unit of offset. With 2, x drops 0.5 per second, so a
            // repeating texture resets after about 2 s.
            xOffset -= Time.smoothDeltaTime / animTime;
        }

        image.uvRect = new Rect(xOffset, image.uvRect.y, image.uvRect.width, image.uvRect.height);
    }
}
