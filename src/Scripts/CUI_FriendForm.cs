/*
 * Friend window that clones one hidden row template for each friend slot and fills it from the
 * friend manager. It also writes up to five recommended players' names into fixed labels. Rows are
 * kept in a dictionary keyed by the 1-based friend index. SyncAllFriendInfo first destroys rows
 * beyond the current friend count, then creates or refreshes the rest. Showing the form asks the
 * manager to refresh the recommended IDs before the labels are read.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Type;
using Game.Type.Role;
using Game.Utility;

/// <summary>
/// 好友 : 好友清單 (樣板 FriendItem) 與推薦的玩家
/// </summary>
public class CUI_FriendForm : CBaseForm
{
	private const int C_RecommandNum = 5;
	private const float C_RowGap = 40f;

	private GameObject m_goFriendItem;
	/// <summary>
	/// Cloned rows keyed by friend index; index 0 is never used because GetRow rejects it.
	/// </summary>
	private Dictionary<int, GameObject> m_tRows = new Dictionary<int, GameObject>();
	private UILabel[] m_aryLabRecommand = new UILabel[C_RecommandNum];

	public override string MyObjName { get { return "Form_Friend"; } }

	private CFriendManager FMgr { get { return WL.GameManager.FriendManager; } }

	public override void OnCreateDo()
	{
		m_tRows.Clear();
		m_goFriendItem = FindShowObj("FriendItem");
		g_Func.SetGOActive(m_goFriendItem, false);
		for (int i = 0; i < C_RecommandNum; i++)
			m_aryLabRecommand[i] = FindShowComp<UILabel>("Label_Recommand" + i);
		LinkBtn("Btn_Close", "Disappear");
	}

	public override void OnShowStateChange()
	{
		if (!Visible || FMgr == null)
			return;
		// Friend rows are synced before the recommended IDs are refreshed and read, so both lists
		// match the manager's state when the form opens.
		SyncAllFriendInfo();
		FMgr.RefreshRecommandID();
		for (int i = 0; i < C_RecommandNum; i++)
			RefreshOneRecommand(i);
	}

	/// <summary>
	/// 換場景後重新整理 (推薦玩家依場景)
	/// </summary>
	public void ChangeSceneDo()
	{
		if (Visible)
			OnShowStateChange();
	}

	public void SyncAllFriendInfo()
	{
		if (m_oShow == null || FMgr == null)
			return;
		// Keys are copied into a list first, because rows are removed from the dictionary inside
		// the loop.
		List<int> tOld = new List<int>(m_tRows.Keys);
		for (int i = 0; i < tOld.Count; i++)
		{
			// Only indexes above the current count are dropped. For example, with rows 1 to 5 and
			// a count of 3, rows 4 and 5 are destroyed and rows 1 to 3 are kept for refreshing.
			if (tOld[i] > FMgr.CurrentFriendNum)
			{
				g_Func.DestroyAndGC(m_tRows[tOld[i]], false);
				m_tRows.Remove(tOld[i]);
			}
		}
		for (int i = 1; i <= FMgr.CurrentFriendNum; i++)
			SyncOneFriendInfo(i);
	}

	/// <summary>
	/// 一位好友的名稱、等級、組織與上線狀態
	/// </summary>
	public void SyncOneFriendInfo(int iIdx)
	{
		GameObject goRow = GetRow(iIdx);
		if (goRow == null)
			return;
		// GetRow has already checked that iIdx is inside FriendList, so this lookup stays in
		// range.
		TOneFriend tFriend = FMgr.FriendList[iIdx];
		g_Func.SetLabelShow(g_Func.GetChildComponent<UILabel>(goRow, "Label_Name"), tFriend.Name);
		g_Func.SetLabelShow(g_Func.GetChildComponent<UILabel>(goRow, "Label_Lv"), tFriend.LV.ToString());
		g_Func.SetLabelShow(g_Func.GetChildComponent<UILabel>(goRow, "Label_Org"), tFriend.OrgName);
		g_Func.SetLabelShow(g_Func.GetChildComponent<UILabel>(goRow, "Label_State"), FMgr.IsOnline(tFriend.ID) ? "上線" : "離線");
	}

	public void RefreshGuildName(int iPID, int iIdx)
	{
		GameObject goRow = GetRow(iIdx);
		if (goRow != null)
			g_Func.SetLabelShow(g_Func.GetChildComponent<UILabel>(goRow, "Label_Org"), FMgr.FriendList[iIdx].OrgName);
	}

	/// <summary>
	/// 推薦的玩家
	/// </summary>
	public void RefreshOneRecommand(int iSlot)
	{
		if (m_oShow == null || FMgr == null || iSlot < 0 || iSlot >= C_RecommandNum)
			return;
		// An ID with no matching player in the player manager leaves that slot's label empty.
		CBasePlayer cPlayer = WL.GameManager.HumManage.FindPlayer(FMgr.RecommandID[iSlot]);
		g_Func.SetLabelShow(m_aryLabRecommand[iSlot], (cPlayer != null) ? cPlayer.Name : string.Empty);
	}

	private GameObject GetRow(int iIdx)
	{
		// Valid indexes run from 1 to FriendList.Length - 1; anything else, or a missing template
		// or show object, yields null and callers do nothing.
		if (m_oShow == null || m_goFriendItem == null || FMgr == null || iIdx <= 0 || iIdx >= FMgr.FriendList.Length)
			return null;
		GameObject goRow;
		if (!m_tRows.TryGetValue(iIdx, out goRow) || goRow == null)
		{
			// The clone goes under the template's own parent so it shares its layout space.
			goRow = NGUITools.AddChild(m_goFriendItem.transform.parent.gameObject, m_goFriendItem);
			goRow.name = "Friend_" + iIdx;
			// Rows stack downward from the template's spot, 40 units apart. For example, index 3
			// sits 80 units below the template.
			goRow.transform.localPosition = m_goFriendItem.transform.localPosition + new Vector3(0f, -C_RowGap * (iIdx - 1), 0f);
			g_Func.SetGOActive(goRow, true);
			m_tRows[iIdx] = goRow;
		}
		return goRow;
	}
}
