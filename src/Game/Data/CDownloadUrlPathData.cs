/*
 * Resolves download URLs. Initialize reads the root from the WL_DOWNLOAD_URL environment variable
 * and must run first, because DoLoadFromDownload joins relative paths onto that root. Each row of
 * DownloadUrlPath.txt maps an area to a path. The DEVELOP and HK paths are then handed to the
 * download manager, and any area without a row falls back to the root.
 */
using System;
using System.Collections.Generic;

using Game.Type;
using Game.Download;

namespace Game.Data
{
	//---------------------------------------------
	// 下載區的路徑
	// 根目錄由環境變數 WL_DOWNLOAD_URL 設定 (http:// 或 file://), 下載的 DownloadUrlPath.txt 可再指定各區域的路徑
	// DownloadUrlPath.txt 欄位 : Area	Path (Path 不含 "://" 時接在根目錄之後, 空白即根目錄)
	//---------------------------------------------
	public class CDownloadUrlPathData : CBaseBeforeGameStartDownloadObj
	{
		public const string C_UrlPathSetting = "WL_DOWNLOAD_URL";

		private string m_strBaseUrl = string.Empty;
		private Dictionary<E_UrlPathAreaType, string> m_tPaths = new Dictionary<E_UrlPathAreaType, string>();

		public override string MyDownloadFileName { get { return "DownloadUrlPath.txt"; } }

		public override E_TextKind DataUseKind { get { return E_TextKind.DownloadUrlPath; } }

		//--------------------------------------------------
		// 讀取根目錄設定, 沒有設定時回傳 false
		//--------------------------------------------------
		public bool Initialize()
		{
			// Clears any area paths from an earlier load, so Initialize must come before
			// DoLoadFromDownload.
			m_tPaths.Clear();
			m_strBaseUrl = (Environment.GetEnvironmentVariable(C_UrlPathSetting) ?? string.Empty).Trim();
			if (m_strBaseUrl.Length == 0)
			{
				WL.DebugLog.AddWarningLog("未設定下載路徑 (環境變數 " + C_UrlPathSetting + ")");
				return false;
			}

			// Adds a trailing slash so relative paths join cleanly: root "R" becomes "R/", and
			// Path "X/" then gives "R/X/".
			if (!m_strBaseUrl.EndsWith("/"))	m_strBaseUrl += "/";
			return true;
		}

		// 區域的下載路徑, 沒有指定時為根目錄
		public string GetDownloadUrlPath(E_UrlPathAreaType eArea)
		{
			string strPath;
			return m_tPaths.TryGetValue(eArea, out strPath) ? strPath : m_strBaseUrl;
		}

		//--------------------------------------------------
		// 讀入各區域的路徑, 交給下載管理使用
		//--------------------------------------------------
		public override bool DoLoadFromDownload(COneDownloadRec cDnl)
		{
			if ((cDnl == null) || (cDnl.PureText == null))	return false;

			RTDATA tTable = new RTDATA(cDnl.PureText);
			while (tTable.NextRow())
			{
				// A missing or empty Path becomes "", which resolves to the root itself.
				string strPath = tTable.Get<string>("Path") ?? string.Empty;
				if (!strPath.Contains("://"))	strPath = m_strBaseUrl + strPath;
				// A repeated Area keeps the last row's path.
				m_tPaths[tTable.Get<E_UrlPathAreaType>("Area")] = strPath;
			}

			if ((WL.GameManager != null) && (WL.GameManager.DownloadManager != null))
			{
				// If the file has no DEVELOP or HK row, the root is passed instead.
				WL.GameManager.DownloadManager.SetInUseUrlPath(true, GetDownloadUrlPath(E_UrlPathAreaType.DEVELOP));
				WL.GameManager.DownloadManager.SetInUseUrlPath(false, GetDownloadUrlPath(E_UrlPathAreaType.HK));
			}
			return true;
		}
	}
}
