using System;

namespace Game.PacketType {
/// <summary>
/// Top-level type bytes and the sub-codes under them share the same 0 to 255 range, so a sub-code
/// only has meaning when read together with its type. Top-level values must stay distinct from one
/// another.
/// </summary>
public static class PacketTypes
{
	/// <summary>
	/// The value is spelled out in the name, so changing it leaves the name wrong.
	/// </summary>
	public const Byte C_Type_005 = 5;
	public const Byte C_Type_016 = 16;//npc cmd func
	public const Byte C_Type_Players = 23;//玩家本身或他人的屬性改變    
	public const Byte C_Type_027 = 27;//掉落相關功能
	public const Byte C_Type_030 = 30;//dBank
	public const Byte C_Type_032 = 32;//玩家做表情，動作
	public const Byte C_Type_062 = 62;//玩家決定切換職位
    public const Byte C_Type_GPS = 74;//传送小精灵
    public const Byte C_Type_HangingNet = 105;
    public const Byte C_Type_Advertisement = 106;
    public const Byte C_Type_OnlineLottery = 122;//未開放使用抽獎的通訊協定
    public const Byte C_Type_PK  = 183;
	public const Byte C_Type_184 = 184;
	public const Byte C_Type_185 = 185;
    public const Byte C_Players_SwapItem = 135;//CP通訊協定ID類型
    public const Byte C_Type_Players_Dismantle = 143;//玩家分解武器的封包
    public const Byte C_Type_Players_PotentialEnergy = 213;// 潛能結晶--通訊協定
    public const Byte C_Type_Players_ConfuseStone = 214;

	
	/// <summary>
	/// A sub-code under C_Type_005, not a top-level type.
	/// </summary>
	public const Byte C_Type_005_SendMsg=25;	// GMTool發來的訊息
	
	//Start of HangingNet
	public const Byte C_Type_HangingNet_GetInfo=1;	/*客戶端需求取得目前吊床的狀態 
	SPkg_HangingNet_GetInfo*/
	public const Byte C_Type_HangingNet_Start=2;	/*客戶端要求開始使用吊床 
	SPkg_HangingNet_Start*/
	public const Byte C_Type_HangingNet_End=3;	/*客戶端要求目前使用的吊床取消
	SPkg_HangingNet_End*/
	public const Byte C_Type_HangingNet_EventOpenFormMsg=4;	/*客戶端request取得目前吊床的活動資料
	SPkg_HangingNet_EventOpenFormMsg*/
	public const Byte C_Type_HangingNet_Status=5;	/*伺服器告知目前客戶端已處於吊床的狀態下
	SPkb_HangingNet_Status*/
	public const Byte C_Type_HangingNet_ErrorMsg=6;	/* 客戶端request要求取消吊床使用時
	處於准備吊床時卻讀進度條的狀態中
	或是已處於中斷吊床過程，但客戶端卻
	傳送request，此時才會告知客戶端*/
	public const Byte C_Type_HangingNet_AddExpMsg=7;	/* 客戶端request要求取得已返回等待
	起來過去吊床使用時期間所獲得的經
	驗值加到客戶端的玩家經驗值*/
	public const Byte C_Type_HangingNet_Debug_FastHangNet=8;
    public const Byte C_Type_HangingNet_UseTransfer = 9;
    public const Byte C_Type_HangingNet_UseWoodManItem = 10;
	
	/// <summary>
	/// A sub-code under C_Type_Advertisement (106). Its value 1 repeats C_Type_HangingNet_GetInfo,
	/// and only the type byte tells the two apart.
	/// </summary>
	public const Byte C_Type_Advertisement_BuyNangingNet=1;	/* C to S
	客戶端發送封包兌換成為遊戲物品網   */
	
	//End of HangingNet
	
	public const Byte C_Type_032_Emotion = 1;
	public const Byte C_Type_032_Pose = 2;
	
	public const Byte C_Type_OnlineLottery_Remain=1;
	public const Byte C_Type_OnlineLottery_Use=2;
	public const Byte C_Type_OnlineLottery_AllItemInfo=3;
	
	/// <summary>
	/// Both result codes are 1, so the outer type byte (213 or 214) is what separates them. The
	/// request codes, 126 and 127, differ.
	/// </summary>
	public const Byte C_Type_Players_PotentialResult=1;
	public const Byte C_Type_Players_Potential=126;		//使用潛能結晶
	public const Byte C_Type_Players_ConfuseStone_Result=1;		//使用潛能結晶結果處理
	public const Byte C_Type_Players_ConfuseStone_Use=127;		//使用潛能結晶
	public const Byte C_Type_Players_ForgetItem=83;
	public const Byte C_Type_Players_RepairItem=84;
	public const Byte C_Type_FNpc_ForgetItem=85;
	public const Byte C_Type_Players_DismantleItem=86;		// 玩家分解物品
	
	
    /// <summary>
    /// The codes are 1, 2 and 4, and 3 has no name here.
    /// </summary>
    public const Byte C_Type_GPS_SendLocate = 1;//小精灵传送到定位点
    public const Byte C_Type_GPS_SendTransmit = 2;
    public const Byte C_Type_GPS_Upgrade = 4;//小精灵定位     

