using UnityEngine;
using Game.Type;

namespace Game.Download
{
	//---------------------------------------------
	// 一個下載中的檔案 : 由 CDownloadManager 建立與更新狀態
	//---------------------------------------------
	public class COneDownloadRec : CBaseDownloadObj
	{
		private WWW m_cWWW = null;

		public WWW CompleteWWW { get { return m_cWWW; } }
		public E_DownloadStatus DownloadStatus { get; private set; }
		public bool Deleted { get; set; }

		// 重新下載次數, 找不到檔案的次數
		public int RedownloadCount { get; private set; }
		public int FileNotFoundCount { get; private set; }

		// 接手下載內容的管理 (如 CStreamManager) : 有接手時不釋放 WWW
		public MonoBehaviour NextHandleManager { get; set; }

		public string DownloadFileName { get { return MyInfo.strFileName; } }
		public string UrlSubDirName { get { return MyInfo.strDirName; } }
		public E_DownloadType DataType { get { return MyInfo.eType; } }
		public int UseKind { get { return MyInfo.iUseKind; } }
		public bool DownToCache { get { return MyInfo.bDownInCache; } }
		public bool IsPackedFile { get { return MyInfo.bIsPacked; } }
		public bool IsFullPathName { get { return MyInfo.bIsFullPath; } }

		// 下載進度 (0 ~ 100)
		public float DownloadProgress { get { return (m_cWWW == null) ? 0f : m_cWWW.progress * 100f; } }

		// 下載的文字內容
		public string PureText { get { return (m_cWWW == null) ? null : m_cWWW.text; } }

		//--------------------------------------------------
		public static COneDownloadRec Create(string strFileName, string strUrlSubDir, WWW cWWW, E_DownloadType eType, int iUseKind, bool bUseCache, bool bPacked, bool bIsFullPath)
		{
			COneDownloadRec cRec = ScriptableObject.CreateInstance<COneDownloadRec>();
			cRec.MyInfo.strFileName = strFileName;
			cRec.MyInfo.strDirName = strUrlSubDir;
			cRec.MyInfo.eType = eType;
			cRec.MyInfo.iUseKind = iUseKind;
			cRec.MyInfo.bDownInCache = bUseCache;
			cRec.MyInfo.bIsPacked = bPacked;
			cRec.MyInfo.bIsFullPath = bIsFullPath;
			// Passing false keeps RedownloadCount at 0 for the first attempt.
			cRec.RestartDownRec(cWWW, false);
			return cRec;
		}

		//--------------------------------------------------
		// 依 WWW 更新下載狀態
		//--------------------------------------------------
		public void DoUpdateDownloadStatus()
		{
			// The checks run in order: no WWW is Error, an unfinished WWW is NotFinish, a finished
			// one without error text is Complete, and anything else is Error.
			if (m_cWWW == null)
				DownloadStatus = E_DownloadStatus.Error;
			else if (!m_cWWW.isDone)
				DownloadStatus = E_DownloadStatus.NotFinish;
			else if (string.IsNullOrEmpty(m_cWWW.error))
				DownloadStatus = E_DownloadStatus.Complete;
			else
			{
				string strErr = m_cWWW.error.ToLower();
				// The error text is lower-cased and matched against fixed phrases. Every call that
				// sees such an error adds one, so polling the same errored WWW again counts it
				// again.
				if (strErr.Contains("404") || strErr.Contains("not found") || strErr.Contains("couldn't open"))	FileNotFoundCount++;
				DownloadStatus = E_DownloadStatus.Error;
			}
		}

		//--------------------------------------------------
		// 換一個新的 WWW 重新下載
		//--------------------------------------------------
		public void RestartDownRec(WWW cWWW, bool bAddCount)
		{
			// The old WWW is disposed before the new one is stored, and the status returns to
			// NotStart until the next poll.
			ReleaseWWW();
			m_cWWW = cWWW;
			DownloadStatus = E_DownloadStatus.NotStart;
			if (bAddCount)	RedownloadCount++;
		}

		// 總是允許重新下載的檔案 : 清除計數
		public void DoForceClearCanRedownloadFlags()
		{
			RedownloadCount = 0;
			FileNotFoundCount = 0;
		}

		// 取消下載
		public void CancelDownloadDo()
		{
			ReleaseWWW();
			DownloadStatus = E_DownloadStatus.Error;
		}

		//--------------------------------------------------
		protected override void OnDestroy()
		{
			// With a NextHandleManager set, the WWW is left undisposed for that manager; the
			// reference is dropped either way.
			if (NextHandleManager == null)	ReleaseWWW();
			m_cWWW = null;
			NextHandleManager = null;
			base.OnDestroy();
		}

		private void ReleaseWWW()
		{
			if (m_cWWW == null)	return;
			m_cWWW.Dispose();
			m_cWWW = null;
		}
	}
}
