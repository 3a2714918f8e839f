/*
 * Keeps two values taken from server packets, a paid flag and an advertisement text. Once
 * mbOpenForm is set and the game manager reports InGame, the next Update shows the text in a
 * message form one time. Logout resets all three fields.
 */
using Game.Logic;
using Game.Connect;

/// <summary>
/// 廣告 : 伺服器給的廣告文字與玩家是否儲值過 (大類 106), 角色進入遊戲後顯示一次廣告
/// </summary>
public class CAdvertisementManager : CBaseManage
{
	private const byte C_Kind_Payed = 1;	//是否儲值過
	private const byte C_Kind_AdText = 2;	//廣告文字

	private bool m_bPayed = false;
	private string m_strAdText = string.Empty;

	//進入遊戲後要顯示廣告
	public bool mbOpenForm = false;

	public bool IsPayedMoney()
	{
		return m_bPayed;
	}

	/// <summary>
	/// 106-1 是否儲值過 : [儲值過]
	/// 106-2 廣告文字 : [長度, 文字]
	/// </summary>
	public void RevPacketFromGS(string strPacket)
	{
		int iPos = 0;
		// The first byte selects which field the rest of the packet fills; any other kind leaves
		// both fields unchanged.
		byte byKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		switch (byKind)
		{
			case C_Kind_Payed:
				m_bPayed = CBaseConnect.PacketReadOne<bool>(strPacket, ref iPos);
				break;
			case C_Kind_AdText:
				m_strAdText = CHumManage.PacketReadName(strPacket, ref iPos);
				break;
		}
	}

	void Update()
	{
		if (!mbOpenForm || WL.GameManager == null || !WL.GameManager.InGame)
			return;
		// The flag is cleared before the text check, so one request opens the ad at most once,
		// even when the text is empty.
		mbOpenForm = false;
		if (!string.IsNullOrEmpty(m_strAdText))
			UIHandle.Se_TalkMsgFormPlus.showMsg(null, null, m_strAdText);
	}

	public override void ResetOnLogout()
	{
		mbOpenForm = false;
		m_bPayed = false;
		m_strAdText = string.Empty;
	}
}
