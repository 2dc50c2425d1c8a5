/*
 * Helpers that turn product pieces into liquid: melting part of a piece, blending solids into a
 * mixture, and mixing liquids by weighted averages. A mixture is a ProductPartStats with the
 * mixture id whose takenFlavours list its ingredient amounts. BlendProduct, MixFluids and
 * AddTakenTaste keep that list up to date, and MeltWQuantity and BlendProducts chain them into
 * full conversions.
 */
using Baking;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

public static class ProductPartStatsExtensions
{
	/// <summary>
	/// Scales quantity down by 100, so 250 becomes 2.5.
	/// </summary>
	public static System.Collections.Generic.KeyValuePair<int,float>  CondenseFlavourQuantity(this ProductPartStats stats)
	{
		return new System.Collections.Generic.KeyValuePair<int, float>(stats.productID, stats.quantity/100);

	}

	public static System.Collections.Generic.Dictionary<int,float> CondenseTakenFlavoursQuantity(this ProductPartStats stats)
	{
		var tastes = new System.Collections.Generic.Dictionary<int, float>();
		foreach(var ppsKVP in stats.takenFlavours)
		{
			tastes.SafeAdd(ppsKVP.Key, ppsKVP.Value/100);
		}
		return tastes;
	}

	/// <summary>
	/// Reads the melting curve at the current temperature, scales it by frame time and caps it at
	/// what remains. A rate of 2 with deltaTime 0.5 melts 1.
	/// </summary>
	public static float EvaluateMeltQuantity(this ProductPartStats stats, float deltaTime) {
		float temperature = stats.temperature;
		return Mathf.Min(stats.MeltingSpeedOverTemperature.Evaluate(temperature) * deltaTime, stats.quantity);
    }

	public static ProductPartStats MeltWQuantity(this ProductPartStats sourceStats, float quantity, GameLogicMode blendMode = GameLogicMode.Baking, int customMeltedProductID = -1)
	{

		ProductPartStats meltedProduct;

		// Without a custom id, the melted part is a clone of the source. With one, it is a new
		// liquid of that product carrying the source's taken flavours, temperature, goodness and
		// colour data. Both are built before the source shrinks, so they start from its full
		// amounts.
		if (customMeltedProductID < 0)
		{
			meltedProduct = sourceStats.Clone();
		}
		else
		{
			meltedProduct = Game.Configurations.Common.Products.GetProductByID(customMeltedProductID)
				.stats.CloneToPartStats(customMeltedProductID, ProductType.Liquid, sourceStats.quantity);
			foreach (var fluidTaken in sourceStats.takenFlavours)
			{
				meltedProduct.AddTakenTaste(fluidTaken.Key, fluidTaken.Value);
			}
			meltedProduct.temperature = sourceStats.temperature;
			meltedProduct.thermalGoodness = sourceStats.thermalGoodness;
			meltedProduct.fluidsColorData = sourceStats.fluidsColorData;
		}

		// The source loses the melted amount, and the copy is cut to exactly that amount, with
		// flavours scaled. For example, melting 30 of 100 leaves 70, and the copy drops 70 to keep
		// 30; it is then blended into a mixture.
		quantity = quantity > sourceStats.quantity ? sourceStats.quantity : quantity;

		sourceStats.SubtractQuantity(quantity, true);
		meltedProduct.SubtractQuantity(meltedProduct.quantity - quantity, true);

		return meltedProduct.BlendProduct(
			Game.Configurations.Common.Products.AllProducts.First(x => x.id == Constants.Me.fluidInfos.MixtureID).stats,
			blendMode);
	}

	public static ProductPartStats Melt(this ProductPartStats sourceStats, float deltaTime, GameLogicMode blendMode = GameLogicMode.Baking, int customMeltedProductID = -1)
	{
		float quantity = sourceStats.EvaluateMeltQuantity(deltaTime);

		return sourceStats.MeltWQuantity(quantity, blendMode, customMeltedProductID);
	}

