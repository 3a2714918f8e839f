/*
 * Holds one set of advanced auto-battle rules: a fixed skill order, per-round actions, and
 * triggers for low own HP or SP, enemy HP and an ally's death. Init allocates the two skill arrays
 * and resets every field, and both CopyFrom overloads call it first so no value from the earlier
 * state survives. ToSaveStyle writes the fields as text, and CopyFrom(ref string) reads them back
 * in the same order through CAutoPlayManager.GetStrToVal, so the two must always change together.
 * Each skill entry is three values: ID kind, ID and target.
 */
using System.Text;

namespace Game.Type {
	/// <summary>
	/// 自動戰鬥的進階設定 (玩家 / 寵物各一份)
	/// </summary>
	public struct rAdvSettingInfo {
		/// <summary>
		/// Changing either count changes how many skill entries are written and read, so save
		/// strings made with the old count would no longer line up.
		/// </summary>
		public const int C_OrderNum = 2;	//指定技能數
		public const int C_RoundNum = 3;	//回合行動數

		//指定技能順序
		public bool UseAssignSkill;
		public rAutoPlaySkillInfo[] IDList_Order;

		//依回合行動
		public bool UseOnRound;
		public rAutoPlaySkillInfo[] IDList_Round;

		//我方 HP / SP 低於
		public bool UseOnWhenHPSP;
		public E_SideType ESideType_LessThanHP;
		public int HPValue;
		public rAutoPlaySkillInfo ID_LessThanHP;
		public int SPValue;
		public rAutoPlaySkillInfo ID_LessThanSP;

		//敵方 HP 低於 / 高於
		public bool UseOnWhenHPSP_Enemy;
		public E_CompareKind ECompareKind_HP_Enemy;
		public int HPValue_Enemy;
		public rAutoPlaySkillInfo ID_LessThanHP_Enemy;

		//我方有人陣亡
		public bool UseOnDie;
		public rAutoPlaySkillInfo ID_OnDie;

		/// <summary>
		/// Must run before the arrays are used, because a default struct holds null IDList_Order
		/// and IDList_Round; the own-side default is My and the enemy comparison defaults to
		/// LessThan.
		/// </summary>
		public void Init() {
			UseAssignSkill = false;
			IDList_Order = new rAutoPlaySkillInfo[C_OrderNum];
			UseOnRound = false;
			IDList_Round = new rAutoPlaySkillInfo[C_RoundNum];
			UseOnWhenHPSP = false;
			ESideType_LessThanHP = E_SideType.My;
			HPValue = 0;
			ID_LessThanHP = default(rAutoPlaySkillInfo);
			SPValue = 0;
			ID_LessThanSP = default(rAutoPlaySkillInfo);
			UseOnWhenHPSP_Enemy = false;
			ECompareKind_HP_Enemy = E_CompareKind.LessThan;
			HPValue_Enemy = 0;
			ID_LessThanHP_Enemy = default(rAutoPlaySkillInfo);
			UseOnDie = false;
			ID_OnDie = default(rAutoPlaySkillInfo);
		}

		/// <summary>
		/// The skill arrays are filled element by element into the arrays Init just allocated, so
		/// this struct does not share cSrc's arrays.
		/// </summary>
		public void CopyFrom(rAdvSettingInfo cSrc) {
			Init();
			UseAssignSkill = cSrc.UseAssignSkill;
			CopyList(cSrc.IDList_Order, IDList_Order);
			UseOnRound = cSrc.UseOnRound;
			CopyList(cSrc.IDList_Round, IDList_Round);
			UseOnWhenHPSP = cSrc.UseOnWhenHPSP;
			ESideType_LessThanHP = cSrc.ESideType_LessThanHP;
			HPValue = cSrc.HPValue;
			ID_LessThanHP = cSrc.ID_LessThanHP;
			SPValue = cSrc.SPValue;
			ID_LessThanSP = cSrc.ID_LessThanSP;
			UseOnWhenHPSP_Enemy = cSrc.UseOnWhenHPSP_Enemy;
			ECompareKind_HP_Enemy = cSrc.ECompareKind_HP_Enemy;
			HPValue_Enemy = cSrc.HPValue_Enemy;
			ID_LessThanHP_Enemy = cSrc.ID_LessThanHP_Enemy;
			UseOnDie = cSrc.UseOnDie;
			ID_OnDie = cSrc.ID_OnDie;
		}

