/*
 * Header bytes for game packets, grouped by feature: the first byte of a packet is the type and
 * the second is the kind. It also holds E_PacketReadType, which picks the field decoder in
 * CBaseConnect.PacketReadOne. Some groups are byte enums and others are classes of byte or int
 * constants, so int groups compare with a read byte by widening it.
 */
namespace Game.Connect
{
	// 封包欄位讀取種類 (CBaseConnect.PacketReadOne)
	public enum E_PacketReadType
	{
		/// <summary>
		/// The values run 0..7 in order. PacketReadOne handles each one and throws for any other
		/// value.
		/// </summary>
		eByte,
		eBool,
		eWord,
		eInt,
		eDWord,
		eFloat,
		eDouble,
		/// <summary>
		/// The only kind that uses iLen. It returns a boxed byte[], not a string.
		/// </summary>
		eCharArray,
	}

	#region 大類/小類 (封包第1、2個byte)
	public static class Protocol
	{
		// 傳送小精靈
		public static class CG_GPS
		{
			/// <summary>
			/// A request to record the current point starts with the bytes 74, 1; a request to be
			/// sent to it starts with 74, 2.
			/// </summary>
			public const byte Type = 74;
			public const byte SendLocation = 1;	// 記錄定位點
			public const byte SendDeliver = 2;	// 傳送到定位點
		}
	}

	// 世界PK
	public enum Opcodes : byte
	{
		/// <summary>
		/// 183 is the first byte of world PK packets, and eCsPkId supplies the second.
		/// </summary>
		CMSG_PK = 183,
	}
	public enum eCsPkId : byte
	{
		eCsPkId_JoinQueue = 1,
		eCsPkId_LeaveQueue = 2,
		eCsPkId_PlayerListInQueue = 3,
		eCsPkId_GetTop300RankPlayers = 7,
		eCsPkId_NearByRank = 8,
		eCsPkId_GetReward = 11,
		eCsPkId_UseGreenDimondRegainEnergy = 12,
		eCsPkId_Get_Pk_10RankToday = 13,
		eCsPkId_Switch_OffLineFlag = 17,
		eCsPkId_GetTotalWinNum = 18,
	}
	/// <summary>
	/// Ids 8, 11, 12, 13, 17 and 18 share their numbers with eCsPkId. These are int constants, not
	/// an enum.
	/// </summary>
	public static class eScPkId
	{
		public const int eScPkId_NewPlayerInQueue = 1;
		public const int eScPkId_OldPlayerLeaveQueue = 2;
		public const int eScPkId_LoginRevInfo = 3;
		public const int eScPkId_RevChangePKStatus = 4;
		public const int eScPkId_RevMyVictoryCount = 5;
		public const int eScPkId_RevLoginInFightInfo = 6;
		public const int eScPkId_LoginRevInfo_EX = 7;
		public const int eScPkId_RevNearByRank = 8;
		public const int eScPkId_RevNotInRank = 10;
		public const int eScPkId_RevServerGetDaliyReward = 11;
		public const int eScPkId_RevEnergySystem = 12;
		public const int eScPkId_RevPK_Today_10Rank = 13;
		public const int eScPkId_RevOffLineFlag = 17;
		public const int eScPkId_RevTotalWinNum = 18;
	}
	// 183/12 之後的子類
	public static class eScEnergyId
	{
		/// <summary>
		/// Example: a packet starting 183, 12, 1 carries the current energy.
		/// </summary>
		public const int eScEnergyId_NowEnergy = 1;
		public const int eScEnergyId_UseItemEnergyAdd = 2;
		public const int eScEnergyId_Min2GetEnergy = 3;
		public const int eScEnergyId_UseGreenDimondRegainEnergySuccess = 4;
	}
	// 183/11 之後的子類
	public static class eScGetDailyRewardId
	{
		/// <summary>
		/// Example: 183, 11, 3 is the failed-get case.
		/// </summary>
		public const int eScGetDailyRewardId_All = 1;
		public const int eScGetDailyRewardId_OneIndex = 2;
		public const int eScGetDailyRewardId_GetFail = 3;
		public const int eScGetDailyRewardId_ChangeTreasureSpace = 4;
		public const int eScGetDailyRewardId_AddTreasureSpace = 5;
		public const int eScGetDailyRewardId_AddTreasureConfirm = 6;
		public const int eScGetDailyRewardId_ResetFail = 7;
		public const int eScGetDailyRewardId_NoTreasureSpace = 8;
		public const int eScGetDailyRewardId_SetResetTime = 9;
	}
	// 寶箱狀態 (0為無寶箱)
	public enum PkRewards_Kind : byte
	{
		/// <summary>
		/// The value 0 has no name here, so default(PkRewards_Kind) means "no chest".
		/// </summary>
		Get = 1,
		KeyGet = 2,
		CanResetUse = 3,
	}

	// 商城
	public static class Cmd_Main
	{
		public const byte ShopCmd = 75;
	}
	public enum Cmd_Shop : byte
	{
		Shop_Bonus_Trade_Apply = 3,	// 回 75/3
		Beat_Apply = 6,				// 回 75/6
		Shop_Bonus_Buy_Apply = 9,	// 回 75/9
	}

