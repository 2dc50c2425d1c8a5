/*
 * Each LateUpdate sets the LayoutElement's minimum height to the content's height, clamped between
 * 0 and maxWidth.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
public class LayoutElementUtils : MonoBehaviour
{
    private LayoutElement le;

    public RectTransform content;
    public float maxWidth;

    private void Start()
    {
        le = GetComponent<LayoutElement>();
    }

    private void LateUpdate()
    {
        le.minHeight = Mathf.Clamp(content.sizeDelta.y, 0, maxWidth);
    }
}
