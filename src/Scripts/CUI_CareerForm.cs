/*
 * Links up to five career buttons. Clicking one sends type 79 kind 1 with that career's number as
 * a byte. A failure code from the server is shown both in the form label and as a short message.
 */
using UnityEngine;
using Game.Connect;
using Game.Logic;
using Game.Utility;

/// <summary>
/// 官職 : 選擇要就任的官職 (類型79)
/// </summary>
public class CUI_CareerForm : CBaseForm
{
	private const byte C_Type_Career = 79;
	private const byte C_Kind_Take = 1;
	private const int C_CareerNum = 5;

	private UILabel m_LabMsg;

	public override string MyObjName { get { return "Form_Career"; } }

	public override void OnCreateDo()
	{
		m_LabMsg = FindShowComp<UILabel>("Label_Msg");
		for (int i = 1; i <= C_CareerNum; i++)
		{
			GameObject goBtn = FindShowObj("Btn_Career" + i);
			if (goBtn != null)
				g_Func.CreateBtnClick(goBtn.transform.parent.gameObject, goBtn.name, i.ToString(), this, "DoTakeCareer");
		}
		LinkBtn("Btn_Close", "Disappear");
	}

	public override void OnShowStateChange()
	{
		// Showing the form clears the last error text.
		if (Visible)
			g_Func.SetLabelShow(m_LabMsg, string.Empty);
	}

	private void DoTakeCareer(GameObject goBtn)
	{
		byte byCareer;
		// The career number comes from parsing the clicked object's name as a byte. A name that is
		// not a number sends nothing.
		if (goBtn != null && byte.TryParse(goBtn.name, out byCareer))
			WL.GameManager.FConnect.SedMessage(C_Type_Career, C_Kind_Take, CBaseConnect.ByteToChar(byCareer));
	}

	/// <summary>
	/// 就任失敗的原因
	/// </summary>
	public void RevErrorMsg(string strPacket, ref int iPos)
	{
		byte byErr = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		// The error byte is shown as a raw number in parentheses.
		string strMsg = "無法就任官職 (" + byErr + ")";
		g_Func.SetLabelShow(m_LabMsg, strMsg);
		UIHandle.AC_shortMsgForm.showMsg(strMsg, 2f);
	}
}
