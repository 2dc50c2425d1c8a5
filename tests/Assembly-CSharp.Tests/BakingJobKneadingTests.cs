/*
 * Checks the kneading rules on shipped product stats. TryKnead classifies three mixtures as a
 * dough, a batter and a loose product. The dough is then kneaded into a given spawn point and
 * pressed into square form 2101, and the batter is poured straight into round form 2100; each
 * gives the dough layer that the shipped definitions assign to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using Baking;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BakingJobKneadingTests : IDisposable
{
	public void Dispose()
	{
		GamingPlatformManager.Reset();
	}

	[Fact]
	public void ShortcrustKneadsIntoADoughAndSpongeIntoABatterAndEachIsRecognisedInItsShippedForm()
	{
		using var errors = new LoggedErrors();
		BakingKitchen.Enter();
		List<BakingProductStats> shortcrust = BakingProductStats.GetBakingProductStats(new Dictionary<int, float> { { 2002, 250f }, { 2004, 150f }, { 2001, 100f } });
		List<BakingProductStats> sponge = BakingProductStats.GetBakingProductStats(new Dictionary<int, float> { { 2002, 200f }, { 2003, 100f }, { 2000, 100f }, { 2005, 100f } });
		List<BakingProductStats> dry = BakingProductStats.GetBakingProductStats(new Dictionary<int, float> { { 2002, 250f }, { 2006, 100f } });
		Assert.Equal(KneadingResult.Dough, shortcrust.TryKnead());
		Assert.True(shortcrust.IsMinimumPercentageOfBindingProducts());
		Assert.Equal(KneadingResult.Batter, sponge.TryKnead());
		Assert.Equal(KneadingResult.LooseProduct, dry.TryKnead());

		// What the kneading machine does with a dough: the shipped dough template in the bowl.
		SpawnPoint bowl = new GameObject("Bowl").AddComponent<SpawnPoint>();
		RawDough dough = shortcrust.KneadDough(bowl);
		Assert.Same(dough, bowl.spawn);
		// The keys are ordered before comparing because a dictionary's enumeration order is not
		// specified; the sum checks that all 250 + 150 + 100 = 500 ml went into the dough.
		Assert.Equal(new[] { 2001, 2002, 2004 }, dough.DoughIngredients.Keys.OrderBy(id => id));
		Assert.Equal(500f, dough.DoughIngredients.Values.Sum(), 1);

		BakingFormDoughSlot square = BakingKitchen.Form(2101);
		Assert.True(square.InteractWithDough(dough, true));
		Assert.Equal(new List<int> { 2 }, square.CurrentCake.GetCakeDoughLayersIDs());
		Assert.StartsWith("Square cake", square.CurrentCake.name);

		BakingFormDoughSlot round = BakingKitchen.Form(2100);
		// Adding ingredients to the empty form is enough to create its cake, since CurrentCake is
		// read right after.
		round.AddIngredients(sponge.ToDictionary(stats => stats.ProductID, stats => stats.Volume));
		Assert.Equal(new List<int> { 1 }, round.CurrentCake.GetCakeDoughLayersIDs());
		Assert.Equal("sponge", Game.Configurations.Baking.DoughDefinitions.FindDoughDefinition(1).DoughName);
		Assert.Empty(errors.All);
	}
}
