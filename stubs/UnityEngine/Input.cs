// Plain stand-in for the Unity engine (no rendering): keyboard, pad and touch input, as set
// by the player once a frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None,
		Backspace, Tab, Return, Escape, Space,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift, LeftShift, Menu,
		JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
		JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19,
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), prevHeld = new HashSet<KeyCode>();
		static HashSet<string> buttons = new HashSet<string>(), prevButtons = new HashSet<string>();
		// GetAxisRaw reads these; 0 when absent.
		public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
		static bool touching, wasTouching;
		static Touch touch;

		// Once a frame: the keys (and pad buttons) held in this frame. Down and Up are the
		// changes from the previous frame.
		public static void SetFrame(IEnumerable<KeyCode> keys, IEnumerable<string> heldButtons = null)
		{
			prevHeld = held;
			held = new HashSet<KeyCode>(keys ?? new KeyCode[0]);
			prevButtons = buttons;
			buttons = new HashSet<string>(heldButtons ?? new string[0]);
		}

		// Once a frame: one finger, x and y in Unity screen pixels (origin bottom left).
		// Began on the first frame down, Stationary or Moved while held, Ended on the first
		// frame up. Mouse button 0 and mousePosition follow the finger.
		public static void SetTouch(bool down, float x, float y)
		{
			wasTouching = touching;
			touching = down;
			if (down)
			{
				Vector2 p = new Vector2(x, y);
				TouchPhase phase = !wasTouching ? TouchPhase.Began
					: p.x == touch.position.x && p.y == touch.position.y ? TouchPhase.Stationary : TouchPhase.Moved;
				touch = new Touch { fingerId = 0, position = p, phase = phase };
				mousePosition = new Vector3(x, y, 0);
			}
			else if (wasTouching)
				touch.phase = TouchPhase.Ended;
		}

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !prevHeld.Contains(key);
		public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && prevHeld.Contains(key);

		public static bool GetButton(string name) => buttons.Contains(name);
		public static bool GetButtonDown(string name) => buttons.Contains(name) && !prevButtons.Contains(name);
		public static bool GetButtonUp(string name) => !buttons.Contains(name) && prevButtons.Contains(name);
		public static float GetAxisRaw(string name) => Axes.TryGetValue(name, out float v) ? v : 0f;

		public static int touchCount => touching || wasTouching ? 1 : 0;
		public static Touch GetTouch(int index) => touch;

		public static Vector3 mousePosition { get; private set; }
		public static bool GetMouseButton(int button) => button == 0 && touching;
		public static string[] GetJoystickNames() => new string[0];
		public static bool GetMouseButtonDown(int button) => button == 0 && touching && !wasTouching;
		public static bool GetMouseButtonUp(int button) => button == 0 && !touching && wasTouching;

		internal static void Reset()
		{
			held = new HashSet<KeyCode>();
			prevHeld = new HashSet<KeyCode>();
			buttons = new HashSet<string>();
			prevButtons = new HashSet<string>();
			Axes.Clear();
			touching = wasTouching = false;
			touch = default;
			mousePosition = default;
		}
	}
}
