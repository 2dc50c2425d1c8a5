/*
 * A button click is sent as an analytics event. TrackGUIButtonClick sits on the same object as the
 * Button and, on a click, sends "gui_button_click" with its configured button name under the
 * "button" key. The test reads the result from the captured Analytics.SentEvents list.
 */
using FENRATRA.Analytics.Templates;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class SpecialAnalyticsTests
{
	[Fact]
	public void ATrackedButtonsClickIsSentUnderItsConfiguredEventNameWithItsData()
	{
		EngineLoop.Reset();
		// The private setter clears GameInitializer.Initialized so that Program.Main runs the
		// game's initialization again in this test.
		typeof(Initialization.GameInitializer).GetProperty("Initialized").GetSetMethod(true).Invoke(null, new object[] { false });
		using var errors = new LoggedErrors();
		Assert.Equal(0, Program.Main());
		var go = new GameObject("Play button");
		// The object stays inactive while the tracker's fields are filled from JSON, so its
		// startup code sees "play" as the button name.
		go.SetActive(false);
		var button = go.AddComponent<Button>();
		var tracker = go.AddComponent<TrackGUIButtonClick>();
		JsonUtility.FromJsonOverwrite("{\"buttonName\":\"play\"}", tracker);
		go.SetActive(true);
		// Events sent during startup are cleared so the only entry left is the click's.
		Analytics.SentEvents.Clear();

		button.onClick.Invoke();

		var sent = Assert.Single(Analytics.SentEvents);
		Assert.Equal("gui_button_click", sent.Key);
		Assert.Equal("play", sent.Value["button"]);
		Assert.Empty(errors.All);
	}
}
