// Stands in for UnityEngine.Debug: log lines go to the console (warnings and errors to standard error).
// isDebugBuild is true (a development build) unless the environment variable WL_DEBUG_BUILD is 0.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		// 開發版（如同在編輯器中執行）；環境變數 WL_DEBUG_BUILD 為 0 時是正式版；主程式可改
		public static bool isDebugBuild { get; set; } = Environment.GetEnvironmentVariable("WL_DEBUG_BUILD") != "0";
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
	}
}