	/// <summary>
	/// Spices, loose products and liquids count in units of 1; others use their group's base
	/// quantity. First throws InvalidOperationException for an unknown id.
	/// </summary>
	public static float GetProductDefaultQuantity(this int productID)
	{
		var product = Game.Configurations.Common.Products.AllProducts.First(x => x.id == productID);

		if (product.type == ProductType.Spice || product.type == ProductType.LooseProduct || product.type == ProductType.Liquid && product.type == ProductType.Liquid)
		{
			return 1.0f;
		}

		return product.stats.quantity;
	}

	/// <summary>
	/// Example: a base quantity of 200 and a quantity of 50 give 0.25.
	/// </summary>
	public static float GetPercentProductQuantity(int prodID, float prodQuantity)
	{
		return prodQuantity / GetProductDefaultQuantity(prodID);
	}

	public static float GetPercentProductQuantity(this ProductPartStats stats)
	{
		return GetPercentProductQuantity(stats.productID, stats.quantity);
	}

	/// <summary>
	/// Takes the quantity-weighted average of the two flavour values: own 10 at quantity 30 mixed
	/// with 20 at quantity 10 gives 12.5.
	/// </summary>
	public static void MixFlavour(this ProductPartStats pps, ProductPartStats toMix, float toMixQ)
	{
		pps.flavour.FlavourValue =
				(pps.flavour.FlavourValue * ((pps.quantity) / (toMixQ + pps.quantity)))
				+ (toMix.flavour.FlavourValue * (toMixQ / (toMixQ + pps.quantity)));
	}

	public static void MixFlavour(this ProductPartStats pps, ProductPartStats toMix)
	{
		pps.MixFlavour(toMix, toMix.quantity);
	}

	/// <summary>
	/// Assigns a new dictionary, so anyone still holding the old takenFlavours keeps the unscaled
	/// values.
	/// </summary>
	public static void ModifyTakenFlavoursByRatio(this ProductPartStats part, float ratio)
	{
		var newT = new Dictionary<int, float>();
		foreach (var taken in part.takenFlavours.Keys.ToList())
		{
			if (!newT.ContainsKey(taken))
			{
				newT.Add(taken, 0.0f);
			}

			newT[taken] = part.takenFlavours[taken] * ratio;
		}

		part.takenFlavours = newT;
	}

	/// <summary>
	/// Liquids are mixed in directly, and other inputs are first turned into a mixture by
	/// BlendProduct. Mass sums the mass that MixFluids reports for each input.
	/// </summary>
	public static ProductPartStats BlendProducts(List<ProductPartStats> stats,
				ProductStats fluidTemplate,
				out float Mass,
				GameLogicMode gameLogic = GameLogicMode.Normal)
	{
		Mass = 0.0f;
		float totalVolume = 0.0f;
		ProductPartStats blendResult = fluidTemplate.CloneToPartStats(Constants.Me.fluidInfos.MixtureID, ProductType.Liquid, 0);

		foreach (var pps in stats)
		{
			float productMass;

			if (pps.type == ProductType.Liquid)
			{
				blendResult.MixFluids(pps, out productMass, gameLogic);
				totalVolume += productMass;
			}
			else
			{
				// we blend the product
				blendResult.MixFluids(pps.BlendProduct(fluidTemplate, gameLogic), out productMass, gameLogic);
				totalVolume += productMass;
			}
		}

		Mass = totalVolume;
		return blendResult;
	}

