using System.Collections.Generic;
using UnityEngine;
using Game.Type;
using Game.Logic;
using Game.Data;
using Game.Utility;

/// <summary>
/// 主畫面 : 角色狀態、金錢、增益列表、聊天、物品資訊與功能按鈕
/// </summary>
public class CMainForm : CBaseForm
{
	/// <summary>
	/// Resolves through UIHandle, so it follows whichever main form UIHandle holds.
	/// </summary>
	public static CMainForm Instance { get { return UIHandle.MainForm; } }

	public override string MyObjName { get { return "Form_Main"; } }

	#region 成員物件
	// 角色狀態
	private UILabel m_LabName, m_LabLv, m_LabHp, m_LabSp, m_LabGold, m_LabPoint;
	private UISprite m_BarHp, m_BarSp, m_BarExp;
	// 出戰寵物
	private GameObject m_goFNpc;
	private UILabel m_LabFNpcName;
	private UISprite m_BarFNpcHp, m_BarFNpcSp;
	// 增益列表
	private GameObject m_goPowerList;
	private UILabel m_LabPowerList;
	private UIButton m_BtnPowerList;
	private SortedDictionary<E_PowerType, string> m_tPowerList = new SortedDictionary<E_PowerType, string>();
	// 物品資訊
	private GameObject m_goPopInfo, m_goPopMake;
	private UILabel m_LabPopName, m_LabPopInfo, m_LabPopMake;
	private CTCY_EquipImage m_cPopImg;
	private E_PopInfoShowkind m_ePopKind;
	// 抽獎
	private GameObject m_goLotteryBtn, m_goLotteryRedHint;
	private UISprite m_SprLottery;
	private UISpriteAnimation m_AniLottery;
	private UILabel m_LabLotteryNum, m_LabLotteryRemain;
	// PK
	private UIButton m_BtnPK;
	private GameObject m_goInvitePK, m_goSearchingPK;
	// 其他按鈕
	private UIButton m_BtnUse;
	private GameObject m_goRedHint, m_goOrganRedHint;
	private UISprite m_SprAuto;
	private bool m_bInFight = false;
	private bool m_bTrafficShowBeforeFight = false;

	public GameObject ShopHint;
	public GameObject TrafficStatusContainer;
	public CUI_ChatMsgForm ChatMsgForm { get; private set; }
	#endregion

