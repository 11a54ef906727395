// The start: does the engine's part for the game (see README).
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		Console.WriteLine("player: the scenes are not joined yet");
		return 0;
	}
}
