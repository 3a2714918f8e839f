/*
 * Holds one skill row as a struct. Name and Range are exposed through properties so that a default
 * value still yields an empty string and an empty array instead of null.
 */
namespace Game.Data
{
	//---------------------------------------------
	// 技能資料 : 一筆 (SkillData.txt 一列)
	//---------------------------------------------
	public struct COneSkillData : IGameDataStruct
	{
		public ushort	ID;
		private string	m_strName;
		public string	Name { get { return m_strName ?? string.Empty; } }
		public ushort	Key;				// 在玩家技能表中的位置
		public ushort	GId;				// 圖示
		public byte		FightWay;			// 攻擊方式 (E_AtkM)
		public byte		TargetKind;			// 對象 (E_TargetType)
		public ushort	ReduceSP;
		private byte[]	m_aryRange;			// 各等級的範圍
		/// <summary>
		/// A new empty array is created on every call when the field is null, so changes to it are
		/// not kept.
		/// </summary>
		public byte[]	Range { get { return m_aryRange ?? new byte[0]; } }
		public byte		HitStatus;			// 命中後的狀態
		public ushort	StatusId;			// 狀態動作
		public byte		Duration;
		public byte		Discolor;			// 狀態變色
		public byte		RoleSex;			// 角色初始技能 : 性別
		public byte		RoleHead;			// 角色初始技能 : 頭型

		// 一筆資料讀取
		public COneSkillData(RTDATA tRow)
		{
			ID = tRow.Get<ushort>("ID");
			// Stored as read, even when null; the Name property turns null into an empty string.
			m_strName = tRow.Get<string>("Name");
			Key = tRow.Get<ushort>("Key");
			GId = tRow.Get<ushort>("GId");
			FightWay = tRow.Get<byte>("FightWay");
			TargetKind = tRow.Get<byte>("TargetKind");
			ReduceSP = tRow.Get<ushort>("ReduceSP");
			// Stored as read; the Range property turns a null result into an empty array.
			m_aryRange = tRow.GetAry<byte>("Range", 0, 0);
			HitStatus = tRow.Get<byte>("HitStatus");
			StatusId = tRow.Get<ushort>("StatusId");
			Duration = tRow.Get<byte>("Duration");
			Discolor = tRow.Get<byte>("Discolor");
			RoleSex = tRow.Get<byte>("RoleSex");
			RoleHead = tRow.Get<byte>("RoleHead");
		}
	}
}
