using System.Text;
using Game.Data;
using Game.Utility;

/// <summary>
/// 家具交易 : 列出擁有的家具
/// </summary>
public class CUI_TradeUtensilForm : CBaseForm
{
	private UILabel m_LabList;

	public override string MyObjName { get { return "Form_TradeUtensil"; } }

	public override void OnCreateDo()
	{
		m_LabList = FindShowComp<UILabel>("Label_UtensilList");
		LinkBtn("Btn_Close", "Disappear");
	}

	public override void OnShowStateChange()
	{
		if (!Visible || CUtensilManage.Instance == null || CUtensilManage.Instance.FurnitureAry == null)
			return;
		StringBuilder sbList = new StringBuilder();
		for (int i = 1; i < CUtensilManage.Instance.FurnitureAry.Length; i++)
		{
			if (CUtensilManage.Instance.FurnitureAry[i].ID == 0)
				continue;
			if (sbList.Length > 0)
				sbList.Append('\n');
			sbList.Append(DataMgrs.ItemData.GetName(CUtensilManage.Instance.FurnitureAry[i].ID));
		}
		g_Func.SetLabelShow(m_LabList, sbList.ToString());
	}
}
