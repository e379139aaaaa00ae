// Stands in for the Unity player: builds the scene the game expects, calls the game's
// messages in Unity's order once a frame, and feeds it input typed on standard input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityPlayer
{
	public class Player
	{
		public const float FrameTime = 1f / 30f;
		public Camera Camera { get; private set; }
		public MonoBehaviour Game { get; private set; }
		public readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
		public int Frames { get; private set; }
		bool touching;
		float touchX, touchY;

		// Clears the stand-in, makes the scene objects and the game, then Awake, OnEnable, Start.
		// The game sits on the camera's object: it reads its own `camera`.
		public void Start()
		{
			Engine.Reset();
			Camera = new GameObject("Main Camera").AddComponent<Camera>();
			Camera.pixelWidth = 960;
			Camera.pixelHeight = 640;
			new GameObject("Directional light").AddComponent<Light>();
			new GameObject("Particle2");
			Type type = FindGame();
			if (type == null)
			{
				Console.WriteLine("no game is loaded");
				return;
			}
			Game = (MonoBehaviour)Camera.gameObject.AddComponent(type);
			Send("Awake");
			Send("OnEnable");
			Send("Start");
		}

		static Type FindGame()
		{
			try { Assembly.Load("GameSystem"); } catch (IOException) { }
			return AppDomain.CurrentDomain.GetAssemblies()
				.Select(a => a.GetType("gameSystem", false))
				.FirstOrDefault(t => t != null && typeof(MonoBehaviour).IsAssignableFrom(t));
		}

		// Calls a message if the game defines it; a returned IEnumerator runs as a coroutine.
		// As in Unity, an exception is reported and the frame goes on.
		public void Send(string message)
		{
			MethodInfo m = Game?.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (m == null) return;
			try
			{
				if (m.Invoke(Game, null) is IEnumerator routine) Game.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Console.Error.WriteLine(message + ": " + e.InnerException);
			}
		}

		// One frame with the keys in Held and the finger state set by Touch/Release.
		public void Frame()
		{
			Time.Advance(FrameTime);
			Input.SetFrame(Held);
			Input.SetTouch(touching, touchX, Camera.pixelHeight - touchY);
			FrameRecord.Clear();
			Send("Update");
			MonoBehaviour.RunCoroutines();
			Send("LateUpdate");
			Send("OnGUI");
			Send("OnPostRender");
			Frames++;
		}

		public void Wait(int frames)
		{
			for (int i = 0; i < frames && !Application.QuitRequested; i++) Frame();
		}
		// Holds a key for some frames, then one frame released.
		public void Key(KeyCode key, int frames = 1)
		{
			Held.Add(key);
			Wait(frames);
			Held.Remove(key);
			Wait(1);
		}
		// Touches at x,y (screen pixels, origin top left) for some frames, then one frame released.
		public void Touch(float x, float y, int frames = 1)
		{
			touching = true;
			touchX = x;
			touchY = y;
			Wait(frames);
			touching = false;
			Wait(1);
		}

		// The program is paused for some seconds: no frames run, and what the keys did meanwhile
		// is not seen as presses or releases when it resumes.
		public void Pause(float seconds)
		{
			MethodInfo m = Game?.GetType().GetMethod("OnApplicationPause", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			m?.Invoke(Game, new object[] { true });
			Time.Advance(seconds);
			Input.SetFrame(Held);
			Input.SetFrame(Held);
			m?.Invoke(Game, new object[] { false });
		}

		// What the last frame drew: texts, then images.
		public List<string> Screen()
		{
			List<string> lines = new List<string>();
			foreach (FrameRecord.Entry e in FrameRecord.Texts)
				lines.Add($"text {N(e.Rect.x)},{N(e.Rect.y)} \"{e.Name}\"");
			foreach (FrameRecord.Entry e in FrameRecord.Images)
				lines.Add($"image {N(e.Rect.x)},{N(e.Rect.y)} {N(e.Rect.width)}x{N(e.Rect.height)} {e.Name}");
			return lines;
		}
		static string N(float f) => f.ToString(CultureInfo.InvariantCulture);

		// One command line; false if it is not understood.
		public bool Command(string line, TextWriter output)
		{
			string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) return true;
			int Arg(int i, int def) => w.Length > i ? int.Parse(w[i], CultureInfo.InvariantCulture) : def;
			try
			{
				switch (w[0])
				{
					case "key": Key(Enum.Parse<KeyCode>(w[1], true), Arg(2, 1)); return true;
					case "touch": Touch(Arg(1, 0), Arg(2, 0), Arg(3, 1)); return true;
					case "wait": Wait(Arg(1, 1)); return true;
					case "pause": Pause(float.Parse(w[1], CultureInfo.InvariantCulture)); return true;
					case "screen": foreach (string s in Screen()) output.WriteLine(s); return true;
				}
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) { }
			Console.Error.WriteLine("bad command: " + line);
			return false;
		}

		// Runs commands until the input ends or the game quits, then OnApplicationQuit.
		public void Run(TextReader input, TextWriter output)
		{
			string line;
			while (!Application.QuitRequested && (line = input.ReadLine()) != null) Command(line, output);
			Send("OnApplicationQuit");
		}
	}

	public static class Program
	{
		public static int Main()
		{
			Player player = new Player();
			player.Start();
			player.Run(Console.In, Console.Out);
			return 0;
		}
	}
}
