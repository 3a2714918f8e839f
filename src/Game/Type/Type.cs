/*
 * Defines the enumerations shared across the game: codes for combat, items, storage, UI state,
 * downloads, maps and guild rules. Several enums are backed by byte, so their members must fit 0
 * to 255. Many members take implicit values counted up from the previous one, so inserting a name
 * in the middle renumbers everything after it and changes any stored or transmitted number. A
 * member named Max is sometimes a count one past the last entry and sometimes equal to the last
 * entry, so each must be checked before use as a size or a bound.
 */
using System;

namespace Game.Type {
	#region E_
	public enum E_AbilityKind {
		E_AbilityKind_None,
		E_AbilityKind_ATK,
		E_AbilityKind_DEF,
		E_AbilityKind_MATK,
		E_AbilityKind_MDEF,
		E_AbilityKind_SPD, 
		E_AbilityKind_Random,
	};
	/// <summary>
	/// Monday is 1 and Sunday is 7, unlike System.DayOfWeek where Sunday is 0 and Saturday 6;
	/// casting DayOfWeek.Sunday directly gives None, so Sunday has to be mapped to 7.
	/// </summary>
	public enum E_ActInfoDay {
	None = 0,
    Mon = 1,
    Tue = 2,
    Wed = 3,
    Thu = 4,
    Fri = 5,
    Sat = 6,
    Sun = 7,
	};
	
	public enum E_ActInfoStatus {
   // 0 -> 未開始; 1 -> 已設定開始; 2 -> 已開始
   None = 0,
   Ready = 1,
   Start = 2,
	};
	
	
	
	//Adv.Load setting kind
	public enum E_AdvSettingKind {
	 Player = 1,
     Pet = 2,
	};
	
	public enum E_ApplyAddOrgAns : byte{
	E_ApplyAddOrg_Fail		= 0,	// 無法成功申請
	E_ApplyAddOrg_Succes,			// 成功
	E_ApplyAddOrg_MemberMax,		// 公會滿人
	E_ApplyAddOrg_ApplyMax,			// 名單滿人
	
	};
	
	// WriteTime: XML
	public enum E_AtkM:byte{
		/// <summary>
		/// Values are implicit up to Item, which is pinned to 13, the same number counting would
		/// give; the entries after it continue from 14 for AddHPSP through 22 for EmyAdd2.
		/// </summary>
		none =0,
		ja,
		am,
		sm,
		add,
		dis,
		addSp,
		addhp,
		life,
		divide,
		def,
		Catch,
		Esc,
		Item = 13,
		AddHPSP,
		EmyAdd,   // 敵方全體加對應狀態
		EmyDis,
		Spec,   //特殊狀態要顯示頭像的
		Water,  //噴水技能用
		AttUp,  //攻擊力UP
		RState,	//恢復狀態
		RState2,//恢復狀態
		EmyAdd2,	//隨機敵方加對應狀態
	}
	
	public enum E_AttrKind:byte{
        None          =0,
//WriteTime: XML		

		Element		  =24,
		Hp            =25,
		Sp            =26,
		Int           =27,
		Str           =28,
		Con           =29,
		Agi           =30,		
		Job           =31,
		Wis   		  =33,
		Lv            =35,
		Exp           =36,		
		SkillPot      =37,
		AttrPot       =38,		
		Degree        =39,		
		TrueLv        =40,				
		Atk           =41,
		Def           =42,
		MAtk          =43,
		MDef          =44,	
		Spd           =45,
		MHp           =46,
		MSp           =47,
		SpringHp      =48,
		SpringSp      =49,
		PetAidDef     =51,
		PetAidMAtk    =52,
		PetAidMDef    =53,
		PetAidSpd     =54,
		PetAidMHp     =55,
		PetAidAtk     =57,

		Honor		  =62,	//new type			
		KillNum       =63,
		Faith   	  =64,
				
        DefShoot      =100,
        Skill		  =110,	//new type
        SkillExp	  =111,	//new type

