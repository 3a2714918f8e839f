/*
 * A first-in, first-out queue of pending downloads keyed by file name. AddOneWaiting appends at
 * most one entry per name, and GetZeroWait peeks at the oldest entry without removing it. DoRemove
 * takes an entry out by name and destroys it. Nothing here starts a download.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Type;

namespace Game.Download
{
	//---------------------------------------------
	// 等待下載的排隊 : 先排的先下載
	//---------------------------------------------
	public class CWaitDownloadManager : MonoBehaviour
	{
		private List<CDownloadWaitingObj> m_tWaitList = new List<CDownloadWaitingObj>();

		public int WaitingCount { get { return m_tWaitList.Count; } }

		//--------------------------------------------------
		void OnDestroy()
		{
			for (int i = 0; i < m_tWaitList.Count; i++)
				Destroy(m_tWaitList[i]);
			m_tWaitList.Clear();
		}

		//--------------------------------------------------
		// 加入排隊, 已在排隊中時回傳原來的
		//--------------------------------------------------
		public CBaseDownloadObj AddOneWaiting(string strFileName, string strSubDir, E_DownloadType eType, bool bPacked, int iUseType, bool bUseCache, bool bIsFullPath)
		{
			// An empty name is refused with null.
			if (string.IsNullOrEmpty(strFileName))	return null;

			CDownloadWaitingObj cWait = FindOne(strFileName);
			// When the name is already queued, the existing entry is returned and the new
			// arguments are ignored.
			if (cWait == null)
			{
				cWait = CDownloadWaitingObj.Create(strFileName, strSubDir, eType, bPacked, iUseType, bUseCache, bIsFullPath);
				m_tWaitList.Add(cWait);
			}
			return cWait;
		}

		//--------------------------------------------------
		public CDownloadWaitingObj FindOne(string strFileName)
		{
			// The name match is exact and case-sensitive.
			return m_tWaitList.Find(delegate(CDownloadWaitingObj cWait) { return cWait.MainFileName == strFileName; });
		}

		// 排在最前面(等最久)的
		public CDownloadWaitingObj GetZeroWait()
		{
			return (m_tWaitList.Count > 0) ? m_tWaitList[0] : null;
		}

		//--------------------------------------------------
		// 移出排隊
		//--------------------------------------------------
		public bool DoRemove(string strFileName)
		{
			CDownloadWaitingObj cWait = FindOne(strFileName);
			if (cWait == null)	return false;

			m_tWaitList.Remove(cWait);
			// Entries are ScriptableObjects, so removing one also destroys it, and a removed entry
			// must not be used afterwards.
			Destroy(cWait);
			return true;
		}
	}
}
