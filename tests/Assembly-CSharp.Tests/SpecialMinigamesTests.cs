/*
 * Saves sixteen darts players scoring 10 to 160 into Game.dat in a fresh persistent folder, then
 * wakes a PlayersInfo board. The board must list fifteen lines, highest first, so p1 with 10 is
 * dropped. DartsGameMenager.score must hold the loaded list with 160 at the top.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BELLATIX;
using TMPro;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SpecialMinigamesTests
{
	[Fact]
	public void DartsBoardShowsTheFifteenBestSavedPlayersHighestFirst()
	{
		EngineLoop.Reset();
		string folder = Path.Combine(TestDataFolder.Home, "tx-special-" + Guid.NewGuid().ToString("N"));
		Application.SetPersistentDataPath(folder);
		try
		{
			var saved = new DartsScoreSave { list = new List<Person>() };
			for (int i = 1; i <= 16; i++)
			{
				saved.list.Add(new Person { nick = "p" + i, name = "N", surname = "S", number = i, email = "e", score = i * 10 });
			}
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "Game.dat"), JsonUtility.ToJson(saved));
			var board = new GameObject("Board");
			// The board stays inactive until its text field is set, so the component's start-up
			// already has it.
			board.SetActive(false);
			var info = board.AddComponent<PlayersInfo>();
			info.text = new GameObject("Text").AddComponent<TextMeshProUGUI>();

			board.SetActive(true);

			string[] lines = info.text.text.TrimEnd('\n').Split('\n');
			Assert.Equal(15, lines.Length);
			Assert.Equal("p16 N S 16 e 160", lines[0]);
			Assert.Equal("p2 N S 2 e 20", lines[14]);
			Assert.Equal(160, DartsGameMenager.score.list[0].score);
		}
		finally
		{
			Application.SetPersistentDataPath(null);
			Directory.Delete(folder, true);
		}
	}
}
