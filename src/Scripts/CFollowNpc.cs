/*
 * Holds one follower NPC of a player: its stats, skill and equipment slots, and a map display
 * object that follows or carries its master. Loading from an NPC id resets base stats and
 * equipment. Each equipment change recomputes the bonus totals that GetAttr's formulas and
 * CalcMaxHpSp read. The display object is created only when Visible is set true. It is then placed
 * either behind the master under the master's parent, or at the origin of a riding master's role.
 * DoUpdate moves it behind the master once the master drifts beyond 60 units. DoFNpcInit must set
 * the master first, because no display can be created without one.
 */
using System;
using UnityEngine;
using Game.Data;
using Game.Logic;
using Game.Type;
using Game.Type.Role;
using Game.Type.Thing;
using Game.Utility;

/// <summary>
/// 玩家的隨從 (寵物) : 能力、裝備、跟隨主人與騎乘
/// </summary>
public class CFollowNpc : TBaseNpc
{
	/// <summary>
	/// The back position is the master's map position plus (10, -20).
	/// </summary>
	private const float C_BackOffsetX = 10f;		// 主人身後的位置
	private const float C_BackOffsetY = -20f;
	/// <summary>
	/// Compared against the straight-line distance between follower and master.
	/// </summary>
	private const float C_FollowRange = 60f;		// 超過此距離就跟上
	/// <summary>
	/// Speed level passed to Movement when catching up.
	/// </summary>
	private const byte C_FollowSpeedLv = 4;

	#region 資料
	public byte Index;						// 隨從欄位 1~4
	public byte PosOrder;					// 排列順序
	public bool Used = false;				// 欄位使用中
	public int MasterID;
	public byte Lv;
	public int Exp;
	public byte Degree;						// 轉生
	public byte Element;
	public E_CareerType Job = E_CareerType.None;
	public int HP;
	public int SP;
	public int MaxHp;
	public int MaxSp;
	public ushort Int;
	public ushort Stg;
	public ushort Con;
	public ushort Agi;
	public ushort Wis;
	public ushort Atk;
	public ushort Def;
	public ushort MAtk;
	public ushort MDef;
	public ushort Spd;
	public int EAtkEx;						// 裝備增加的能力
	public int EDefEx;
	public int ESpdEx;
	public int EMAtkEx;
	public int EMDefEx;
	public int EMHpEx;
	public int EMSpEx;
	public byte Die;						// 死亡
	public byte Faith;						// 忠誠
	public ushort SkillPot;
	public byte SportExp;
	public byte PotentialEnergy;
	public byte SublimeCount;				// 昇華次數
	public E_FollowNpcType CanGrow = E_FollowNpcType.Follow;
	public E_ExtraPetState ExtraState = E_ExtraPetState.None;
	/// <summary>
	/// OnEnable sizes this to 4 slots; only keys 1-3 from FindNpcSkill are read or written.
	/// </summary>
	public rdSkillInfo[] Skills;			// 技能 1~3
	/// <summary>
	/// OnEnable sizes this to 7 slots; positions 1-6 are used, and slot 0 is created but skipped by
	/// every bound check and by CalcEquipAttr.
	/// </summary>
	public TEquip[] Equips;					// 裝備 1~6
	public bool bIsAdjPosHourse = false;	// 騎乘時主人名字要上移

	private string m_strName = string.Empty;
	private CBasePlayer m_cMaster;
	private CBasePlayer m_cRidingMaster;
	private bool m_bVisible = false;
	/// <summary>
	/// Together with m_v2FollowPos, this records the master's position when the follower last set
	/// off, so DoUpdate waits until the master moves again.
	/// </summary>
	private bool m_bHasFollowPos = false;
	private Vector2 m_v2FollowPos;
	#endregion

	#region 屬性
	public CBasePlayer MyMaster
	{
		get { return m_cMaster; }
	}

