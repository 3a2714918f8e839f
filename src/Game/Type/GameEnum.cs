using System;

namespace Game.Type {
	#region E_
	//切換圖集後的處理種類 (對應 E_PrefabUseType)
	public enum E_ActionPrefab {
		Player = (int)E_PrefabUseType.RoleAtlas,
	}

	//特效狀態 (戰鬥中的異常狀態編號)
	public enum E_EffectKind : byte {
		Wizbane = 175,		//魔封
	}

	//裝備欄位
	public enum E_EquipsDef {
		EQUIP_WEAPON = 3,	//手上武器
	}

	//戰鬥指令
	public enum E_FightChoose : byte {
		NormalAttack = 1,
		SkillAttack = 2,
		Guard = 3,
		Grab = 4,		//捕捉
		Esacape = 5,
		Item = 6,
		Auto = 7,
		LastChoose = 8,	//重複上一次
	}

	//技能的戰鬥方式 (FightWay)
	public enum E_FightType : byte {
		Defence = 3,	//防禦招式
	}

	//初始裝備表索引 (gRoleConst.InitialEquip 第一維, 0:無)
	public enum E_InitialEquipIndex {
		Boy_BadHair = 1,
		Boy_Hair = 2,
		Girl_Hair1 = 3,
		Girl_Hair2 = 4,
		Man_ExtraLongHair = 5,
		Man_RoundHair = 6,
		Man_ThinHair = 7,
		Man_SideShortHair = 8,
		Woman_LongHair = 9,
		Woman_WaveHair = 10,
		Woman_ThinHair = 11,
		Woman_Bow = 12,
		Woman_BadWomenHair = 13,
		Woman_ThreeHair = 14,
		Woman_OneLongHair = 15,
		Woman_BigBow = 16,
	}

	//物品屬性 (物品資料 Attribute 欄, 值同 E_AttrKind)
	public enum E_ItemAttribute : byte {
		ItemAttribute_AddHP = (byte)E_AttrKind.Hp,		//補血
		ItemAttribute_AddSP = (byte)E_AttrKind.Sp,		//補魔
		ItemAttribute_ReservrExp = 60,				//冒險筆記
		ItemAttribute_Faith = (byte)E_AttrKind.Faith,		//信仰
	}

	//物品限制旗標 (物品資料 Restrict 欄)
	public enum E_ItemRestrict : ushort {
		Drop = 0x0001,		//不可丟棄
	}

	//購買後存放位置
	public enum E_ItemSaveKind : byte {
		ToHouse = 0,		//直接放到家裡 (家具, 同 IsCanPutInHome 的 0)
	}

	//物品特殊能力 (物品資料 SpecialAbility 欄)
	public enum E_ItemSpecialAbility : byte {
		ItemSpecial_Warp = 1,				//傳送
		ItemSpecial_UPNPC = 2,
		ItemSpecial_Gate = 3,
		ItemSpecial_BlackItem = 4,
		ItemSpecial_Kill = 5,
		ItemSpecial_TouchItem = 6,
		ItemSpecial_LvUpEQ = 7,
		AstroItem = 8,						//煙火
		ItemSpecial_Change = 9,
		ItemSpecial_Invokevigor = 10,
		ItemSpecial_WarCarPolin = 11,
		Convert2Item = 12,
		ItemSpecial_ConvertByMakeItem = 13,
		ItemSpecial_Effect = 14,
		ItemSpecial_CallFNPC = 15,
		ItemSpecial_ReserveExpLv = 16,
		ItemSpecial_CanOpenItem = 17,
		Repair = 130,						//修理天秤
	}

	//物品種類上限 (修理檢查用)
	public enum E_Kind : byte {
		None = 30,
	}

	//場景限制旗標 (場景資料 LimitType 欄)
	public enum E_Limit_Property : ushort {
		Limit_Pro_Wizardry = 0x0004,	//禁用魔法道具
	}

	//商城的標記種類
	public enum E_LogKindKind : byte {
		Beat = 1,		//熱賣
		Same = 2,
		ForBid = 3,
	}

	//魔力之瓶種類 (物品資料 ClassVal)
	public enum E_MagicBottleType : byte {
		OneHp = 1,
		OneSp = 2,
		DoubleHp = 3,
		DoubleSp = 4,
	}

	//記憶體監看時機
	public enum E_MemWatchKind {
		OnCreate = 0,
		OnFinalize = 1,
	}

	//地圖 NPC 初始動作 (NPC 資料 NpcKind 欄)
	public enum E_NpcInitial : byte {
		Initial_FourDir = 4,	//只有四方向
		Initial_SitDown = 5,	//坐著
		Initial_ForceStep = 6,	//固定格
	}

	//開放購買時間
	public enum E_OpenUsed : byte {
		Always = 0,
	}

	//戰鬥角色圖層 (RoleSprite 索引), 裝備圖層 = Max - Weapon + FitType
	public enum E_RoleSprite {
		Shadow = 0,
		Body = 1,
		Decorative1 = 2,
		Weapon = 6,
		Max = 9,
	}

	//角色性別
	public enum RoleSex : byte {
		Role_Boy = 1,
		Role_Girl = 2,
		Role_Man = 3,
		Role_Woman = 4,
	}

	//技能範圍
	public enum E_SkillSelectType : byte {
		Unknow = 0,
		Single = 1,
		Row = 2,		//橫行
		Column = 3,		//直行
		Cross = 4,		//十字
		Line1 = 5,
		Line3 = 6,
		Line5 = 7,
		Line7 = 8,
	}

