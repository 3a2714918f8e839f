/*
 * Loads the item table and answers per-item questions by fetching an item's row through GetOneItem
 * and reading or combining its fields. Most category checks compare the row's Class, and
 * ClassValue turns a match into its ClassVal, or 1 when that is zero, and a miss into 0.
 * Equipment-picture lookups return the C_NoEquipPic sentinel when there is no picture, and the
 * transformed-NPC variants then fall back to the NPC table. Composite checks such as IsCanCompound
 * and IsCanPutInHome call the simpler checks in a fixed order, so the first matching rule decides
 * the code.
 */
using Game.Type;

namespace Game.Data
{
	//---------------------------------------------
	// 物品資料 (ItemData.txt)
	//---------------------------------------------
	public class CItemDataManager : CDataBehaviour_Bytes
	{
		// 沒有裝備圖
		public const ushort C_NoEquipPic = 1000;

		public override string DataFileName { get { return "ItemData.txt"; } }

		//---------------------------------------------
		public override bool LoadDataFromBytes()
		{
			// Builds one COneItemData per table row; every getter below then looks a row up by
			// item ID through FindData.
			return LoadTextTable(delegate(RTDATA tRow) { return new COneItemData(tRow); });
		}

		#region 基本資料
		/// <summary>
		/// Each one-field getter below reads straight from this lookup and adds no checks of its
		/// own.
		/// </summary>
		public COneItemData GetOneItem(int iItemID)		{ return FindData<COneItemData>(iItemID); }
		public string GetName(int iItemID)				{ return GetOneItem(iItemID).Name; }
		public byte GetKind(int iItemID)				{ return GetOneItem(iItemID).Kind; }
		public byte GetFitType(int iItemID)				{ return GetOneItem(iItemID).FitType; }
		public byte GetLevel(int iItemID)				{ return GetOneItem(iItemID).Level; }
		public byte GetNeedLv(int iItemID)				{ return GetOneItem(iItemID).NeedLV; }
		public ushort GetRestrict(int iItemID)			{ return GetOneItem(iItemID).Restrict; }
		public byte GetSpec(int iItemID)				{ return GetOneItem(iItemID).SpecialAbility; }
		public ushort GetItemSmallPic(int iItemID)		{ return GetOneItem(iItemID).BoySGID; }
		public ushort GetPresentID(int iItemID)			{ return GetOneItem(iItemID).PresentID; }
		public int GetDefaultFurL(int iItemID)			{ return GetOneItem(iItemID).DefaultL; }
		public bool GetCanOverlap(int iItemID)			{ return GetOneItem(iItemID).CanOverlap; }

		// 可裝備 (裝備位置 1~6)
		public bool IsEquipItemId(int iItemID)
		{
			// Fit types 1 to 6 are equipment slots and 0 means not equippable, so a fit type of 3
			// gives true and 0 or 7 gives false.
			byte byFit = GetFitType(iItemID);
			return (byFit >= 1) && (byFit <= 6);
		}

		// 佔用多格的物品
		public bool IsBigSizeItem(int iItemID)
		{
			// ItemW and ItemH are clamped to at least 1 when a row is read, so only a real width
			// or height of 2 or more counts as big.
			COneItemData cOne = GetOneItem(iItemID);
			return (cOne.ItemW > 1) || (cOne.ItemH > 1);
		}

		// 家具
		public bool IsUtensilId(int iItemID)			{ return GetOneItem(iItemID).FurPutKind != 0; }

		// 物品是否加此能力
		public bool IsAttrAddItem(int iItemID, E_AttrKind eAttr)
		{
			COneItemData cOne = GetOneItem(iItemID);
			// An ID of 0 is treated as no data, and equippable items (FitType not 0) are excluded
			// before the attribute scan.
			if ((cOne.ID == 0) || (cOne.FitType != 0))	return false;
			// True when any slot of the row's Attribute array holds this attribute's value.
			return System.Array.IndexOf(cOne.Attribute, (byte)eAttr) >= 0;
		}
		#endregion 基本資料

