// Stands in for UnityEngine.Input, Screen, SystemInfo, Event and KeyCode: the host presses keys for the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> s_Queued = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Frame = new HashSet<KeyCode>();

		// 由主程式送入：下一幀內這個鍵算是按下又放開
		public static void PressKey(KeyCode key) { s_Queued.Add(key); }

		public static bool GetKeyDown(KeyCode key) { return s_Frame.Contains(key); }
		/// <summary>
		/// GetKeyUp reads the same set as GetKeyDown, so a pressed key reports both in one frame;
		/// in Unity the Up comes from the actual release.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return s_Frame.Contains(key); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		internal static void BeginFrame()
		{
			s_Frame.Clear();
			s_Frame.UnionWith(s_Queued);
			s_Queued.Clear();
		}
		internal static void EndFrame() { s_Frame.Clear(); }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static int sleepTimeout { get; set; }
	}

	public static class SystemInfo
	{
		public static int processorCount { get { return Environment.ProcessorCount; } }
	}

	// 只在 OnGUI 時才有值 (每幀一次 Repaint)
	public sealed class Event
	{
		public static Event current { get; internal set; }
		public EventType type { get; set; }
	}

	public enum EventType { Repaint = 7 }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadEnter = 271,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
	}
}
