using System.Collections.Generic;
using UnityEngine;

namespace Game.Utility
{
	/// <summary>
	/// 除錯用畫面文字(帶底色), 記在本幀的清單中
	/// </summary>
	public static class CDrawFunc
	{
		public struct rDrawText
		{
			public string Text;
			public Rect Area;
			public int ColorIdx;
		}

		private const float C_CharWidth = 8f;
		private const float C_LineHeight = 16f;

		private static List<rDrawText> m_DrawList = new List<rDrawText>();
		private static int m_iFrame = -1;

		// 本幀畫出的文字
		public static List<rDrawText> FDrawTexts
		{
			get
			{
				if (m_iFrame != Time.frameCount)
					return new List<rDrawText>();
				return m_DrawList;
			}
		}

		public static void DrawText_withBG(string strText, float fX, float fY, int iScale, int iColorIdx)
		{
			if (m_iFrame != Time.frameCount)
			{
				m_DrawList.Clear();
				m_iFrame = Time.frameCount;
			}
			rDrawText rDraw = new rDrawText();
			rDraw.Text = strText;
			rDraw.Area = new Rect(fX, fY, (strText == null ? 0 : strText.Length) * C_CharWidth * iScale, C_LineHeight * iScale);
			rDraw.ColorIdx = iColorIdx;
			m_DrawList.Add(rDraw);
		}
	}
}