	// 好友
	public enum MessageHeader : byte
	{
		GNC_MESSAGE = 14,
	}
	public enum GncSubHeader : byte
	{
		GNC_FRIENDRESPONSE = 2,
	}

	// 道具功能: 釣魚、自動採集 (回 23/122、23/123、23/137、23/138)
	public enum LogicRequestHead : byte
	{
		RequestHead_Tool = 23,
	}
	public enum ToolRequestHead : byte
	{
		RequestHead_Tool_UnFishing = 122,
		RequestHead_Tool_Fishing = 123,
		RequestHead_Tool_StartGather = 138,
	}

	// 交通工具 (回 15/x)
	public enum ConBegin : byte
	{
		FUNCTION = 15,
	}
	public enum ConFun : byte
	{
		/// <summary>
		/// These follow the first byte 15. Their values do not overlap C_CHAR_SEG, which uses the
		/// same first byte.
		/// </summary>
		tra_Use = 10,
		tra_Recycle = 13,
		tra_ThrowAndUse = 18,
		tra_Send = 23,
	}

	// 傢俱櫥櫃、收納箱 (回 62/x)
	public enum eMessage : byte
	{
		WHC_CupBoard = 62,
	}
	public enum WHC_CupBoard : byte
	{
		ePutSelfItemToFurniture = 41,
		eTakeSelfItemFromFurniture = 42,
		ePutItemToIceBox = 57,			// 第1個欄位分辨箱子與存/取
		/// <summary>
		/// Both names equal 57, so a switch can have only one case label for them, and ToString on
		/// 57 may give either name.
		/// </summary>
		eTakeStoreItemFromIceBox = 57,
	}

	// 測試介面
	public static class E_CSendMsg
	{
		public const byte GM_COMMAND_REQ = 5;
		public const byte MAP_MANAGE = 20;
		public const byte NPC_SHOP = 35;	// 回 35/2
		public const byte HUMAN_GUILD = 39;
		public const byte HUMAN_ROLE_MANAGE = 105;
		public const byte HUMAN_GATHER = 185;
		public const byte DEBUG2 = 250;		// 只有大類
	}
	public static class E_Com_GM
	{
		public const byte BASE_CTRL_REQ = 25;
	}
	public static class E_CMapSMsg
	{
		public const byte N_MAP_QUEST_GIVE = 60;
	}
	public static class E_HRoleMsg
	{
		public const byte CMSG_ROLE_OFFLINE_LEVELUP = 8;	// 快速掛網
	}
	public static class E_Fort_operate
	{
		public const byte FORT_CHECK_DURABLE_REQ = 69;
	}
	public static class E_Gather_operate_type
	{
		public const byte GET_AUTO_GATHER_TIMES = 3;		// 快速採集
	}
	public enum E_Update_Info : byte
	{
		INFO_HP = 1,
		INFO_SP = 2,
		INFO_EXP = 3,
	}
	// 0為玩家本身, 1~4為寵物
	public enum E_Role_Type : byte
	{
		/// <summary>
		/// Only the ends of the pet range 1..4 are named; 2 and 3 have no member.
		/// </summary>
		ROLE_TYPE_NPC_1 = 1,
		ROLE_TYPE_NPC_4 = 4,
	}

	// 能力強化
	public enum E_NetCmd : byte
	{
		E_NetCmd_Upgrade = 184,
	}
	public enum E_UpgradeCmdSend : byte
	{
		E_UpgradeCmd_Use = 1,
	}
	public enum E_UpgradeCmdRev : byte
	{
		E_UpgradeCmd_AbilityValue = 2,
		E_UpgradeCmd_Msg = 3,
	}

	// 寵物出戰 (回 19/x)
	public enum C_GROUP_SEG : byte
	{
		Group_SetFighter = 1,
		Group_SetFighter_NONE = 2,
		/// <summary>
		/// The same enum holds the first byte 19 and the second bytes 1 and 2 that follow it.
		/// </summary>
		MSG_Group = 19,
	}
	// 隊伍
	public enum C_TEAM_SEG : byte
	{
		MSG_Leave = 3,
		MSG_Dismiss = 4,
		MSG_AssignNewLeader = 5,
		MSG_Team = 13,
	}
	// 寵物 (大類 CBaseConnect.E_MsgKind.MSG_CHAR, 回 15/x)
	public enum C_CHAR_SEG : byte
	{
		UChar_NpcAssignLeave = 2,
		UChar_SetNpcName = 9,
		UChar_RidePet_Submit = 16,
		UChar_RidePet_CancelSubmit = 17,
	}

	// 線上抽獎 (大類 122)
	public enum E_OnlineLotteryCmd : byte
	{
		/// <summary>
		/// These follow the first byte 122, which has no named constant in this file.
		/// </summary>
		E_OnlineLotteryCmd_Info = 1,
		E_OnlineLotteryCmd_RewardResult = 2,
		E_OnlineLotteryCmd_AllItemInfo = 3,
	}
	#endregion

	// 物品上鎖檢查結果 (CThingManage.IsClientLockCheck)
	public static class E_Thing_message
	{
		/// <summary>
		/// Same value as ItemLockCause.None.
		/// </summary>
		public const byte None = 0;
	}
}
