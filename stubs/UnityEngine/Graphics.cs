// Plain stand-in for the Unity engine (no rendering): textures that know their size, the
// Resources folder read from src/Resources, sound sources, an offline WWW, and drawing
// calls that only record what was drawn in the current frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat { ARGB32 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	// Holds its size only; no pixels.
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

		// Takes the size from a PNG header; false for anything else.
		public bool LoadImage(byte[] data)
		{
			byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(sig)) return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}
		// There are no pixels to copy or upload.
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text => Encoding.UTF8.GetString(bytes);
	}

	public class AudioClip : Object { }

	// Plays nothing; Played lists the clip names started, oldest first.
	public class AudioSource : Behaviour
	{
		public static readonly List<string> Played = new List<string>();
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }

		public void Play()
		{
			Played.Add(clip?.name);
			isPlaying = true;
		}
		public void Stop() { isPlaying = false; }
	}

	// Reads the data folder: UNITY_RESOURCES, else the first src/Resources found walking up
	// from the program's folder, then from the working folder. Paths are given without
	// extension, as in Unity.
	public static class Resources
	{
		static string root;
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string[] images = { ".png", ".jpg", ".jpeg" }, sounds = { ".wav", ".ogg", ".mp3" };

		public static string Root
		{
			get => root ??= FindRoot();
			set => root = value;
		}
		static string FindRoot()
		{
			string env = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
			if (!string.IsNullOrEmpty(env)) return env;
			foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
			{
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					string p = Path.Combine(d.FullName, "src", "Resources");
					if (Directory.Exists(p)) return p;
				}
			}
			return null;
		}

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		static Object Load(string path, Type type)
		{
			string key = type.Name + ":" + path;
			if (cache.TryGetValue(key, out Object hit)) return hit;
			string file = Find(path, type);
			if (file == null) return null;
			string ext = Path.GetExtension(file).ToLowerInvariant();
			Object obj;
			if (type == typeof(GameObject))
				obj = new GameObject(path) { active = false };
			else if (images.Contains(ext))
			{
				Texture2D tex = new Texture2D(0, 0) { name = path };
				tex.LoadImage(File.ReadAllBytes(file));
				obj = tex;
			}
			else if (sounds.Contains(ext))
				obj = new AudioClip { name = path };
			else
				obj = new TextAsset { name = path, bytes = File.ReadAllBytes(file) };
			cache[key] = obj;
			return obj;
		}

		// Directory and file names match ignoring case; an exact name beats a name without its
		// extension. Textures need an image file, clips a sound file, text assets neither.
		static string Find(string path, Type type)
		{
			string dir = Root;
			if (dir == null) return null;
			string[] parts = path.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < parts.Length - 1 && dir != null; i++)
				dir = Directory.GetDirectories(dir).FirstOrDefault(d => Same(Path.GetFileName(d), parts[i]));
			if (dir == null || parts.Length == 0) return null;
			string last = parts[parts.Length - 1];
			IEnumerable<string> files = Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).Where(f =>
			{
				string ext = Path.GetExtension(f).ToLowerInvariant();
				return type == typeof(Texture2D) || type == typeof(Texture) ? images.Contains(ext)
					: type == typeof(AudioClip) ? sounds.Contains(ext)
					: type == typeof(TextAsset) ? !images.Contains(ext) && !sounds.Contains(ext)
					: true;
			});
			return files.FirstOrDefault(f => Same(Path.GetFileName(f), last))
				?? files.FirstOrDefault(f => Same(Path.GetFileNameWithoutExtension(f), last));
		}
		static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

		public static void UnloadAsset(Object asset)
		{
			foreach (string k in cache.Where(e => ReferenceEquals(e.Value, asset)).Select(e => e.Key).ToList())
				cache.Remove(k);
		}
		public static AsyncOperation UnloadUnusedAssets()
		{
			cache.Clear();
			return new AsyncOperation { isDone = true };
		}
	}

	// There is no network: every request is done at once and fails with "offline".
	public class WWW : IDisposable
	{
		public WWW(string url) { this.url = url; }
		public string url { get; }
		public bool isDone => true;
		public string error => "offline";
		public byte[] bytes => new byte[0];
		public float progress => 1f;
		public static string EscapeURL(string s) => Uri.EscapeDataString(s);
		// Nothing is held.
		public void Dispose() { }
	}

	// What the current frame drew: texts and images with their screen rects (pixels, origin
	// top left). The player clears it at the start of each frame.
	public static class FrameRecord
	{
		public sealed record Entry(string Kind, string Name, Rect Rect, Rect Source, Color Color);
		public static readonly List<Entry> Entries = new List<Entry>();
		public static IEnumerable<Entry> Texts => Entries.Where(e => e.Kind == "text");
		public static IEnumerable<Entry> Images => Entries.Where(e => e.Kind == "image");
		public static void Clear() { Entries.Clear(); }
		internal static void Add(string kind, string name, Rect rect, Rect source, Color color)
		{
			Entries.Add(new Entry(kind, name, rect, source, color));
		}
	}

	public static class Graphics
	{
		public static void DrawTexture(Rect screenRect, Texture texture)
		{
			FrameRecord.Add("image", texture.name, screenRect, new Rect(0, 0, 1, 1), Color.white);
		}
		// sourceRect is in 0..1 texture coordinates; the borders are not used.
		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Color color, Material mat = null)
		{
			FrameRecord.Add("image", texture.name, screenRect, sourceRect, color);
		}
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static void Label(Rect position, string text)
		{
			FrameRecord.Add("text", text, position, new Rect(0, 0, 1, 1), color);
		}
		public static void DrawTexture(Rect position, Texture image)
		{
			FrameRecord.Add("image", image.name, position, new Rect(0, 0, 1, 1), color);
		}
	}
}
