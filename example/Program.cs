// The start: does what the engine's player would do, then runs frames.
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.scene_intro();
		Engine.Run(50);
		return 0;
	}
}
