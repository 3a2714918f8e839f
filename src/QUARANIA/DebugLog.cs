/*
 * Static wrappers that pass messages to Unity's Debug log at info, warning or error level; the
 * protected constructor blocks outside instances.
 */
using System;

namespace QUARANIA
{
	/// <summary>
	/// 除錯訊息: 寫到主控台
	/// </summary>
	public class DebugLog
	{
		protected DebugLog()
		{
		}

		public static void AddLog(string strMsg)
		{
			UnityEngine.Debug.Log(strMsg);
		}

		public static void AddWarningLog(string strMsg)
		{
			UnityEngine.Debug.LogWarning(strMsg);
		}

		public static void AddErrLog(string strMsg)
		{
			UnityEngine.Debug.LogError(strMsg);
		}

		// 例外: 記下發生的物件類別
		public static void AddErrLog(object cSender, Exception ex)
		{
			string strSender = cSender == null ? "null" : cSender.GetType().Name;
			// A null sender or exception is written as null instead of throwing; otherwise the
			// message and stack trace are joined by a newline.
			AddErrLog(strSender + ": " + (ex == null ? "null" : ex.Message + "\n" + ex.StackTrace));
		}

		public static void Log(object oMsg)
		{
			UnityEngine.Debug.Log(oMsg);
		}

		public static void LogError(object oMsg)
		{
			UnityEngine.Debug.LogError(oMsg);
		}
	}
}
