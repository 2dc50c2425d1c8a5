/*
 * Moves TextObject by offset on OnPointerDown and back on OnPointerUp, relative to the local
 * position captured at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenGUIButtonTextOffset : MonoBehaviour
{
    public Text TextObject;
    private Vector3 startPos;
    public Vector3 offset;

    private void Start()
    {
        startPos = TextObject.rectTransform.localPosition;
    }

    public void OnPointerDown()
    {
        // The position is absolute, not cumulative, so repeated presses don't drift.
        TextObject.rectTransform.localPosition = startPos + offset;
    }

    public void OnPointerUp()
    {
        TextObject.rectTransform.localPosition = startPos;
    }
}
