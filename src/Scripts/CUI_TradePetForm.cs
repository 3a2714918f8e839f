/// <summary>
/// 寵物交易 (交易所視窗 CUI_GoldForm 的一頁, 還沒有開啟它的按鈕動作)
/// </summary>
public class CUI_TradePetForm : CBaseForm
{
	public override string MyObjName { get { return "Form_TradePet"; } }

	public override void OnCreateDo()
	{
	}

	public override void OnShowStateChange()
	{
	}
}