		MaxHp		  =205,
		MaxSp		  =206,
		EMHp		  =207,
		EMSp		  =208,
		EAtk		  =210,
		EDef		  =211,		
		ESpd      	  =214,
		EMAtk		  =215,
		EMDef		  =216,
		
		Status		  =220,	//new type	
		Seal		  =221,	//new type	
		Vary		  =222,	//new type	
		Faint		  =223,	//new type	
		Spec		  =224,	//new type	
		StgUp		  =225,	//new type	
		ConUp		  =226,	//new type	
		IntUp		  =227,	//new type	
		WisUp		  =228,	//new type	
		AgiUp		  =229,	//new type	
		AttUp		  =230,	//new type	
		AllRec		  =231,	//new type	
		HealUp		  =232,	//new type	
		RHealState	  =233,	//new type	
		RState		  =234,	//new type	
		RState2		  =235,	//new type	
		Faint2		  =236,	//new type	
		
		
        Special       =250
	}
	public enum E_AudioUseKind{
		BG = 0,
        SEB = 1,
        Voice = 2,
	}
	public enum E_Authority : byte	// 權限
	{
		Organize = 1,		// 組織
		InviteJoin = 2,		// 邀請加入
		WarehouseView = 3,	// 查看倉庫
		WarehouseUse = 4,	// 使用倉庫
		EditEmblem = 5,		// 編輯會徽、攻防象徵
	};
	
	public enum E_AutoFlags{
		None=0,
		Fight,
		Walk,
		EndFightEat,
		PlayerDieLimit,//玩家死亡上限
		FNpcDieLimit,//戰寵死亡上限
		RemBrokenEquip,//破掉的裝備也記錄
		NoneFoodLeave,//沒有料理時離線
		/// <summary>
		/// Counting from None = 0 gives NoneFoodLeave = 7, so Max equals the last flag rather than
		/// a count.
		/// </summary>
		Max=7,
		/// <summary>
		/// These aliases share numbers with the names above, so Eat == EndFightEat; ToString on
		/// such a value returns one of its names, and which one is not specified.
		/// </summary>
		Battle=Fight,Eat=EndFightEat,AnyPlayerDied_LocalBack=PlayerDieLimit,FnpcDied_LocalBack=FNpcDieLimit,
		AutoLoseBestEquip=RemBrokenEquip,NoPillPack_Back=NoneFoodLeave
	}
	
	//WriteTime: XML	
	public enum E_BeHitLightStatus
	{
		NotBeHit = 0,
		NotStart = 1,
		Start = 2
	}
	

	public enum E_BigOrSmall:byte
	{
      big=1,
      small=2,
	}
	
	//Map BlockMap相關
	public enum E_BOOL:byte
	{
		/// <summary>
		/// UNCHECK is 0, so a default or unset field of this type reads as not set rather than as
		/// false.
		/// </summary>
		UNCHECK = 0,			// 未設定
		FALSE = 1,			// false
		TRUE = 2			// true
	}

	
	public enum E_Block:byte{
		/// <summary>
		/// The non-zero values are distinct powers of two, so they can be combined with |; for
		/// example Land | Pass is 5. Walk is another name for None, 0. Without a Flags attribute,
		/// ToString of 5 prints 5.
		/// </summary>
		None=0,Land=1,Sea=2,Water=8,Sky=16,
		Walk=None,Pass=4
	}
	
	public enum E_CareerType:byte{
		None=0,   
		Asn=1,
        Samurai=2,
		Knight=3,
		Sage=4,
		Clergyman=5,
		Prophet=6
	}
	
	public enum E_ChangePlrSceneNeed
	{
		None = 0,		// 都不需要
		MapData = 1		// 需要下載新地圖
	}
	
