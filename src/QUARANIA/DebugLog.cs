using System;
using PrisaVio_DLL.DebugLog;

namespace QUARANIA
{
	/// <summary>
	/// 除錯訊息: 寫到主控台, 開啟畫面訊息時也留在畫面上
	/// </summary>
	public class DebugLog
	{
		protected DebugLog()
		{
		}

		public static void AddLog(string strMsg)
		{
			UnityEngine.Debug.Log(strMsg);
			G_ScreenLog.AddLine(strMsg);
		}

		public static void AddWarningLog(string strMsg)
		{
			UnityEngine.Debug.LogWarning(strMsg);
			G_ScreenLog.AddLine("[W] " + strMsg);
		}

		public static void AddErrLog(string strMsg)
		{
			UnityEngine.Debug.LogError(strMsg);
			G_ScreenLog.AddLine("[E] " + strMsg);
		}

		// 例外: 記下發生的物件類別
		public static void AddErrLog(object cSender, Exception ex)
		{
			string strSender = cSender == null ? "null" : cSender.GetType().Name;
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
