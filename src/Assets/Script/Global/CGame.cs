/*
 * Keeps one persistent object that owns the client's manager components, drives scene changes and
 * routes download results. Awake creates the loading-picture, download, version, pre-start,
 * server-IP and stream managers. Start then builds the data holder and the gameplay managers and
 * loads the login scene. Every manager made through CreateMonoMgr is a component on this same
 * object and is recorded in m_tMgrList, which OnDestroy tears down in reverse order. Scene loads
 * start in DoLoadLevel; Update then polls until Unity finishes, and OnCompleteLoadLevelDo finishes
 * per-scene setup. Download callbacks dispatch on DataType and UseKind to the matching manager.
 */
using UnityEngine;
using Game.Type;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using PrisaVio_DLL.DebugLog;
using Game;
using Game.Download;
using Game.Connect;
using Game.Logic;
using Game.Data;
using Game.Utility;
/// <summary>
/// The plain manager getters below return their fields directly, so they yield null until Start has
/// run CreateGameLogicManager.
/// </summary>
public class CGame : MonoBehaviour
{
	//除錯用的常數
	#region 除錯用
	public bool fLogDataLoad = false;
	public bool LogConnect = false;
	public bool LogAllPacket = false;
	public bool LogDownload = false;
	public bool logDeepDownload = false;
	public bool LogVoiceDownload = false;
	public bool LogFightDebug = false;
	public bool LogMemoryState = false;
	public bool logGuidePath = false;
	
	public bool useLocalGSIp = false;
	public bool devDownloadUrl = false;
	public bool loadEditorData = false;
	public bool loadEditorPrefabs = false;
	public bool loadEditorFightLightData = false;
	public bool load3dFightlight = false;
	
	/// <summary>
	/// This is the inspector copy of the on-screen log switch. Each read of fShowDebugLogOnScreen
	/// pushes it into G_ScreenLog, so toggling it in the inspector takes effect on the next read.
	/// </summary>
	public bool deveDbgLogOnScreen = false;
	public bool fShowDebugLogOnScreen
	{
		get
		{
			if (deveDbgLogOnScreen != G_ScreenLog.isShowOnScreen)
			{
				G_ScreenLog.isShowOnScreen = deveDbgLogOnScreen;
			}
			return G_ScreenLog.isShowOnScreen;
		}
		set
		{
			deveDbgLogOnScreen = value;
			G_ScreenLog.isShowOnScreen = value;
		}
	}
	private enum E_DbgShowType : byte
	{
		None = 0,
		ShowAll = 1,
		ShowF8 = 2
	};
	
	
	public bool deveAutoLoginSameIP = true;
	public bool deveShowEventStatus = false;
	public bool deveShowPathFindInfo = false;
	public bool deveShowPlayerPos = false;
	public bool deveShowMapNpcMoveInfo = false;
	public bool deveShowFNpcInfo = false;
	public bool deveShowTrafficInfo = false;
	public bool deveShowLoadingPicNeedSrc = false;
	public bool deveShowLoginState = false;
	public bool deveShowFPS = false;
	public bool deveShowGSIp = false;
	/// <summary>
	/// Reads are always false and writes are discarded, so this switch cannot turn anything on.
	/// </summary>
	public bool deveShowAllOtherPlayers
	{
		get { return false;}
		set { Game.Utility.g_Func.Nothing();}
	}
	public bool isNoShrinkPath = false;
	public bool isShowUseItem = false;
	
	#endregion
	public CTRE_ItemGrid PubTestItemGrid1;
	//==============確定給外界的參考
	//同時等候時間最久的連線
	private Game.Connect.CConnect	m_FConnect = null;
	//在登入前作更新動作的管理類別
	public UH_CBeforeGameStartDownloadsHandler BeforeGameStartDownloadHandler { get; private set; }
	/// <summary>
	/// Filled in CreateGameLogicManager and exposed through PreloadUI; null before Start.
	/// </summary>
	private CSpecPreloadUI m_cPreloadUI = null;
	//登入介面
	private CUI_Login m_UILogin = null;
	//資料下載管理類別
	public Game.Download.CDownloadManager DownloadManager { get; private set; }
	//處理遊戲開始時顯示的Loading舞台圖
	public CLoadingAnimManager NowLoadingPicMgr { get; private set; }
	//內部地圖、npc檔的下載位置
	private Game.Data.CDownloadUrlPathData m_cDownloadUrlPathData;
	//各種遊戲圖形的存放與管理位置
	private CAtlasManager m_AtlasManager = null;
	//劇情事件管理 
	private Game.Logic.CEventManage m_cEventManage = null;
	//玩家腳色的管理位置
	private Game.Logic.CHumManage m_HumManage = null;
	//物件(採集寶箱等等物件)的控制，這些物件都是跟著地圖而來
	private CThingManage m_ThingManage;
	private CSpecPreloadMap m_cPreloadMapHnd = null;
	//地圖管理
	private CMap m_MapManage = null;
	//戰鬥的控制類別
	private CFightManager m_FightManage = null;
	//Movie動畫檔案的管理類別
	private Game.Data.CMovieObjDataManager m_MovieDataMgr = null;
	//管理特殊跳轉事件的管理類別
	public CStreamManager StreamManager { get; private set; }
	//城堡管理類別
	private Game.Logic.CCastleManage m_cCastleManage = null;
	//固定動作Npc物件的管理
	private CFNpcManager m_FNpcManage = null;
	//物件管理
	private CUtensilManage m_UtensilManage = null;
	//私家田管理
	private CHouseManager m_HouseManager = null;
	//NPC貿易的控制管理
	private CTrafficManage m_cTrafficManager = null;
	//陣營管理
	private CCampManager m_CampManager = null;
	//地上物品(掉落)的控制管理
	private Game.Logic.CGroundGoodManager m_GoodManager = null;
	//主角武裝裝備槽管理
	private CEquipManager m_EquipManage = null;
	//Audio聲音播放的控制管理
	private CAudioManager	m_AudioManage = null;
	//旅館管理
	private CINNManager m_InnManager = null;
	//參加戰鬥的管理
	private CJoinFightManager m_JoinFightManager = null;
	//遊戲中系統記錄用的flag
	private CSystemFlagManager m_SystemFlagManger = null;
	//商店處理類別
	private CShoppingManager m_ShoppingManager = null;
	//幸運袋處理類別
	private CLuckyBagManager m_LuckyBagManager = null;
	//管理飄浮文字的類別
	private CFlyMsgManager m_FlyMsgManager =null;
	//管理全遊戲的Effect類別
	private CEffectManager m_EffectManager = null;
	//處理隊伍的類別
	private CTeamManager m_TeamManagter = null;
	//好友管理
	private CFriendManager m_FriendManager = null;
	//倉庫管理
	private CStorageManager m_StorageManager =null;
	//黑名單管理
	private CBlackNameListManager m_BlackNameListManager = null;
	//變身管理
	private CChangeBodyManager m_ChangeBodyManager = null;
	//行動表管理
	private CActivityManage m_cActivityManage = null;
	//公會管理
	private COrganManager m_OrganManager = null;
	//任務指引
	private CMissionGuideManager	m_cMissionGuideMgr = null;
	//記憶體的管理
	private CMemoryManager m_MemoryManager = null;
	//PK管理
	private CPkManager m_PkManager = null;
	//廣告管理
	private CAdvertisementManager m_AdvertisementManager = null;
	//挂机管理
	private CHangingNetManager m_HangingNetManager = null;
	//自動採集
	private CAutoGatherManage m_AutoGatherManage = null;
	//線上抽獎
	private COnlineLotteryManager m_OnlineLotteryManager = null; 
	//行動表的管理
	private CActivityListManage m_cActivityListManage = null;
	private CUpgradeAbilityManage m_UpgradeAbilityManage = null;
	private CPotentialEnergyManager m_PotentialEnergyManager = null;
	//混淆石管理
	private CConfuseStoneManager m_ConfuseStoneManager = null;
	private CAStarPathSearch m_AStarPathSearch = null;
	//修理管理
	private CRepairManager m_RepairManager = null;
	//GPS管理
	private CGPSManager m_GPSManager=null;
	//拆卸管理
	private CDismantleManager m_DismantleManager = null;
	//表情管理
	private CEmotiomActionManager m_EmotiomActionManager = null;
	//跳换服管理
	private CChangeServerManager m_ChangeServerManager = null;
	
	private GStoreKitManager m_GStoreKitManager = null;

	//遊戲預設字型
	public Font DefaultFont;
	
