/*
 * Exposes one row of a special order's details, with setters for its value label, access to its
 * tag area, and control over its height and the separator drawn above it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Baking.GUI;

public class SpecialOrderDetailsInfoElement : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI titleLabel;
    [SerializeField]
    private TextMeshProUGUI valueLabel;
    [SerializeField]
    private FormattedHashTagsArea tags;

    [SerializeField]
    private LayoutElement layoutElement;
    [SerializeField]
    private GameObject separatorBefore;
    
    /// <summary>
    /// Hides the inherited transform with a RectTransform view so sizeDelta can be read.
    /// </summary>
    private RectTransform transform => base.transform as RectTransform;

    /// <summary>
    /// Follows the row's sibling order under its parent.
    /// </summary>
    public int SortingIndex => transform.GetSiblingIndex();
    public string text { set { if (valueLabel) valueLabel.text = value; } }
    public Color color { set { if (valueLabel) valueLabel.color = value; } }

    public FormattedHashTagsArea Tags => tags;

    public float ElementHeight => transform.sizeDelta.y;


    public void SetTargetHeight(float height)
        => layoutElement.minHeight = height;

    /// <summary>
    /// The separator is switched together with the row so a hidden row leaves no stray line.
    /// </summary>
    public void SetActive(bool active)
    {
        separatorBefore.SetActive(active);
        gameObject.SetActive(active);
    }

    public void HideSeparator()
        => separatorBefore.SetActive(false);

    private void OnDisable()
    {
        // Each disable puts the minimum height back to 90, discarding any height set through
        // SetTargetHeight.
        SetTargetHeight(90);
    }
}
