/*
 * Loads the NPC table and answers per-NPC questions by fetching an NPC's row through FindOne and
 * reading single fields. Two helpers add logic: one maps a newer NPC ID back to its older ID, and
 * the other finds which skill slot holds a given skill.
 */
using Game.Type.Role;

namespace Game.Data
{
	//---------------------------------------------
	// NPC 資料 (NpcData.txt)
	//---------------------------------------------
	public class CNpcDataManager : CDataBehaviour_Bytes
	{
		public override string DataFileName { get { return "NpcData.txt"; } }

		//---------------------------------------------
		public override bool LoadDataFromBytes()
		{
			return LoadTextTable(delegate(RTDATA tRow) { return new COneNpcData(tRow); });
		}

		//---------------------------------------------
		public COneNpcData FindOne(int iNpcID)				{ return FindData<COneNpcData>(iNpcID); }
		public string GetName(int iNpcID)					{ return FindOne(iNpcID).Name; }
		public byte GetKind(int iNpcID)						{ return FindOne(iNpcID).Kind; }
		public byte GetNpcKind(int iNpcID)					{ return FindOne(iNpcID).NpcKind; }
		public byte GetGrowKey(int iNpcID)					{ return FindOne(iNpcID).GrowKey; }
		public byte IsMercenary(int iNpcID)					{ return FindOne(iNpcID).Mercenary; }
		public bool IsNoShowName(int iNpcID)				{ return FindOne(iNpcID).NoShowName; }
		public bool IsForceStep(int iNpcID)					{ return FindOne(iNpcID).ForceStep; }
		public ushort GetBodyPicNum(int iNpcID)				{ return FindOne(iNpcID).BodyPic; }
		public E_JmaPicSize GetBodySizeKind(int iNpcID)		{ return FindOne(iNpcID).BodySize; }
		public bool GetVisibleKind(int iNpcID)				{ return FindOne(iNpcID).Huge; }
		public string GetColorTable(int iNpcID)				{ return FindOne(iNpcID).ColorTable; }
		public ushort GetWeaponPicNum(int iNpcID)			{ return FindOne(iNpcID).WeaponPic; }
		public ushort GetSmallHeadPicNum(int iNpcID)		{ return FindOne(iNpcID).SmallHeadPic; }
		public byte GetShadowSize(int iNpcID)				{ return FindOne(iNpcID).ShadowSize; }

		// 新版 NPC 換回舊編號, 沒有舊編號時為本身
		public ushort NewNpcToOldNpc(ushort wNpcID)
		{
			ushort wOld = FindOne(wNpcID).OldNpcID;
			// A stored old ID of 0 means no mapping, so NPC 120 with OldNpcID 45 gives 45, and
			// with OldNpcID 0 gives 120.
			return (wOld != 0) ? wOld : wNpcID;
		}

		// 技能在 NPC 技能欄的位置 (1 ~ 3), 沒有時為 0
		public int FindNpcSkill(int iNpcID, int iSkillID)
		{
			ushort[] arySkill = FindOne(iNpcID).Skill;
			// Slot 0 of Skill is unused, so the scan starts at 1. For Skill [_, 10, 0, 25] and
			// skill 25, the result is 3.
			for (int i = 1; i < arySkill.Length; i++)
			{
				// A skill ID of 0 never matches, so empty slots cannot be found and the method
				// returns 0.
				if ((iSkillID != 0) && (arySkill[i] == iSkillID))	return i;
			}
			return 0;
		}
	}
}