    public const Byte C_Type_PK_JoinPk = 1;			    //發送 報名 對戰OR世界PK
    public const Byte C_Type_PK_QuitPk = 2;			    //發送 取消報名 對戰OR世界PK  
    public const Byte C_Type_PK_RequireQueueInfo = 3;		//發送要求 PK 進入人數資訊
    public const Byte C_Type_PK_ChangePKStatus = 4;	        //發送  角色改變狀態		
    public const Byte C_Type_PK_MyVictoryCount = 5;			//發送  要求  進入KeyTown的勝利場次    
    public const Byte C_Type_PK_InPkFightingQueueInfo = 6;	//發送 在PK中的隊列資訊
    public const Byte C_Type_PK_PkFightRankTop100Info = 7;	    //WorldPK抽中寶箱的200人公告
    public const Byte C_Type_PK_PkFightRankNearByMe = 8;		//得到 世界PK的排名     
    public const Byte C_Type_PK_FirstTimeRequireWinNum = 9;	//PK首次連線,要求獲得我的勝場數   
    public const Byte C_Type_PK_NotInRank = 10;				//報名世界PK的玩家尚未進入排行榜
    public const Byte C_Type_PK_DaliyReward = 11;				//PK每日mp獎勵訊息
    public const Byte C_Type_PK_Energy = 12;				//取得某角色該世界PK的使用能量電秒速度與已使用電兆數
    public const Byte C_Type_PK_Today_10Rank = 13;				//取得世界Pk排名
    /// <summary>
    /// The values jump from 13 to 17, and 14 to 16 have no name here.
    /// </summary>
    public const Byte C_Type_PK_OffLineFightFlag = 17;				//取得離線修改狀態
    public const Byte C_Type_PK_TotalWinNum = 18;				//取得上屆總勝場數
    /// <summary>
    /// Each group restarts at 1. The 183 in T183 matches C_Type_PK, and K11, K12 and K13 match the
    /// values of C_Type_PK_DaliyReward, C_Type_PK_Energy and C_Type_PK_Today_10Rank.
    /// </summary>
    public const Byte C_T183_K12_Energy = 1;    // MPT[使用HMP網路能量電池開啟寶箱] --電量 與 電池特性    
    public const Byte C_T183_K12_UseItemAddEnergyQuant = 2;    //使用道具增加能量值
    public const Byte C_T183_K12_RevRegainEnergyTime = 3;	    //(大於兩小時)發送 重新充電時間
    public const Byte C_T183_K12_SendUseGreenDimondRegainEnergy = 4;	    //(小於兩小時)發送 使用綠寶石回覆至兩小時

    public const Byte C_T183_K11_AllRewardsGetProcess = 1;	// Treasure Rewards table Info
    public const Byte C_T183_K11_OneRewardGetProcess = 2;   // S/V Treasure's Reward Process
    public const Byte C_T183_K11_ResetGetRewardOrResetTreasureFlag = 3;	// 重置寶箱&獲得獎勵 Flag
    public const Byte C_T183_K11_RevNewTreasure = 4;		// Receive: new Treasure table. 重新隨機
    public const Byte C_T183_K11_RevTreasuresInfo = 5;	// Receive: 通告領取過的獎勵
    public const Byte C_T183_K11_GetRewardsPlayAni = 6;	// Send :  播放寶箱掉落動畫

    public const Byte C_T183_K11_ResetTreasureFail = 7;
    public const Byte C_T183_K11_SendShowNoTreasureSpaceUI = 8;	// Send :  顯示該UI
    public const Byte C_T183_K11_TreasureResetTime = 9;	// Recive: Treasure reset time

    
    public const Byte C_T183_K13_PlayersInfo = 1;	// Both: request and receive Players's Info
    public const Byte C_T183_K13_SetPlayersWinnumToday = 2;	// Request: Change Players's Today's Win Num
    public const Byte C_T183_K13_RequireOneDayPkReward = 3;	// Request: D & R's Reward Result
    public const Byte C_T183_K13_GetOneDayPkReward_Answer = 4;	// Request: D & R's Reward Result
    public const Byte C_T183_K13_ResetGroupInfo = 5;	// Request: D & R's Reward Result
    // [世界PK 廣播系統]
    public const Byte C_Type_027_003 = 3;
    public const Byte C_Type_027_006 = 6;			//掉落道具PK寶箱

    public const Byte C_Type_184_UseUpdateItem       = 1;	// 使用道具 to server
    public const Byte C_Type_184_AbilityValue        = 2;	// 能力值 server to client
    public const Byte C_Type_184_Msg                 = 3;	// 訊息 server to client

    public const Byte C_Type_185_StartAutoGather = 1;	//開始自動採集
    public const Byte C_Type_185_CloseAutoGather = 2;	//結束自動採集
    public const Byte C_Type_185_Debug_FastGather   = 3;
    public const Byte C_Type_185_ErrorMsg = 4;	    //客戶端發送訊息

    public const Byte C_Type_030_ReleaseLockBankGrid = 11;	// Client to Server
    /// <summary>
    /// Shares the value 5 with C_Type_005 and C_Type_HangingNet_Status, so a comparison against
    /// this name alone cannot tell those apart.
    /// </summary>
    public const Byte C_Type_RecycleItem = 5;//攤位回收   
}
}
