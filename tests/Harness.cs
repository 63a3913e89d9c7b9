/*
 * Console output is redirected into a buffer for the life of the harness, and the Player is
 * started on a scene with its own temporary data folder. Play returns only the text printed by the
 * commands it ran. Static helpers find objects by name. Dispose restores the console, fails the
 * test if the engine recorded any exception, resets the engine and deletes the folder. Parallel
 * test runs are disabled because the console and the game state are shared.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the Player on a scene with a fresh data folder and plays typed commands, keeping what it printed.</summary>
public class Harness : IDisposable
{
	readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;
	/// <summary>
	/// The "N" format gives a GUID without hyphens, so each harness gets a separate folder.
	/// </summary>
	public readonly string Data = Path.Combine(Path.GetTempPath(), "playertest-" + Guid.NewGuid().ToString("N"));
	public Player Player;

	public static string ShippedConfig { get { return Path.Combine(AppContext.BaseDirectory, "crosspromotion.xml"); } }

	public Harness()
	{
		Console.SetOut(output);
		Main.num_playthroughs = 0;
	}

	public Harness Start(string scene, string config = null)
	{
		Player = global::Player.Start(scene, config ?? ShippedConfig, Data);
		return this;
	}

	/// <summary>Runs the commands and returns what they printed.</summary>
	public string Play(params string[] commands)
	{
		// The buffer length is taken before the commands run, so Substring returns only the text
		// they added.
		int from = output.GetStringBuilder().Length;
		foreach (string c in commands) Player.Execute(c);
		return output.ToString().Substring(from);
	}

	public string Output { get { return output.ToString(); } }

	public static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	public static FlashMovieClip Clip(string name)
	{
		return Find<FlashMovieClip>(name);
	}

	public static string Label(string name)
	{
		return Clip(name).curPlayingSequenceName;
	}

	public static Vector3 Pos(string name)
	{
		return GameObject.Find(name).transform.position;
	}

	public void Dispose()
	{
		Console.SetOut(console);
		// This check runs when the using block ends, so an engine exception fails the test even if
		// all its asserts passed.
		Assert.Equal(0, EngineHost.Exceptions);
		EngineHost.Reset();
		if (Directory.Exists(Data)) Directory.Delete(Data, true);
	}
}
