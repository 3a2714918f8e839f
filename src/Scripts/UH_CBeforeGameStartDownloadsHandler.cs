/*
 * Runs the text downloads needed before login. On the first Update it maps each
 * CBaseBeforeGameStartDownloadObj on this object by DataUseKind and requests DownloadUrlPath
 * alone. The other kinds are requested once that download finishes or fails, or at once if it
 * cannot start. HndCompleteDownload and HndFailedDownload take the finished records, pass the text
 * to the matching object and clear the kind from m_tDownloading, which IsAllComplete waits on
 * along with the preloaded map.
 */
using System.Collections.Generic;
using UnityEngine;

using Game.Type;
using Game.Download;

//---------------------------------------------
// 遊戲開始(登入)前的下載 : 先取得下載路徑, 再下載版本表, 伺服器清單, 預載清單
// 下載的文字檔交給同一物件上對應用途的 CBaseBeforeGameStartDownloadObj
//---------------------------------------------
public class UH_CBeforeGameStartDownloadsHandler : MonoBehaviour
{
	private Dictionary<E_TextKind, CBaseBeforeGameStartDownloadObj> m_tObjs = new Dictionary<E_TextKind, CBaseBeforeGameStartDownloadObj>();
	// 下載中, 登入前必需的用途 (預載清單不等待 : 失敗時不會回報)
	private List<E_TextKind> m_tDownloading = new List<E_TextKind>();
	private bool m_bStarted = false;

	// 全部下載結束 (成功或失敗), 預載的地圖圖集也已回來
	public bool IsAllComplete
	{
		get
		{
			// False until Update has run, so an empty pending list before the start does not count
			// as done.
			if (!m_bStarted || (m_tDownloading.Count > 0))	return false;
			return (WL.GameManager == null) || (WL.GameManager.PreloadMapHnd == null) || WL.GameManager.PreloadMapHnd.IsComplete;
		}
	}

	//--------------------------------------------------
	// 等 CGame 建好全部的下載物件後開始
	//--------------------------------------------------
	void Update()
	{
		if (m_bStarted)	return;
		m_bStarted = true;

		CBaseBeforeGameStartDownloadObj[] aryObjs = gameObject.GetComponents<CBaseBeforeGameStartDownloadObj>();
		// A later component with the same DataUseKind replaces the earlier one.
		for (int i = 0; i < aryObjs.Length; i++)
			m_tObjs[aryObjs[i].DataUseKind] = aryObjs[i];

		// If there is no object for the path kind, or CallDownload returns null, the rest start at
		// once; otherwise OnOneFinish starts them.
		if (!CallOne(E_TextKind.DownloadUrlPath))	CallOthers();
	}

	//---------------
	private bool CallOne(E_TextKind eKind)
	{
		CBaseBeforeGameStartDownloadObj cObj;
		if (!m_tObjs.TryGetValue(eKind, out cObj))	return false;
		if (WL.CallDownload(cObj.MyDownloadFileName, CBaseBeforeGameStartDownloadObj.C_TextSubDir, E_DownloadType.PureTextFile, false, (int)eKind) == null)	return false;

		// Other kinds are requested but never waited on.
		if ((eKind == E_TextKind.DownloadUrlPath) || (eKind == E_TextKind.PackageVer) || (eKind == E_TextKind.ServerIp))
			m_tDownloading.Add(eKind);
		return true;
	}

	// 下載路徑確定後, 下載其他的
	private void CallOthers()
	{
		foreach (E_TextKind eKind in m_tObjs.Keys)
		{
			if (eKind != E_TextKind.DownloadUrlPath)	CallOne(eKind);
		}
	}

	//---------------
	private void OnOneFinish(E_TextKind eKind)
	{
		// An untracked kind, or a second report for the same kind, stops here, so this path calls
		// CallOthers at most once.
		if (!m_tDownloading.Remove(eKind))	return;
		if (eKind == E_TextKind.DownloadUrlPath)	CallOthers();
	}

	//--------------------------------------------------
	// 下載完成 : 交給對應的物件讀取
	//--------------------------------------------------
	public void HndCompleteDownload(COneDownloadRec cDnl)
	{
		if (cDnl == null)	return;

		E_TextKind eKind = (E_TextKind)cDnl.UseKind;
		CBaseBeforeGameStartDownloadObj cObj;
		// A kind with no object is skipped; a failed load is logged but still counts as finished.
		if (m_tObjs.TryGetValue(eKind, out cObj) && !cObj.DoLoadFromDownload(cDnl))
			WL.DebugLog.AddErrLog("讀取失敗: " + cDnl.DownloadFileName);

		OnOneFinish(eKind);
	}

	public void HndFailedDownload(COneDownloadRec cDnl)
	{
		if (cDnl == null)	return;

		WL.DebugLog.AddErrLog("下載失敗: " + cDnl.DownloadFileName);
		OnOneFinish((E_TextKind)cDnl.UseKind);
	}
}
