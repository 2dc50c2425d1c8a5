/*
 * Draws a text field when shown and runs typed commands on Return. Showing it unlocks and shows
 * the cursor; hiding it does the reverse. A command that finds its target closes the console.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

public class KitchenConsole : MonoBehaviour
{
	private List<string> history = new List<string>();

	private string input = "";

	private bool showGUI;

	private void Update()
	{
	}

	private void Show(bool show)
	{
		showGUI = show;
		Game.KitchenServices.KitchenInput.CursorLocked = !showGUI;
		Game.KitchenServices.KitchenInput.CursorVisible = showGUI;
	}

	private void OnGUI()
	{
		if (!showGUI)
		{
			return;
		}
		GUILayout.BeginHorizontal();
		input = GUILayout.TextField(input, GUILayout.Width(500f));
		// The offsets assume the text starts with "setactive ". Index 10 holds the flag, and the
		// name starts at index 12. For example, "setactive t Door" activates Door, and any flag
		// other than "t" deactivates the object.
		if (Event.current.keyCode == KeyCode.Return && Event.current.isKey && input.Contains("setactive ") && input.Length >= 13)
		{
			GameObject gameObject = Utils.FindInactive(input.Substring(12, input.Length - 12));
			bool activeState = input.Substring(10, 1) == "t";
			if ((bool)gameObject)
			{
				gameObject.SetActive(activeState);
				Show(show: false);
			}
		}
		if (Event.current.keyCode == KeyCode.Return && Event.current.isKey && input.Contains("send "))
		{
			// For example, "send Oven Reset" calls SendMessage("Reset") on the object named Oven.
			// Any extra words are ignored.
			string[] words = input.Split(' ');
			if (words.Length >= 3)
			{
				GameObject target = Utils.FindInactive(words[1]);
				if ((bool)target)
				{
					target.SendMessage(words[2]);
					Show(show: false);
				}
			}
		}
		GUILayout.EndHorizontal();
	}
}
