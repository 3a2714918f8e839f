using UnityEngine;
using Game.Type;
using Game.Data;
using Game.Logic;
using Game.Utility;

/// <summary>
/// 自動練功 (懶人包) : 自動戰鬥、自動走路、自動吃藥的開關, 開始與停止,
/// 選擇視窗開著時從物品視窗點選的物品設為 HP 過低時使用
/// </summary>
public class CUI_AutoPlayForm : CBaseForm
{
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
		g_Func.SetGOActive(m_goSelectForm, false);
		LinkBtn("Btn_Close", "Disappear");
		LinkBtn("Btn_Start", "DoStartWork");
		LinkBtn("Btn_Stop", "DoStopWork");
		LinkBtn("Btn_Select", "OpenSelectForm");
	}

	public override void OnShowStateChange()
	{
		CAutoPlayManager cAuto = Flags.AutoPlay;
		if (!Visible || cAuto == null)
			return;
		if (m_TogFight != null) m_TogFight.value = cAuto.IsAutoFight;
		if (m_TogWalk != null) m_TogWalk.value = cAuto.IsAutoWalk;
		if (m_TogEat != null) m_TogEat.value = cAuto.IsAutoEat;
		if (m_TogNoFood != null) m_TogNoFood.value = cAuto.IsNoFoodLeave;
		if (m_TogBroken != null) m_TogBroken.value = cAuto.IsRemoveBrokenEquip;
		if (m_TogDie != null) m_TogDie.value = cAuto.IsCheckDie_Player;
		if (m_InputDie != null) m_InputDie.value = cAuto.MaxPlayerDie.ToString();
		g_Func.SetLabelShow(m_LabState, cAuto.IsWorking ? "自動練功中" : "停止");
		rAutoPlaySkillInfo rSel = cAuto.GetAdvSettingInfo(E_AdvSettingKind.Player).ID_LessThanHP;
		if (m_SprSelectPic != null && rSel.EIDKind == E_IDKind.Item && rSel.ID != 0)
			gGameRuleFunc.SetItemPic(m_SprSelectPic, rSel.ID);
	}

	public bool GetFormVisible()
	{
		return Visible;
	}

	public bool GetSelectFormVisible()
	{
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
		if (cAuto == null || wID == 0 || eKind == E_IDKind.None || !GetSelectFormVisible())
			return false;
		rAdvSettingInfo rInfo = cAuto.GetAdvSettingInfo(E_AdvSettingKind.Player);
		rInfo.ID_LessThanHP.EIDKind = eKind;
		rInfo.ID_LessThanHP.ID = wID;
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
		if (m_TogDie != null) cAuto.IsCheckDie_Player = cAuto.IsCheckDie_FNpc = m_TogDie.value;
		int iDieLimit;
		if (m_InputDie != null && int.TryParse(m_InputDie.value, out iDieLimit))
			cAuto.MaxPlayerDie = cAuto.MaxFNpcDie = iDieLimit;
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
}
