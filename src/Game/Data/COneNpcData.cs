/*
 * Extends the base NPC record with kind, stats, skills, body and riding data, and drawing data;
 * the base constructor reads ID and Name first.
 */
using Game.Type.Role;

namespace Game.Data
{
	//---------------------------------------------
	// NPC 資料 : 一筆 (NpcData.txt 一列)
	//---------------------------------------------
	public class COneNpcData : CNpcData
	{
		// NPC 種類 (NpcKind 欄)
		public enum E_NpcKind : byte
		{
			Monster = 2,	// 怪物
			Function = 3,	// 功能 NPC
		}

		/// <summary>
		/// Skill is sized C_SkillCount + 1 so slots 1 to 3 hold skills and slot 0 stays unused.
		/// </summary>
		public const int C_SkillCount = 3;

		public byte		NpcKind;			// 0 : 一般, 1 : 妖精
		public byte		Kind;				// 地圖上的顯示種類 (NpcKind)
		public byte		Element;
		public byte		Stg;
		public byte		Con;
		public byte		Int;
		public byte		Wis;
		public byte		Agi;
		/// <summary>
		/// Slot layout must match FindNpcSkill, which scans from index 1.
		/// </summary>
		public ushort[]	Skill = new ushort[C_SkillCount + 1];	// 1 ~ 3
		public byte		BodyKind;			// 身體種類 (同性別)
		public byte		Weapon;				// 武器種類
		public byte		HangKind;			// 妖精的武器掛法
		public byte		GRole;				// 騎乘時主人的姿勢
		public byte		CanPk;
		public byte		GrowKey;			// 0 : 會背叛
		public byte		Mercenary;			// 傭兵
		/// <summary>
		/// 0 means no old ID, and NewNpcToOldNpc then returns the NPC's own ID.
		/// </summary>
		public ushort	OldNpcID;			// 新版 NPC 對應的舊編號

		// 圖
		public ushort		BodyPic;
		public E_JmaPicSize	BodySize;
		public bool			Huge;
		public string		ColorTable = string.Empty;
		public ushort		WeaponPic;
		public ushort		SmallHeadPic;
		public byte			ShadowSize;
		public bool			NoShowName;
		public bool			ForceStep;

		//---------------
		public COneNpcData()
		{
		}

		// 一筆資料讀取
		public COneNpcData(RTDATA tRow) : base(tRow)
		{
			NpcKind = tRow.Get<byte>("NpcKind");
			Kind = tRow.Get<byte>("Kind");
			Element = tRow.Get<byte>("Element");
			Stg = tRow.Get<byte>("Stg");
			Con = tRow.Get<byte>("Con");
			Int = tRow.Get<byte>("Int");
			Wis = tRow.Get<byte>("Wis");
			Agi = tRow.Get<byte>("Agi");
			// Requests C_SkillCount + 1 (4) entries, starting from index 1.
			Skill = tRow.GetAry<ushort>("Skill", 1, C_SkillCount + 1);
			BodyKind = tRow.Get<byte>("BodyKind");
			Weapon = tRow.Get<byte>("Weapon");
			HangKind = tRow.Get<byte>("HangKind");
			GRole = tRow.Get<byte>("GRole");
			CanPk = tRow.Get<byte>("CanPk");
			GrowKey = tRow.Get<byte>("GrowKey");
			Mercenary = tRow.Get<byte>("Mercenary");
			OldNpcID = tRow.Get<ushort>("OldNpcID");

			BodyPic = tRow.Get<ushort>("BodyPic");
			BodySize = tRow.Get<E_JmaPicSize>("BodySize");
			Huge = tRow.Get<bool>("Huge");
			ColorTable = tRow.Get<string>("ColorTable") ?? string.Empty;
			WeaponPic = tRow.Get<ushort>("WeaponPic");
			SmallHeadPic = tRow.Get<ushort>("SmallHeadPic");
			ShadowSize = tRow.Get<byte>("ShadowSize");
			NoShowName = tRow.Get<bool>("NoShowName");
			ForceStep = tRow.Get<bool>("ForceStep");
		}
	}
}
