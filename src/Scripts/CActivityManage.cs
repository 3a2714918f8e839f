/*
 * Handles PK matching signs and arena and tower messages through static methods.
 * OnSetBitMissionSetPKSign turns the searching indicator on, on the main form and above the
 * player's role, whenever the sign is not None. The packet handlers read their fields from the
 * packet and show short messages through UIHandle.AC_shortMsgForm. The top-three list is static,
 * rebuilt on each new list and cleared on logout.
 */
using System.Collections.Generic;
using Game.Type;
using Game.Logic;
using Game.Connect;

/// <summary>
/// 活動 : PK撮合中的標示、通天塔與擂台賽的訊息
/// </summary>
public class CActivityManage : CBaseManage
{
	//擂台賽前三名
	private static List<string> m_tVsTop3 = new List<string>();

	/// <summary>
	/// 記錄值改變時設定PK撮合標示 : 主畫面與角色頭上顯示撮合中
	/// </summary>
	public static void OnSetBitMissionSetPKSign(E_PKSign eSign)
	{
		bool bSearching = eSign != E_PKSign.None;
		// Each target is checked for null on its own, so the sign is still set when only one of
		// them exists.
		if (CMainForm.Instance != null)
			CMainForm.Instance.SetSearchingPKTargetObjActive(bSearching);
		if (WL.InGamePlayer != null && WL.InGamePlayer.Role != null)
			WL.InGamePlayer.Role.SetWaittingPKMsg(bSearching);
	}

	/// <summary>
	/// 20-55 通天塔 : [層數, 剩餘秒數]
	/// </summary>
	public static void RevTowerActiveMsg(string strPacket, ref int iPos)
	{
		byte byFloor = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		ushort wSecond = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
		UIHandle.AC_shortMsgForm.showMsg("通天塔第 " + byFloor + " 層, 剩餘 " + wSecond + " 秒", 2f);
	}

	/// <summary>
	/// 69-1 擂台賽對手 : [對手名字長度, 對手名字]
	/// </summary>
	public static void RevNewVsTeamMsg(string strPacket, ref int iPos)
	{
		string strName = CHumManage.PacketReadName(strPacket, ref iPos);
		UIHandle.AC_shortMsgForm.showMsg("擂台賽對手: " + strName, 2f);
	}

	/// <summary>
	/// 69-2 擂台賽前三名 : [名字長度, 名字, 勝場] 重複
	/// </summary>
	public static void RevNewVsTop3(string strPacket, ref int iPos)
	{
		m_tVsTop3.Clear();
		// Entries are read until the packet ends and numbered 1, 2, 3 in packet order; the list is
		// not capped at three.
		while (iPos < strPacket.Length)
		{
			string strName = CHumManage.PacketReadName(strPacket, ref iPos);
			ushort wWin = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			m_tVsTop3.Add((m_tVsTop3.Count + 1) + ". " + strName + " " + wWin + "勝");
		}
		// An empty list shows no message.
		if (m_tVsTop3.Count > 0)
			UIHandle.AC_shortMsgForm.showMsg("擂台賽排行\n" + string.Join("\n", m_tVsTop3.ToArray()), 3f);
	}

	public override void ResetOnLogout()
	{
		m_tVsTop3.Clear();
	}
}
