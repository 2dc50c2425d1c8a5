/*
 * Displays a price with a money icon and colours it by whether the player can afford it. In
 * Sandbox state Awake disables the label and icons, and ShowPrice does nothing. Otherwise
 * ShowPrice gets the price from PresentationUtils and writes it. It then sets every Outline effect
 * on the label and the currency icon to the afford or can't-afford colour, and swaps the money
 * icon sprite to match.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class displaying the price of anything
/// </summary>
public class GUIPriceLabel : MonoBehaviour
{
	[SerializeField]
	private Text costLabel;

	[SerializeField]
	private Image moneyIcon;

	[SerializeField]
	private Image currencyIcon;

	/// <summary>
	/// Text added directly after the formatted whole-number price.
	/// </summary>
	public string appendix = "";

	public Sprite canAffordSprite;

	public Sprite cantAffordSprite;

	public Color canAffordColor;

	public Color cantAffordColor;

	public float DisplayedPrice { get; private set; }

	public bool CanAfford { get; private set; }

	private void Awake()
	{
		if (LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox))
		{
			moneyIcon.enabled = false;
			costLabel.enabled = false;
			// currencyIcon is optional here and in ShowPrice; the other two are disabled
			// unconditionally.
			if (currencyIcon != null)
			{
				currencyIcon.enabled = false;
			}
		}
	}

	public void ShowPrice(ICost content)
	{
		if (!LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox))
		{
			float price = 0f;
			price = PresentationUtils.GetPrice(content);
			DisplayedPrice = price;
			// A negative price is shown as "-" and always counts as unaffordable, as the next
			// check requires price >= 0.
			if (price < 0f)
			{
				costLabel.text = "-";
			}
			else
			{
				costLabel.text = price.ToString("F0") + appendix;
			}
			CanAfford = price >= 0f && PresentationUtils.CanAfford(price);
			(from x in costLabel.GetComponents<Outline>()
			select x).ToList().ForEach(delegate(Outline x)
			{
				// The colour is chosen from CanAfford, which must be set above before these
				// outlines are updated.
				x.effectColor = (CanAfford ? canAffordColor : cantAffordColor);
			});
			if (currencyIcon != null)
			{
				(from x in currencyIcon.GetComponents<Outline>()
				select x).ToList().ForEach(delegate(Outline x)
				{
					x.effectColor = (CanAfford ? canAffordColor : cantAffordColor);
				});
			}
			if (moneyIcon != null)
			{
				moneyIcon.sprite = ((!CanAfford) ? cantAffordSprite : canAffordSprite);
			}
		}
	}
}
