/*
 * Holds one motion-table row for a skill: its ID, how many motion segments it has, and per-segment
 * hit-reaction and pose-step arrays, plus one flag per weapon kind.
 */
namespace Game.Data
{
	//---------------------------------------------
	// 技能動作資料 : 一筆 (MotionData.txt 一列, 以技能編號為索引)
	//---------------------------------------------
	public struct CH_TMotionInfo_RunTime : IGameDataStruct
	{
		// 武器類別數
		public const int C_WeaponKindCount = 8;

		public ushort	ID;
		public byte		MotionTotalPoint;	// 動作段數, 0 為沒有動作
		public ushort[]	MotionRj;			// 各段的受擊反應
		public byte[]	MotionStep;			// 各段的姿勢步
		public byte[]	WeaponKind;			// 可使用的武器類別 (E_SkillWeaponTypeIndex 為索引, 1 為可用)

		// 一筆資料讀取
		public CH_TMotionInfo_RunTime(RTDATA tRow)
		{
			ID = tRow.Get<ushort>("ID");
			MotionTotalPoint = tRow.Get<byte>("MotionTotalPoint");
			// Each per-segment array asks for MotionTotalPoint + 1 entries, so a row with 3
			// segments reads 4 values for MotionRj and for MotionStep.
			MotionRj = tRow.GetAry<ushort>("MotionRj", 0, MotionTotalPoint + 1);
			MotionStep = tRow.GetAry<byte>("MotionStep", 0, MotionTotalPoint + 1);
			// Always reads C_WeaponKindCount (8) flags, however many segments the row has.
			WeaponKind = tRow.GetAry<byte>("WeaponKind", 0, C_WeaponKindCount);
		}
	}
}
