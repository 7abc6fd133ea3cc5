// The start: does what Unity's player does for the game - registers its scenes, loads scene 0 and runs the player loop
// until the game quits, or for at most the number of frames given on the command line.
using System;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
		Scenes.Register();
		Engine.LoadScene(0);
		Engine.Run(frames);
		Console.WriteLine(Engine.HasQuit ? "The game quit." : "Stopped after " + frames + " frames.");
		Environment.Exit(0); // the player's process ends here, with the game's own threads
	}
}