	public enum E_ColorRegion
	{
		None = 0,
		Hat = 1,
		Hair = 2,	
		Skin = 3,	
		Clothes = 4,
		Misc1 = 5,
		Misc2 = 6,
		Misc3 = 7,
		Misc4 = 8,
		Shoes = 9,
		Weapon = 10,
		WeaponMisc = 11,
		Wrist = 12,
        Eye = 13,
		/// <summary>
		/// Max = 14 is one past Eye, so it can size an array indexed by region with slot 0 left for
		/// None.
		/// </summary>
		Max = 14
	}
	
	//Condition Data ,  Guide use this enum number
	public enum E_CompareKind
	{
		MoreThan = 0,
		LessThan = 1
	};

	
	//Value Conver Use
	public enum E_DataType
	{
  		/// <summary>
  		/// From BYTE to SMALLINT each array kind is its scalar kind plus one, for example INT 6 and
  		/// IntArray 7; Boolean and STR have no array kind.
  		/// </summary>
  		NONE  =  0,
        Boolean  =  1,
        BYTE  =  2,
        ByteArray  =  3,
        WORD  =  4,
        WordArray  =  5,
        INT  =  6,
        IntArray  =  7,
        SINGLE  =  8,
        SingleArray  =  9,
        DOUBLE  =  10,
        DoubleArray  =  11,
        UINT  =  12,
        UIntArray  =  13,
        SMALLINT  =  14,
        SmallIntArray  =  15,
        STR  =  16
	};
	
	public enum E_DoorLinkKeyToIdx : byte {
	
       /// <summary>
       /// Values are positions 0 to 4 in a sequence of five values, and Max = 5 is the number of
       /// positions.
       /// </summary>
       FromPosX = 0, FromPosY = 1,
       TarScene = 2, TarPosX = 3, TarPosY = 4,
       Max = 5
	};
	
	//Download 等待觀看相關
	public enum E_DownloadStatus
	{
		NotStart = 0,		// 下載未啟動
		NotFinish = 1,		// 未下載完成
		Error = 2,			// 發生錯誤
		Complete = 3,		// 已經下載完成
		Unknown = 4		// 狀態不明
	}
	public enum E_DownloadType
	{
		None = 0,
        SinglePicture = 1,
        MultiPictures = 2,
        TextFilePackage = 3,
        SingleAudioClip = 4,
		SinglePrefab = 5,
		SingleAnimationClip = 6,
		SingleMovieTexture = 7,
		MultiSound = 8,
		PureTextFile = 9,
		_PureUrl = 10,
		DLLBytes = 11,
		DataBytesPackage = 12,
		/// <summary>
		/// Max = 13 is one past DataBytesPackage, so it works as a count of download types
		/// including None.
		/// </summary>
		Max = 13
	}
	
	
	public enum E_EffectState {
		None=0,      
		Sleep=1
	};
	
	public enum E_ElementType:byte{
		None=0,
		Earth=1,
		Water=2,
		Fire=3,
		Wind=4,
		/// <summary>
		/// Max = 4 equals Wind, the last element, so a loop bounded by Max must use &lt;= to reach
		/// Wind.
		/// </summary>
		Max=4,
	}
	
	//Interface 介面共通 顯現狀態
	public enum E_ElmShowState:byte{
		Undefined = 0,
		HasData = 1,
		OnShow = 2,
		OnHide = 3
	}
	
	public enum E_EquipState 
	{
		None = 0,	
        Equip = 1,
		TakeOff = 2
	};
	
	// 特殊帶出去玩NPC狀態
	public enum E_ExtraPetState{
		None = 0,
		HouseWork = 1,  //投宿
		Express  = 2,   //運送;
		SearchItem = 3, //尋找
		BeSelling  = 4, //被購買
		BeRiding   = 5  //騎乘
	};
	
