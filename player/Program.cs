// The start: does the engine's part for the game (see README).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Program
{
	const string Usage = "usage: player [--frames N] [--until SCENE] [--tap NAME@FRAME]... [--drag X,Y:X,Y:...@FRAME]...\n"
		+ "              [--key KEY@FRAME]... [--type NAME=TEXT@FRAME]... [--resume KEY=VALUE,...@FRAME]... [--data DIR] [--replies DIR]\n"
		+ "  --frames N         stop after N frames (default 3600)\n"
		+ "  --until SCENE      stop when the game leaves SCENE for the next scene\n"
		+ "  --tap NAME@FRAME   at that frame, tap the object of that name (repeatable): a path\n"
		+ "                     PARENT/NAME, NAME#N for the N-th of several (1 the first)\n"
		+ "  --drag X,Y:X,Y:...@FRAME  from that frame, drag a finger along cells of the battle's board\n"
		+ "                     (column X from the left, row Y from the bottom, from 0), two frames a cell\n"
		+ "  --key KEY@FRAME    at that frame, press the key (Escape: the back key)\n"
		+ "  --type NAME=TEXT@FRAME  at that frame, touch the input field NAME (its name or the end of its\n"
		+ "                     path), type TEXT on the keyboard and close it\n"
		+ "  --resume KEY=VALUE,...@FRAME  at that frame, the app goes to the background, the native side\n"
		+ "                     sets the PlayerPrefs keys (the URL scheme's: UrlSchemeQuery=sc=CODE&si=1)\n"
		+ "                     and the app comes back\n"
		+ "  --data DIR         the game's persistent data folder, its cache in DIR/cache (default under the\n"
		+ "                     home folder)\n"
		+ "  --replies DIR      reply files that answer in place of the server's own (e.g. returning: a\n"
		+ "                     player past the tutorial); repeatable, a later folder's files over an earlier's";

	public static int Main(string[] args)
	{
		int frames = 3600;
		string until = null, data = null;
		var replies = new List<string>();
		var taps = new List<KeyValuePair<int, string>>();
		var input = new HostInput();
		try
		{
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
				case "--frames": frames = int.Parse(args[++i]); break;
				case "--until": until = args[++i]; break;
				case "--data": data = args[++i]; break;
				case "--replies": replies.Add(args[++i]); break;
				case "--tap":
					string[] tap = args[++i].Split('@');
					taps.Add(new KeyValuePair<int, string>(int.Parse(tap[1]), tap[0]));
					break;
				case "--drag":
				case "--key":
				case "--type":
				case "--resume":
					input.Add(args[i], args[++i]);
					break;
				default: throw new FormatException(args[i]);
				}
			}
		}
		catch (Exception)
		{
			Console.Error.WriteLine(Usage);
			return 2;
		}

		var server = Scenes.Start(data);
		foreach (string dir in replies)
			Scenes.Overlay(server, dir);
		Console.WriteLine("server: " + server.Url);
		bool left = false, reached = false;
		EngineHost.SceneLoadRequested += scene =>
		{
			left |= reached;
			reached |= scene == until;
		};
		for (int frame = 0; frame < frames && !left && !EngineHost.QuitRequested; frame++)
		{
			foreach (var tap in taps)
				if (tap.Key == frame)
				{
					Console.WriteLine("tap: " + tap.Value);
					if (!Scenes.Tap(tap.Value))
						Console.WriteLine("tap: no object named " + tap.Value);
				}
			input.Step(frame);
			EngineHost.Frame();
		}
		server.Stop();
		return 0;
	}
}
