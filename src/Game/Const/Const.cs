/*
 * Groups compile-time constants into static classes: numeric ids for special items, limits and
 * role codes for teams, mail and guilds, display strings and counts for the world PK treasure
 * screens, and tween callback method names. Every member is const, so the compiler copies each
 * value into the code that reads it, and a changed value only reaches other assemblies once they
 * are rebuilt. The classes hold no state and run no code.
 */
namespace Game.Const {
public static class gSpecialItem
{
    public const int SpItem_Star = 30025;
    public const int SpItem_GPS = 34006;
    public const int SpItem_GPS2 = 34195;
    public const int SpItem_GPS3 = 34373;
    public const int SpItem_MemoryCard = 37257;
    public const int SpItem_GameTicket = 34007;
    public const int SpItem_GameCoin = 34008;
    public const int SpItem_Plier = 34152;
    /// <summary>
    /// Apron has the same value, 34008, as SpItem_GameCoin, so a comparison against either name
    /// matches the same item, and a switch cannot list both as separate case labels.
    /// </summary>
    public const int Apron = 34008;
    public const int Bone = 34017;
    public const int SpItem_Pincer = 34155;
    public const int SpItem_Palette = 34022;
    public const int SpItem_Clay = 34160;
    public const int SpItem_StopExp = 34180;
    public const int SpItem_GiftBox = 34159;
    public const int banger = 34153;
    public const int banger_DaLang = 34154;
    public const int banger_2007 = 34156;
    public const int SpItem_FishFood = 34161;
    public const int Sport_run = 39105;
    public const int Sport_Weight = 39100;

    public const int DownSpd = 25540;
    public const int SpItem_MagicMap = 34163;
    public const int SpItem_TransferTool = 34435;
    public const int SpItem_CareerStaff = 34018;
    public const int SpItem_Victor = 34165;

    public const int SpItem_Wizardly = 34166;
    public const int SpItem_TimeCloak = 34168;
    public const int SpItem_Alderfly = 34169;
    public const int SpItem_Alderfly2 = 34332;
    public const int SpItem_Exchange = 39114;
    public const int SpItem_Cushion = 39116;
    public const int SpItem_Skate = 25604;
    public const int SpItem_Birth = 34178;
    public const int SpItem_Piggy_Bank = 39121;

    public const int SpItem_Sigil = 34196;
    public const int HalloweenGift = 30256;
    public const int Item_LoveFlower = 34233;
    public const int Item_2008GiftBox = 34234;
    public const int Item_2008NewBox = 34241;
    public const int banger_2008 = 34235;
    public const int banger_Heart = 34237;
    public const int NewYear_banger = 34290;

    public const int RedPacket = 34242;
    public const int LoveFlower = 18071;
    public const int WaterBag = 34252;
    public const int Moonbanger = 34267;
    public const int CapsultItem = 34270;
    public const int ConfuseStoneID = 61062;
    public const int ConfuseStoneID2 = 61079;
    public const int ConfuseStoneID3 = 61080;
    public const int HalloWeenGift2 = 30340;
    public const int _2008XmasGift = 34274;
    public const int banger_2009 = 34275;
    public const int banger_2010 = 34323;
    public const int TW2009XmasGift = 34322;
    public const int BlessBalloon = 34325;
    public const int _2010LanternGift = 34334;
    public const int LuckyStarID = 34360;
    public const int banger_2011 = 34389;
    public const int banger_2012 = 34414;
    public const int C_TreasureMapTool = 34441;
    public const int C_kungDollID = 34442;
    public const int C_PortableWarehouseID = 34452;
    //工會功能開發-王者秘錄%內購
    public const int C_UpgradeATKItemID = 34445;
    public const int C_UpgradeDEFItemID = 34446;
    public const int C_UpgradeMATKItemID = 34447;
    public const int C_UpgradeMDEFItemID = 34448;
    public const int C_UpgradeSPDItemID = 34449;
    public const int C_UpgradeRandomItemID = 34450;
    public const int C_AutoGatherItemID = 34451;
    //幸運兒
    public const int MEquip2 = 21207;
    public const int MEquip5 = 24164;
    public const int MEquip6 = 25610;
    public const int WEquip1 = 22211;
    public const int WEquip2 = 21208;
    public const int WEquip3 = 18070;
    public const int WEquip5 = 24165;
    public const int WEquip6 = 25609;
}

public static class gTeamConst
{
    public const int CY_MaxPartner=3;
    public const int CY_TeamNone = 0;//沒隊伍
    public const int CY_TeamLeader = 1;//隊長
    public const int CY_TeamMember = 2;//隊員
    //玩家的關係 friend名單最大值(好友,摯友,死敵)
    public const int MaxFriend =50;
    //GM的關係 friend名單最大值(好友,摯友,死敵)
    public const int GMFriend =100;
    public const int GMFriend1 =101;
    public const int GMFriend2 =102;
    public const int C_RecommandNum =4;
    public const int C_RandomTime =3;