	#region 初始化
	public override void OnCreateDo()
	{
		// The main form does not come to the top when touched, so forms opened over it stay above.
		mbShowOnTopOnTouch = false;

		m_LabName = FindShowComp<UILabel>("Label_Name");
		m_LabLv = FindShowComp<UILabel>("Label_Lv");
		m_LabHp = FindShowComp<UILabel>("Label_Hp");
		m_LabSp = FindShowComp<UILabel>("Label_Sp");
		m_LabGold = FindShowComp<UILabel>("Label_Gold");
		m_LabPoint = FindShowComp<UILabel>("Label_Point");
		m_BarHp = FindShowComp<UISprite>("Bar_Hp");
		m_BarSp = FindShowComp<UISprite>("Bar_Sp");
		m_BarExp = FindShowComp<UISprite>("Bar_Exp");

		m_goFNpc = FindShowObj("FNpcStatus");
		m_LabFNpcName = FindShowComp<UILabel>("Label_FNpcName");
		m_BarFNpcHp = FindShowComp<UISprite>("Bar_FNpcHp");
		m_BarFNpcSp = FindShowComp<UISprite>("Bar_FNpcSp");

		m_goPowerList = FindShowObj("PowerList");
		m_LabPowerList = FindShowComp<UILabel>("Label_PowerList");
		m_BtnPowerList = FindShowComp<UIButton>("Btn_PowerList");
		// Starts hidden, so the RefreshPowerUpListBtn call below shows the button only when
		// entries exist.
		g_Func.SetGOActive(m_goPowerList, false);

		m_goPopInfo = FindShowObj("PopItemInfo");
		m_LabPopName = FindShowComp<UILabel>("Label_PopName");
		m_LabPopInfo = FindShowComp<UILabel>("Label_PopInfo");
		m_goPopMake = FindShowObj("PopMakeInfo");
		m_LabPopMake = FindShowComp<UILabel>("Label_PopMake");
		g_Func.SetGOActive(m_goPopInfo, false);
		g_Func.SetGOActive(m_goPopMake, false);

		m_goLotteryBtn = FindShowObj("Btn_Lottery");
		m_SprLottery = FindShowComp<UISprite>("Btn_Lottery");
		m_AniLottery = FindShowComp<UISpriteAnimation>("Btn_Lottery");
		m_goLotteryRedHint = FindShowObj("LotteryRedHint");
		m_LabLotteryNum = FindShowComp<UILabel>("Label_LotteryNum");
		m_LabLotteryRemain = FindShowComp<UILabel>("Label_LotteryRemain");

		m_BtnPK = FindShowComp<UIButton>("Btn_PK");
		m_goInvitePK = FindShowObj("InvitePK");
		m_goSearchingPK = FindShowObj("SearchingPK");
		m_BtnUse = FindShowComp<UIButton>("Btn_Use");
		m_goRedHint = FindShowObj("RedHint");
		m_goOrganRedHint = FindShowObj("OrganRedHint");
		m_SprAuto = FindShowComp<UISprite>("Spr_Auto");
		ShopHint = FindShowObj("ShopHint");
		TrafficStatusContainer = FindShowObj("TrafficStatus");

		GameObject goChat = FindShowObj("ChatMsg");
		// ChatMsgForm stays null when no "ChatMsg" object exists. Otherwise a missing component is
		// added so the property is always set.
		if (goChat != null)
		{
			ChatMsgForm = goChat.GetComponent<CUI_ChatMsgForm>();
			if (ChatMsgForm == null)
				ChatMsgForm = goChat.AddComponent<CUI_ChatMsgForm>();
		}

		// 功能按鈕 : 開啟各視窗
		LinkBtn("Btn_Item", "OnClickItem");
		LinkBtn("Btn_Skill", "OnClickSkill");
		LinkBtn("Btn_Team", "OnClickTeam");
		LinkBtn("Btn_Friend", "OnClickFriend");
		g_Func.UIBtnAddClickMethod(m_oShow, "Btn_PlayerList", UIHandle.UI_PlayerListForm, "TriggerAppear", true);
		LinkBtn("Btn_Guild", "OnClickGuild");
		LinkBtn("Btn_Task", "OnClickTask");
		LinkBtn("Btn_Shop", "OnClickShop");
		LinkBtn("Btn_System", "OnClickSystem");
		LinkBtn("Btn_Activity", "OnClickActivity");
		LinkBtn("Btn_Action", "OnClickAction");
		LinkBtn("Btn_PowerList", "OnClickPowerList");
		LinkBtn("Btn_Lottery", "OnClickLottery");
		LinkBtn("Btn_PK", "OnClickPK");
		LinkBtn("Btn_PopClose", "PopInfoClose");
		LinkBtn("Btn_Use", "OnClickUse");
		LinkBtn("Btn_HotKey", "OnClickHotKey");
		g_Func.UIBtnAddClickMethod(m_oShow, "Btn_ADtoShop", UIHandle.UI_ADToShopForm, "TriggerAppear", true);
		g_Func.UIBtnAddClickMethod(m_oShow, "Btn_Gold", UIHandle.UI_GoldForm, "TriggerAppear", true);
		g_Func.UIBtnAddClickMethod(m_oShow, "Btn_MiniMap", UIHandle.UI_MiniMapForm, "TriggerAppear", true);
		// 觀戰、參戰、PK : 先選模式再點玩家
		g_Func.UIBtnAddClickMethod(m_oShow, "Btn_Watch", WL.GameManager.JoinFightMnager, "SetGuest", true);
		g_Func.UIBtnAddClickMethod(m_oShow, "Btn_JoinFight", WL.GameManager.JoinFightMnager, "SetJoin", true);
		g_Func.UIBtnAddClickMethod(m_oShow, "Btn_MapPK", WL.GameManager.JoinFightMnager, "SetPK", true);

		// Runs after every field is found, since the refreshes read them.
		RefreshPowerUpListBtn();
		RefreshAllPlayerInfo();
	}

	public override void OnShowStateChange()
	{
		// Only becoming visible triggers a refresh; hiding does nothing.
		if (!Visible)
			return;
		RefreshAllPlayerInfo();
		// 快捷列在主畫面中
		UIHandle.UI_HotKeyForm.Appear();
	}

