/*
 * Drives the world PK window: joining and leaving the match queue, energy, three treasure slots,
 * today's top ten and a hundred-rank list. OnCreateDo caches the widgets once and binds buttons,
 * toggles and treasure slots to CPkManager calls. Each time the window becomes visible,
 * OnShowStateChange asks the manager for ranks, win count and queue state and redraws labels and
 * slots from the values it already holds. Rank rows are clones of two hidden template objects,
 * kept in lists, destroyed before each refill and stacked below their template. Opened reward
 * kinds pile up in a list until they are shown, and are then cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Type;
using Game.Data;
using Game.Logic;
using Game.Utility;

/// <summary>
/// 世界 PK : 報名配對、活力、寶箱獎勵、今日前十名與百名排行
/// </summary>
public class CUI_PkForm : CBaseForm
{
	// UIHandle 的 視窗.Instance : 即視窗本身
	public CUI_PkForm Instance { get { return this; } }
	private const int C_RewardNum = 3;
	private const int C_Rank10Num = 10;
	/// <summary>
	/// Vertical spacing of rank rows: row i sits 40 * i below its template, so row 3 is at -120.
	/// </summary>
	private const float C_RowGap = 40f;

	#region 成員物件
	private GameObject m_goBtnJoin, m_goBtnQuit, m_goMatching, m_goLoading, m_goLostLink, m_goEnergyShortage, m_goRegainEnergy;
	private GameObject m_goNoTreasureSpace, m_goNoTreasureSpace2, m_goResetTreasure, m_goRewardLight, m_goRank10UI, m_goTop10Info;
	private GameObject m_goBtnPre4, m_goBtnNext4, m_goRank10Item, m_goTop100Item;
	private UILabel m_LabMyRank, m_LabMyWinNum, m_LabEnergy, m_LabEnergyTime, m_LabResetTime, m_LabPageNum, m_LabReward;
	private UIToggle m_TogOffLineOn, m_TogOffLineOff;
	/// <summary>
	/// Sized C_RewardNum + 1 so slots are indexed 1..3, the same numbering used for FMgr.PkRewards
	/// and FMgr.TreasuresKind; index 0 is never filled.
	/// </summary>
	private UISprite[] m_arySprReward = new UISprite[C_RewardNum + 1];
	private List<GameObject> m_tRank10Rows = new List<GameObject>();
	private List<GameObject> m_tTop100Rows = new List<GameObject>();
	#endregion

	// 今日前十名
	private List<T_OnePkRankStr> m_tRank10List = new List<T_OnePkRankStr>();
	// 這次開寶箱得到的獎勵 (物品種類)
	private List<ushort> m_tGetRewardList = new List<ushort>();

	public override string MyObjName { get { return "Form_Pk"; } }

	/// <summary>
	/// Read from WL.GameManager on every use rather than cached, so it can be null here.
	/// </summary>
	private CPkManager FMgr { get { return WL.GameManager.PkManager; } }

	#region 初始化
	public override void OnCreateDo()
	{
		// Start from empty row lists; the rows themselves are created later by SetRow.
		m_tRank10Rows.Clear();
		m_tTop100Rows.Clear();
		m_goBtnJoin = FindShowObj("Btn_Join");
		m_goBtnQuit = FindShowObj("Btn_Quit");
		m_goMatching = FindShowObj("Matching");
		m_goLoading = FindShowObj("Loading");
		m_goLostLink = FindShowObj("LostLinkUI");
		m_goEnergyShortage = FindShowObj("EnergyShortageUI");
		m_goRegainEnergy = FindShowObj("RegainEnergyUI");
		m_goNoTreasureSpace = FindShowObj("NoTreasureSpaceUI");
		m_goNoTreasureSpace2 = FindShowObj("NoTreasureSpaceUI_II");
		m_goResetTreasure = FindShowObj("ResetTreasureUI");
		m_goRewardLight = FindShowObj("RewardLight");
		m_goRank10UI = FindShowObj("Rank10UI");
		m_goTop10Info = FindShowObj("Top10Info");
		m_goBtnPre4 = FindShowObj("Btn_Pre4");
		m_goBtnNext4 = FindShowObj("Btn_Next4");
		m_goRank10Item = FindShowObj("Rank10Item");
		m_goTop100Item = FindShowObj("Top100Item");
		m_LabMyRank = FindShowComp<UILabel>("Label_MyRank");
		m_LabMyWinNum = FindShowComp<UILabel>("Label_MyWinNum");
		m_LabEnergy = FindShowComp<UILabel>("Label_Energy");
		m_LabEnergyTime = FindShowComp<UILabel>("Label_EnergyTime");
		m_LabResetTime = FindShowComp<UILabel>("Label_ResetTime");
		m_LabPageNum = FindShowComp<UILabel>("Label_PageNum");
		m_LabReward = FindShowComp<UILabel>("Label_Reward");
		m_TogOffLineOn = FindShowComp<UIToggle>("Tog_OffLineOn");
		m_TogOffLineOff = FindShowComp<UIToggle>("Tog_OffLineOff");
		// 離線對戰的開與關 : 同群組的兩個開關, 由 CPkManager 的開關事件送出
		if (m_TogOffLineOn != null && m_TogOffLineOff != null)
		{
			// Bound only when both toggles exist, so a layout with one of them gets no toggle
			// handling at all.
			EventDelegate.Set(m_TogOffLineOn.onChange, FMgr.ToggleOffineFightOn);
			EventDelegate.Set(m_TogOffLineOff.onChange, FMgr.ToggleOffLineFightOff);
		}
		for (int i = 1; i <= C_RewardNum; i++)
		{
			m_arySprReward[i] = FindShowComp<UISprite>("Spr_Reward" + i);
			// 點寶箱 : 領取或重置該格
			byte byIdx = (byte)i;
			UIButton cBtn = FindShowComp<UIButton>("Spr_Reward" + i);
			if (cBtn != null)
				EventDelegate.Set(cBtn.onClick, () => FMgr.SendGetDailyRewardOrResetTreasure(byIdx));
		}
		// The templates stay hidden; SetRow clones them and turns each clone on.
		g_Func.SetGOActive(m_goRank10Item, false);
		g_Func.SetGOActive(m_goTop100Item, false);

		LinkBtn("Btn_Close", "Disappear");
		LinkBtn("Btn_Join", "DoJoin");
		LinkBtn("Btn_Quit", "DoQuit");
		LinkBtn("Btn_GetReward", "DoGetReward");
		LinkBtn("Btn_RegainEnergy", "DoRegainEnergy");
		LinkBtn("Btn_Rank10", "DoRank10");
		LinkBtn("Btn_NearBy", "DoNearBy");
		LinkBtn("Btn_Pre4", "DoPre4");
		LinkBtn("Btn_Next4", "DoNext4");
		// Starts with every popup closed and no pending rewards.
		DoReset();
	}

	public override void OnShowStateChange()
	{
		// Hiding the window does nothing; refreshing happens only on becoming visible.
		if (!Visible || FMgr == null)
			return;
		// 開啟時向伺服器要排行、我的勝場與配對中的玩家
		FMgr.RequireTop10RankPlayersInfos();
		FMgr.RequireWinNum();
		FMgr.RequireQueueInfo();
		FreshFormInfo();
		SwitchMatchState(FMgr.IsInPkQueue);
		SetEnergyShow();
		SetLab_GtEnergyTime();
		SetTreasureResetTimeLabel();
		RefreshOffLineFlag();
		// Slot i shows the closed chest when FMgr.PkRewards[i] is 0, else the sprite of its
		// treasure kind.
		for (int i = 1; i <= C_RewardNum; i++)
			SetRewardSprShow(i, FMgr.PkRewards[i], FMgr.TreasuresKind[i]);
	}

	public bool GetVisible()
	{
		return Visible;
	}

	/// <summary>
	/// 關掉所有提示介面
	/// </summary>
	public void DoReset()
	{
		g_Func.SetGOActive(m_goLoading, false);
		g_Func.SetGOActive(m_goLostLink, false);
		g_Func.SetGOActive(m_goEnergyShortage, false);
		g_Func.SetGOActive(m_goRegainEnergy, false);
		g_Func.SetGOActive(m_goNoTreasureSpace, false);
		g_Func.SetGOActive(m_goNoTreasureSpace2, false);
		g_Func.SetGOActive(m_goResetTreasure, false);
		g_Func.SetGOActive(m_goRewardLight, false);
		g_Func.SetGOActive(m_goRank10UI, false);
		m_tGetRewardList.Clear();
	}

	/// <summary>
	/// After a scene change, popups are closed and, if the window is open, the whole refresh runs
	/// again.
	/// </summary>
	public void ChangeSceneDo()
	{
		DoReset();
		if (Visible)
			OnShowStateChange();
	}
	#endregion

	#region 配對與資訊
	/// <summary>
	/// 配對中 : 顯示取消鈕與配對中提示
	/// </summary>
	public void SwitchMatchState(bool bMatching)
	{
		g_Func.SetGOActive(m_goBtnJoin, !bMatching);
		g_Func.SetGOActive(m_goBtnQuit, bMatching);
		g_Func.SetGOActive(m_goMatching, bMatching);
	}

	public void FreshFormInfo()
	{
		ShowMyRank();
		if (WL.InGamePlayer != null)
			g_Func.SetLabelShow(m_LabMyWinNum, WL.InGamePlayer.PKWinNum_Total.ToString());
	}

	public void ShowMyRank()
	{
		Cplayer cPlayer = WL.InGamePlayer;
		if (cPlayer != null)
			g_Func.SetLabelShow(m_LabMyRank, (cPlayer.PkRankTotal > 0) ? cPlayer.PkRankTotal.ToString() : "未上榜");
	}

	public void ShowLoading(bool bShow)
	{
		g_Func.SetGOActive(m_goLoading, bShow);
	}

	public void ShowLostLinkUI()
	{
		g_Func.SetGOActive(m_goLostLink, true);
		UIHandle.AC_shortMsgForm.showMsg("與PK伺服器的連線中斷", 2f);
	}

	/// <summary>
	/// 離線對戰 : 1 開, 2 關
	/// </summary>
	public void RefreshOffLineFlag()
	{
		if (m_TogOffLineOn == null || m_TogOffLineOff == null || FMgr == null)
			return;
		// Flag 1 turns on the "on" toggle and 2 the "off" toggle; any other value leaves both off.
		m_TogOffLineOn.value = FMgr.OfflineFightFlag == 1;
		m_TogOffLineOff.value = FMgr.OfflineFightFlag == 2;
	}

	private void DoJoin() { FMgr.JoinPkSequence(); }
	private void DoQuit() { FMgr.QuitPkSequence(); }
	private void DoNearBy() { FMgr.ShowMeAndNearbyRank(); }
	private void DoPre4() { FMgr.ShowPre4Top100PlayerInfo(); }
	private void DoNext4() { FMgr.ShowNext4Top100PlayerInfo(); }
	private void DoGetReward() { FMgr.SendGetRewardorResetTreasureSpace(); }
	private void DoRegainEnergy() { FMgr.SendGreenDimondRegainEnergy(); }
	private void DoRank10() { FMgr.RequireGetReward_Pk_10RankToday(); }
	#endregion

	#region 活力
	public void SetEnergyShow()
	{
		if (WL.InGamePlayer != null)
			g_Func.SetLabelShow(m_LabEnergy, WL.InGamePlayer.Energy.ToString());
	}

	public void SetLab_GtEnergyTime()
	{
		if (WL.InGamePlayer != null)
			g_Func.SetLabelShow(m_LabEnergyTime, WL.InGamePlayer.MinutesTilEnergyRegain + "分");
	}

	public void ShowEnergyShortageUI()
	{
		g_Func.SetGOActive(m_goEnergyShortage, true);
		g_Func.SetGOActive(m_goRegainEnergy, true);
	}

	public void CloseRegainEnergyUI()
	{
		g_Func.SetGOActive(m_goRegainEnergy, false);
		g_Func.SetGOActive(m_goEnergyShortage, false);
	}
	#endregion

	#region 寶箱
	/// <summary>
	/// 寶箱格子的狀態 (0 未開)
	/// </summary>
	public void SetRewardSprShow(int iPos, byte byReward, ushort wTreasureKind)
	{
		if (iPos <= 0 || iPos > C_RewardNum || m_arySprReward[iPos] == null)
			return;
		// With reward 1 and kind 205 the sprite is "Treasure_205"; with reward 0 the kind is
		// ignored.
		m_arySprReward[iPos].spriteName = (byReward == 0) ? "Treasure_Close" : "Treasure_" + wTreasureKind;
	}

	public void SetTreasureResetTimeLabel()
	{
		if (FMgr != null)
			g_Func.SetLabelShow(m_LabResetTime, FMgr.m_ResetRewardTimestr);
	}

	public void ShowNoTreasureSpaceUI(bool bShow)
	{
		g_Func.SetGOActive(m_goNoTreasureSpace, bShow);
	}

	public void ShowNoTreasureSpaceUI_II()
	{
		g_Func.SetGOActive(m_goNoTreasureSpace2, true);
		if (FMgr != null)
			g_Func.SetLabelShow(m_LabResetTime, FMgr.m_NewResetRewardTimestr2);
	}

	public void OpenResetTreasuireUI()
	{
		g_Func.SetGOActive(m_goResetTreasure, true);
	}

	public void CloseResetTreasuireUI()
	{
		g_Func.SetGOActive(m_goResetTreasure, false);
	}

	/// <summary>
	/// 記下這次開到的寶箱
	/// </summary>
	public void SetAndCheckCanShowGetRewardAni(ushort wTreasureKind, byte byPosition, byte byShowKind)
	{
		// Positions outside 1..3 are dropped; the kind is kept until
		// ShowGetRewardLightAndTreasurePosAni shows and clears it.
		if (byPosition > 0 && byPosition <= C_RewardNum)
			m_tGetRewardList.Add(wTreasureKind);
	}

	/// <summary>
	/// 顯示開到的獎勵
	/// </summary>
	public void ShowGetRewardLightAndTreasurePosAni(byte byShowKind)
	{
		// The light is on only if something was opened since the last show or DoReset.
		g_Func.SetGOActive(m_goRewardLight, m_tGetRewardList.Count > 0);
		List<string> tNames = new List<string>();
		for (int i = 0; i < m_tGetRewardList.Count; i++)
			tNames.Add(DataMgrs.ItemData.GetName(m_tGetRewardList[i]));
		if (tNames.Count > 0)
		{
			// Two kinds named A and B give "獲得 A、B"; an empty list shows no text but the list is
			// still cleared below.
			string strMsg = "獲得 " + string.Join("、", tNames.ToArray());
			g_Func.SetLabelShow(m_LabReward, strMsg);
			UIHandle.AC_shortMsgForm.showMsg(strMsg, 2f);
		}
		m_tGetRewardList.Clear();
	}
	#endregion

	#region 今日前十名
	public void OpenRank10UI()
	{
		g_Func.SetGOActive(m_goRank10UI, true);
	}

	public void CloseRank10UI()
	{
		g_Func.SetGOActive(m_goRank10UI, false);
	}

	public void CleanOldInfos()
	{
		m_tRank10List.Clear();
		ClearRows(m_tRank10Rows);
	}

	public void AddPkRank10_OnePlayerInfo(int iIdx, int iID, ushort wWinNum, byte bySex, byte byHeadStyle, int iPall1, int iPall5, byte byLv, string strName)
	{
		T_OnePkRankStr tInfo = new T_OnePkRankStr();
		tInfo.ID = iID;
		tInfo.WinNum = wWinNum;
		tInfo.Sex = bySex;
		tInfo.HeadStyle = byHeadStyle;
		tInfo.Pall1 = iPall1;
		tInfo.Pall5 = iPall5;
		tInfo.Lv = byLv;
		tInfo.Name = strName;
		m_tRank10List.Add(tInfo);
	}

	/// <summary>
	/// 依勝場數由多到少排序
	/// </summary>
	public void SortToday_10Rank()
	{
		// Descending by win count; List.Sort is not stable, so players with equal wins can come
		// out in any order.
		m_tRank10List.Sort(delegate(T_OnePkRankStr a, T_OnePkRankStr b) { return b.WinNum.CompareTo(a.WinNum); });
		// Keeps the first ten; 13 entries become 10 via RemoveRange(10, 3).
		if (m_tRank10List.Count > C_Rank10Num)
			m_tRank10List.RemoveRange(C_Rank10Num, m_tRank10List.Count - C_Rank10Num);
	}

	public void ShowTodayRank10_Objs()
	{
		// Old rows are destroyed first so repeated calls do not stack duplicates.
		ClearRows(m_tRank10Rows);
		for (int i = 0; i < m_tRank10List.Count; i++)
			SetRow(m_tRank10Rows, m_goRank10Item, i, (i + 1) + ". " + m_tRank10List[i].Name + " Lv" + m_tRank10List[i].Lv + " 勝 " + m_tRank10List[i].WinNum);
	}

	public void Reset_Rank10ObjsPos()
	{
		ResetRowsPos(m_tRank10Rows, m_goRank10Item);
	}
	#endregion

	#region 百名排行
	public void ShowTop10InfoObjsDo()
	{
		g_Func.SetGOActive(m_goTop10Info, true);
	}

	public void BeforeSetTop100RankDo()
	{
		ClearRows(m_tTop100Rows);
	}

	/// <summary>
	/// 排行中的一名
	/// </summary>
	public void SetAndShowTop100Rank(int iRank, T_OnePkRankStr tInfo)
	{
		// The row index is the current count, so clone names follow insertion order while the
		// shown rank comes from iRank.
		SetRow(m_tTop100Rows, m_goTop100Item, m_tTop100Rows.Count, iRank + ". " + tInfo.Name + " Lv" + tInfo.Lv + " 勝 " + tInfo.WinNum);
	}

	/// <summary>
	/// 自己與前後兩名
	/// </summary>
	public void RevShowNearBy2Rank(int iMyRank, T_OnePkRankStr tInfo1, T_OnePkRankStr tInfo2, T_OnePkRankStr tInfo3, int iMyTotalWin)
	{
		BeforeSetTop100RankDo();
		T_OnePkRankStr[] aryInfo = new T_OnePkRankStr[] { tInfo1, tInfo2, tInfo3 };
		for (int i = 0; i < aryInfo.Length; i++)
		{
			// ID 0 marks an empty neighbour. Entries map to ranks iMyRank-1, iMyRank and
			// iMyRank+1, so rank 5 gives 4, 5, 6; a skipped entry leaves a gap in the numbers but
			// not in row positions.
			if (aryInfo[i].ID != 0)
				SetAndShowTop100Rank(iMyRank - 1 + i, aryInfo[i]);
		}
		g_Func.SetLabelShow(m_LabMyRank, (iMyRank > 0) ? iMyRank.ToString() : "未上榜");
		g_Func.SetLabelShow(m_LabMyWinNum, iMyTotalWin.ToString());
		// The new rows are all placed at the template position, so they are spread out here.
		ResetRankPos();
	}

	public void ResetRankPos()
	{
		ResetRowsPos(m_tTop100Rows, m_goTop100Item);
	}

	public void ShowPageNum(byte byPage)
	{
		// The page number is zero-based; page 0 is shown as "1". The sum is an int, so 255 shows
		// 256.
		g_Func.SetLabelShow(m_LabPageNum, (byPage + 1).ToString());
	}

	public void ShowTop100PageNum(bool bShow)
	{
		g_Func.SetGOActive(m_LabPageNum, bShow);
	}

	public void ShowPre4AndNext4Btn()
	{
		g_Func.SetGOActive(m_goBtnPre4, true);
		g_Func.SetGOActive(m_goBtnNext4, true);
		ShowTop100PageNum(true);
	}

	public void DontShowPre4AndNext4Btn()
	{
		g_Func.SetGOActive(m_goBtnPre4, false);
		g_Func.SetGOActive(m_goBtnNext4, false);
	}
	#endregion

	#region 排行列
	private void SetRow(List<GameObject> tRows, GameObject goTemplate, int iIdx, string strText)
	{
		if (goTemplate == null)
			return;
		// The clone is added under the template's parent, so it shares the template's layout
		// space.
		GameObject goRow = NGUITools.AddChild(goTemplate.transform.parent.gameObject, goTemplate);
		goRow.name = goTemplate.name + "_" + iIdx;
		g_Func.SetGOActive(goRow, true);
		// The text goes to the first UILabel found in the clone.
		g_Func.SetLabelShow(goRow.GetComponentInChildren<UILabel>(), strText);
		tRows.Add(goRow);
	}

	private void ResetRowsPos(List<GameObject> tRows, GameObject goTemplate)
	{
		// Nothing moves if the template is gone. A null row is skipped but still takes its slot,
		// so later rows keep their spacing.
		for (int i = 0; i < tRows.Count && goTemplate != null; i++)
		{
			if (tRows[i] != null)
				tRows[i].transform.localPosition = goTemplate.transform.localPosition + new Vector3(0f, -C_RowGap * i, 0f);
		}
	}

	private void ClearRows(List<GameObject> tRows)
	{
		for (int i = 0; i < tRows.Count; i++)
			g_Func.DestroyAndGC(tRows[i], false);
		// Emptying the list restarts row indices and clone names at 0 for the next fill.
		tRows.Clear();
	}
	#endregion
}
