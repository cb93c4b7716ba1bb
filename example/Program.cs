using System;
using UnityEngine;

/// <summary>
/// Plays the engine's part at start-up: makes the first scene's objects, runs frames for a few seconds
/// and prints the log and the scenes loaded.
/// </summary>
public static class Program
{
	public static void Main()
	{
		EngineHost.BuildScene("Main", FirstScene.Build);
		EngineHost.RunSeconds(4f);
		Console.WriteLine("Scenes loaded: " + string.Join(", ", EngineHost.ScenesLoaded));
	}
}
