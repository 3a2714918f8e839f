/*
 * Keeps the server's activity list keyed by activity ID. SendUpdateActionListInfo requests the
 * list; RevCommand handles the full list reply, which replaces every entry, and single state
 * updates, which change one known entry and show a fly message when an activity becomes active.
 * ResetOnLogout empties the list.
 */
using System.Collections.Generic;
using Game.Connect;

/// <summary>
/// 活動冊 : 伺服器的活動清單與各活動的狀態 (大類 90)
/// </summary>
public class CActivityListManage : CBaseManage
{
	private const byte C_ListType = 90;
	private const byte C_Cmd_List = 1;		//整份清單
	private const byte C_Cmd_State = 2;		//一個活動的狀態改變
	private const byte C_State_Active = 1;	//進行中

	private class CActivityInfo
	{
		public string Name;
		public byte State;
	}

	private Dictionary<ushort, CActivityInfo> m_tActivity = new Dictionary<ushort, CActivityInfo>();

	/// <summary>
	/// 進入遊戲場景後, 向伺服器要求最新的活動清單
	/// </summary>
	public void SendUpdateActionListInfo()
	{
		WL.GameManager.FConnect.SedMessage(C_ListType, C_Cmd_List);
	}

	/// <summary>
	/// 90-1 活動清單 : [活動編號, 狀態, 名字長度, 名字] 重複
	/// 90-2 活動狀態 : [活動編號, 狀態]
	/// </summary>
	public void RevCommand(string strPacket, ref int iPos, byte byKind)
	{
		switch (byKind)
		{
			case C_Cmd_List:
				m_tActivity.Clear();
				// Entries are read until the packet ends; when an ID repeats, its last entry is
				// kept.
				while (iPos < strPacket.Length)
				{
					ushort wID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
					CActivityInfo cInfo = new CActivityInfo();
					cInfo.State = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
					cInfo.Name = Game.Logic.CHumManage.PacketReadName(strPacket, ref iPos);
					m_tActivity[wID] = cInfo;
				}
				break;
			case C_Cmd_State:
				ushort wActID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
				byte byState = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
				CActivityInfo cAct;
				// A state for an ID not in the list is ignored, so updates that arrive before the
				// full list are dropped.
				if (!m_tActivity.TryGetValue(wActID, out cAct))
					break;
				// The message appears only on a change into the active state, not when an active
				// state is repeated.
				if (byState == C_State_Active && cAct.State != C_State_Active && WL.GameManager.FlyMsgManager != null)
					WL.GameManager.FlyMsgManager.AddMsg("活動「" + cAct.Name + "」開始了");
				cAct.State = byState;
				break;
		}
	}

	public override void ResetOnLogout()
	{
		m_tActivity.Clear();
	}
}
