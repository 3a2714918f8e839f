/*
 * Sends a request to use an auto-gather item from a bag slot and handles type 185 packets from the
 * server. A use result sets the running flag and the remaining minutes, an end packet clears them,
 * and a gather packet shows the item name and count as a floating message. Logout clears the
 * state.
 */
using Game.Data;
using Game.Logic;
using Game.Connect;

/// <summary>
/// 自動採集道具 : 使用後一段時間內自動採集 (大類 185)
/// </summary>
public class CAutoGatherManage : CBaseManage
{
	private const byte C_GatherType = 185;
	private const byte C_Kind_UseItem = 1;	//使用道具 / 結果
	private const byte C_Kind_End = 2;		//時間到
	private const byte C_Kind_Get = 3;		//採集到物品

	//自動採集進行中
	public bool mbIsAutoGather { get; private set; }
	//剩餘分鐘
	private ushort RemainMins { get; set; }

	/// <summary>
	/// 使用背包中的自動採集道具 [格]
	/// </summary>
	public void C_GSSendUseAutoGatherItem(byte byGridIdx)
	{
		// While gathering runs, a second use is refused locally and nothing is sent to the server.
		if (mbIsAutoGather)
		{
			UIHandle.AC_shortMsgForm.showMsg("自動採集進行中", 1.5f);
			return;
		}
		WL.GameManager.FConnect.SedMessage(C_GatherType, C_Kind_UseItem, CBaseConnect.ByteToChar(byGridIdx));
	}

	/// <summary>
	/// 185-1 使用結果 : [成功, 剩餘分鐘]; 185-2 結束; 185-3 採集到 : [物品ID, 數量]
	/// </summary>
	public void RevPacketFromGS(string strPacket, ref int iPos)
	{
		// The kind comes from the first character of the packet, not from iPos; the fields after
		// it are read starting at iPos.
		byte byKind = (byte)strPacket[0];
		switch (byKind)
		{
			case C_Kind_UseItem:
				mbIsAutoGather = CBaseConnect.PacketReadOne<bool>(strPacket, ref iPos);
				RemainMins = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
				// Example: success with 30 minutes shows the start message with 30, and a false
				// flag shows the refusal message instead.
				UIHandle.AC_shortMsgForm.showMsg(mbIsAutoGather ? "開始自動採集, 剩餘 " + RemainMins + " 分鐘" : "無法使用自動採集", 2f);
				break;
			case C_Kind_End:
				mbIsAutoGather = false;
				RemainMins = 0;
				UIHandle.AC_shortMsgForm.showMsg("自動採集結束", 2f);
				break;
			case C_Kind_Get:
				ushort wItemID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
				byte byQuant = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
				if (WL.GameManager.FlyMsgManager != null)
					WL.GameManager.FlyMsgManager.AddMsg("採集到 " + DataMgrs.ItemData.GetName(wItemID) + " x" + byQuant);
				break;
		}
	}

	public override void ResetOnLogout()
	{
		mbIsAutoGather = false;
		RemainMins = 0;
	}
}
