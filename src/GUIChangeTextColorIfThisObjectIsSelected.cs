/*
 * Colors textToChange with the stylesheet's highlight color while any Selectable on or under this
 * object is the current EventSystem selection, and with its normal color otherwise.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GUIChangeTextColorIfThisObjectIsSelected : MonoBehaviour
{
    [SerializeField]
    private GUIStylesheet stylesheet; 
    [SerializeField]
    private Text textToChange;

	private GameObject[] selectableChildren;

	private void Awake()
	{
		// Inactive children are included, but the list is fixed at Awake, so Selectables added
		// later are never checked.
		selectableChildren = GetComponentsInChildren<Selectable>(true).Select(x => x.gameObject).ToArray();
	}

	private void Update()
    {
        bool colorActive = selectableChildren.Any(x => UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == x);
        textToChange.color = colorActive ? stylesheet.highlightColor : stylesheet.normalColor;
    }
}
