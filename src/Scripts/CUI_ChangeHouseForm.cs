/*
 * UseChangeItem stores the item slot and use kind and opens the form, which then asks for
 * confirmation with the item's name. DoUse sends the slot and kind under the players type with
 * kind 159. Either server reply clears the stored slot, so the form cannot send again until
 * UseChangeItem is called once more.
 */
using Game.Connect;
using Game.Data;
using Game.Logic;
using Game.PacketType;
using Game.Utility;

/// <summary>
/// 特殊道具的使用確認 (變性工具、家園建設進度提升券), 結果由伺服器 23-158 / 23-159 回傳
/// </summary>
public class CUI_ChangeHouseForm : CBaseForm
{
	private const byte C_Kind_UseChangeItem = 159;

	private UILabel m_LabMsg;
	private byte m_byThingIdx = 0;
	private int m_iUseKind = 0;

	public override string MyObjName { get { return "Form_ChangeHouse"; } }

	public override void OnCreateDo()
	{
		m_LabMsg = FindShowComp<UILabel>("Label_Msg");
		LinkBtn("Btn_OK", "DoUse");
		LinkBtn("Btn_Close", "Disappear");
	}

	public override void OnShowStateChange()
	{
		Cplayer cPlayer = WL.InGamePlayer;
		// Slot 0 means nothing is stored, so no text is set.
		if (!Visible || cPlayer == null || m_byThingIdx == 0)
			return;
		g_Func.SetLabelShow(m_LabMsg, "確定要使用 " + DataMgrs.ItemData.GetName(cPlayer.Thing[m_byThingIdx].ID) + " ?");
	}

	/// <summary>
	/// 使用道具 (1 變性, 2 家園建設進度)
	/// </summary>
	public void UseChangeItem(byte byThingIdx, int iKind)
	{
		// Refused during a fight before any state is stored.
		if (WL.IsFighting)
		{
			UIHandle.AC_shortMsgForm.showMsg("戰鬥中無法使用", 1f);
			return;
		}
		m_byThingIdx = byThingIdx;
		m_iUseKind = iKind;
		Appear();
	}

	private void DoUse()
	{
		// With no stored slot, nothing is sent. This happens after a server reply has cleared the
		// slot.
		if (m_byThingIdx == 0)
			return;
		// The payload is two bytes: the item slot and the use kind cast to byte.
		WL.GameManager.FConnect.SedMessage(PacketTypes.C_Type_Players, C_Kind_UseChangeItem,
			CBaseConnect.ByteToChar(m_byThingIdx) + CBaseConnect.ByteToChar((byte)m_iUseKind));
		Disappear();
	}

	/// <summary>
	/// 無法使用的原因
	/// </summary>
	public void RevCantMsg(string strPacket, ref int iPos)
	{
		byte byErr = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		UIHandle.AC_shortMsgForm.showMsg("目前無法使用此道具 (" + byErr + ")", 2f);
		m_byThingIdx = 0;
	}

	/// <summary>
	/// 使用成功
	/// </summary>
	public void RevUseClay(string strPacket, ref int iPos)
	{
		byte byKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		// Kind 1 shows the gender-change text, and any other value shows the home-progress text.
		UIHandle.AC_shortMsgForm.showMsg((byKind == 1) ? "變性成功" : "家園建設進度已提升", 2f);
		m_byThingIdx = 0;
	}
}
