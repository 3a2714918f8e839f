/// <summary>
/// 家具交易 (交易所視窗 CUI_GoldForm 的一頁, 還沒有開啟它的按鈕動作)
/// </summary>
public class CUI_TradeUtensilForm : CBaseForm
{
	public override string MyObjName { get { return "Form_TradeUtensil"; } }

	public override void OnCreateDo()
	{
	}

	public override void OnShowStateChange()
	{
	}
}
