/*
 * Gives the whole game static access to the CGame instance, its managers and developer switches,
 * the UI and scene root objects, and helpers for sound, downloads and memory. GameManager finds
 * CGame once and caches it. The manager getters and the sound and download helpers all go through
 * it and give null or false, or do nothing, when CGame or the manager is missing. The root getters
 * find a named object or create one and cache it until DestroyDebugLogObj clears all three cached
 * references.
 */
using System;
using UnityEngine;
using Game.Type;
using Game.Logic;
using Game.Download;
using Game.Utility;

/// <summary>
/// 全遊戲共用的入口 : 遊戲主物件、主角、除錯開關與常用動作
/// </summary>
public static class WL
{
	//除錯訊息 (寫到主控台, 開啟時也留在畫面上)
	public sealed class DebugLog : QUARANIA.DebugLog
	{
		private DebugLog()
		{
		}
	}

	//視窗根物件名稱
	private const string C_FormRootName = "UI Root";
	//遊戲場景根物件名稱
	private const string C_GameRootName = "GameRoot";

	private static CGame m_cGame = null;
	private static GameObject m_oFormRoot = null;
	private static GameObject m_oGameRoot = null;

	//遊戲已經結束
	public static bool GameClosed = false;
	//目前時間 (每個Update更新)
	public static DateTime RealTimeNow = DateTime.Now;

	#region 遊戲物件
	/// <summary>
	/// 遊戲主物件
	/// </summary>
	public static CGame GameManager
	{
		get
		{
			// Unity's equality reports a destroyed CGame as null, so the cache also triggers a
			// fresh search in that case.
			if (m_cGame == null)
				m_cGame = UnityEngine.Object.FindObjectOfType(typeof(CGame)) as CGame;
			return m_cGame;
		}
	}

	/// <summary>
	/// 遊戲中的主角
	/// </summary>
	public static Cplayer InGamePlayer
	{
		get
		{
			if (GameManager == null || GameManager.HumManage == null)
				return null;
			return GameManager.HumManage.GetInGamePlayer();
		}
	}

	public static CHumManage HumManage
	{
		get { return (GameManager != null) ? GameManager.HumManage : null; }
	}

	public static CAtlasManager AtlasManager
	{
		get { return (GameManager != null) ? GameManager.AtlasManager : null; }
	}

	/// <summary>
	/// 目前場景中所有視窗的根物件 (換場景時隨場景刪除)
	/// </summary>
	public static GameObject FormRoot
	{
		get
		{
			// Once GameClosed is set, a missing root is neither searched for nor created, so the
			// getter returns null.
			if (m_oFormRoot == null && !GameClosed)
			{
				m_oFormRoot = GameObject.Find(C_FormRootName);
				if (m_oFormRoot == null)
				{
					// No object with that name exists, so a new one is made and given a UIRoot.
					m_oFormRoot = new GameObject(C_FormRootName);
					m_oFormRoot.AddComponent<UIRoot>();
				}
			}
			return m_oFormRoot;
		}
	}

	/// <summary>
	/// 遊戲場景(地圖、房屋、戰鬥)的根物件
	/// </summary>
	public static GameObject GameRootObj
	{
		get
		{
			// Same rule as FormRoot, but a created root gets no component.
			if (m_oGameRoot == null && !GameClosed)
			{
				m_oGameRoot = GameObject.Find(C_GameRootName);
				if (m_oGameRoot == null)
					m_oGameRoot = new GameObject(C_GameRootName);
			}
			return m_oGameRoot;
		}
	}

	public static Camera MainCamera
	{
		get { return Camera.main; }
	}

	/// <summary>
	/// 產生Resources/Prefabs下的物件, 放到parent下
	/// </summary>
	public static GameObject InstanceGameObject(string strName, GameObject goParent)
	{
		// The name is both the path under Prefabs/ and the new object's name: "Fx/Hit" loads
		// Prefabs/Fx/Hit and names the object "Fx/Hit".
		GameObject go = g_Func.LoadPrefabFormResources("Prefabs/" + strName, (goParent != null) ? goParent.transform : null);
		if (go != null)
			go.name = strName;
		return go;
	}

	/// <summary>
	/// 範圍是否在目前看得到的畫面中
	/// </summary>
	public static bool isInScreen(Rect rcShow)
	{
		// Rect.Overlaps needs strict overlap, so a rect that only touches the edge of the player's
		// visible area counts as off screen.
		return CMap.PlayerSeenRect.Overlaps(rcShow);
	}
	#endregion

	#region 狀態
	/// <summary>
	/// 戰鬥中
	/// </summary>
	public static bool IsFighting
	{
		get { return GameManager != null && GameManager.FightManage != null && GameManager.FightManage.IsFighting; }
	}