	//取得服務器的時間
	public double ServerTime = 0.0;
	//伺服器初始遊戲資料
	public string strServerIni = "";
	//確認檔案的版本
	//取得伺服器版本的類別
	public CPackageVersionManager PackageVersionManager { get; private set; }
	//伺服器的IPTextAsset
	public TextAsset defaultServerIpFile;
	//地圖下載路徑檔案
	public TextAsset txtDownloadurlPathFile;
	//取得伺服器的IP參數
	public Game.Data.CServerIPData SerIPData { get; private set; }
	//服務器ID
	private ushort m_wServerID = 0;
	/// <summary>
	/// Set by RevServerID from the login reply.
	/// </summary>
	public ushort ServerID
	{
		get	{	return m_wServerID; }
		set { m_wServerID = value; }
	}
	//服務器名稱
	private string m_ServerName = "";
	public string ServerName
	{
		get	{	return m_ServerName;	}
		set	{	m_ServerName = value;	}
	}
	//登入完成時要移除的Loading來源
	private string m_RemoveNowLoading_On_Login = "";
	/// <summary>
	/// This is a key handed to NowLoadingPicMgr. OnCompleteLoadLevelDo removes it the next time the
	/// game scene finishes loading and then empties it, so each assignment is acted on once.
	/// </summary>
	public string mRemoveNowLoading_On_Login
	{
		get	{	return m_RemoveNowLoading_On_Login;	}
		set	{	m_RemoveNowLoading_On_Login = value;	}
	}
	public Game.Data.CDownloadUrlPathData DownloadUrlPathData
	{
		get	{	return m_cDownloadUrlPathData;	}
		private set	{	m_cDownloadUrlPathData = value;	}
	}
	//通知是否等到系統訊息
	public bool IsGetChatPack = false;
	public GameObject sysMsgForm;
	/// <summary>
	/// Cleared by DisconnectToLogin and OnLogoutClear, so buffered lines do not survive a logout.
	/// </summary>
	public List<string> ChatListBuff = new List<string>();	
	//限制Game運作的總體狀態。
	private Game.Type.RGameStatus m_rGameStatus = new Game.Type.RGameStatus();
	//目前玩家是否在遊戲中。
	//在地圖上，玩家可以走動的狀態
	private bool m_bInGame = false;
	//正在讀取的AsyncOperation
	private AsyncOperation m_LoadLevelAsync = null;
	//是否確定準備進遊戲場景的旗標。
	private bool m_bReadyChangePlayerScene = false;
	//所有如果有這個數值不等於零，此遊戲的LoadLevelAsync會等待為0才進到GameScene
	//另一個意義是，有不為零，會自動填入讀取遞增需求為1，有另一值為2
	private int m_iChangePlayerSceneVal = 0;
	
	#region 管理類別的取用
	/// <summary>
	/// Created on first read through CreateMonoMgr, so it joins m_tMgrList. Once WL.GameClosed is
	/// set, no new connection is created and null can be returned, which is why Update checks for
	/// null.
	/// </summary>
	public Game.Connect.CConnect FConnect
	{
		get
		{
			if (m_FConnect == null && !WL.GameClosed)
			{
				m_FConnect = this.CreateMonoMgr<Game.Connect.CConnect>();
			}
			return m_FConnect;
		}
	}
	/// <summary>
	/// Found on the scene object named "UI Root", and the component is added there if absent.
	/// Returns null while that object is missing or after the game is closed, and tries again on
	/// the next read.
	/// </summary>
	public CAtlasManager AtlasManager
	{
		get
		{
			if (m_AtlasManager == null)
			{
				if (WL.GameClosed) return null;
				GameObject obj = GameObject.Find("UI Root");
				if (obj == null) return null;
				m_AtlasManager = obj.GetComponent<CAtlasManager>();
				if (!m_AtlasManager)
				{
					m_AtlasManager = obj.AddComponent<CAtlasManager>();
				}
			}
			return m_AtlasManager;
		}
		set
		{
			// Assigning a different instance destroys the old component first; assigning the same
			// instance leaves it alone.
			if (m_AtlasManager != null && m_AtlasManager != value)
			{
				g_Func.DestroyAndGC(m_AtlasManager, false, false);
				m_AtlasManager = null;
			}
			m_AtlasManager = value;
		}
	}
	public CUI_Login UILogin
	{
		get
		{
			if (m_UILogin == null)
			{
				// Looked up by name on every read until found, so it stays null in scenes without
				// a UI_Login object.
				GameObject obj = GameObject.Find("UI_Login");
				if (obj) m_UILogin = obj.GetComponent<CUI_Login>();
			}
			return m_UILogin;
		}
	}
	public CSpecPreloadUI PreloadUI { get { return m_cPreloadUI; } }
	public Game.Logic.CEventManage EventManage { get { return m_cEventManage; } }
	public CEquipManager EquipManage { get { return m_EquipManage; } }
	public CStorageManager StorageManager { get { return m_StorageManager; } }
	public CAudioManager AudioManage { get { return m_AudioManage; } }
	public Game.Logic.CHumManage HumManage { get { return m_HumManage; } }
	public CThingManage ThingManage { get { return m_ThingManage; } }
	public Game.Type.RGameStatus CurrGameStatus { get { return m_rGameStatus; } }
	public CSpecPreloadMap PreloadMapHnd { get { return m_cPreloadMapHnd; } }
	public CMap MapManage
	{
		get
		{
			// Cached after the first find of the object named Map. OnBeforeLoadLevel clears the
			// cache so the next scene's map is found afresh.
			if (m_MapManage == null)
			{
				GameObject mapObj = GameObject.Find("Map");
				if (mapObj == null) return null;
				Transform trMap = mapObj.transform;
				if (trMap != null)
					m_MapManage = trMap.GetComponent<CMap>();
				else
					WL.DebugLog.AddErrLog("找不到地圖物件");
			}
			return m_MapManage;
		}
	}
	public Game.Data.CMovieObjDataManager MovieDataMgr { get { return m_MovieDataMgr; } }
	public CFightManager FightManage { get { return m_FightManage; } }
	public Game.Logic.CCastleManage CastleManage { get { return m_cCastleManage; } }
	public CFNpcManager FNpcManage { get { return m_FNpcManage; } }
	public CUtensilManage UtensilManage { get { return m_UtensilManage; } }
	public CHouseManager HouseManager
	{
		get
		{
			// Searched as the House child of WL.GameRootObj; stays null and is retried while that
			// root or child is absent.
			if (m_HouseManager == null && WL.GameRootObj != null)
			{
				Transform trHouse = WL.GameRootObj.transform.FindChild("House");
				if (trHouse != null) m_HouseManager = trHouse.GetComponent<CHouseManager>();
			}
			return m_HouseManager;
		}
	}
	public CTrafficManage TrafficMgr { get { return m_cTrafficManager; } }
	public CCampManager CampManager { get { return m_CampManager; } }
	public Game.Logic.CGroundGoodManager GoodManager { get { return m_GoodManager; } }
	public CINNManager INNManager { get { return m_InnManager; } }
	public CJoinFightManager JoinFightMnager { get { return m_JoinFightManager; } }
	public CSystemFlagManager SystemFlagManager { get { return m_SystemFlagManger; } }
	public CShoppingManager ShoppingManager { get { return m_ShoppingManager; } }
	public CLuckyBagManager LuckyBagManager { get { return m_LuckyBagManager; } }
	public CFlyMsgManager FlyMsgManager { get { return m_FlyMsgManager; } }
	public CEffectManager EffectManager { get { return m_EffectManager; } }
	public CTeamManager TeamManager { get { return m_TeamManagter; } }
	public CFriendManager FriendManager { get { return m_FriendManager; } }
	public CBlackNameListManager BlackNameListManager { get { return m_BlackNameListManager; } }
	public CChangeBodyManager ChangeBodyManager { get { return m_ChangeBodyManager; } }
	public CActivityManage ActivityMng { get { return m_cActivityManage; } }
	public CActivityListManage ActivityListManage { get { return m_cActivityListManage; } }
	public COrganManager OrganManager { get { return m_OrganManager; } }
	public CMissionGuideManager MissionGuide { get { return m_cMissionGuideMgr; } }
	public CMemoryManager MemoryManager { get { return m_MemoryManager; } }
	public CPkManager PkManager { get { return m_PkManager; } }
	public CAdvertisementManager AdvertisementManager { get { return m_AdvertisementManager; } }
	public CHangingNetManager HangingNetManager { get { return m_HangingNetManager; } }
	public CAutoGatherManage AutoGatherManage { get { return m_AutoGatherManage; } }
	public COnlineLotteryManager OnlineLotteryManager { get { return m_OnlineLotteryManager; } }
	public CUpgradeAbilityManage UpgradeAbilityManage { get { return m_UpgradeAbilityManage; } }
	public CPotentialEnergyManager PotentialEnergyManager { get { return m_PotentialEnergyManager; } }
	public CConfuseStoneManager ConfuseStoneManager { get { return m_ConfuseStoneManager; } }
	public CAStarPathSearch AStarPathSearch { get { return m_AStarPathSearch; } }
	public CRepairManager RepairManager { get { return m_RepairManager; } }
	public CGPSManager GPSManager { get { return m_GPSManager; } }
	public CDismantleManager DismantleManager { get { return m_DismantleManager; } }
	public CEmotiomActionManager EmotiomActionManager { get { return m_EmotiomActionManager; } }
	public CChangeServerManager ChangeServerManager { get { return m_ChangeServerManager; } }
	public GStoreKitManager StoreKitManager { get { return m_GStoreKitManager; } }
	public bool InGame
	{
		get { return m_bInGame; }
		private set { m_bInGame = value; }
	}
	public AsyncOperation LoadLevelAO { get { return m_LoadLevelAsync; } }
	public bool IsPreparingNextScene { get { return m_bReadyChangePlayerScene; } }
	#endregion
	
