// Stand-in for UnityEngine's TouchScreenKeyboard: the on-screen keyboard's text and Done come from the host program.
namespace UnityEngine
{
	public enum TouchScreenKeyboardType { Default = 0 }

	public class TouchScreenKeyboard
	{
		public enum Status { Visible, Done }

		static TouchScreenKeyboard s_last;

		static TouchScreenKeyboard() { EngineHost.OnReset += () => s_last = null; }

		TouchScreenKeyboard(string text) { this.text = text ?? ""; }

		public string text { get; set; }
		public int characterLimit { get; set; }
		public Status status { get; private set; } = Status.Visible;

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
		{
			return s_last = new TouchScreenKeyboard(text);
		}

		// ---- host API ----

		// The player types text into the most recently opened keyboard (cut to its characterLimit) and presses Done:
		// the text shows at once, and Done comes a frame later, as on a device where the text is seen before the keyboard closes.
		public static void HostType(string text)
		{
			TouchScreenKeyboard kb = s_last;
			if (kb == null || kb.status != Status.Visible) return;
			text = text ?? "";
			if (kb.characterLimit > 0 && text.Length > kb.characterLimit) text = text.Substring(0, kb.characterLimit);
			kb.text = text;
			EngineHost.Post(() => EngineHost.Post(() => kb.status = Status.Done));
		}
	}
}
