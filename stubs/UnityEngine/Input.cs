// Stand-in for UnityEngine's Input and KeyCode: keys and the mouse are set by the host program between frames.
using System.Collections.Generic;

namespace UnityEngine
{
	// Unity's own values, so a KeyCode name or number means the same key as in Unity.
	public enum KeyCode
	{
		None = 0,
		Return = 13,
		Escape = 27,
		Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		RightShift = 303, LeftShift = 304,
	}

	public static class Input
	{
		const int MouseButtons = 3;

		static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_pressed = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_released = new HashSet<KeyCode>();
		static readonly bool[] s_mouseHeld = new bool[MouseButtons];
		static readonly bool[] s_mousePressed = new bool[MouseButtons];
		static readonly bool[] s_mouseReleased = new bool[MouseButtons];

		static Input() { EngineHost.OnReset += Reset; }

		public static Vector3 mousePosition { get; private set; }

		public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_pressed.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_released.Contains(key); }

		public static bool GetMouseButton(int button) { return Valid(button) && s_mouseHeld[button]; }
		public static bool GetMouseButtonDown(int button) { return Valid(button) && s_mousePressed[button]; }
		public static bool GetMouseButtonUp(int button) { return Valid(button) && s_mouseReleased[button]; }

		// True in the frame after any key or mouse button went down.
		public static bool anyKeyDown
		{
			get
			{
				if (s_pressed.Count > 0) return true;
				foreach (bool b in s_mousePressed) if (b) return true;
				return false;
			}
		}

		// ---- host API: called between frames; a press or release is seen by the next frame ----

		public static void SetKey(KeyCode key, bool down)
		{
			if (down && s_held.Add(key)) s_pressed.Add(key);
			else if (!down && s_held.Remove(key)) s_released.Add(key);
		}

		// Moves the pointer to position (screen pixels) and sets the button (0 left, 1 right, 2 middle) down or up.
		public static void SetMouse(Vector3 position, int button, bool down)
		{
			mousePosition = position;
			if (!Valid(button) || s_mouseHeld[button] == down) return;
			s_mouseHeld[button] = down;
			if (down) s_mousePressed[button] = true;
			else s_mouseReleased[button] = true;
		}

		// The engine calls this at the end of every frame: presses and releases last one frame.
		internal static void EndFrame()
		{
			s_pressed.Clear();
			s_released.Clear();
			for (int i = 0; i < MouseButtons; i++) s_mousePressed[i] = s_mouseReleased[i] = false;
		}

		static void Reset()
		{
			s_held.Clear();
			EndFrame();
			for (int i = 0; i < MouseButtons; i++) s_mouseHeld[i] = false;
			mousePosition = Vector3.zero;
		}

		static bool Valid(int button) { return button >= 0 && button < MouseButtons; }
	}
}