	/// <summary>
	/// 換場景後 : 遊戲場景顯示主畫面, 戰鬥中保留 (視窗根跨過戰鬥場景), 其他場景(登入)隱藏
	/// </summary>
	void OnLevelWasLoaded(int iLevel)
	{
		if (WL.GameManager == null)
			return;
		// Only the game scene with a player shows the form. A fight scene keeps its current
		// visibility, and other scenes hide it.
		if (WL.GameManager.CurrGameStatus.SceneStatus == E_GameScene.GameScene && WL.InGamePlayer != null)
			Appear();
		else if (WL.GameManager.CurrGameStatus.SceneStatus != E_GameScene.Fight)
			Disappear();
	}
	#endregion

	#region 角色狀態
	public void RefreshAllPlayerInfo()
	{
		Cplayer cPlayer = WL.InGamePlayer;
		if (m_oShow == null || cPlayer == null)
			return;
		g_Func.SetLabelShow(m_LabName, cPlayer.Name);
		g_Func.SetLabelShow(m_LabLv, cPlayer.Lv.ToString());
		SetShowGold(cPlayer.Gold);
		RefreshPoint();
		RefreshHpBar();
		RefreshSpBar();
		RefreshExpBar();
		RefreshFNPC();
	}

	public void RefreshHpBar()
	{
		Cplayer cPlayer = WL.InGamePlayer;
		if (m_oShow == null || cPlayer == null)
			return;
		SetBar(m_BarHp, cPlayer.Hp, cPlayer.MaxHp);
		g_Func.SetLabelShow(m_LabHp, cPlayer.Hp + "/" + cPlayer.MaxHp);
	}

	public void RefreshSpBar()
	{
		Cplayer cPlayer = WL.InGamePlayer;
		if (m_oShow == null || cPlayer == null)
			return;
		SetBar(m_BarSp, cPlayer.Sp, cPlayer.MaxSp);
		g_Func.SetLabelShow(m_LabSp, cPlayer.Sp + "/" + cPlayer.MaxSp);
	}

	public void RefreshExpBar()
	{
		Cplayer cPlayer = WL.InGamePlayer;
		// Guarded by the bar itself, not m_oShow, so the exp bar updates whenever it was found.
		if (m_BarExp == null || cPlayer == null)
			return;
		m_BarExp.fillAmount = gGameRuleFunc.GetExpBarPercent(cPlayer.Exp, cPlayer.Lv, cPlayer.Degree);
	}

	/// <summary>
	/// 出戰寵物的狀態
	/// </summary>
	public void RefreshFNPC()
	{
		Cplayer cPlayer = WL.InGamePlayer;
		if (m_oShow == null || cPlayer == null)
			return;
		CFollowNpc cNpc = cPlayer.GoFightNpc;
		// Visibility is set before the null return so the pet panel hides when no pet is out.
		g_Func.SetGOActive(m_goFNpc, cNpc != null);
		if (cNpc == null)
			return;
		g_Func.SetLabelShow(m_LabFNpcName, cNpc.Name);
		SetBar(m_BarFNpcHp, cNpc.HP, cNpc.MaxHp);
		SetBar(m_BarFNpcSp, cNpc.SP, cNpc.MaxSp);
	}

	private void SetBar(UISprite cBar, int iNow, int iMax)
	{
		if (cBar != null)
			cBar.fillAmount = (iMax > 0) ? (float)iNow / iMax : 0f;
	}

	public void SetShowGold(int iGold)
	{
		g_Func.SetLabelShow(m_LabGold, iGold.ToString());
	}

	/// <summary>
	/// 綠鑽點數
	/// </summary>
	public void RefreshPoint()
	{
		if (WL.GameManager != null && WL.GameManager.ShoppingManager != null)
			g_Func.SetLabelShow(m_LabPoint, WL.GameManager.ShoppingManager.SavePoint.ToString());
	}

	/// <summary>
	/// 商城同步後更新點數並關閉提示
	/// </summary>
	public void AfterSyncShopForm()
	{
		RefreshPoint();
		g_Func.SetGOActive(ShopHint, false);
	}
	#endregion

	#region 增益列表
	public bool IsShowPowerList
	{
		// activeSelf reports the panel's own flag, even if a parent is hidden.
		get { return m_goPowerList != null && m_goPowerList.activeSelf; }
	}

	public void AddPowerUpList(E_PowerType ePower, string strMsg)
	{
		if (ePower == E_PowerType.None)
			return;
		// A null or empty message removes that power type; a new message for the same type
		// replaces the old one.
		if (string.IsNullOrEmpty(strMsg))
			m_tPowerList.Remove(ePower);
		else
			m_tPowerList[ePower] = strMsg;
		if (m_LabPowerList != null)
			m_LabPowerList.text = string.Join("\n", new List<string>(m_tPowerList.Values).ToArray());
		RefreshPowerUpListBtn();
	}

