/*
 * Chat area on the main screen, kept as a static instance. Each frame it takes everything in
 * WL.GameManager.ChatListBuff and decodes each entry as [kind byte, sender int, text]. System
 * messages (kind 0) are colored green and all others white, then added to a list capped at 50
 * lines and shown in one label. It also shows or hides the content area, and shows the
 * private-chat name only on the private tab.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Connect;
using Game.Utility;

/// <summary>
/// 主畫面上的聊天訊息區 : 顯示訊息、切換頁籤、密語對象
/// </summary>
public class CUI_ChatMsgForm : MonoBehaviour
{
	// 最多保留的訊息行數
	private const int C_MaxMsgLine = 50;
	// 密語的頁籤
	private const int C_PrivateTab = 2;

	public static CUI_ChatMsgForm instance = null;

	private List<string> m_tMsgList = new List<string>();
	private UILabel m_LabMsg;
	private UILabel m_LabPrivateName;
	private GameObject m_goContent;
	private int m_iTabKind = 0;

	/// <summary>
	/// 目前的頁籤 (0 全部, 2 密語)
	/// </summary>
	public int TabKind
	{
		get { return m_iTabKind; }
		set
		{
			m_iTabKind = value;
			// The private name label is visible only on tab 2.
			g_Func.SetGOActive(m_LabPrivateName, m_iTabKind == C_PrivateTab);
		}
	}

	void Awake()
	{
		instance = this;
		m_LabMsg = g_Func.GetChildComponent<UILabel>(gameObject, "Label_ChatMsg");
		m_LabPrivateName = g_Func.GetChildComponent<UILabel>(gameObject, "Label_PrivateName");
		GameObject goContent = g_Func.FindObjChild(gameObject, "Content");
		// Falls back to this object if no Content child exists, so SwitchActive then hides the
		// whole form.
		m_goContent = (goContent != null) ? goContent : gameObject;
	}

	void Update()
	{
		// 取出收到的聊天與系統訊息 : [種類, 發話者ID, 文字], 種類 0 為系統訊息
		List<string> tBuff = WL.GameManager.ChatListBuff;
		if (tBuff.Count == 0)
			return;
		// Takes a copy and then clears the buffer, so each entry is shown once.
		string[] aryMsg = tBuff.ToArray();
		tBuff.Clear();
		WL.GameManager.IsGetChatPack = false;
		for (int i = 0; i < aryMsg.Length; i++)
		{
			int iPos = 0;
			byte byKind = CBaseConnect.PacketReadOne<byte>(aryMsg[i], ref iPos);
			int iID = CBaseConnect.PacketReadOne<int>(aryMsg[i], ref iPos);
			string strMsg = GTransWordsFunc.ToString(aryMsg[i].Substring(iPos));
			if (byKind == 0)
				Add(iID, strMsg, 0, 255, 0);
			else
				Add(iID, strMsg, 255, 255, 255);
		}
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	/// <summary>
	/// 加入一行訊息
	/// </summary>
	public void Add(int iID, string strMsg, byte byR, byte byG, byte byB)
	{
		if (string.IsNullOrEmpty(strMsg))
			return;
		// NGUI color tag. For example, 0,255,0 with "hi" gives "[00FF00]hi[-]".
		m_tMsgList.Add(string.Format("[{0:X2}{1:X2}{2:X2}]{3}[-]", byR, byG, byB, strMsg));
		// Drops the oldest line, keeping the list at 50 lines.
		if (m_tMsgList.Count > C_MaxMsgLine)
			m_tMsgList.RemoveAt(0);
		// The whole label text is rebuilt on every add.
		g_Func.SetLabelShow(m_LabMsg, string.Join("\n", m_tMsgList.ToArray()));
	}

	/// <summary>
	/// 打開或收起訊息區
	/// </summary>
	public void SwitchActive(bool bActive)
	{
		g_Func.SetGOActive(m_goContent, bActive);
	}

	/// <summary>
	/// 加入密語對象
	/// </summary>
	public void OnAddPrivateBtn(string strName, bool bSelect)
	{
		if (string.IsNullOrEmpty(strName))
			return;
		g_Func.SetLabelShow(m_LabPrivateName, strName);
		// The tab switches to private only when bSelect is true. Otherwise only the name changes.
		if (bSelect)
			TabKind = C_PrivateTab;
	}
}
