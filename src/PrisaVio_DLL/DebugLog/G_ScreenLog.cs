namespace PrisaVio_DLL.DebugLog
{
	/// <summary>
	/// 畫面除錯訊息 : 沒有畫面可顯示, 只記下是否要顯示
	/// </summary>
	public static class G_ScreenLog
	{
		public static bool isShowOnScreen = false;

		/// <param name="bKeepLines">保留已有的訊息</param>
		public static void Initial(bool bKeepLines, bool bShowOnScreen)
		{
			isShowOnScreen = bShowOnScreen;
		}
	}
}