    //招募低等級新生玩家等級限制
    public const byte C_CheckLvTurn1 =30;

    public const int MaxMailBox =50;	// 信箱容量
    public const int MailContent =152;
    public const int MailLimitTime =10;
    public const int MailSendupMax =50;// 一次寄發的信件寄發量
    public const int MailGmSendupMax= 20000; // GM一次寄發的信件寄發量
    public const int MaxBKListCount = 20;
    /// <summary>
    /// OnlineStatus 0 and OfflineStatus 3 carry the same numbers as E_OnState.E_Online and
    /// E_OnState.OffLine, so a byte status can be cast to that enum and back without a lookup
    /// table.
    /// </summary>
    public const  byte OnlineStatus = 0;
    public const  byte OfflineStatus = 3;
    public const  byte Org_MaxAuthorityNum =10;
    /// <summary>
    /// Authority codes 1 to 5 carry the same numbers as E_Authority from Organize to EditEmblem, so
    /// (E_Authority)Org_WarehouseUse is E_Authority.WarehouseUse.
    /// </summary>
    public const  byte Org_Organize =1;		// 組織
    public const  byte Org_InviteJoin = 2;		// 邀請加入
    public const  byte Org_WarehouseView =3;	// 倉庫檢視
    public const  byte Org_WarehouseUse = 4;	// 倉庫使用
    public const  byte Org_EditEmblem =5;		// 編輯會徽、攻防象徵
    public const  byte Org_GuradNpcColm  =1;
    public const  byte Org_AtkSideColm  =4;
    public const  ushort Org_GuardStoneId =12085;
    /// <summary>
    /// The member cap is the sum of the role caps below: 1 chief plus 4 vice chiefs plus 95 staff
    /// gives 100.
    /// </summary>
    public const  byte OrgMember_Max =100; // 公會人數上限
    public const  byte OrgChief_Max =1;	// 會長人數
    public const  byte OrgSubChief_Max =4;	// 副會長人數
    public const  byte OrgStaff_Max =95;	// 職員人數
    public const  byte OrgRule =200;	// 章程長度
    public const  byte OrgTitle =14;	// 公會名稱長度
    public const  byte Org_None =0;
    public const  byte Org_Chief =1;	// 會長
    public const  byte Org_SubChief =2;	// 副會長
    public const  byte Org_Staff=3;		// 一般會員
    /// <summary>
    /// 255 is the largest byte value, kept apart from the role codes 0 to 3 so it cannot be
    /// mistaken for a real role.
    /// </summary>
    public const  byte Org_Error = 255;
    public const  byte Org_SuggestMax = 10;	//  請求加入公會名單筆數上限
    public const  byte Org_ApplyAddOrgMax =20; // 申請加入 公會名單上限 
}

public static class gWorldPkConst
{
    public const string C_BtnConfirmSpr = "BigConfirm";
    public const string C_BtnGetRewardSpr = "Btn_GetReward";
    /// <summary>
    /// This rule text has no placeholders and is shown as is; the square-bracket hex groups in this
    /// and the next two strings are not format items, so string.Format leaves them unchanged.
    /// </summary>
    public const string C_TreasureResetRule = "[FFFFFFFF](每6小時自動清除一個已開啟寶箱)";
    /// <summary>
    /// {0} takes the hours as given and {1:D2} pads the minutes to two digits, so 3 hours and 5
    /// minutes become 3時05分.
    /// </summary>
    public const string C_TreasureResetTimeStr = "[FFFF00FF]{0}時{1:D2}分[FFFFFFFF]後自動清除一個已開啟寶箱";
    public const string C_TreasureResetTimeinSeconds = "[FFFF00FF]{0}秒[FFFFFFFF]後自動清除一個已開啟寶箱";
    /// <summary>
    /// These variants use the same placeholders without the bracketed groups: 2 hours and 7 minutes
    /// format as 2小時07分後.
    /// </summary>
    public const string C_NewTreasureResetTimeStr = "自動清除寶箱 : {0}小時{1:D2}分後";
    public const string C_NewTreasureResetTimeinSeconds = "自動清除寶箱 : {0}秒後";
    public const int C_ResetTreasureNeedSavePoint = 5;
    public const int C_TopX00EveryPageShowNum = 4;
    public const int C_Top100 = 100;
    public const int C_Top300 = 300;
}

/// <summary>
/// These are method names held as strings, so renaming a method they refer to is not caught by the
/// compiler; each string and its method name must be kept equal by hand.
/// </summary>
public static class giTweenConst
{
    public const string C_OnUpdate = "OniTweenUpdate";
    public const string C_OnStart = "OniTweenStart";
    public const string C_OnComplete = "OniTweenComplete";
}
}
