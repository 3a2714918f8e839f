using System.Collections.Generic;

namespace PrisaVio_DLL.DebugLog
{
	/// <summary>
	/// 畫面除錯訊息: 顯示時保留最近的訊息行
	/// </summary>
	public static class G_ScreenLog
	{
		private const int C_MaxLines = 50;

		public static bool isShowOnScreen = false;

		private static List<string> m_Lines = new List<string>();

		public static List<string> Lines { get { return m_Lines; } }

		/// <param name="bKeepLines">保留已有的訊息</param>
		public static void Initial(bool bKeepLines, bool bShowOnScreen)
		{
			if (!bKeepLines)
				m_Lines.Clear();
			isShowOnScreen = bShowOnScreen;
		}

		public static void AddLine(string strLine)
		{
			if (!isShowOnScreen)
				return;
			m_Lines.Add(strLine);
			if (m_Lines.Count > C_MaxLines)
				m_Lines.RemoveAt(0);
		}
	}
}
