namespace Game.Utility
{
	/// <summary>
	/// 除錯用畫面文字(帶底色) : 沒有畫面可畫, 不做事
	/// </summary>
	public static class CDrawFunc
	{
		public static void DrawText_withBG(string strText, float fX, float fY, int iScale, int iColorIdx)
		{
		}
	}
}