		/// <summary>
		/// 從存檔字串讀出 (與 ToSaveStyle 同順序), 讀過的部分會從字串移除
		/// </summary>
		public void CopyFrom(ref string strSave) {
			Init();
			// Each GetStrToVal call takes one value off the front of strSave, so the order of
			// reads below must match the order of writes in ToSaveStyle exactly.
			UseAssignSkill = (bool)CAutoPlayManager.GetStrToVal<bool>(ref strSave);
			for (int i = 0; i < C_OrderNum; i++) IDList_Order[i] = ReadSkill(ref strSave);
			UseOnRound = (bool)CAutoPlayManager.GetStrToVal<bool>(ref strSave);
			for (int i = 0; i < C_RoundNum; i++) IDList_Round[i] = ReadSkill(ref strSave);
			UseOnWhenHPSP = (bool)CAutoPlayManager.GetStrToVal<bool>(ref strSave);
			byte bySide = (byte)CAutoPlayManager.GetStrToVal<byte>(ref strSave);
			// A stored side of 0 keeps the Init default My instead of being cast to E_SideType.
			if (bySide != 0) ESideType_LessThanHP = (E_SideType)bySide;
			HPValue = (int)CAutoPlayManager.GetStrToVal<int>(ref strSave);
			ID_LessThanHP = ReadSkill(ref strSave);
			SPValue = (int)CAutoPlayManager.GetStrToVal<int>(ref strSave);
			ID_LessThanSP = ReadSkill(ref strSave);
			UseOnWhenHPSP_Enemy = (bool)CAutoPlayManager.GetStrToVal<bool>(ref strSave);
			ECompareKind_HP_Enemy = (E_CompareKind)(byte)CAutoPlayManager.GetStrToVal<byte>(ref strSave);
			HPValue_Enemy = (int)CAutoPlayManager.GetStrToVal<int>(ref strSave);
			ID_LessThanHP_Enemy = ReadSkill(ref strSave);
			UseOnDie = (bool)CAutoPlayManager.GetStrToVal<bool>(ref strSave);
			ID_OnDie = ReadSkill(ref strSave);
		}

		/// <summary>
		/// 轉成存檔字串, 每個值後接 CAutoPlayManager.C_SaveSplit
		/// </summary>
		public string ToSaveStyle() {
			// Writes 37 values in all: 5 flags, 2 enum bytes, 3 numbers and 9 skill entries of 3
			// values each, every value followed by C_SaveSplit.
			StringBuilder sb = new StringBuilder();
			AddVal(sb, UseAssignSkill);
			// GetOne gives a default entry when the array is null or too short, so even a struct
			// that never ran Init writes the full fixed layout.
			for (int i = 0; i < C_OrderNum; i++) AddSkill(sb, GetOne(IDList_Order, i));
			AddVal(sb, UseOnRound);
			for (int i = 0; i < C_RoundNum; i++) AddSkill(sb, GetOne(IDList_Round, i));
			AddVal(sb, UseOnWhenHPSP);
			// Enums are written as their byte numbers, matching the byte reads in CopyFrom.
			AddVal(sb, (byte)ESideType_LessThanHP);
			AddVal(sb, HPValue);
			AddSkill(sb, ID_LessThanHP);
			AddVal(sb, SPValue);
			AddSkill(sb, ID_LessThanSP);
			AddVal(sb, UseOnWhenHPSP_Enemy);
			AddVal(sb, (byte)ECompareKind_HP_Enemy);
			AddVal(sb, HPValue_Enemy);
			AddSkill(sb, ID_LessThanHP_Enemy);
			AddVal(sb, UseOnDie);
			AddSkill(sb, ID_OnDie);
			return sb.ToString();
		}

		/// <summary>
		/// Copies up to the shorter of the two lengths; a null source leaves the destination as
		/// Init allocated it, and aDst must not be null.
		/// </summary>
		private static void CopyList(rAutoPlaySkillInfo[] aSrc, rAutoPlaySkillInfo[] aDst) {
			if (aSrc == null) return;
			for (int i = 0; i < aDst.Length && i < aSrc.Length; i++) aDst[i] = aSrc[i];
		}

		private static rAutoPlaySkillInfo GetOne(rAutoPlaySkillInfo[] aList, int iIdx) {
			if (aList == null || iIdx >= aList.Length) return default(rAutoPlaySkillInfo);
			return aList[iIdx];
		}

		/// <summary>
		/// Reads the three values of one entry in the order AddSkill writes them: ID kind, ID,
		/// target.
		/// </summary>
		private static rAutoPlaySkillInfo ReadSkill(ref string strSave) {
			rAutoPlaySkillInfo rOne = new rAutoPlaySkillInfo();
			rOne.EIDKind = (E_IDKind)(byte)CAutoPlayManager.GetStrToVal<byte>(ref strSave);
			rOne.ID = (ushort)CAutoPlayManager.GetStrToVal<ushort>(ref strSave);
			rOne.EToWho = (E_ToWho)(byte)CAutoPlayManager.GetStrToVal<byte>(ref strSave);
			return rOne;
		}

		private static void AddSkill(StringBuilder sb, rAutoPlaySkillInfo rOne) {
			AddVal(sb, (byte)rOne.EIDKind);
			AddVal(sb, rOne.ID);
			AddVal(sb, (byte)rOne.EToWho);
		}

		/// <summary>
		/// Relies on ToString, so bool values become True or False and numbers their plain text
		/// form; oVal must not be null.
		/// </summary>
		private static void AddVal(StringBuilder sb, object oVal) {
			sb.Append(oVal.ToString()).Append(CAutoPlayManager.C_SaveSplit);
		}
	}
}
