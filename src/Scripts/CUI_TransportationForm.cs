/*
 * Shows the name and a one-line ability note for the special vehicle being ridden. ShowTransmi
 * stores the item name and kind and opens the form, and OnShowStateChange writes them to the
 * labels.
 */
using Game.Type;
using Game.Utility;

/// <summary>
/// 特殊交通工具 (飛碟、潛水艇、登陸艇) 的狀態
/// </summary>
public class CUI_TransportationForm : CBaseForm
{
	private UILabel m_LabName, m_LabKind;
	private string m_strName = string.Empty;
	private E_TransmiKind m_eKind = E_TransmiKind.None;

	public override string MyObjName { get { return "Form_Transportation"; } }

	public override void OnCreateDo()
	{
		m_LabName = FindShowComp<UILabel>("Label_Name");
		m_LabKind = FindShowComp<UILabel>("Label_Kind");
		LinkBtn("Btn_Close", "Disappear");
	}

	public override void OnShowStateChange()
	{
		if (!Visible)
			return;
		g_Func.SetLabelShow(m_LabName, m_strName);
		string strKind = string.Empty;
		// Any kind other than UFO, Submarine and LandingCraft leaves the ability label empty.
		switch (m_eKind)
		{
			case E_TransmiKind.UFO: strKind = "可飛越地形"; break;
			case E_TransmiKind.Submarine: strKind = "可潛入海底"; break;
			case E_TransmiKind.LandingCraft: strKind = "可登陸上岸"; break;
		}
		g_Func.SetLabelShow(m_LabKind, strKind);
	}

	/// <summary>
	/// 搭乘特殊交通工具時顯示
	/// </summary>
	public void ShowTransmi(string strItemName, E_TransmiKind eKind)
	{
		m_strName = strItemName;
		m_eKind = eKind;
		Appear();
	}
}