	/// <summary> 名字 (改名時地圖上的名字跟著改) </summary>
	public string Name
	{
		get { return m_strName; }
		set
		{
			m_strName = value;
			if (m_cShowObj != null)
				m_cShowObj.SetRoleName(value, E_HumKind.MapNpc);
		}
	}

	/// <summary> 騎乘中的主人 </summary>
	public CBasePlayer CurrRidingMaster
	{
		get { return m_cRidingMaster; }
		set
		{
			m_cRidingMaster = value;
			// Reattaches at once: a rider puts the follower on that role, and null puts it back
			// behind the master.
			if (m_cShowObj != null)
				AttachShowObj();
		}
	}

	public string ColorTable
	{
		get { return DataMgrs.NpcData.GetColorTable(ID); }
	}

	/// <summary> 販售中 </summary>
	public bool isStall
	{
		get { return ExtraState == E_ExtraPetState.BeSelling; }
	}

	/// <summary> 是否顯示在地圖上 </summary>
	public bool Visible
	{
		get { return m_bVisible; }
		set
		{
			m_bVisible = value;
			// The display is created lazily and only for a positive ID. If CreateShowObj finds no
			// master role, nothing is made, and the next true assignment tries again.
			if (value && m_cShowObj == null && ID > 0)
				CreateShowObj();
			if (m_cShowObj != null)
				g_Func.SetGOActive(m_cShowObj.gameObject, value);
		}
	}

	public byte Direction
	{
		get { return (m_cShowObj != null) ? m_cShowObj.Direction : (byte)0; }
		set
		{
			if (m_cShowObj != null)
				m_cShowObj.Direction = value;
		}
	}
	#endregion

	protected override void OnEnable()
	{
		base.OnEnable();
		Skills = new rdSkillInfo[4];
		Equips = new TEquip[7];
		for (byte i = 0; i < Equips.Length; i++)
		{
			Equips[i] = ScriptableObject.CreateInstance<TEquip>();
			Equips[i].DoEquipInit(i);
		}
	}

	protected override void OnDestroy()
	{
		g_Func.gDeleteThings(Equips);
		Equips = null;
		m_cMaster = null;
		m_cRidingMaster = null;
		base.OnDestroy();
	}

	#region 初始
	/// <summary>
	/// 設定欄位、主人與順序
	/// </summary>
	public void DoFNpcInit(byte byIndex, CBasePlayer cMaster, byte byPosOrder)
	{
		Index = byIndex;
		m_cMaster = cMaster;
		MasterID = (cMaster != null) ? cMaster.ID : 0;
		PosOrder = byPosOrder;
	}

	/// <summary>
	/// 依 NpcID 讀入基本資料
	/// </summary>
	public void LoadFromNpcID(int iNpcID)
	{
		// A different NPC id discards the current display object; reloading the same id keeps it.
		if (ID != iNpcID)
			KillShowObj();
		ID = iNpcID;
		// Zero or negative ids mark the slot unused.
		Used = iNpcID > 0;
		COneNpcData cData = DataMgrs.NpcData.FindOne(iNpcID);
		Name = DataMgrs.NpcData.GetName(iNpcID);
		Element = cData.Element;
		Int = cData.Int;
		Stg = cData.Stg;
		Con = cData.Con;
		Agi = cData.Agi;
		Wis = cData.Wis;
		// HP, SP, level and experience are not reset here, but every equipment slot and all
		// equipment bonuses are.
		ExtraState = E_ExtraPetState.None;
		for (int i = 0; i < Equips.Length; i++)
			Equips[i].Clear();
		CalcEquipAttr();
	}
	#endregion

