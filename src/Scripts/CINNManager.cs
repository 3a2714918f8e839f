/*
 * Keeps the client's list of pets the main player has left at the inn, from message group 31. The
 * full list comes in 31-6. Later messages add, remove or swap single entries, working from the
 * main player's follower slots and from 0-based inn positions. Every handler refreshes the inn
 * form last, and only while it is visible. Logout empties the list.
 */
using System.Collections.Generic;
using Game.Logic;
using Game.Connect;

/// <summary>
/// 旅店寄放的寵物 : 主角寄放在旅店的隨從清單 (大類 31)
/// </summary>
public class CINNManager : CBaseManage
{
	//旅店中的一隻寵物
	private struct rInnFNpc
	{
		public byte Lv;
		public string Name;
	}

	private List<rInnFNpc> m_tInnFNpc = new List<rInnFNpc>();

	/// <summary>
	/// 31-6 旅店寵物清單 : [NpcID, 等級, 名字長度, 名字] 重複
	/// </summary>
	public void RevInitINNFNpc(string strPacket, ref int iPos)
	{
		m_tInnFNpc.Clear();
		// Entries repeat until the packet ends, with no count first. The NPC ID is read only to
		// move past it and is not stored.
		while (iPos < strPacket.Length)
		{
			rInnFNpc rNpc = new rInnFNpc();
			CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);	// NpcID
			rNpc.Lv = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			rNpc.Name = CHumManage.PacketReadName(strPacket, ref iPos);
			m_tInnFNpc.Add(rNpc);
		}
		RefreshForm();
	}

	/// <summary>
	/// 31-3 寵物寄放到旅店 : [寵物欄]
	/// </summary>
	public void SaveINNFNpc(string strPacket, ref int iPos)
	{
		byte byFIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		MoveToInn(byFIdx);
		RefreshForm();
	}

	/// <summary>
	/// 31-4 刪除旅店中的寵物 : [旅店編號(0起算)]
	/// </summary>
	public void DelINNFNpc(string strPacket, ref int iPos)
	{
		byte byInnIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		// An out-of-range index changes nothing, but the form is still refreshed.
		if (byInnIdx < m_tInnFNpc.Count)
			m_tInnFNpc.RemoveAt(byInnIdx);
		RefreshForm();
	}

	/// <summary>
	/// 31-5 從旅店領回寵物 : [旅店編號] (寵物資料另由 15-1 送來)
	/// </summary>
	public void SavePlayerFNpc(string strPacket, ref int iPos)
	{
		byte byInnIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		TakeFromInn(byInnIdx);
		RefreshForm();
	}

	/// <summary>
	/// 31-11 寵物與旅店寵物交換 : [寵物欄, 旅店編號]
	/// </summary>
	public void SavePlayerNpcWithBackUPInnFNpc(string strPacket, ref int iPos)
	{
		byte byFIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		byte byInnIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		// The inn entry is taken out by its index before the player's pet is added to the end of
		// the list.
		TakeFromInn(byInnIdx);
		MoveToInn(byFIdx);
		RefreshForm();
	}

	private void MoveToInn(byte byFIdx)
	{
		Cplayer cMain = WL.InGamePlayer;
		// Follower slots start at 1. Slot 0, a slot past the follower array, or an empty slot is
		// ignored.
		if (cMain == null || byFIdx < 1 || byFIdx >= cMain.Npc.Length || cMain.Npc[byFIdx] == null)
			return;
		rInnFNpc rNpc = new rInnFNpc();
		rNpc.Lv = cMain.Npc[byFIdx].Lv;
		rNpc.Name = cMain.Npc[byFIdx].Name;
		m_tInnFNpc.Add(rNpc);
		// Level and name are copied into the inn list before the follower is removed from the
		// player.
		cMain.DelFollowNpcFIdx(byFIdx);
	}

	private void TakeFromInn(byte byInnIdx)
	{
		if (byInnIdx >= m_tInnFNpc.Count)
			return;
		// The name is read for the notice before the entry is removed.
		UIHandle.AC_shortMsgForm.showMsg(m_tInnFNpc[byInnIdx].Name + " 從旅店回來了", 1.5f);
		m_tInnFNpc.RemoveAt(byInnIdx);
	}

	private void RefreshForm()
	{
		if (UIHandle.INNForm != null && UIHandle.INNForm.Visible)
			UIHandle.INNForm.OnShowStateChange();
	}

	public override void ResetOnLogout()
	{
		m_tInnFNpc.Clear();
	}
}
