/*
 * Collects downloaded battle light assets. Successful atlas and 3D downloads are stored by file
 * name, replacing any earlier entry with the same name. ClearFightLightStream frees those names
 * and empties both tables when no fight is running.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Download;

/// <summary>
/// 戰鬥光效的圖 : 下載完成的光效圖集與3D光效物件, 換場景時釋放
/// </summary>
public static class CFightLight
{
	private static Dictionary<string, UIAtlas> s_tAtlas = new Dictionary<string, UIAtlas>();
	private static Dictionary<string, GameObject> s_t3D = new Dictionary<string, GameObject>();

	private static Object LoadFromDownload(COneDownloadRec cDownload)
	{
		if (cDownload == null || cDownload.CompleteWWW == null || cDownload.CompleteWWW.assetBundle == null)
			return null;
		return cDownload.CompleteWWW.assetBundle.Load(cDownload.DownloadFileName, typeof(GameObject));
	}

	public static void OnSuccDownloadDo(COneDownloadRec cDownload)
	{
		GameObject goAtlas = LoadFromDownload(cDownload) as GameObject;
		UIAtlas cAtlas = (goAtlas != null) ? goAtlas.GetComponent<UIAtlas>() : null;
		// A download without a UIAtlas component is not stored, so ClearFightLightStream does not
		// free its name.
		if (cAtlas != null)
			s_tAtlas[cDownload.DownloadFileName] = cAtlas;
	}

	public static void OnSuccDownload3DDo(COneDownloadRec cDownload)
	{
		GameObject go = LoadFromDownload(cDownload) as GameObject;
		if (go != null)
			s_t3D[cDownload.DownloadFileName] = go;
	}

	public static void OnFailDownloadDo(COneDownloadRec cDownload)
	{
		// A failed download is only logged; its name is not stored.
		if (cDownload != null)
			WL.DebugLog.AddWarningLog("戰鬥光效下載失敗: " + cDownload.DownloadFileName);
	}

	/// <summary>
	/// 換場景後(不在戰鬥中)釋放光效的下載資料
	/// </summary>
	public static void ClearFightLightStream()
	{
		if (WL.IsFighting)
			return;
		if (WL.GameManager != null && WL.GameManager.StreamManager != null)
		{
			foreach (string strName in s_tAtlas.Keys)
				WL.GameManager.StreamManager.FreeDownloadedStream(strName);
			foreach (string strName in s_t3D.Keys)
				WL.GameManager.StreamManager.FreeDownloadedStream(strName);
		}
		// Both tables are emptied even when the stream manager is missing, in which case nothing
		// is freed first.
		s_tAtlas.Clear();
		s_t3D.Clear();
	}
}