	//技能使用方式 (技能資料 FightWay 欄)
	public enum E_SkillType : byte {
		SkillType_Intergration = 1,
		SkillType_AddHurtToSelf = 2,
		SkillType_SpSkill = 10,
		SkillType_CallHunt = 11,
		SkillType_ClickSelf = 12,
		SkillType_FindEnemy = 13,
		SkillType_CallHelper = 20,
		SkillType_PetToGrid = 30,
		SkillType_GridToPet = 31,	//對目標補魔
		SkillType_WorkSkill = 32,
	}

	//技能可用的武器類 (動作資料 WeaponKind 索引)
	public enum E_SkillWeaponTypeIndex {
		SwordsMan = 1,
		StickMan = 2,
		MagicMan = 3,
		BowMan = 4,
		GunMan = 5,
	}

	//商城物品類別
	public enum E_ThingKind : byte {
		Equipment = 1,
		Eatable = 2,
		DragFood = 3,
		Home1 = 4,
		HousefittingBefore = 5,
	}

	//交通工具 (值 = 物品編號 - 48000)
	public enum E_TrafficKind : byte {
		None = 0, none = 0,
		Balloon = 1,		//熱氣球
		Aircraft = 2,		//飛行器
		Canoe = 3,			//獨木舟
		AirPlane = 4,		//小飛機
		SailBoat = 5,		//帆船
		SteamBoat = 6,		//蒸汽船
		Motor = 7,			//機車
		Blanket = 8,		//飛天神毯
		Car = 9,			//汽車
		Raft = 10,			//無敵救生舟
		Convertible = 11,	//我寶貝摩托車
		Yacht = 12,			//魔王遊艇
		UFO = 13,
		Robot = 14,			//特務機器人
		LifeBoat = 15,		//強劫號
		Submarine = 17,		//水瑟
		LandingCraft = 18,	//登陸艇
	}

	//交通工具使用狀態
	public enum E_TrafficUse : byte {
		None = 0,
		Use = 1,		//乘坐中
		Throw = 2,		//放置於地圖
	}

	//交通工具的行走方式
	public enum E_TrafficWay : byte {
		None = 0, none = 0,
		Land = 1,
		Sea = 2,
		Sky = 3,
	}

	//可傳送的交通工具
	public enum E_TransmiKind : byte {
		None = 0,
		UFO = 1,
		Submarine = 2,
		LandingCraft = 3,
	}

	//吸塵器種類
	public enum E_Vcuum : byte {
		None = 0,
	}

	//戰鬥狀態
	public enum E_WarType : byte {
		War_None = 0,
		War_Normal = 0,			//非戰鬥中 (同 War_None, 戰鬥中的值不為 0)
		War_PkPlayers = 2,		//玩家 PK
		War_Guest = 3,			//觀戰
		War_Join = 4,			//參戰
		War_PkMapNPC = 5,		//PK 地圖上的人
		War_SerPKFakePlayer = 6,
	}

	//武器種類 (物品資料 Kind 欄)
	public enum E_WeaponKind : byte {
		Empty = 0,		//空手
		Sword = 1,
		Knife = 2,
		Spear = 3,
		Claw = 4,
		Axe = 5,
		Fist = 6,
		Stick = 7,
		Cane = 8,
		Magic = 9,
		Bow = 10,
		Bazooka = 11,
		Gun = 12,
		WPK_PK = 12,	//一般武器種類上限
		WPK_OrgWP = 20,	//公會武器
	}

	//拖曳物品所在層級
	public enum FormDepthCountingType {
		Top_Form_Up_Depth = 40010,
	}

	//地圖 NPC 顯示種類 (NPC 資料 Kind 欄)
	public enum NpcKind : byte {
		Npc_Pic = 1,		//單張圖
		Npc_AniPic = 2,		//動畫圖
		Npc_Entrace = 3,	//出入口
	}
	#endregion

	#region 舊版常數 (對應其他列舉)
	//戰鬥種類
	public static class C_WarKind {
		public const byte War_Duel = 7;		//決鬥
	}

	//物品格上鎖狀態 (CThingManage.IsClientLockCheck)
	public static class E_LockStatus {
		public const byte E_Unlocked = 0;
	}

	//物品格選取狀態 (CTCY_EquipImage.SelectedKind)
	public static class E_SelKind {
		public const byte Empty = 0;
		public const byte SelectForm = 1;
		public const byte PortableBankForm = 2;
	}

	public static class BaseSelectKind {
		public const byte None = 0;
		public const byte SelectSwitch = 1;
	}

	public static class E_CloneImageKind {
		public const byte Selected = 0;		//解除
		public const byte Repair = 1;		//縫紉中
	}

	//玩家戰鬥狀態
	public static class E_WarStatus {
		public const E_WarType NormalMode = E_WarType.War_None;
	}

	public static class E_PlayerWarStyle {
		public const E_WarType NullStyle = E_WarType.War_None;
	}

	public static class E_WarStyle {
		public const E_WarType General = E_WarType.War_None;
	}

	public static class E_PlayerWarType {
		public const E_WarType LadderMode = E_WarType.War_PkPlayers;	//天梯
	}

	//交通工具使用狀態
	public static class E_TrafficToolKind {
		public const E_TrafficUse None = E_TrafficUse.None;
	}
	#endregion
}
