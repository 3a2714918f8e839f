// Stands in for UnityEngine.Debug: log lines go to the console (warnings and errors to standard error).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		// 開發版（如同在編輯器中執行）；主程式可改
		public static bool isDebugBuild { get; set; } = true;
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
	}
}
