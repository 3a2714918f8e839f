/*
 * Form that mirrors CAutoPlayManager (Flags.AutoPlay). OnShowStateChange copies the manager's
 * switches, die limit, state text and both advanced panels onto the form. DoStartWork reads them
 * all back, saves, sets IsWorking, and recomputes the eat thresholds. The select form opens
 * together with the item form, and SetSelectFormSkillPic stores the item or skill picked there as
 * the player's low-HP choice. Each advanced panel is found by name in s_aryAdvPanel and holds slot
 * children, each with an Input_ID field and Tog_Item, Tog_ToEnemy, Tog_ToPlayer and Tog_ToPet
 * toggles.
 */
using UnityEngine;
using Game.Type;
using Game.Data;
using Game.Logic;
using Game.Utility;

/// <summary>
/// 自動練功 (懶人包) : 自動戰鬥、自動走路、自動吃藥的開關, 開始與停止,
/// 選擇視窗開著時從物品視窗點選的物品設為 HP 過低時使用;
/// 自動戰鬥的進階設定 (玩家、寵物各一個面板) : 指定技能、依回合、我方 HP/SP 低於、敵方 HP、我方陣亡時用的技能或物品
/// </summary>
public class CUI_AutoPlayForm : CBaseForm
{
	// 進階設定的面板 (依 E_AdvSettingKind)
	private static readonly string[] s_aryAdvPanel = { string.Empty, "Adv_Player", "Adv_Pet" };

	private UIToggle m_TogFight, m_TogWalk, m_TogEat, m_TogNoFood, m_TogBroken, m_TogDie;
	private UIInput m_InputDie;
	private GameObject m_goSelectForm;
	private UISprite m_SprSelectPic;
	private UILabel m_LabState;

	public override string MyObjName { get { return "Form_AutoPlay"; } }

	public override void OnCreateDo()
	{
		m_TogFight = FindShowComp<UIToggle>("Tog_AutoFight");
		m_TogWalk = FindShowComp<UIToggle>("Tog_AutoWalk");
		m_TogEat = FindShowComp<UIToggle>("Tog_AutoEat");
		m_TogNoFood = FindShowComp<UIToggle>("Tog_NoFoodLeave");
		m_TogBroken = FindShowComp<UIToggle>("Tog_RemoveBroken");
		m_TogDie = FindShowComp<UIToggle>("Tog_DieLeave");
		m_InputDie = FindShowComp<UIInput>("Input_DieLimit");
		m_goSelectForm = FindShowObj("SelectForm");
		m_SprSelectPic = FindShowComp<UISprite>("Spr_SelectPic");
		m_LabState = FindShowComp<UILabel>("Label_State");
		// The select form starts hidden, so GetSelectFormVisible stays false until OpenSelectForm
		// runs.
		g_Func.SetGOActive(m_goSelectForm, false);
		LinkBtn("Btn_Close", "Disappear");
		LinkBtn("Btn_Start", "DoStartWork");
		LinkBtn("Btn_Stop", "DoStopWork");
		LinkBtn("Btn_Select", "OpenSelectForm");
	}

	public override void OnShowStateChange()
	{
		CAutoPlayManager cAuto = Flags.AutoPlay;
		// Does nothing while hidden or while no manager exists.
		if (!Visible || cAuto == null)
			return;
		if (m_TogFight != null) m_TogFight.value = cAuto.IsAutoFight;
		if (m_TogWalk != null) m_TogWalk.value = cAuto.IsAutoWalk;
		if (m_TogEat != null) m_TogEat.value = cAuto.IsAutoEat;
		if (m_TogNoFood != null) m_TogNoFood.value = cAuto.IsNoFoodLeave;
		if (m_TogBroken != null) m_TogBroken.value = cAuto.IsRemoveBrokenEquip;
		if (m_TogDie != null) m_TogDie.value = cAuto.IsCheckDie_Player;
		// Shows only the player die limit. DoStartWork writes the entered value to both the player
		// and the FNpc limits.
		if (m_InputDie != null) m_InputDie.value = cAuto.MaxPlayerDie.ToString();
		g_Func.SetLabelShow(m_LabState, cAuto.IsWorking ? "自動練功中" : "停止");
		rAutoPlaySkillInfo rSel = cAuto.GetAdvSettingInfo(E_AdvSettingKind.Player).ID_LessThanHP;
		// The picture changes only for an item with a nonzero ID. Otherwise the previous sprite
		// stays.
		if (m_SprSelectPic != null && rSel.EIDKind == E_IDKind.Item && rSel.ID != 0)
			gGameRuleFunc.SetItemPic(m_SprSelectPic, rSel.ID);
		ShowAdvSetting(E_AdvSettingKind.Player);
		ShowAdvSetting(E_AdvSettingKind.Pet);
	}

