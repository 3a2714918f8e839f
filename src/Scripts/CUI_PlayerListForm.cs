using System.Text;
using Game.Utility;

/// <summary>
/// 附近玩家的清單
/// </summary>
public class CUI_PlayerListForm : CBaseForm
{
	private UILabel m_LabList;

	public override string MyObjName { get { return "Form_PlayerList"; } }

	public override void OnCreateDo()
	{
		m_LabList = FindShowComp<UILabel>("Label_PlayerList");
		LinkBtn("Btn_Close", "Disappear");
	}

	public override void OnShowStateChange()
	{
		if (!Visible || WL.GameManager.HumManage == null)
			return;
		StringBuilder sbList = new StringBuilder();
		foreach (var pair in WL.GameManager.HumManage.OtherPlayers)
		{
			if (pair.Value == null)
				continue;
			if (sbList.Length > 0)
				sbList.Append('\n');
			sbList.Append(pair.Value.Name + " Lv" + pair.Value.Lv);
		}
		g_Func.SetLabelShow(m_LabList, (sbList.Length > 0) ? sbList.ToString() : "附近沒有其他玩家");
	}
}
