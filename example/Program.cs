using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The start: does the engine's part and no more. It starts the engine stand-in's player loop on the
/// game's assembly, which calls the [RuntimeInitializeOnLoadMethod] methods as Unity does, then steps
/// frames until Initialization.GameInitializer reports the game initialized.
/// </summary>
public static class Program
{
	public const int MaxFrames = 3600;

	public static int Main()
	{
		Assembly game = Assembly.Load("Assembly-CSharp");
		PropertyInfo initialized = game.GetType("Initialization.GameInitializer")?.GetProperty("Initialized", BindingFlags.Public | BindingFlags.Static);
		if (initialized == null)
		{
			Console.Error.WriteLine("Initialization.GameInitializer is not in the game's build.");
			return 1;
		}
		// Unity reloads static state with each play session; here it outlives EngineLoop.Reset, so a
		// start after an earlier one in the same process must not take that one's flag for its own.
		initialized.SetValue(null, false);
		EngineLoop.Start(game);
		if (!EngineLoop.StepUntil(() => (bool)initialized.GetValue(null), MaxFrames))
		{
			Console.Error.WriteLine("The game was not initialized within " + MaxFrames + " frames.");
			return 1;
		}
		return 0;
	}
}
