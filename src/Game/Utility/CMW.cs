/*
 * Records managed-memory readings in a static list: Start takes a first reading, Stop takes a
 * second and stores the pair, and ListLogMem stores a single point reading. Readings come from
 * GC.GetTotalMemory without forcing a collection. OutputAllInfo formats every record in KB with
 * the signed change.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Game.Type;
using UnityEngine;

namespace Game.Utility
{
	/// <summary>
	/// 記憶體觀察: 記錄某段動作前後的託管記憶體用量
	/// </summary>
	public static class CMW
	{
		private struct rMemRec
		{
			public string Name;
			public string Kind;
			public long Before;
			public long After;
		}

		private static List<rMemRec> m_RecList = new List<rMemRec>();
		private static rMemRec m_Current;
		private static bool m_bWatching = false;

		// 開始觀察
		public static void Start(string strName, E_MemWatchKind eKind)
		{
			m_Current = new rMemRec();
			m_Current.Name = strName;
			m_Current.Kind = eKind.ToString();
			m_Current.Before = GC.GetTotalMemory(false);
			m_bWatching = true;
		}

		// 結束觀察並存入紀錄
		public static void Stop()
		{
			// Stop with no Start before it, or a second Stop after one Start, does nothing, so
			// each Start gives at most one record.
			if (!m_bWatching)
				return;
			m_Current.After = GC.GetTotalMemory(false);
			m_RecList.Add(m_Current);
			m_bWatching = false;
		}

		// 記下目前用量, bShowLog: 開啟記憶體訊息時也印出
		public static void ListLogMem(bool bShowLog)
		{
			rMemRec rRec = new rMemRec();
			rRec.Name = "List";
			rRec.Kind = "List";
			rRec.Before = GC.GetTotalMemory(false);
			rRec.After = rRec.Before;
			m_RecList.Add(rRec);
			if (bShowLog && WL.LogMemoryMsg)
				Debug.Log("Memory: " + (rRec.Before / 1024) + " KB");
		}

		public static void DeleteLast()
		{
			if (m_RecList.Count > 0)
				m_RecList.RemoveAt(m_RecList.Count - 1);
		}

		public static void DoReset()
		{
			m_RecList.Clear();
			m_bWatching = false;
		}

		public static string OutputAllInfo()
		{
			StringBuilder sb = new StringBuilder();
			foreach (rMemRec rRec in m_RecList)
			{
				// Example: Before 2048000 and After 2150400 bytes print as 2000 KB -> 2100 KB
				// (+100 KB); the change is divided on its own, so it can differ by rounding from
				// the two KB values.
				sb.AppendFormat("[{0}] {1}: {2} KB -> {3} KB ({4:+#;-#;0} KB)\n", rRec.Kind, rRec.Name,
					rRec.Before / 1024, rRec.After / 1024, (rRec.After - rRec.Before) / 1024);
			}
			return sb.ToString();
		}
	}
}
