/*
 * Drives one column group of the mistakes panel: a header whose look switches between perfect and
 * imperfect, a component name key, and a fixed set of mistake elements. The owning panel first
 * calls TogglePerfectView. For imperfect results it then calls SetData, which gives each element
 * its icon and its slot index for the hover callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
  public class GUIMistakesSegment : MonoBehaviour
  {
    [SerializeField] private AutoLocalizedText segmentName;
    [SerializeField] private AutoLocalizedText componentName;
    [SerializeField] private GUIMistakeElement[] mistakeElements;
    [SerializeField] private GameObject imperfectView;
    [SerializeField] private GameObject perfectView;
    [SerializeField] private Image perfectHighlight;

    [SerializeField] private GUIStylesheet stylesheet;

    /// <summary>
    /// Each access builds a new list of the elements in inspector order, cast to Selectable for
    /// navigation setup.
    /// </summary>
    public List<Selectable> Selectables =>
      mistakeElements.Select(x => (Selectable) x).ToList();

    public void SetData(string componentID, Sprite[] productIcons, Action<int> onHover, Action onUnhover)
    {
      SetComponent(componentID);
      SetMistakesIcons(productIcons);
      SetTooltipActions(onHover, onUnhover);
    }

    public void TogglePerfectView(bool active)
    {
      perfectView.SetActive(active);
      imperfectView.SetActive(!active);
      // In the perfect state the header takes the stylesheet's highlight sprite and color;
      // otherwise it takes the normal ones.
      perfectHighlight.sprite = active ? stylesheet.highlightSprite : stylesheet.normalSprite;
      segmentName.color = active ? stylesheet.highlightColor : stylesheet.normalColor;
    }

    public void SetComponent(string id)
    {
      componentName.text = "component_" + id;
    }

    /// <summary>
    /// productIcons must have at least as many entries as there are elements. A null entry is
    /// passed on unchanged.
    /// </summary>
    public void SetMistakesIcons(Sprite[] productIcons)
    {
      for (int i = 0; i < mistakeElements.Length; i++)
      {
        mistakeElements[i].SetIcon(productIcons[i]);
      }
    }

    /// <summary>
    /// Element i receives slot index i. The panel's hover callback uses that index to read its
    /// per-slot reason and product arrays.
    /// </summary>
    public void SetTooltipActions(Action<int> onHover, Action onUnhover)
    {
      for (int i = 0; i < mistakeElements.Length; i++)
      {
        mistakeElements[i].SetTooltipActions(onHover, i, onUnhover);
      }
    }

    public void HideAllHighlights()
    {
      foreach (var el in mistakeElements)
      {
        el.Frame.enabled = false;
      }
    }
  }
}
