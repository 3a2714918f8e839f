/*
 * Builds a vertical list of status rows for the fighters on the local player's side of a battle,
 * cloning a hidden template child once per row and stacking the clones 60 units apart. AddPlayer
 * fills a row's name, level and HP/SP bar fractions from the player record. AddFNPC adds a row
 * only for a fighter on the local player's half of the grid, and names it after the master's
 * fighting pet or the NPC data. Rows pile up in m_tStatusList until InFight(false) destroys them.
 * Awake must run first, because AddStatus returns null and adds nothing while the template is
 * missing.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Type;
using Game.Type.Role;
using Game.Utility;

/// <summary>
/// 戰鬥中的隊友狀態列 : 同一邊的玩家與寵物 (樣板為 StatusTemplate)
/// </summary>
public class CFightStatusUI : MonoBehaviour
{
	/// <summary>
	/// Row n sits this far below the template, so the third row (two already listed) lands at
	/// template y minus 120.
	/// </summary>
	private const float C_StatusGap = 60f;

	/// <summary>
	/// Rows in creation order; the count sets the next row's offset, and ClearAll destroys and
	/// empties it.
	/// </summary>
	private List<CStatusInfo> m_tStatusList = new List<CStatusInfo>();
	private GameObject m_goTemplate;
	private GameObject m_goAuto;

	void Awake()
	{
		m_goTemplate = g_Func.FindObjChild(gameObject, "StatusTemplate");
		m_goAuto = g_Func.FindObjChild(gameObject, "Spr_AutoPlay");
		// Only clones are shown; the template itself stays hidden.
		g_Func.SetGOActive(m_goTemplate, false);
	}

	/// <summary>
	/// 進出戰鬥 : 離開時清掉所有狀態
	/// </summary>
	public void InFight(bool bFight)
	{
		// Entering a fight does not clear, so rows added before InFight(true) are kept.
		if (!bFight)
			ClearAll();
		g_Func.SetGOActive(gameObject, bFight);
		RefreshAutoPlay();
	}

	/// <summary>
	/// 加入同一邊的玩家
	/// </summary>
	public void AddPlayer(int iPlayerID)
	{
		CBasePlayer cPlayer = WL.GameManager.HumManage.FindPlayer(iPlayerID);
		if (cPlayer == null)
			return;
		CStatusInfo cInfo = AddStatus();
		if (cInfo == null)
			return;
		g_Func.SetLabelShow(cInfo.PlayerName, cPlayer.Name);
		g_Func.SetLabelShow(cInfo.LV, cPlayer.Lv.ToString());
		if (cInfo.Bar_HP != null)
			cInfo.Bar_HP.fillAmount = (cPlayer.MaxHp > 0) ? (float)cPlayer.Hp / cPlayer.MaxHp : 0f;
		if (cInfo.Bar_SP != null)
			cInfo.Bar_SP.fillAmount = (cPlayer.MaxSp > 0) ? (float)cPlayer.Sp / cPlayer.MaxSp : 0f;
	}

	/// <summary>
	/// 加入同一邊的寵物 : 名字同戰鬥中的顯示 (主人出戰寵物的名字, 沒有主人時為Npc資料的名字)
	/// </summary>
	public void AddFNPC(byte byCol, byte byRow)
	{
		COneFighterInfo cFighter = WL.GameManager.FightManage.GetFighterInfo(byCol, byRow);
		// The fighter must exist and stand on the local player's half; otherwise no row is
		// created.
		if (cFighter == null || !IsMySide(byCol))
			return;
		CStatusInfo cInfo = AddStatus();
		if (cInfo == null)
			return;
		CBasePlayer cMaster = WL.GameManager.HumManage.FindPlayer(cFighter.MasterID);
		if (cMaster != null && cMaster.GoFightNpc != null)
			g_Func.SetLabelShow(cInfo.PlayerName, cMaster.GoFightNpc.Name);
		else
			g_Func.SetLabelShow(cInfo.PlayerName, Game.Data.DataMgrs.NpcData.GetName(cFighter.NPCIdx));
	}

	/// <summary>
	/// 和主角同一邊 (左右各兩格)
	/// </summary>
	private bool IsMySide(byte byCol)
	{
		// Scans columns 1-4, rows 1-4 for the local player's cell; columns 1-2 form one side and
		// 3-4 the other. With the player in column 2 and byCol 4, (true)==(false) gives false. If
		// the player is not found, every fighter counts as the other side.
		for (byte byMyCol = 1; byMyCol <= 4; byMyCol++)
		{
			for (byte byRow = 1; byRow <= 4; byRow++)
			{
				COneFighterInfo cInfo = WL.GameManager.FightManage.GetFighterInfo(byMyCol, byRow);
				if (WL.GameManager.FightManage.IsMyPlayer(cInfo))
					return (byMyCol <= 2) == (byCol <= 2);
			}
		}
		return false;
	}

	/// <summary>
	/// 自動戰鬥圖示
	/// </summary>
	public void RefreshAutoPlay()
	{
		// The icon shows only while an AutoPlay object exists and reports IsWorking.
		g_Func.SetGOActive(m_goAuto, Game.Logic.Flags.AutoPlay != null && Game.Logic.Flags.AutoPlay.IsWorking);
	}

	private CStatusInfo AddStatus()
	{
		if (m_goTemplate == null)
			return null;
		GameObject goStatus = NGUITools.AddChild(gameObject, m_goTemplate);
		// Offset by the current count, before this row is added to the list.
		goStatus.transform.localPosition = m_goTemplate.transform.localPosition + new Vector3(0f, -C_StatusGap * m_tStatusList.Count, 0f);
		g_Func.SetGOActive(goStatus, true);

		// The info object is created with CreateInstance, so ClearAll destroys it along with the
		// row object.
		CStatusInfo cInfo = ScriptableObject.CreateInstance<CStatusInfo>();
		cInfo.StatusObj = goStatus;
		cInfo.PlayerName = g_Func.GetChildComponent<UILabel>(goStatus, "Label_Name");
		cInfo.LV = g_Func.GetChildComponent<UILabel>(goStatus, "Label_Lv");
		cInfo.Bar_HP = g_Func.GetChildComponent<UISprite>(goStatus, "Bar_Hp");
		cInfo.Bar_SP = g_Func.GetChildComponent<UISprite>(goStatus, "Bar_Sp");
		m_tStatusList.Add(cInfo);
		return cInfo;
	}

	private void ClearAll()
	{
		for (int i = 0; i < m_tStatusList.Count; i++)
		{
			// Both the cloned row and its info object are destroyed before the list is emptied.
			g_Func.DestroyAndGC(m_tStatusList[i].StatusObj, false);
			g_Func.DestroyAndGC(m_tStatusList[i], false);
		}
		m_tStatusList.Clear();
	}
}