		#region 裝備圖
		// 裝備圖號, 沒有時為 C_NoEquipPic
		public ushort GetEquipPic(int iSex, int iItemID)
		{
			COneItemData cOne = GetOneItem(iItemID);
			// Sex is an index into the per-sex picture array. A missing row, an index outside the
			// array, or a stored 0 all give C_NoEquipPic, so a caller never gets 0 as a picture
			// number.
			if ((cOne.ID == 0) || (iSex < 0) || (iSex >= cOne.EquipPic.Length) || (cOne.EquipPic[iSex] == 0))	return C_NoEquipPic;
			return cOne.EquipPic[iSex];
		}

		public string GetEquipColorTable(int iItemID, int iSex)
		{
			COneItemData cOne = GetOneItem(iItemID);
			// Unlike GetEquipPic, this does not check for ID 0. An out-of-range sex or a null
			// table entry both give an empty string, which GetFNpcEquipColor uses as "no color".
			if ((iSex < 0) || (iSex >= cOne.EquipColor.Length))	return string.Empty;
			return cOne.EquipColor[iSex] ?? string.Empty;
		}

		// 寵物(變身)拿武器時的圖 : 武器沒有圖時用 NPC 本身的武器圖
		public ushort GetFNpcEquipPic(int iNpcID, int iItemID)
		{
			// Transformed NPCs always use the sex-0 picture; when that is the sentinel, the NPC's
			// own weapon picture from the NPC table is used instead.
			ushort wPic = GetEquipPic(0, iItemID);
			return (wPic != C_NoEquipPic) ? wPic : DataMgrs.NpcData.GetWeaponPicNum(iNpcID);
		}

		/// <summary>
		/// Takes (item, npc), the reverse of GetFNpcEquipPic's (npc, item), so argument order must
		/// be checked at each call.
		/// </summary>
		public string GetFNpcEquipColor(int iItemID, int iNpcID)
		{
			// An empty item color table, including the out-of-range case, falls back to the NPC's
			// own color table.
			string strColor = GetEquipColorTable(iItemID, 0);
			return (strColor.Length > 0) ? strColor : DataMgrs.NpcData.GetColorTable(iNpcID);
		}
		#endregion 裝備圖

		#region 交易與合成
		// 0 : 可賣, 1 : 不可賣給 NPC, 255 : 此 NPC 不收
		public byte IsCanSellEquipToNpc(int iItemID)
		{
			// A sell price of 0 or less wins over everything else and gives 1. Otherwise equipment
			// gives 0 here and 255 in IsCanSellItemToNpc, so each item is sellable through exactly
			// one of the two.
			if (GetOneItem(iItemID).SellPrice <= 0)	return 1;
			return IsEquipItemId(iItemID) ? (byte)0 : (byte)255;
		}

		public byte IsCanSellItemToNpc(int iItemID)
		{
			// Mirror of IsCanSellEquipToNpc: a priced non-equipment item gives 0, a priced
			// equipment item gives 255.
			if (GetOneItem(iItemID).SellPrice <= 0)	return 1;
			return IsEquipItemId(iItemID) ? (byte)255 : (byte)0;
		}

		// 0 : 可合成, 2 : 大尺寸, 3 : 不是物品類 (家具, 交通工具), 0xff : 沒有資料
		public byte IsCanCompound(int iItemID)
		{
			// The checks run in order: missing data (0xff), then size (2), then furniture or
			// vehicle (3). A big piece of furniture therefore reports 2, not 3.
			if (GetOneItem(iItemID).ID == 0)	return 0xff;
			if (IsBigSizeItem(iItemID))			return 2;
			if (IsUtensilId(iItemID) || IsTrafficTool(iItemID))	return 3;
			return 0;
		}