	public static bool IsDebug
	{
		// This reflects the build type, not a switch on CGame.
		get { return Debug.isDebugBuild; }
	}
	#endregion

	#region 開發用開關 (CGame上設定)
	/// <summary>
	/// Each switch reads a field on CGame and is false when there is no CGame.
	/// </summary>
	public static bool IsDeveLogDownload { get { return GameManager != null && GameManager.LogDownload; } }
	public static bool IsDeveLogConnect { get { return GameManager != null && GameManager.LogConnect; } }
	public static bool IsDeveLogFight { get { return GameManager != null && GameManager.LogFightDebug; } }
	public static bool IsDeveDownloadUrl { get { return GameManager != null && GameManager.devDownloadUrl; } }
	public static bool IsDeveUseEditorData { get { return GameManager != null && GameManager.loadEditorData; } }
	public static bool IsDeveShowMapNpcMoveInfo { get { return GameManager != null && GameManager.deveShowMapNpcMoveInfo; } }
	public static bool IsDeveShowFollowNpcInfo { get { return GameManager != null && GameManager.deveShowFNpcInfo; } }
	public static bool LogMemoryMsg { get { return GameManager != null && GameManager.LogMemoryState; } }
	public static bool AlwaysShowOtherPlayer { get { return GameManager != null && GameManager.deveShowAllOtherPlayers; } }
	#endregion

	#region 聲音
	public static void PlaySEB(string strName)
	{
		if (GameManager != null && GameManager.AudioManage != null)
			GameManager.AudioManage.PlaySEB(strName);
	}

	public static void PlayBGM(string strName)
	{
		if (GameManager != null && GameManager.AudioManage != null)
			GameManager.AudioManage.PlayBGM(strName);
	}

	public static void StopBGM()
	{
		if (GameManager != null && GameManager.AudioManage != null)
			GameManager.AudioManage.StopBGM();
	}
	#endregion

	#region 下載
	/// <summary>
	/// 下載, 完成時依類型(eType)與用途(iUseKind)交給CGame處理
	/// </summary>
	public static CBaseDownloadObj CallDownload(string strFileName, string strSubDir, E_DownloadType eType, bool bPacked, int iUseKind)
	{
		// CallDirectWWW differs from this call only by an empty sub-folder, caching off and true
		// in the last argument.
		if (GameManager == null || GameManager.DownloadManager == null)
			return null;
		//包裝過的檔案才放快取
		return GameManager.DownloadManager.StartNewDownload(strFileName, strSubDir, eType, bPacked, iUseKind, bPacked, false);
	}

	/// <summary>
	/// 下載一個Prefab包裝檔 (E_PrefabUseType)
	/// </summary>
	public static CBaseDownloadObj CallDownload(string strFileName, string strSubDir, int iUseKind)
	{
		// The file is always a packed SinglePrefab, so caching is on.
		return CallDownload(strFileName, strSubDir, E_DownloadType.SinglePrefab, true, iUseKind);
	}

	/// <summary>
	/// 以完整網址下載
	/// </summary>
	public static CBaseDownloadObj CallDirectWWW(string strUrl, E_DownloadType eType, bool bPacked, int iUseKind)
	{
		if (GameManager == null || GameManager.DownloadManager == null)
			return null;
		// Caching stays off here whatever bPacked is.
		return GameManager.DownloadManager.StartNewDownload(strUrl, string.Empty, eType, bPacked, iUseKind, false, true);
	}

	public static bool CancelDownload(string strFileName)
	{
		if (GameManager == null || GameManager.DownloadManager == null)
			return false;
		// Returns false with no CGame or no download manager; otherwise it returns the manager's
		// result.
		return GameManager.DownloadManager.CancelOneDownload(strFileName);
	}
	#endregion

	#region 記憶體
	/// <summary>
	/// 釋放記憶體, bUnloadAsset: 一併卸載未使用的資源
	/// </summary>
	public static void DoOnceGC(bool bUnloadAsset)
	{
		g_Func.DoOnceTryReleaseMem(bUnloadAsset);
	}

	/// <summary>
	/// 換完場景後, 釋放已標記可刪除的下載資料
	/// </summary>
	public static void OnCompleteLoadlevelFreeOld()
	{
		if (GameManager != null && GameManager.StreamManager != null)
			GameManager.StreamManager.ClearNeedDeleteStreams();
	}

	/// <summary>
	/// 遊戲結束時清除除錯訊息
	/// </summary>
	public static void DestroyDebugLogObj()
	{
		// Turns the on-screen log off, then drops the cached references so the next access
		// searches the scene again, unless GameClosed blocks the roots.
		PrisaVio_DLL.DebugLog.G_ScreenLog.Initial(false, false);
		m_cGame = null;
		m_oFormRoot = null;
		m_oGameRoot = null;
	}
	#endregion
}
