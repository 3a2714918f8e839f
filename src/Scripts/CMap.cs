/*
 * Runs the scene map. It loads the block grid that drives passability, applies the downloaded
 * ground, light and element atlases, and starts a maze world download when the map needs one. It
 * also moves the main player along A* paths one point per frame, telling the server each block
 * reached. Awake registers the map as NowScene.CurrMap so the static block lookups can reach it.
 * Start and every download callback go through DoMapRefresh, whose steps each do nothing until
 * their data is ready, so the callbacks may come in any order. The camera follows the player's
 * role, and PlayerSeenRect decides which map NPCs are shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Connect;
using Game.Data;
using Game.Download;
using Game.Logic;
using Game.Type;
using Game.Utility;

/// <summary>
/// 遊戲場景的地圖 : 區塊資料, 地圖圖集, 地圖 Npc, 主角的尋路行走與畫面捲動
/// </summary>
public class CMap : MonoBehaviour
{
	private const string C_GroundObjName = "Ground";
	private const string C_ElementObjName = "Elements";
	private const string C_LightObjName = "SceneLight";
	private const float C_SeenMargin = 128f;	// 可視範圍外多載入的距離
	private const byte C_Walk_Move = 1;			// 走路封包 : 走到某區塊

	/// <summary> 主角附近的可視範圍 (地圖座標) </summary>
	public static Rect PlayerSeenRect = new Rect(-65535f, -65535f, 131070f, 131070f);

	public bool isShowBlock = false;			// 除錯 : 顯示區塊
	public bool mbWalkFromMiniMap = false;		// 由小地圖點選的行走

	private COneGroundData m_cGround;
	private UISprite m_GroundSprite;
	private UISprite m_LightSprite;
	private Transform m_trElement;
	private COneDownloadRec m_cMapAtlasDown;
	private COneDownloadRec m_cElmAtlasDown;
	private COneDownloadRec m_cLightDown;
	private List<Vector3> m_lstPath = new List<Vector3>();	// 行走中的路徑 (地圖座標)
	private bool m_bHasDest = false;
	private Vector3 m_v3Dest;
	private bool m_bHousePress = false;
	private bool m_bMazeDown = false;			// 已下載迷宮世界

	#region 屬性
	/// <summary> 目前地圖的區塊資料 </summary>
	public COneGroundData CurrentGround
	{
		get
		{
			if (m_cGround == null)
			{
				// Reuses a block data component already on the object, or adds one, so the static
				// lookups always get a non-null ground.
				m_cGround = GetComponent<COneGroundData>();
				if (m_cGround == null)
					m_cGround = gameObject.AddComponent<COneGroundData>();
			}
			return m_cGround;
		}
	}

	private static Cplayer MainPlayer
	{
		get { return WL.InGamePlayer; }
	}

	private int SceneNum
	{
		get { return (MainPlayer != null) ? MainPlayer.SceneNum : 0; }
	}
	#endregion

	#region Unity事件
	void Awake()
	{
		// Registered in Awake so the static GetBlock works before Start runs.
		NowScene.CurrMap = this;
		m_GroundSprite = FindSprite(C_GroundObjName);
		m_LightSprite = FindSprite(C_LightObjName);
		m_trElement = transform.FindChild(C_ElementObjName);
		if (m_trElement == null)
			m_trElement = transform;
	}

	void Start()
	{
		// 地圖資料已預讀就直接讀入, 否則下載
		if (DataMgrs.GroundData != null && !DataMgrs.GroundData.LoadPreparedToGround(CurrentGround) && SceneNum > 0)
			DataMgrs.GroundData.PrepareNextGround(SceneNum, this);
		// Scene 0 means no player scene is known, so no atlas downloads are started.
		if (SceneNum > 0)
		{
			m_cMapAtlasDown = WL.CallDownload("Atlas_Map_" + SceneNum, "Map/", (int)E_PrefabUseType.MapAtlas) as COneDownloadRec;
			m_cElmAtlasDown = WL.CallDownload("Atlas_Elm_" + SceneNum, "Map/", (int)E_PrefabUseType.Element) as COneDownloadRec;
		}
		DoMapRefresh();
	}

	void OnDestroy()
	{
		// A newer map may already have registered in its own Awake. Only the current map clears
		// the shared slot and its NPCs.
		if (NowScene.CurrMap == this)
		{
			NowScene.CurrMap = null;
			NowScene.ClearMapNpc();
		}
		m_lstPath.Clear();
	}

	void Update()
	{
		UpdateSeenRect();
		UpdatePathWalk();
	}
	#endregion

	#region 區塊
	/// <summary>
	/// 取得區塊屬性 (區塊座標, 由 1 起算, 地圖外為 Sky 不可通過)
	/// </summary>
	public static E_Block GetBlock(int iBlockX, int iBlockY)
	{
		// None means unknown (no map, or data not loaded yet). Sky means outside the grid.
		if (NowScene.CurrMap == null)
			return E_Block.None;
		COneGroundData cGround = NowScene.CurrMap.CurrentGround;
		if (!cGround.IsCompleteLoaded || cGround.arybyTempBlock == null)
			return E_Block.None;
		// Coordinates start at 1. With a width of 100, x = 0 and x = 101 both give Sky. The array
		// size is checked as well, so a grid smaller than the stated size cannot throw.
		if (iBlockX < 1 || iBlockY < 1 || iBlockX > cGround.uBlockArrayWidth || iBlockY > cGround.uBlockArrayHeight
			|| iBlockX >= cGround.arybyTempBlock.GetLength(0) || iBlockY >= cGround.arybyTempBlock.GetLength(1))
			return E_Block.Sky;
		return (E_Block)cGround.arybyTempBlock[iBlockX, iBlockY];
	}

	public static E_Block GetBlock(float fBlockX, float fBlockY)
	{
		// The cast truncates, so 3.9 looks up block 3.
		return GetBlock((int)fBlockX, (int)fBlockY);
	}

	/// <summary>
	/// 取得地圖座標所在區塊的屬性
	/// </summary>
	public static E_Block GetMapBlock(int iMapX, int iMapY)
	{
		Vector3 v3Block = gGameRuleFunc.MapToBlockPos(iMapX, iMapY);
		return GetBlock((int)v3Block.x, (int)v3Block.y);
	}

	/// <summary>
	/// 地圖資料下載完成 : 讀入區塊
	/// </summary>
	public void DoCompleteMapDataLoad(byte[] aryData, int iSize)
	{
		// The blocks are loaded first so the refresh after them can place elements and start a
		// maze download.
		CurrentGround.LoadGround(aryData, iSize);
		DoMapRefresh();
	}
	#endregion

	#region 圖集
	/// <summary>
	/// 地圖圖集下載完成
	/// </summary>
	public void AfterMapAtlasDownload()
	{
		SetSpriteAtlas(m_GroundSprite, m_cMapAtlasDown, SceneNum.ToString());
		RefreshElmShow();
	}

	/// <summary>
	/// 場景光影圖下載完成
	/// </summary>
	public void SetSceneLight()
	{
		if (m_LightSprite == null)
			return;
		// The light atlas download starts on the first call only. A later call, after it has
		// finished, applies it.
		if (m_cLightDown == null && SceneNum > 0)
			m_cLightDown = WL.CallDownload("Atlas_Light_" + SceneNum, "Map/", (int)E_PrefabUseType.SceneLight) as COneDownloadRec;
		SetSpriteAtlas(m_LightSprite, m_cLightDown, SceneNum.ToString());
	}

	/// <summary>
	/// 地圖物件圖下載完成後重新顯示
	/// </summary>
	public void RefreshElmShow()
	{
		UIAtlas cAtlas = GetDownloadedAtlas(m_cElmAtlasDown);
		// Needs both the element atlas and fully loaded ground. The download callback and the
		// ground load both call this, and the later of the two does the work.
		if (cAtlas == null || !CurrentGround.IsCompleteLoaded || CurrentGround.ElmDataAry == null)
			return;
		for (int i = 0; i < CurrentGround.ElmDataAry.Length; i++)
		{
			if (CurrentGround.ElmDataAry[i] != null)
				CurrentGround.ElmDataAry[i].SetAtlas(cAtlas);
		}
	}

	/// <summary>
	/// 地圖物件的父物件
	/// </summary>
	public Transform ElementParent
	{
		get { return m_trElement; }
	}

	private void SetSpriteAtlas(UISprite cSp, COneDownloadRec cDown, string strSpriteName)
	{
		UIAtlas cAtlas = GetDownloadedAtlas(cDown);
		if (cSp == null || cAtlas == null)
			return;
		cSp.atlas = cAtlas;
		cSp.spriteName = strSpriteName;
		cSp.MakePixelPerfect();
		g_Func.SetGOActive(cSp.gameObject, true);
	}

	private static UIAtlas GetDownloadedAtlas(COneDownloadRec cDown)
	{
		// Returns null until the download has finished with an asset bundle. Callers then skip the
		// step.
		if (cDown == null || cDown.CompleteWWW == null || cDown.CompleteWWW.assetBundle == null)
			return null;
		// Loads the asset named after the download file and uses its UIAtlas.
		GameObject goAtlas = cDown.CompleteWWW.assetBundle.Load(cDown.DownloadFileName) as GameObject;
		return (goAtlas != null) ? goAtlas.GetComponent<UIAtlas>() : null;
	}

	private UISprite FindSprite(string strName)
	{
		Transform trSp = transform.FindChild(strName);
		return (trSp != null) ? trSp.GetComponent<UISprite>() : null;
	}
	#endregion

	#region 場景事件
	/// <summary>
	/// 載入場景後 : 主角放上地圖
	/// </summary>
	public void MainEveScenePrepare()
	{
		Cplayer cMain = MainPlayer;
		if (cMain == null || cMain.Role == null)
			return;
		// Putting the role under the map is what lets RefreshMap run, because that method checks
		// this parent.
		cMain.Role.transform.parent = transform;
		cMain.Role.transform.localScale = Vector3.one;
		g_Func.SetGOActive(cMain.Role.gameObject, true);
		cMain.SetMapXY(cMain.DestX, cMain.DestY, false);
		// A fighting follower is shown only when the player is not in a team.
		if (cMain.GoFightNpc != null && cMain.TeamStatus == Game.Type.Role.E_TeamStatus.None)
			cMain.GoFightNpc.Visible = true;
	}

	/// <summary>
	/// 事件讀入後 : 產生地圖 Npc 的顯示
	/// </summary>
	public void SetEvent()
	{
		NowScene.ShowAllMapNpc();
		NowScene.CheckMapNpcShow(PlayerSeenRect);
	}

	/// <summary>
	/// 整張地圖重新整理
	/// </summary>
	public void DoMapRefresh()
	{
		AfterMapAtlasDownload();
		SetSceneLight();
		CallMazeDownload();
		RefreshMap(true);
	}

	/// <summary>
	/// 迷宮地圖 : 下載迷宮世界 (完成後由 CGroundManager 放到地圖上)
	/// </summary>
	private void CallMazeDownload()
	{
		// Runs once per map, and only for loaded ground whose maze kind is not zero. The flag
		// stops repeat downloads on later refreshes.
		if (m_bMazeDown || !CurrentGround.IsCompleteLoaded || CurrentGround.byMazeKind == 0)
			return;
		m_bMazeDown = true;
		WL.CallDownload(CGroundManager.C_MazeWorldName + "_" + SceneNum, "Map/", (int)E_PrefabUseType.MazeWorld);
	}

	/// <summary>
	/// 攝影機跟著主角(地圖不動, 角色以世界座標行走), 並更新可視範圍內的顯示
	/// </summary>
	public void RefreshMap(bool bForce = true)
	{
		Cplayer cMain = MainPlayer;
		// Does nothing until MainEveScenePrepare has put the role under this map.
		if (cMain == null || cMain.Role == null || cMain.Role.transform.parent != transform)
			return;
		Camera cCam = WL.MainCamera;
		if (cCam != null)
		{
			Vector3 v3Pos = cMain.Role.transform.position;
			// The camera keeps its own z and takes only the role's world x and y.
			Vector3 v3CamPos = new Vector3(v3Pos.x, v3Pos.y, cCam.transform.position.z);
			// With bForce false, nothing happens when the camera is already over the role,
			// including the NPC visibility check.
			if (!bForce && v3CamPos == cCam.transform.position)
				return;
			cCam.transform.position = v3CamPos;
		}
		UpdateSeenRect();
		NowScene.CheckMapNpcShow(PlayerSeenRect);
	}

	private void UpdateSeenRect()
	{
		Cplayer cMain = MainPlayer;
		if (cMain == null || cMain.Role == null)
			return;
		Vector3 v3Pos = cMain.Role.transform.localPosition;
		// The screen size centered on the role, plus 128 on every side. At role (1000, 500) on a
		// 1280×720 screen this gives x 232, y 12, width 1536 and height 976.
		PlayerSeenRect = new Rect(v3Pos.x - Screen.width / 2f - C_SeenMargin, v3Pos.y - Screen.height / 2f - C_SeenMargin,
			Screen.width + C_SeenMargin * 2f, Screen.height + C_SeenMargin * 2f);
	}

	/// <summary>
	/// 主角換裝後重新顯示外觀
	/// </summary>
	public void UpdateRoleFace()
	{
		if (MainPlayer != null)
			MainPlayer.DoRefreshBodyOff();
	}

	/// <summary>
	/// 時裝外型改變後重新顯示
	/// </summary>
	public void ShowModelingEquip()
	{
		UpdateRoleFace();
		if (UIHandle.UI_ItemForm != null)
			UIHandle.UI_ItemForm.OnShowStateChange();
	}
	#endregion

	#region 尋路行走
	/// <summary>
	/// 尋路並走到地圖座標
	/// </summary>
	public bool FindPathAndWalk(Vector3 v3MapPos)
	{
		Cplayer cMain = MainPlayer;
		if (cMain == null || cMain.Role == null || WL.GameManager == null || WL.GameManager.AStarPathSearch == null)
			return false;
		// The target is stored before searching so DoSearchPath_AfterInterrupt can search again
		// for it later.
		m_v3Dest = v3MapPos;
		m_bHasDest = true;
		List<Vector3> lstPath = WL.GameManager.AStarPathSearch.FindMapPath(cMain.Role.transform.localPosition, v3MapPos, cMain.TrafficWayKind);
		m_lstPath.Clear();
		// A null path means the target cannot be reached, so the stored target and the mini-map
		// flag are dropped.
		if (lstPath == null)
		{
			m_bHasDest = false;
			mbWalkFromMiniMap = false;
			return false;
		}
		m_lstPath.AddRange(lstPath);
		// An empty path means the player is already there.
		cMain.Arrive = m_lstPath.Count == 0;
		return true;
	}

	/// <summary>
	/// 被打斷後 (例如交通工具損壞) 依原目的地重新尋路
	/// </summary>
	public void DoSearchPath_AfterInterrupt()
	{
		if (m_bHasDest)
			FindPathAndWalk(m_v3Dest);
	}

	/// <summary>
	/// 主角停止行走
	/// </summary>
	public void RoleStopMove()
	{
		m_lstPath.Clear();
		m_bHasDest = false;
		mbWalkFromMiniMap = false;
		Cplayer cMain = MainPlayer;
		if (cMain == null)
			return;
		cMain.Arrive = true;
		if (cMain.Role != null)
			cMain.Role.StopMove();
	}

	// 一個區塊走完再走下一個, 並通知伺服器
	private void UpdatePathWalk()
	{
		if (m_lstPath.Count == 0)
			return;
		Cplayer cMain = MainPlayer;
		if (cMain == null || cMain.Role == null)
		{
			m_lstPath.Clear();
			return;
		}
		// The next point is taken only after the previous walk has finished, which gives one path
		// point per walk.
		if (cMain.Role.IsWalking)
			return;
		Vector3 v3Next = m_lstPath[0];
		m_lstPath.RemoveAt(0);
		cMain.Role.WalkTo_MapPt(v3Next.x, v3Next.y);
		// The server is told the block position of each point as walking to it starts.
		Vector3 v3Block = gGameRuleFunc.MapToBlockPos(v3Next);
		if (WL.GameManager.FConnect != null)
			WL.GameManager.FConnect.SedMessage((byte)MsgMainType.CM_Walk, C_Walk_Move,
				CBaseConnect.WordToChar((ushort)v3Block.x) + CBaseConnect.WordToChar((ushort)v3Block.y));
		// After the last point is taken, the target is forgotten and the player is marked as
		// arrived.
		if (m_lstPath.Count == 0)
		{
			m_bHasDest = false;
			mbWalkFromMiniMap = false;
			cMain.Arrive = true;
		}
	}

	/// <summary>
	/// 家園地板按下 : 走到該格
	/// </summary>
	public void InHousePressDo()
	{
		// Set before the checks, so a later release triggers a camera refresh even when this press
		// had no touch or role.
		m_bHousePress = true;
		Cplayer cMain = MainPlayer;
		if (UICamera.currentTouch == null || UICamera.currentTouch.pressed == null || cMain == null || cMain.Role == null)
			return;
		// Drops any path so UpdatePathWalk does not pull the role away from the pressed tile.
		m_lstPath.Clear();
		cMain.Role.WalkTo(UICamera.currentTouch.pressed.transform.position);
	}

	/// <summary>
	/// 家園地板放開
	/// </summary>
	public void ReleaseDo()
	{
		if (!m_bHousePress)
			return;
		m_bHousePress = false;
		// The camera is moved only when the role is standing still. bForce false skips it when the
		// camera is already in place.
		if (MainPlayer != null && MainPlayer.Role != null && !MainPlayer.Role.IsWalking)
			RefreshMap(false);
	}
	#endregion
}