	public enum E_FWSType: byte {
        FWS_None = 0,
        FWS_Normal = 1,
        	//顯示聊天話語用
       	FWS_BEQ=2,//武鬥祭戰鬥伺服器
  		FWS_ArenaPK =3,//原地PK
  		FWS_5to5 = 4,//五五決鬥
  		FWS_CityPK = 5,
  		FWS_CityArenaPK = 6,
  		FWS_GMBeQ = 7,
  		FWS_Chaos5to5 = 8,
  		FWS_Mix5to5 = 9,
  		FWS_Br = 11,
  		FWS_SerWorldPK = 12,
  		FWS_SerPKFakePlayer = 13,
//WriteTime: XML			
	}
	
	/// <summary>
	/// Directions step around from Up through LeftUp and Left, with Max implicitly 8; the opposite
	/// face is (d + 4) % 8, so Left, 2, turns into Right, 6.
	/// </summary>
	public enum E_Face {Up = 0, LeftUp = 1, Left = 2, LeftDown = 3, Down = 4, RightDown = 5, Right = 6, RightUp = 7,Max,};
	
	//戰鬥怪物辨識
	public enum E_FightPartyKind:byte {
        None = 0,
		Right,	//左隊
		Left,	//右隊
	}
	
	public enum E_FollowNpcType:byte
	{
		/*行動時的特殊 Follow 類型
		(0-Follow,1-None,2-eve)
		*/
		None = 1,
		/// <summary>
		/// Follow is 0, so default(E_FollowNpcType) and an unset field mean Follow, not None, which
		/// is 1.
		/// </summary>
		Follow = 0, Eve = 2
	};
	
	public enum E_FollowType {
      	None=0,Walk=1,Bike=2,Beetle=3,Max=4
	}
	public enum E_FormType{
		None=0,
		Equip=1,
		Compound=2,    //合成
		SaleToNpc=3,   //賣給NPC
		BankDown=4,    //銀行Down
		BankAbove=5,   //銀行Up
		Skill = 6,
		StorageAbove = 7,
		/// <summary>
		/// Storage5 to Storage50 are 8 to 12, which is E_StorageKind S5 to S50 (1 to 5) plus 7;
		/// S20, 4, maps to Storage20, 11.
		/// </summary>
		Storage5 = 8,   //小倉庫存疊5
		Storage10 = 9,  //小倉庫存疊10
		Storage15 = 10, //小倉庫存疊15
		Storage20 = 11, //小倉庫存疊20
		Storage50 = 12, //小倉庫存疊50
		BeatItem = 13,
		SewingKit = 14,
		TradeItem = 15,
		HotKey = 16
		};
	
	public enum E_GameScene {
		None=0,					//
        LoginScreen=1,		// 登入畫面
        GameScene=2,		// 遊戲畫面
        InHouse=3,			// 屋內畫面
        Fight=4				// 戰鬥畫面
	};
	//Guide 教學內使用的Enum
	public enum E_GuideConditionType:byte
	{
		None = 0,
        Mark = 1,		 // 已經達到某一個項目
        Item = 2,		 // 身上帶有道具
        Lv = 3,		 // 主角等級達到 XX 以上
        NonePet = 4,	 // 未擁有具有輸入汽車編號的汽車
        Pet = 5,		 // 擁有輸入汽車編號的汽車
        Traffic = 6,	 // 擁有介紹的交通工具
        Fur = 7,		 // 擁有 XX 毛
        Gold = 8,		 // 擁有 XX 元元寶
        Money = 9,	 // 擁有 XX 元金錢
        BeenScene = 10, // 去過某地圖
        NotNowScene = 11, // 現在「不在」某地圖
        NowScene = 12, // 現在「在」某地圖
        InnPet = 13,    // 是要Follow 的寵物~要他家裡上班的~~放在 InnHouse  ( 休息日才有判定 )  
        CampPet = 14,   // 是要Follow 的寵物~要他出去玩的~~  放在 CampHouse  ( 休息日才有判定 )     
        NoInnPet = 15,  // 玩家「沒有」帶該寵物的家裡裡的 ( 休息日才有判定 )
        NoCampPet = 16,  // 玩家「沒有」帶該寵物的去露營 ( 休息日才有判定 )
		/// <summary>
		/// Max = 17 is one past NoCampPet, the count of condition types including None.
		/// </summary>
		Max = 17
	}
	