	/// <summary>
	/// 有增益時才顯示增益按鈕
	/// </summary>
	public void RefreshPowerUpListBtn()
	{
		if (m_BtnPowerList != null)
			g_Func.SetGOActive(m_BtnPowerList, m_tPowerList.Count > 0 || IsShowPowerList);
	}

	private void OnClickPowerList()
	{
		g_Func.SetGOActive(m_goPowerList, !IsShowPowerList);
		// The button's visibility depends on IsShowPowerList, so it is refreshed after the toggle.
		RefreshPowerUpListBtn();
	}
	#endregion

	#region 物品資訊
	public void ShowPopItemInfo(bool bShow, CTCY_EquipImage cImg = null, E_PopInfoShowkind eKind = E_PopInfoShowkind.None, bool bLeft = false)
	{
		if (m_goPopInfo == null)
			return;
		// ID 0 is treated as an empty slot and closes the popup.
		if (!bShow || cImg == null || cImg.ID == 0)
		{
			PopInfoClose();
			return;
		}
		m_cPopImg = cImg;
		m_ePopKind = eKind;
		g_Func.SetLabelShow(m_LabPopName, DataMgrs.ItemData.GetName(cImg.ID));
		g_Func.SetLabelShow(m_LabPopInfo, (cImg.number > 1) ? "數量 " + cImg.number : string.Empty);
		Vector3 vPos = m_goPopInfo.transform.localPosition;
		// Using the absolute x lets repeated calls pick a side without flipping back. For example,
		// x 200 becomes -200 when bLeft is set and 200 otherwise.
		m_goPopInfo.transform.localPosition = new Vector3(bLeft ? -Mathf.Abs(vPos.x) : Mathf.Abs(vPos.x), vPos.y, vPos.z);
		g_Func.SetGOActive(m_goPopInfo, true);
	}

	public void PopInfoClose()
	{
		// Clearing the image stops ClosePopInfoIfToggle from matching. m_ePopKind keeps its last
		// value.
		m_cPopImg = null;
		g_Func.SetGOActive(m_goPopInfo, false);
	}

	/// <summary>
	/// 格子取消選取時, 若正顯示該格的資訊就關閉
	/// </summary>
	public void ClosePopInfoIfToggle(UIToggle cTog)
	{
		if (m_cPopImg != null && m_cPopImg.GroupedToggle == cTog)
			PopInfoClose();
	}

	public void ShowPopMakeThingInfo(bool bShow, ushort wItemId, Vector3 vPos)
	{
		if (m_goPopMake == null)
			return;
		// The popup hides for a false bShow or item 0; position and name are set only when shown.
		g_Func.SetGOActive(m_goPopMake, bShow && wItemId != 0);
		if (!bShow || wItemId == 0)
			return;
		m_goPopMake.transform.localPosition = vPos;
		g_Func.SetLabelShow(m_LabPopMake, DataMgrs.ItemData.GetName(wItemId));
	}
	#endregion

	#region 抽獎
	public void SetLotteryBtnActive(bool bActive)
	{
		g_Func.SetGOActive(m_goLotteryBtn, bActive);
	}

	public void SetLightLotteryBtnPic()
	{
		g_Func.SetspriteName(m_SprLottery, "Btn_Lottery_Light");
	}

	public void SetDarkLotteryBtnPic()
	{
		g_Func.SetspriteName(m_SprLottery, "Btn_Lottery_Dark");
	}

	/// <summary>
	/// 抽獎按鈕動畫播放次數
	/// </summary>
	public void SetLotteryBtnAnimPlayTimes(int iTimes)
	{
		if (m_AniLottery == null)
			return;
		// Loops for any count above 1; otherwise the animation plays once.
		m_AniLottery.loop = (iTimes > 1);
		m_AniLottery.ResetToBeginning();
		m_AniLottery.Play();
	}

	public void SetLotteryBtnRedHint(bool bShow, byte byNum)
	{
		g_Func.SetGOActive(m_goLotteryRedHint, bShow);
		// The number clears when the hint hides.
		g_Func.SetLabelShow(m_LabLotteryNum, bShow ? byNum.ToString() : string.Empty);
	}

	public void SetLotteryRemainInfo(string strInfo)
	{
		g_Func.SetLabelShow(m_LabLotteryRemain, strInfo);
	}

