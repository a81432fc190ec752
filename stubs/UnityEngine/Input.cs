// Stand-in for UnityEngine's Input and KeyCode: keys and the mouse are set by the host program between frames.
using System.Collections.Generic;

namespace UnityEngine
{
	// Unity's own values, so a KeyCode name or number means the same key as in Unity.
	public enum KeyCode
	{
		Escape = 27,
		Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		RightShift = 303, LeftShift = 304,
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_pressed = new HashSet<KeyCode>();
		// The left mouse button, the only one the host presses.
		static bool s_mouseHeld, s_mousePressed, s_mouseReleased;

		static Input() { EngineHost.OnReset += Reset; }

		public static Vector3 mousePosition { get; private set; }

		public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_pressed.Contains(key); }

		public static bool GetMouseButtonUp(int button) { return button == 0 && s_mouseReleased; }

		// True in the frame after any key or mouse button went down.
		public static bool anyKeyDown
		{
			get { return s_pressed.Count > 0 || s_mousePressed; }
		}

		// ---- host API: called between frames; a press or release is seen by the next frame ----

		public static void SetKey(KeyCode key, bool down)
		{
			if (down && s_held.Add(key)) s_pressed.Add(key);
			else if (!down) s_held.Remove(key);
		}

		// Moves the pointer to position (screen pixels) and sets the left button (0) down or up.
		public static void SetMouse(Vector3 position, int button, bool down)
		{
			mousePosition = position;
			if (button != 0 || s_mouseHeld == down) return;
			s_mouseHeld = down;
			if (down) s_mousePressed = true;
			else s_mouseReleased = true;
		}

		// The engine calls this at the end of every frame: presses and releases last one frame.
		internal static void EndFrame()
		{
			s_pressed.Clear();
			s_mousePressed = s_mouseReleased = false;
		}

		static void Reset()
		{
			s_held.Clear();
			EndFrame();
			s_mouseHeld = false;
			mousePosition = Vector3.zero;
		}
	}
}
