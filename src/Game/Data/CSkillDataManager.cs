/*
 * Loads the skill table and answers lookups by skill ID. It also runs linear searches over every
 * loaded record to find a skill by slot key or a role's starting skill.
 */
using System.Collections.Generic;
using Game.Type;

namespace Game.Data
{
	//---------------------------------------------
	// 技能資料 (SkillData.txt)
	//---------------------------------------------
	public class CSkillDataManager : CDataBehaviour_Bytes
	{
		public override string DataFileName { get { return "SkillData.txt"; } }

		//---------------------------------------------
		public override bool LoadDataFromBytes()
		{
			return LoadTextTable(delegate(RTDATA tRow) { return new COneSkillData(tRow); });
		}

		//---------------------------------------------
		public COneSkillData FindOne(int iSkillID)		{ return FindData<COneSkillData>(iSkillID); }
		public ushort GetFightWay(int iSkillID)			{ return FindOne(iSkillID).FightWay; }
		public ushort GetSkillIcon(int iSkillID)		{ return FindOne(iSkillID).GId; }

		// 只能對自己使用
		public bool IsOnlyUseOnMySelf(int iSkillID)
		{
			COneSkillData cOne = FindOne(iSkillID);
			// An ID of 0 marks a record that was not found, and such a record never counts as
			// self-only.
			return (cOne.ID != 0) && (cOne.TargetKind == (byte)E_TargetType.Me);
		}

		// 技能等級的範圍 (超過資料的等級用最後一級)
		public byte GetRange(int iSkillID, int iLv)
		{
			byte[] aryRange = FindOne(iSkillID).Range;
			if (aryRange.Length == 0)	return 0;
			// The level is clamped into 1..Length, then shifted to a zero-based index: with five
			// entries, level 0 reads index 0 and level 7 reads index 4.
			return aryRange[System.Math.Min(System.Math.Max(iLv, 1), aryRange.Length) - 1];
		}

		// 玩家技能表位置 → 技能編號
		public ushort FindIdByKey(int iKey)
		{
			// A key of 0 never matches, so it always yields 0.
			return FindFirst(delegate(COneSkillData cOne) { return (iKey != 0) && (cOne.Key == iKey); });
		}

		// 角色(性別, 頭型)的初始技能
		public ushort FindRoleFirstSkill(int iSex, int iHeadStyle)
		{
			// Records whose RoleSex is 0 are never treated as starting skills.
			return FindFirst(delegate(COneSkillData cOne) { return (cOne.RoleSex != 0) && (cOne.RoleSex == iSex) && (cOne.RoleHead == iHeadStyle); });
		}

		//---------------
		private ushort FindFirst(System.Predicate<COneSkillData> tMatch)
		{
			// Returns the key of the first match in DataMap's enumeration order. A result of 0
			// means no data or no match, so a skill keyed 0 can't be told apart from a miss.
			if (DataMap == null)	return 0;

			foreach (KeyValuePair<ushort, IGameDataStruct> tPair in DataMap)
			{
				if (tMatch((COneSkillData)tPair.Value))	return tPair.Key;
			}
			return 0;
		}
	}
}