	#region 能力
	/// <summary>
	/// 取得能力值 (攻防依公式計算)
	/// </summary>
	public int GetAttr(E_AttrKind eKind)
	{
		// Stored fields are returned as they are. Atk, Def, MAtk, MDef and Spd are computed
		// instead of read from their fields: weight × base stat + weight × true level + weight ×
		// equipment bonus, plus weight × true level when Element matches (3, 1 or 4). With aW1=2,
		// Stg=10, aW2=1, true level 20, aW3=1, EAtkEx=5 and no element match: 20+20+5 = 45.
		COneFormulaData fm = DataMgrs.FormulaData.Current;
		int iLv = gGameRuleFunc.CalcTrueLv(Lv, Degree);
		int iElm = 0;
		int iRtn = 0;
		switch (eKind)
		{
			case E_AttrKind.Hp: iRtn = HP; break;
			case E_AttrKind.Sp: iRtn = SP; break;
			case E_AttrKind.MaxHp: iRtn = MaxHp; break;
			case E_AttrKind.MaxSp: iRtn = MaxSp; break;
			case E_AttrKind.Element: iRtn = Element; break;
			case E_AttrKind.Int: iRtn = Int; break;
			case E_AttrKind.Str: iRtn = Stg; break;
			case E_AttrKind.Con: iRtn = Con; break;
			case E_AttrKind.Agi: iRtn = Agi; break;
			case E_AttrKind.Wis: iRtn = Wis; break;
			case E_AttrKind.Lv: iRtn = Lv; break;
			case E_AttrKind.Exp: iRtn = Exp; break;
			case E_AttrKind.SkillPot: iRtn = SkillPot; break;
			case E_AttrKind.Degree: iRtn = Degree; break;
			case E_AttrKind.TrueLv: iRtn = iLv; break;
			case E_AttrKind.Faith: iRtn = Faith; break;
			case E_AttrKind.Job: iRtn = (byte)Job; break;
			case E_AttrKind.Atk:
				iElm = (Element == 3) ? 1 : 0;
				iRtn = Mathf.RoundToInt((float)(fm.aW1 * Stg + fm.aW2 * iLv + fm.aW3 * EAtkEx + fm.aW4 * iElm * iLv));
				break;
			case E_AttrKind.Def:
				iElm = (Element == 1) ? 1 : 0;
				iRtn = Mathf.RoundToInt((float)(fm.aW5 * Con + fm.aW6 * iLv + fm.aW7 * EDefEx + fm.aW8 * iElm * iLv));
				break;
			case E_AttrKind.MAtk:
				iElm = (Element == 3) ? 1 : 0;
				iRtn = Mathf.RoundToInt((float)(fm.aW9 * Int + fm.aW10 * iLv + fm.aW11 * EMAtkEx + fm.aW12 * iElm * iLv));
				break;
			case E_AttrKind.MDef:
				iElm = (Element == 1) ? 1 : 0;
				iRtn = Mathf.RoundToInt((float)(fm.aW13 * Wis + fm.aW14 * iLv + fm.aW15 * EMDefEx + fm.aW16 * iElm * iLv));
				break;
			case E_AttrKind.Spd:
				iElm = (Element == 4) ? 1 : 0;
				iRtn = Mathf.RoundToInt((float)(fm.aW17 * Agi + fm.aW18 * iLv + fm.aW19 * ESpdEx + fm.aW20 * iElm * iLv));
				break;
		}
		// Negative results are reported as 0.
		return Math.Max(0, iRtn);
	}

