// The host's input from the player's options, each at a frame: a finger dragged along cells of the
// board, a key, text typed into an input field, the app paused and resumed (see README).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class HostInput
{
	// What the host does at each frame, in the order the options give it.
	readonly List<KeyValuePair<int, Action>> steps = new List<KeyValuePair<int, Action>>();

	// An option and its value, WHAT@FRAME: --drag X,Y:X,Y:...@FRAME, --key KEY@FRAME,
	// --type NAME=TEXT@FRAME, --resume KEY=VALUE,...@FRAME.
	public void Add(string option, string value)
	{
		int at = value.LastIndexOf('@');
		int frame = int.Parse(value.Substring(at + 1));
		string what = value.Substring(0, at);
		switch (option)
		{
		case "--drag": Drag(frame, what); break;
		case "--key":
			var key = (KeyCode)Enum.Parse(typeof(KeyCode), what);
			At(frame, () => { Console.WriteLine("key: " + key); EngineHost.PressKey(key); });
			break;
		case "--type":
			string name = what.Substring(0, what.IndexOf('='));
			At(frame, () => Type(name, what.Substring(name.Length + 1)));
			break;
		case "--resume":
			// A comma not followed by KEY= stays in the value (param=18,5).
			var keys = Regex.Split(what, @",(?=\w+=)").Where(p => p.Length > 0)
				.Select(p => new KeyValuePair<string, string>(p.Substring(0, p.IndexOf('=')), p.Substring(p.IndexOf('=') + 1))).ToList();
			At(frame, () => Resume(what, keys));
			break;
		default: throw new FormatException(option);
		}
	}

	// Runs what is due at the frame, before the engine runs it.
	public void Step(int frame)
	{
		foreach (var step in steps.Where(s => s.Key == frame).ToList())
			step.Value();
	}

	void At(int frame, Action action)
	{
		steps.Add(new KeyValuePair<int, Action>(frame, action));
	}

	// The finger goes down on the first cell (column X from the left, row Y from the bottom), rests
	// two frames on each cell in turn, and lifts after the last; on its way to a diagonal
	// neighbour it crosses the corner the two cells share, the first of the two frames.
	void Drag(int frame, string path)
	{
		int[][] cells = path.Split(':').Select(c => c.Split(',').Select(int.Parse).ToArray()).ToArray();
		At(frame, () => Console.WriteLine("drag: " + path));
		for (int i = 0; i < cells.Length; i++)
		{
			int[] cell = cells[i], from = i > 0 && cells[i - 1][0] != cell[0] && cells[i - 1][1] != cell[1] ? cells[i - 1] : cell;
			At(frame + 2 * i, () => Press(from, cell));
			At(frame + 2 * i + 1, () => Press(cell, cell));
		}
		At(frame + 2 * cells.Length, () => EngineHost.SetMouseButton(0, false));
	}

	// The finger held halfway between the centres of two cells (the same cell: on its centre).
	static void Press(int[] a, int[] b)
	{
		GameFieldObject field = SingletonMonoBehaviour<GameFieldObject>.Instance;
		if (field == null)
		{
			Console.WriteLine("drag: no board");
			return;
		}
		Vector2 p = (field.get_block_pos(a[0], a[1]) + field.get_block_pos(b[0], b[1])) / 2;
		EngineHost.MousePosition = new Vector3(p.x, p.y, 0);
		EngineHost.SetMouseButton(0, true);
	}

	// A touch on the input field (its name, or the end of its path) opens the keyboard; the text
	// arrives in the field and the keyboard's done closes it.
	static void Type(string name, string text)
	{
		Console.WriteLine("type: " + name + "=" + text);
		InputObject field = UnityEngine.Object.FindObjectsOfType(typeof(InputObject)).Cast<InputObject>().FirstOrDefault(i => ("/" + Path(i.transform)).EndsWith("/" + name));
		if (field == null)
		{
			Console.WriteLine("type: no input field named " + name);
			return;
		}
		UICamera.Notify(field.gameObject, "OnClick", null);
		if (!field.IsShowKeyboard())
		{
			Console.WriteLine("type: " + name + " takes no text");
			return;
		}
		field.InputString = text;
		field.Close();
	}

	static string Path(Transform t)
	{
		return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
	}

	// The app goes to the background, the native side sets the URL scheme's keys, and the app comes
	// back.
	static void Resume(string what, List<KeyValuePair<string, string>> keys)
	{
		Console.WriteLine("resume: " + what);
		EngineHost.Pause(true);
		foreach (var key in keys)
			PlayerPrefs.SetString(key.Key, key.Value);
		EngineHost.Pause(false);
	}
}
