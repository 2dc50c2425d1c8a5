/*
 * Serializable decoration data with id, localization key, base price and texture name.
 */
using System;
using UnityEngine;

[Serializable]
public class KitchenDecoWithInterface : IKitchenDecorationBase
{
	[SerializeField]
	private int id;

	[SerializeField]
	private string locKey;

	[SerializeField]
	private int price;

	[SerializeField]
	private string textureName;

	public int ID
	{
		get
		{
			return id;
		}
		set
		{
			id = value;
		}
	}

	public string LocKey
	{
		get
		{
			return locKey;
		}
		set
		{
			locKey = value;
		}
	}

	public int Price
	{
		get
		{
			return price;
		}
		set
		{
			price = value;
		}
	}

	/// <summary>
	/// The base price is scaled by the BetterDecorationPrices skill when it exists, then rounded.
	/// For example, 150 with a multiplier of 0.9 gives 135.
	/// </summary>
	public int RealPrice
	{
		get
		{
			float priceMultiplier = 1f;
			if (SkillSystem.TryGetSkillStatic<BetterDecorationPrices>(out var skill))
			{
				priceMultiplier = skill.GetMultipler();
			}
			return Mathf.RoundToInt(Price * priceMultiplier);
		}
	}

	public string TextureName
	{
		get
		{
			return textureName;
		}
		set
		{
			textureName = value;
		}
	}
}