	/// <summary>
	/// 設定能力值
	/// </summary>
	public void SetAttr(E_AttrKind eKind, int iNum, int iParam = 0)
	{
		switch (eKind)
		{
			// Clamped to 0..MaxHp, with a negative MaxHp treated as 0; MaxHp 100 and iNum 150
			// store 100.
			case E_AttrKind.Hp: HP = Mathf.Clamp(iNum, 0, Math.Max(MaxHp, 0)); break;
			case E_AttrKind.Sp: SP = Mathf.Clamp(iNum, 0, Math.Max(MaxSp, 0)); break;
			// Setting the cap directly lowers the current value if it is above it; a later
			// CalcMaxHpSp overwrites the cap again.
			case E_AttrKind.MaxHp: MaxHp = iNum; HP = Math.Min(HP, MaxHp); break;
			case E_AttrKind.MaxSp: MaxSp = iNum; SP = Math.Min(SP, MaxSp); break;
			// Narrowing casts are unchecked, so out-of-range input wraps; (byte)300 stores 44.
			case E_AttrKind.Element: Element = (byte)iNum; break;
			// These setters recompute MaxHp and MaxSp, which replaces any value set directly.
			case E_AttrKind.Int: Int = (ushort)iNum; CalcMaxHpSp(); break;
			case E_AttrKind.Str: Stg = (ushort)iNum; break;
			case E_AttrKind.Con: Con = (ushort)iNum; CalcMaxHpSp(); break;
			case E_AttrKind.Agi: Agi = (ushort)iNum; break;
			case E_AttrKind.Wis: Wis = (ushort)iNum; CalcMaxHpSp(); break;
			case E_AttrKind.Lv: Lv = (byte)iNum; CalcMaxHpSp(); break;
			case E_AttrKind.Exp: Exp = iNum; break;
			case E_AttrKind.SkillPot: SkillPot = (ushort)iNum; break;
			case E_AttrKind.Degree: Degree = (byte)iNum; break;
			case E_AttrKind.Faith: Faith = (byte)iNum; break;
			case E_AttrKind.Job: Job = (E_CareerType)(byte)iNum; break;
			case E_AttrKind.Atk: Atk = (ushort)iNum; break;
			case E_AttrKind.Def: Def = (ushort)iNum; break;
			case E_AttrKind.MAtk: MAtk = (ushort)iNum; break;
			case E_AttrKind.MDef: MDef = (ushort)iNum; break;
			case E_AttrKind.Spd: Spd = (ushort)iNum; break;
			case E_AttrKind.Skill:
				// Key 0 or a key past the last slot is ignored, so only slots 1-3 change.
				int iKey = DataMgrs.NpcData.FindNpcSkill(ID, iParam);
				if (iKey > 0 && iKey < Skills.Length)
					Skills[iKey].Lv = (byte)iNum;
				break;
			case E_AttrKind.SkillExp:
				int iExpKey = DataMgrs.NpcData.FindNpcSkill(ID, iParam);
				if (iExpKey > 0 && iExpKey < Skills.Length)
					Skills[iExpKey].Exp = iNum;
				break;
		}
	}

	/// <summary>
	/// 依等級、體質、精神與裝備算出最大生命與精神
	/// </summary>
	public void CalcMaxHpSp()
	{
		// Derived from true level, Con, Wis and the equipment HP/SP bonuses; the current HP and SP
		// are then pulled down to the new caps.
		int iLv = gGameRuleFunc.CalcTrueLv(Lv, Degree);
		MaxHp = gGameRuleFunc.CalcMaxHp(iLv, Con, EMHpEx, 0, 0);
		MaxSp = gGameRuleFunc.CalcMaxSp(iLv, Wis, EMSpEx, 0, 0);
		if (HP > MaxHp)
			HP = MaxHp;
		if (SP > MaxSp)
			SP = MaxSp;
	}

	public byte GetSkillLv(ushort wSkillID)
	{
		int iKey = DataMgrs.NpcData.FindNpcSkill(ID, wSkillID);
		// Skills not found, or keys outside 1-3, report level 0.
		if (iKey <= 0 || iKey >= Skills.Length)
			return 0;
		return Skills[iKey].Lv;
	}
	#endregion

	#region 裝備
	/// <summary>
	/// 穿上裝備 (bRefreshShow : 更新地圖上的武器圖)
	/// </summary>
	public void FitEquip_FNpc(ushort wItemID, byte byDamage, byte byElm, byte byElmValue, ushort wMagicSparId,
		double dAvailTime, byte byBeatLv, byte byDiffer, ushort wModeling, bool bRefreshShow)
	{
		if (wItemID == 0)
			return;
		// The item's fit type picks the slot. Anything outside 1-6 is ignored, and an existing
		// item in that slot is replaced.
		byte byPos = DataMgrs.ItemData.GetFitType(wItemID);
		if (byPos < 1 || byPos > 6)
			return;
		Equips[byPos].Clear();
		Equips[byPos].AddOneItemInfo(wItemID, 1, byDamage, byElm, byElmValue, wMagicSparId, dAvailTime, 0, 0,
			byBeatLv, byDiffer, wModeling, 0);
		CalcEquipAttr();
		if (bRefreshShow)
			RefreshShowWeapon();
	}

