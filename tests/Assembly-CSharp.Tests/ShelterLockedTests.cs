using System;
using System.Collections.Generic;
using BC.GamingPlatforms;
using CS.GUI;
using CS.GUI.GameModes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class ShelterLockedTests
{
	private static T Part<T>(Transform parent) where T : Component
	{
		var part = new GameObject(typeof(T).Name);
		part.transform.SetParent(parent);
		return part.AddComponent<T>();
	}

	[Fact]
	public void WithoutTheDlcTheShelterStaysUninitializedAndTheMenuOffersItsPurchase()
	{
		GamingPlatformManager.Reset();
		EngineLoop.Reset();
		Assert.Equal(0, Program.Main());
		Assert.True(EngineLoop.StepUntil(() => Game.Configurations.Initialized, Program.MaxFrames));

		Assert.False(Game.Configurations.Shelter.Initialized);
		Assert.NotNull(Game.Configurations.Common.Kitchens.GetKitchenData("ShelterKitchen"));
		Assert.False(Game.AssetBundles.IsAssetBundleLoaded("shelter_productgroups"));
		Assert.DoesNotContain(Game.Configurations.Common.Products.AllProducts, p => p.id == 4001);

		var parts = new GameObject("Parts");
		parts.SetActive(false);
		var panel = new GameObject("ShelterPanel").AddComponent<GUIShelterGameMode>();
		var data = ScriptableObject.CreateInstance<GameModeData>();
		data.descriptionLocID = "shelter_mode";
		data.localizedBannerSprites = new List<GameModeData.LocalizedSpriteRecord>();
		var playButton = Part<TextButton>(parts.transform);
		var playLabel = Part<Text>(parts.transform);
		ShelterKitchen.Set(playButton, "targetText", playLabel);
		var tutorial = Part<GUISettingsArrows>(parts.transform);
		ShelterKitchen.Set(tutorial, "textValues", new[] { "off", "on" });
		ShelterKitchen.Set(tutorial, "valueText", Part<Text>(parts.transform));
		ShelterKitchen.Set(tutorial, "leftButton", Part<Button>(parts.transform));
		ShelterKitchen.Set(tutorial, "rightButton", Part<Button>(parts.transform));
		ShelterKitchen.Set(panel, "gameModeData", data);
		ShelterKitchen.Set(panel, "content", Part<CanvasGroup>(parts.transform));
		ShelterKitchen.Set(panel, "banner", Part<Image>(parts.transform));
		ShelterKitchen.Set(panel, "descriptionText", Part<AutoLocalizedTextMeshProUGUI>(parts.transform));
		ShelterKitchen.Set(panel, "playButton", playButton);
		ShelterKitchen.Set(panel, "selectables", new List<Selectable>());
		ShelterKitchen.Set(panel, "tutorialSelection", tutorial);
		ShelterKitchen.Set(panel, "tutorialSelectionParent", new GameObject("TutorialChoice"));
		ShelterKitchen.Set(panel, "onSelectGameMode", (Action)(() => { }));
		var purchases = new List<string>();
		GamingPlatformManager.InAppPurchases.DlcPurchaseFinished += (dlc, bought) => purchases.Add(dlc + ":" + bought);

		panel.Show();
		Assert.Equal("boxofstuff_buy", playLabel.text);
		playButton.onClick.Invoke();
		Assert.Equal(new[] { "shelter:False" }, purchases);
	}
}