		// 放在家裡地上 : 0 可以 (器具), 1 一般物品, 2 零件 (放在工作平台中用)
		public byte IsCanPutInHome(int iItemID)
		{
			// Furniture is tested first, so an item that is both furniture and a component gives
			// 0.
			if (IsUtensilId(iItemID))	return 0;
			return IsComponent(iItemID) ? (byte)2 : (byte)1;
		}
		#endregion 交易與合成

		#region 商城武器
		public bool IsShopWeapon(int iItemID)			{ return IsClass(iItemID, E_ItemClass.ShopWeapon); }
		/// <summary>
		/// The level is ClassVal cast to a byte, and non-shop-weapon items give 0.
		/// </summary>
		public byte ShopWeaponBeatLv(int iItemID)		{ return IsShopWeapon(iItemID) ? (byte)GetOneItem(iItemID).ClassVal : (byte)0; }

		// 下一個編號是下一級的同一武器
		public bool HasNextBeatLv(int iItemID)
		{
			// Compares the shop-weapon level of the next item ID with this one's. For example, if
			// item 500 has level 2 and item 501 is a shop weapon with level 3, the result is true;
			// any gap or a non-shop item at 501 gives false.
			return IsShopWeapon(iItemID + 1) && (ShopWeaponBeatLv(iItemID + 1) == ShopWeaponBeatLv(iItemID) + 1);
		}
		#endregion 商城武器

		#region 用途分類
		/// <summary>
		/// Helper behind the boolean category checks below; it compares only the Class field and
		/// ignores ClassVal.
		/// </summary>
		private bool IsClass(int iItemID, E_ItemClass eClass)	{ return GetOneItem(iItemID).Class == eClass; }

		// 是此用途時回傳附帶值 (沒有附帶值為 1), 不是時為 0
		private ushort ClassValue(int iItemID, E_ItemClass eClass)
		{
			// Shared by the code-returning checks below, so a matching item never returns 0 even
			// when its ClassVal is 0.
			COneItemData cOne = GetOneItem(iItemID);
			if (cOne.Class != eClass)	return 0;
			// For example, a BedFur item with ClassVal 0 gives 1, one with ClassVal 4 gives 4, and
			// any non-BedFur item gives 0.
			return (cOne.ClassVal != 0) ? cOne.ClassVal : (ushort)1;
		}