	/// <summary>
	/// 卸下裝備
	/// </summary>
	public void UnFitEquip_FNpc(byte byEquipIdx, ushort wItemID)
	{
		// Only removes when the slot really holds that item id.
		if (byEquipIdx < 1 || byEquipIdx > 6 || Equips[byEquipIdx].ID != wItemID)
			return;
		Equips[byEquipIdx].Clear();
		CalcEquipAttr();
		RefreshShowWeapon();
	}

	// 依全部裝備算出增加的能力 (毀壞的不算)
	private void CalcEquipAttr()
	{
		// Totals are rebuilt from zero. Equipment bonuses reach MaxHp and MaxSp only when
		// CalcMaxHpSp next runs.
		EAtkEx = EDefEx = ESpdEx = EMAtkEx = EMDefEx = EMHpEx = EMSpEx = 0;
		for (int i = 1; i < Equips.Length; i++)
		{
			// Empty slots and items with Damage of 250 or more add nothing.
			if (Equips[i].ID == 0 || Equips[i].Damage >= 250)
				continue;
			COneItemData cItem = DataMgrs.ItemData.GetOneItem(Equips[i].ID);
			// Pairs attributes with values up to the shorter array.
			for (int k = 0; k < cItem.Attribute.Length && k < cItem.Value.Length; k++)
			{
				int iValue = cItem.Value[k];
				switch ((E_AttrKind)cItem.Attribute[k])
				{
					case E_AttrKind.Atk: EAtkEx += iValue; break;
					case E_AttrKind.Def: EDefEx += iValue; break;
					case E_AttrKind.Spd: ESpdEx += iValue; break;
					case E_AttrKind.MAtk: EMAtkEx += iValue; break;
					case E_AttrKind.MDef: EMDefEx += iValue; break;
					// Both MHp and MaxHp attributes add to the same HP bonus; the SP pair works
					// the same way.
					case E_AttrKind.MHp:
					case E_AttrKind.MaxHp: EMHpEx += iValue; break;
					case E_AttrKind.MSp:
					case E_AttrKind.MaxSp: EMSpEx += iValue; break;
				}
			}
		}
	}

	private void RefreshShowWeapon()
	{
		if (m_cShowObj == null)
			return;
		// Only slot 3 drives the map picture, and its Modeling id takes precedence over the item
		// id. With no item, the NPC's default weapon picture is used with no color.
		ushort wWeaponID = (Equips[3].Modeling > 0) ? Equips[3].Modeling : Equips[3].ID;
		ushort wPic = (wWeaponID > 0) ? DataMgrs.ItemData.GetFNpcEquipPic(ID, wWeaponID) : DataMgrs.NpcData.GetWeaponPicNum(ID);
		string strColor = (wWeaponID > 0) ? DataMgrs.ItemData.GetFNpcEquipColor(wWeaponID, ID) : string.Empty;
		m_cShowObj.UpdateFNPCInfo(ID, wPic, strColor);
	}

