/*
 * Lists nearby other players as rows cloned from the hidden PlayerItem template and keyed by
 * player ID. Each refresh removes rows whose player has left, creates rows for new players, and
 * restacks every row in the order the player dictionary yields them. A row's name carries the
 * player ID, which the click handler parses back to look the player up and hand it to the
 * click-player form.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Logic;
using Game.Type.Role;
using Game.Utility;

/// <summary>
/// 附近玩家的清單 : 每位玩家一列 (樣板 PlayerItem), 點一列開點玩家視窗 (可返回清單)
/// </summary>
public class CUI_PlayerListForm : CBaseForm
{
	private const float C_RowGap = 40f;
	private const string C_RowPrefix = "Player_";

	private UILabel m_LabList;
	private GameObject m_goPlayerItem;
	/// <summary>
	/// Row objects by player ID, kept across refreshes so existing rows are reused rather than
	/// rebuilt.
	/// </summary>
	private Dictionary<int, GameObject> m_tRows = new Dictionary<int, GameObject>();

	public override string MyObjName { get { return "Form_PlayerList"; } }

	public override void OnCreateDo()
	{
		m_tRows.Clear();
		m_LabList = FindShowComp<UILabel>("Label_PlayerList");
		m_goPlayerItem = FindShowObj("PlayerItem");
		g_Func.SetGOActive(m_goPlayerItem, false);
		LinkBtn("Btn_Close", "Disappear");
	}

	public override void OnShowStateChange()
	{
		if (!Visible || WL.GameManager.HumManage == null || m_goPlayerItem == null)
			return;
		Dictionary<int, COtherPlayer> tPlayers = WL.GameManager.HumManage.OtherPlayers;
		// 離開的玩家刪掉該列
		List<int> tOld = new List<int>(m_tRows.Keys);
		// The keys are copied into a list first because rows are removed from m_tRows inside this
		// loop.
		for (int i = 0; i < tOld.Count; i++)
		{
			COtherPlayer cOld;
			if (!tPlayers.TryGetValue(tOld[i], out cOld) || cOld == null)
			{
				g_Func.DestroyAndGC(m_tRows[tOld[i]], false);
				m_tRows.Remove(tOld[i]);
			}
		}
		int iRow = 0;
		foreach (var pair in tPlayers)
		{
			if (pair.Value == null)
				continue;
			GameObject goRow;
			if (!m_tRows.TryGetValue(pair.Key, out goRow) || goRow == null)
			{
				// For a missing or destroyed row, the template is cloned under the same parent and
				// its click is wired to OnClickPlayer with the row object as the argument.
				goRow = NGUITools.AddChild(m_goPlayerItem.transform.parent.gameObject, m_goPlayerItem);
				goRow.name = C_RowPrefix + pair.Key;
				g_Func.SetGOActive(goRow, true);
				EventDelegate ed = new EventDelegate(this, "OnClickPlayer");
				ed.parameters[0] = new EventDelegate.Parameter(goRow, "gameObject");
				goRow.GetComponent<UIButton>().onClick.Add(ed);
				m_tRows[pair.Key] = goRow;
			}
			// Rows step down 40 units from the template; e.g. the third listed player (iRow 2)
			// sits 80 below it. Null players are skipped and take no slot.
			goRow.transform.localPosition = m_goPlayerItem.transform.localPosition + new Vector3(0f, -C_RowGap * iRow, 0f);
			g_Func.SetLabelShow(g_Func.GetChildComponent<UILabel>(goRow, "Label_Name"), pair.Value.Name + " Lv" + pair.Value.Lv);
			iRow++;
		}
		g_Func.SetLabelShow(m_LabList, (iRow > 0) ? string.Empty : "附近沒有其他玩家");
	}

	/// <summary>
	/// 點一列 : 關閉清單, 開點玩家視窗並顯示返回清單鈕
	/// </summary>
	private void OnClickPlayer(GameObject goRow)
	{
		int iPID;
		// The ID is the name after the "Player_" prefix, e.g. "Player_1024" gives 1024. A player
		// who can no longer be found returns early.
		if (goRow == null || !int.TryParse(goRow.name.Substring(C_RowPrefix.Length), out iPID))
			return;
		CBasePlayer cPlayer = WL.GameManager.HumManage.FindPlayer(iPID);
		if (cPlayer == null)
			return;
		// The list closes before the click-player form opens with its back-to-list button enabled.
		Disappear();
		UIHandle.UI_ClickPlayerForm.NeedShowBackToList = true;
		UIHandle.UI_ClickPlayerForm.ShowPlayer(cPlayer);
	}
}
