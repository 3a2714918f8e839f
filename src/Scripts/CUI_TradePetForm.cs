using System.Text;
using Game.Utility;

/// <summary>
/// 寵物交易 : 列出可交易的隨從
/// </summary>
public class CUI_TradePetForm : CBaseForm
{
	private UILabel m_LabList;

	public override string MyObjName { get { return "Form_TradePet"; } }

	public override void OnCreateDo()
	{
		m_LabList = FindShowComp<UILabel>("Label_PetList");
		LinkBtn("Btn_Close", "Disappear");
	}

	public override void OnShowStateChange()
	{
		Cplayer cPlayer = WL.InGamePlayer;
		if (!Visible || cPlayer == null)
			return;
		StringBuilder sbList = new StringBuilder();
		for (int i = 1; i < cPlayer.Npc.Length; i++)
		{
			if (cPlayer.Npc[i] == null || cPlayer.Npc[i].ID == 0)
				continue;
			if (sbList.Length > 0)
				sbList.Append('\n');
			sbList.Append(cPlayer.Npc[i].Name + " Lv" + cPlayer.Npc[i].Lv);
		}
		g_Func.SetLabelShow(m_LabList, sbList.ToString());
	}
}