	public enum E_GuideResultType:byte
	{
		None = 0,
		ShowOnUI = 1,		// 直接顯示文字即可
		MarkDesc = 2,		// 顯示文字完畢直接給達成項目點
		ChangeUIDesc = 3,	// 透過更換某介面進入其他的教學
		GuidePoint = 4, 	// 達成項目點的教學
        AskChangePet = 5,	// 詢問玩家你要不要更換此寵物			
		Max = 6
	}
	public enum E_HotKeyKind:byte{
		HotKey_None = 0,
		HotKey_Item,
		HotKey_Skill
	};
	public enum E_HotKeyState {
		None=0,            			
			Choosing=1,   //準備要使用 
	}
	public enum E_IDKind{
		None=0,            		// 不是道具也不是技能
	    Item=1,            		// 道具 ID
	    SKill=2            		// 技能 ID
	};
	// MouseIcon
	public enum E_Itemkind{
		None,
		Body,
		Equip,
		TradeLeft,
		TradeRight,
		HotKey,
		VenderBody,
		Vender,
		WareLeft,
		WareRight,
		backpack,
		GarageSpace,
		ShellEggMachine,
		BigCupboardSaveItem,
		BookCaseSaveItem,
		ThingGrid25,
		CarCaseSaveItem,
		MethodKey,
		ThrowUnit,
		Park,
		CampKind,
		FixTraffic,
		IceBox,  //冰箱
		Forage,
		BeatItem,	//捶衣物
		BookDeskSaveItem,
		StallCaseItem,
		ReferItem,
		SewingItem, //裁縫用
		PackingItem,
		ArticleItem,
		ReduceItem,
		CachetItem,
		ReinforceItem, //強化用
		Capsule,
		Enhance,//幸運
		TGPrize,//寶箱燈icon
		PledgeItem,
		Bank,
		PincinBoxItem,
		ExpBoxItem,
		GECItem,
		StroeTankItem,
		SmallCupboardSaveItem, // 放置小櫥櫃
		RetainFurniture, // 放置殘留家具
		StoreBox,
		MedicalBox,
		PotionBox,
		/// <summary>
		/// These names are pinned to numbers that counting has already used: Gun = 12 equals
		/// ShellEggMachine and Wand_Uni = 20 equals CampKind, so each pair compares equal.
		/// </summary>
		Gun=12,Wand_Uni=20,//道具種類(同 E_WeaponKind)
		Poison_Start=70,Poison_End=71,FightItem=72,
	};

	public enum E_LandType : byte {
      	None=0,
      	Outskirts=1,// 郊外
      	InCity=2,//城內
      	InRoom=3,//房內
      	Cave=4,//洞窟
      	Ship=5,
		Piece_Grass=6,//草原碎片地圖
      	FightBG=7,
      	WorldMap=8,
		Piece_SuspensionLava=9,//懸空的岩漿碎片地圖
		Piece_SeaIsland=10,//海洋內的碎片地圖
		Piece_SuspensionWater=11,//懸空的水晶碎片地圖
		Piece_Desert=12,
		
		InWater=14
	};
	
	public enum E_LightMoveKind : byte {
      None=0,Line=1,Curve=2
	}
	
	// WriteTime: XML
	public enum E_LightPicDirKind:byte{
		None,
		Left,
		Right,
		Front,
		Behind
	}
	
	public enum E_LightPlayKind:byte{
		InOrder=0,Against=1
	}
	
	public enum E_LightPlayStatus
	{
        MotionStart = 0,
        LightStart = 1,
        LightStop = 2
	}
	
	public enum E_LightShowKind : byte {
		None=0,
		Repeat=1,
		ToEnd=2,
		OneTime=3,
		Stop=4
	}
	