	//遊戲開始的Awake中呼叫
	void Awake()
	{
		// Keeps this object alive across LoadLevelAsync calls, so every manager component added to
		// it survives scene changes. The game also keeps running in the background, targets 60
		// frames per second and uses sleepTimeout -1 (Unity's NeverSleep) to keep the screen on.
		DontDestroyOnLoad(gameObject);
		Application.runInBackground = true;//在背景時還是繼續執行
		Application.targetFrameRate = 60; 
		Screen.sleepTimeout = -1;
		// GameClosed is cleared before any lazy getter runs, because FConnect and AtlasManager
		// refuse to create or find managers while it is set.
		WL.GameClosed = false;

		OnAwakeInitialize();
	}
	//遊戲Awake時，順便作的事件初始化
	void OnAwakeInitialize()
	{
		//先把LoadingPic生成
		if (!NowLoadingPicMgr) NowLoadingPicMgr = this.CreateMonoMgr<CLoadingAnimManager>();
		// Registers this object as a reason to show the loading picture; Start removes the same
		// key once the login scene load has been issued.
		NowLoadingPicMgr.NeedShowLoadAdd(this);
		
		G_ScreenLog.Initial(false, this.deveDbgLogOnScreen);
		//初始化連續文字常數表
		GTransWordsFunc.Load_LocalStringWordsTable();
		
		//先建立網路下載管理類別
		if (m_cDownloadUrlPathData == null)
		{
			m_cDownloadUrlPathData = this.CreateMonoMgr<Game.Data.CDownloadUrlPathData>();	
		}
		
		if (!DownloadManager)
		{
			DownloadManager = this.CreateMonoMgr<Game.Download.CDownloadManager>();
			// Completion and failure of every download are routed back to ProcessCompleteDownload
			// and ProcessFailDownload in this class.
			DownloadManager.Initialize(3, 
				new Game.Download.FuncAfterDownloadDo(ProcessCompleteDownload), 
				new Game.Download.FuncAfterDownloadDo(ProcessFailDownload));
			DownloadManager.SetMaxDownloadPerOnceUpdate(20);
		}
		
		//版本管理
		if (PackageVersionManager == null)
			PackageVersionManager = this.CreateMonoMgr<Game.Download.CPackageVersionManager>();
		
		//登入前的檢查總類別
		if (!BeforeGameStartDownloadHandler)
		{
			BeforeGameStartDownloadHandler = this.CreateMonoMgr<UH_CBeforeGameStartDownloadsHandler>();
		}
		
		if (!SerIPData)
		{
			SerIPData = this.CreateMonoMgr<Game.Data.CServerIPData>();
		}
		
		if (!StreamManager)
		{
			StreamManager = this.CreateMonoMgr<CStreamManager>();
		}
		
		// Created here and destroyed in OnDestroy.
		PubTestItemGrid1 = CTRE_ItemGrid.Create(50, 50);
	}
	//開始遊戲時要作的事，此時已經在登入介面
	void Start()
	{		
		//開始創造遊戲中的只有管理作用的物件==========
		#region 遊戲管理物件的創造
		
		//1.創造Data管理物件
		this.CreateGameDataManager();
		
		//2.創造遊戲中的管理類別
		this.CreateGameLogicManager();
		// The login scene is requested only after both creation steps, so HumManage and FNpcManage
		// exist when OnCompleteLoadLevelDo handles LoginScreen. Because the target is LoginScreen,
		// OnBeforeLoadLevel runs OnLogoutClear first, and no loading picture is added for this
		// load.
		DoLoadLevel(E_GameScene.LoginScreen);
		
		// Matches the NeedShowLoadAdd(this) made in OnAwakeInitialize.
		NowLoadingPicMgr.NeedShowLoadRemove(this);
		InitFlurry();
		
		// Facebook
		CallFBInit();
		FB.ActivateApp();
	}
	//創俱遊戲中的類別與常駐類別
	void CreateGameDataManager()
	{
		// Reuses a DataManagerObj already in the scene, otherwise creates one and keeps it across
		// loads. DataMgrs.Handler is set to its DataMgrs component, which is added if missing;
		// OnDestroy destroys this object separately from the managers.
		GameObject obj = GameObject.Find("DataManagerObj");
		if (obj == null)
		{
			obj = new GameObject("DataManagerObj");
			DontDestroyOnLoad(obj);
		}
		
		DataMgrs.Handler = obj.GetComponent<DataMgrs>();
		if (DataMgrs.Handler == null)
		{
			DataMgrs.Handler = obj.AddComponent<DataMgrs>();
		}
	}
	/// <summary>
	/// Returns the component of type T on this object, adding it only when absent; the add is
	/// wrapped in a CMW memory watch. The component is recorded in m_tMgrList once. Calling it
	/// twice for the same type yields the same instance, so repeated creation calls do not
	/// duplicate managers.
	/// </summary>
	private T CreateMonoMgr<T>() where T : MonoBehaviour
	{
		T cStatMgr = gameObject.GetComponent<T>();
		if (!cStatMgr)
		{
			CMW.Start(typeof(T).ToString(), E_MemWatchKind.OnCreate);
			cStatMgr = gameObject.AddComponent<T>();
			CMW.Stop();
		}
		// The list is created on first use; OnDestroy sets it back to null.
		if (m_tMgrList == null) m_tMgrList = new List<MonoBehaviour>();
		if (!m_tMgrList.Contains(cStatMgr)) m_tMgrList.Add(cStatMgr);
		return cStatMgr;
	}
	//產生地圖遊戲當中的物件
	public void CreateGameLogicManager()
	{
		//0.
		m_cPreloadUI = this.CreateMonoMgr<CSpecPreloadUI>();
		
		//1.
		m_cEventManage = this.CreateMonoMgr<Game.Logic.CEventManage>();

		// Creation order here is also registration order in m_tMgrList. Because OnDestroy destroys
		// in reverse, managers created later are torn down first.
		m_SystemFlagManger = this.CreateMonoMgr<CSystemFlagManager>();

		//2.
		m_HumManage = this.CreateMonoMgr<Game.Logic.CHumManage>();
		
		//3.
		m_ThingManage = this.CreateMonoMgr<CThingManage>();
		
		//4.
		m_MovieDataMgr = this.CreateMonoMgr<Game.Data.CMovieObjDataManager>();
		
		//5.
		m_FightManage = this.CreateMonoMgr<CFightManager>();
		
		//6.
		m_cCastleManage = this.CreateMonoMgr<Game.Logic.CCastleManage>();
		
		//11.
		m_FNpcManage = this.CreateMonoMgr<CFNpcManager>();
		
		//交通管制
		m_cTrafficManager = this.CreateMonoMgr<CTrafficManage>();
		
		m_UtensilManage = this.CreateMonoMgr<CUtensilManage>();
		
		//17.
		m_CampManager = this.CreateMonoMgr<CCampManager>();
		
		//18.
		m_GoodManager = this.CreateMonoMgr<Game.Logic.CGroundGoodManager>();
		
		//20.
		m_EquipManage = this.CreateMonoMgr<CEquipManager>();
		
		//21.
		m_AudioManage = this.CreateMonoMgr<CAudioManager>();
		
		//21.
		m_InnManager = this.CreateMonoMgr<CINNManager>();
		
		//22.
		m_JoinFightManager = this.CreateMonoMgr<CJoinFightManager>();
		
		//23.
		m_ShoppingManager = this.CreateMonoMgr<CShoppingManager>();
		
		//24.
		m_LuckyBagManager = this.CreateMonoMgr<CLuckyBagManager>();
		
		//25.
		m_FlyMsgManager = this.CreateMonoMgr<CFlyMsgManager>();
		
		//26.
		m_EffectManager = this.CreateMonoMgr<CEffectManager>();
		
		//27.
		m_TeamManagter = this.CreateMonoMgr<CTeamManager>();
		
		//28.
		m_FriendManager = this.CreateMonoMgr<CFriendManager>();
		
		//29.
		m_StorageManager = this.CreateMonoMgr<CStorageManager>();
		m_BlackNameListManager = this.CreateMonoMgr<CBlackNameListManager>();
		m_ChangeBodyManager = this.CreateMonoMgr<CChangeBodyManager>();
		m_cActivityManage = this.CreateMonoMgr<CActivityManage>();
		m_cActivityListManage = this.CreateMonoMgr<CActivityListManage>();
		// Both download callbacks report Preload_MapAtlas results to this preloader, on success
		// and on failure alike.
		m_cPreloadMapHnd = this.CreateMonoMgr<CSpecPreloadMap>();
		
		m_OrganManager = this.CreateMonoMgr<COrganManager>();
		m_cMissionGuideMgr = this.CreateMonoMgr<CMissionGuideManager>();
		
		
		//47
		
		m_MemoryManager = this.CreateMonoMgr<CMemoryManager>();
		//48
		
		m_PkManager = this.CreateMonoMgr<CPkManager>();
		
		m_AdvertisementManager = this.CreateMonoMgr<CAdvertisementManager>();
		m_HangingNetManager = this.CreateMonoMgr<CHangingNetManager>();
		m_AutoGatherManage = this.CreateMonoMgr<CAutoGatherManage>();
		
		m_OnlineLotteryManager = this.CreateMonoMgr<COnlineLotteryManager>();
		m_UpgradeAbilityManage = this.CreateMonoMgr<CUpgradeAbilityManage>();
		m_PotentialEnergyManager = this.CreateMonoMgr<CPotentialEnergyManager>();
		m_ConfuseStoneManager = this.CreateMonoMgr<CConfuseStoneManager>();
		
		
		m_AStarPathSearch = this.CreateMonoMgr<CAStarPathSearch>();
		m_RepairManager = this.CreateMonoMgr<CRepairManager>();
		m_GPSManager = this.CreateMonoMgr<CGPSManager>();
		
		m_DismantleManager = this.CreateMonoMgr<CDismantleManager>();
		m_EmotiomActionManager = this.CreateMonoMgr<CEmotiomActionManager>();
		m_ChangeServerManager = this.CreateMonoMgr<CChangeServerManager>();
		m_GStoreKitManager = this.CreateMonoMgr<GStoreKitManager>();
		
		#endregion
	}
	/// <summary>
	/// Holds every component made by CreateMonoMgr in creation order, including the lazily created
	/// connection; OnDestroy walks it from the end.
	/// </summary>
	private List<MonoBehaviour> m_tMgrList = null;
	//遊戲結束時
	void OnDestroy()
	{
		// GameClosed is set first so the FConnect and AtlasManager getters cannot create or look
		// up managers while teardown is in progress.
		WL.GameClosed = true;
		UIHandle.OnGameFinalize();
		CDupFunc.ReleaseDupMaterials();
		if (m_tMgrList != null)
		{
			if (m_tMgrList.Count > 0)
			{
				// Walks from the last registered manager to the first, skipping entries already
				// destroyed. Each slot is nulled so the list holds no reference after destruction.
				for (int i = m_tMgrList.Count-1; i >= 0 ; i--)
				{
					if (m_tMgrList[i] != null) 
					{
						CMW.Start(m_tMgrList[i].GetType().ToString(), E_MemWatchKind.OnFinalize);
						g_Func.DestroyAndGC(m_tMgrList[i], false, true);
						m_tMgrList[i] = null;
						CMW.Stop();
					}
				}
				m_tMgrList.Clear();
			}
			m_tMgrList = null;
		}

		// The data holder lives on its own DataManagerObj, so it is destroyed apart from the
		// manager list.
		if (DataMgrs.Handler != null) 
			g_Func.DestroyAndGC(DataMgrs.Handler.gameObject);
		
		g_Func.DestroyAndGC(this.PubTestItemGrid1, false, false);
		
		GTransWordsFunc.Free_LocalStringWordsTable();
		
		Game.Type.CBaseClientObj.FreeAll();
		
		// Memory-watch records are printed only when WL.LogMemoryMsg is set; they are reset either
		// way.
		if (WL.LogMemoryMsg) 
			Debug.Log(CMW.OutputAllInfo());
		
		CMW.DoReset();

		WL.DestroyDebugLogObj();
		
		g_Func.DoOnceTryReleaseMem(false);
	}
	//遊戲結束時
	public void OnApplicationQuit()
	{
		//離開遊戲
		WL.GameClosed = true;
		// Ends the analytics session before asking Unity to quit.
		gFlurry.logEvent("OnApplicationQuit");
		gFlurry.onEndSession();
		Application.Quit();
	}
	
