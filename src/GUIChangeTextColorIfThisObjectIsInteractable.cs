/*
 * Each frame, colors targetText with activeColor while this object's Selectable is interactable
 * and with disabledColor otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIChangeTextColorIfThisObjectIsInteractable : MonoBehaviour
{
    public Text targetText;
    public Color activeColor;
    public Color disabledColor;

    private Selectable selectable;

    private void Update()
    {
        // The lookup is retried each frame until a Selectable is found, and until then the color
        // is left unchanged.
        if (selectable == null)
        {
            selectable = GetComponent<Selectable>();
        }

        if (selectable != null)
        {
            targetText.color = selectable.interactable ? activeColor : disabledColor;
        }
    }
}
