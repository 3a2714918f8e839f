/*
 * Lists the player's missions as "ID : quantity" lines, or a no-missions notice when none is
 * active. RefreshShowObj runs when the form becomes visible and can be called again when missions
 * change.
 */
using System.Text;
using Game.Utility;

/// <summary>
/// 任務檢視 : 列出玩家目前的任務與數量
/// </summary>
public class CUI_TaskViewForm : CBaseForm
{
	private UILabel m_LabTaskList;

	public override string MyObjName { get { return "Form_TaskView"; } }

	public override void OnCreateDo()
	{
		m_LabTaskList = FindShowComp<UILabel>("Label_TaskList");
		LinkBtn("Btn_Close", "Disappear");
	}

	public override void OnShowStateChange()
	{
		if (Visible)
			RefreshShowObj();
	}

	/// <summary>
	/// 任務改變時重新列出
	/// </summary>
	public void RefreshShowObj()
	{
		Cplayer cPlayer = WL.InGamePlayer;
		if (m_oShow == null || cPlayer == null)
			return;
		StringBuilder sbList = new StringBuilder();
		// Starts at index 1, so entry 0 is never listed. Entries with ID 0 are empty and skipped.
		for (int i = 1; i < cPlayer.Mission.Length; i++)
		{
			if (cPlayer.Mission[i].ID == 0)
				continue;
			if (sbList.Length > 0)
				sbList.Append('\n');
			sbList.Append("任務 " + cPlayer.Mission[i].ID + " : " + cPlayer.Mission[i].Quantity);
		}
		g_Func.SetLabelShow(m_LabTaskList, (sbList.Length > 0) ? sbList.ToString() : "目前沒有任務");
	}
}
