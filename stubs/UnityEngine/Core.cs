// Plain stand-in for the Unity engine (no rendering): objects, components, the scene
// hierarchy, coroutines, time and the application/platform calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }

		// Destroyed at once (Unity waits for the end of the frame).
		public static void Destroy(Object obj)
		{
			if (obj != null) obj.OnDestroy();
		}
		internal virtual void OnDestroy() { destroyed = true; }

		// A loaded model becomes a new live object in the scene.
		public static Object Instantiate(Object original)
		{
			return original is GameObject ? new GameObject(original.name + "(Clone)") : original;
		}

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => this == (o as Object);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name;
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> live = new List<GameObject>();
		readonly List<Component> components = new List<Component>();
		bool activeSelf_ = true;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			live.Add(this);
			AddComponent<Transform>();
		}

		public Transform transform => (Transform)components[0];
		public bool activeSelf => activeSelf_;
		public void SetActive(bool value) { activeSelf_ = value; }
		public bool active { get => activeSelf_; set => SetActive(value); }
		internal bool activeInHierarchy => activeSelf_ && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public Animation animation => GetComponent<Animation>() ?? AddComponent<Animation>();

		// Only active objects are found, as in Unity.
		public static GameObject Find(string name)
		{
			foreach (GameObject g in live)
				if (g.name == name && g.activeInHierarchy) return g;
			return null;
		}

		public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());
		public Component AddComponent(Type type) => Attach((Component)Activator.CreateInstance(type, true));
		Component Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
				if (c is T t) return t;
			return null;
		}
		// By class name, e.g. GetComponent("ParticleScript2").
		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (c.GetType().Name == type) return c;
			return null;
		}
		// This object and its active descendants.
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			Collect(this, found);
			return found.ToArray();
		}
		static void Collect<T>(GameObject g, List<T> found) where T : Component
		{
			foreach (Component c in g.components)
				if (c is T t) found.Add(t);
			foreach (Transform child in g.transform.children)
				if (child.gameObject.activeSelf) Collect(child.gameObject, found);
		}

		internal void Remove(Component c) { components.Remove(c); }
		internal override void OnDestroy()
		{
			base.OnDestroy();
			live.Remove(this);
			foreach (Transform child in transform.children.ToArray()) child.gameObject.OnDestroy();
			foreach (Component c in components) c.destroyed = true;
			transform.SetParent(null);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public Camera camera => gameObject.GetComponent<Camera>();
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		internal override void OnDestroy()
		{
			base.OnDestroy();
			gameObject.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	// Coroutines run one step a frame when the player calls RunCoroutines.
	public class MonoBehaviour : Behaviour
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		// Runs up to the first yield at once, as Unity does.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(this, routine);
			if (c.Step()) running.Add(c);
			return c;
		}

		public static void RunCoroutines()
		{
			foreach (Coroutine c in running.ToArray())
				if (c.owner.destroyed || !c.Step())
				{
					c.done = true;
					running.Remove(c);
				}
		}
		internal static void ResetCoroutines() { running.Clear(); }
	}

	public sealed class Coroutine
	{
		internal readonly MonoBehaviour owner;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		// Advances to the next yield; false once the routine has ended. A yielded
		// IEnumerator runs inside this one; a WWW or Coroutine is waited for.
		internal bool Step()
		{
			while (stack.Count > 0)
			{
				if (waitFor is WWW w && !w.isDone) return true;
				if (waitFor is Coroutine c && !c.done) return true;
				waitFor = null;
				IEnumerator top = stack.Peek();
				if (!top.MoveNext())
				{
					stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator inner)
				{
					stack.Push(inner);
					continue;
				}
				waitFor = y;
				return true;
			}
			done = true;
			return false;
		}
	}

	public class Transform : Component
	{
		Transform parent_;
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent { get => parent_; set => SetParent(value); }
		public void SetParent(Transform p)
		{
			parent_?.children.Remove(this);
			parent_ = p;
			p?.children.Add(this);
		}

		// World position is the parents' positions added up (rotation and scale not applied).
		public Vector3 localPosition { get; set; }
		public Vector3 position
		{
			get => parent_ == null ? localPosition : parent_.position + localPosition;
			set => localPosition = parent_ == null ? value : value - parent_.position;
		}
		public Quaternion rotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
	}

	public class Camera : Behaviour
	{
		public float pixelWidth { get; set; } = 960;
		public float pixelHeight { get; set; } = 640;
		public float orthographicSize { get; set; }
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public bool useOcclusionCulling { get; set; } = true;

		// The first active object that has a camera.
		public static Camera main
		{
			get
			{
				foreach (GameObject g in GameObject.live)
					if (g.activeInHierarchy && g.GetComponent<Camera>() is Camera c) return c;
				return null;
			}
		}
	}

	public enum LightShadows { None, Hard, Soft }

	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
		public LightShadows shadows { get; set; }
	}

	public class AnimationState
	{
		public string name { get; internal set; }
		public int layer { get; set; }
	}

	// Keeps which clip is playing; no motion.
	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		string playing;
		public bool playAutomatically { get; set; } = true;

		public AnimationState this[string name]
		{
			get
			{
				if (!states.TryGetValue(name, out AnimationState s))
					states[name] = s = new AnimationState { name = name };
				return s;
			}
		}
		public bool Play(string name)
		{
			playing = this[name].name;
			return true;
		}
		public void Stop(string name)
		{
			if (playing == name) playing = null;
		}
	}

	public class Material : Object
	{
		public Vector2 mainTextureOffset { get; set; }
		public Vector2 mainTextureScale { get; set; } = new Vector2(1, 1);
		public Texture mainTexture { get; set; }
	}

	public static class SystemInfo
	{
		public static bool supportsShadows => false;
	}

	public class Renderer : Component
	{
		public Material[] materials { get; set; } = new Material[0];
	}

	public sealed class AsyncOperation
	{
		public bool isDone { get; internal set; }
	}

	// Time moves only when the player advances it, by whole frames.
	public static class Time
	{
		public static float time { get; private set; }
		// Follows the frame clock too, so runs repeat exactly.
		public static float realtimeSinceStartup { get; private set; }

		public static void Advance(float dt)
		{
			time += dt;
			realtimeSinceStartup += dt;
		}
		internal static void Reset() { time = realtimeSinceStartup = 0; }
	}

	public enum RuntimePlatform { OSXEditor, WindowsPlayer, WindowsWebPlayer, WindowsEditor, Android }

	public static class Application
	{
		public static readonly List<string> OpenedURLs = new List<string>();
		public static bool QuitRequested { get; private set; }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
		// The player may set what the device's network reports; a new start is on a local network.
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static void OpenURL(string url) { OpenedURLs.Add(url); Console.Error.WriteLine("open url: " + url); }
		public static void Quit() { QuitRequested = true; }
		internal static void Reset()
		{
			OpenedURLs.Clear();
			QuitRequested = false;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	public static class Handheld
	{
		public static readonly List<string> Movies = new List<string>();
		public static int Vibrations;

		// Nothing is shown; the movie counts as played.
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Movies.Add(path);
			Console.Error.WriteLine("movie: " + path);
			return true;
		}
		public static void Vibrate() { Vibrations++; Console.Error.WriteLine("vibrate"); }
	}

	// Named by `using Random = UnityEngine.Random;`; nothing is called on it.
	public static class Random { }

	// Clears every static record of the stand-in so a new run starts from nothing.
	public static class Engine
	{
		public static void Reset()
		{
			foreach (GameObject g in GameObject.live.ToArray()) Object.Destroy(g);
			MonoBehaviour.ResetCoroutines();
			Time.Reset();
			Input.Reset();
			Application.Reset();
			Handheld.Movies.Clear();
			Handheld.Vibrations = 0;
			AudioSource.Played.Clear();
			FrameRecord.Clear();
			GUI.color = Color.white;
			Resources.UnloadUnusedAssets();
		}
	}
}

namespace UnityEngine.SceneManagement
{
	// Named by a using alias only.
	public static class SceneManager { }
}