		public bool IsAbilityUpgradeItem(int iItemID)	{ return IsClass(iItemID, E_ItemClass.AbilityUpgrade); }
		public bool IsAlderfly(int iItemID)				{ return IsClass(iItemID, E_ItemClass.Alderfly); }
		public bool IsAutoGatherItem(int iItemID)		{ return IsClass(iItemID, E_ItemClass.AutoGather); }
		public bool IsAutoTool(int iItemID)				{ return IsClass(iItemID, E_ItemClass.AutoTool); }
		public bool IsBattleItem(int iItemID)			{ return IsClass(iItemID, E_ItemClass.BattleItem); }
		public bool IsButiTool(int iItemID)				{ return IsClass(iItemID, E_ItemClass.ButiTool); }
		public bool IsCamp(int iItemID)					{ return IsClass(iItemID, E_ItemClass.Camp); }
		public bool IsCanChangeCareer(int iItemID)		{ return IsClass(iItemID, E_ItemClass.ChangeCareer); }
		public bool IsCareerCape(int iItemID)			{ return IsClass(iItemID, E_ItemClass.CareerCape); }
		public bool IsCarpet(int iItemID)				{ return IsClass(iItemID, E_ItemClass.Carpet); }
		public bool IsCellBook(int iItemID)				{ return IsClass(iItemID, E_ItemClass.CellBook); }
		public bool IsCellPhoneBag(int iItemID)			{ return IsClass(iItemID, E_ItemClass.CellPhoneBag); }
		public bool IsComponent(int iItemID)			{ return IsClass(iItemID, E_ItemClass.Component); }
		public bool isComputer(int iItemID)				{ return IsClass(iItemID, E_ItemClass.Computer); }
		public bool IsDesign_Drawings(int iItemID)		{ return IsClass(iItemID, E_ItemClass.Design_Drawings); }
		public bool IsEmergency(int iItemID)			{ return IsClass(iItemID, E_ItemClass.Emergency); }
		public bool IsEquipBag(int iItemID)				{ return IsClass(iItemID, E_ItemClass.EquipBag); }
		public bool IsFillBottle(int iItemID)			{ return IsClass(iItemID, E_ItemClass.FillBottle); }
		public bool IsGPS(int iItemID)					{ return IsClass(iItemID, E_ItemClass.GPS); }
		public bool IsGundamBeta(int iItemID)			{ return IsClass(iItemID, E_ItemClass.GundamBeta); }
		public bool IsHomeKind(int iItemID)				{ return IsClass(iItemID, E_ItemClass.HomeKind); }
		public bool IsItemBag(int iItemID)				{ return IsClass(iItemID, E_ItemClass.ItemBag); }
		public bool IsKungDoll(int iItemID)				{ return IsClass(iItemID, E_ItemClass.KungDoll); }
		public bool IsLuckyBag(int iItemID)				{ return IsClass(iItemID, E_ItemClass.LuckyBag); }
		public bool IsMagicBlanket(int iItemID)			{ return IsClass(iItemID, E_ItemClass.MagicBlanket); }
		public bool IsMagicSpar(int iItemID)			{ return IsClass(iItemID, E_ItemClass.MagicSpar); }
		public bool IsMapItem(int iItemID)				{ return IsClass(iItemID, E_ItemClass.MapItem); }
		public bool IsMarryThing(int iItemID)			{ return IsClass(iItemID, E_ItemClass.MarryThing); }
		public bool IsMissionBook(int iItemID)			{ return IsClass(iItemID, E_ItemClass.MissionBook); }
		public bool IsNpcElinWeapon(int iItemID)		{ return IsClass(iItemID, E_ItemClass.NpcElinWeapon); }
		public bool IsNpcNewElinWeaPon(int iItemID)		{ return IsClass(iItemID, E_ItemClass.NpcNewElinWeapon); }
		public bool IsPortableWarehouse(int iItemID)	{ return IsClass(iItemID, E_ItemClass.PortableWarehouse); }
		public bool IsReserveExpItem(int iItemID)		{ return IsClass(iItemID, E_ItemClass.ReserveExp); }
		public bool IsSpringItem(int iItemID)			{ return IsClass(iItemID, E_ItemClass.SpringItem); }
		public bool IsSrickItem(int iItemID)			{ return IsClass(iItemID, E_ItemClass.SrickItem); }
		public bool IsStairItem(int iItemID)			{ return IsClass(iItemID, E_ItemClass.StairItem); }
		public bool IsTrafficExchangeItem(int iItemID)	{ return IsClass(iItemID, E_ItemClass.TrafficExchange); }
		public bool IsTrafficTool(int iItemID)			{ return IsClass(iItemID, E_ItemClass.TrafficTool); }
		public bool IsUpStatsItem(int iItemID)			{ return IsClass(iItemID, E_ItemClass.UpStats); }
		public bool IsVictor(int iItemID)				{ return IsClass(iItemID, E_ItemClass.Victor); }
		public bool IsWallpaperItem(int iItemID)		{ return IsClass(iItemID, E_ItemClass.Wallpaper); }
		public bool IsWizardly(int iItemID)				{ return IsClass(iItemID, E_ItemClass.Wizardly); }