	public static ProductPartStats BlendProduct(this ProductPartStats stats, ProductStats fluidTemplate, GameLogicMode gameType = GameLogicMode.Normal)
	{
		// Converts the solid amount to a volume: 100 g with multiplier 1.2 gives 120. Baking mode
		// uses the first baking stat's Volume instead, or 0 if there is none.
		float quantity = stats.quantity * stats.gramsToMililitersMultiplier;
		if (gameType == GameLogicMode.Baking)
		{
			quantity = stats.GetBakingProductStats(1f).FirstOrDefault()?.Volume ?? 0.0f;
		}

		var pastColor = stats.color;
		var pastDensity = stats.density;
		var blended = fluidTemplate.CloneToPartStats(Constants.Me.fluidInfos.MixtureID, ProductType.Liquid, quantity);

		blended.thermalGoodness.CreateArea(true);
		blended.quantity = quantity;

		blended.color = pastColor;
		blended.density = pastDensity;


		// Every area gets half of each goodness type's average. Visual value is set once per type,
		// so the last type in GoodnessTypes.Array decides it.
		foreach (var goodness in GoodnessTypes.Array)
		{
			var avg = stats.thermalGoodness.GetAverageValue(goodness);
			avg = avg / 2.0f;
			foreach (var e in blended.thermalGoodness.Areas)
			{
				e.SetVisualValue(avg);
				e.SetPointValue(goodness, avg);
			}
		}

		foreach (var fluidTaken in stats.takenFlavours)
		{
			blended.AddTakenTaste(fluidTaken.Key, fluidTaken.Value);
		}

		// The source's own flavour is recorded as FlavourValue times volume (3 over 120 gives
		// 360), and the same amount weights its colour.
		blended.AddTakenTaste(stats.productID, (stats.flavour.FlavourValue * quantity));
		blended.fluidsColorData.AddColor(stats.color, stats.addColorWeight, stats.flavour.FlavourValue * quantity);

		return blended;
	}

	/// <summary>
	/// Creates a missing entry at zero, then adds; entries are never removed here, even at zero or
	/// below.
	/// </summary>
	public static void AddTakenTaste(this ProductPartStats fluid, int Key, float Value)
	{
		if (!fluid.takenFlavours.ContainsKey(Key))
		{
			fluid.takenFlavours.Add(Key, 0.0f);
		}
		fluid.takenFlavours[Key] += Value;
	}

	/// <summary>
	/// Builds a multi-line debug dump that names taken flavours by their localized product names.
	/// </summary>
	public static string GetProductInfo(this ProductPartStats product)
	{
		string info = "[Debug] Product data: \n";
		info += $"Product ID: {product.productID}\n";
		info += $"Product localizatiob: {Localization.Get(product)}\n";
		info += $"Quantity: {product.quantity}\n";
		info += $"Type: {product.type}\n";
		info += $"Temperature: {product.temperature}\n";
		info += $"Own Flavour [0-1]: {product.flavour.FlavourValue01}\n";
		info += $"Own Flavour [points]: {product.flavour.FlavourValue}\n";
		info += $"Taken Flavours:\n";

		foreach (var flavourKvp in product.takenFlavours)
		{
			info += $"{Localization.Get($"{ProductGroup.LOCALIZATION_PREFIX}{flavourKvp.Key}")} | {flavourKvp.Value}\n";
		}

		return info;
	}

	/// <summary>
	/// Splits quantity by each ingredient's share: {A:30, B:10} at 20 gives A 15 and B 5.
	/// Non-mixtures return an empty map.
	/// </summary>
	public static Dictionary<int, float> GetFluidIngredients(this ProductPartStats fluid, float quantity)
	{
		var output = new Dictionary<int, float>();
		if (fluid.productID == Constants.Me.fluidInfos.MixtureID)
		{
			float wholeMix = fluid.takenFlavours.Values.Sum();
			foreach (var flavour in fluid.takenFlavours)
			{
				output.Add(flavour.Key, (flavour.Value / wholeMix) * quantity);
			}
		}

		return output;
	}