	public bool GetFormVisible()
	{
		return Visible;
	}

	public bool GetSelectFormVisible()
	{
		// Returns false if the select form object was not found.
		return m_goSelectForm != null && m_goSelectForm.activeSelf;
	}

	private void OpenSelectForm()
	{
		g_Func.SetGOActive(m_goSelectForm, true);
		UIHandle.UI_ItemForm.Appear();
	}

	/// <summary>
	/// 選擇視窗中選到的物品或技能, 設為 HP 過低時使用
	/// </summary>
	public bool SetSelectFormSkillPic(E_IDKind eKind, ushort wID)
	{
		CAutoPlayManager cAuto = Flags.AutoPlay;
		// Returns false, changing nothing, for a null manager, ID 0, kind None, or a hidden select
		// form.
		if (cAuto == null || wID == 0 || eKind == E_IDKind.None || !GetSelectFormVisible())
			return false;
		//面板上改了還沒存的先記下
		ReadAdvSetting(E_AdvSettingKind.Player);
		// Both panels are read first so that unsaved edits are kept. OnShowStateChange below
		// rewrites the panels from the manager.
		ReadAdvSetting(E_AdvSettingKind.Pet);
		rAdvSettingInfo rInfo = cAuto.GetAdvSettingInfo(E_AdvSettingKind.Player);
		rInfo.ID_LessThanHP.EIDKind = eKind;
		rInfo.ID_LessThanHP.ID = wID;
		// The changed settings are written back with SetAdvSettingInfo and then saved.
		cAuto.SetAdvSettingInfo(E_AdvSettingKind.Player, rInfo);
		cAuto.Save();
		g_Func.SetGOActive(m_goSelectForm, false);
		OnShowStateChange();
		return true;
	}

	private void DoStartWork()
	{
		CAutoPlayManager cAuto = Flags.AutoPlay;
		if (cAuto == null)
			return;
		if (m_TogFight != null) cAuto.IsAutoFight = m_TogFight.value;
		//巡邏從目前位置開始
		if (m_TogWalk != null) cAuto.ModifyCheckFlag(E_AutoFlags.Walk, m_TogWalk.value);
		if (m_TogEat != null) cAuto.IsAutoEat = m_TogEat.value;
		if (m_TogNoFood != null) cAuto.IsNoFoodLeave = m_TogNoFood.value;
		if (m_TogBroken != null) cAuto.IsRemoveBrokenEquip = m_TogBroken.value;
		// One toggle sets both the player and the FNpc die checks.
		if (m_TogDie != null) cAuto.IsCheckDie_Player = cAuto.IsCheckDie_FNpc = m_TogDie.value;
		int iDieLimit;
		// Empty or non-numeric text keeps the previous limits.
		if (m_InputDie != null && int.TryParse(m_InputDie.value, out iDieLimit))
			cAuto.MaxPlayerDie = cAuto.MaxFNpcDie = iDieLimit;
		ReadAdvSetting(E_AdvSettingKind.Player);
		ReadAdvSetting(E_AdvSettingKind.Pet);
		cAuto.Save();
		cAuto.IsWorking = true;
		//依開始時的最大 HP / SP 算出吃藥門檻
		cAuto.RefreshEatCheckValue();
		OnShowStateChange();
	}

	/// <summary>
	/// 停止自動練功
	/// </summary>
	public void DoStopWork()
	{
		if (Flags.AutoPlay != null)
			Flags.AutoPlay.IsWorking = false;
		OnShowStateChange();
	}