	/// <summary>
	/// 顯示穿上/卸下後的能力變化
	/// </summary>
	public void ShowFitEquipInfo(ushort wItemID, E_EquipState eState)
	{
		COneItemData cItem = DataMgrs.ItemData.GetOneItem(wItemID);
		if (eState == E_EquipState.None || cItem.FitType == 0)
			return;
		string strText = Name + " [ " + cItem.Name + " ] " + ((eState == E_EquipState.Equip) ? "已裝備" : "已卸下");
		if (WL.GameManager != null && WL.GameManager.HumManage != null)
		{
			// Changes are measured against whatever HumManage.TempAttr holds now, so they mean
			// something only if that snapshot was taken before the equipment changed.
			rAttr rOld = WL.GameManager.HumManage.TempAttr;
			strText += AttrChangeText("攻擊力", EAtkEx - rOld.EAtkEx);
			strText += AttrChangeText("防禦力", EDefEx - rOld.EDefEx);
			strText += AttrChangeText("靈巧", ESpdEx - rOld.ESpdEx);
			strText += AttrChangeText("魔法攻擊力", EMAtkEx - rOld.EMAtkEx);
			strText += AttrChangeText("魔法防禦力", EMDefEx - rOld.EMDefEx);
			strText += AttrChangeText("最大Hp", EMHpEx - rOld.EMHpEx);
			strText += AttrChangeText("最大Sp", EMSpEx - rOld.EMSpEx);
		}
		if (UIHandle.AC_shortMsgForm != null)
			UIHandle.AC_shortMsgForm.showMsg(strText, 3.0f);
	}

	private static string AttrChangeText(string strName, int iDiff)
	{
		// The sign picks rise or fall text and the amount is shown positive, so -3 reads as a drop
		// of 3; zero adds nothing.
		if (iDiff > 0)
			return "\n" + strName + "上升 " + iDiff;
		if (iDiff < 0)
			return "\n" + strName + "下降 " + (-iDiff);
		return string.Empty;
	}
	#endregion

	#region 地圖上的顯示與跟隨
	private void CreateShowObj()
	{
		// Needs a master role that has a parent, because the display is placed under that parent.
		if (m_cMaster == null || m_cMaster.Role == null || m_cMaster.Role.transform.parent == null)
			return;
		m_cShowObj = CNpcAction.GetShowNpc(this, Index, ID, m_cMaster.Role.transform.parent,
			m_cMaster == WL.InGamePlayer, "FNpc_" + MasterID + "_" + Index, Name);
		if (m_cShowObj == null)
			return;
		// Attaching before RefreshShowWeapon and SetPose sets placement first, then the weapon
		// picture and the current pose.
		m_cShowObj.FollowNpcCheckShow();
		AttachShowObj();
		RefreshShowWeapon();
		m_cShowObj.SetPose(m_ePose);
	}

	// 騎乘時掛在主人身上, 否則站在主人身後
	private void AttachShowObj()
	{
		// While ridden, the follower sits at the rider role's origin and its depth is not updated
		// on its own.
		if (m_cRidingMaster != null && m_cRidingMaster.Role != null)
		{
			m_cShowObj.transform.parent = m_cRidingMaster.Role.transform;
			m_cShowObj.transform.localPosition = Vector3.zero;
			m_cShowObj.transform.localScale = Vector3.one;
			m_cShowObj.bUpdateDepth = false;
			return;
		}
		if (m_cMaster == null || m_cMaster.Role == null)
			return;
		m_cShowObj.transform.parent = m_cMaster.Role.transform.parent;
		m_cShowObj.transform.localScale = Vector3.one;
		m_cShowObj.bUpdateDepth = true;
		TPoint tBack = GetBackPos();
		// The y coordinate is negated when positioning under the master's parent. Any pending
		// follow target is cleared, so DoUpdate measures distance afresh.
		m_cShowObj.SetPosition(tBack.x, -tBack.y);
		ClearFollowTargetPos();
	}

	/// <summary>
	/// 地圖上的位置
	/// </summary>
	public Vector2 GetFNpcPos()
	{
		// Falls back to the master's position, then to zero, when no display exists.
		if (m_cShowObj != null)
			return new Vector2(m_cShowObj.MapX, m_cShowObj.MapY);
		if (m_cMaster != null)
			return new Vector2(m_cMaster.MapX, m_cMaster.MapY);
		return Vector2.zero;
	}

	private TPoint GetBackPos()
	{
		return new TPoint(m_cMaster.MapX + C_BackOffsetX, m_cMaster.MapY + C_BackOffsetY);
	}

