/*
 * Tests how DLC ownership gates content. One test uses the asset bundle loader for an unowned DLC.
 * The other uses the pizza game-mode panel, which is built by hand from components wired through
 * CareerScene.Set. Ownership is switched with SetDlcOwnedForTests. Every test resets
 * GamingPlatformManager in a finally block so that ownership and purchase handlers do not leak
 * into other tests in the Engine collection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BC.GamingPlatforms;
using CS.GUI;
using CS.GUI.GameModes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class SpecialDlcTests
{
	private static void Set(object target, string name, object value)
	{
		CareerScene.Set(target, name, value);
	}

	/// <summary>
	/// Creates a child object under the given parent, named after the component type, and returns
	/// the new component. Because the parent is inactive while the panel is wired, the part's
	/// startup runs only when the parent is activated.
	/// </summary>
	private static T Part<T>(Transform parent) where T : Component
	{
		var part = new GameObject(typeof(T).Name);
		part.transform.SetParent(parent);
		return part.AddComponent<T>();
	}

	[Fact]
	public void BundlesOfAnUnownedDlcAreSkippedUntilTheTestsOwnCallOwnsIt()
	{
		GamingPlatformManager.Reset();
		try
		{
			EngineLoop.Reset();
			using var errors = new LoggedErrors();
			Assert.Equal(0, Program.Main());
			Assert.True(Game.Configurations.Common.Initialized);
			Assert.False(Game.Configurations.Pizza.Initialized);

			bool done = false;
			// For an unowned bundle the load request still calls back, within 10 steps, but
			// nothing is loading or loaded afterwards.
			Game.AssetBundles.LoadAssetBundle("pizza_prefabs", () => done = true);
			Assert.True(EngineLoop.StepUntil(() => done, 10));
			Assert.False(Game.AssetBundles.IsLoadingAssetBundle("pizza_prefabs"));
			Assert.False(Game.AssetBundles.IsAssetBundleLoaded("pizza_prefabs"));

			GamingPlatformManager.InAppPurchases.SetDlcOwnedForTests(DLCService.PIZZA_DLC_NAME, true);
			done = false;
			Game.AssetBundles.LoadAssetBundle("pizza_prefabs", () => done = true);
			// Once the DLC is owned, the same request starts a real load right away and finishes
			// within 60 steps.
			Assert.True(Game.AssetBundles.IsLoadingAssetBundle("pizza_prefabs"));
			Assert.True(EngineLoop.StepUntil(() => done, 60));
			Assert.Empty(errors.All);
		}
		finally
		{
			GamingPlatformManager.Reset();
		}
	}

	[Fact]
	public void PizzaPanelOffersOnlyABuyButtonAndLocksItsTutorialUntilThePizzaDlcIsOwned()
	{
		GamingPlatformManager.Reset();
		try
		{
			EngineLoop.Reset();
			using var errors = new LoggedErrors();
			Assert.Equal(0, Program.Main());
			var parts = new GameObject("Parts");
			// Everything is built under an inactive root so that all fields are set before any
			// component's startup code runs.
			parts.SetActive(false);
			var panel = new GameObject("PizzaPanel").AddComponent<GUIPizzaGameMode>();
			var data = ScriptableObject.CreateInstance<GameModeData>();
			data.descriptionLocID = "pizza_mode";
			data.localizedBannerSprites = new List<GameModeData.LocalizedSpriteRecord>();
			var playButton = Part<TextButton>(parts.transform);
			var playLabel = Part<AutoLocalizedText>(parts.transform);
			Set(playButton, "targetText", playLabel);
			var tutorial = Part<GUISettingsArrows>(parts.transform);
			Set(tutorial, "textValues", new[] { "off", "on" });
			Set(tutorial, "valueText", Part<Text>(parts.transform));
			Set(tutorial, "leftButton", Part<Button>(parts.transform));
			Set(tutorial, "rightButton", Part<Button>(parts.transform));
			// Its bars, one cloned from the stylesheet's bar for each value.
			var style = ScriptableObject.CreateInstance<GUIStylesheet>();
			style.image = new GameObject("Bar").AddComponent<Image>();
			Set(tutorial, "stylesheet", style);
			Set(tutorial, "barsParent", Part<RectTransform>(parts.transform));
			Set(panel, "gameModeData", data);
			Set(panel, "content", Part<CanvasGroup>(parts.transform));
			Set(panel, "banner", Part<Image>(parts.transform));
			Set(panel, "descriptionText", Part<AutoLocalizedTextMeshProUGUI>(parts.transform));
			Set(panel, "playButton", playButton);
			Set(panel, "selectables", new List<Selectable>());
			Set(panel, "tutorialSelection", tutorial);
			Set(panel, "onSelectGameMode", (Action)(() => { }));
			var purchases = new List<string>();
			// Each purchase result is recorded as "dlc:bought" so the test can check both the DLC
			// name and the outcome.
			GamingPlatformManager.InAppPurchases.DlcPurchaseFinished += (dlc, bought) => purchases.Add(dlc + ":" + bought);

			// The panel's parts, set up as the menu scene holds them, are shown.
			parts.SetActive(true);
			Localization.language = "English";
			panel.Show();
			Assert.Equal("Buy", playLabel.text);
			Assert.False(tutorial.interactable);
			// Without ownership the play button starts a purchase instead of the mode. No purchase
			// completes here, so it finishes as "pizza:False".
			playButton.onClick.Invoke();
			Assert.Equal(new[] { "pizza:False" }, purchases);
			// Show relocalizes the label each time, so a language change takes effect on the next
			// Show.
			Localization.language = "Polish";
			panel.Show();
			Assert.Equal("Kup", playLabel.text);
			Localization.language = "English";

			GamingPlatformManager.InAppPurchases.SetDlcOwnedForTests(DLCService.PIZZA_DLC_NAME, true);
			panel.Show();
			Assert.Equal("Play", playLabel.text);
			Assert.True(tutorial.interactable);
			Assert.Empty(errors.All);
		}
		finally
		{
			// The language is restored here too, so a failed assert cannot leave Polish for later
			// tests.
			Localization.language = "English";
			GamingPlatformManager.Reset();
		}
	}
}
