// The host: does the Unity engine's part. It builds the scene (a GameObject "Main" holding
// main.Main), then reads commands from the script file given as argument, or from standard
// input, one a line:
//   frames N             run N frames (as fast as they go)
//   wait MS              run frames at the game's frame rate for MS milliseconds of real time (the
//                        game's own threads and the time a new screen ignores input run on real time)
//   tap X Y              touch down and up at game point X,Y
//   drag X1 Y1 X2 Y2     touch down at X1,Y1, move to X2,Y2, up
//   key NAME             press and release a key (BACK, MENU, ENTER, UP, DOWN, LEFT, RIGHT or a KeyCode name)
//   type TEXT            answer an open text-entry panel with TEXT
//   screen               print what the last frame drew
//   quit                 end the game
// Options: --save DIR (default ./save) is the save folder (Application.persistentDataPath).
// The screen is the game's size (Screen.width x Screen.height), so a game point is a screen point.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace host
{
	public static class Program
	{
		// Frames a drag takes from its first point to its last.
		private const int DRAG_STEPS = 5;

		private static readonly Dictionary<string, KeyCode> KEY_NAMES = new Dictionary<string, KeyCode>(StringComparer.OrdinalIgnoreCase)
		{
			{ "BACK", KeyCode.Escape },
			{ "MENU", KeyCode.Menu },
			{ "ENTER", KeyCode.Return },
			{ "SELECT", KeyCode.Return },
			{ "UP", KeyCode.UpArrow },
			{ "DOWN", KeyCode.DownArrow },
			{ "LEFT", KeyCode.LeftArrow },
			{ "RIGHT", KeyCode.RightArrow },
		};

		private static int frame_;

		public static int Main(string[] args)
		{
			string script = null;
			string save = "save";
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--save" && i + 1 < args.Length)
				{
					save = args[++i];
				}
				else
				{
					script = args[i];
				}
			}
			Application.persistentDataPath = save;
			GameServer.Server.Start(Path.Combine(save, "server.json"));

			new GameObject("Main").AddComponent<main.Main>();

			TextReader input = script != null ? new StreamReader(script) : Console.In;
			string line;
			while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
				{
					continue;
				}
				if (!Run(line))
				{
					Console.Error.WriteLine("unknown command: " + line);
				}
			}
			Engine.Quit();
			return 0;
		}

		/// <summary>
		/// Carries out one command line; false if it is no command.
		/// </summary>
		private static bool Run(string line)
		{
			string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			switch (w[0])
			{
				case "frames":
					if (w.Length != 2)
					{
						return false;
					}
					Frames(int.Parse(w[1], CultureInfo.InvariantCulture));
					return true;
				case "wait":
					if (w.Length != 2)
					{
						return false;
					}
					Wait(int.Parse(w[1], CultureInfo.InvariantCulture));
					return true;
				case "tap":
					if (w.Length != 3)
					{
						return false;
					}
					Touch(TouchPhase.Began, w[1], w[2]);
					Touch(TouchPhase.Ended, w[1], w[2]);
					return true;
				case "drag":
					if (w.Length != 5)
					{
						return false;
					}
					Drag(Num(w[1]), Num(w[2]), Num(w[3]), Num(w[4]));
					return true;
				case "key":
					if (w.Length != 2)
					{
						return false;
					}
					KeyCode key;
					if (!KEY_NAMES.TryGetValue(w[1], out key) && !Enum.TryParse(w[1], true, out key))
					{
						return false;
					}
					Input.SetKey(key, true);
					Frames(1);
					Input.SetKey(key, false);
					Frames(1);
					return true;
				case "type":
					// Text entry: the open text-entry panel (the native plug-in's stand-in) takes
					// the text as if its OK button was pressed.
					if (!bririlin.unity.native.BririlinPlugin.IsFepPanelOpen())
					{
						Console.Error.WriteLine("type: no text-entry panel is open");
					}
					bririlin.unity.native.BririlinPlugin.FinishFepPanel(line.Length > 5 ? line.Substring(5) : "", true);
					Frames(1);
					return true;
				case "screen":
					Console.WriteLine("# frame " + frame_);
					foreach (string drawn in Frame.Last)
					{
						Console.WriteLine(drawn);
					}
					return true;
				case "quit":
					Application.Quit();
					return true;
			}
			return false;
		}

		private static float Num(string s)
		{
			return float.Parse(s, CultureInfo.InvariantCulture);
		}

		// Game point x,y (from the top) to the engine's screen point (from the bottom), then a frame.
		private static void Touch(TouchPhase phase, string x, string y)
		{
			Touch(phase, Num(x), Num(y));
		}

		private static void Touch(TouchPhase phase, float x, float y)
		{
			Input.SetTouch(phase, x, Screen.height - y);
			Frames(1);
		}

		private static void Drag(float x1, float y1, float x2, float y2)
		{
			Touch(TouchPhase.Began, x1, y1);
			for (int i = 1; i <= DRAG_STEPS; i++)
			{
				Touch(TouchPhase.Moved, x1 + (x2 - x1) * i / DRAG_STEPS, y1 + (y2 - y1) * i / DRAG_STEPS);
			}
			Touch(TouchPhase.Ended, x2, y2);
		}

		private static void Frames(int n)
		{
			for (int i = 0; i < n && !Engine.QuitRequested; i++)
			{
				Engine.Frame();
				Frame.Next();
				frame_++;
			}
		}

		/// <summary>
		/// Runs frames at Application.targetFrameRate until ms milliseconds of real time have passed.
		/// </summary>
		private static void Wait(int ms)
		{
			System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
			int step = 1000 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
			while (watch.ElapsedMilliseconds < ms && !Engine.QuitRequested)
			{
				Frames(1);
				System.Threading.Thread.Sleep(step);
			}
		}
	}
}