	private void OnClickLottery()
	{
		UIHandle.LotteryForm.TriggerAppear();
	}
	#endregion

	#region PK
	public void SetPKBtnStatus(UIButtonColor.State eState)
	{
		if (m_BtnPK != null)
			m_BtnPK.state = eState;
	}

	public void SetInvitePKObjActive(bool bActive)
	{
		g_Func.SetGOActive(m_goInvitePK, bActive);
	}

	public void SetSearchingPKTargetObjActive(bool bActive)
	{
		g_Func.SetGOActive(m_goSearchingPK, bActive);
	}

	private void OnClickPK()
	{
		UIHandle.UI_PkForm.TriggerAppear();
	}
	#endregion

	#region 其他狀態
	/// <summary>
	/// 使用鈕在戰鬥中換成回復圖示
	/// </summary>
	public void ChangeUseBtnSprToRecover(bool bRecover)
	{
		if (m_BtnUse != null)
			m_BtnUse.normalSprite = bRecover ? "Btn_Recover" : "Btn_Use";
	}

	public void InFight(bool bFight)
	{
		// Visibility is captured only on entering a fight. Repeated calls while fighting do not
		// overwrite it with the hidden state. For example, visible before the fight means hidden
		// during it and shown again after.
		if (!m_bInFight)
			m_bTrafficShowBeforeFight = TrafficStatusContainer != null && TrafficStatusContainer.activeSelf;
		m_bInFight = bFight;
		g_Func.SetGOActive(TrafficStatusContainer, !bFight && m_bTrafficShowBeforeFight);
		// The auto icon depends on m_bInFight, so it refreshes after the update.
		OnAutoSpriteStateChange();
	}

	public void SetRedHintShow(bool bShow)
	{
		g_Func.SetGOActive(m_goRedHint, bShow);
	}

	/// <summary>
	/// 組織有人申請加入時的提示
	/// </summary>
	public void SetOrganSocialRedHint(bool bShow, int iNum)
	{
		g_Func.SetGOActive(m_goOrganRedHint, bShow);
		// The label is looked up on every call rather than cached.
		g_Func.SetLabelShow(FindShowComp<UILabel>("Label_OrganApplyNum"), bShow ? iNum.ToString() : string.Empty);
	}

	/// <summary>
	/// 自動戰鬥圖示 : 戰鬥中且開啟自動時顯示
	/// </summary>
	public void OnAutoSpriteStateChange()
	{
		g_Func.SetGOActive(m_SprAuto, m_bInFight && Flags.AutoPlay != null && Flags.AutoPlay.IsWorking);
	}
	#endregion

	#region 功能按鈕
	private void OnClickItem() { UIHandle.UI_ItemForm.TriggerAppear(); }
	private void OnClickSkill() { UIHandle.UI_SkillForm.TriggerAppear(); }
	private void OnClickTeam() { UIHandle.UI_GroupForm.TriggerAppear(); }
	private void OnClickFriend() { UIHandle.UI_FriendForm.TriggerAppear(); }
	// 沒有組織時開推薦組織
	private void OnClickGuild()
	{
		// A member count above 0 opens the guild form; otherwise the recommend form opens.
		if (WL.GameManager.OrganManager.GetMemberCount() > 0)
			UIHandle.UI_GuildForm.TriggerAppear();
		else
			UIHandle.UI_RecommendGuildForm.TriggerAppear();
	}
	private void OnClickTask() { UIHandle.UI_TaskViewForm.TriggerAppear(); }
	private void OnClickShop() { UIHandle.UI_ShopForm.TriggerAppear(); }
	private void OnClickSystem() { UIHandle.UI_SystemForm.TriggerAppear(); }
	private void OnClickActivity() { UIHandle.UI_ActivityForm.TriggerAppear(); }
	// 使用選定的物品 (身上的裝備則卸下)
	private void OnClickUse()
	{
		// Uses the kind from the last ShowPopItemInfo: an equipped item is taken off, anything
		// else is used.
		if (m_ePopKind == E_PopInfoShowkind.Equip)
			UIHandle.UI_ItemForm.TakeOffEquipment();
		else
			UIHandle.UI_ItemForm.UseItem();
	}
	// 選定的物品放到快捷列
	private void OnClickHotKey() { UIHandle.UI_ItemForm.SetItemHotKey(); }
	private void OnClickAction() { UIHandle.UI_EmotionActionForm.TriggerAppear(); }
	#endregion
}
