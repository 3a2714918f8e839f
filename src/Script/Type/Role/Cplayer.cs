/*
 * Holds the local player's client-side state: base stats and derived combat values, bag, bank and
 * storage slots, mission slots, packed mission flags and timed buff status. Whenever that state
 * changes, it keeps UI forms, AutoPlay and the mission guide in step. Setters such as Gold,
 * BankGold, MaxHp, SceneNum and ID push each change outward, so assigning the base members
 * directly would skip those refreshes. The Rev* and Update* handlers read server packets from a
 * shared string and a ref position through CBaseConnect.PacketReadOne, so fields must be read in
 * exact packet order. OnEnable allocates the item arrays that the inventory methods index, and
 * OnDestroy releases them. DoUpdate runs each tick to drive the idle auto-sit check and the
 * three-minute auto-gather timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game.Logic;
using Game.Utility;
using Game.Data;
using Game.Const;
using Game.Type;
using Game.Connect;
using Game.Type.Thing;
using Game.Type.Role;
using static Game.Logic.Flags;

/// <summary>
/// 玩家基本資料屬性
/// </summary>
public partial class Cplayer : CBasePlayer
{
	#region 公用變數
	/// <summary>
	/// IDs of skills the player has learned. SetAttr appends an ID when a skill's level rises from
	/// 0. CheckOwnSkill searches this list, and DebugGetPlayerRandomSkill draws from it.
	/// </summary>
	public List<ushort> SkillIDList = new List<ushort>();
	/// <summary>
	/// Mission slots. FindMission and GetMissionSpace start their scans at 1, so slot 0 is not used
	/// by those lookups. RevInitMission writes at whatever slot index the packet supplies.
	/// </summary>
	public TMission[] Mission = new TMission[201];//最大魔說任務數目為200
	/// <summary>
	/// Packed flag store with eight flags per byte. SetBitMission puts flag n in byte ceil(n/8) at
	/// bit (n-1)%8, so bytes 1 to 500 cover flags 1 to 4000.
	/// </summary>
	public byte[] BitMission = new byte[501]; //玩家取得的記錄值數量
	/// <summary>
	/// Packed per-stat boost levels. RevAttrAddPlusResult unpacks them with
	/// g_Func.AnalyseBit(value, 4, 2+i) for i = 1..5, and it compares old and new values
	/// numerically.
	/// </summary>
	public int AttrAddPlusKind;                                 //強化kind
	public ushort Point;
	/// <summary>
	/// Raw values stored by the Atk to Spd cases of SetAttr. GetAttr does not read these fields for
	/// the same kinds; it recomputes each result from the formula weights.
	/// </summary>
	public ushort Atk;
	public ushort Def;
	public ushort MAtk;
	public ushort MDef;
	public ushort Spd;
	public ushort SkillPot;
	public ushort AttrPot;
	public int KillNum;
	public byte Honor;
	/// <summary>
	/// Mount bonuses. GetAttr adds each one only while isRiding is set. RideMHpEx is passed into
	/// CalcMaxHp whenever the max HP is recomputed.
	/// </summary>
	public int RideAtkEx;
	public int RideDefEx;
	public int RideMAtkEx;
	public int RideMDefEx;
	public int RideSpdEx;
	public int RideMHpEx;

	/// <summary>
	/// Every slot array here is sized one larger than its capacity by CreateAndInitThingAry, giving
	/// 51 entries for 50-slot stores and 11 for 10-slot stores.
	/// </summary>
	public CThing[] Thing;                                      //身上物品(50)
	public CBankThing[] BankThing;                              //錢莊物品陣列
	public CThing[] Storage50Space;                             //存放道具空間(50)
	public CThing[] StoreBoxSpace;                              //可儲存箱
	public CThing[] PotionBoxSpace;                             //回復道具
	public CThing[] MedicalBoxSpace;                            //藥品
	public rdSkillInfo[] Skill = null;

	public ushort MissionCount;
	/// <summary>
	/// Counters reset by ClearAutoProcCount, which runs from OnEnable and Reset.
	/// </summary>
	public int[] AutoProcCount = new int[3];//自動遊戲 判斷連續自動指數(0.採藥次數 1.釣魚次數 2.挖礦次數)
	public byte AutoEatCount;                                   //眛說AutoPlay補血次數紀錄
	/// <summary>
	/// DateTime.MinValue means no gather is scheduled, and UpdateDoAutoGather then does nothing.
	/// DoStartAutoGather sets this to now plus three minutes, and DisAutoGather sets it back to
	/// MinValue.
	/// </summary>
	public DateTime m_tNextAutoGatherTime = DateTime.MinValue;  //自動採集ver.2 - 下次自動採集時間
	/// <summary>
	/// RevUseMagicBottle writes only indices 1 and 2; index 0 is not written there.
	/// </summary>
	public int[] EMagicBottleSaveNum = new int[3];              //魔力之瓶剩餘次數

	/// <summary>
	/// Item ID that FindItem treats specially: a slot holding it is skipped unless ThingManage
	/// reports that slot as idle.
	/// </summary>
	private const int mcFindCarrySPID = 34164;

	public bool UsedPiano = false;
	/// <summary>
	/// Backing fields for BolChgMsn and BolChgBitMsn. The mission and flag methods set them to true
	/// after any change.
	/// </summary>
	private bool BolChgMsn1 = false;   //判斷魔說任務值是否有致動
	private bool BolChgBitMsn1 = false;//判斷記錄值是否有致動
	public byte isSIUse = 0; //能否泡溫泉 0,1,2:3大的超大,大,中,小
	public byte isExpDBUse = 0; //能否使用經驗小精靈 0,1,2:3大的超大,大,中,小
	public byte GetExpPotionMul = 0;
	public bool isReserveExp = false;
	public bool isMercenary = false;
	public byte IsChangeStus = 0;
	public bool IsBeatOnSale = false;
	public bool isUseBom = false;//是否使用 Bom 工具中
	public bool isVender = false;
	public bool isStallPet = false;
	public bool isStallUtensil = false;
	public byte UseEmergencyNo = 0;
	public int AutoGatherIdx = 0;     //自動採集/探勘 - 記錄採集點idx
	public bool IsBath = false;             //沐浴中心(自來水桶) 和 沐浴中心(溫泉池) 的狀態
	public byte IsBeQ = 0;                 // 1 星座                                  // 在傳送記錄中
	public byte InsteadEcis = 0;            // 1 一般祭祀  2喬巴的數位精靈
	public int  MakingThingIdx = 0;       // 記錄包裹欄當前正在製作的物品
	public int MusicCenterInfo = 0;//魔力密碼
	public bool IsUseStopExp = false;
	public byte UseStopExp = 0;
	public byte TrainingKind = 0;
	/// <summary>
	/// Scratch buffers for the texts RevSpaceFlag builds. Each case that uses them clears them
	/// first, so nothing carries over between packets.
	/// </summary>
	private string tempString = string.Empty;
	private string tempString2 = string.Empty;
	public byte UseSigin = 0;

	public bool PlaySound = false;
	/// <summary>
	/// Time of the last counted one-second tick of the idle auto-sit check. ClearCDTime resets it
	/// together with m_iSeconds.
	/// </summary>
	private DateTime m_tNextCheckTime = System.DateTime.Now;
	public double PlaySoundTime = 0;

	public int SpouseTempID = 0;
	public byte MarryAns = 0;
	public uint MarryId = 0;
	public byte isDetectedGiveUpOver = 0;
	public bool isDetectedOver = false;
	public bool isSendAutoUnFit = false;

	public bool isUseLuckyGrass = false;//幸運草
	#region 營火
	public ushort CampSceneNum = 0;								// 近期 營火位置 地圖 idx
	public ushort CampItemId = 0;                                // 近期 營火編號
	#endregion

	#region 取得當下時間/設定時間標記
	/// <summary>
	/// TimeMarkBegin holds one start time per mark, and TimeMarkNum is its count.
	/// </summary>
	public byte TimeMarkNum;		//時間標記數量	(PK目標BUFF，冷卻時間)
	public double[] TimeMarkBegin;
	#endregion

	#region 製作物品
	public double TimeMarkUpdateBegin;					// 目前是否在製作物品
	public int MarkHuman = 0;							// 印章-原點
	public int MarkHumanID = 0;							// 印章-當前原點
	#endregion

	#region 家具製作 Data
	/// <summary>
	/// Furniture-making state. CheckCoolair fills HaveCoolair once and then sets CoolairBeCheck, so
	/// it will not scan again until that flag is cleared.
	/// </summary>
	public byte MakeFloorIdx = 0;						// 格子編號 Idx 1~30
	public UInt16 SelectFurIdx = 0;						// 家具出現編號 1~130
	public int MakeX = 0;								// 製作範圍中心
	public int MakeY = 0;
	public bool CoolairBeCheck = false;					// 此次紀錄裡的冷卻系統是否已經檢查過
	public byte HaveCoolair = 0;						// 房子裡的冷卻系統種類
	public DateTime MakeStartTime;
	public DateTime MakeEndTime;
	#endregion
	public int MakeProcessingTime=0;
	public int MakeRequireTime=0;
	public List<byte> MakingIdxList = new List<byte>(); //紀錄包裹欄正在製作中物品的編號

	public byte UseComputer = 0;				// 電腦功能(1:一般 2:物品影像學 3:超級有知 4:理論武器製造 5:理論武器製造VIP
	public ushort NewBathFurIdx = 0;			//新版沐浴場-浴池

	public byte Energy = 0;						// 體力
	public byte MinutesTilEnergyRegain = 0;		// 距離體力恢復0.5need多久
	public Byte Pk_RewardRank_Today = 0;//本日封神榜排名.
	#endregion

	public Cplayer()
		: base()
	{ }

	private string m_strAccount = string.Empty;
	/// <summary>
	/// The setter only calls OnIDChangeDo when the ID actually changes. Reassigning the same ID
	/// does not reload AutoPlay or reset the analytics user.
	/// </summary>
	public override int ID
	{
		get
		{
			return base.ID;
		}
		set
		{
			if (base.ID != value)
			{
				base.ID = value;
				OnIDChangeDo();
			}
		}
	}
	/// <summary>
	/// Every assignment, including one that does not change the value, makes AutoPlay recompute its
	/// eat threshold from the new maximum. MaxSp below does the same.
	/// </summary>
	public override int MaxHp
	{
		get
		{
			return base.MaxHp;
		}
		set
		{
			base.MaxHp = value;

			AutoPlay.RefreshEatCheckValue();
		}
	}
	public override int MaxSp
	{
		get
		{
			return base.MaxSp;
		}
		set
		{
			base.MaxSp = value;

			AutoPlay.RefreshEatCheckValue();
		}
	}
	public string Account
	{
		get
		{
			return m_strAccount;
		}
		set
		{
			m_strAccount = value;
		}
	}
	/// <summary>
	/// Scene the player was in before the latest SceneNum assignment.
	/// </summary>
	public ushort BeforeSceneNum { get; set; }

	public override ushort SceneNum
	{
		get
		{
			return base.SceneNum;
		}
		set
		{
			// BeforeSceneNum is overwritten even when the new value equals the current one, so a
			// repeated assignment makes BeforeSceneNum equal SceneNum.
			BeforeSceneNum = base.SceneNum;
			if (base.SceneNum != value)
			{
				base.SceneNum = value;
				//強制檢查新人嚮導 進行條件判斷
				if (WL.GameManager && WL.GameManager.MissionGuide)
					WL.GameManager.MissionGuide.OnPlayerInfoChangeCheck();
			}
		}
	}

	/// <summary>
	/// Wraps base.Gold so that every change refreshes the gold display and four money-related
	/// forms, each only if it exists, and then re-checks the mission guide. AddGold and DelGold go
	/// through this setter.
	/// </summary>
	public int Gold
	{
		get
		{
			return base.Gold;
		}
		set
		{
			base.Gold = value;

			if (UIHandle.MainForm != null)
				UIHandle.MainForm.SetShowGold(base.Gold);

			if (UIHandle.SaleToNpcForm != null)
				UIHandle.SaleToNpcForm.OnShowStateChange();

			if (UIHandle.NpcStoreForm != null)
				UIHandle.NpcStoreForm.OnShowStateChange();

			if (UIHandle.UI_ItemForm != null)
				UIHandle.UI_ItemForm.OnShowStateChange();

			if (UIHandle.MoneyBankForm != null)
				UIHandle.MoneyBankForm.OnShowStateChange();

			//強制檢查新人嚮導 進行條件判斷
			if (WL.GameManager && WL.GameManager.MissionGuide)
				WL.GameManager.MissionGuide.OnPlayerInfoChangeCheck();
		}
	}

	int m_iBankGold = 0;
	/// <summary>
	/// The setter refreshes the bank form on each change. RevInitBankGold, AddBankGold and
	/// DelBankGold all assign through it.
	/// </summary>
	public int BankGold
	{
		get
		{
			return this.m_iBankGold;
		}
		set
		{
			this.m_iBankGold = value;

			if (UIHandle.MoneyBankForm != null)
				UIHandle.MoneyBankForm.OnShowStateChange();
		}
	}

	/// <summary>
	/// AddSaleGold caps this at 2,000,000,000.
	/// </summary>
	public int SaleGold = 0;					//販賣點數
	public int ATMGold = 0;
	public bool HasInnScene = false;
	public bool ExtraPayToGetBank = false;		//銀行額外空間
	public bool ExtraPayToGetInn = false;		//旅店額外空間
	public bool isUseRoomCompact = false;		//空間契約使用中

	byte m_byToolGridIdx = 0;
	/// <summary>
	/// 製作工具所在格子的編號1~50
	/// </summary>
	public byte ToolGridIdx
	{
		get { return this.m_byToolGridIdx; }
		set { this.m_byToolGridIdx = value; }
	}
	byte m_byToolsKind = 0;
	/// <summary>
	/// 製作工具的kind
	/// </summary>
	public byte ToolsKind
	{
		get { return this.m_byToolsKind; }
		set { this.m_byToolsKind = value; }
	}

	/// <summary>
	/// Allocates iMax + 1 ScriptableObject slots, so that indices 1..iMax map directly to 1-based
	/// slot numbers; for example, iMax 50 gives 51 elements. Each element gets the image-update
	/// callback that matches its runtime type. An element that is neither a CThing nor a CBankThing
	/// gets no DoBaseThingInit call.
	/// </summary>
	private T[] CreateAndInitThingAry<T>(int iMax) where T : CBaseThing
	{
		T[] AryThing = new T[iMax + 1];
		for (int i = 0; i < AryThing.Length; ++i)
		{
			AryThing[i] = ScriptableObject.CreateInstance<T>();
			if (AryThing[i] is CThing)
				AryThing[i].DoBaseThingInit(UIHandle.DoUpdateThingsItemImage);
			else if (AryThing[i] is CBankThing)
				AryThing[i].DoBaseThingInit(UIHandle.DoUpdateBankThingsItemImage);
		}
		return AryThing;
	}

	/// <summary>
	/// base.OnEnable runs first. The player's slot arrays are then recreated, shared cupboard slots
	/// are reused, and the skill table, team partners and idle timers are reset. The inventory
	/// methods below index these arrays and need this to have run.
	/// </summary>
	protected override void OnEnable()
	{
		//最優先處理
		base.OnEnable();

		//配置物品空間
		Hum_Kind = E_HumKind.Player;
		this.Thing = this.CreateAndInitThingAry<CThing>(50);
		this.BankThing = this.CreateAndInitThingAry<CBankThing>(50);
		this.Storage50Space = this.CreateAndInitThingAry<CThing>(50);
		this.StoreBoxSpace = this.CreateAndInitThingAry<CThing>(10);
		this.PotionBoxSpace = this.CreateAndInitThingAry<CThing>(10);
		this.MedicalBoxSpace = this.CreateAndInitThingAry<CThing>(10);

		//倉儲物品空間
		if (WL.GameManager.StorageManager != null)
		{
			// An existing cupboard entry is cleared in place rather than replaced, so objects that
			// already hold references to it stay attached. Null entries are filled with new
			// instances.
			for (int i = 0; i < WL.GameManager.StorageManager.CupBoardItem.Length; i++)
			{
				if (WL.GameManager.StorageManager.CupBoardItem[i] == null)
					WL.GameManager.StorageManager.CupBoardItem[i] = ScriptableObject.CreateInstance<CThing>();
				else
					WL.GameManager.StorageManager.CupBoardItem[i].Clear();
			}
		}

		//配置其他空間
		this.Skill = new rdSkillInfo[501];
		// Team is reset to its default and then given a fresh 4-entry partner array.
		base.Team = default(TCY_Team);
		base.Team.Partner = new TCY_Partner[4];

		this.ClearAutoProcCount();
		this.ClearCDTime();
	}

	/// <summary>
	/// Each store is released with g_Func.gDeleteThings before its field is nulled. The bag (Thing)
	/// is released only after base.OnDestroy has run. Any later call to Reset or an inventory
	/// method would then dereference null.
	/// </summary>
	protected override void OnDestroy()
	{
		this.Skill = null;
		this.SkillIDList = null;
		this.Mission = null;
		this.BitMission = null;
		this.AutoProcCount = null;
		g_Func.gDeleteThings(this.BankThing);
		this.BankThing = null;
		g_Func.gDeleteThings(this.Storage50Space);
		this.Storage50Space = null;
		g_Func.gDeleteThings(this.StoreBoxSpace);
		this.StoreBoxSpace = null;
		g_Func.gDeleteThings(this.PotionBoxSpace);
		this.PotionBoxSpace = null;
		g_Func.gDeleteThings(this.MedicalBoxSpace);
		this.MedicalBoxSpace = null;

		base.OnDestroy();

		g_Func.gDeleteThings(this.Thing);
		this.Thing = null;
	}

	/// <summary>
	/// Clears equipment, bag, bank, skills, mission slots, mission flags, tool selection and gather
	/// state. It does not clear the storage, potion, medical and store-box arrays, or gold.
	/// </summary>
	public void Reset()
	{
		for (int i = 0;i < base.Equip.Length;i++)
		{
			if (base.Equip[i] != null)
				base.Equip[i].Clear();
		}
		for (int i = 0;i < this.Thing.Length;i++)
		{
			if (this.Thing[i] != null)
				this.Thing[i].Clear();
		}
		for (int i = 0;i < this.BankThing.Length;i++)
		{
			if (this.BankThing[i] != null)
				this.BankThing[i].Clear();
		}
		// Each element of the skill table is cleared in place; the array itself is kept.
		for (int i = 0;i < this.Skill.Length;i++)
			this.Skill[i].Clear();
		if (SkillIDList != null)
			this.SkillIDList.Clear();
		this.MissionCount = 0;
		for (int i = 0;i < this.Mission.Length;i++)
			this.Mission[i].Clear();
		for (int i = 0;i < this.BitMission.Length;i++)
			this.BitMission[i] = 0;
		this.ToolGridIdx = 0;
		this.ToolsKind = 0;
		this.AutoGatherIdx = 0;
		this.ClearAutoProcCount();
		ClearCDTime();
	}
    /// <summary>
    /// 清空連續自動採集次數記錄
    /// </summary>
	public void ClearAutoProcCount()
	{
		for (int i = 0;i < AutoProcCount.Length; i++)
			this.AutoProcCount[i] = 0;
	}

	/// <summary>
	/// The idle-sit check runs before the base update and the auto-gather timer runs after it.
	/// </summary>
	public override void DoUpdate(Cplayer MainPPL)
	{
		AutoSitdownOnNoAction();
		base.DoUpdate(MainPPL);
		UpdateDoAutoGather();
	}

    /// <summary>
    /// 自動改變人物Pose狀態
    /// </summary>
	private void AutoSitdownOnNoAction()
	{
		// Sits the player down after about sixty counted seconds of standing idle, and tells the
		// server about the pose change. Walking resets the count, because Role.OnWalkToDo is
		// pointed at ClearCDTime.
		if (this.Role == null)
			return;
		Vector2 vctPos = Vector2.zero;
		Vector2 vctPlayer = Vector2.zero;
		E_Pose eChgPose = E_Pose.Sit;

		//動畫到靜止(從行走到站立)時,自動停止pose動作
		if (Role.OnWalkToDo == null)
			Role.OnWalkToDo = new ProcOfVoid(ClearCDTime);	//動畫到靜止(從行走到站立)時,會回傳此function

		//一秒的CD時間
		if (DateTime.Now.Second == m_tNextCheckTime.Second) //防止瞬間將Sit-Stand-Sit-Stand 跳來跳去(BUG)
			return;
		// The tick only counts when the current second differs from the stored one, so m_iSeconds
		// grows at most once per second however often DoUpdate runs.
		this.m_tNextCheckTime = System.DateTime.Now;
		this.m_iSeconds++;
		// At the 60th counted tick the counter is reset to zero before the pose checks. If those
		// checks refuse, the next attempt comes after another sixty ticks.
		if (this.m_iSeconds < 60)
			return;
		this.m_iSeconds = 0;
		//除了站立Pose,其他動作都不能坐下
		if (Role.CurrPose != E_Pose.Stand)
			return;
		//戰鬥狀態/正在溫泉池/不能變換為坐下Pose,則停止
		if (WL.GameManager.EventManage.DoingEvent
			|| WL.IsFighting
			|| this.isDoBathSpring
			|| isAutoGather
			|| !Role.CheckCanChangePose(eChgPose))
			return;


		//確定人物朝向
		Role.SetPose(eChgPose);
		// Re-applies the current direction after the pose change so the sitting sprite keeps the
		// same facing.
		Role.SetShowDirection((int)Role.Direction);

		//骰子NPC正在戰鬥時,修改其朝向,好讓人物溫泉池和人物朝向一致
		if (this.GoFightNpc != null)
		{
			vctPos = GoFightNpc.GetFNpcPos();
			vctPlayer = Role.GetPos();
			// Computes the facing from the fighting NPC's position towards the player's position,
			// starting from the NPC's own direction.
			E_Face eFace = gGameRuleFunc.GetDirection(
				(E_Face)this.GoFightNpc.Direction,
				Convert.ToInt32(vctPos.x),
				Convert.ToInt32(vctPos.y),
				Convert.ToInt32(vctPlayer.x),
				Convert.ToInt32(vctPlayer.y));

			// The four listed faces are each moved to the following E_Face value. Any other face
			// returned is used unchanged.
			if (eFace == E_Face.Down || eFace == E_Face.Left || eFace == E_Face.Right || eFace == E_Face.Up)
				eFace++;

			this.GoFightNpc.Pose_Kind = eChgPose;
			this.GoFightNpc.SetShowDirection((Byte)eFace);
		}
		// The pose change is sent to the server only after local pose and facing are set.
		C_GSSendChangePose(eChgPose);
	}

    /// <summary>
    /// 人物ID改變要做的事情
    /// </summary>
	private void OnIDChangeDo()
	{
		// Reloads AutoPlay settings for the new character and gives analytics the ID as a string.
		AutoPlay.Load(true);
		gFlurry.setUserID(this.ID.ToString());
	}

	/// <summary>
	/// Count of one-second ticks since the player last stopped or the counter was reset; read by
	/// AutoSitdownOnNoAction.
	/// </summary>
	int m_iSeconds = 0;
	/// <summary>
	/// 清空該人物CD時間要做的事情
	/// </summary>
	private void ClearCDTime()
	{
		//清空人物冷卻時間
		this.m_tNextCheckTime = System.DateTime.Now;
		// Restarting both the reference time and the count means a full sixty new ticks are needed
		// before the next auto-sit.
		this.m_iSeconds = 0;
	}

	/// <summary>
	/// 搜尋玩家的任務
	/// </summary>
	/// <param name="wMissionID">任務代號</param>
	/// <returns>找到任務(大於0則找到,0代表沒找到)</returns>
	public int FindMission(ushort wMissionID)
	{
		// ID 0 marks an empty slot, so it is refused here rather than matching the first free
		// slot.
		if (wMissionID == 0)
			return 0;
		// Linear scan of slots 1 to 200 that returns the first matching slot number. For example,
		// an ID stored in slot 7 returns 7.
		for (int i = 1; i <= 200; i++)
		{
			if (this.Mission[i].ID == wMissionID)
				return i;
		}
		return 0;
	}

	/// <summary>
	/// 尋找任務欄位
	/// </summary>
	/// <returns>任務欄位代號</returns>
	public int GetMissionSpace()
	{
		// MissionCount is checked first, so a count of 200 reports no space without scanning.
		// Otherwise the first slot from 1 to 199 whose ID is 0 is returned.
		if (this.MissionCount >= 200)
			return 0;
		for (int i = 1; i < 200; i++)
		{
			if (this.Mission[i].ID == 0)
				return i;
		}
		return 0;
	}

	/// <summary>
	/// 新增任務
	/// </summary>
	/// <param name="wMissionID">任務代號</param>
	/// <param name="byQuant">數量</param>
	/// <returns>任務</returns>
	public int AddMission(ushort wMissionID, byte byQuant)
	{
		// Returns the slot used, or 0 when the ID is 0 or no free slot exists. A mission already
		// held only has its quantity changed. A new mission also increments MissionCount and sets
		// BolChgMsn.
		if (wMissionID == 0)
			return 0;
		int iMis = FindMission(wMissionID);
		if (iMis <= 0)
		{
			// byQuant is a byte, so this test passes for every value.
			if (byQuant <= 255)
			{
				iMis = GetMissionSpace();
				if (iMis > 0)
				{
					this.Mission[iMis].SetID(wMissionID);
					this.Mission[iMis].ModifyQuantity(byQuant, false);
					this.MissionCount++;
					this.BolChgMsn = true;
					if (UIHandle.UI_TaskViewForm)
						UIHandle.UI_TaskViewForm.RefreshShowObj();
					//強制檢查新人嚮導 進行條件判斷
					if (WL.GameManager && WL.GameManager.MissionGuide)
						WL.GameManager.MissionGuide.OnPlayerInfoChangeCheck();
					return iMis;
				}
			}
		}
		else
		{
			// The existing-mission path refreshes the task view and the guide but does not set
			// BolChgMsn.
			this.Mission[iMis].ModifyQuantity(byQuant, false);
			if (UIHandle.UI_TaskViewForm)
				UIHandle.UI_TaskViewForm.RefreshShowObj();
			//強制檢查新人嚮導 進行條件判斷
			if (WL.GameManager && WL.GameManager.MissionGuide)
				WL.GameManager.MissionGuide.OnPlayerInfoChangeCheck();
			return iMis;
		}
		return 0;
	}

	/// <summary>
	/// 改變記錄值
	/// </summary>
	/// <param name="wMissionIdx">玩家記錄值的Idx</param>
	/// <param name="byVal">告知的值</param>
	public void SetBitMission(ushort wMissionIdx, byte byVal)
	{
		// Marks a flag, then stores its bit. First, for a set of matchmaking marks, it compares
		// the requested value with the current bit to start or cancel matchmaking. It then stores
		// the bit, refreshes the task view and lottery button, and re-checks the guide.
		ushort BitIdx, BitGap;//記錄值編號,開幾號栏的,開幾號位置
		byte Mission_51235 = 0;
		bool bUnsetPkMission = false;
		// The mark record is looked up by the flag index, and its ID selects the matchmaking
		// behaviour below.
		COneMarkData tMarkData = DataMgrs.MarkData.FindOne2(wMissionIdx);
		if (tMarkData.ID == 50015 ||
				tMarkData.ID == 50017 ||
				tMarkData.ID == 50013 ||
				tMarkData.ID == 10753 ||
				tMarkData.ID == 10755 ||
					tMarkData.ID == 50127)
		{
			// Current value of this flag before the change, used to tell a rise (start) from a
			// fall (stop).
			Mission_51235 = (byte)WL.GameManager.HumManage.DetectBitMission(wMissionIdx);
			// Of the six listed mark IDs, only four produce messages or PK sign changes in the
			// branches below.
			if (byVal > Mission_51235)
			{
				if (tMarkData.ID == 50015)
				{
					UIHandle.AC_shortMsgForm.showMsg("現在不用P自動配對撮合中.....", 0f);
				}
				if (tMarkData.ID == 50013)
				{
					CActivityManage.OnSetBitMissionSetPKSign(E_PKSign.Single);
					UIHandle.AC_shortMsgForm.showMsg("單P自動配對撮合中.....", 0f);
				}
				if (tMarkData.ID == 50017)
				{
					CActivityManage.OnSetBitMissionSetPKSign(E_PKSign.Team);
					UIHandle.AC_shortMsgForm.showMsg("團p自動配對撮合中.....", 0f);
				}
				if (tMarkData.ID == 50127)
					UIHandle.AC_shortMsgForm.showMsg("4P挑戰賽自動撮合中", 0f);
			}
			else if (byVal < Mission_51235)
			{
				// In ladder mode a fall only records bUnsetPkMission. The cancel then happens
				// after the bit is written, and only if the single and team matchmaking flags are
				// both clear.
				if (CFightManager.PlayerWarType == E_PlayerWarType.LadderMode)
				{
					if (tMarkData.ID == 50015)      //現在不用P自動配對撮合中
						bUnsetPkMission = true;

					if (tMarkData.ID == 50013)      //單P自動配對撮合
						bUnsetPkMission = true;

					if (tMarkData.ID == 50017)      //團P自動配對撮合
						bUnsetPkMission = true;

					if (tMarkData.ID == 50127)      //4P挑戰賽
						bUnsetPkMission = true;
				}
				else if (tMarkData.ID == 50015 || tMarkData.ID == 50013 || tMarkData.ID == 50017 || tMarkData.ID == 50127)
				{
					// Outside ladder mode the PK sign is cleared and the cancel message is shown
					// immediately.
					CActivityManage.OnSetBitMissionSetPKSign(E_PKSign.None);
					UIHandle.AC_shortMsgForm.showMsg("取消撮合", 1f);
				}
			}
		}

		//BitIdx會算到第幾組位元	BitGap是指從BitIdx算的第幾個BIT
		BitIdx = (ushort)Mathf.Ceil(wMissionIdx / 8f);
		BitGap = (ushort)(wMissionIdx - ((BitIdx - 1) * 8));
		//取出位元的值 ex:1 - Bit = 1,4 - Bit = 1000 
		if (byVal > 1)	//大於1則視為0
			byVal = 0;
		// After the clamp above, byVal is 0 or 1. So any value above 1 clears the bit rather than
		// setting it.
		if (byVal == 1)
			BitMission[BitIdx] |= (byte)(1 << (BitGap - 1));	//byte是8個bit 所以在值開頭帶入byVal
		else if (byVal == 0)
			BitMission[BitIdx] &= (byte)(~(1 << (BitGap - 1)));
		this.BolChgBitMsn = true;
		if (UIHandle.UI_TaskViewForm != null)
			UIHandle.UI_TaskViewForm.RefreshShowObj();
		// These lookups read the flags just written, so a deferred cancel sees the updated state
		// of both matchmaking flags.
		if (WL.GameManager.HumManage.DetectBitMission(DataMgrs.MarkData.FindOne(50013).BitID) == 0)   // 單P自動配對撮合中
			if (WL.GameManager.HumManage.DetectBitMission(DataMgrs.MarkData.FindOne(50017).BitID) == 0)   // 團P自動配對撮合中
				if (bUnsetPkMission)
				{
					CActivityManage.OnSetBitMissionSetPKSign(E_PKSign.None);
					UIHandle.AC_shortMsgForm.showMsg("取消撮合", 0f);
				}

		if (UIHandle.UI_TaskViewForm)
			UIHandle.UI_TaskViewForm.RefreshShowObj();

		// The lottery manager receives the flag index and the clamped value (0 or 1), not the
		// original byVal.
		if (WL.GameManager != null &&
			WL.GameManager.OnlineLotteryManager != null)
		{
			WL.GameManager.OnlineLotteryManager.CheckAndSetLotteryBtnActive(wMissionIdx, byVal);
		}

		//強制檢查新人嚮導 進行條件判斷
		if (WL.GameManager && WL.GameManager.MissionGuide)
			WL.GameManager.MissionGuide.OnPlayerInfoChangeCheck();
	}

	/// <summary>
	/// 刪除任務
	/// </summary>
	/// <param name="wMissionID">任務代號</param>
	/// <param name="byQuant">數量</param>
	/// <returns>任務</returns>
	public int DelMission(ushort wMissionID, byte byQuant)
	{
		// Returns the slot number when the removal succeeds, even if some quantity remains. It
		// returns 0 when the ID is 0, the mission is not held, or the held quantity is smaller
		// than byQuant.
		if (wMissionID == 0)
			return 0;
		int iMis = FindMission(wMissionID);
		if (iMis <= 0)
			return 0;
		// Example: with quantity 3, removing 2 leaves 1 and keeps the slot; removing 3 empties the
		// slot and decrements MissionCount.
		if (this.Mission[iMis].Quantity >= byQuant)
		{
			this.Mission[iMis].ModifyQuantity(-byQuant, false);
			// Only an emptied slot is released, counted down and flagged as changed.
			if (this.Mission[iMis].Quantity == 0)
			{
				if (this.MissionCount > 0)
				{
					this.MissionCount--;
				}
				this.Mission[iMis].SetID(0);
				this.BolChgMsn = true;
				if (UIHandle.UI_TaskViewForm)
					UIHandle.UI_TaskViewForm.RefreshShowObj();
				//強制檢查新人嚮導 進行條件判斷
				if (WL.GameManager && WL.GameManager.MissionGuide)
					WL.GameManager.MissionGuide.OnPlayerInfoChangeCheck();
			}
			return iMis;
		}
		return 0;
	}

	/// <summary>
	/// 清除魔說任務
	/// </summary>
	/// <param name="wMissionID">魔說任務的代號</param>
	/// <returns>魔說任務</returns>
	public int FreeMission(ushort wMissionID)
	{
		// Empties the slot whatever its quantity, refreshes the task view and guide, and returns
		// the slot number, or 0 if the mission was not found.
		int iMis = FindMission(wMissionID);
		if (iMis > 0)
		{
			this.Mission[iMis].SetID(0);
			this.Mission[iMis].ModifyQuantity(0, true);
			this.BolChgMsn = true;
			if (UIHandle.UI_TaskViewForm)
				UIHandle.UI_TaskViewForm.RefreshShowObj();
			//強制檢查新人嚮導 進行條件判斷
			if (WL.GameManager && WL.GameManager.MissionGuide)
				WL.GameManager.MissionGuide.OnPlayerInfoChangeCheck();
			return iMis;
		}
		return 0;
	}

	/// <summary>
	/// 初始化魔說任務 超過魔說任務上限(200)的都會忽略
	/// </summary>
	/// <param name="Data">魔說任務的原始字串</param>
	public void RevInitMission(string Data)
	{
		// Initial mission load. The packet is a run of fixed-size records, each a slot number, a
		// mission ID and a quantity.
		byte Idx, Quan;//任務編號,數量
		ushort MisID;//魔說任務編號
		// Reading starts at position 1, and PacketReadOne advances Pos past each field.
		int Pos = 1;
		// The divisor 4 is one byte, one word and one byte per record. For example, a 13-character
		// packet yields (13 - 1) / 4 = 3 records.
		int Len = (Data.Length - 1) / 4;
		for (int i = 1; i <= Len; i++)
		{
			Idx = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte,ref Pos);
			MisID = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord,ref Pos);
			Quan = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte,ref Pos);
			// Each record replaces the slot named by the packet with a new TMission.
			this.Mission[Idx] = new TMission(MisID,Quan);
			// MissionCount is incremented, not assigned, so the total is only right when it starts
			// at 0, as it does after Reset.
			this.MissionCount++;
		}
		this.BolChgMsn = true;
		if (UIHandle.UI_TaskViewForm)
			UIHandle.UI_TaskViewForm.RefreshShowObj();
		//回應資料 強制檢查新人嚮導 進行條件判斷
		if (WL.GameManager && WL.GameManager.MissionGuide)
			WL.GameManager.MissionGuide.OnCompleteRecvOne(E_PlayerInfoGot.MarksSetp);
	}

	/// <summary>
	/// 初始化魔說任務記錄值 超過魔說任務記錄上限(500)的都會忽略
	/// </summary>
	/// <param name="Data">玩家記錄值的原始字串</param>
	public void RevInitBitMission(string Data)
	{
		//記錄值編號,開幾號東,值
		byte BitIdx, BitVal;
		// Reading starts at position 1. Each pair is a byte index into BitMission followed by a
		// whole byte value.
		int Pos = 1;
		//Len 因為 每兩個字改一次 最後結尾要扣數值0
		int Len = (Data.Length - 1) / 2;
		// For example, a 7-character packet yields (7 - 1) / 2 = 3 pairs.
		for (int i = 1;i <= Len;i++)
		{
			BitIdx = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte,ref Pos);
			BitVal = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte,ref Pos);
			// A whole byte is stored, setting eight flags at once instead of one bit as
			// SetBitMission does.
			this.BitMission[BitIdx] = BitVal;
		}
		this.BolChgBitMsn = true;
		if (UIHandle.UI_TaskViewForm)
			UIHandle.UI_TaskViewForm.RefreshShowObj();
		//回應資料 強制檢查新人嚮導 進行條件判斷
		if (WL.GameManager && WL.GameManager.MissionGuide)
			WL.GameManager.MissionGuide.OnCompleteRecvOne(E_PlayerInfoGot.MarksBit);

	}

	/// <summary>
	/// 丟棄物品
	/// </summary>
	/// <param name="byIdx">丟棄物品的背包編號</param>
	/// <param name="byQuant">丟棄的數量</param>
	public void DelItemIdx(byte byIdx, byte byQuant)
	{
		// Removes quantity from one given bag slot and keeps the grid, slot image and several
		// forms in step. UI_ItemForm, UI_ComPoundForm and UI_BankForm are used without null checks
		// here, so they must exist when this runs.
		this.Thing[byIdx].DelItem(byQuant);
		UIHandle.UI_ItemForm.ItemGrid.RemoveItem(byIdx, byQuant); //刪除格子數量(線性陣列 + 二維矩陣)
		// Once the slot is empty, its image is unlocked and made draggable again so the empty cell
		// can be reused.
		if (this.Thing[byIdx].Quant == 0)	//數量為0
		{
			UIHandle.UI_ItemForm.ItemImage[byIdx].ClearLock(); //因為數量是0 所這清除鎖定
			UIHandle.UI_ItemForm.ItemImage[byIdx].canDrag = true;
		}
		//更新背包物品種類,數量,和使用狀況
		UIHandle.UI_ItemForm.UpdateItemImage();
		//背包介面
		UIHandle.UI_ItemForm.ItemBgSprClose(byIdx); //要刪除的物品格子 背包 1~50
		//合成界面
		UIHandle.UI_ComPoundForm.ItemBgSprClose(byIdx); //1~50
		//銀行界面 (背包 1~50)
		UIHandle.UI_BankForm.ItemBgSprClose(byIdx);
		//錢莊物品 (錢莊物品 1~50)
		UIHandle.UI_BankForm.BankGrid.ItemBgSprClose(byIdx);

		//強制檢查新人嚮導 進行條件判斷
		if (WL.GameManager && WL.GameManager.MissionGuide)
			WL.GameManager.MissionGuide.OnPlayerInfoChangeCheck();
	}

	/// <summary>
	/// 刪除物品
	/// </summary>
	/// <param name="uItemID">物品的代號</param>
	/// <param name="byItemQuant">少掉的數量</param>
	public void DelItem(ushort uItemID, byte byItemQuant)
	{
		// Removes a total quantity of one item ID across as many bag slots as needed, then
		// refreshes the forms using the last slot index the loop found.
		byte byItemQuant2;
		byte byThingIdx = 0;

		byItemQuant2 = byItemQuant;
		// Example: removing 15 when the first slot found holds 10 removes 10 there, leaves 5, and
		// looks for the next slot. The loop stops when the count reaches 0 or no slot with the ID
		// remains.
		while (byItemQuant2 != 0)
		{
			// Searching by ID again on each pass picks up the next slot holding the item once the
			// previous one is emptied.
			byThingIdx = WL.GameManager.ThingManage.FindIDX(uItemID, false);
			if (byThingIdx == 0)
				break;
			// DelItem returns the amount it actually removed, and that amount is used both for the
			// remaining count and for the grid update.
			byte QuanADel = this.Thing[byThingIdx].DelItem(byItemQuant2);
			byItemQuant2 = (byte)(byItemQuant2 - QuanADel);
			UIHandle.UI_ItemForm.ItemGrid.RemoveItem(byThingIdx, QuanADel); //刪除格子數量(線性陣列 + 二維矩陣)
			if (this.Thing[byThingIdx].Quant == 0)	//數量為0
			{
				UIHandle.UI_ItemForm.ItemImage[byThingIdx].ClearLock(); //因為數量是0 所這清除鎖定
				UIHandle.UI_ItemForm.ItemImage[byThingIdx].canDrag = true;
			}
		}
		//背包介面
		UIHandle.UI_ItemForm.ItemBgSprClose(byThingIdx); //要刪除的物品格子 背包 1~50
		//合成界面
		UIHandle.UI_ComPoundForm.ItemBgSprClose((byte)byThingIdx); //1~50
		//銀行界面 (背包 1~50)
		UIHandle.UI_BankForm.ItemBgSprClose(byThingIdx);
		//錢莊物品 (錢莊物品 1~50)
		UIHandle.UI_BankForm.BankGrid.ItemBgSprClose(byThingIdx);
		//潛能藥劑刷新
        if (UIHandle.PotentialEnergyForm != null && UIHandle.PotentialEnergyForm.GetVisible())
            UIHandle.PotentialEnergyForm.FreshItemQuant(byThingIdx);
		//變更封印球刷新
		if (UIHandle.ConfuseStoneForm != null && UIHandle.ConfuseStoneForm.GetVisible())
			UIHandle.ConfuseStoneForm.FreshStoneInfo(byThingIdx);

		if (UIHandle.RepairForm != null && UIHandle.RepairForm.GetVisible())
			UIHandle.RepairForm.FreshOneItemInfo(byThingIdx);

		if (UIHandle.DismantleForm != null && UIHandle.DismantleForm.GetVisible())
			UIHandle.DismantleForm.FreshOneItemInfo(byThingIdx);

		if (UIHandle.TrashCanForm != null && UIHandle.TrashCanForm.GetVisible())
			UIHandle.TrashCanForm.FreshOneItemInfo(byThingIdx);

		//強制檢查新人嚮導 進行條件判斷
		if (WL.GameManager && WL.GameManager.MissionGuide)
			WL.GameManager.MissionGuide.OnPlayerInfoChangeCheck();
	}

	/// <summary>
	///  銀行物品介面 為IdxItem新的物品
	/// </summary>
	/// <param name="aid">銀行物品的Idx</param>
	/// <param name="aQuant">數量</param>
	/// <param name="aDamage">損壞度</param>
	/// <param name="aElm">ELM屬性</param>
	/// <param name="aElmValue">ELM值</param>
	/// <param name="aMagicSparId">二彈ID</param>
	/// <param name="aAvailTime">有效時間</param>
	/// <param name="aBeatLv">戰鬥力增減數值</param>
	/// <param name="aDiffer">差異平均倍率 1~10</param>
	/// <param name="aModeling">模式</param>
	/// <param name="aGetItemID">瞬間移動物品的目的地</param>
	public void AddBankItem(int aid, int aQuant, byte aDamage, byte aElm,
				 byte aElmValue, ushort aMagicSparId, double aAvailTime, byte aBeatLv,
				 byte aDiffer, ushort aModeling, ushort aGetItemID, int aDurable,ushort aFiring)
	{
		// Adds an item to the bank, filling existing stacks first when the item can overlap, then
		// empty slots. The try counter caps the loop at 2501 passes, so it ends even when nothing
		// can be placed.
		int iBankItemIdx,
		iAddQuant,
		iTriedTimes = 0;

		iAddQuant = aQuant;
		while (iAddQuant != 0 && iTriedTimes < 2501)
		{
			++iTriedTimes;
			//尋找背包是否有重覆物品
			if (DataMgrs.ItemData.GetCanOverlap((ushort)aid))
				iBankItemIdx = CBankThingManage.FindID(aid, true);
			else
				iBankItemIdx = 0;

			// A non-stackable item, or a stackable one with no usable stack, falls back to the
			// first empty bank slot for this item.
			if (iBankItemIdx == 0)
				iBankItemIdx = CBankThingManage.FindEmpty(aid);

			//找到位置加入物品
			if (iBankItemIdx != 0)
			{
				// AddItem returns the amount this slot accepted, and that amount is subtracted
				// from what still needs placing.
				int iAddQA = BankThing[iBankItemIdx].AddItem(aid, iAddQuant, aDamage, aElm,
										 aElmValue, aMagicSparId, aAvailTime,
										  aDurable, aFiring,
										 aBeatLv, aDiffer, aModeling, aGetItemID);
				// HeadIdx marks which slot owns the item, so every grid cell it covers can point
				// back to it.
				BankThing[iBankItemIdx].HeadIdx =(byte) iBankItemIdx;
				ushort wItemW = DataMgrs.ItemData.GetOneItem(aid).ItemW;
				ushort wItemH = DataMgrs.ItemData.GetOneItem(aid).ItemH;
				// Items larger than 1x1 claim extra cells in a 5-column grid. Slot i sits in
				// column i % 5 and row i / 5 + 1, and cell (row - 1) * 5 + column gets HeadIdx i.
				if ((wItemW != 1) || (wItemH != 1))
				{
					// Example: slot 7 with a 2x2 item covers columns 2 to 3 and rows 2 to 3, that
					// is cells 7, 8, 12 and 13, all with HeadIdx 7.
					for (int c = (iBankItemIdx) % 5; c <= (iBankItemIdx) % 5 + (wItemW - 1); c++)
					{
						for (int r = (iBankItemIdx) / 5 + 1; r <= (iBankItemIdx) / 5 + (wItemH); r++)
							this.BankThing[((r - 1) * 5) + c].HeadIdx =(byte) iBankItemIdx;
					}
				}
				iAddQuant -= iAddQA;
			}
			else
			{
				UIHandle.AC_shortMsgForm.showMsg("錢莊物品己達上限,無法再新增", 2f);
			}
		}
	}

	//錢莊物品格子放入錢莊combineThing
	public void AddBankItem2(CBankThing aThing, byte BItemIdx)
	{
		// Puts a whole CBankThing into the bank, copying all of its attributes, and marks its
		// footprint the same way AddBankItem does.
		int byBankItemIdx = 0, byAddQA, iTriedTimes = 0;
		int byAddQuant;

		byAddQuant = aThing.Quant;

		// The given slot is used first. FindEmpty is only asked when the index is 0.
		byBankItemIdx = BItemIdx;
		while (byAddQuant != 0 && iTriedTimes < 2501)
		{
			++iTriedTimes;
			if (byBankItemIdx == 0)
				byBankItemIdx =(byte) CBankThingManage.FindEmpty(aThing.ID);

			//找到位置加入物品
			if (byBankItemIdx != 0)
			{
				// The quantity accepted is subtracted from the amount still to place. The loop,
				// capped at 2501 passes like AddBankItem, ends when that amount reaches 0.
				byAddQA = this.BankThing[byBankItemIdx].AddItem(aThing.ID, byAddQuant, aThing.Damage, aThing.Element,
										 aThing.ElementValue, aThing.MagicSparId, aThing.AvailTime,
										 aThing.Durable, aThing.Firing,
										 aThing.BeatLv, aThing.Differ, aThing.Modeling, aThing.GetItemID);
				this.BankThing[byBankItemIdx].HeadIdx =(Byte) byBankItemIdx;

				ushort wItemW = DataMgrs.ItemData.GetOneItem(aThing.ID).ItemW;
				ushort wItemH = DataMgrs.ItemData.GetOneItem(aThing.ID).ItemH;
				if ((wItemW != 1) || (wItemH != 1))
				{
					for (int c = (byBankItemIdx) % 5; c <= (byBankItemIdx) % 5 + (wItemW - 1); c++)
					{
						for (int r = (byBankItemIdx) / 5 + 1; r <= (byBankItemIdx) / 5 + (wItemH); r++)
							this.BankThing[((r - 1) * 5) + c].HeadIdx =(Byte) byBankItemIdx;
					}
				}
				byAddQuant = byAddQuant - byAddQA;
			}
			else
			{
				UIHandle.AC_shortMsgForm.showMsg("錢莊物品己達上限,無法再新增", 2f);
			}

		}
	}

	/// <summary>
	/// 銀行物品介面 刪除物品
	/// </summary>
	/// <param name="aid">銀行物品的Idx</param>
	/// <param name="aQuant">數量</param>
	public void DelBankItem(int aid, int aQuant)
	{
		// Removes a quantity of an item ID from the bank slot by slot. On each pass it clears
		// HeadIdx over the slot's footprint, using the same 5-column mapping as AddBankItem.
		int iBankItemIdx = 0,
		iQuant = aQuant,
		iTriedTimes = 0;

		while (iQuant != 0 && iTriedTimes < 2501)
		{
			++iTriedTimes;
			// When no slot holds the ID, the method returns here and skips the bank grid refresh
			// at the end.
			iBankItemIdx = CBankThingManage.FindID(aid, false);
			if (iBankItemIdx == 0)
				return;
			// DelItem returns the amount actually taken from this slot.
			int iQuant2 = BankThing[iBankItemIdx].DelItem(iQuant);
			// The owning cell's HeadIdx is cleared on every pass, whatever quantity remains in the
			// slot.
			BankThing[iBankItemIdx].HeadIdx = 0;
			ushort wItemW = DataMgrs.ItemData.GetOneItem(aid).ItemW;
			ushort wItemH = DataMgrs.ItemData.GetOneItem(aid).ItemH;
			if ((wItemW != 1) || (wItemH != 1))
			{
				for (int c = (iBankItemIdx) % 5; c <= (iBankItemIdx) % 5 + (wItemW - 1); c++)
				{
					for (int r = (iBankItemIdx) / 5 + 1; r <= (iBankItemIdx) / 5 + (wItemH); r++)
						this.BankThing[((r - 1) * 5) + c].HeadIdx = 0;
				}
			}
			iQuant -= iQuant2;
		}
		// Only the last slot touched is refreshed in the bank grid.
		UIHandle.UI_BankForm.BankGrid.ItemBgSprClose(iBankItemIdx);
	}

	/// <summary>
	/// 移動物品
	/// </summary>
	/// <param name="bySIdx">被移動的物品編號</param>
	/// <param name="byQuant">移動的數量</param>
	/// <param name="byDIdx">移動到物品編號</param>
	public void MoveItem(byte bySIdx, byte byQuant, byte byDIdx)
	{
		// Bag slots are 1-based up to 50. Larger indices are refused, and so is a source slot that
		// is empty or holds fewer than byQuant.
		if (bySIdx > 50 || byDIdx > 50)
			return;
		if (Thing[bySIdx].ID == 0)
			return;
		if (this.Thing[bySIdx].Quant < byQuant)
			return;
		ushort uItemID = this.Thing[bySIdx].ID;	//先儲存物品ID
		// The destination receives the source slot's full attribute set, so the moved units keep
		// damage, element, spar, durability and history.
		this.Thing[byDIdx].AddItem(uItemID, byQuant, this.Thing[bySIdx].Damage, this.Thing[bySIdx].Element,
							 this.Thing[bySIdx].ElementValue, this.Thing[bySIdx].MagicSparId, this.Thing[bySIdx].AvailTime,
							 this.Thing[bySIdx].Durable, this.Thing[bySIdx].Firing,
							 this.Thing[bySIdx].BeatLv, this.Thing[bySIdx].Differ, this.Thing[bySIdx].Modeling, this.Thing[bySIdx].GetItemID);
		// The source is reduced only after the copy, because the copy reads the source slot's
		// attributes.
		this.Thing[bySIdx].DelItem(byQuant);
		//背包介面
		UIHandle.UI_ItemForm.ItemBgSprClose(bySIdx); //要刪除的物品格子 背包 1~50
		//合成界面
		UIHandle.UI_ComPoundForm.ItemBgSprClose(bySIdx); //1~50
		//銀行界面 (背包 1~50)
		UIHandle.UI_BankForm.ItemBgSprClose(bySIdx);
		//錢莊物品 (錢莊物品 1~50)
		UIHandle.UI_BankForm.BankGrid.ItemBgSprClose(bySIdx);
	}

	/// <summary>
	/// 新增物品
	/// </summary>
	/// <param name="iId">物品代號</param>
	/// <param name="iQuant">數量</param>
	/// <param name="byDamage">毀壞度</param>
	/// <param name="byElm">元素屬性</param>
	/// <param name="byElmValue">元素攻擊值</param>
	/// <param name="uMagicSparId">二彈物品代號</param>
	/// <param name="dAvailTime">有效時間</param>
	/// <param name="iDurable">耐久 (有些工具有耐久)</param>
	/// <param name="uFiring">精靈力量值</param>
	/// <param name="byBeatLv">戰鬥力</param>
	/// <param name="byDiffer">差異化</param>
	/// <param name="uModeling">樣態</param>
	/// <param name="uGetItemID">物品的履歷資訊，可查詢製作(打)者</param>
	public void AddItem(int iId, int iQuant, byte byDamage, byte byElm,
		byte byElmValue, ushort uMagicSparId, double dAvailTime, int iDurable,
		ushort uFiring, byte byBeatLv, byte byDiffer, ushort uModeling, ushort uGetItemID, byte byInsPos = 0)
	{
		// Places iQuant of an item in the bag. It stacks onto existing slots when the item can
		// overlap, otherwise it uses empty slots. A non-zero byInsPos forces a single attempt at
		// that one slot.
		int iEmptyIdx,
		iAddQuant,
		iAddQA;
		byte byThingIdx = 0;
		bool bUseAppoint = false; //是否指定寄放位置
		// The flag below is set on the in-game player, which may be a different object from this
		// one.
		Cplayer MainPPL = WL.InGamePlayer;

		iAddQuant = iQuant;
		while (iAddQuant != 0)
		{
			// With byInsPos set, a second pass breaks out, so any amount the named slot does not
			// accept is left unplaced.
			if (byInsPos != 0)  //指定安插的背包位置
			{
				if (bUseAppoint)    //避免重複進入此迴圈, 只能走一次
					break;
				bUseAppoint = true;
				iEmptyIdx = byInsPos;
			}
			else
			{
				//尋找背包是否有重覆物品
				if (DataMgrs.ItemData.GetCanOverlap((ushort)iId))
					iEmptyIdx = WL.GameManager.ThingManage.FindIDX(iId, true);
				else
					iEmptyIdx = 0;

				// No usable stack (or a non-stackable item) falls back to the first empty slot for
				// this item. When none exists, the loop shows the bag-full message and stops.
				if (iEmptyIdx == 0)
					iEmptyIdx = (int)WL.GameManager.ThingManage.FindEmpty((ushort)iId);
			}
			//找到位置加入物品
			if (iEmptyIdx != 0)
			{
				//資料放入相對的背包格子內
				iAddQA = Thing[iEmptyIdx].AddItem(iId, iAddQuant, byDamage, byElm,
										byElmValue, uMagicSparId, dAvailTime,
										 iDurable, uFiring,
										 byBeatLv, byDiffer, uModeling, uGetItemID);
				byThingIdx =(byte) iEmptyIdx;
				// iAddQA is the amount the slot accepted. For example, adding 30 where the slot
				// takes 10 leaves 20 for the next pass.
				iAddQuant -= iAddQA;
			}
			else
			{
				UIHandle.AC_shortMsgForm.showMsg("身上物品己達上限,無法再新增", 2f);
				break;
			}
		}
		MainPPL.isDetectedGiveUpOver = 1;

		//強制檢查新人嚮導 進行條件判斷
		if (WL.GameManager && WL.GameManager.MissionGuide)
			WL.GameManager.MissionGuide.OnPlayerInfoChangeCheck();
		if (UIHandle.TrashCanForm != null && UIHandle.TrashCanForm.GetVisible())
			UIHandle.TrashCanForm.FreshAllItemInfo();
	}

	/// <summary>
	/// 查詢(指定角色) 身上裝備總屬性
	/// </summary>
	/// <param name="Attr_kind">屬性種類</param>
	/// <returns>總計屬性</returns>
	public int GetAttr(E_AttrKind Attr_Kind)
	{
		// Returns the stored value for simple kinds and the formula value for the five combat
		// kinds. Unknown kinds, including the equipment bonus kinds, return 0. Negative combat
		// results are raised to 0 at the end.
		int iRtn = 0, iElemSup = 0, iRidePow = 0;
		byte byLv;
		float fPerfRatio = 0f;
		// The weights aW1 to aW20 come from the current formula record, with four weights per
		// combat stat.
		COneFormulaData fmInfo = DataMgrs.FormulaData.Current;

		switch (Attr_Kind)
		{
		case E_AttrKind.MaxHp:
			iRtn = this.MaxHp;
			break;
		case E_AttrKind.MaxSp:
			iRtn = this.MaxSp;
			break;
		case E_AttrKind.Element:
			iRtn = this.Element;
			break;
		case E_AttrKind.Hp:
			iRtn = this.Hp;
			break;
		case E_AttrKind.Sp:
			iRtn = this.Sp;
			break;
		case E_AttrKind.Int:
			iRtn = this.Int;
			break;
		case E_AttrKind.Wis:
			iRtn = this.Wis;
			break;
		case E_AttrKind.Str:
			iRtn = this.Str;
			break;
		case E_AttrKind.Con:
			iRtn = this.Con;
			break;
		case E_AttrKind.Agi:
			iRtn = this.Agi;
			break;
		case E_AttrKind.Lv:
			iRtn = this.Lv;
			break;
		case E_AttrKind.Exp:
			iRtn = this.Exp;
			break;
		case E_AttrKind.SkillPot:
			iRtn = this.SkillPot;
			break;
		case E_AttrKind.AttrPot:
			iRtn = this.AttrPot;
			break;
		case E_AttrKind.KillNum:
			iRtn = KillNum;
			break;
		case E_AttrKind.Honor:
			iRtn = Honor;
			break;

		case E_AttrKind.Atk: //物攻

			// Element and riding each add a term only when they apply. The job bonus is 10% of the
			// stat, level and element terms; equipment and mount are excluded.
			if (Element == 3) // 補上屬性加成ATK
				iElemSup = 1;

			if (isRiding) // 補上坐騎加成ATK
				iRidePow = 1;

			if (Job == E_CareerType.Asn)
				fPerfRatio = 0.1f;

			//攻擊力 = 力量 + 等級 + 裝備攻擊力總和 + 屬性加成 + 坐騎加成 (依公式權重)
			byLv = System.Convert.ToByte(GetAttr(E_AttrKind.TrueLv));
			// Worked example with all weights 1: Str 20, true level 10, EAtkEx 30, Element 3 and
			// riding with RideAtkEx 5 give 20 + 10 + 30 + 10 + 5 = 75. For the Asn job, round(0.1
			// * (20 + 10 + 10)) = 4 is added, giving 79.
			iRtn = Mathf.RoundToInt(fmInfo.aW1 * Str + fmInfo.aW2 * byLv + fmInfo.aW3 * this.EAtkEx + fmInfo.aW4 * iElemSup * byLv + iRidePow * RideAtkEx);

			//職業加成
			iRtn += Mathf.RoundToInt(fPerfRatio *
			(fmInfo.aW1 * Str + fmInfo.aW2 * byLv + fmInfo.aW4 * iElemSup * byLv));

			break;
		case E_AttrKind.Def: //物防
			if (Element == 1) // 補上屬性加成DEF
				iElemSup = 1;

			if (isRiding) // 補上坐騎加成DEF
				iRidePow = 1;

			if (Job == E_CareerType.Samurai)
				fPerfRatio = 0.1f;
			//防禦力 = 體質 + 等級 + 裝備防禦力總合 + 屬性加成 + 坐騎加成 (依公式權重)
			byLv = System.Convert.ToByte(GetAttr(E_AttrKind.TrueLv));
			iRtn = Mathf.RoundToInt(fmInfo.aW5 * Con + fmInfo.aW6 * byLv + fmInfo.aW7 * this.EDefEx + fmInfo.aW8 * iElemSup * byLv + iRidePow * RideDefEx);
			iRtn += Mathf.RoundToInt(fPerfRatio *
				(fmInfo.aW5 * Con + fmInfo.aW6 * byLv + fmInfo.aW8 * iElemSup * byLv));
			break;
		case E_AttrKind.MAtk: //魔功
			if (Element == 3) // 補上屬性加成MATK
				iElemSup = 1;
			if (isRiding) // 補上坐騎加成MATK
				iRidePow = 1;
			if (Job == E_CareerType.Sage)
				fPerfRatio = 0.1f;
			//魔功 = 智力 + 等級 + 裝備魔功總和 + 屬性加成 + 坐騎加成 (依公式權重)
			byLv = System.Convert.ToByte(GetAttr(E_AttrKind.TrueLv));
			iRtn = Mathf.RoundToInt(fmInfo.aW9 * Int + fmInfo.aW10 * byLv + fmInfo.aW11 * this.EMAtkEx + fmInfo.aW12 * iElemSup * byLv + iRidePow * RideMAtkEx);
			iRtn += Mathf.RoundToInt(fPerfRatio *
			(fmInfo.aW9 * Int + fmInfo.aW10 * byLv + fmInfo.aW12 * iElemSup * byLv));
			break;
		case E_AttrKind.MDef: //魔防
			if (Element == 1) // 補上屬性加成MDEF
				iElemSup = 1;
			if (isRiding) // 補上坐騎加成MDEF
				iRidePow = 1;
			if (Job == E_CareerType.Clergyman)
				fPerfRatio = 0.1f;
			//魔防 = 精神 + 等級 + 裝備魔防總合 + 屬性加成 + 坐騎加成 (依公式權重)
			byLv = System.Convert.ToByte(GetAttr(E_AttrKind.TrueLv));
			iRtn = Mathf.RoundToInt(fmInfo.aW13 * Wis + fmInfo.aW14 * byLv + fmInfo.aW15 * this.EMDefEx + fmInfo.aW16 * iElemSup * byLv + iRidePow * RideMDefEx);
			iRtn += Mathf.RoundToInt(fPerfRatio *
				(fmInfo.aW13 * Wis + fmInfo.aW14 * byLv + fmInfo.aW16 * iElemSup * byLv));
			break;
		case E_AttrKind.Spd: //速度
			if (Element == 4) // 補上屬性加成SPD
				iElemSup = 1;
			if (isRiding) // 補上坐騎加成SPD
				iRidePow = 1;
			// Two jobs share the speed bonus. ArrayList.Contains compares the boxed enum values
			// with Equals.
			if (new System.Collections.ArrayList { E_CareerType.Knight, E_CareerType.Prophet }.Contains(Job))
				fPerfRatio = 0.1f;
			//速度 = 敏捷 + 等級 + 裝備速度總和 + 屬性加成 + 坐騎加成 (依公式權重)
			byLv = System.Convert.ToByte(GetAttr(E_AttrKind.TrueLv));
			iRtn = Mathf.RoundToInt(fmInfo.aW17 * Agi + fmInfo.aW18 * byLv + fmInfo.aW19 * this.ESpdEx + fmInfo.aW20 * iElemSup * byLv + iRidePow * RideSpdEx);
			iRtn += Mathf.RoundToInt(fPerfRatio *
				(fmInfo.aW17 * Agi + fmInfo.aW18 * byLv + fmInfo.aW20 * iElemSup * byLv));
			break;
		case E_AttrKind.Degree: //等級
			iRtn = this.Degree;
			break;
		// The true level combines Lv and Degree through CalcTrueLv, and every combat stat uses it
		// in place of Lv.
		case E_AttrKind.TrueLv: //實際等級
			iRtn = gGameRuleFunc.CalcTrueLv(Lv, Degree);
			break;
		case E_AttrKind.Job:	//職業
			iRtn = (byte)Job;
			break;
		default:
			iRtn = 0;
			break;
		}
		// Only the five combat kinds are clamped at 0. Other kinds return their stored value as
		// is.
		if (new System.Collections.ArrayList { E_AttrKind.Atk, E_AttrKind.Def, E_AttrKind.MAtk, E_AttrKind.MDef, E_AttrKind.Spd }.Contains(Attr_Kind) && iRtn < 0)
			iRtn = 0;
		return iRtn;
	}

	/// <summary>
	/// 更改(指定角色)身上屬性
	/// </summary>
	/// <param name="Attr_Kind">屬性種類</param>
	/// <param name="Num">屬性數值</param>
	/// <param name="Attr_Param">特殊用(技能編號)</param>
	public override void SetAttr(E_AttrKind Attr_Kind, int Num, int Attr_Param = 0)
	{
		// Applies one attribute change and whatever follows from it: HP and SP clamps, max HP and
		// max SP recomputes, bar refreshes, hints and skill messages. Any exception is logged
		// through WL.DebugLog and the method returns normally.
		try
		{
			//屬性包裝後 再次定義
			int iLv = GetAttr(E_AttrKind.TrueLv);
			// iLv holds the true level from before this call. The Lv case recomputes it after
			// changing the level.
			int Key = 0;
			COneSkillData OneSkill;
			switch (Attr_Kind)
			{
			// Lowering the maximum pulls the current HP down to it, so Hp never exceeds MaxHp
			// after this case.
			case E_AttrKind.MaxHp:
				this.MaxHp = Num;
				if (this.Hp > this.MaxHp)
					this.Hp = this.MaxHp;
				//刷新最大生命(因為只有生命需求根據跳動,所以只刷新生命)
				if (CMainForm.Instance != null)
					CMainForm.Instance.RefreshHpBar();
				break;
			case E_AttrKind.MaxSp:
				this.MaxSp = (ushort)Num;
				if (this.Sp > this.MaxSp)
					this.Sp = MaxSp;
				if (CMainForm.Instance != null)
					CMainForm.Instance.RefreshSpBar();
				break;
			case E_AttrKind.Element:
				this.Element = (byte)Num;
				break;
			// HP is clamped to 0..MaxHp. IsSendEat is then reset so AutoPlay may request another
			// heal.
			case E_AttrKind.Hp:
				if (Num < 0)
					Num = 0;
				if (Num > this.MaxHp)
					Num = this.MaxHp;
				this.Hp = Num;
				if (CMainForm.Instance != null)
					CMainForm.Instance.RefreshHpBar();

				AutoPlay.IsSendEat = false;
				break;
			case E_AttrKind.Sp:
				if (Num < 0)
					Num = 0;
				if (Num > this.MaxSp)
					Num = this.MaxSp;
				this.Sp = Num;
				if (CMainForm.Instance != null)
					CMainForm.Instance.RefreshSpBar();

				AutoPlay.IsSendEat = false;
				break;
			case E_AttrKind.Int:
				this.Int = (ushort)Num;
				break;

			case E_AttrKind.Wis: //精神
				this.Wis = (ushort)Num;
				this.MaxSp = gGameRuleFunc.CalcMaxSp(iLv, this.Wis, this.EMSpEx, this.SpringSp, 0);
				break;
			case E_AttrKind.Str:
				this.Str = (ushort)Num;
				break;
			case E_AttrKind.Con: //體質
				this.Con = (ushort)Num;
				break;
			case E_AttrKind.Agi:
				this.Agi = (ushort)Num;
				break;
			case E_AttrKind.Lv:
				// Convert.ToByte throws for values outside 0 to 255, and the catch below logs
				// that. The hint appears only for a gain of exactly one level; going from 10 to 12
				// shows none.
				byte byChgLv = Convert.ToByte(Num);
				if (byChgLv - this.Lv == 1)     // 只有升一級時顯示提示
					UIHandle.UI_ItemForm.RedHintShow = true;

				this.Lv = Convert.ToByte(Num);
				// Max HP and max SP are recomputed with the new true level, so level changes
				// immediately affect the caps and the setters refresh AutoPlay.
				iLv = GetAttr(E_AttrKind.TrueLv);
				//更改等級後
				this.MaxHp = gGameRuleFunc.CalcMaxHp(iLv, this.Con, this.EMHpEx, this.SpringHp, this.RideMHpEx);
				this.MaxSp = gGameRuleFunc.CalcMaxSp(iLv, this.Wis, this.EMSpEx, this.SpringSp, 0);

				//強制檢查新人嚮導 進行條件判斷
				if (WL.GameManager && WL.GameManager.MissionGuide)
					WL.GameManager.MissionGuide.OnPlayerInfoChangeCheck();
				break;
			case E_AttrKind.Exp:
				this.Exp = Num;
				if (CMainForm.Instance != null)
					CMainForm.Instance.RefreshExpBar();
				break;
			case E_AttrKind.SkillPot://技能潛力
				this.SkillPot = (ushort)Num;
				break;
			case E_AttrKind.AttrPot://屬性潛力
				// The red hint is cleared when the new attribute points are not above the current
				// value, that is, once points were spent or did not grow.
				ushort iAftAttrPot = (ushort)Num;
                if (UIHandle.UI_ItemForm.RedHintShow && iAftAttrPot <= this.AttrPot)
                    UIHandle.UI_ItemForm.RedHintShow = false;

				this.AttrPot = (ushort)Num;
				break;
			case E_AttrKind.KillNum: //抓取精靈量
				this.KillNum = Num;
				break;
			case E_AttrKind.Honor: //綁定角色累積榮譽
				this.Honor = (byte)Num;
				break;
			case E_AttrKind.EAtk:
				this.EAtkEx = Num;
				break;
			case E_AttrKind.EDef:
				this.EDefEx = Num;
				break;
			case E_AttrKind.EMAtk:
				this.EMAtkEx = Num;
				break;
			case E_AttrKind.ESpd:
				this.ESpdEx = Num;
				break;
			case E_AttrKind.EMHp:
				this.EMHpEx = Num;
				this.MaxHp = gGameRuleFunc.CalcMaxHp(iLv, this.Con, this.EMHpEx, this.SpringHp, this.RideMHpEx);
				break;
			case E_AttrKind.EMSp:
				this.EMSpEx = Num;
				this.MaxSp = gGameRuleFunc.CalcMaxSp(iLv, this.Wis, this.EMSpEx, this.SpringSp, 0);
				break;
			case E_AttrKind.EMDef:
				this.EMDefEx = Num;
				break;
			case E_AttrKind.Skill:
				// The skill table is indexed by the skill record's Key, not by the skill ID.
				OneSkill = DataMgrs.SkillData.FindOne((ushort)Attr_Param);
				Key = OneSkill.Key;
				byte originalLv = Skill[Key].Lv;
				Skill[Key].Lv = (byte)Num;
				// Only a rise in level gives feedback. A rise from 0 counts as learning and adds
				// the ID to SkillIDList. A drop in level is stored silently.
				if (Skill[Key].Lv > originalLv)
				{
					if (originalLv == 0)
					{
						UIHandle.AC_shortMsgForm.showMsg("學會技能: " + OneSkill.Name, 3f);
						this.SkillIDList.Add((ushort)Attr_Param);
					}
					else
					{
						UIHandle.AC_shortMsgForm.showMsg("技能[ " + OneSkill.Name + " ]等級上昇為: " + Skill[Key].Lv.ToString(), 3f);
					}

					WL.PlaySEB("wav0150");
				}
				break;
			case E_AttrKind.SkillExp:
				OneSkill = DataMgrs.SkillData.FindOne((ushort)Attr_Param);
				Key = OneSkill.Key;
				Skill[Key].Exp = Num;
				break;

			case E_AttrKind.SpringHp://增加池子生命值
				this.SpringHp = (ushort)Num;
				this.MaxHp = gGameRuleFunc.CalcMaxHp(iLv, this.Con, this.EMHpEx, this.SpringHp, this.RideMHpEx);
				break;
			case E_AttrKind.SpringSp://增加池子精神
				this.SpringSp = (ushort)Num;
				this.MaxSp = gGameRuleFunc.CalcMaxSp(iLv, this.Wis, this.EMSpEx, this.SpringSp, 0);
				break;
			case E_AttrKind.Atk:
				this.Atk = (ushort)Num;
				break;
			case E_AttrKind.Def:
				this.Def = (ushort)Num;
				break;
			case E_AttrKind.MAtk:
				this.MAtk = (ushort)Num;
				break;
			case E_AttrKind.MDef:
				this.MDef = (ushort)Num;
				break;
			case E_AttrKind.Spd:
				this.Spd = (ushort)Num;
				break;
			case E_AttrKind.PetAidAtk://坐騎攻擊力
				this.RideAtkEx = Num;
				break;
			case E_AttrKind.PetAidDef://坐騎物防
				this.RideDefEx = Num;
				break;
			case E_AttrKind.PetAidMAtk://坐騎魔功
				this.RideMAtkEx = Num;
				break;
			case E_AttrKind.PetAidMDef://坐騎魔防
				this.RideMDefEx = Num;
				break;
			case E_AttrKind.PetAidSpd://坐騎速度
				this.RideSpdEx = Num;
				break;
			case E_AttrKind.PetAidMHp://坐騎生命值
				this.RideMHpEx = Num;
				this.MaxHp = gGameRuleFunc.CalcMaxHp(iLv, this.Con, this.EMHpEx, this.SpringHp, this.RideMHpEx);
				break;
			case E_AttrKind.Degree://轉生等級
				this.Degree = (byte)Num;
				break;
			case E_AttrKind.Job:	//職業
				this.Job = (E_CareerType)((byte)Num);
				break;
			}
		}
		catch (Exception ex)
		{
			// Exceptions from any case end up here, so a failed change leaves the fields as far as
			// they were set before the throw.
			WL.DebugLog.AddErrLog(this, ex);
		}
	}

	/// <summary>
	/// MISSION任務 是否狀態轉換
	/// </summary>
	public bool BolChgMsn
	{
		// Set to true by the mission methods after a change.
		get
		{
			return this.BolChgMsn1;
		}
		set
		{
			if (this.BolChgMsn1 != value)
			{
				this.BolChgMsn1 = value;
			}
		}
	}

	/// <summary>
	/// BITMISSION記錄值 是否狀態轉換
	/// </summary>
	public bool BolChgBitMsn
	{
		get
		{
			return this.BolChgBitMsn1;
		}
		set
		{
			if (this.BolChgBitMsn1 != value)
			{
				this.BolChgBitMsn1 = value;
			}
		}
	}

	/// <summary>
	/// 裝備時是否顯示
	/// </summary>
	/// <param name="Gid">裝備編號</param>
	/// <returns>顯示</returns>
	public byte IsChangeShow(int Gid)
	{
		// Returns 0 for ID 0 and for any unlisted ID; otherwise 2, 1 or 6 by group. UnFitEquip
		// acts only on the value 2.
		byte Equip_ShowBody = 0;
		if (Gid == 0)
			return Equip_ShowBody;
		switch (Gid)
		{
		//小劍綁P不變色
		case 2331:
		case 3331:
		case 4331:
		case 5331:
			Equip_ShowBody = 2;
			return Equip_ShowBody;
		//塗布衣綁P不變色
		case 2232:
		case 3232:
		case 4232:
		case 5232:
			Equip_ShowBody = 1;
			return Equip_ShowBody;
		//迪克飛刀綁P試練/試練後繼承的/黃金飛刀 會顯示
		case 2332:
		case 2333:
		case 2334:
		case 2335:
		case 3332:
		case 3333:
		case 3334:
		case 3335:
		case 4332:
		case 4333:
		case 4334:
		case 4335:
		case 5332:
		case 5333:
		case 5334:
		case 5335:
		//榮譽飛鏢_槍闊斧
		case 2347:
		case 3347:
		case 4347:
		case 5347:
			Equip_ShowBody = 6;
			return Equip_ShowBody;
		}
		return Equip_ShowBody;
	}

	/// <summary>
	/// 切換成裝備物品
	/// </summary>
	/// <param name="byThingIdx">物品的編號</param>
	/// <param name="byThingInsIdx">物品的位置</param>
	public void ItemIdxToEquip(byte byThingIdx,byte byThingInsIdx)
	{
		byte byFitType;
		ushort uThingID, uMagicSparId;
		byte byDamage, byElm, byElmValue, byBeatLv, byDiffer;
		double dAvailTime;
		ushort uModeling;
		COneItemData oiItemInfo;
		Cplayer MainPPL = WL.InGamePlayer;

		// Moves one bag item into the equipment slot given by its fit type. The previous equipment
		// goes into bag slot byThingInsIdx.
		uThingID = this.Thing[byThingIdx].ID;

		oiItemInfo = DataMgrs.ItemData.GetOneItem(uThingID);
		byFitType = oiItemInfo.FitType;

		// The item record is fetched before this check, and a non-equipment item returns here
		// without changing anything.
		if (!DataMgrs.ItemData.IsEquipItemId(uThingID))
		{
			return;
		}

		//紀錄裝備中要被存入背包的物品屬性
		byDamage = MainPPL.Thing[byThingIdx].Damage;
		byElm = MainPPL.Thing[byThingIdx].Element;
		byElmValue = MainPPL.Thing[byThingIdx].ElementValue;
		uMagicSparId = MainPPL.Thing[byThingIdx].MagicSparId;
		dAvailTime = MainPPL.Thing[byThingIdx].AvailTime;
		byBeatLv = MainPPL.Thing[byThingIdx].BeatLv;
		byDiffer = MainPPL.Thing[byThingIdx].Differ;
		// The attributes are read from WL.InGamePlayer's bag before DelItemIdx runs, because
		// emptying the slot would lose them. The old gear is then unfitted into byThingInsIdx,
		// which may be the slot just freed, before the new item is fitted.
		uModeling = MainPPL.Thing[byThingIdx].Modeling;

		//刪掉物品
		this.DelItemIdx(byThingIdx, 1);
		//卸下裝備到背包中
		this.UnFitEquip(byFitType, byThingInsIdx);
		//物品切換為裝備
		this.FitEquip(uThingID, byDamage, byElm, byElmValue, uMagicSparId,
				  dAvailTime, byBeatLv, byDiffer, uModeling, true);
	}

	/// <summary>
	/// 卸下裝備到背包中
	/// </summary>
	/// <param name="byEquIdx">裝備的編號</param>
	/// <param name="byThingIdx">背包的編號</param>
	public void UnFitEquip(byte byEquIdx, byte byThingIdx)
	{
		// Equipment slots run from 0 to 6. Out-of-range or empty slots are ignored.
		if (byEquIdx > 6)
			return;
		if (base.Equip[byEquIdx].ID == 0)
			return;
		// The bag copy keeps damage, element, spar, time, level, differ and modeling, but
		// durability, firing and item history are passed as 0.
		this.Thing[byThingIdx].AddItem(base.Equip[byEquIdx].ID, 1, base.Equip[byEquIdx].Damage,
			 base.Equip[byEquIdx].Element, base.Equip[byEquIdx].ElementValue,
			base.Equip[byEquIdx].MagicSparId, base.Equip[byEquIdx].AvailTime, 0, 0,
			base.Equip[byEquIdx].BeatLv, base.Equip[byEquIdx].Differ, base.Equip[byEquIdx].Modeling, 0);

		//如果物品穿戴及換膚,把身體Pallet塗色清掉
		byte Equip1 = IsChangeShow(base.Equip[byEquIdx].ID);
		// When IsChangeShow returns 2, that value is also used as the equipment slot index whose
		// item colours are separated from the body palette.
		switch (Equip1)
		{
		case 2:
		{
			if (base.Equip[Equip1].ID != 0)
			{
				// Each of the four SeparatePatt calls takes the colour number for the player's Sex
				// from the item record, with layer numbers 1 to 4.
				COneItemData itemIds = DataMgrs.ItemData.GetOneItem(base.Equip[Equip1].ID);
				//外(上)塗
				CHumManage.SeparatePatt(ref this.Pallet, itemIds.TopColorNo[this.Sex], 1, Equip1);
				//中塗
				CHumManage.SeparatePatt(ref this.Pallet, itemIds.MiddleColorNo[this.Sex], 2, Equip1);
				//內(下)塗
				CHumManage.SeparatePatt(ref this.Pallet, itemIds.BottomColorNo[this.Sex], 3, Equip1);
				//武
				CHumManage.SeparatePatt(ref this.Pallet, itemIds.WeaponColorNo[this.Sex], 4, Equip1);
			}
		}
		break;
		}
		//清除裝備
		base.Equip[byEquIdx].Clear();
	}

	/// <summary>
	/// Returns a random ID from SkillIDList, or 0 when the list is empty.
	/// </summary>
	public ushort DebugGetPlayerRandomSkill()
	{
		int index = SkillIDList.Count;

		if (index == 0)
			return 0;

		// Random.Range with int arguments excludes the upper bound, so r runs from 0 to Count - 1.
		int r = UnityEngine.Random.Range(0, index);
		return SkillIDList[r];
	}

	/// <summary>
	/// 房子裡冷卻系統種類
	/// </summary>
	public void CheckCoolair()
	{
		//判斷檢查過沒
		if (this.CoolairBeCheck == true)
			return;

		// Sums cooling-system kinds over furniture slots 1 to 130 and caches the result until
		// CoolairBeCheck is cleared.
		int i;
		byte cool = 0;

		for (i = 1; i <= 130; i++)
		{
			byte kind = DataMgrs.ItemData.isCoolAirTool(CUtensilManage.Instance.FurnitureAry[i].ID);
			if (kind != 0)
			{
				if (cool != kind)
				{
					// A kind is added only when it differs from the running total. Example: kinds
					// 1, 1, 2 give 0 → 1, then skip, then 1 + 2 = 3.
					cool += kind;
				}
			}
		}
		//回傳儲存器
		this.HaveCoolair = cool;
		// Marking the check as done makes later calls return at once with the cached HaveCoolair.
		this.CoolairBeCheck = true;
		return;
	}

	/// <summary>
	/// 加工成功率判斷
	/// </summary>
	/// <returns>true:成功 , false:失敗</returns>
	public bool ServantMakeFlag()
	{
		// Always reports success; the result does not depend on any state.
		return true;
	}

	/// <summary>
	/// 將裝備切換至NPC
	/// </summary>
	/// <param name="byFIdx">NPC的編號</param>
	/// <param name="byThingIdx">物品的編號</param>
	public void ItemIdxToEquipFNpc(byte byFIdx, byte byThingIdx)
	{
		// Moves a bag item onto a fighting NPC's equipment. The NPC's previous item goes into the
		// same bag slot, which was freed first, and then the equip display is refreshed.
		ushort wThingID; //裝備的代號
		byte byDamage, byElm, byElmValue, byBeatLv, byDiffer; //裝備的屬性
		double dAvailTime;			//裝備的有效時間
		ushort wMagicSpareID;		//裝備的精靈編號
		ushort wModeling;	//模式
		byte byFitType;			    //穿戴的裝備類型

		wThingID = this.Thing[byThingIdx].ID; //儲存wThing的編號
		byFitType = DataMgrs.ItemData.GetFitType(wThingID);
		// Only fit types 1 to 6 are accepted here, so slot 0 is never a target for NPCs.
		if (byFitType < 1 || byFitType > 6)
			return;

		//儲存裝備中的物品屬性
		byDamage = this.Thing[byThingIdx].Damage;
		byElm = this.Thing[byThingIdx].Element;
		byElmValue = this.Thing[byThingIdx].ElementValue;
		wMagicSpareID = this.Thing[byThingIdx].MagicSparId;
		dAvailTime = this.Thing[byThingIdx].AvailTime;
		byBeatLv = this.Thing[byThingIdx].BeatLv;
		byDiffer = this.Thing[byThingIdx].Differ;
		// The attributes are copied before DelItemIdx runs, because removing the last unit would
		// clear the slot.
		wModeling = this.Thing[byThingIdx].Modeling;

		this.DelItemIdx(byThingIdx, 1); //刪除指定物品左邊
		this.UnFitEquipFNpc(byFIdx, byFitType, byThingIdx); //裝備切換到背包中
		Npc[byFIdx].FitEquip_FNpc(wThingID, byDamage, byElm, byElmValue, wMagicSpareID,
					  dAvailTime, byBeatLv, byDiffer, wModeling, true);
		//裝備顯示亮度
		Npc[byFIdx].ShowFitEquipInfo(Npc[byFIdx].Equips[byFitType].ID, E_EquipState.Equip);
	}

	/// <summary>
	/// Fits an item described by explicit attributes directly onto the NPC. The bag is not touched
	/// and no previous equipment is returned.
	/// </summary>
	public void ItemIdxToEquipFNpc(byte byFIdx, ushort wThingID, byte byDamage, byte byElm, byte byElmValue, ushort wMagicSpareID, double dAvailTime, byte byBeatLv, byte byDiffer, ushort wModeling)
	{
		byte byFitType;			    //穿戴的裝備類型
		byFitType = DataMgrs.ItemData.GetFitType(wThingID);
		if (byFitType < 1 || byFitType > 6)
			return;
		Npc[byFIdx].FitEquip_FNpc(wThingID, byDamage, byElm, byElmValue, wMagicSpareID,
					  dAvailTime, byBeatLv, byDiffer, wModeling,true);
	}

	/// <summary>
	/// 裝備卸到玩家背包欄裡
	/// </summary>
	/// <param name="byFIdx">NPC的編號</param>
	/// <param name="byEquIdx">裝備的編號</param>
	/// <param name="byThingIdx">要存放物品的背包欄編號</param>
	public void UnFitEquipFNpc(byte byFIdx, byte byEquIdx, byte byThingIdx)
	{
		// Slots above 6 and empty slots are ignored. Otherwise the NPC's item is copied into the
		// bag slot with durability, firing and history set to 0, and the NPC slot is cleared.
		if (byEquIdx > 6)
			return;
		if (Npc[byFIdx].Equips[byEquIdx].ID == 0)
			return;
		this.Thing[byThingIdx].AddItem(Npc[byFIdx].Equips[byEquIdx].ID, 1,
									Npc[byFIdx].Equips[byEquIdx].Damage,
									Npc[byFIdx].Equips[byEquIdx].Element,
									Npc[byFIdx].Equips[byEquIdx].ElementValue,
									Npc[byFIdx].Equips[byEquIdx].MagicSparId,
									Npc[byFIdx].Equips[byEquIdx].AvailTime,
									  0, 0,
									Npc[byFIdx].Equips[byEquIdx].BeatLv,
									Npc[byFIdx].Equips[byEquIdx].Differ,
									Npc[byFIdx].Equips[byEquIdx].Modeling, 0);
		Npc[byFIdx].Equips[byEquIdx].Clear(); //清掉裝備
	}

	/// <summary>
	/// 角色開始釣魚
	/// </summary>
	public void DoFishing()
	{
		// All checks and state changes are made on WL.InGamePlayer, not on this object. A missing
		// player or role returns silently.
		string fish_data = string.Empty;
		Cplayer MainPPL = WL.InGamePlayer;
		if(MainPPL==null)
		{
			return ;
		}
		if(MainPPL.Role==null)
		{
			return ;
		}

		// The checks run in order and each failure shows its own message and returns. The bath
		// state is the only one that returns without a message.
		if (MainPPL.isDoFishing)
		{
			UIHandle.AC_shortMsgForm.showMsg("你(妳)已正在釣魚了", 2);
			return;
		}
		if (MainPPL.War_Style != E_WarStatus.NormalMode)
		{
			UIHandle.AC_shortMsgForm.showMsg("戰鬥中，無法釣魚", 2);
			return;
		}
		if (MainPPL.TeamStatus != E_TeamStatus.Alone)
		{
			UIHandle.AC_shortMsgForm.showMsg("請先離開組隊，才可以釣魚", 2);
			return;
		}
		if (MainPPL.Arrive == false)
		{
			UIHandle.AC_shortMsgForm.showMsg("請先停下來，才可以釣魚", 2);
			return;
		}
		if (MainPPL.isVender || MainPPL.isStallPet || MainPPL.isStallUtensil)
		{
			UIHandle.AC_shortMsgForm.showMsg("請先結束擺攤，才可以釣魚", 2);
			return;
		}
		if (MainPPL.IsBath)
		{
			return;
		}
		if (MainPPL.isRiding)
		{
			UIHandle.AC_shortMsgForm.showMsg("騎乘時不可使用!", 2);
			return;
		}

		// The request data is two characters, FishIdx followed by FishKind.
		fish_data = CBaseConnect.ByteToChar(MainPPL.FishIdx) + CBaseConnect.ByteToChar(MainPPL.FishKind);

		//取得人物所在格子座標
		Vector3 pos = gGameRuleFunc.MapToBlockPos(MainPPL.Role.transform.localPosition.x, MainPPL.Role.transform.localPosition.y);

		// The block position is rounded up to whole block coordinates before testing the map.
		int x = Mathf.CeilToInt(pos.x);
		int y = Mathf.CeilToInt(pos.y);

		// On a traffic tool, fishing is allowed only on a sea-type vehicle standing on a sea
		// block, and the request is sent without turning. Otherwise the player must first put the
		// vehicle away.
		if (MainPPL.isTrafficTool != 0 && MainPPL.Traffic != null)
		{
			if (MainPPL.Traffic.WayKind == E_TrafficWay.Sea
				&& CMap.GetBlock(x, y) == E_Block.Sea)
			{
				MainPPL.isDoFishing = true;
				WL.GameManager.FConnect.SedMessage((byte)LogicRequestHead.RequestHead_Tool
					, (byte)ToolRequestHead.RequestHead_Tool_Fishing, fish_data);
				return;
			}
			else
			{
				UIHandle.AC_shortMsgForm.showMsg("請先收起交通工具，才可以釣魚", 2);
				return;
			}
		}

		// On a passable block, a 14x14 window from x-6..x+7 and y-6..y+7 is scanned, and the first
		// sea block found is used. Any other block type ends the method with no message.
		if (CMap.GetBlock(x, y) == E_Block.Pass)//如果是Pass 四週找海的座標
		{
			for (int i = x - 6; i <= x + 7; i++)
			{
				for (int j = y - 6; j <= y + 7; j++)
				{
					if (CMap.GetBlock(i, j) == E_Block.Sea)
					{
						MainPPL.Role.SetPose(E_Pose.Sit);
						// The block coordinates are 1-based and are scaled by 20 back to map
						// coordinates so the player faces the water. For example, block 5 gives
						// 80.
						MainPPL.Direction2((i - 1) * 20, (j - 1) * 20);
						MainPPL.isDoFishing = true;
						WL.GameManager.FConnect.SedMessage((byte)LogicRequestHead.RequestHead_Tool
							, (byte)ToolRequestHead.RequestHead_Tool_Fishing, fish_data);
						return;
					}
				}
			}
			// Fish kind and index are cleared so a failed attempt leaves no stale request data.
			UIHandle.AC_shortMsgForm.showMsg("四週無可釣魚的地方，無法釣魚", 2);
			MainPPL.FishKind = 0;
			MainPPL.FishIdx = 0;
		}
	}

	/// <summary>
	/// 玩家結束釣魚
	/// </summary>
	public void UnDoFishing()
	{
		// The stop request goes out first, and then the local fishing state and rod display are
		// cleared.
		WL.GameManager.FConnect.SedMessage((byte)LogicRequestHead.RequestHead_Tool
			, (byte)ToolRequestHead.RequestHead_Tool_UnFishing, string.Empty);

		FishKind = 0;
		FishIdx = 0;
		this.isDoFishing = false;
		if (this.Role != null)
			this.Role.SetFishingRodActive(null, false);
	}

	/// <summary>
	/// 添加金錢
	/// </summary>
	/// <param name="iVal">添加數量</param>
	/// <returns>成功添加,反之則失敗</returns>
	public bool AddGold(int iVal)
	{
		// The check is written as a subtraction so that Gold + iVal is never formed. Example: Gold
		// 9,999,000 plus 1,000 fails because 999 < 1,000, and Gold is left unchanged.
		if (9999999 - this.Gold < iVal)
			return false;
		this.Gold += iVal;
		return true;
	}

	/// <summary>
	/// 扣除金錢
	/// </summary>
	/// <param name="iVal">扣除數量</param>
	/// <returns>成功扣除,反之則失敗</returns>
	public bool DelGold(int iVal)
	{
		// Fails without change when the balance is short. Otherwise the new value goes through the
		// Gold setter and refreshes the UI.
		if (this.Gold < iVal)
			return false;
		this.Gold -= iVal;
		return true;
	}

	/// <summary>
	/// 是否超過金錢最大值
	/// </summary>
	/// <param name="iVal">欲加入的數量</param>
	/// <returns>超越最大值則傳回true,反之false</returns>
	public bool IsOverMaxGold(int iVal)
	{
		// Same limit test as AddGold, but nothing is changed.
		return (iVal > 9999999 - Gold) ? true : false;
	}

	/// <summary>
	/// 添加販賣所得點數
	/// </summary>
	/// <param name="iVal">添加數量</param>
	/// <returns>成功添加,反之則失敗</returns>
	public bool AddSaleGold(int iVal)
	{
		// Same subtraction-form cap test as AddGold, with a ceiling of 2,000,000,000.
		if (2000000000 - this.SaleGold < iVal)
			return false;
		this.SaleGold += iVal;
		return true;
	}

	/// <summary>
	/// 扣除販賣所得點數
	/// </summary>
	/// <param name="iVal">扣除數量</param>
	/// <returns>成功扣除,反之則失敗</returns>
	public bool DelSaleGold(int iVal)
	{
		if (this.SaleGold < iVal)
			return false;
		this.SaleGold -= iVal;
		return true;
	}

	/// <summary>
	/// 添加銀行金錢
	/// </summary>
	/// <param name="iVal">添加數量</param>
	/// <returns>成功添加,反之則失敗</returns>
	public bool AddBankGold(int iVal)
	{
		// Bank gold has the same 9,999,999 cap as carried gold, and the change goes through the
		// BankGold setter.
		if (9999999 - this.BankGold < iVal)
			return false;
		this.BankGold += iVal;
		return true;
	}

	/// <summary>
	/// 扣除銀行金錢
	/// </summary>
	/// <param name="iVal">扣除數量</param>
	/// <returns>成功扣除,反之則失敗</returns>
	public bool DelBankGold(int iVal)
	{
		if (this.BankGold < iVal)
			return false;
		this.BankGold -= iVal;
		return true;
	}

	/// <summary>
	/// 旅店
	/// </summary>
	/// <param name="strPacket"></param>
	/// <param name="iPos"></param>
	public void RevHaveInnScene(string strPacket, ref int iPos)
	{
		// An exhausted packet is ignored before any read.
		if (iPos >= strPacket.Length)
			return;
		// A value of 0 leaves HasInnScene unchanged. 1 sets it, and any other non-zero value
		// clears it.
		byte byShow
			= (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
		//是否有已買
		if (byShow == 0)
			return;
		this.HasInnScene = (byShow == 1);
	}

	/// <summary>
	/// 確認人物是否在溫泉區
	/// </summary>
	public void CheckSpring()
	{
		// Recomputes spring-ground state from the current scene and forces the character visible
		// again.
		if (WL.GameManager == null)
			return;

		this.isSpringGround =
			gGameRuleFunc.CheckIsSpringGround(this.SceneNum);
		//恢復顯示人物
		this.IsShowHum = true;
	}

	/// <summary>
	/// 本人?
	/// </summary>
	/// <param name="iPID">ID</param>
	/// <returns>是本人就true,反之則falses</returns>
	public bool IsMe(int iPID)
	{
		// Compares the given ID with this player's ID.
		return (ID == iPID) ? true : false;
	}

	/// <summary>
	/// 找出道具位置(預設:0 ~ 50)
	/// </summary>
	/// <param name="aItemId">PropID</param>
	/// <param name="aSeekIdx">起始格號(0 ~ 49)</param>
	/// <returns>那一格</returns>
	public byte FindItem(ushort aItemId, byte aSeekIdx = 0)
	{
		// Scans the bag from aSeekIdx + 1 up to 50. Passing the previous result continues the
		// search; for example, after a hit at 12, FindItem(id, 12) scans 13 to 50. Returns 0 when
		// nothing matches.
		if (aSeekIdx < 0 || aSeekIdx > 49)
			return 0;

		for (int i = aSeekIdx + 1; i <= 50; i++)
		{
			if (Thing[i].ID == aItemId && Thing[i].Quant > 0)
			{
				// This special item counts only when its slot is idle; busy slots are skipped and
				// the scan continues.
				if (Thing[i].ID == mcFindCarrySPID)
				{
					if (!WL.GameManager.ThingManage.ThingIsIdle(i))  // 非待機
						continue;
				}
				return (byte)i;
			}
		}
		return 0;
	}

	/// <summary>
	/// 取得身上物品數量(數量包含同個物品在不同格子的加總資訊)
	/// </summary>
	/// <param name="wItemID">物品編號</param>
	/// <returns>數量資訊</returns>
	public int GetItemQuant(ushort wItemID)
	{
		int iItemQuant = 0;
		// Adds up the quantities of every bag slot from 1 to 50 holding the ID, so split stacks
		// are totalled.
		for (int i = 1; i <= 50; i++)
		{
			if (Thing[i].ID.Equals(wItemID))
				iItemQuant += Thing[i].Quant;
		}
		return iItemQuant;
	}

	/// <summary>
	/// Reads a byte type, a byte index and an int value in that order, then updates WL.InGamePlayer
	/// rather than this object.
	/// </summary>
	public void RevUseMagicBottle(string strPacket, ref int iPos)
	{
		if (WL.InGamePlayer == null)
			return;
		byte byFuncType = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		byte byIndex = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		int iValue = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);

		switch (byFuncType)
		{
		// Type 1 adds the value to the slot's durability, while type 3 below overwrites it.
		case 1:     // 常用物品專用魔力之瓶耐久歸0(道具值歸0)
			WL.InGamePlayer.Thing[byIndex].Durable += iValue;
			WL.PlaySEB("wav0152");
			AutoPlay.IsSendEat = false;
			break;
		// Indices 1 and 3 share counter slot 1, and 2 and 4 share slot 2. Only indices 1 and 2
		// play the sound.
		case 2:     // 魔力之瓶(體力/魔法回復)剩餘次數
			switch (byIndex)
			{
			case 1:
			case 3:
				WL.InGamePlayer.EMagicBottleSaveNum[1] = iValue;
				break;
			case 2:
			case 4:
				WL.InGamePlayer.EMagicBottleSaveNum[2] = iValue;
				break;
			}
			if (byIndex == 1 || byIndex == 2)      // 每次使用魔力之瓶並不會知道精靈達的數值  所以客戶端收到此指令就開始播音效
				WL.PlaySEB("wav0152");
			AutoPlay.IsSendEat = false;
			break;
		case 3:     // 開始移動用的包包中的物品等(常用物品表所有type = 5的物品)
			WL.InGamePlayer.Thing[byIndex].Durable = iValue;
			break;
		}
	}

	/// <summary>
	/// 接受space是否開啟藍色通知訊號
	/// </summary>
	/// <param name="strPacket"></param>
	/// <param name="iPos"></param>
	public void RevSpaceFlag(string strPacket, ref int iPos)
	{
		// One flag byte selects the action. Cases 5 and 7 read more fields after it, so cases must
		// consume exactly what their packet carries.
		byte iUpdateFlag = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);

		switch (iUpdateFlag)
		{
		case 1: // 銀行空間開啟   
			ExtraPayToGetBank = true;
			break;
		case 2: // 銀行空間關閉
			ExtraPayToGetBank = false;
			break;
		case 3: // 住旅店空間開啟
			// The grey cover is changed only on an actual transition from closed to open, and case
			// 4 does the same for open to closed.
			if(ExtraPayToGetInn == false && UIHandle.INNForm != null)
				UIHandle.INNForm.ShowAllGreyCover(false);
			ExtraPayToGetInn = true;
			break;
		case 4: // 住旅店空間關閉
			if (ExtraPayToGetInn && UIHandle.INNForm != null)
				UIHandle.INNForm.ShowAllGreyCover(true);
			ExtraPayToGetInn = false;
			break;
		case 5:
			{
				isUseRoomCompact = false;

				tempString = string.Empty;
				tempString2 = string.Empty;
				// A bitmask of opened spaces, tested from 4 down to 1 by subtraction. Example: 7
				// passes all three tests and lists three spaces. 3 skips 4 and lists two. Any
				// remainder after that adds the fourth label.
				int iResult = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);

				if (iResult - 4 >= 0)
				{
					if (!string.IsNullOrEmpty(tempString))
						tempString += ",";

					tempString = "帳蓬";

					iResult -= 4;
				}

				if (iResult - 2 >= 0)
				{
					if (!string.IsNullOrEmpty(tempString))
						tempString += ",";

					tempString += "旅店";

					iResult -= 2;
				}

				if (iResult - 1 >= 0)
				{
					if (!string.IsNullOrEmpty(tempString))
						tempString += ",";

					tempString += "倉儲員";

					iResult -= 1;
				}

				if (iResult != 0)
				{
					if (!string.IsNullOrEmpty(tempString))
						tempString += ",";

					tempString += "車庫";
				}

				// Remaining time in hours, split into days and hours. Example: 50 gives 2 days and
				// 2 hours. 0 gives the under-one-hour text.
				int iTotalHours = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);

				int iDay = iTotalHours / 24;
				int iHour = iTotalHours % 24;

				if (iDay > 0)
					tempString2 = iDay + "天";
				if (iHour > 0)
					tempString2 += iHour + "時";

				if (iDay <= 0 && iHour <= 0)
					tempString2 = "1小時內";

				if (!string.IsNullOrEmpty(tempString))
				{
					tempString = "額外空間: (" + tempString + ") 已開啟, 有效時間:" + tempString2;
					// Chat lines are queued with a zero byte and a zero int in front of the
					// localized text, the same prefix used by cases 6 and 7.
					WL.GameManager.ChatListBuff.Add(CBaseConnect.ByteToChar(0) + CBaseConnect.IntToChar(0)
					+ GTransWordsFunc.ToLocalStr(tempString));
					isUseRoomCompact = true;
				}
				else
				{
					// With no space labels, the packet is treated as an extension, and the message
					// only reports the new duration.
					tempString = "提高空間契約使用時效, 有效時間:" + tempString2;
					WL.GameManager.ChatListBuff.Add(CBaseConnect.ByteToChar(0) + CBaseConnect.IntToChar(0)
						+ GTransWordsFunc.ToLocalStr(tempString));
					isUseRoomCompact = true;
				}
			}
			break;
		case 6: //額外空間時間已到
			WL.GameManager.ChatListBuff.Add(CBaseConnect.ByteToChar(0) + CBaseConnect.IntToChar(0)
				+ GTransWordsFunc.ToLocalStr("加值空間使用期限已到,空間收回"));
			isUseRoomCompact = false;
			break;
		case 7:
			tempString = string.Empty;
			// Same day and hour split as case 5, this time reporting the remaining time.
			int iReTime = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);

			int iReDay = iReTime / 24;
			int iReHour = iReTime % 24;

			if (iReDay > 0)
				tempString = iReDay + "天";
			if (iReHour > 0)
				tempString += iReHour + "時";

			if (iReDay <= 0 && iReHour <= 0)
				tempString = "1小時內";

			tempString = "加值空間剩餘使用時間: \n" + tempString;

			WL.GameManager.ChatListBuff.Add(CBaseConnect.ByteToChar(0) + CBaseConnect.IntToChar(0)
				+ GTransWordsFunc.ToLocalStr(tempString));
			isUseRoomCompact = true;
			break;
		case 8:
			break;
		case 9:
			break;
		case 10:
			Game.Logic.UIHandle.MainForm.ChatMsgForm.Add(0, "已達空間契約有效時間的上限,無法使用", 0, 255, 0);
			break;
		}
	}

	/// <summary>
	/// 初始化銀行金額
	/// </summary>
	/// <param name="strPacket">原始字串</param>
	/// <param name="iPos">開始位置</param>
	public void RevInitBankGold(string strPacket, ref int iPos)
	{
		// Assigns through BankGold so the bank form refreshes.
		this.BankGold = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
	}

	/// <summary>
	/// 是否擁有該技能
	/// </summary>
	/// <param name="eAdvSettingKind">類型</param>
	/// <param name="wID">技能代號</param>
	/// <param name="bShowMsg">訊息顯示 [預設:true]</param>
	/// <returns>有擁有 , 反之    則反</returns>
	public bool CheckOwnSkill(E_AdvSettingKind eAdvSettingKind, ushort wID, bool bShowMsg = true)
	{
		// Index 0 makes the NPC path check all four fighting pets.
		int iNpcIdx = 0;
		return CheckOwnSkill(eAdvSettingKind, wID, iNpcIdx, bShowMsg);
	}

	/// <summary>
	/// 是否擁有該技能
	/// </summary>
	/// <param name="eAdvSettingKind">類型</param>
	/// <param name="wID">技能代號</param>
	/// <param name="iNpcIdx">NPC陣列編號 (0代表全部參戰寵物)</param>
	/// <param name="bShowMsg">訊息顯示 [預設:true]</param>
	/// <returns>有擁有 , 反之    則反</returns>
	public bool CheckOwnSkill(E_AdvSettingKind eAdvSettingKind, ushort wID, int iNpcIdx, bool bShowMsg = true)
	{
		// For the player, checks the skill against SkillIDList, mapping the role's first skill and
		// the normal-attack IDs first. For pets, it maps normal attack by weapon or NPC kind, or
		// searches the pets' skill tables. A failure shows a message only when bShowMsg is set.
		bool bCheck = false;									// 回傳結果
		bool bSkillOwn = false;									// 是否自技能表中找到使用者該技能
		bool bFightNpc = false;									// 是否為參戰的寵物
		ushort wSki = wID;
		if (eAdvSettingKind == E_AdvSettingKind.Player)
		{
			//戰門預測之技能是否為主角職業初始技能
			if (DataMgrs.SkillData.FindRoleFirstSkill(Sex, HeadStyle) == wID)
				wID = 15003;

			//老師指定為普通攻時, 先更改為武器的技能編號, 若沒有裝備武器, 則依職業取得相對應的普通攻編號
			if (wID == 0 || wID == 10001)
			{
				// Normal attack is resolved from the kind of the item in equipment slot 3 and is
				// accepted without a list lookup.
				ushort itmId = this.Equip[3].ID;							// 取得手上裝備的編號
				COneItemData dataItem = DataMgrs.ItemData.GetOneItem(itmId);
				wSki = gGameRuleFunc.GetNormalSkill(dataItem.Kind, 0);
				bFightNpc = true;
				bCheck = true;													// 已有普通攻技能編號可搜尋
			}

			//技能存在於主角所學習的技能表內
			if (bFightNpc == false)
			{
				// A linear scan of the learned skills. The mapped ID from the first-skill check is
				// what is searched.
				for (int iIdxA = 0; iIdxA < this.SkillIDList.Count; iIdxA++)
				{
					if (this.SkillIDList[iIdxA] == wID)
					{
						bFightNpc = true;
						bCheck = true;
						break;
					}
				}
			}
			// 不存在
			if (!bFightNpc)
			{
				if (bShowMsg)
					UIHandle.AC_shortMsgForm.showMsg("請選擇玩家所擁有的技能", 2f);
				return bCheck;
			}
			wID = wSki;
		}
		else
		{
			//檢查博士所學習的技能表內是否有該技能
			if (1 <= iNpcIdx && iNpcIdx <= 4 && wID == 10001)
			{
				// For a pet index 1 to 4 with the normal-attack ID, the ID is remapped by weapon,
				// or by NPC kind when no weapon is equipped. The result is always accepted.
				ushort wFightNpcEquiID = this.Npc[iNpcIdx].Equips[3].ID;

				//檢查該NPC是否有裝備武器
				if (wFightNpcEquiID > 0)
				{
					//有武器則更改為該物品屬性相同的技能
					COneItemData oneFightNpcEquiItem = DataMgrs.ItemData.GetOneItem(wFightNpcEquiID);
					wID = gGameRuleFunc.GetNormalSkill(oneFightNpcEquiItem.Kind, 1);
				}
				else
				{
					//未裝備武器則判斷是否為妖精
					COneNpcData oneFightNpc = DataMgrs.NpcData.FindOne(this.Npc[iNpcIdx].ID);
					// NPC kind 1 picks one of two IDs by HangKind, kind 0 derives the ID from
					// weapon and body kind, and any other kind keeps the ID.
					if (oneFightNpc.NpcKind == 1)	//是否為妖精
					{
						if (oneFightNpc.HangKind == 0)          //拳套
							wID = 10023;
						if (oneFightNpc.HangKind == 1 || oneFightNpc.HangKind == 2)
							wID = 10010;            //小劍(單劍007)
					}
					else if (oneFightNpc.NpcKind == 0)	//判斷不是寵物(視寵物進化狀態而定)
					{
						//更改普通攻技能代號(爪系,盾系)
						wID = gGameRuleFunc.GetNormalSkill(oneFightNpc.Weapon, oneFightNpc.BodyKind);
					}
				}
				bFightNpc = true;
				bCheck = true;
			}
			if (!bFightNpc)
			{
				//判斷是否邀戰中的寵物(0:4個寵物都判斷 1~4:同上)
				if (iNpcIdx == 0)
				{
					// With index 0, each of the four pets is checked, null entries are skipped,
					// and the first pet whose skill table contains the ID accepts it.
					for (int iIdxA = 1; iIdxA <= 4; iIdxA++)
					{
						if (this.Npc[iIdxA] == null)
							continue;
						if (DataMgrs.NpcData.FindNpcSkill(this.Npc[iIdxA].ID, wID) > 0)
						{
							bFightNpc = true;
							bCheck = true;
							break;
						}
					}
				}
				else if (1 <= iNpcIdx && iNpcIdx <= 4)
				{
					// A missing pet at the given index returns false without the message.
					if (this.Npc[iNpcIdx] == null)
						return bCheck;
					if (DataMgrs.NpcData.FindNpcSkill(this.Npc[iNpcIdx].ID, wID) > 0)
					{
						bFightNpc = true;
						bCheck = true;
					}
				}
			}
			if (!bFightNpc)
			{
				if (bShowMsg)
					UIHandle.AC_shortMsgForm.showMsg("請選擇寵物所擁有的技能", 2f);
				return bCheck;
			}
		}
		// Indices above 4 reach here with bCheck still false, after the pet message.
		return bCheck;
	}

	/// <summary>
	/// 接受訊息
	/// </summary>
	/// <param name="strPacket">原始訊息</param>
	/// <param name="iPos">開始位置</param>
	public void RevMsg(string strPacket, ref int iPos)
	{
		// Handles server notices. Kinds 6 and 7 read a player ID, a name length and that many name
		// bytes. Other kinds consume only the kind byte.
		byte Len = 0;
		string tempstr = string.Empty;
		int ppl_id = 0;
		Cplayer MainPPL = WL.InGamePlayer;

		byte iKind =
		(byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
		switch (iKind)
		{
		case 5:
			UIHandle.AC_shortMsgForm.showMsg("使用傳送功能進入遊樂場者無法定位", 4);
			break;
		case 6: // 通知玩家角色已經被起名創造成功
			ppl_id = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos); // 玩家ID
			Len = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos); // 玩家名稱長度
			tempstr = GTransWordsFunc.GetString((byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray,ref iPos, Len)); // 玩家名稱
			UIHandle.AC_shortMsgForm.showMsg(string.Format("「{0:S}」創造角色成功", tempstr), 4);
			// The advertisement form flag is raised only when the notice is about the local
			// player.
			if (MainPPL != null && MainPPL.ID == ppl_id && WL.GameManager != null && WL.GameManager.AdvertisementManager != null )
				WL.GameManager.AdvertisementManager.mbOpenForm = true;
			break;
		case 7: // 非自己的玩家進入遊戲畫面
			ppl_id = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos); // 玩家ID
			Len = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos); // 玩家名稱長度
			tempstr = GTransWordsFunc.GetString((byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray,ref iPos, Len)); // 玩家名稱
			UIHandle.AC_shortMsgForm.showMsg(string.Format("玩家「{0:S}」進入遊戲", tempstr), 4);
			if (MainPPL != null && MainPPL.ID == ppl_id && WL.GameManager != null && WL.GameManager.AdvertisementManager != null)
				WL.GameManager.AdvertisementManager.mbOpenForm = true;
			break;
		}
	}

	/// <summary>
	/// 接受並刷新經驗小精靈使用時間
	/// </summary>
	/// <param name="strPacket">原始字串</param>
	/// <param name="iPos">開始位置</param>
	public void UpdateExpDBUse(string strPacket, ref int iPos)
	{
		// Stores the state byte first. The packet length then decides whether a time follows, and
		// whether it is an int or a byte.
		byte Info =
			(byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte,ref iPos);
		this.isExpDBUse = Info; //0,1,2,10,11,12
		// Packets under 3 characters carry no time, so only the power-up button is refreshed.
		if (strPacket.Length < 3)//預設沒有提供值
		{
			//刷新功能欄-限時加倍
			if (UIHandle.MainForm != null)
				UIHandle.MainForm.RefreshPowerUpListBtn();
			return;
		}

		int Time = 0;
		// Packets over 4 characters carry an int time, and those of 3 or 4 carry a byte time.
		if (strPacket.Length > 4)
		{
			Time=(int)CBaseConnect.PacketReadOne(strPacket,E_PacketReadType.eInt,ref iPos);
		}
		else
		{
			Time = (byte)CBaseConnect.PacketReadOne(strPacket,E_PacketReadType.eByte,ref iPos);
		}

		switch (Info)
		{
		case 1://剩餘小於一下提示訊息
			if (Time == 0)
			{
				UIHandle.AC_shortMsgForm.showMsg("經驗值加倍狀態累計時間達到上限！", 1.5f);
				break;
			}

			// The time is in minutes. Example: 135 gives 2 hours and 15 minutes. A time of 0 gives
			// the cap message instead.
			int Hour = Time / 60,
				Minute = Time - (Hour * 60); // 最後剩下分
 
			string s = string.Empty;

			if (Hour != 0)
				s = "經驗值加倍狀態剩餘時間：" + Hour + "時" + Minute + "分";
			else
				s = "經驗值加倍狀態剩餘時間：" + Minute + "分";

			if (UIHandle.MainForm != null && UIHandle.MainForm.IsShowPowerList)
				UIHandle.MainForm.AddPowerUpList(E_PowerType.PuSa, s);
			else
				UIHandle.AC_shortMsgForm.showMsg(s, 1.5f);
			break;
		case 2://丟棄道具，道具變為過時品
			if (Time == 1)
			UIHandle.AC_shortMsgForm.showMsg("經驗值加倍狀態消失！", 1.5f);
			break;
		}
		//刷新功能欄-限時加倍
		if (UIHandle.MainForm != null)
			UIHandle.MainForm.RefreshPowerUpListBtn();
	}

	/// <summary>
	/// Handles lucky-grass status. Cases 1 and 4 read an int minute count; the other cases read
	/// nothing more.
	/// </summary>
	public void RevLuckyGrassData(string strPacket, ref int iPos)
	{
		byte Info =
			(byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte,ref iPos);

		int iTime = 0, Minute =0,Hour = 0;
		switch (Info)
		{
		case 0:
			isUseLuckyGrass = false;
			break;
		case 1:
			// Example: 125 minutes gives 2 hours 5 minutes. The display goes to the power-up list
			// when it is shown, otherwise to a short message.
			iTime = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);

			Minute = iTime % 60;                                        //剩下分
			Hour = iTime / 60;                                         //(總小時)小時

			isUseLuckyGrass = true;
			string s = string.Empty;
			

			if (Hour != 0)
				s = "幸運草時效剩餘時間：" + Hour + "時" + Minute + "分";
			else
				s = "幸運草時效剩餘時間：" + Minute + "分";
			if (UIHandle.MainForm != null && UIHandle.MainForm.IsShowPowerList)
				UIHandle.MainForm.AddPowerUpList(E_PowerType.LuckyGrass, s);
			else
				UIHandle.AC_shortMsgForm.showMsg(s, 1.3f);
				break;
		case 2:
				isUseLuckyGrass = false;
				UIHandle.AC_shortMsgForm.showMsg("幸運草時效過了" + Minute + "分",1.3f);
				break;
		case 3:
				UIHandle.AC_shortMsgForm.showMsg("超過幸運草可累積時數" + Minute + "分",1.3f);
				break;
		case 4:
				// Case 4 shows the remaining time like case 1 but leaves isUseLuckyGrass
				// unchanged.
				iTime = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);

				Minute = iTime % 60;                                        //剩下分
				Hour = iTime / 60;                                         //(總小時)小時

			    s = string.Empty;


				if (Hour != 0)
					s = "幸運草時效剩餘時間：" + Hour + "時" + Minute + "分";
				else
					s = "幸運草時效剩餘時間：" + Minute + "分";
				if (UIHandle.MainForm != null && UIHandle.MainForm.IsShowPowerList)
					UIHandle.MainForm.AddPowerUpList(E_PowerType.LuckyGrass, s);
				else
					UIHandle.AC_shortMsgForm.showMsg(s, 1.3f);
				break;	
		}
		if (UIHandle.MainForm != null)
			UIHandle.MainForm.RefreshPowerUpListBtn();
	}

	/// <summary>
	/// 接受並刷新溫泉池是否使用
	/// </summary>
	/// <param name="strPacket">原始字串</param>
	/// <param name="iPos">開始位置</param>
	public void UpdateSIUse(string strPacket, ref int iPos)
	{
		// Same layout as UpdateExpDBUse: a state byte, and then a time when the packet is 3 or
		// more characters long.
		byte Info = (byte)CBaseConnect.PacketReadOne(strPacket,
													E_PacketReadType.eByte,ref iPos);
		this.isSIUse = Info;//0,1,2,3 在SIgrass中有解釋
		if (strPacket.Length < 3)//吃完藥後 還沒收到時間
			return;

		int Time = 0;
		// Long packets carry an int time followed by up to two bytes, and each byte is read only
		// while data remains.
		if (strPacket.Length > 4)
		{
			Time = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);
			if (iPos < strPacket.Length)
				CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
			if(iPos < strPacket.Length)
				CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
		}
		else
		{
			Time =(byte) CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte,ref iPos);
		}

		switch (Info)
		{
		case 1:
			if (UIHandle.MainForm != null && UIHandle.MainForm.IsShowPowerList)
				UIHandle.MainForm.AddPowerUpList(E_PowerType.Spring, "溫泉包效果剩餘時間：" + Time + "分");
			else
				UIHandle.AC_shortMsgForm.showMsg("溫泉包效果剩餘時間：" + Time + "分", 1.5f);
			break;
		case 2://效果消失，魔力之門
			// Within case 2, a time of 0 reports the usage cap, and any other time reports that
			// the effect has ended.
			switch (Time)
			{
			case 0:
				UIHandle.AC_shortMsgForm.showMsg("溫泉包使用已達上限！", 1.5f);
				break;
			default:
				UIHandle.AC_shortMsgForm.showMsg("溫泉包效用消失！", 1.5f);
				break;
			}
			break;
		}
		//刷新功能欄-魔力之門
		if (UIHandle.MainForm != null)
			UIHandle.MainForm.RefreshPowerUpListBtn();
	}

	/// <summary>
	/// Case 1 stores state and multiplier. Case 2 reports a failure code. Case 3 stores state,
	/// minutes and multiplier and shows the time. Case 4 stores state and sets the multiplier to 0.
	/// </summary>
	public void RevExpPotionData(string strPacket, ref int iPos)
	{
		byte Info = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte,ref iPos);
		int Time = 0;
		int Hour = 0;
		int Minute = 0;
		switch (Info)
		{
		case 1://回覆
			this.isExpDBUse = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte,ref iPos);
			this.GetExpPotionMul = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte,ref iPos);
			break;
		case 2://失敗
			byte result2 = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte,ref iPos);
			switch (result2)
			{
			case 1:
				UIHandle.AC_shortMsgForm.showMsg("此物品時效不可重覆使用喔", 1.5f);
				break;
			case 2:
				UIHandle.AC_shortMsgForm.showMsg("使用經驗藥水不可使用菩薩卷喔", 1.5f);
				break;
			}
			break;
		case 3:
			// Read or format errors in this case are logged, and the power-up button refresh below
			// still runs.
			try
			{
				this.isExpDBUse = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte,ref iPos);

				Time = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt,ref iPos);
				this.GetExpPotionMul = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte,ref iPos);

				Minute = Time % 60;					//剩下分
				Hour = Time / 60;					//(總小時)小時

				string s = string.Empty;

				// The multiplier is in tenths, so 15 is shown as 1.5. For example, 75 minutes
				// gives 1 hour 15 minutes.
				if (Hour != 0)
					s = (GetExpPotionMul / 10f).ToString() + "倍經驗藥水剩餘時間：" + Hour + "時" + Minute + "分";
				else
					s = (GetExpPotionMul / 10f).ToString() + "倍經驗藥水剩餘時間：" + Minute + "分";

				if (UIHandle.MainForm != null && UIHandle.MainForm.IsShowPowerList)
					UIHandle.MainForm.AddPowerUpList(E_PowerType.ExpUp, s);
				else
					UIHandle.AC_shortMsgForm.showMsg(s, 1.5f);
				
			}
			catch (Exception ex)
			{
				WL.DebugLog.AddErrLog(this, ex);
			}
			break;
		case 4:
			this.isExpDBUse = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte,ref iPos);
			this.GetExpPotionMul = 0;
			UIHandle.AC_shortMsgForm.showMsg("經驗藥水時效過了",1.5f);
			break;
		}
		//刷新功能欄-限時加倍
		if (UIHandle.MainForm != null)
			UIHandle.MainForm.RefreshPowerUpListBtn();
	}

	/// <summary>
	/// Case 1 lists the remaining time per boosted stat. Case 2 stores a new packed boost value,
	/// announcing expiries when it decreased.
	/// </summary>
	public void RevAttrAddPlusResult(string strPacket, ref int iPos)
	{
		byte Info
				 = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte,ref iPos);
		string s = string.Empty;
		switch (Info)
		{
		case 1:
			s = string.Empty;
			// One word of time is read for each of the five stats, even when that stat is skipped,
			// so the read position stays aligned.
			for (int i = 1; i <= 5; i++)
			{
				int iAddPercent = g_Func.AnalyseBit(this.AttrAddPlusKind, 4, (byte)(2 + i));
				ushort iTime = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord,ref iPos);

				// Only boost levels 1 to 5 are shown. The level also indexes
				// gRoleConst.AttrAddPlusAry at row 2 + i.
				if (iAddPercent <= 0 || iAddPercent > 5)
					continue;
				string strTime = string.Empty;
				string strAttr = string.Empty;
				switch (i)
				{
				case 1:
					strAttr = "強化ATK+" + gRoleConst.AttrAddPlusAry[2 + i, iAddPercent] + ": ";
					break;
				case 2:
					strAttr = "強化DEF+" + gRoleConst.AttrAddPlusAry[2 + i, iAddPercent] + ": ";
					break;
				case 3:
					strAttr = "強化MATK+" + gRoleConst.AttrAddPlusAry[2 + i, iAddPercent] + ": ";
					break;
				case 4:
					strAttr = "強化MDEF+" + gRoleConst.AttrAddPlusAry[2 + i, iAddPercent] + ": ";
					break;
				case 5:
					strAttr = "強化SPD+" + gRoleConst.AttrAddPlusAry[2 + i, iAddPercent] + ": ";
					break;
				}
				if (iTime > 0)
				{
					// The time is in minutes. Example: 1530 gives 25 hours, which splits into 1
					// day and 1 hour, with 30 minutes left over.
					int iMinuts = iTime / 60;
					int iDay = iMinuts / 24;
					int iHour = iMinuts % 24;
					int iMin = iTime % 60;

					if (iDay != 0)
						strTime = strTime + iDay + "天";
					if (iHour != 0)
						strTime = strTime + iHour + "小時";
					if (iMin != 0)
					{
						if (!string.IsNullOrEmpty(strTime))
							strTime = strTime + iMin + "分";
						else
							strTime = iMin.ToString() + "分";
					}

					if (!string.IsNullOrEmpty(strTime))
					{
						s = s + "\n" + strAttr + strTime;

						//刷新功能按鈕
						E_PowerType ePowerType = E_PowerType.None;
						if (UIHandle.MainForm.IsShowPowerList)
						{
							switch (i)
							{
							case 1:
								ePowerType = E_PowerType.AtkUp;
								break;
							case 2:
								ePowerType = E_PowerType.DefUp;
								break;
							case 3:
								ePowerType = E_PowerType.MAtkUp;
								break;
							case 4:
								ePowerType = E_PowerType.MDefUp;
								break;
							case 5:
								ePowerType = E_PowerType.SpdUp;
								break;
							}
							if (UIHandle.MainForm != null && UIHandle.MainForm.IsShowPowerList)
								UIHandle.MainForm.AddPowerUpList(ePowerType, strAttr + strTime);
						}
					}
				}
			}

			if (!string.IsNullOrEmpty(s) && !UIHandle.MainForm.IsShowPowerList)
				UIHandle.AC_shortMsgForm.showMsg(s, 2f);

			break;
		case 2:
			int Value = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt,ref iPos);
			byte iDelAll = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte,ref iPos);
			// A smaller packed value announces expiry for every stat whose old level was non-zero,
			// not only those that changed.
			if (Value < this.AttrAddPlusKind)
			{
				s = string.Empty;
				for (int i = 1; i <= 5; i++)
				{
					int iAddPercent = g_Func.AnalyseBit(this.AttrAddPlusKind, 4, (byte)(2 + i));
					string strAttr = string.Empty;
					switch (i)
					{
					case 1:
						strAttr = "強化ATK";
						break;
					case 2:
						strAttr = "強化DEF";
						break;
					case 3:
						strAttr = "強化MATK";
						break;
					case 4:
						strAttr = "強化MDEF";
						break;
					case 5:
						strAttr = "強化SPD";
						break;
					}

					if (iAddPercent == 0)
						continue;
					UIHandle.AC_shortMsgForm.showMsg(strAttr + " 時效已過", 2f);
				}
			}
			// The new value is stored after the messages, because the loop above reads the old
			// levels.
			this.AttrAddPlusKind = Value;

			if (iDelAll == 1) // 0:否,1:是
				WL.PlaySEB("wav0152");

			//刷新功能欄-限時加倍
			if (UIHandle.MainForm != null)
				UIHandle.MainForm.RefreshPowerUpListBtn();
			break;
		}
	}

	/// <summary>
	/// 夢守丹經驗
	/// </summary>
	/// <param name="strPacket"></param>
	/// <param name="iPos"></param>
	public void RevReserveExpData(string strPacket, ref int iPos)
	{
		// Case 1 reads a word of minutes and shows it. Cases 2 to 4 only set the state or show a
		// message.
		byte Info = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte,ref iPos);
		switch (Info)
		{
		case 1://成功
			this.isReserveExp = true;
			ushort iTime = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord,ref iPos);
			
			// Example: 90 minutes gives 1 hour 30 minutes.
			int Hour = (int)iTime / 60;											// (總小時)小時
			int Minute = (int)iTime % 60;

			string s = string.Empty;
			if (Hour != 0)
				s = "夢守丹剩餘時間：" + Hour + "時" + Minute + "分";
			else
				s = "夢守丹剩餘時間：" + Minute + "分";

			if (UIHandle.MainForm != null && UIHandle.MainForm.IsShowPowerList)
				UIHandle.MainForm.AddPowerUpList(E_PowerType.ReserveExp, s);
			else
				UIHandle.AC_shortMsgForm.showMsg(s, 1.5f);
			break;
		case 2://累計
			this.isReserveExp = true;
			break;
		case 3://失敗
			this.isReserveExp = false;
			UIHandle.AC_shortMsgForm.showMsg("夢守丹時效過了", 1.5f);
			break;
		case 4://失敗，回覆持續中
			UIHandle.AC_shortMsgForm.showMsg("已有此效果使用中", 1.5f);
			break;
		}
		//刷新功能欄-夢守丹
		if (UIHandle.MainForm != null)
			UIHandle.MainForm.RefreshPowerUpListBtn();
	}

	/// <summary>
	/// 傭兵
	/// </summary>
	/// <param name="strPacket"></param>
	/// <param name="iPos"></param>
	public void RevMercenaryMsg(string strPacket, ref int iPos)
	{
		// Minutes remaining, split into days, hours and minutes. Example: 1505 gives 1 day, 1 hour
		// and 5 minutes. A time of 0 produces an empty string, which clears isMercenary.
		ushort iTime = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord,ref iPos);

		int Day, Hour;
		//24小時一天
		Hour = (int)iTime / 60;					//(總小時)小時
		Day = (int)Hour / 24;				//天
		Hour %= 24;	//剩下小時
		int Minute = (int)iTime % 60;			//剩下分

		string strMsg = string.Empty;
		if (Day != 0)
			strMsg = strMsg + Day + "天";
		if (Hour != 0)
			strMsg = strMsg + Hour + "小時";
		if (Minute != 0)
		{
			if (!string.IsNullOrEmpty(strMsg))
				strMsg = strMsg + "又" + Minute + "分";
			else
				strMsg = Minute.ToString() + "分";
		}
		if (!string.IsNullOrEmpty(strMsg))
		{
			if (UIHandle.MainForm != null && UIHandle.MainForm.IsShowPowerList)
				UIHandle.MainForm.AddPowerUpList(E_PowerType.Mercenary, "傭兵有效時間: " + strMsg);
			else
				UIHandle.AC_shortMsgForm.showMsg("傭兵有效時間: " + strMsg, 2);
			this.isMercenary = true;
		}
		else
		{
			this.isMercenary = false;
		}
		//刷新功能欄-傭兵
		if (UIHandle.MainForm != null)
			UIHandle.MainForm.RefreshPowerUpListBtn();
	}

	/// <summary>
	/// Starts auto-gather at a map NPC. It does nothing while already gathering, auto-playing,
	/// fishing, stalling or riding, or when equipment slot 6 holds no vacuum-cleaner item.
	/// </summary>
	public void DoStartAutoGather(int iMapNpcIndex)
	{
		if (isAutoGather || AutoPlay.IsWorking 
			|| isDoFishing || isStallPet || isVender || isStallUtensil || isRiding 
			|| DataMgrs.ItemData.IsVacuumCleaner(Equip[6].ID) == E_Vcuum.None)
			return;

		// State is set before the request goes out, and the first repeat is scheduled three
		// minutes later.
		AutoGatherIdx = iMapNpcIndex;
		isAutoGather = true;

		TMapNpc mNpc = Game.Logic.NowScene.MapNpc(iMapNpcIndex);
		if (mNpc)
			Direction2(mNpc.MapX, mNpc.MapY);

		WL.GameManager.FConnect.SedMessage((byte)LogicRequestHead.RequestHead_Tool
			, (byte)ToolRequestHead.RequestHead_Tool_StartGather, CBaseConnect.IntToChar(AutoGatherIdx));
		m_tNextAutoGatherTime = DateTime.Now.AddMinutes(3);
	}

	/// <summary>
	/// AutoGatherIdx is zeroed before the request, so the server receives index 0.
	/// </summary>
	public void DisAutoGather()
	{
		isAutoGather = false;
		AutoGatherIdx = 0;

		WL.GameManager.FConnect.SedMessage((byte)LogicRequestHead.RequestHead_Tool
			, (byte)ToolRequestHead.RequestHead_Tool_StartGather, CBaseConnect.IntToChar(AutoGatherIdx));

		m_tNextAutoGatherTime = DateTime.MinValue;
	}

	/// <summary>
	/// Every three minutes, replays a click on the gather NPC's shown object. An index of 0 or less
	/// turns gathering off without sending anything.
	/// </summary>
	private void UpdateDoAutoGather()
	{
		if (!this.isAutoGather)
			return;

		if (this.m_tNextAutoGatherTime == DateTime.MinValue)
			return;

		if (DateTime.Now < this.m_tNextAutoGatherTime)
			return;

		if (this.AutoGatherIdx <= 0)
		{
			this.isAutoGather = false;
			return;
		}

		// The next time is set before the click, so the three-minute spacing holds even when the
		// NPC or its object is missing.
		this.m_tNextAutoGatherTime = DateTime.Now.AddMinutes(3);

		TMapNpc mNpc = Game.Logic.NowScene.MapNpc(this.AutoGatherIdx);
		if (mNpc && mNpc.CurrentShowObj)
			mNpc.CurrentShowObj.OutCallClickDo();
	}

	/// <summary>
	/// The skill table is indexed by the record's Key. Key 0 means the skill was not found, and 0
	/// is returned.
	/// </summary>
	public byte GetSkillLv(ushort wSkillID)
	{
		COneSkillData oneSkill = DataMgrs.SkillData.FindOne(wSkillID);
		if (oneSkill.Key == 0)
			return 0;
		return Skill[oneSkill.Key].Lv;
	}

	/// <summary>
	/// Always returns false.
	/// </summary>
	public bool Checktransceiver1()
	{
		return false;
	}

	/// <summary>
	/// Returns the transceiver kind of the item in equipment slot 6, or 0 when that slot is empty.
	/// </summary>
	public byte Checktransceiver2()
	{
		if (this.Equip[6].ID > 0)
		{
			return DataMgrs.ItemData.istransceiver(this.Equip[6].ID);
		}
		else
			return 0;
	}

}
