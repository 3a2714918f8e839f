/*
 * Holds one item-table row: identity, requirements, prices and flags, per-sex picture and color
 * arrays, bag size, furniture placement, and the Class and ClassVal pair behind the category
 * checks. The parameterless constructor gives fixed-length defaults, and the row constructor
 * replaces them with values read from the table.
 */
namespace Game.Data
{
	//---------------------------------------------
	// 物品資料 : 一筆 (ItemData.txt 一列)
	//---------------------------------------------
	public class COneItemData : IGameDataStruct
	{
		// 性別的種類數 (顏色, 圖號以性別為索引)
		public const int C_SexCount = 5;

		public ushort	ID;
		public string	Name = string.Empty;
		public string	Desc = string.Empty;
		public byte		Kind;
		public byte		FitType;			// 裝備位置, 0 為不可裝備
		public byte		Gender;				// 可裝備的性別
		public byte		Level;
		public byte		NeedLV;
		public ushort	AssignId;			// 專屬的 NPC
		public byte[]	Attribute = new byte[2];
		public ushort[]	Value = new ushort[2];
		public byte		SpecialAbility;
		public ushort	Restrict;			// 限制旗標
		public int		Price;
		/// <summary>
		/// The NPC sell checks treat any value of 0 or less as not sellable.
		/// </summary>
		public int		SellPrice;			// 0 為不可賣給 NPC
		public byte		UseCount;
		public bool		CanOverlap;			// 可堆疊
		public byte		OpenUsed;
		public ushort	PresentID;
		public ushort	SkillLink;
		public byte		Spare1;

		// 圖
		public ushort	BoySGID;			// 小圖
		public ushort	PicLeftId;			// 家具圖
		public ushort[]	EquipPic = new ushort[C_SexCount];		// 裝備圖 (以性別為索引)
		public string[]	EquipColor = new string[C_SexCount];	// 裝備變色表 (以性別為索引)
		public byte[]	TopColorNo = new byte[C_SexCount];
		public byte[]	MiddleColorNo = new byte[C_SexCount];
		public byte[]	BottomColorNo = new byte[C_SexCount];
		public byte[]	WeaponColorNo = new byte[C_SexCount];

		// 背包格子大小
		public byte		ItemW = 1;
		public byte		ItemH = 1;

		// 家具
		public byte		FurPutKind;			// 擺放方式 (4 : 掛牆)
		public byte		SizeW;
		public byte		SizeH;
		public byte		SizeL;
		public int		DefaultL;			// 掛牆時的預設高度

		// 用途分類
		public E_ItemClass	Class;
		/// <summary>
		/// Read by ClassValue only when Class matches; a 0 there is reported as 1.
		/// </summary>
		public ushort		ClassVal;

		//---------------
		public COneItemData()
		{
		}

		// 一筆資料讀取
		public COneItemData(RTDATA tRow)
		{
			ID = tRow.Get<ushort>("ID");
			Name = tRow.Get<string>("Name") ?? string.Empty;
			Desc = tRow.Get<string>("Desc") ?? string.Empty;
			Kind = tRow.Get<byte>("Kind");
			FitType = tRow.Get<byte>("FitType");
			Gender = tRow.Get<byte>("Gender");
			Level = tRow.Get<byte>("Level");
			NeedLV = tRow.Get<byte>("NeedLV");
			AssignId = tRow.Get<ushort>("AssignId");
			Attribute = tRow.GetAry<byte>("Attribute", 0, 2);
			Value = tRow.GetAry<ushort>("Value", 0, 2);
			SpecialAbility = tRow.Get<byte>("SpecialAbility");
			Restrict = tRow.Get<ushort>("Restrict");
			Price = tRow.Get<int>("Price");
			SellPrice = tRow.Get<int>("SellPrice");
			UseCount = tRow.Get<byte>("UseCount");
			// The column is named "Overlap", not "CanOverlap".
			CanOverlap = tRow.Get<bool>("Overlap");
			OpenUsed = tRow.Get<byte>("OpenUsed");
			PresentID = tRow.Get<ushort>("PresentID");
			SkillLink = tRow.Get<ushort>("SkillLink");
			Spare1 = tRow.Get<byte>("Spare1");

			BoySGID = tRow.Get<ushort>("BoySGID");
			PicLeftId = tRow.Get<ushort>("PicLeftId");
			// These calls replace the fixed-length arrays set at declaration with whatever GetAry
			// returns.
			EquipPic = tRow.GetAry<ushort>("EquipPic", 0, C_SexCount);
			EquipColor = tRow.GetAry<string>("EquipColor", 0, C_SexCount);
			TopColorNo = tRow.GetAry<byte>("TopColorNo", 0, C_SexCount);
			MiddleColorNo = tRow.GetAry<byte>("MiddleColorNo", 0, C_SexCount);
			BottomColorNo = tRow.GetAry<byte>("BottomColorNo", 0, C_SexCount);
			WeaponColorNo = tRow.GetAry<byte>("WeaponColorNo", 0, C_SexCount);

			// Clamped to at least 1, so a 0 in the table still gives a 1×1 item and IsBigSizeItem
			// stays false.
			ItemW = (byte)System.Math.Max(1, (int)tRow.Get<byte>("ItemW"));
			ItemH = (byte)System.Math.Max(1, (int)tRow.Get<byte>("ItemH"));

			FurPutKind = tRow.Get<byte>("FurPutKind");
			SizeW = tRow.Get<byte>("SizeW");
			SizeH = tRow.Get<byte>("SizeH");
			SizeL = tRow.Get<byte>("SizeL");
			DefaultL = tRow.Get<int>("DefaultL");

			Class = tRow.Get<E_ItemClass>("Class");
			ClassVal = tRow.Get<ushort>("ClassVal");
		}
	}
}