	#region 進階設定
	/// <summary>
	/// 進階設定顯示到面板上
	/// </summary>
	private void ShowAdvSetting(E_AdvSettingKind eKind)
	{
		// eKind's integer value indexes s_aryAdvPanel, where index 0 holds an empty name. A panel
		// that is not found is skipped.
		GameObject goPanel = FindShowObj(s_aryAdvPanel[(int)eKind]);
		if (goPanel == null)
			return;
		// Flags.AutoPlay must be non-null here. Every caller shown checks it first.
		rAdvSettingInfo rInfo = Flags.AutoPlay.GetAdvSettingInfo(eKind);
		SetTog(goPanel, "Tog_AssignSkill", rInfo.UseAssignSkill);
		for (int i = 0; i < rAdvSettingInfo.C_OrderNum; i++)
			ShowSlot(goPanel, "Order" + (i + 1), rInfo.IDList_Order[i]);
		SetTog(goPanel, "Tog_OnRound", rInfo.UseOnRound);
		for (int i = 0; i < rAdvSettingInfo.C_RoundNum; i++)
			ShowSlot(goPanel, "Round" + (i + 1), rInfo.IDList_Round[i]);
		SetTog(goPanel, "Tog_OnHPSP", rInfo.UseOnWhenHPSP);
		// Of the three side toggles, at most one is set on. All three are off for any other side
		// value.
		SetTog(goPanel, "Tog_SideMy", rInfo.ESideType_LessThanHP == E_SideType.My);
		SetTog(goPanel, "Tog_SidePlayer", rInfo.ESideType_LessThanHP == E_SideType.Player);
		SetTog(goPanel, "Tog_SidePet", rInfo.ESideType_LessThanHP == E_SideType.FollowNpc);
		SetInput(goPanel, "Input_HP", rInfo.HPValue);
		ShowSlot(goPanel, "LessHP", rInfo.ID_LessThanHP);
		SetInput(goPanel, "Input_SP", rInfo.SPValue);
		ShowSlot(goPanel, "LessSP", rInfo.ID_LessThanSP);
		SetTog(goPanel, "Tog_OnEnemyHP", rInfo.UseOnWhenHPSP_Enemy);
		// Checked means MoreThan. Unchecked reads back as LessThan in ReadAdvSetting.
		SetTog(goPanel, "Tog_MoreThan", rInfo.ECompareKind_HP_Enemy == E_CompareKind.MoreThan);
		SetInput(goPanel, "Input_EnemyHP", rInfo.HPValue_Enemy);
		ShowSlot(goPanel, "EnemyHP", rInfo.ID_LessThanHP_Enemy);
		SetTog(goPanel, "Tog_OnDie", rInfo.UseOnDie);
		ShowSlot(goPanel, "OnDie", rInfo.ID_OnDie);
	}

	/// <summary>
	/// 面板上的進階設定記到自動練功管理 (存檔由呼叫者做)
	/// </summary>
	private void ReadAdvSetting(E_AdvSettingKind eKind)
	{
		GameObject goPanel = FindShowObj(s_aryAdvPanel[(int)eKind]);
		if (goPanel == null)
			return;
		rAdvSettingInfo rInfo = new rAdvSettingInfo();
		// Starts from a copy of the current settings, so any value whose control is missing keeps
		// its old value.
		rInfo.CopyFrom(Flags.AutoPlay.GetAdvSettingInfo(eKind));
		rInfo.UseAssignSkill = GetTog(goPanel, "Tog_AssignSkill");
		for (int i = 0; i < rAdvSettingInfo.C_OrderNum; i++)
			rInfo.IDList_Order[i] = ReadSlot(goPanel, "Order" + (i + 1), rInfo.IDList_Order[i]);
		rInfo.UseOnRound = GetTog(goPanel, "Tog_OnRound");
		for (int i = 0; i < rAdvSettingInfo.C_RoundNum; i++)
			rInfo.IDList_Round[i] = ReadSlot(goPanel, "Round" + (i + 1), rInfo.IDList_Round[i]);
		rInfo.UseOnWhenHPSP = GetTog(goPanel, "Tog_OnHPSP");
		// If several side toggles are on, the last one wins (Pet over Player over My). If none is
		// on, the old side is kept.
		if (GetTog(goPanel, "Tog_SideMy")) rInfo.ESideType_LessThanHP = E_SideType.My;
		if (GetTog(goPanel, "Tog_SidePlayer")) rInfo.ESideType_LessThanHP = E_SideType.Player;
		if (GetTog(goPanel, "Tog_SidePet")) rInfo.ESideType_LessThanHP = E_SideType.FollowNpc;
		// Empty, non-numeric or negative text reads as 0, through GetInput.
		rInfo.HPValue = GetInput(goPanel, "Input_HP");
		rInfo.ID_LessThanHP = ReadSlot(goPanel, "LessHP", rInfo.ID_LessThanHP);
		rInfo.SPValue = GetInput(goPanel, "Input_SP");
		rInfo.ID_LessThanSP = ReadSlot(goPanel, "LessSP", rInfo.ID_LessThanSP);
		rInfo.UseOnWhenHPSP_Enemy = GetTog(goPanel, "Tog_OnEnemyHP");
		rInfo.ECompareKind_HP_Enemy = GetTog(goPanel, "Tog_MoreThan") ? E_CompareKind.MoreThan : E_CompareKind.LessThan;
		rInfo.HPValue_Enemy = GetInput(goPanel, "Input_EnemyHP");
		rInfo.ID_LessThanHP_Enemy = ReadSlot(goPanel, "EnemyHP", rInfo.ID_LessThanHP_Enemy);
		rInfo.UseOnDie = GetTog(goPanel, "Tog_OnDie");
		rInfo.ID_OnDie = ReadSlot(goPanel, "OnDie", rInfo.ID_OnDie);
		Flags.AutoPlay.SetAdvSettingInfo(eKind, rInfo);
	}