		/// <summary>
		/// Returns the full ushort value; the byte-returning checks after it cast the same value,
		/// keeping only its low 8 bits.
		/// </summary>
		public ushort IsAttrAddPlusItem(int iItemID)	{ return ClassValue(iItemID, E_ItemClass.AttrAddPlus); }
		public byte isBathTool(int iItemID)				{ return (byte)ClassValue(iItemID, E_ItemClass.BathTool); }
		public byte isBedFur(int iItemID)				{ return (byte)ClassValue(iItemID, E_ItemClass.BedFur); }
		public byte IsBeRecycle(int iItemID)			{ return (byte)ClassValue(iItemID, E_ItemClass.BeRecycle); }
		public byte IsBluePrint(int iItemID)			{ return (byte)ClassValue(iItemID, E_ItemClass.BluePrint); }
		public byte iscommode(int iItemID)				{ return (byte)ClassValue(iItemID, E_ItemClass.CommodeFur); }
		public byte isCoolAirTool(int iItemID)			{ return (byte)ClassValue(iItemID, E_ItemClass.CoolAirTool); }
		public byte IscupboardFur(int iItemID)			{ return (byte)ClassValue(iItemID, E_ItemClass.CupboardFur); }
		public byte IsCushion(int iItemID)				{ return (byte)ClassValue(iItemID, E_ItemClass.Cushion); }
		public byte IsEggItem(int iItemID)				{ return (byte)ClassValue(iItemID, E_ItemClass.EggItem); }
		public byte IsEmotionItem(int iItemID)			{ return (byte)ClassValue(iItemID, E_ItemClass.EmotionItem); }
		public byte EnhanceToolKind(int iItemID)		{ return (byte)ClassValue(iItemID, E_ItemClass.EnhanceTool); }
		public byte IsFishingTool(int iItemID)			{ return (byte)ClassValue(iItemID, E_ItemClass.FishingTool); }
		public byte IsForgetItem(int iItemID)			{ return (byte)ClassValue(iItemID, E_ItemClass.ForgetItem); }
		public byte IsFurSpecDoor(int iItemID)			{ return (byte)ClassValue(iItemID, E_ItemClass.FurSpecDoor); }
		public byte IsMagicBottle(int iItemID)			{ return (byte)ClassValue(iItemID, E_ItemClass.MagicBottle); }
		public byte IsMaidFur(int iItemID)				{ return (byte)ClassValue(iItemID, E_ItemClass.MaidFur); }
		public byte IsMedicalItem(int iItemID)			{ return (byte)ClassValue(iItemID, E_ItemClass.MedicalItem); }
		public byte IsMixScroll(int iItemID)			{ return (byte)ClassValue(iItemID, E_ItemClass.MixScroll); }
		public byte IsPotionItem(int iItemID)			{ return (byte)ClassValue(iItemID, E_ItemClass.PotionItem); }
		public byte IsPresentItem(int iItemID)			{ return (byte)ClassValue(iItemID, E_ItemClass.PresentItem); }
		public byte IsSaddle(int iItemID)				{ return (byte)ClassValue(iItemID, E_ItemClass.Saddle); }
		public byte isSofa(int iItemID)					{ return (byte)ClassValue(iItemID, E_ItemClass.Sofa); }
		public byte IsSpecEffectItem(int iItemID)		{ return (byte)ClassValue(iItemID, E_ItemClass.SpecEffect); }
		public byte IsTimeItem(int iItemID)				{ return (byte)ClassValue(iItemID, E_ItemClass.TimeItem); }
		public byte istransceiver(int iItemID)			{ return (byte)ClassValue(iItemID, E_ItemClass.Transceiver); }

		/// <summary>
		/// Gives 0 when the item is not an ability-upgrade item and 1 when its ClassVal is 0, so
		/// callers get those enum values in those cases.
		/// </summary>
		public E_AbilityKind GetAbilityKind(int iItemID)	{ return (E_AbilityKind)ClassValue(iItemID, E_ItemClass.AbilityUpgrade); }
		public E_Vcuum IsVacuumCleaner(int iItemID)			{ return (E_Vcuum)ClassValue(iItemID, E_ItemClass.VacuumCleaner); }

		// 兌換券換到的交通工具
		public ushort TrafficExchangeItemToTrafficId(int iItemID)
		{
			// For a traffic-exchange voucher, PresentID is the vehicle ID it exchanges into; any
			// other item gives 0.
			return IsTrafficExchangeItem(iItemID) ? GetPresentID(iItemID) : (ushort)0;
		}
		#endregion 用途分類
	}
}
