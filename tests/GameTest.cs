using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in keeps its state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty engine and its own data folder.
public abstract class GameTest : IDisposable
{
	protected readonly string data_path = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", data_path);
		Engine.Reset();
		UnityEngine.Random.InitState(1);
	}

	public void Dispose()
	{
		Engine.Reset();
		if(Directory.Exists(data_path)) Directory.Delete(data_path, true);
	}

	protected static int seconds(float s) { return (int)Math.Round(s / Engine.frame_time); }
}