	/// <summary>
	/// 一格技能或物品 : Input_ID 編號, Tog_Item 勾起為物品 (否則為技能), 有目標的格子再選 Tog_ToEnemy / Tog_ToPlayer / Tog_ToPet
	/// </summary>
	private void ShowSlot(GameObject goPanel, string strSlot, rAutoPlaySkillInfo rSlot)
	{
		SetInput(goPanel, strSlot + "/Input_ID", rSlot.ID);
		SetTog(goPanel, strSlot + "/Tog_Item", rSlot.EIDKind == E_IDKind.Item);
		// ToEnemy is checked for every target that is neither Player nor FollowNpc.
		SetTog(goPanel, strSlot + "/Tog_ToEnemy", rSlot.EToWho != E_ToWho.Player && rSlot.EToWho != E_ToWho.FollowNpc);
		SetTog(goPanel, strSlot + "/Tog_ToPlayer", rSlot.EToWho == E_ToWho.Player);
		SetTog(goPanel, strSlot + "/Tog_ToPet", rSlot.EToWho == E_ToWho.FollowNpc);
	}

	private rAutoPlaySkillInfo ReadSlot(GameObject goPanel, string strSlot, rAutoPlaySkillInfo rOld)
	{
		rAutoPlaySkillInfo rSlot = rOld;
		// The cast to ushort wraps large values. For example, 70000 becomes 4464.
		rSlot.ID = (ushort)GetInput(goPanel, strSlot + "/Input_ID");
		// ID 0 marks an empty slot, whose kind is None whatever Tog_Item says.
		if (rSlot.ID == 0)
			rSlot.EIDKind = E_IDKind.None;
		else
			rSlot.EIDKind = GetTog(goPanel, strSlot + "/Tog_Item") ? E_IDKind.Item : E_IDKind.SKill;
		// The last checked target toggle wins. If none is checked, the old target is kept.
		if (GetTog(goPanel, strSlot + "/Tog_ToEnemy")) rSlot.EToWho = E_ToWho.EnemySide;
		if (GetTog(goPanel, strSlot + "/Tog_ToPlayer")) rSlot.EToWho = E_ToWho.Player;
		if (GetTog(goPanel, strSlot + "/Tog_ToPet")) rSlot.EToWho = E_ToWho.FollowNpc;
		return rSlot;
	}

	private static void SetTog(GameObject goPanel, string strPath, bool bOn)
	{
		UIToggle cTog = g_Func.GetChildComponent<UIToggle>(goPanel, strPath);
		if (cTog != null)
			cTog.value = bOn;
	}

	private static bool GetTog(GameObject goPanel, string strPath)
	{
		UIToggle cTog = g_Func.GetChildComponent<UIToggle>(goPanel, strPath);
		// A missing toggle reads as false.
		return cTog != null && cTog.value;
	}

	private static void SetInput(GameObject goPanel, string strPath, int iVal)
	{
		UIInput cInput = g_Func.GetChildComponent<UIInput>(goPanel, strPath);
		if (cInput != null)
			cInput.value = (iVal != 0) ? iVal.ToString() : string.Empty;
	}

	private static int GetInput(GameObject goPanel, string strPath)
	{
		UIInput cInput = g_Func.GetChildComponent<UIInput>(goPanel, strPath);
		int iVal;
		// A missing field, unparsable text, or a negative value gives 0.
		if (cInput == null || !int.TryParse(cInput.value, out iVal) || iVal < 0)
			return 0;
		return iVal;
	}
	#endregion
}
