/*
 * Moves money between the gold the player carries and the gold in the bank. Save and draw each
 * read a positive whole amount from the input and check it against the matching balance on the
 * local player. They then send one message of type 29, with kind 1 for save or 2 for draw, and the
 * amount encoded by IntToChar. OnShowStateChange fills the two balance labels from the player
 * while the form is visible.
 */
using Game.Connect;
using Game.Logic;
using Game.Utility;

/// <summary>
/// 錢莊存款 : 身上金錢與錢莊金錢互轉 (類型29)
/// </summary>
public class CUI_MoneyBankForm : CBaseForm
{
	private const byte C_Type_MoneyBank = 29;
	private const byte C_Kind_Save = 1;
	private const byte C_Kind_Draw = 2;

	private UILabel m_LabGold, m_LabBankGold;
	private UIInput m_InputMoney;

	public override string MyObjName { get { return "Form_MoneyBank"; } }

	public override void OnCreateDo()
	{
		m_LabGold = FindShowComp<UILabel>("Label_Gold");
		m_LabBankGold = FindShowComp<UILabel>("Label_BankGold");
		m_InputMoney = FindShowComp<UIInput>("Input_Money");
		LinkBtn("Btn_Close", "Disappear");
		LinkBtn("Btn_Save", "DoSave");
		LinkBtn("Btn_Draw", "DoDraw");
	}

	/// <summary>
	/// 金錢改變時更新
	/// </summary>
	public override void OnShowStateChange()
	{
		Cplayer cPlayer = WL.InGamePlayer;
		if (!Visible || cPlayer == null)
			return;
		g_Func.SetLabelShow(m_LabGold, cPlayer.Gold.ToString());
		g_Func.SetLabelShow(m_LabBankGold, cPlayer.BankGold.ToString());
	}

	/// <summary>
	/// Returns 0 and shows a prompt for empty, non-numeric, zero, negative or out-of-int-range
	/// input, so callers treat 0 as stop; e.g. "500" gives 500, while "-5" and "abc" give 0.
	/// </summary>
	private int GetInputMoney()
	{
		int iMoney;
		if (m_InputMoney == null || !int.TryParse(m_InputMoney.value, out iMoney) || iMoney <= 0)
		{
			UIHandle.AC_shortMsgForm.showMsg("請輸入金額", 1.5f);
			return 0;
		}
		return iMoney;
	}

	private void DoSave()
	{
		int iMoney = GetInputMoney();
		if (iMoney <= 0)
			return;
		if (iMoney > WL.InGamePlayer.Gold)
		{
			UIHandle.AC_shortMsgForm.showMsg("身上金錢不足", 1.5f);
			return;
		}
		WL.GameManager.FConnect.SedMessage(C_Type_MoneyBank, C_Kind_Save, CBaseConnect.IntToChar(iMoney));
	}

	private void DoDraw()
	{
		int iMoney = GetInputMoney();
		if (iMoney <= 0)
			return;
		if (iMoney > WL.InGamePlayer.BankGold)
		{
			UIHandle.AC_shortMsgForm.showMsg("錢莊金額不足", 1.5f);
			return;
		}
		WL.GameManager.FConnect.SedMessage(C_Type_MoneyBank, C_Kind_Draw, CBaseConnect.IntToChar(iMoney));
	}
}