	public enum E_LoadingStatus
	{
		None = 0,			// None of in the process
		/// <summary>
		/// NotYet shares 0 with None, so both names stand for the state before loading starts.
		/// </summary>
		NotYet = 0,
		LoadingLevel = 1,	// In loading a new Level
		LogicInitialize = 2,// In initilize something
		Complete = 3
	}
	
	//縮放效果比例  全圖100% 半圖50% 表面33%
	public enum E_MazeSizeKind:byte{
		Normal=1,Half=2,Surface=3,World=4
	}
	public enum E_MiniMapFormKind {
	    None = 0, Mini = 1, Normal = 2 ,Max=3
	}
	
	//MoneyUtil在用
	public enum E_MoneyPointFrom
	{
		Default = 0,	
		Item = 1	
	}
	
	public enum E_MovieState
	{
		None = 0,
		OnEvent = 1,
		End = 2,
		DebugPlaying = 3,
		OnEvent2 = 4,
	}
	
	public enum E_MsgSyntaxExtraKind : int {
		None = 0,
		PlaySEB = 1,
		BigFace = 2
	}
	
	public enum E_MutiSoundKind
	{
		None = 0,
        SEB = 1
	}
	
	//打開NPC商店用UI需要
	public enum E_NpcStoreKind:byte{
		Equip	= 0,
		Thing 	= 1
	}
	
	public enum E_OnState:byte{
		None = 0,
        Busy = 1,
        Away = 2,
        OffLine = 3,
		/// <summary>
		/// E_Online shares 0 with None; these numbers match OnlineStatus 0 and OfflineStatus 3 in
		/// gTeamConst.
		/// </summary>
		E_Online = 0
	}
	
	public enum E_PKSign
	{
		None,Single,Team
	}
	
	/// <summary>
	/// Members are single bits, so several can be held in one int; testing (got &amp; Money) != 0
	/// checks one part.
	/// </summary>
	public enum E_PlayerInfoGot
	{
        Base  = 1,
        MarksSetp = 2,
        MarksBit = 4,
        Things = 8,
        FollowNpc = 16,
        Money = 32,
        GuideData = 64,
        Untensil = 128,
        /// <summary>
        /// 127 is 1 + 2 + 4 + 8 + 16 + 32 + 64, every flag above except Untensil (128), so (got
        /// &amp; CompleteMissionGuide) == 127 means those seven parts are all present.
        /// </summary>
        CompleteMissionGuide = 127
	}
	
	public enum E_PopInfoShowkind: int {
      /// <summary>
      /// The pinned values match the same-named E_Itemkind members (BeatItem 24, SewingItem 28,
      /// Enhance 35), and BankBig 38 equals E_Itemkind.Bank; from BankSmall = 43, counting
      /// continues up to Dismantle = 50.
      /// </summary>
      None=0,Body,Equip,BeatItem=24,SewingItem=28,
      Enhance=35,BankBig=38,BankSmall=43,SaleToNpc,Compound,StorageAbove,StorageBelow,TrashCan,Repair,Dismantle
	};

	public enum E_Pose {
	  /// <summary>
	  /// Most poses are even numbers and None is 99, but Walk is 0, so a default or unset pose
	  /// reads as Walk.
	  /// </summary>
	  None = 99,Walk=0,NPC_Run=2,Stand=8,Prepare=16,Riding=18,Lie=26,Defend=28,Hit=30,Long=32,Short=34,Jump=36,ShortSpec=38,LongSpec=40,Magic=42,Archery=44,Sit=46,Wave=54,shoot=62,Run=64,Bath=66
	};
	
	public enum E_PowerType:byte{
		None = 0,
        AtkUp = 1,
		DefUp = 2,
		MAtkUp = 3,
		MDefUp = 4,
		SpdUp = 5,
		ExpUp = 6,
		LuckyGrass= 7,
		Spring = 8,
		ReserveExp = 9,
		Mercenary = 10,
		BodyOff = 11,
		PuSa = 12,
		/// <summary>
		/// Max = 13 is one past PuSa, a count of power types including None.
		/// </summary>
		Max = 13
	}
	
