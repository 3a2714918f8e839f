/*
 * Describes a queued download. Create builds a ScriptableObject instance and copies its arguments
 * into the inherited MyInfo, and the properties expose those values read-only.
 */
using UnityEngine;
using Game.Type;

namespace Game.Download
{
	//---------------------------------------------
	// 等待下載的檔案 : 同時下載數已滿時先排隊
	//---------------------------------------------
	public class CDownloadWaitingObj : CBaseDownloadObj
	{
		public string MainFileName { get { return MyInfo.strFileName; } }
		public string UrlSubDirName { get { return MyInfo.strDirName; } }
		public E_DownloadType DownType { get { return MyInfo.eType; } }
		public int OutsideUseType { get { return MyInfo.iUseKind; } }
		public bool IsUseCacheSave { get { return MyInfo.bDownInCache; } }
		public bool IsDownPacked { get { return MyInfo.bIsPacked; } }
		public bool IsFullPath { get { return MyInfo.bIsFullPath; } }

		//--------------------------------------------------
		public static CDownloadWaitingObj Create(string strFileName, string strSubDir, E_DownloadType eType, bool bPacked, int iUseType, bool bUseCache, bool bIsFullPath)
		{
			// The instance comes from ScriptableObject.CreateInstance, so its owner releases it
			// with Destroy, as CWaitDownloadManager does.
			CDownloadWaitingObj cWait = ScriptableObject.CreateInstance<CDownloadWaitingObj>();
			cWait.MyInfo.strFileName = strFileName;
			cWait.MyInfo.strDirName = strSubDir;
			cWait.MyInfo.eType = eType;
			cWait.MyInfo.iUseKind = iUseType;
			cWait.MyInfo.bDownInCache = bUseCache;
			cWait.MyInfo.bIsPacked = bPacked;
			cWait.MyInfo.bIsFullPath = bIsFullPath;
			return cWait;
		}
	}
}
