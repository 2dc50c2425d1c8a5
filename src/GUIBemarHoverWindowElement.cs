/*
 * Extends the hover window element with a tintable custom-sauce icon and an empty-state sprite;
 * callers recolour the overlay or swap the inherited Icon to the empty sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBemarHoverWindowElement : GUIHoverWindowElement
{
	[SerializeField]
	private GameObject customSauceIconParent;

	[SerializeField]
	private Image customSauceIcon;

	[SerializeField]
	private Sprite emptyBemarSprite;

	public Image CustomSauceIcon => customSauceIcon;

	public GameObject CustomSauceIconParent => customSauceIconParent;

	public Sprite EmptyBemarSprite => emptyBemarSprite;

	public void SetIconColor(Color color)
	{
		customSauceIcon.color = color;
	}

	public void SetEmptyIconSprite()
	{
		Icon.sprite = emptyBemarSprite;
	}
}