	/// <summary>
	/// 水中等狀況暫時隱藏 (不改變 Visible)
	/// </summary>
	public void DoChangeVisible(bool bVisible)
	{
		// The effective state is both flags together, so this never shows a follower whose Visible
		// is false.
		if (m_cShowObj != null)
			g_Func.SetGOActive(m_cShowObj.gameObject, bVisible && m_bVisible);
	}

	public void SetShowDirection(byte byDirection)
	{
		if (m_cShowObj != null)
			m_cShowObj.SetShowDirection(byDirection);
	}

	public void ClearFollowTargetPos()
	{
		m_bHasFollowPos = false;
	}

	/// <summary>
	/// 從主人身上走出來到身後
	/// </summary>
	public void WalkOutMasterBack()
	{
		// Does nothing while ridden or without a display or master.
		if (m_cShowObj == null || m_cMaster == null || m_cRidingMaster != null)
			return;
		TPoint tBack = GetBackPos();
		m_cShowObj.Movement(tBack.x, tBack.y, C_FollowSpeedLv);
		// Stores the master's position so that DoUpdate will not start another walk until the
		// master moves.
		m_v2FollowPos = new Vector2(m_cMaster.MapX, m_cMaster.MapY);
		m_bHasFollowPos = true;
	}

	/// <summary>
	/// 回到主人身邊休息, 回傳目的地 (地圖上只顯示出戰與騎乘的隨從, 同 CBasePlayer.SetFNpcUnVisible)
	/// </summary>
	public TPoint WalkBackToMaster()
	{
		if (m_cMaster == null)
			return TPoint.zero;
		// Hidden unless ridden; the back position is still returned as the destination.
		if (m_cRidingMaster == null)
			Visible = false;
		return GetBackPos();
	}

	/// <summary>
	/// 每幀 : 主人走遠了就跟上
	/// </summary>
	public void DoUpdate()
	{
		// Following is skipped without a display or master, while hidden, or while ridden.
		if (m_cShowObj == null || m_cMaster == null || !m_bVisible || m_cRidingMaster != null)
			return;
		Vector2 v2Master = new Vector2(m_cMaster.MapX, m_cMaster.MapY);
		if (m_bHasFollowPos && m_v2FollowPos == v2Master)
			return;
		// Within 60 units no move starts; beyond it the follower walks to the back position.
		if (Vector2.Distance(GetFNpcPos(), v2Master) <= C_FollowRange)
			return;
		WalkOutMasterBack();
	}
	#endregion

	#region 騎乘
	/// <summary>
	/// 騎乘時主人的姿勢
	/// </summary>
	public void AdjRidingMasterPose(byte byGRole)
	{
		if (m_cRidingMaster == null || m_cRidingMaster.Role == null)
			return;
		// A nonzero byGRole is used directly as the pose, and zero falls back to Riding.
		E_Pose ePose = (byGRole > 0) ? (E_Pose)byGRole : E_Pose.Riding;
		m_cRidingMaster.Role.NowForcePose = E_Pose.None;
		m_cRidingMaster.Role.NowForcePose = ePose;
		m_cRidingMaster.Role.SetPose(ePose);
	}

	/// <summary>
	/// 依坐騎的身高抬高主人
	/// </summary>
	public void AdjRidingMasterHeight(COneNpcData cData)
	{
		if (m_cRidingMaster == null || m_cRidingMaster.Role == null || m_cShowObj == null)
			return;
		// bIsAdjPosHourse is set only for a positive height. The body container is shifted by
		// FRidWidth on x and by the height, never below 0, on y.
		float fHeight = m_cShowObj.FeetToBodyLocalHeight + m_cShowObj.FRidHeight;
		bIsAdjPosHourse = fHeight > 0f;
		Transform trBody = m_cRidingMaster.Role.FShowContainer;
		if (trBody != null)
			trBody.localPosition = new Vector3(m_cShowObj.FRidWidth, Math.Max(0f, fHeight), trBody.localPosition.z);
		m_cRidingMaster.Role.AdjRoleNamePos(bIsAdjPosHourse);
	}
	#endregion
}
