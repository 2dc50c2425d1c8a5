/*
 * Tests the game's key and pad bindings end to end. Each test relaunches the program through
 * Program.Main, builds a bare controls settings page by filling its private fields, and drives it
 * with key presses stepped through the engine loop. Launch(true) first deletes the stored input
 * preferences. Each test that changes bindings calls it again in finally, so a saved remap can't
 * reach later tests. The last test only parses an icon collection from JSON and launches nothing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CS.GUI;
using CS.GUI.Popups;
using CS.GUI.Settings;
using Rewired;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Input = UnityEngine.Input;

[Collection("Engine")]
public class InputControlsTests
{
	/// <summary>
	/// Deleting these keys is what makes a launch count as a first one. The first test relaunches
	/// without deleting them and expects its remap to O to survive.
	/// </summary>
	private static readonly string[] inputPrefs = { "RewiredInputInitialized_v33", "JoystickInitialized_v33", "RewiredUserData", "Keyboardlayout" };

	private static void Set(object target, string name, object value)
	{
		CareerScene.Set(target, name, value);
	}

	/// <summary>
	/// GetField with NonPublic on the runtime type finds private fields declared on that type but
	/// not those of its base classes. A wrong name gives a null FieldInfo and a
	/// NullReferenceException; a wrong T gives an InvalidCastException.
	/// </summary>
	private static T Get<T>(object target, string name)
	{
		return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
	}

	private static void Launch(bool first)
	{
		if (first)
		{
			foreach (string key in inputPrefs)
			{
				PlayerPrefs.DeleteKey(key);
			}
		}
		// Held keys and the loop are reset before Main, so nothing from an earlier run is read as
		// pressed in the new one.
		Input.ResetAll();
		EngineLoop.Reset();
		Assert.Equal(0, Program.Main());
	}

	/// <summary>Holds the key for a frame, reads, then releases it.</summary>
	private static bool Press(KeyCode key, Func<bool> read)
	{
		// GetButtonDown holds only on the frame the key went down, so the read comes after exactly
		// one held step. The release step leaves the key up for the next Press.
		Input.SetKey(key, true);
		EngineLoop.Step();
		bool result = read();
		Input.SetKey(key, false);
		EngineLoop.Step();
		return result;
	}

	private static TextButton NewButton(string name, Transform parent)
	{
		var button = new GameObject(name).AddComponent<TextButton>();
		button.transform.SetParent(parent);
		// The label is set through its private field so that Button.Text reads it in the
		// assertions.
		Set(button, "targetText", new GameObject(name + "Text").AddComponent<Text>());
		button.gameObject.AddComponent<RightClickHandler>().onRight = new UnityEvent();
		return button;
	}

	/// <summary>The controls page as the settings scene holds it, with one row per action.</summary>
	private static GUIInputSettings ControlsPage(params string[] actions)
	{
		// A page may be built twice in one test, so a second EventSystem is not added.
		if (EventSystem.current == null)
		{
			new GameObject("EventSystem").AddComponent<EventSystem>();
		}
		var page = new GameObject("Controls");
		// The page stays inactive while its fields are set, so its components first run with every
		// field already in place when it is activated.
		page.SetActive(false);
		var settings = page.AddComponent<GUIInputSettings>();
		Set(settings, "noJoystickInfo", new GameObject("NoJoystickInfo"));
		Set(settings, "layoutDropdown", new GameObject("Layout").AddComponent<Dropdown>());
		Set(settings, "scrollTracker", new GUIJoystickScrollViewUpdater());
		Set(settings, "btnReset", new GameObject("Reset").AddComponent<Button>());
		var popup = new GameObject("ConflictPopup").AddComponent<GUIPopup>();
		Set(popup, "btnAccept", NewButton("Yes", popup.transform));
		Set(popup, "btnCancel", NewButton("No", popup.transform));
		popup.gameObject.SetActive(false);
		Set(settings, "conflictPopup", popup);
		foreach (string action in actions)
		{
			var row = new GameObject(action).AddComponent<GUIKeyMappingRow>();
			row.transform.SetParent(page.transform);
			Set(row, "actionName", action);
			Set(row, "actionRange", AxisRange.Full);
			Set(row, "mappingButton", NewButton(action + "Binding", row.transform));
		}
		page.SetActive(true);
		EngineLoop.Step();
		return settings;
	}

	private static GUIKeyMappingRow Row(GUIInputSettings page, int index)
	{
		// Rows come back in child order, which is the order the actions were passed to
		// ControlsPage.
		return page.GetComponentsInChildren<GUIKeyMappingRow>(true)[index];
	}

	/// <summary>Clicks the row's binding and presses the key the page is listening for.</summary>
	private static void Remap(GUIKeyMappingRow row, KeyCode key)
	{
		// The click starts the page listening. The key is then pressed only to be captured, so the
		// read is a constant true.
		row.Button.onClick.Invoke();
		EngineLoop.Step(2);
		Press(key, () => true);
		EngineLoop.Step(3);
	}

	[Fact]
	public void AKeyRemappedOnTheControlsPageFiresItsActionAfterSavingAndReloading()
	{
		try
		{
			using var errors = new LoggedErrors();
			Launch(true);
			// Before the remap, P opens photo mode, W moves forward and O does nothing.
			Assert.True(Press(KeyCode.P, () => Game.Input.Photomode.GetButtonDown()));
			Assert.True(Press(KeyCode.W, () => Game.Input.MoveVertical.GetAxis() > 0f));
			Assert.False(Press(KeyCode.O, () => Game.Input.Photomode.GetButton()));

			GUIInputSettings page = ControlsPage("Photomode");
			Assert.Equal("P", Row(page, 0).Button.Text.text);
			Remap(Row(page, 0), KeyCode.O);
			Assert.Equal("O", Row(page, 0).Button.Text.text);
			Assert.True(Press(KeyCode.O, () => Game.Input.Photomode.GetButtonDown()));
			Assert.False(Press(KeyCode.P, () => Game.Input.Photomode.GetButton()));

			// Without deleting the preferences, only the stored remap can make O work after the
			// relaunch.
			Launch(false);
			Assert.True(Press(KeyCode.O, () => Game.Input.Photomode.GetButtonDown()));
			Assert.False(Press(KeyCode.P, () => Game.Input.Photomode.GetButton()));
			Assert.Equal("O", Row(ControlsPage("Photomode"), 0).Button.Text.text);
			Assert.Empty(errors.All);
		}
		finally
		{
			Launch(true);
		}
	}

	[Fact]
	public void RemappingOntoAKeyOfAnotherActionReportsTheConflictAndYesMovesTheKey()
	{
		try
		{
			using var errors = new LoggedErrors();
			Launch(true);
			GUIInputSettings page = ControlsPage("Photomode", "Special Action");
			// F already belongs to Special Action, so mapping it onto Photomode opens the conflict
			// popup. Yes moves F and leaves Special Action with an empty binding.
			Remap(Row(page, 0), KeyCode.F);
			GUIPopup popup = Get<GUIPopup>(page, "conflictPopup");
			Assert.True(popup.IsActive);

			Get<TextButton>(popup, "btnAccept").onClick.Invoke();
			EngineLoop.Step(3);
			Assert.Equal("F", Row(page, 0).Button.Text.text);
			Assert.Equal("", Row(page, 1).Button.Text.text);
			Assert.True(Press(KeyCode.F, () => Game.Input.Photomode.GetButton() && !Game.Input.SpecialAction.GetButton()));

			// A key that only the other layout's map uses is added without asking.
			Remap(Row(page, 1), KeyCode.Z);
			Assert.Equal("Z", Row(page, 1).Button.Text.text);
			Assert.True(Press(KeyCode.Z, () => Game.Input.SpecialAction.GetButton()));
			Assert.Empty(errors.All);
		}
		finally
		{
			Launch(true);
		}
	}

	[Fact]
	public void PickingAzertyOnTheControlsPageMovesForwardOnZ()
	{
		try
		{
			using var errors = new LoggedErrors();
			Launch(true);
			GUIInputSettings page = ControlsPage("Vertical Movement");
			// Index 1 picks AZERTY. Z must move forward, W must stop moving, and Q must move left
			// without switching UI tabs.
			Get<Dropdown>(page, "layoutDropdown").value = 1;
			EngineLoop.Step();
			Assert.True(Press(KeyCode.Z, () => Game.Input.MoveVertical.GetAxisRaw() == 1f));
			Assert.True(Press(KeyCode.W, () => Game.Input.MoveVertical.GetAxisRaw() == 0f));
			Assert.True(Press(KeyCode.Q, () => Game.Input.UITabs.GetAxisRaw() == 0f && Game.Input.MoveHorizontal.GetAxisRaw() == -1f));
			Assert.Empty(errors.All);
		}
		finally
		{
			Launch(true);
		}
	}

	[Fact]
	public void APadPluggedInGetsItsDefaultMapsOnFirstUseAndUnpluggingItEmptiesTheControlsPage()
	{
		try
		{
			using var errors = new LoggedErrors();
			Launch(true);
			GUIInputSettings page = ControlsPage("Left Click");
			// With no pad connected, the joystick tab shows the no-joystick notice.
			page.OnControllerSelected((int)ControllerType.Joystick);
			Assert.True(Get<GameObject>(page, "noJoystickInfo").activeSelf);

			Joystick pad = ReInput.ConnectJoystick("Sony DualShock 4", new Guid(Game.Input.DualShockJoystickGUID));
			Assert.False(Get<GameObject>(page, "noJoystickInfo").activeSelf);
			Assert.True(Press(KeyCode.JoystickButton6, () => Game.Input.JoystickControl && Game.Input.UICancel3.GetButton()));
			Assert.Equal(InputLibrary.DualShockController, Game.Input.GetInputLibrary());
			EngineLoop.Step();
			Assert.True(Press(KeyCode.JoystickButton0, () => Game.Input.LeftClick.GetButtonDown()));
			// Switching away and back rebuilds the rows from the pad's maps, so Left Click shows
			// the pad's A button.
			page.OnControllerSelected((int)ControllerType.Keyboard);
			page.OnControllerSelected((int)ControllerType.Joystick);
			Assert.Equal("A", Row(page, 0).Button.Text.text);

			// Unplugging the pad empties the row again, and pad button 0 no longer clicks.
			ReInput.DisconnectJoystick(pad);
			Assert.True(Get<GameObject>(page, "noJoystickInfo").activeSelf);
			Assert.Equal("", Row(page, 0).Button.Text.text);
			Assert.False(Press(KeyCode.JoystickButton0, () => Game.Input.LeftClick.GetButton()));
			Assert.Empty(errors.All);
		}
		finally
		{
			Launch(true);
		}
	}

	[Fact]
	public void TheButtonIconsAreLookedUpByDeviceOnceLoaded()
	{
		// Each icon entry has a Type and a Text. By the assertions below, Type 0 is read as
		// keyboard and mouse and Type 1 as the Xbox One pad.
		string json = "{\"iconsCollection\":[{\"ID\":\"Space\",\"Dictionary\":{\"icons\":[{\"Type\":0,\"Text\":\"Key_Space\"},{\"Type\":1,\"Text\":\"XOne_A\"}]}}]}";

		var icons = JsonUtility.FromJson<InputIconCollectionDictionary>(json);

		Assert.Equal("Key_Space", icons["Space"][InputLibrary.KeyboardAndMouse]);
		Assert.Equal("XOne_A", icons["Space"][InputLibrary.XOneController]);
	}
}
