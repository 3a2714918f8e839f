/*
 * Window for the player's organisation that reads all its data from the organisation manager and
 * sends each button action back to it. Showing the window refreshes the name, declaration, wins
 * and the buttons allowed by the player's own authority. It then rebuilds the member rows, clears
 * the applicant rows and asks the manager to set the applicant info again. Rows are cloned from
 * two hidden templates, keyed by member index or applicant player id, and stacked 40 units apart.
 * Clicking a member row stores that player id, and the expel, deputy, chief and invite-right
 * buttons act on it after CheckSelect.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Type;
using Game.Utility;
using Game.Logic;

/// <summary>
/// 組織 : 組織名稱、規章、勝場、成員清單 (樣板 MemberItem) 與申請加入清單 (樣板 ApplyItem)
/// </summary>
public class CUI_GuildForm : CBaseForm
{
	private const float C_RowGap = 40f;

	private UILabel m_LabOrgName, m_LabDeclaration, m_LabOrgWinNum, m_LabMemberNum;
	private UIInput m_InputDeclaration;
	private GameObject m_goMemberItem, m_goApplyItem, m_goBtnInvite, m_goBtnDeclaration;
	// 成員列 (成員索引), 申請列 (玩家ID)
	private Dictionary<int, GameObject> m_tMemberRows = new Dictionary<int, GameObject>();
	private Dictionary<int, GameObject> m_tApplyRows = new Dictionary<int, GameObject>();
	// 選取的成員 (玩家ID)
	private int m_iSelectPID = 0;

	public override string MyObjName { get { return "Form_Guild"; } }

	private COrganManager FMgr { get { return WL.GameManager.OrganManager; } }

	public override void OnCreateDo()
	{
		// Clears rows from an earlier creation; the templates are hidden so only clones show.
		m_tMemberRows.Clear();
		m_tApplyRows.Clear();
		m_LabOrgName = FindShowComp<UILabel>("Label_OrgName");
		m_LabDeclaration = FindShowComp<UILabel>("Label_Declaration");
		m_LabOrgWinNum = FindShowComp<UILabel>("Label_OrgWinNum");
		m_LabMemberNum = FindShowComp<UILabel>("Label_MemberNum");
		m_InputDeclaration = FindShowComp<UIInput>("Input_Declaration");
		m_goMemberItem = FindShowObj("MemberItem");
		m_goApplyItem = FindShowObj("ApplyItem");
		m_goBtnInvite = FindShowObj("Btn_Invite");
		m_goBtnDeclaration = FindShowObj("Btn_Declaration");
		g_Func.SetGOActive(m_goMemberItem, false);
		g_Func.SetGOActive(m_goApplyItem, false);
		// Buttons are bound by method name, so renaming these methods breaks the links.
		LinkBtn("Btn_Close", "Disappear");
		LinkBtn("Btn_Declaration", "DoSendDeclaration");
		LinkBtn("Btn_Leave", "DoLeave");
		LinkBtn("Btn_Dismiss", "DoDismiss");
		LinkBtn("Btn_Expel", "DoExpel");
		LinkBtn("Btn_Deputy", "DoDeputy");
		LinkBtn("Btn_Chief", "DoChief");
		LinkBtn("Btn_RightInvite", "DoRightInvite");
	}

	public override void OnShowStateChange()
	{
		// Nothing is refreshed while the window is hidden.
		if (!Visible || FMgr == null)
			return;
		g_Func.SetLabelShow(m_LabOrgName, FMgr.Name);
		RefreshDeclaration();
		RefreshOrgTotalWinNum();
		RefreshPlayerAuthority();
		SyncAllMember();
		// Old applicant rows are removed before the manager is asked to set them again, so rows
		// are not kept from a stale list.
		DelAllApplyInfo();
		FMgr.SetAllApplyMemeberInfo();
	}

	#region 組織資訊
	public void RefreshDeclaration()
	{
		if (FMgr == null)
			return;
		g_Func.SetLabelShow(m_LabDeclaration, FMgr.Declaration);
		if (m_InputDeclaration != null)
			m_InputDeclaration.value = FMgr.Declaration ?? string.Empty;
	}

	public void RefreshOrgTotalWinNum()
	{
		if (FMgr != null)
			g_Func.SetLabelShow(m_LabOrgWinNum, FMgr.OrgTotalWin.ToString());
	}

	/// <summary>
	/// 依自己的權限顯示按鈕
	/// </summary>
	public void RefreshPlayerAuthority()
	{
		if (FMgr == null || WL.InGamePlayer == null)
			return;
		TTH_authority tAuth = FMgr.GetMemberAuthority(WL.InGamePlayer.ID);
		g_Func.SetGOActive(m_goBtnInvite, tAuth.InviteJoin);
		g_Func.SetGOActive(m_goBtnDeclaration, tAuth.organize);
	}

	private void DoSendDeclaration()
	{
		if (m_InputDeclaration != null)
			FMgr.SendDeclaration(m_InputDeclaration.value);
	}

	private void DoLeave()
	{
		FMgr.LeaveBand();
	}

	private void DoDismiss()
	{
		UIHandle.Se_TalkMsgFormPlus.showMsg(FMgr.DoDismissArmy, g_Func.Nothing, "確定要解散組織嗎?", true);
	}

	/// <summary>
	/// 換場景後重新整理
	/// </summary>
	public void ChangeSceneDo()
	{
		if (Visible)
			OnShowStateChange();
	}

	/// <summary>
	/// 登出時清掉所有列
	/// </summary>
	public void LogoutDo()
	{
		m_iSelectPID = 0;
		ClearRows(m_tMemberRows);
		ClearRows(m_tApplyRows);
		Disappear();
	}
	#endregion

	#region 對選取成員的操作
	private void SelectMember(int iPID)
	{
		m_iSelectPID = iPID;
		SyncAllMember();
	}

	private bool CheckSelect()
	{
		// A selection is accepted only if it is still a member (index 0 is not a member slot) and
		// is not the player.
		if (m_iSelectPID != 0 && FMgr.FindMemberIdx(m_iSelectPID) > 0 && m_iSelectPID != WL.InGamePlayer.ID)
			return true;
		UIHandle.AC_shortMsgForm.showMsg("請先選擇組員", 1.2f);
		return false;
	}

	private void DoExpel()
	{
		if (CheckSelect())
			FMgr.ExpelMember(m_iSelectPID);
	}

	// 副組織長 : 任用或免職
	private void DoDeputy()
	{
		if (!CheckSelect())
			return;
		// Acts as a toggle: a selected deputy is removed from the post, anyone else is made
		// deputy.
		if (FMgr.IsInGeneral(m_iSelectPID))
			FMgr.UnSetSubChief(m_iSelectPID);
		else
			FMgr.SetSubChief(m_iSelectPID);
	}

	private void DoChief()
	{
		if (CheckSelect())
			FMgr.SendAskDoChief(m_iSelectPID);
	}

	// 邀請加入的權限 : 開或關
	private void DoRightInvite()
	{
		// Sends 0 when the member can already invite and 1 when not, so each click flips the
		// right.
		if (CheckSelect())
			FMgr.SendAuthority(m_iSelectPID, E_Authority.InviteJoin, (byte)(FMgr.GetMemberAuthority(m_iSelectPID).InviteJoin ? 0 : 1));
	}
	#endregion

	#region 成員
	public void SyncAllMember()
	{
		if (m_oShow == null || FMgr == null)
			return;
		// Every row is destroyed and rebuilt, so positions come from the rebuild order.
		ClearRows(m_tMemberRows);
		// Member slots start at 1 and are capped by both the member count and the list length;
		// empty slots (ID 0) get no row.
		for (int i = 1; i <= FMgr.Se_MemberNum && i < FMgr.Se_ArmyMemberList.Length; i++)
		{
			if (FMgr.Se_ArmyMemberList[i].ID > 0)
				SetOneMember(i, false);
		}
		g_Func.SetLabelShow(m_LabMemberNum, FMgr.GetMemberCount().ToString());
	}

	/// <summary>
	/// 一位成員的名稱、等級、貢獻、勝場與上線狀態
	/// </summary>
	public void SetOneMember(int iIdx, bool bSelect)
	{
		if (FMgr == null || iIdx <= 0 || iIdx >= FMgr.Se_ArmyMemberList.Length)
			return;
		GameObject goRow = GetRow(m_tMemberRows, m_goMemberItem, iIdx);
		if (goRow == null)
			return;
		TSe_ArmyMember tMember = FMgr.Se_ArmyMemberList[iIdx];
		g_Func.SetLabelShow(g_Func.GetChildComponent<UILabel>(goRow, "Label_Name"), tMember.Name);
		g_Func.SetLabelShow(g_Func.GetChildComponent<UILabel>(goRow, "Label_Lv"), tMember.Lv.ToString());
		g_Func.SetLabelShow(g_Func.GetChildComponent<UILabel>(goRow, "Label_Donate"), tMember.DonateValue.ToString());
		g_Func.SetLabelShow(g_Func.GetChildComponent<UILabel>(goRow, "Label_WinNum"), WL.GameManager.PkManager.GetTotalWinNum(tMember.ID).ToString());
		g_Func.SetLabelShow(g_Func.GetChildComponent<UILabel>(goRow, "Label_State"), (tMember.OnState_Kind == (byte)E_OnState.E_Online) ? "上線" : "離線");
		g_Func.SetGOActive(g_Func.FindObjChild(goRow, "Select"), bSelect || tMember.ID == m_iSelectPID);
		// The id is copied to a local so the click handler keeps this member.
		int iPID = tMember.ID;
		UIButton cBtn = goRow.GetComponent<UIButton>();
		// Set replaces any earlier handler, so repeated refreshes do not stack clicks.
		if (cBtn != null)
			EventDelegate.Set(cBtn.onClick, () => SelectMember(iPID));
	}

	public void DelMember(int iPID)
	{
		SyncAllMember();
	}

	/// <summary>
	/// 成員列依索引重新排列
	/// </summary>
	public void ResetMemberInfoPos()
	{
		int iRow = 0;
		List<int> tKeys = new List<int>(m_tMemberRows.Keys);
		// Keys are sorted so rows follow member index order; iRow only counts rows that still
		// exist.
		tKeys.Sort();
		for (int i = 0; i < tKeys.Count; i++)
		{
			GameObject goRow = m_tMemberRows[tKeys[i]];
			if (goRow != null && m_goMemberItem != null)
				goRow.transform.localPosition = m_goMemberItem.transform.localPosition + new Vector3(0f, -C_RowGap * iRow++, 0f);
		}
	}

	/// <summary>
	/// 某成員的 PK 勝場改變
	/// </summary>
	public void RefreshTotalWinNum(int iPID)
	{
		if (FMgr == null)
			return;
		int iIdx = FMgr.FindMemberIdx(iPID);
		// Only members that already have a row are redrawn.
		if (iIdx > 0 && m_tMemberRows.ContainsKey(iIdx))
			SetOneMember(iIdx, false);
	}
	#endregion

	#region 申請加入
	public void AddApplyInfo(TNJ_ApplyJoinOrgInfo tInfo)
	{
		// Keyed by player id, so the same applicant sent twice updates one row.
		GameObject goRow = GetRow(m_tApplyRows, m_goApplyItem, tInfo.ID);
		if (goRow == null)
			return;
		g_Func.SetLabelShow(g_Func.GetChildComponent<UILabel>(goRow, "Label_Name"), tInfo.Name);
		g_Func.SetLabelShow(g_Func.GetChildComponent<UILabel>(goRow, "Label_Lv"), tInfo.Lv.ToString());
		int iPID = tInfo.ID;
		UIButton cAgree = g_Func.GetChildComponent<UIButton>(goRow, "Btn_Agree");
		UIButton cRefuse = g_Func.GetChildComponent<UIButton>(goRow, "Btn_Refuse");
		if (cAgree != null)
			EventDelegate.Set(cAgree.onClick, () => FMgr.SendAgreeApplyJoinOrg(iPID, true));
		if (cRefuse != null)
			EventDelegate.Set(cRefuse.onClick, () => FMgr.SendAgreeApplyJoinOrg(iPID, false));
	}

	public void DelApplyInfo(int iPID)
	{
		GameObject goRow;
		if (m_tApplyRows.TryGetValue(iPID, out goRow))
		{
			// Removes the row, then restacks the remaining ones from the template position.
			g_Func.DestroyAndGC(goRow, false);
			m_tApplyRows.Remove(iPID);
			int iRow = 0;
			foreach (GameObject goApply in m_tApplyRows.Values)
				if (goApply != null && m_goApplyItem != null)
					goApply.transform.localPosition = m_goApplyItem.transform.localPosition + new Vector3(0f, -C_RowGap * iRow++, 0f);
		}
	}

	public void DelAllApplyInfo()
	{
		ClearRows(m_tApplyRows);
	}
	#endregion

	private GameObject GetRow(Dictionary<int, GameObject> tRows, GameObject goTemplate, int iKey)
	{
		if (m_oShow == null || goTemplate == null)
			return null;
		GameObject goRow;
		// A missing or destroyed row is recreated from the template under the template's parent.
		if (!tRows.TryGetValue(iKey, out goRow) || goRow == null)
		{
			goRow = NGUITools.AddChild(goTemplate.transform.parent.gameObject, goTemplate);
			goRow.name = goTemplate.name + "_" + iKey;
			// New rows go below the existing ones: with two rows already present, the next sits 80
			// units under the template.
			goRow.transform.localPosition = goTemplate.transform.localPosition + new Vector3(0f, -C_RowGap * tRows.Count, 0f);
			g_Func.SetGOActive(goRow, true);
			tRows[iKey] = goRow;
		}
		return goRow;
	}

	private void ClearRows(Dictionary<int, GameObject> tRows)
	{
		// Destroys the row objects as well as emptying the dictionary.
		foreach (GameObject goRow in tRows.Values)
			g_Func.DestroyAndGC(goRow, false);
		tRows.Clear();
	}
}