	public static void MixFluids(this ProductPartStats pps, ProductPartStats toMix, out float fluidMass, GameLogicMode gameLogicMode = GameLogicMode.Normal)
	{
		fluidMass = 0; // if mixing tastes are not fluids, no liquid mass will increase

		// Two empty inputs would make every weighted average below divide by zero.
		if (pps.quantity == 0 && toMix.quantity == 0)
		{
			return;
		}

		// Only a liquid mixed with a liquid changes anything; otherwise fluidMass stays 0.
		if (pps.type.Is(ProductType.Liquid) && toMix.type.Is(ProductType.Liquid))
		{
			//Add colour
			if (toMix.fluidsColorData.OverallAmount == 0.0f)
			{
				// A liquid with no colour history adds its base colour; one that has colour data
				// adds its whole mix. Both are weighted by quantity * 100.
				pps.fluidsColorData.AddColor(toMix.color, toMix.addColorWeight, toMix.quantity * 100);
			}
			else
			{
				pps.fluidsColorData.AddColors(toMix.fluidsColorData, toMix.quantity * 100);
			}

			// Example: 100 at 20° mixed with 50 at 80° gives 20*2/3 + 80*1/3 = 40°. These averages
			// use the pre-mix quantities, so pps.quantity may only grow at the end.
			pps.density = (pps.density * (pps.quantity / (toMix.quantity + pps.quantity))) + (toMix.density * (toMix.quantity / (toMix.quantity + pps.quantity))); // AVG density by weight
			pps.temperature = (pps.temperature * (pps.quantity / (toMix.quantity + pps.quantity))) + (toMix.temperature * (toMix.quantity / (toMix.quantity + pps.quantity))); // AVG temperature by weight
			pps.MixFlavour(toMix);

			fluidMass += toMix.Mass;

			// moving taken flavours so you can do a taste testing
			if (toMix.productID == Constants.Me.fluidInfos.MixtureID)
			{
				foreach (var fT in toMix.takenFlavours)
				{
					pps.AddTakenTaste(fT.Key, fT.Value);
				}
			}
			else
			{
				// A pure liquid is recorded as its own id with quantity * 100, the same scale used
				// for its colour.
				pps.AddTakenTaste(toMix.productID, toMix.quantity * 100);
			}

			foreach (var goodness in GoodnessTypes.Array)
			{
				var avg = (pps.thermalGoodness.GetAverageValue(goodness) * pps.quantity + toMix.thermalGoodness.GetAverageValue(goodness) * toMix.quantity) / (pps.quantity + toMix.quantity);

				foreach (var e in pps.thermalGoodness.Areas)
				{
					e.SetVisualValue(avg);
					e.SetPointValue(goodness, avg);
				}
			}

			pps.quantity += toMix.quantity;

			// In baking mode, a batter entry is dropped once the kneading evaluation of the blend
			// says it is liquid.
			if (gameLogicMode == GameLogicMode.Baking && pps.takenFlavours.ContainsKey(Game.Configurations.Baking.Common.BatterID) && Game.Configurations.Baking.Common.EvaluateKneadOutput(pps.GetTakenTastesBakingStats()) == Baking.KneadingResult.Liquid)
			{
				pps.takenFlavours.Remove(Game.Configurations.Baking.Common.BatterID);
			}
		}
	}
	/// <summary>
	/// Copies temperature and each goodness type's average, spread over the destination's area
	/// count. Every destination area then gets the highest average visual value in the source,
	/// never below 0.
	/// </summary>
	public static void CopyThermalData(this ProductPartStats source, ProductPartStats destination)
	{
		destination.temperature = source.temperature;
		float maxVis = 0.0f;
		foreach (var goodness in GoodnessTypes.Array)
		{
			var newVal = source.thermalGoodness.GetAverageValue(goodness);
			destination.thermalGoodness.SetAverageValue(goodness, newVal, destination.thermalGoodness.Areas.Count);
			var visVal = source.thermalGoodness.GetAverageVisualValue(goodness);
			if (maxVis < visVal) maxVis = visVal;
		}

		foreach (var area in destination.thermalGoodness.Areas)
		{
			area.SetVisualValue(maxVis);
		}
	}
}