	//非常頻繁更新的狀態
	void Update()
	{
		WL.RealTimeNow = DateTime.Now;
		UpdateFPSCounter();
		
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			DoAskQuit();
		}
		
		//以下判斷載入一個新地圖
		UpdateCompleteLoadingLevel();
		//在跳換主場景開始前檢查的機制，主要是處理等待

		UpdateToPlayerGameScene();

		// The connection, event and character managers are driven from here, each only when it
		// exists.
		if (FConnect != null)	FConnect.DoUpdate();
		if (EventManage != null)	EventManage.DoUpdate();
		if (HumManage != null)		HumManage.Update();
		//==================================================
		if (DefaultFont == null)
		{
			// Until DefaultFont is set, each frame loads the FlyMsgLabel prefab from Resources and
			// takes its UILabel's trueTypeFont; once one is found the lookup stops.
			GameObject obj = (GameObject)Resources.Load("Prefabs/FlyMsgLabel");
			if (obj != null)
			{
				UILabel lbTest = obj.GetComponent<UILabel>();
				if (lbTest != null)
				{
					DefaultFont = lbTest.trueTypeFont;
				}
			}
		}
		CheckAndSetFormOnTop();
	}
	//每頻繁更新的狀態
	System.DateTime m_tNextDoGCTime = System.DateTime.Now.AddMinutes(3);
	void LateUpdate()
	{
		// Once the due time passes, the next one is moved two minutes ahead; nothing else happens
		// here.
		if (System.DateTime.Now < m_tNextDoGCTime) return;
		m_tNextDoGCTime = System.DateTime.Now.AddMinutes(2);
	}
	
	
	#region 發行時要確定關閉的動作
	private static void RegisterScreenPermentMsg(MonoBehaviour cMono)
	{
	}
	public static void LeaveScreenPermentMsg(MonoBehaviour cMono)
	{
	}
	public static void SetScreenPermentMsg(MonoBehaviour cMono, int iIndex, string strMsg)
	{
	}
	#endregion
	
	#region 除錯用的Global動作方法,註解表示發行版正式安裝
	#region FPS的計算器動作+顯示
	
	void UpdateFPSCounter()
	{
	}
	#endregion
	#region 發行時，X要關閉的功能
	public static void DoAskQuit()
	{
		// Confirming calls WL.GameManager.OnApplicationQuit; the cancel action comes from
		// g_Func.DoNothing.
		UIHandle.WarningMsgForm.showMsg(WL.GameManager.OnApplicationQuit, g_Func.DoNothing(), "確定結束遊戲?");
	}
	public static void DoAskLogout()
	{
		// Confirming calls WL.GameManager.OnConfirmLogout, which disconnects and loads the login
		// scene.
		UIHandle.WarningMsgForm.showMsg(WL.GameManager.OnConfirmLogout, g_Func.DoNothing(), "確定要登出遊戲?");
	}
	#endregion
	#endregion
	#region 控制遊戲劇情是否預備要進入主遊戲。
	/// <summary>
	/// Scene numbers of zero or below are ignored. Otherwise the ground data for that scene is
	/// prepared, and bit 1 of m_iChangePlayerSceneVal is set only if it is not already set.
	/// Starting from 0, two calls before the load still leave the value at 1.
	/// </summary>
	public void AddChangePlayerGameSceneNeed(int iSceneNum)
	{
		if (iSceneNum <= 0) return;
		
		Game.Data.DataMgrs.GroundData.PrepareNextGround(iSceneNum, null);
	
		//地圖資料的需求位元
		int iBit = 1;
		if ((m_iChangePlayerSceneVal & iBit) != iBit)
		{
			m_iChangePlayerSceneVal += iBit;
		}
	}
	/// <summary>
	/// Acts only while a switch is pending. A cancel clears the pending flag and the count
	/// together. Otherwise the need's enum value is subtracted, and UpdateToPlayerGameScene starts
	/// the load once the count is zero or below.
	/// </summary>
	public void DecChangePlayerGameSceneNeed(E_ChangePlrSceneNeed eNeed, bool bCancel = false)
	{
		if (!m_bReadyChangePlayerScene) return;
		if (bCancel)
		{
			m_bReadyChangePlayerScene = false;
			m_iChangePlayerSceneVal = 0;
		}
		else
		{
			m_iChangePlayerSceneVal -= (int)eNeed;
		}
	}
	/// <summary>設定遊戲開始前的一些準備條件</summary>
	public void StartChangePlayerGameScene(E_ChangePlrSceneNeed eNeed = E_ChangePlrSceneNeed.None)
	{
		// MapData registers the map need for the player's current scene. None adds nothing, so
		// with no earlier needs the game scene loads at once.
		switch (eNeed)
		{
		case E_ChangePlrSceneNeed.None:
			break;
		case E_ChangePlrSceneNeed.MapData:
			AddChangePlayerGameSceneNeed(WL.InGamePlayer.SceneNum);
			break;
		}
		
		
		// If any need is outstanding, the load is deferred to UpdateToPlayerGameScene instead of
		// being started here.
		if (m_iChangePlayerSceneVal == 0)
			DoLoadLevel(E_GameScene.GameScene);
		else
			m_bReadyChangePlayerScene = true;
	}
	/// <summary>Update，等待對於遊戲開始的條件都OK後，才進入遊戲場景。</summary>
	private void UpdateToPlayerGameScene()
	{
		// Runs every frame but fires once: the pending flag is cleared before loading, so the next
		// frame does not load again.
		if (!m_bReadyChangePlayerScene)	return;
		if (m_iChangePlayerSceneVal > 0) return;
		
		m_bReadyChangePlayerScene = false;
		DoLoadLevel(E_GameScene.GameScene);
	}
	#endregion
	#region 讀取遊戲中各場景LOADLEVEL相關事件
	//讀取某一個遊戲場景，同時開始處理其他事件
	public void DoLoadLevel(E_GameScene eTarget)
	{
		// The scene name comes from the target enum. A GameScene request is redirected to the
		// InHouse scene name when gGameRuleFunc.IsFurSysSceneNum accepts the player's scene
		// number. SceneStatus below still records GameScene, so OnCompleteLoadLevelDo runs its
		// GameScene branch for that scene too. An empty name aborts before any state changes.
		string strSceneName = gGameRuleFunc.PlayStatusEnumToSceneName(eTarget);
		if (eTarget == E_GameScene.GameScene && WL.InGamePlayer != null && gGameRuleFunc.IsFurSysSceneNum(WL.InGamePlayer.SceneNum)) strSceneName = gGameRuleFunc.PlayStatusEnumToSceneName(E_GameScene.InHouse);
		if (string.IsNullOrEmpty(strSceneName))
		{
			if (WL.IsDebug) WL.DebugLog.AddWarningLog("無效的Scene目標:" + eTarget.ToString());
			return;
		}
		
		// Cleanup for the outgoing scene runs before InGame is cleared and the status fields move
		// on.
		OnBeforeLoadLevel(eTarget);
		
		InGame = false;
		// BeforeScene keeps the scene being left; OnCompleteLoadLevelDo uses it to detect the
		// first entry from the login screen.
		m_rGameStatus.BeforeScene = m_rGameStatus.SceneStatus;
		m_rGameStatus.SceneStatus = eTarget;
		
		// If an earlier load is replaced, its key is removed here; otherwise it would stay
		// registered with the loading picture.
		if (m_LoadLevelAsync != null) NowLoadingPicMgr.NeedShowLoadRemove(m_LoadLevelAsync);
		m_LoadLevelAsync = Application.LoadLevelAsync(strSceneName);
		m_rGameStatus.LoadingStatus = E_LoadingStatus.LoadingLevel;
		//在連線前先不顯示
		if (m_rGameStatus.SceneStatus != E_GameScene.LoginScreen) NowLoadingPicMgr.NeedShowLoadAdd(m_LoadLevelAsync);
	}
	//內部呼叫，表示現在正在作讀取的動作
	public bool IsAsyncLoadingLevel()
	{
		// True from the start of a non-login load until OnCompleteLoadLevelDo sets Complete. The
		// login screen always reports false, even while it is loading.
		if (m_rGameStatus.SceneStatus == E_GameScene.LoginScreen || m_rGameStatus.LoadingStatus == E_LoadingStatus.Complete)
		{
			return false;
		}
		return true;
	}
	/// <summary>Update中呼叫，用來告知Loadlevel已經作完了</summary>
	private void UpdateCompleteLoadingLevel()
	{
		// NotYet and Complete are idle states, while LoadingLevel and LogicInitialize keep
		// polling. When Unity reports no level loading, status becomes LogicInitialize and the
		// per-scene setup runs. If that setup throws, Complete is never set and the setup is
		// attempted again on the next frame.
		if (CurrGameStatus.LoadingStatus == E_LoadingStatus.Complete || CurrGameStatus.LoadingStatus == E_LoadingStatus.NotYet)
			return;
		
		if (!Application.isLoadingLevel)
		{
			m_rGameStatus.LoadingStatus = E_LoadingStatus.LogicInitialize;
			OnCompleteLoadLevelDo();
		}
	}
	/// <summary>在LoadLevel前要作的事</summary>
	void OnBeforeLoadLevel(E_GameScene eNextScene)
	{
		// Going to the login screen is treated as a logout, so every manager's logout reset runs
		// before the scene changes.
		if (eNextScene == E_GameScene.LoginScreen) OnLogoutClear();
		
		//短訊息視窗先跟著3D橘頭走
		if (UIHandle.AC_shortMsgForm != null) UIHandle.AC_shortMsgForm.BeforeLoadLevelDo();
		//先取回黑幕視窗
		if (UIHandle.BlackMask != null) UIHandle.BlackMask.MoveToSafeParent();
		//取消UI遮蓋的視窗(保護登入用)
		UIHandle.DisappearAllCanCloseForm();
		//劇情動畫重置
		if (this.MovieDataMgr != null) this.MovieDataMgr.ResetMovieState();

		//小地圖的npc清除
		if (UIHandle.UI_MiniMapForm) UIHandle.UI_MiniMapForm.ClearMNpcObjList();
		
		// The player's own character and all other players are hidden before the old scene
		// unloads.
		if (WL.InGamePlayer && WL.InGamePlayer.Role) g_Func.SetGOActive(WL.InGamePlayer.Role, false);
		if (HumManage) HumManage.HideAllOtherPlayer();

		CDupFunc.ReleaseDupMaterials();
		//讀取場景前的記憶體清除動作
		m_MapManage = null;
		WL.DoOnceGC(false);
		
	}
	//讀取場景後要作的事
	private void OnCompleteLoadLevelDo()
	{
		// For GameScene, the map's main event is prepared before events are loaded and attached to
		// the map, and other players are added before InGame is set. InHouse needs no extra setup.
		// LoginScreen resets characters and fixed NPCs and starts the login music. The shared tail
		// releases this load's loading-picture key, restores moved UI, clears the fight light and
		// background streams, and finally marks loading Complete.
		switch (CurrGameStatus.SceneStatus)
		{
		case E_GameScene.GameScene://如果是進入遊戲場景
			if (MapManage != null)  MapManage.MainEveScenePrepare(); //主事件第3次登場，等場景Lodelevel結束，其他角色創造完成後。
			if (EventManage != null) EventManage.LoadEvent();
			if (MapManage != null)  MapManage.SetEvent();
			
			if (HumManage != null)
			{
				HumManage.AddOtherPlayersAllToScene();
			}
			//在lodelevel後呼叫之物件
			OnlineLotteryManager.CheckAndSetLotteryBtnActive();
			InGame = true; //進入遊戲
			
			
			NowScene.CurrMap.DoMapRefresh();

			//讀取完進入遊戲場景後，重設一些數值
			if (UIHandle.UI_PkForm != null) UIHandle.UI_PkForm.DoReset();
			
			if (PkManager != null) PkManager.ShowMainformPKBtnMsg();
			
			// Only a first entry straight from the login screen runs the new-player mission guide
			// and fetches news; later map changes skip this.
			switch (m_rGameStatus.BeforeScene)
			{
			case E_GameScene.LoginScreen:
				//初次進入遊戲場景時
				//第一次新遊戲的任務指引
				if (MissionGuide) MissionGuide.OnCompleteLoginInGame();
				UIHandle.Se_TalkMsgFormPlus.GetNews();
				break;
			}
			
			if (UIHandle.UI_MiniMapForm) UIHandle.UI_MiniMapForm.DoReset();
			
			WL.GameManager.ActivityListManage.SendUpdateActionListInfo();
			
			// The login loading key is removed once and then cleared, so later map loads do not
			// remove it again.
			if (!string.IsNullOrEmpty(mRemoveNowLoading_On_Login))
			{
				WL.GameManager.NowLoadingPicMgr.NeedShowLoadRemove(mRemoveNowLoading_On_Login);
				mRemoveNowLoading_On_Login = "";
			}
			
			if (WL.GameManager != null && WL.GameManager.CampManager != null) WL.GameManager.CampManager.ChangeCampSize();
			break;
		case E_GameScene.InHouse:
			break;
		case E_GameScene.LoginScreen:
			if (HumManage != null) HumManage.DoReset();
			if (FNpcManage != null) FNpcManage.Reset();
			WL.PlayBGM("BGM0013");
			break;
		}

		if (NowLoadingPicMgr)
		{
			NowLoadingPicMgr.OnAfterLoadLevel();
			//做關掉讀取郵件的動作
			NowLoadingPicMgr.NeedShowLoadRemove(m_LoadLevelAsync);
		}
		
		//短訊息視窗先跟著3D橘頭走
		if (UIHandle.AC_shortMsgForm != null)	UIHandle.AC_shortMsgForm.AfterLoadLevelDo();
		//歸還黑幕視窗至根群組
		if (UIHandle.BlackMask != null)			UIHandle.BlackMask.MoveBackToFormRoot();
		if (UIHandle.UI_FriendForm != null)		UIHandle.UI_FriendForm.ChangeSceneDo();
		if (UIHandle.UI_GuildForm != null)		UIHandle.UI_GuildForm.ChangeSceneDo();
		if (UIHandle.UI_PkForm != null)			UIHandle.UI_PkForm.ChangeSceneDo();
		//CFightLight
		CFightLight.ClearFightLightStream();
		CFightBGManager.ClearStream();
		//確保不是正式版時 直接關閉除錯面板
		if (!WL.IsDebug)
		{
			// In non-debug builds the debug form is destroyed after every load. It is found either
			// anywhere by name or as a child of WL.FormRoot.
			GameObject debugForm = GameObject.Find("DebugForm");
			if ((debugForm == null) && (WL.FormRoot != null))
			{
				Transform trTemp = WL.FormRoot.transform.FindChild("DebugForm");
				if (trTemp) debugForm = trTemp.gameObject;
			}
			if (debugForm) g_Func.DestroyAndGC(debugForm);
		}
		// Old resources are freed and a GC run happens before Complete is set, so
		// IsAsyncLoadingLevel stays true through this cleanup.
		WL.OnCompleteLoadlevelFreeOld();
		WL.DoOnceGC(true);
		m_rGameStatus.LoadingStatus = E_LoadingStatus.Complete;
		return;
	}
	#endregion
	#region 下載管理處理相關
	/// <summary>
	/// Returns false when no download manager exists, when DownloadManager.CheckOneNoMoreDo reports
	/// the file, or when StreamManager already holds a stream under that name. Any one of these is
	/// enough.
	/// </summary>
	public bool CheckCanDownload(string strFileName)
	{
		bool fCanDown = true;
		if (DownloadManager == null) fCanDown = false;
		if (DownloadManager.CheckOneNoMoreDo(strFileName)) fCanDown = false;
		if (StreamManager != null && StreamManager.CheckIsContainStream(strFileName)) fCanDown = false;
		
		return fCanDown;
	}
	/// <summary>
	/// A null record counts as handled. The record is marked Deleted, and cached downloads other
	/// than plain text and data-byte packages are first handed to StreamManager, which becomes the
	/// record's next handler. A failure there is logged but does not stop the type dispatch that
	/// follows. The result is the handler's return value; it is true for types with no handler or
	/// when AudioManage is absent, and false when a handler throws.
	/// </summary>
	private bool ProcessCompleteDownload(COneDownloadRec cDownload)
	{
		if (cDownload == null) return true;
		try
		{
			cDownload.Deleted = true;
			if (cDownload.DownToCache &&
			    cDownload.DataType != E_DownloadType.PureTextFile &&
			    cDownload.DataType != E_DownloadType.DataBytesPackage)
			{
				StreamManager.AddDownloadedStream(cDownload.DownloadFileName, cDownload.CompleteWWW, cDownload.DataType);
				cDownload.NextHandleManager = StreamManager;
			}
		}
		catch (System.Exception eg)
		{
			WL.DebugLog.AddErrLog("ProcessCompleteDownload 1 " + cDownload.DownloadFileName + " Err: " + eg.StackTrace);
		}
		try
		{
			switch (cDownload.DataType)
			{
			case E_DownloadType.SinglePrefab:
				return this.HndAfterPrefabDownloadDo(cDownload);
			case E_DownloadType.PureTextFile:
				return this.HndAfterDownloadTxt(cDownload);
			case E_DownloadType.DataBytesPackage:
				return DataMgrs.Handler.DoLoadFromDownload(cDownload);
			case E_DownloadType.MultiSound:
				if (AudioManage != null)	return AudioManage.AfterAudioSourceDownload(cDownload);
				break;
			case E_DownloadType.SingleAudioClip:
				if (AudioManage != null)	return AudioManage.AfterSingleAudioDownload(cDownload);
				break;
			}
			return true;
		}
		catch (System.Exception eg)
		{
			WL.DebugLog.AddErrLog("ProcessCompleteDownload 2 " + cDownload.DownloadFileName + " Err: " + eg.StackTrace);
			return false;
		}
	}
	/// <summary>
	/// Tells the manager that asked for the file, chosen by DataType and then by UseKind. Kinds
	/// without a case are ignored, and the result is always true. A failed upgrade-address file
	/// sends the player back to login.
	/// </summary>
	private bool ProcessFailDownload(COneDownloadRec cDownload)
	{
		switch (cDownload.DataType)
		{
		case E_DownloadType.SinglePrefab:
			switch ((E_PrefabUseType)cDownload.UseKind)
			{
			case E_PrefabUseType.Background:	break;
			case E_PrefabUseType.FightBGAtlas:
				if (CFightBGManager.Instance != null)
				{
					CFightBGManager.Instance.AfterAtlasDownloadFail(cDownload.DownloadFileName);
				}
				break;
			case E_PrefabUseType.FightLightAtlas:
				CFightLight.OnFailDownloadDo(cDownload);
				break;
			case E_PrefabUseType.Preload_MapAtlas:
				if (this.PreloadMapHnd) this.PreloadMapHnd.OnReturnOneDownload();
				break;
			case E_PrefabUseType.FightLight3D:
				CFightLight.OnFailDownloadDo(cDownload);
				break;
			case E_PrefabUseType.LoginForms:
				if (this.UILogin) this.UILogin.OnFailedOneDownload(cDownload.DownloadFileName);
				break;
			case E_PrefabUseType.FightBGPrefab:
				if (CFightBGManager.Instance != null)
				{
					CFightBGManager.Instance.BGPrefabFailDownload(cDownload.DownloadFileName);
				}
				break;
			case E_PrefabUseType.OneMapData:
				if (DataMgrs.GroundData != null) DataMgrs.GroundData.OnFailedDownloadDo();
				break;
			case E_PrefabUseType.PreloadUI:
				if (this.PreloadUI) this.PreloadUI.FailDownloadUI(cDownload.DownloadFileName);
				break;
			case E_PrefabUseType.ItemAtlas:
				if (this.AtlasManager) this.AtlasManager.FailDonwloadItemAtlas(cDownload.DownloadFileName);
				break;
			}
			break;
		case E_DownloadType.PureTextFile:
			switch ((E_TextKind)cDownload.UseKind)
			{
			// These three pre-start text kinds share one failure handler on
			// BeforeGameStartDownloadHandler.
			case E_TextKind.PackageVer:
			case E_TextKind.DownloadUrlPath:
			case E_TextKind.ServerIp:
				if (this.BeforeGameStartDownloadHandler != null)
				{
					this.BeforeGameStartDownloadHandler.HndFailedDownload(cDownload);
				}
				break;
			case E_TextKind.UpgradeAPKFile:
				DisconnectToLogin();
				break;
			}
			break;
		case E_DownloadType.DataBytesPackage:
			DataMgrs.Handler.OnFailedOneDownload(cDownload);
			break;
		default:
			break;
		}
		return true;
	}
	/// <summary>
	/// UseKind is read as E_PrefabUseType; Background and unmatched kinds are accepted without
	/// action. Returns true unless a handler throws, in which case the exception is logged and
	/// false is returned.
	/// </summary>
	private bool HndAfterPrefabDownloadDo(COneDownloadRec cDownload)
	{
		
		try 
		{	
			switch ((E_PrefabUseType)cDownload.UseKind)
			{
			case E_PrefabUseType.Background:	break;
			// All of these character, NPC, fight and traffic atlas kinds go to the single shared
			// CBaseRoleAction handler.
			case E_PrefabUseType.RoleAtlas:
			case E_PrefabUseType.NpcAtlas:
			case E_PrefabUseType.FightAtlas:
			case E_PrefabUseType.TrafficAtlas:
			case E_PrefabUseType.NpcHeadAtlas:
			case E_PrefabUseType.NpcWeapon:
			case E_PrefabUseType.MiniMapObj:
			case E_PrefabUseType.TrafficDesignDraw:
				
				CBaseRoleAction.OnCompleteDownloadAtlas(cDownload);
				break;
			case E_PrefabUseType.MapAtlas:
				if (this.MapManage != null)	this.MapManage.AfterMapAtlasDownload();
				break;
			case E_PrefabUseType.MovieLight:
				if (this.MovieDataMgr != null) this.MovieDataMgr.SetLightAtlas(cDownload);
				break;
			case E_PrefabUseType.MovieMap:
				if (this.MovieDataMgr != null) this.MovieDataMgr.SetMapAtlas(cDownload);
				break;
			case E_PrefabUseType.MovieSty:
				if (this.MovieDataMgr != null) this.MovieDataMgr.AfterDownloadReadSty(cDownload);
				break;
			case E_PrefabUseType.FightBGAtlas:
				if (CFightBGManager.Instance != null)
				{
					CFightBGManager.Instance.AfterAtlasDownloadDo(cDownload);
				}
				break;
			case E_PrefabUseType.UI:
				UIHandle.DoOnComplete(cDownload);
				break;
			case E_PrefabUseType.Element:
				CWemShow.AfterElmAtlasDownloadDo(cDownload.DownloadFileName);
				break;
			case E_PrefabUseType.FightLightAtlas:
				CFightLight.OnSuccDownloadDo(cDownload);
				break;
			case E_PrefabUseType.MazeAtlas:
			case E_PrefabUseType.MazeBlockAtlas:
			case E_PrefabUseType.MazeWorld:
				Game.Logic.CGroundManager.CompleteDownloadDo(cDownload.DownloadFileName, (E_PrefabUseType)cDownload.UseKind);
				break;
			case E_PrefabUseType.MiniMap:
				UIHandle.UI_MiniMapForm.AfterAtlasDownloadDo(cDownload.DownloadFileName);
				break;
			case E_PrefabUseType.MovieCG:
				if (this.MovieDataMgr != null) this.MovieDataMgr.SetCGAtlas();
				break;
			case E_PrefabUseType.Preload_MapAtlas:
				if (this.PreloadMapHnd) this.PreloadMapHnd.OnReturnOneDownload();
				break;
			case E_PrefabUseType.FightLight3D:
				CFightLight.OnSuccDownload3DDo(cDownload);
				break;
			case E_PrefabUseType.VacuumAtlas:
				CRoleAction.OnVacuumAtlasDownloadDo();
				break;
			case E_PrefabUseType.MovieBathPic:
				if (this.MovieDataMgr != null) this.MovieDataMgr.SetBathPicAtlas(cDownload);
				break;
			case E_PrefabUseType.SceneLight:
				if (NowScene.CurrMap)
				{
					NowScene.CurrMap.SetSceneLight();
				}
				break;
			case E_PrefabUseType.LoginForms:
				if (this.UILogin) this.UILogin.OnCompleteDownloadOne(cDownload.DownloadFileName);
				break;
			case E_PrefabUseType.FightBGPrefab:
				if (CFightBGManager.Instance != null)
				{
					CFightBGManager.Instance.AfterBGPrefabDownloadDo(cDownload);
				}
				break;
			case E_PrefabUseType.OneMapData:
				if (DataMgrs.GroundData != null) DataMgrs.GroundData.OnCompleteDownloadDo(cDownload);
				break;
			case E_PrefabUseType.PreloadUI:
				if (this.PreloadUI) this.PreloadUI.AfterDownloadUI(cDownload.DownloadFileName);
				break;
			case E_PrefabUseType.ItemAtlas:
				if (this.AtlasManager) this.AtlasManager.AfterItemAtlasDownload(cDownload.DownloadFileName);
				break;
			}
			return true;
		} 
		catch (System.Exception eg)
		{
			WL.DebugLog.AddErrLog(this, eg);
			return false;
		}
	}
	/// <summary>
	/// UseKind is read as E_TextKind. Version, URL-path, server-IP and preload lists go to the
	/// pre-start handler, the upgrade address list opens the upgrade page, and fight light data
	/// goes to its data holder. Other kinds are accepted without action, and a thrown exception is
	/// logged and reported as false.
	/// </summary>
	private bool HndAfterDownloadTxt(COneDownloadRec cDownload)
	{
		try
		{
			switch ((E_TextKind)cDownload.UseKind)
			{
			case E_TextKind.PackageVer:
			case E_TextKind.DownloadUrlPath:
			case E_TextKind.ServerIp:
			case E_TextKind.PreloadMap:
			case E_TextKind.PreloadUI:
				if (this.BeforeGameStartDownloadHandler != null)
				{
					this.BeforeGameStartDownloadHandler.HndCompleteDownload(cDownload);
				}
				break;
			case E_TextKind.UpgradeAPKFile:
				this.OpenUpgradePage(cDownload);
				break;
			case E_TextKind.FightLight:
				if (Game.Data.DataMgrs.FightLightData != null)
				{
					Game.Data.DataMgrs.FightLightData.AfterDownloadData(cDownload);
				}
				break;
			}
			return true;
		}
		catch (System.Exception eg)
		{
			WL.DebugLog.AddErrLog(this, eg);
			return false;
		}
	}
	#endregion
	//GameObject遞延到下個判斷週期時刪除。
	private List<Component> FNeedDelObj = new List<Component>();
	/// <summary>
	/// Queues a component for destruction about one second later; null and already-queued
	/// components are ignored. Each accepted call schedules its own DelListObj, but the first run
	/// empties the whole list. With A added at 0 s and B at 0.5 s, both are destroyed at 1 s and
	/// the run at 1.5 s finds nothing.
	/// </summary>
	public void AddInvokeDelObj(Component cComp)
	{
		if (cComp == null) return;
		if (FNeedDelObj.Contains(cComp)) return;
		
		FNeedDelObj.Add(cComp);
		Invoke("DelListObj", 1.0f);
	}
	//Invoke用來清除當中的物件
	private void DelListObj()
	{
		// Components already destroyed are just removed. Walking backward keeps RemoveAt from
		// shifting entries still to be visited.
		if (FNeedDelObj.Count <= 0) return;
		for (int i = FNeedDelObj.Count - 1; i >= 0; i--)
		{
			if ( FNeedDelObj[i] != null)
			{
				g_Func.DestroyAndGC(FNeedDelObj[i]);
			}
			FNeedDelObj.RemoveAt(i);
		}
	}
	/// <summary>
	/// Drops the connection, releases the black mask's hold for the connection and clears chat.
	/// Outside the login screen this loads the login scene, whose OnBeforeLoadLevel runs the full
	/// logout reset; on the login screen the login UI is told instead. Floating messages are
	/// cleared in both cases.
	/// </summary>
	public void DisconnectToLogin()
	{
		FConnect.DoDisconnect();
		//O先強制將黑幕消除1秒後
		UIHandle.BlackMask.LeaveRegDisappear(FConnect);
		ChatListBuff.Clear();
		//在連線時失敗或超時，跳回登入頁面。
		if (this.CurrGameStatus.SceneStatus != E_GameScene.LoginScreen)
		{
			DoLoadLevel(E_GameScene.LoginScreen);
		}
		else if (this.UILogin != null)
			UILogin.RevConfirmNoAccountExist();
		if (FlyMsgManager != null)
		{
			FlyMsgManager.OnLogoutClear();
		}
	}
	public void DisconnectToLoginOther()
	{
		// The static flag on CUI_Login is set only after the disconnect and any login scene
		// request have been issued.
		DisconnectToLogin();
		//=========
		CUI_Login.FStartAtLoginOther = true; //讓登入頁B開啟
	}
	#region 資源優化處理相關
	private void InitFlurry()
	{
		// Analytics start-up is wrapped so that any exception is logged and Start goes on to the
		// Facebook init.
		try
		{
			gFlurry.CallOnStart();
			gFlurry.logEvent("Application is opened");
			gFlurry.onPageView();
		} catch (System.Exception abc)
		{
			WL.DebugLog.AddErrLog(this, abc);
		}
	}
	#endregion
	/// <summary>
	/// Confirm action of the logout prompt; loading the login scene triggers OnLogoutClear through
	/// OnBeforeLoadLevel.
	/// </summary>
	public void OnConfirmLogout()
	{
		FConnect.DoDisconnect();
		DoLoadLevel(E_GameScene.LoginScreen);
	}
	/// <summary>
	/// Called from OnBeforeLoadLevel for login-screen loads. Every CBaseManage component on this
	/// object gets ResetOnLogout first; then shared state and individual managers and forms are
	/// cleared one by one.
	/// </summary>
	private void OnLogoutClear()
	{
		//登出時清除的物件
		CBaseManage[] aRecMana = gameObject.GetComponents<CBaseManage>();
		for (int i = 0; i < aRecMana.Length; i++)
		{
			aRecMana[i].ResetOnLogout();
		}
		ChatListBuff.Clear();
		CTCY_EquipImage.PPL = null;
		
		EventManage.LogoutDo();
		if (FightManage) WL.GameManager.FightManage.LogOutClear();
		if (TrafficMgr != null) TrafficMgr.ClearAllTraffics();
		WL.StopBGM();
		if (UIHandle.UI_MiniMapForm != null) UIHandle.UI_MiniMapForm.LogoutDo();
		UIHandle.UI_HotKeyForm.Reset();
		if (CUtensilManage.Instance) CUtensilManage.Instance.Clear();
		if (UIHandle.UI_StorageGrid50Form != null) g_Func.DestroyAndGC(UIHandle.UI_StorageGrid50Form);
		if (OrganManager != null) OrganManager.LogoutDo();
		if (FriendManager != null) FriendManager.LogoutDo();
		if (UIHandle.UI_ItemForm != null) UIHandle.UI_ItemForm.LogoutDo();
	}
	private void InvokeRenewPlayerInfo()
	{
		UIHandle.UI_ItemForm.RenewPlayerInfo();
	}
	//檢查要把正視窗丟表面顯示
	private void CheckAndSetFormOnTop()
	{
		//按下滑鼠左鍵時
		if (Input.GetKeyDown(KeyCode.Mouse0) && UICamera.selectedObject)
		{
			// On a left click over a selected NGUI object, the top-level form under the root is
			// brought forward; nothing happens while GetCurrentAppearForm reports one or fewer.
			// For example, the path "UI Root\FormA\Button" loses its "UI Root\" prefix, becomes
			// "FormA\Button", and is cut at the first backslash to "FormA", which is passed to
			// SetFormOnTop.
			if (UIHandle.GetCurrentAppearForm() <= 1) return;//有黑幕視窗時，顯示異常
			GameObject selObj = UICamera.selectedObject;
			GameObject root = NGUITools.GetRoot(selObj);
			string strPathInRoot = NGUITools.GetHierarchy(selObj);
			strPathInRoot = strPathInRoot.Replace(root.name+"\\", string.Empty);
			int iFindPos = strPathInRoot.IndexOf("\\");
			if (iFindPos >= 0)
				strPathInRoot = strPathInRoot.Substring(0, iFindPos);
			UIHandle.SetFormOnTop(strPathInRoot);
		}
	}
	#region 特殊程序
	/// <summary>下載更新檔案</summary>
	public void CallUpgradeAPK()
	{
		// Requests the upgrade address text from the download root. When the completed text
		// arrives with the UpgradeAPKFile kind it goes to OpenUpgradePage; when that kind fails,
		// the player returns to login.
		WL.CallDirectWWW(DownloadManager.DownloadUrlPath + "Data/UpgradeAPKUrl.txt", E_DownloadType.PureTextFile, false, 5);
	}
	//開啟行動裝置的網頁來作更新
	void OpenUpgradePage(COneDownloadRec cDownload)
	{
		// Scans the text line by line, skipping empty lines, lines starting with // and lines
		// without ://. Because iRow is incremented before use, the first qualifying line lands in
		// slot 1 and the second in slot 2; a third ends the scan, and slot 0 is never filled. Only
		// slot 1 is opened, so for a comment line, a blank line and two address lines, the first
		// address is opened. The finally block returns the player to login on every path that did
		// not reach the open, including the early returns.
		bool fSucc = false;
		try
		{
			if (cDownload == null || cDownload.CompleteWWW == null) return;
			
			string strWholeText = cDownload.CompleteWWW.text;
			if (string.IsNullOrEmpty(strWholeText)) return;
			
			System.IO.StringReader strReader = new StringReader(strWholeText);
			if (strReader == null) return;
			
			int iRow = 0;
			string[] aryString = new string[3];
			string strLine = string.Empty;
			for (int i = 0; i < aryString.Length; ++i) aryString[i] = string.Empty;
			while (strReader.Peek() != -1)
			{
				strLine = strReader.ReadLine();
				if (string.IsNullOrEmpty(strLine)) continue;
				if (strLine.IndexOf("//") == 0) continue;
				if (!strLine.Contains("://")) continue;
				
				if (++iRow > 2) break;
				aryString[iRow] = strLine;
			}
			try
			{
				strReader.Dispose();
				strReader = null;
			}catch(Exception ef){
				WL.DebugLog.AddErrLog(this, ef);
			}
			strLine = aryString[1];
			if (string.IsNullOrEmpty(strLine)) return;
			
			// fSucc is set right after the open so that the finally block skips the login
			// fallback; the connection is then dropped and the app quits.
			Application.OpenURL(strLine);
			fSucc = true;
			UIHandle.AC_shortMsgForm.showMsg("請於檔案成功下載安裝後，重新啟動遊戲", 3.0f);
			FConnect.DoDisconnect();
			Application.Quit();
			return;
		} 
		catch (Exception abc)
		{
			WL.DebugLog.AddErrLog(this, abc);
			return;
		}
		finally
		{
			if (!fSucc)
			{
				this.DisconnectToLogin();
			}
		}
	}
	//在登入成功後背取用來辨識使用的serverID
	public void RevServerID(string Data)
	{
		// Reading starts at position 1, and each PacketReadOne call advances iReadPos. The fields
		// come in order: a word stored as ServerID, a bool that is read and discarded, then a
		// character array read with length argument Data.Length - 4 and decoded into ServerName.
		int iReadPos = 1;
		
		ServerID = (ushort)Game.Connect.CBaseConnect.PacketReadOne(Data, Game.Connect.E_PacketReadType.eWord, ref iReadPos);
		//"入" + 是否已達上限
		Game.Connect.CBaseConnect.PacketReadOne(Data, Game.Connect.E_PacketReadType.eBool,  ref iReadPos);
		
		//"入" + 取得nvarchar的長度值 
		byte[] VarCharTemp = (byte[])Game.Connect.CBaseConnect.PacketReadOne(Data, Game.Connect.E_PacketReadType.eCharArray, ref iReadPos, Data.Length - 4);
		ServerName = GTransWordsFunc.GetString(VarCharTemp);
	}
	#endregion
	
	/// <summary>
	/// Nothing is sent when the account or card serial is null or empty, and the account itself is
	/// not part of the message. The payload is the card type as a word, then the serial and the
	/// password, each preceded by its length as one byte. The (byte) cast keeps only the low 8
	/// bits, so a 300-character serial would be prefixed with 44.
	/// </summary>
	public void SendCardAddMoney(string strAccount, ushort wCardType, string strCardSerial, string strCardPassword)
	{
		if (string.IsNullOrEmpty(strAccount) || string.IsNullOrEmpty(strCardSerial))
			return;
		FConnect.SedMessage(1, 1,
		                     (Game.Connect.CBaseConnect.WordToChar(wCardType)) +
		                     (Game.Connect.CBaseConnect.ByteToChar((byte)strCardSerial.Length)) +
		                     strCardSerial +
		                     (Game.Connect.CBaseConnect.ByteToChar((byte)strCardPassword.Length)) +
		                     strCardPassword);
	}
	
	#region Facebook
	private void CallFBInit()
	{
		// Both callbacks given to FB.Init only write to the debug log.
		FB.Init(OnInitComplete, OnHideUnity);
	}
	private void OnInitComplete()
	{
		WL.DebugLog.AddLog("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
	}
	private void OnHideUnity(bool isGameShown)
	{
		WL.DebugLog.AddLog("Is game showing? " + isGameShown);
	}
	#endregion
}
