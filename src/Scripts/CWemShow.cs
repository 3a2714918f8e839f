/*
 * After a map element atlas finishes downloading, refreshes the current map's elements, but only
 * when the atlas name is "Atlas_Elm_" followed by the player's scene number.
 */
using Game.Logic;

/// <summary>
/// 地圖物件(元素)的顯示 : 地圖物件圖集下載完成後, 目前的地圖重新套上
/// </summary>
public static class CWemShow
{
	private const string C_ElmAtlasPrefix = "Atlas_Elm_";

	public static void AfterElmAtlasDownloadDo(string strName)
	{
		CMap cMap = NowScene.CurrMap;
		if (cMap == null || WL.InGamePlayer == null)
			return;
		if (strName == C_ElmAtlasPrefix + WL.InGamePlayer.SceneNum)
			cMap.RefreshElmShow();
	}
}
