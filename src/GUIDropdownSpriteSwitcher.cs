/*
 * Each frame, sets the dropdown's Image to the expanded sprite while its list is open, to the
 * hovered sprite while the pointer is over it or it is selected, and to the normal sprite
 * otherwise. Pointer events only set a hover flag that Update reads. Awake fills missing
 * references from the Dropdown and destroys this component if either is still missing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Dropdown))]
public class GUIDropdownSpriteSwitcher : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [HideInInspector]
    public Dropdown dropdown;

    public Image targetGraphic;

    public Sprite normal;

    public Sprite hovered;

    public Sprite expanded;

    private bool dropdownHovered;

    private void Awake()
    {
        if (dropdown == null)
        {
            dropdown = GetComponent<Dropdown>();
        }

        if (dropdown != null && targetGraphic == null)
        {
            targetGraphic = dropdown.targetGraphic as Image;
        }

        if (dropdown == null || targetGraphic == null)
        {
            Destroy(this);
        }
    }

    public bool DropdownExpanded
    {
        // Open state is inferred from the child count, with more than three children counting as
        // expanded, so any extra permanent child under the dropdown would keep the expanded sprite
        // on.
        get { return dropdown.transform.childCount > 3; }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        dropdownHovered = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        dropdownHovered = false;
    }

    private void Update()
    {
        if (DropdownExpanded)
        {
            targetGraphic.sprite = expanded;
        }
        else if (dropdownHovered || UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == dropdown.gameObject)
        {
            targetGraphic.sprite = hovered;
        }
        else
        {
            targetGraphic.sprite = normal;
        }
    }
}