	//Prefab 使用用途 ( 給 UI上註記 )
	public enum E_PrefabUseType
	{
		None = 0,
		Background = 1,		//
		RoleAtlas = 2,	
		NpcAtlas = 3,				
		MapAtlas =4,			
		FightBGAtlas =5,	
		UI=6,				
		Element=7,			
		FightAtlas=8,		
		FightLightAtlas=9,
		MazeAtlas=10,
		MazeBlockAtlas=11,
		TrafficAtlas=12,
		MovieMap=13,
		MovieLight=14,
		MovieSty=15,
		NpcHeadAtlas=16,
		MiniMap=17,
		MovieCG=18,
		MazeWorld=19,
		NpcWeapon=20,
		Preload_MapAtlas=21,
		FightLight3D=22,
		VacuumAtlas=23,
		MovieBathPic = 24,
		SceneLight = 25,
		LoginForms = 26,
        FightBGPrefab = 27,
        OneMapData = 28,
        PreloadUI = 29,
        MiniMapObj=30,//手機小地圖物件
        ItemAtlas = 31,
        TrafficDesignDraw = 32,
		Max = 33
	}

	public enum E_ReadFrom
	{
        FromResources = 0, FromDownloads = 1
	}

	public enum E_SceneEffect{
	 None = 0,
     Leaf = 1, 
     Snow = 2,
     Rain = 3, 
         Dark = 4,
     Star = 5, 
     RED =7,  black =8,  
     selfcolor=9,steam=10,Leaf2=11,
     bubble = 12,
     Ribbon = 13
	}
	
	public enum E_SewingKitFormType
	{
		None = 0,
		Hussif = 1,
		Weapon = 2
	}

	public enum E_ShadowSize
	{
		Normal=0,Big=1,Hide=2,Small=3
	};
	
	//UI的新物件  顯示狀態用
	public enum E_ShowState:byte{
		None = 0,
        Visible = 1,
        Hide = 2,
        TimeVisible = 3,
        TimeHide = 4
	}
	
	public enum E_SideType{
		My=1,
		Player=2,
		FollowNpc=3
	}
	
	public enum E_SingleAudio {
		None = 0,
        BGM = 1
	}
	
	public enum E_SleepState {
      None=0,Black=1,Sleep=2,ZZZ=3
	};
	
	//WriteTime: XML	
	public enum E_SrcFrom
	{
		None = 0,
        _Resource = 1,
		_Download = 2
	}
	
	public enum E_StateCheckKind:byte{
      None=0,
      PlayerHP=1,
      PlayerSP=2,
      FNpcHP=3,
      FNpcSP=4,
      /// <summary>
      /// Max = 4 equals FNpcSP, the last check kind, not a count.
      /// </summary>
      Max=4
	}

    // 倉庫的種類
	public enum E_StorageKind:byte{
		None = 0,	
        S5 = 1,
		S10 = 2,
		S15 = 3,
		S20 = 4,
		S50 = 5,
		IceBox = 6  ,
		StoreBox = 7,
		PotionBox =8,
		MedicalBox = 9
	}
	public enum E_TargetType:byte{
		Enemy = 0,
		Partner =1,
		Both=2,
		Me = 3,
		Else =4,
		OnlyPartner=5,
	};
	
	public enum E_TextKind
	{
		None = 0,
		PackageVer = 1,
		Data = 2,
		DownloadUrlPath = 3,
		ServerIp = 4,
		UpgradeAPKFile = 5,
		PreloadMap = 6,
		FightLight = 7,
		PreloadUI = 8
	}
	// 在丟棄物品時，會有這兩種方式的數量擷取
	public enum E_ThrowOrDropNumFormType{
		Default = 0,
		BlackOne = 1 
	}
	public enum E_ToWho
	{
		EnemySide = 1,
		Player = 2,
		FollowNpc = 3
	}
	#endregion
}
