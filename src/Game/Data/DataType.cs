using System.Collections.Generic;

namespace Game.Data
{
	// 物品用途分類 : 物品資料表的 Class 欄, 附帶值在 ClassVal 欄
	public enum E_ItemClass : byte
	{
		None = 0,
		AbilityUpgrade,		// 能力提升 (附帶 E_AbilityKind)
		Alderfly,
		AttrAddPlus,		// 能力強化卷 (附帶 種類*100+值)
		AutoGather,			// 自動採集
		AutoTool,			// 懶人包
		BathTool,
		BattleItem,			// 戰鬥道具
		BedFur,				// 床 (附帶可睡人數)
		BeRecycle,			// 可回收
		BluePrint,			// 設計圖
		ButiTool,			// 美容卡
		Camp,				// 營地
		CareerCape,			// 職業披風
		Carpet,
		CellBook,			// 收集本
		CellPhoneBag,
		ChangeCareer,		// 轉職
		CommodeFur,
		Component,			// 零件
		Computer,
		CoolAirTool,		// 冷氣 (附帶種類)
		CupboardFur,		// 櫥櫃 (附帶種類)
		Cushion,			// 座墊 (附帶方向)
		Design_Drawings,
		EggItem,
		Emergency,
		EmotionItem,		// 表情
		EnhanceTool,		// 混沌結晶石 (附帶種類)
		EquipBag,
		FillBottle,
		FishingTool,		// 釣具 (附帶種類)
		ForgetItem,			// 遺忘 (附帶種類)
		FurSpecDoor,		// 特殊門
		GPS,
		GundamBeta,
		HomeKind,
		ItemBag,			// 整理物品
		KungDoll,
		LuckyBag,			// 幸運袋
		MagicBlanket,
		MagicBottle,		// 魔法瓶 (附帶 E_MagicBottleType)
		MagicSpar,			// 魔晶
		MaidFur,			// 女僕 (附帶種類)
		MapItem,
		MarryThing,			// 結婚物品
		MedicalItem,
		MissionBook,		// 任務本
		MixScroll,			// 鍊金百科
		NpcElinWeapon,
		NpcNewElinWeapon,
		PortableWarehouse,	// 便携倉庫
		PotionItem,
		PresentItem,		// 禮物
		ReserveExp,
		Saddle,				// 鞍
		ShopWeapon,			// 商城武器 (附帶鍛造等級)
		Sofa,				// 沙發 (附帶種類)
		SpecEffect,			// 特效
		SpringItem,			// 溫泉
		SrickItem,			// 貼紙
		StairItem,			// 樓梯
		TimeItem,			// 時效物品
		TrafficExchange,	// 交通工具兌換券 (兌換的交通工具放在 PresentID)
		TrafficTool,		// 交通工具
		Transceiver,		// 無線電 (附帶種類)
		UpStats,
		VacuumCleaner,		// 吸塵器 (附帶 E_Vcuum)
		Victor,
		Wallpaper,
		Wizardly,
	}

	// 合成 : 一種材料
	public struct rCompoundStuff
	{
		public ushort StuffId;
		public ushort Num;
	}

	// 伺服器清單 : 一個遊戲伺服器(分流)
	public struct rGSIpInfo
	{
		public string Name;
		public string IP;
		public int Port;
	}

	// 伺服器清單 : 一個資料庫(伺服器群組)
	public struct rDBInfo
	{
		public int DBNo;
		public string DBName;
		public List<rGSIpInfo> GSIpList;
	}
}
