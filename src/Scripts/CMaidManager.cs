/*
 * Handles maid furniture services, message group 76. When the show flag is set, SetMaidShow asks
 * the server for the service menu of furniture MaidFurIdx. RevMaidCommand shows the returned names
 * in a choice dialog. The choice is sent back as a 1-based number, and the result text comes back
 * as a short message. Picking or closing the menu clears the show flag, so a new menu request
 * needs the flag set again first.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Logic;
using Game.Connect;

/// <summary>
/// 女僕家具 : 點女僕家具時向伺服器要服務清單, 選擇後送出 (大類 76)
/// </summary>
public class CMaidManager : MonoBehaviour
{
	private const byte C_MaidType = 76;
	private const byte C_Cmd_Menu = 1;		//服務清單
	private const byte C_Cmd_Select = 2;	//選擇服務 / 結果

	private static CMaidManager m_cInstance = null;

	//使用中的女僕家具
	public ushort MaidFurIdx = 0;
	//要顯示女僕服務
	public bool MaidManagerShowFlag = false;

	/// <summary>
	/// 掛在遊戲主物件上, 第一次取用時產生
	/// </summary>
	public static CMaidManager Instance
	{
		// Reuses a CMaidManager already on the game manager's object, or adds one. It returns null
		// while there is no game manager.
		get
		{
			if (m_cInstance == null && WL.GameManager != null)
			{
				m_cInstance = WL.GameManager.gameObject.GetComponent<CMaidManager>();
				if (m_cInstance == null)
					m_cInstance = WL.GameManager.gameObject.AddComponent<CMaidManager>();
			}
			return m_cInstance;
		}
	}

	/// <summary>
	/// 1 : 向伺服器要女僕家具的服務清單; 0 : 關閉
	/// </summary>
	public void SetMaidShow(int iKind)
	{
		// A request is sent only when the flag was already set. A zero kind or an unset flag just
		// clears it.
		if (iKind == 0 || !MaidManagerShowFlag)
		{
			MaidManagerShowFlag = false;
			return;
		}
		WL.GameManager.FConnect.SedMessage(C_MaidType, C_Cmd_Menu, CBaseConnect.WordToChar(MaidFurIdx));
	}

	/// <summary>
	/// 76-1 服務清單 : [項目數, (名稱長度, 名稱)...]
	/// 76-2 服務結果 : [訊息長度, 訊息]
	/// </summary>
	public void RevMaidCommand(string strPacket, ref int iPos, byte byKind)
	{
		switch (byKind)
		{
			case C_Cmd_Menu:
				// Every name is read even when the menu will not be shown, so iPos ends after the
				// whole list.
				byte byCount = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
				List<string> tList = new List<string>();
				for (int i = 0; i < byCount; i++)
					tList.Add(CHumManage.PacketReadName(strPacket, ref iPos));
				// The dialog opens only if the flag is still set, so a reply that arrives after
				// the menu was closed is dropped.
				if (MaidManagerShowFlag && tList.Count > 0)
					UIHandle.Se_TalkMsgFormPlus.showMsg(OnSelectService, OnCloseMenu, "女僕能為您做什麼呢?", tList);
				break;
			case C_Cmd_Select:
				UIHandle.AC_shortMsgForm.showMsg(CHumManage.PacketReadName(strPacket, ref iPos), 2f);
				break;
		}
	}

	private void OnSelectService(int iSelect)
	{
		// The dialog gives a 0-based choice and the server gets a 1-based number, so the first
		// item is sent as 1 after the furniture index.
		WL.GameManager.FConnect.SedMessage(C_MaidType, C_Cmd_Select, CBaseConnect.WordToChar(MaidFurIdx) + CBaseConnect.ByteToChar((byte)(iSelect + 1)));
		MaidManagerShowFlag = false;
	}

	private void OnCloseMenu()
	{
		MaidManagerShowFlag = false;
	}
}
