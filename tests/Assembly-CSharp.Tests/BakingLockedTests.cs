/*
 * Checks that, without the baking DLC, a full program start leaves the baking configuration
 * uninitialized and its product bundle unloaded. The common configuration and the kitchen entry
 * still exist. It then builds a baking game-mode panel from hand-made parts, setting each named
 * field through BakingKitchen.Set, and shows it. Pressing play should ask for a purchase of
 * "cakescookies" rather than start the mode, and nothing should be logged as an error.
 */
using System;
using System.Collections.Generic;
using BC.GamingPlatforms;
using CS.GUI;
using CS.GUI.GameModes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class BakingLockedTests : IDisposable
{
	public void Dispose()
	{
		// Resets platform state after each test so it doesn't carry into other tests in the Engine
		// collection.
		GamingPlatformManager.Reset();
	}

	/// <summary>
	/// Makes a child GameObject named after T under parent and returns the T component added to it,
	/// so the parent's active state also governs each part.
	/// </summary>
	private static T Part<T>(Transform parent) where T : Component
	{
		var part = new GameObject(typeof(T).Name);
		part.transform.SetParent(parent);
		return part.AddComponent<T>();
	}

	[Fact]
	public void WithoutTheDlcTheModeStaysUninitializedItsBundlesUnloadedAndTheMenuOffersOnlyThePurchase()
	{
		GamingPlatformManager.Reset();
		EngineLoop.Reset();
		// Sets the GameInitializer's Initialized flag to false through its non-public setter so
		// Program.Main starts from an uninitialized state.
		typeof(Initialization.GameInitializer).GetProperty("Initialized").GetSetMethod(true).Invoke(null, new object[] { false });
		using var errors = new LoggedErrors();
		Assert.Equal(0, Program.Main());
		Assert.True(Game.Configurations.Common.Initialized);
		Assert.False(Game.Configurations.Baking.Initialized);
		Assert.False(Game.AssetBundles.IsAssetBundleLoaded("cakescookies_products"));
		Assert.Empty(Game.Configurations.Common.Products.GetProductGroupsByContentID("baking"));
		Assert.NotNull(Game.Configurations.Common.Kitchens.GetKitchenData("BakingKitchen"));

		var parts = new GameObject("Parts");
		// Keeps every part inactive while its references are assigned; they are activated only
		// just before Show.
		parts.SetActive(false);
		var panel = new GameObject("BakingPanel").AddComponent<GUIBakingGameMode>();
		var data = ScriptableObject.CreateInstance<GameModeData>();
		data.descriptionLocID = "gmode_DLC_02_title";
		data.localizedBannerSprites = new List<GameModeData.LocalizedSpriteRecord>();
		var playButton = Part<TextButton>(parts.transform);
		var playLabel = Part<AutoLocalizedText>(parts.transform);
		BakingKitchen.Set(playButton, "targetText", playLabel);
		var tutorial = Part<GUISettingsArrows>(parts.transform);
		BakingKitchen.Set(tutorial, "textValues", new[] { "off", "on" });
		BakingKitchen.Set(tutorial, "valueText", Part<Text>(parts.transform));
		BakingKitchen.Set(tutorial, "leftButton", Part<Button>(parts.transform));
		BakingKitchen.Set(tutorial, "rightButton", Part<Button>(parts.transform));
		// Its bars, one cloned from the stylesheet's bar for each value.
		var style = ScriptableObject.CreateInstance<GUIStylesheet>();
		style.image = new GameObject("Bar").AddComponent<Image>();
		BakingKitchen.Set(tutorial, "stylesheet", style);
		BakingKitchen.Set(tutorial, "barsParent", Part<RectTransform>(parts.transform));
		BakingKitchen.Set(panel, "gameModeData", data);
		BakingKitchen.Set(panel, "content", Part<CanvasGroup>(parts.transform));
		BakingKitchen.Set(panel, "banner", Part<Image>(parts.transform));
		BakingKitchen.Set(panel, "descriptionText", Part<AutoLocalizedTextMeshProUGUI>(parts.transform));
		BakingKitchen.Set(panel, "playButton", playButton);
		BakingKitchen.Set(panel, "selectables", new List<Selectable>());
		BakingKitchen.Set(panel, "tutorialSelection", tutorial);
		BakingKitchen.Set(panel, "onSelectGameMode", (Action)(() => { }));
		var purchases = new List<string>();
		// Records each finished purchase as "dlc:bought" so one assertion checks both the id and
		// the outcome.
		GamingPlatformManager.InAppPurchases.DlcPurchaseFinished += (dlc, bought) => purchases.Add(dlc + ":" + bought);

		parts.SetActive(true);
		panel.Show();
		Assert.Equal("Buy", playLabel.text);
		Assert.False(tutorial.interactable);
		playButton.onClick.Invoke();
		// Exactly one attempt is reported, and it failed, so baking stays uninitialized
		// afterwards.
		Assert.Equal(new[] { "cakescookies:False" }, purchases);
		Assert.False(Game.Configurations.Baking.Initialized);
		Assert.Empty(errors.All);
	}
}
