/*
 * Keeps blacklisted players by PID from server packets. A full list replaces the table, an add
 * packet inserts entries with a message, and a delete packet removes them with a message. Logout
 * empties the table.
 */
using System.Collections.Generic;
using Game.Logic;
using Game.Connect;

/// <summary>
/// 黑名單 : 伺服器記錄的黑名單玩家 (PID 與名字)
/// </summary>
public class CBlackNameListManager : CBaseManage
{
	private const byte C_Kind_All = 1;
	private const byte C_Kind_Add = 2;
	private const byte C_Kind_Del = 3;

	private Dictionary<int, string> m_tBlackList = new Dictionary<int, string>();

	/// <summary>
	/// 14-13 黑名單 : [種類(1:全部 2:加入 3:刪除), (PID, 名字長度, 名字) 重複]
	/// </summary>
	public void GetMessage(string strPacket, ref int iPos)
	{
		byte byKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		if (byKind == C_Kind_All)
			m_tBlackList.Clear();
		// Entries repeat up to the end of the packet, so one packet can carry many players.
		while (iPos < strPacket.Length)
		{
			int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			string strName = Game.Logic.CHumManage.PacketReadName(strPacket, ref iPos);
			if (byKind == C_Kind_Del)
			{
				m_tBlackList.Remove(iPID);
				UIHandle.AC_shortMsgForm.showMsg(strName + " 已從黑名單移除", 1.5f);
				continue;
			}
			// Full and add packets both store the entry; a PID already present keeps the new name.
			m_tBlackList[iPID] = strName;
			if (byKind == C_Kind_Add)
				UIHandle.AC_shortMsgForm.showMsg(strName + " 已加入黑名單", 1.5f);
		}
	}

	public override void ResetOnLogout()
	{
		m_tBlackList.Clear();
	}
}
