/*
 * Runs an in-game debug console. Start finds the hidden Console child and, by path, its input
 * labels, sub-panels and buttons. It binds button clicks to methods of this component, then hides
 * the sub-forms and raises their panel depth above the root panel. Each public handler reads the
 * text typed into those labels, parses it, and either sends a message through
 * WL.GameManager.FConnect.SedMessage or flips a flag on a game manager. Sub-forms added to
 * m_FormList act as a group, so toggling one open closes the others. Start must run before any
 * handler, because the label and panel fields it fills are null until then.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Game.Logic;
using Game.Connect;
using Game.Data;
using Game.Type;
using Game.Utility;


public class CDebugForm : MonoBehaviour
{
	/// <summary>
	/// Root of the console. Appear and DisAppear toggle it, and Update reads its activeSelf. If
	/// Start finds no Console child it stays null, and Update only avoids it because Label_NowScene
	/// is then null too.
	/// </summary>
	private GameObject objConsole;


	private Transform trConsole;
	private UILabel Label_Num;
	private UILabel Label_MapX;
	private UILabel Label_MapY;
	private UILabel Label_NowScene;

	private UILabel Label_Sty;
	private UILabel Label_Item1;
	private UILabel Label_Item2;
	
	private UILabel Label_LastMemory;
	
	/// <summary>
	/// Text of the memory-mode button. Start and SetAutoCheckMemory both set it from
	/// MemoryManager.AutoCheck with the same expression, so it tracks the flag.
	/// </summary>
	private UILabel Label_SetMemory;
	
	private UILabel Label_MarkID;
	private UILabel Label_Quantity;
	private UILabel Label_FnpcID;
	private UILabel Label_Money;

    /// <summary>
    /// Parent of the mark ID and quantity inputs. It is registered in m_FormList, so opening
    /// another sub-form hides it.
    /// </summary>
    private UIPanel m_Parent_ModifyMark;
    private UIPanel m_Parent_AddFnpcForm;
    private UIPanel m_Parent_GoldForm;
    /// <summary>
    /// Panel with the card serial and password inputs. Btn_OpenMyCardSerial and its Cancel button
    /// both toggle it, and OnClickSendMyCardMsg always hides it on exit.
    /// </summary>
    private UIPanel m_Pnl_MyCardSerialForm;

    //刪除角色上架
    private UIPanel DelRolePnl;
    /// <summary>
    /// Has five slots, but Start fills only slots 1 to 4 and slot 0 is never read. Going by
    /// DoDeleteRole's messages, 1 and 2 hold the password and its confirmation, and 3 and 4 the
    /// secret code and its confirmation.
    /// </summary>
    private UIInput[] InputPw2 = new UIInput[5];
    /// <summary>
    /// Role index typed into the delete-role panel. DoDeleteRole parses it as a byte.
    /// </summary>
    private UIInput InpRoleIdx = null;

    //Debug表單隸屬關係串列
    List<GameObject> m_FormList = new List<GameObject>();

	void Start()
	{
		// The path is relative to this object. Every other lookup below hangs off this Console
		// child.
		trConsole = transform.FindChild("Console");

		// Without a Console child nothing below runs and no button is bound, not even Btn_Debug,
		// so the console can never be opened.
		if(!trConsole)
		{
			return;
		}

		objConsole = trConsole.gameObject;

		// The console starts hidden. Only the Btn_Debug click, which calls Appear, shows it.
		g_Func.SetGOActive(objConsole, false);

		// Each label is looked up by a fixed path under Console/Grid1. A missing path leaves that
		// field null.
		Transform trLabel = transform.FindChild("Console/Grid1/Input_Num/Label");
		if (trLabel != null)
			Label_Num = trLabel.GetComponent<UILabel>();

		trLabel = transform.FindChild("Console/Grid1/Input_MapX/Label");
		if (trLabel != null)
			Label_MapX = trLabel.GetComponent<UILabel>();

		trLabel = transform.FindChild("Console/Grid1/Input_MapY/Label");
		if (trLabel != null)
			Label_MapY = trLabel.GetComponent<UILabel>();

		trLabel = transform.FindChild("Console/Grid1/Input_Sty/Label");
		if (trLabel != null)
			Label_Sty = trLabel.GetComponent<UILabel>();

		trLabel = transform.FindChild("Console/Grid1/Input_LastMemory/Label");
		if (trLabel != null)
			Label_LastMemory = trLabel.GetComponent<UILabel>();

		trLabel = transform.FindChild("Console/Grid1/Btn_SwitchCheckMemory/Label");
		if (trLabel != null)
		{
			Label_SetMemory = trLabel.GetComponent<UILabel>();

			// Sets the starting text to match the current detection mode, before the player can
			// press the button.
			if (Label_SetMemory != null)
				Label_SetMemory.text = WL.GameManager.MemoryManager.AutoCheck ? "目前自動偵測記憶體" : "目前手動設定記憶體";
		}

		trLabel = transform.FindChild("Console/Grid1/Input_Item1/Label");
		if (trLabel != null)
			Label_Item1 = trLabel.GetComponent<UILabel>();

		trLabel = transform.FindChild("Console/Grid1/Input_Item2/Label");
		if (trLabel != null)
			Label_Item2 = trLabel.GetComponent<UILabel>();


		//-------- Label_NowScene ---------
		trLabel = transform.FindChild("Console/Grid1/Input_Item2/Label");
		
		if(trConsole != null)
		{
			// Label_NowScene is a direct child of Console, not under Grid1.
			trLabel = trConsole.FindChild("Label_NowScene");
		}
		
		if(trLabel)
		{
			Label_NowScene = trLabel.GetComponent<UILabel>();
		}

        //-------- DelRolePnl --------
        {
            trLabel = trConsole.FindChild("Pnl_DelRole");
            if (trLabel)
            {
                DelRolePnl = trLabel.GetComponent<UIPanel>();
                // The panel starts hidden. DoDeleteRole uses its active state as a two-click flow:
                // the first click shows the panel, the second hides it and submits.
                g_Func.SetGOActive(DelRolePnl, false);

                for (int i = 1; i <= 4; i++)
                {
                    // Binds Input_Password1 to Input_Password4 to slots 1 to 4 of InputPw2.
                    InputPw2[i] = g_Func.GetChildComponent<UIInput>(DelRolePnl.gameObject, "Input_Password" + i.ToString());
                }
                InpRoleIdx = g_Func.GetChildComponent<UIInput>(DelRolePnl.gameObject, "Input_RoleIdx");
            }
        }
        //------- Parent_ModifyMark -------
        {
            m_Parent_ModifyMark = g_Func.GetChildComponent<UIPanel>(trConsole.gameObject, "Parent_ModifyMark");
            if (m_Parent_ModifyMark)
            {
                // Adding the form to m_FormList is what lets CloseOtherForm hide it when a sibling
                // form opens.
                m_FormList.Add(m_Parent_ModifyMark.gameObject);

                //找Label_MarkID
                Label_MarkID = g_Func.GetChildComponent<UILabel>(m_Parent_ModifyMark.gameObject, "Input_ID/Label");
                //找Label_Quantity
                Label_Quantity = g_Func.GetChildComponent<UILabel>(m_Parent_ModifyMark.gameObject, "Input_Quantity/Label");
            }
        }
        //------- Parent_AddFnpcForm -------
        {
            m_Parent_AddFnpcForm = g_Func.GetChildComponent<UIPanel>(trConsole.gameObject, "Parent_AddFnpcForm");
            if (m_Parent_AddFnpcForm)
            {
                m_FormList.Add(m_Parent_AddFnpcForm.gameObject);

                //找Label_FnpcID
                Label_FnpcID = g_Func.GetChildComponent<UILabel>(m_Parent_AddFnpcForm.gameObject, "Input_ID/Label");
            }
        }
        //------- Parent_GoldForm -------
        {
            m_Parent_GoldForm = g_Func.GetChildComponent<UIPanel>(trConsole.gameObject, "Parent_GoldForm");
            if (m_Parent_GoldForm)
            {
                m_FormList.Add(m_Parent_GoldForm.gameObject);

                //找Label_Money
                Label_Money = g_Func.GetChildComponent<UILabel>(m_Parent_GoldForm.gameObject, "Input_Money/Label");
            }
        }
        //-------- m_Pnl_MyCardSerialForm ----------
        g_Func.UIBtnAddClickMethod(trConsole.gameObject, "Btn_OpenMyCardSerial", this, "TriggerMyCardPnl");
        m_Pnl_MyCardSerialForm = g_Func.GetChildComponent<UIPanel>(trConsole.gameObject, "Pnl_MyCardSerial");
        if (m_Pnl_MyCardSerialForm)
        {
            // OK sends the card message. Cancel calls the same toggle as the open button, so on a
            // shown panel it hides it.
            g_Func.UIBtnAddClickMethod(m_Pnl_MyCardSerialForm.gameObject, "Btn_OK", this, "OnClickSendMyCardMsg");
            g_Func.UIBtnAddClickMethod(m_Pnl_MyCardSerialForm.gameObject, "Btn_Cancel", this, "TriggerMyCardPnl");
        }

        // UIBtnAddClickMethod takes the handler as a method-name string, so renaming any handler
        // bound here means updating the matching string too.
        g_Func.UIBtnAddClickMethod(trConsole.gameObject, "Btn_FriendForm", this, "OpenFriendForm");
        //場景上接好的按鈕
        g_Func.UIBtnAddClickMethod(gameObject, "Btn_Debug", this, "Appear");
        g_Func.UIBtnAddClickMethod(trConsole.gameObject, "Btn_PKSwitch", this, "PKSwitch");
        g_Func.UIBtnAddClickMethod(trConsole.gameObject, "Btn_Gold", this, "Debug_TriggerAppearGoldForm");
        g_Func.UIBtnAddClickMethod(trConsole.gameObject, "Btn_AddGold", this, "AddGold", true);
        g_Func.UIBtnAddClickMethod(trConsole.gameObject, "Btn_SwitchCheckMemory", this, "SetAutoCheckMemory", true);
        g_Func.UIBtnAddClickMethod(trConsole.gameObject, "Btn_SetLastMemory", this, "SetLastMemory", true);

        // Passing null hides every registered sub-form, since no entry equals null.
        CloseOtherForm(null);
        // Must run after the sub-panels are found. It lifts the depth of Console's child panels so
        // they draw above the root panel.
        UpAllSubPanelDepth();
    }

	void Update()
	{
		// Checked in this order: the label exists, the console is shown, and a player is in game.
		// The text only refreshes while someone can see it.
		if (Label_NowScene && objConsole.activeSelf && WL.InGamePlayer != null) {
			Cplayer data = WL.InGamePlayer;
			// Shows the absolute values of MapX and MapY. For example, MapX -30 is shown as X:30.
			Label_NowScene.text = "目前場景:" + data.SceneNum + ", X:" + Mathf.Abs(data.MapX) + ", Y:" + Mathf.Abs(data.MapY); 
		}
	}
	
	/// <summary>
	/// 出現
	/// </summary>
	public void Appear()
	{
		// Both toggle labels are refreshed on each opening, so they reflect flags changed while
		// the console was closed.
		g_Func.SetGOActive(objConsole, true);

        RefreshPkBtn();
        RefreshTeamBtn();
	}
	
	/// <summary>
	/// 消失
	/// </summary>
	public void DisAppear()
	{
		g_Func.SetGOActive(objConsole, false);
	}
	
	/// <summary>
	/// 傳送人
	/// </summary>
	public void Transport()
	{
		ushort num;
		// Non-numeric text, negative numbers and values above 65535 all fail ushort.TryParse and
		// end the method without sending.
		if (!ushort.TryParse( Label_Num.text, out num ))
			return;

		ushort x;
		if (!ushort.TryParse( Label_MapX.text, out x ))
			return;

		ushort y;
		if (!ushort.TryParse( Label_MapY.text, out y ))
			return;

		// Sends scene, x and y as three WordToChar pieces in that order, for example 12, 30, 40,
		// then changes the local scene to the same values.
		WL.GameManager.FConnect.SedMessage(E_CSendMsg.DEBUG2, CBaseConnect.WordToChar(num) + CBaseConnect.WordToChar(x) + CBaseConnect.WordToChar(y));
		WL.GameManager.HumManage.DoChangeScene(num, x, y);
	}
	
	/// <summary>
	/// 斷線
	/// </summary>
	public void DisconnectToLogin()
	{
		WL.GameManager.DisconnectToLogin();
	}
	
	/// <summary>
	/// 顯示Block
	/// </summary>
	public void ShowBlock()
	{
		// Each call flips the map's block display. A second call restores the previous state.
		WL.GameManager.MapManage.isShowBlock = !WL.GameManager.MapManage.isShowBlock;
	}
	
	/// <summary>
	/// 顯示Debug訊息
	/// </summary>
	public void ShowDebugLog()
	{
		// Toggles the on-screen debug log flag on the game manager.
		WL.GameManager.fShowDebugLogOnScreen = !WL.GameManager.fShowDebugLogOnScreen;
	}
	
	/// <summary>
	/// +HPSP
	/// </summary>
	public void AddHPSP()
	{
		// The first byte picks the role: 0 here, and the NPC role-type index in the loop below.
		// The second byte is the number of type/value pairs that follow: 2 here (HP then SP), and
		// 1 in AddOneRoleLevel. Each value is the role's maximum, so HP and SP are refilled to
		// full.
		WL.GameManager.FConnect.SedMessage(
			E_CSendMsg.GM_COMMAND_REQ,
			E_Com_GM.BASE_CTRL_REQ,
			CBaseConnect.ByteToChar(0) +
			CBaseConnect.ByteToChar(2) +
			CBaseConnect.ByteToChar((byte)E_Update_Info.INFO_HP) +
			CBaseConnect.IntToChar(WL.InGamePlayer.MaxHp) +
			CBaseConnect.ByteToChar((byte)E_Update_Info.INFO_SP) +
			CBaseConnect.IntToChar(WL.InGamePlayer.MaxSp));

		// Walks role types NPC_1 to NPC_4 inclusive. Empty NPC slots get no message.
		for (byte i = (byte)E_Role_Type.ROLE_TYPE_NPC_1; i <= (byte)E_Role_Type.ROLE_TYPE_NPC_4; i++)
		{
			if (null != WL.InGamePlayer.Npc[i])
			{
				WL.GameManager.FConnect.SedMessage(
					E_CSendMsg.GM_COMMAND_REQ,
					E_Com_GM.BASE_CTRL_REQ,
					CBaseConnect.ByteToChar(i) +
					CBaseConnect.ByteToChar(2) +
					CBaseConnect.ByteToChar((byte)E_Update_Info.INFO_HP) +
					CBaseConnect.IntToChar(WL.InGamePlayer.Npc[i].MaxHp) +
					CBaseConnect.ByteToChar((byte)E_Update_Info.INFO_SP) +
					CBaseConnect.IntToChar(WL.InGamePlayer.Npc[i].MaxSp));
			}
		}
	}
	
	/// <summary>
	/// 播放SPI
	/// </summary>
	public void PlaySty()
	{
        // The console is hidden after playback starts so it does not cover the movie.
        WL.GameManager.MovieDataMgr.CallPlayMovie( Label_Sty.text, E_MovieState.DebugPlaying );
		DisAppear();
	}

	/// <summary>
	/// 離開SPI
	/// </summary>
	public void LeaveSty()
	{
		// Pairs with PlaySty, which starts playback in the DebugPlaying state.
		WL.GameManager.MovieDataMgr.DebugCallEndMovie();
	}

	/// <summary>
	/// 戰鬥勝利
	/// </summary>
	public void WIN()
	{
		WL.GameManager.FightManage.DebugSendWin();
	}

	/// <summary>
	/// 戰鬥失敗
	/// </summary>
	public void LOSE()
	{
		WL.GameManager.FightManage.DebugSendLose();
	}

	public void PushCamera()
	{
		// Does nothing when no CFightUI instance exists. Otherwise each call flips IsPushCamera.
		if (CFightUI.Instance != null)
			CFightUI.Instance.IsPushCamera = !CFightUI.Instance.IsPushCamera;
	}
	
	/// <summary>
	/// 給予道具1
	/// </summary>
	public void AddItem1()
	{
        // ushort.Parse throws on non-numeric or out-of-range text, unlike the TryParse calls
        // elsewhere in this class. The payload is item1 word, item2 word, then the bytes 1 and 0.
        WL.GameManager.FConnect.SedMessage(E_CSendMsg.MAP_MANAGE, E_CMapSMsg.N_MAP_QUEST_GIVE, CBaseConnect.WordToChar(ushort.Parse(Label_Item1.text)) + CBaseConnect.WordToChar(ushort.Parse(Label_Item2.text)) + CBaseConnect.ByteToChar(1) + CBaseConnect.ByteToChar(0));
	}
	
	/// <summary>
	/// 給予道具2
	/// </summary>
	public void AddItem2()
	{
        // Identical to AddItem1 except the first trailing byte is 2 instead of 1.
        WL.GameManager.FConnect.SedMessage(E_CSendMsg.MAP_MANAGE, E_CMapSMsg.N_MAP_QUEST_GIVE, CBaseConnect.WordToChar(ushort.Parse(Label_Item1.text)) + CBaseConnect.WordToChar(ushort.Parse(Label_Item2.text)) + CBaseConnect.ByteToChar(2) + CBaseConnect.ByteToChar(0));
	}

	/// <summary>
	/// PK開關
	/// </summary>
	public void PKSwitch()
	{
		if (Flags.Systems != null)
		{
			// SwitchPKFlag returns the new mode. Mode 1 sets the label to 關閉PK (turn PK off); any
			// other value sets 打開PK (turn PK on).
			byte mode = Flags.Systems.SwitchPKFlag();
			string str = "打開PK";
			if (mode == 1)
				str = "關閉PK";

			// UIButton.current is the button whose click is being handled, so this label update
			// relies on the method running from a button click.
			SwitchBtnLabel(UIButton.current.gameObject, str);
		}
	}

    private void SwitchBtnLabel(GameObject btnObj, string strLabel)
    {
        // Collects every UILabel under the button, nested ones included, and writes the same text
        // to each.
        UILabel[] labels = btnObj.GetComponentsInChildren<UILabel>();

        for (int i = 0; i < labels.Length; ++i)
        {
            labels[i].text = strLabel;
        }
    }


    private void RefreshPkBtn()
    {
        if (Flags.Systems != null)
        {
            Transform btnTran = trConsole.FindChild("Btn_PKSwitch");
            if (btnTran != null)
            {
                string str = "打開PK";
                // Reads the same PK slot of SwitchFlagAry that SwitchPKFlag changes, so the label
                // text matches PKSwitch's rule.
                if (Flags.Systems.SwitchFlagAry[Flags.CON_SYSTEMS_PK_FLAG] == 1)
                {
                    str = "關閉PK";
                }
                SwitchBtnLabel(btnTran.gameObject, str);
            }
        }
    }

	/// <summary>
	/// 組隊開關
	/// </summary>
    public void TeamSwitch()
    {
        if (Flags.Systems != null)
        {
            // Same pattern as PKSwitch, using the team flag and the 打開組隊 / 關閉組隊 texts.
            byte mode = Flags.Systems.SwitchTeamFlag();
            string str = "打開組隊";
            if (mode == 1)
                str = "關閉組隊";

            SwitchBtnLabel(UIButton.current.gameObject, str);
        }
    }

    private void RefreshTeamBtn()
    {
        if (Flags.Systems != null)
        {
            Transform btnTran = trConsole.FindChild("Btn_TeamSwitch");
            if (btnTran != null)
            {
                string str = "打開組隊";
                // Reads the team slot of SwitchFlagAry that SwitchTeamFlag changes.
                if (Flags.Systems.SwitchFlagAry[Flags.CON_SYSTEMS_TEAM_FLAG] == 1)
                {
                    str = "關閉組隊";
                }
                SwitchBtnLabel(btnTran.gameObject, str);
            }
        }
    }

    public void DoDeleteRole()
    {
        if (!DelRolePnl)
            return;
        // All four password inputs must have been found by Start, or the method does nothing.
        if (!InputPw2[1] || !InputPw2[2] || !InputPw2[3] || !InputPw2[4])
            return;

        if (!DelRolePnl.gameObject.activeSelf)
        {
            g_Func.SetGOActive(DelRolePnl, true);
            return;
        }
        // The panel closes on every second click, whether or not the checks below pass.
        g_Func.SetGOActive(DelRolePnl, false);

        byte RoleIndex = 0;
        // Any text that parses as a byte, 0 to 255, passes. Only non-numeric or out-of-range text
        // shows the 1 (left) or 2 (right) hint.
        if (!byte.TryParse(InpRoleIdx.value, out RoleIndex))
        {
            UIHandle.AC_shortMsgForm.showMsg("請輸入1(左)或2(右)", 1f);
            return;
        }

        // Checks run in a fixed order: all four entries filled, each at least 6 characters, each
        // at most 10, the confirmations match, and the password differs from the secret code. The
        // first failure shows one message and stops.
        if (InputPw2[1].value == string.Empty)
        {
            UIHandle.AC_shortMsgForm.showMsg("密碼未輸入", 1f);
            return;
        }
        if (InputPw2[2].value == string.Empty)
        {
            UIHandle.AC_shortMsgForm.showMsg("確認密碼未輸入", 1f);
            return;
        }
        if (InputPw2[3].value == string.Empty)
        {
            UIHandle.AC_shortMsgForm.showMsg("暗碼未輸入", 1f);
            return;
        }
        if (InputPw2[4].value == string.Empty)
        {
            UIHandle.AC_shortMsgForm.showMsg("確認暗碼未輸入", 1f);
            return;
        }
        if (InputPw2[1].value.Length < 6)
        {
            UIHandle.AC_shortMsgForm.showMsg("輸入少於六個字", 1f);
            return;
        }
        if (InputPw2[2].value.Length < 6)
        {
            UIHandle.AC_shortMsgForm.showMsg("輸入少於六個字", 1f);
            return;
        }
        if (InputPw2[3].value.Length < 6)
        {
            UIHandle.AC_shortMsgForm.showMsg("輸入少於六個字", 1f);
            return;
        }
        if (InputPw2[4].value.Length < 6)
        {
            UIHandle.AC_shortMsgForm.showMsg("輸入少於六個字", 1f);
            return;
        }
        if (InputPw2[1].value.Length > 10)
        {
            UIHandle.AC_shortMsgForm.showMsg("密碼必須十個字以下", 1f);
            return;
        }
        if (InputPw2[2].value.Length > 10)
        {
            UIHandle.AC_shortMsgForm.showMsg("密碼必須十個字以下", 1f);
            return;
        }
        if (InputPw2[3].value.Length > 10)
        {
            UIHandle.AC_shortMsgForm.showMsg("密碼必須十個字以下", 1f);
            return;
        }
        if (InputPw2[4].value.Length > 10)
        {
            UIHandle.AC_shortMsgForm.showMsg("密碼必須十個字以下", 1f);
            return;
        }
        if (InputPw2[1].value != InputPw2[2].value)
        {
            UIHandle.AC_shortMsgForm.showMsg("兩組密碼不相同", 1f);
            return;
        }
        if (InputPw2[3].value != InputPw2[4].value)
        {
            UIHandle.AC_shortMsgForm.showMsg("兩組暗碼不相同", 1f);
            return;
        }
        if (InputPw2[1].value == InputPw2[3].value)
        {
            UIHandle.AC_shortMsgForm.showMsg("暗碼與密碼不得相同", 1f);
            return;
        }
        // Payload layout is role byte, password length byte, password, code length byte, code. For
        // example, role 1 with password abcdef starts ByteToChar(1) + ByteToChar(6) + abcdef. The
        // earlier checks keep each length at 10 or less, so the byte casts hold the value.
        string strmsg = CBaseConnect.ByteToChar(RoleIndex) + CBaseConnect.ByteToChar((byte)InputPw2[1].value.Length) + InputPw2[1].value +
                                                  CBaseConnect.ByteToChar((byte)InputPw2[3].value.Length) + InputPw2[3].value;

        WL.GameManager.FConnect.SedMessage(E_CSendMsg.NPC_SHOP, (byte)2, strmsg);
    }

	public void OpenExchangeForm()
	{
		CUI_Exchange exchangeForm = UIHandle.UI_ExchangeForm;
		if (exchangeForm != null)
		{
			exchangeForm.TriggerAppear();
			// Both calls run only when the exchange form exists, after it is toggled, and both use
			// the same shop name.
			GoogleIAB.queryInventory( CExchangeData.InAppBillingShopName );
			GoogleIAB.consumeProducts( CExchangeData.InAppBillingShopName );
		}
	}

    /// <summary>
    /// 出現標記列表
    /// </summary>
    public void Debug_TriggerAppearMarkForm()
    {
        if (m_Parent_ModifyMark)
        {
            // Flips this form first, then hides every other registered form. Passing this form
            // keeps it as it is.
            m_Parent_ModifyMark.gameObject.SetActive( !m_Parent_ModifyMark.gameObject.activeSelf );
            CloseOtherForm(m_Parent_ModifyMark.gameObject);
        }
    }

    /// <summary>
    /// 加標記
    /// </summary>
    public void AddMark()
    {
        if (Label_MarkID == null)
            return;
        if (Label_Quantity == null)
            return;

        ushort MarkID = 0;
        byte Quantity = 0;
        // The mark ID must fit a ushort and the quantity a byte (0 to 255). Otherwise nothing is
        // sent.
        if (!ushort.TryParse(Label_MarkID.text, out MarkID))
            return;
        if (!byte.TryParse(Label_Quantity.text, out Quantity))
            return;

        WL.GameManager.FConnect.SedMessage(
            (byte)24,
            (byte)1,
            CBaseConnect.WordToChar(MarkID) + CBaseConnect.ByteToChar(Quantity));

        // This toggles the form's visibility again, so sending from the open form closes it.
        Debug_TriggerAppearMarkForm();
    }

    /// <summary>
    /// 刪標記
    /// </summary>
    public void DelMark()
    {
        if (Label_MarkID == null)
            return;
        if (Label_Quantity == null)
            return;

        ushort MarkID = 0;
        byte Quantity = 0;
        if (!ushort.TryParse(Label_MarkID.text, out MarkID))
            return;
        if (!byte.TryParse(Label_Quantity.text, out Quantity))
            return;

        // Same payload as AddMark, only the sub-code differs: 2 here, 1 there.
        WL.GameManager.FConnect.SedMessage(
            (byte)24,
            (byte)2,
            CBaseConnect.WordToChar(MarkID) + CBaseConnect.ByteToChar(Quantity));

        Debug_TriggerAppearMarkForm();

    }


    /// <summary>
    /// 取得建議技能
    /// </summary>
    public void GetSkill()
    {
        Cplayer player = WL.InGamePlayer;
        if (player == null)
            return;

        // Elements 1 to 4 send sub-code 4 with the element byte. Any other element sends sub-code
        // 3 with an empty payload.
        if (player.Element >= 1 && player.Element <= 4)
        {
            WL.GameManager.FConnect.SedMessage(
                (byte)28,
                (byte)4,
                CBaseConnect.ByteToChar(player.Element));
        }
        else
        {
            WL.GameManager.FConnect.SedMessage(
                (byte)28,
                (byte)3,
                string.Empty);
        }
    }
	
	/// <summary>
	/// 快速掛網
	/// </summary>
    public void FastHangNet()
    {
		WL.GameManager.FConnect.SedMessage(
				E_CSendMsg.HUMAN_ROLE_MANAGE,
				E_HRoleMsg.CMSG_ROLE_OFFLINE_LEVELUP,
				string.Empty);
	}
	
	/// <summary>
	/// 快速採集
	/// </summary>
	public void FastAutoGather()
	{
		WL.GameManager.FConnect.SedMessage(
				E_CSendMsg.HUMAN_GATHER,
				E_Gather_operate_type.GET_AUTO_GATHER_TIMES,
				string.Empty);
	}

    /// <summary>
    /// 開關招魔表單
    /// </summary>
    public void Debug_TriggerAppearAddFnpcForm()
    {
        if (m_Parent_AddFnpcForm)
        {
            m_Parent_AddFnpcForm.gameObject.SetActive(!m_Parent_AddFnpcForm.gameObject.activeSelf);
            CloseOtherForm(m_Parent_AddFnpcForm.gameObject);
        }
    }

    public void AddFnpc()
    {
        if (Label_FnpcID == null)
            return;

        int FnpcID = 0;
        if (!int.TryParse(Label_FnpcID.text, out FnpcID))
            return;

        // IDs below 10000 or above 65535 are dropped. For example, 9999 and 65536 both return
        // without sending.
        if (FnpcID < 10000 || FnpcID > 65535)
            return;

        // An ID of 0 on the returned data is treated as no matching NPC, and nothing is sent.
        CNpcData data = DataMgrs.NpcData.FindOne(FnpcID);
        if (data.ID == 0)
            return;

        // The ID is sent with IntToChar, not as a word.
        WL.GameManager.FConnect.SedMessage(
            (byte)15,
            (byte)1,
            CBaseConnect.IntToChar(FnpcID));

        Debug_TriggerAppearAddFnpcForm();
    }

    /// <summary>
    /// 關其他表單
    /// </summary>
    void CloseOtherForm(GameObject tForm)
    {
        // Null entries are skipped, the given form is left alone, and only forms that are
        // currently active are deactivated.
        for (int i = 0; i < m_FormList.Count; i++)
        {
            GameObject go = m_FormList[i];

            if (go == null)
                continue;

            if (go != tForm && go.activeSelf)
                go.SetActive(false);
        }
    }

    /// <summary>
    /// 要求耐久度檢查
    /// </summary>
    public void DoAskBroken()
    {
        // Sends a single zero byte as the payload.
        WL.GameManager.FConnect.SedMessage(
            E_CSendMsg.HUMAN_GUILD,
            E_Fort_operate.FORT_CHECK_DURABLE_REQ,
            CBaseConnect.ByteToChar(0));
    }

    /// <summary>
    /// 開關金錢表單
    /// </summary>
    public void Debug_TriggerAppearGoldForm()
    {
        if (m_Parent_GoldForm)
        {
            m_Parent_GoldForm.gameObject.SetActive(!m_Parent_GoldForm.gameObject.activeSelf);
            CloseOtherForm(m_Parent_GoldForm.gameObject);
        }
    }

    /// <summary>
    /// 增加金錢
    /// </summary>
    public void AddGold()
    {
        if (Label_Money == null)
            return;

        // GetGoldQuant returns 0 for unparsable text and returns negative numbers unchanged. Both
        // fail the check below and show the range hint.
        int Quantity = GetGoldQuant();
        if (Quantity > 0)
        {
            WL.GameManager.FConnect.SedMessage(
                (byte)26,
                (byte)1,
                CBaseConnect.IntToChar(Quantity));

            Debug_TriggerAppearGoldForm();
        }
        else
        {
            // The hint uses the same 9999999 cap that GetGoldQuant clamps to.
            UIHandle.AC_shortMsgForm.showMsg(string.Format("請輸入1~{0:D}之間的數字",9999999), 2f);
        }
    }

    /// <summary>
    /// 減少金錢
    /// </summary>
    public void SubGold()
    {
        if (Label_Money == null)
            return;

        // Same flow as AddGold, with sub-code 2 instead of 1.
        int Quantity = GetGoldQuant();
        if (Quantity > 0)
        {
            WL.GameManager.FConnect.SedMessage(
                (byte)26,
                (byte)2,
                CBaseConnect.IntToChar(Quantity));

            Debug_TriggerAppearGoldForm();
        }
        else
        {
            UIHandle.AC_shortMsgForm.showMsg(string.Format("請輸入1~{0:D}之間的數字",9999999), 2f);
        }
    }

    /// <summary>
    /// 取得金錢量
    /// </summary>
    /// <returns></returns>
    int GetGoldQuant()
    {
        int Quantity = 0;
        if (Label_Money == null)
            return Quantity;
        if (!int.TryParse(Label_Money.text, out Quantity))
            return Quantity;
        if (Quantity < 0)
            return Quantity;
        // Larger amounts are clamped instead of rejected. For example, 12345678 becomes 9999999
        // and is sent.
        if (Quantity > 9999999)
            Quantity = 9999999;
        return Quantity;
    }

    /// <summary>
    /// 主角加一級
    /// </summary>
    public void AddOneRoleLevel()
    {
        Cplayer player = WL.InGamePlayer;
        if (player == null)
            return;

        // Asks gGameRuleFunc for the total experience needed for the next level and subtracts
        // current Exp. For example, a total of 5000 with Exp 4200 sends 800. A negative difference
        // sends nothing.
        byte NeedLevel = (byte)(player.Lv + 1);
        int NeedExp = (int)gGameRuleFunc.GetNeedTExp(NeedLevel, player.Degree) - player.Exp;
        if (NeedExp < 0)
            return;

        // Uses the same GM message shape as AddHPSP, with a single EXP pair.
        WL.GameManager.FConnect.SedMessage(
            E_CSendMsg.GM_COMMAND_REQ,
            E_Com_GM.BASE_CTRL_REQ,
            CBaseConnect.ByteToChar(0) +
            CBaseConnect.ByteToChar(1) +
            CBaseConnect.ByteToChar((byte)E_Update_Info.INFO_EXP) +
            CBaseConnect.IntToChar(NeedExp));
    }

    public void ClearAllItem()
    {
        // The payload is empty; the sub-code alone identifies the request.
        WL.GameManager.FConnect.SedMessage(
            (byte)23,
            (byte)1,
            string.Empty);
    }

    /// <summary>
    /// 強制繼承子物件崖數
    /// </summary>
    void UpAllSubPanelDepth()
    {
        if (!trConsole)
            return;

        // The root panel is read from this object. Without it there is no depth to compare
        // against.
        UIPanel root = transform.GetComponent<UIPanel>();
        if (!root)
            return;

        int depth = root.depth;
        int count = trConsole.childCount;
        UIPanel childPanel = null;

        for (int i = 0; i < count; i++)
        {
            Transform child = trConsole.GetChild(i);
            childPanel = child.GetComponent<UIPanel>();

            if (!childPanel)
                continue;

            // Only direct children of Console at or below the root depth are moved, to root depth
            // + 10. For example, with root depth 5, a child at 3 becomes 15 and a child at 20 is
            // unchanged.
            if (childPanel.depth <= depth)
            {
                childPanel.depth = depth + 10;
            }
        }
    }

    void TriggerMyCardPnl()
    {
        if (m_Pnl_MyCardSerialForm)
        {
            // Flips the panel's current state, so the open button and Cancel share this method.
            g_Func.SetGOActive(m_Pnl_MyCardSerialForm.gameObject, !m_Pnl_MyCardSerialForm.gameObject.activeSelf);
        }
    }

    void OnClickSendMyCardMsg()
    {
        if (!m_Pnl_MyCardSerialForm)
            return;

        // The finally block hides the panel on every exit: the early returns, the length failure,
        // a successful send, and any exception.
        try
        {
            if (!WL.InGamePlayer)
                return;

            string SerialNumber;
            string Password = string.Empty;

            UIInput input = g_Func.GetChildComponent<UIInput>(m_Pnl_MyCardSerialForm.gameObject, "Input_Serial");
            if (!input)
                return;

            SerialNumber = input.value;

            input = g_Func.GetChildComponent<UIInput>(m_Pnl_MyCardSerialForm.gameObject, "Input_Password");
            if (!input)
                return;
            Password = input.value;

            // Serial and password must each be 10 to 16 characters and the same length. For
            // example, 12 and 12 pass, while 12 and 14 show the length error.
            if (SerialNumber.Length < 10 || SerialNumber.Length > 16 ||
                Password.Length < 10 || Password.Length > 16 ||
                SerialNumber.Length != Password.Length)
            {
                UIHandle.AC_shortMsgForm.showMsg("卡號或密碼長度錯誤", 1f);
                return;
            }

            // The account comes from the in-game player. The 2 is passed through unchanged.
            WL.GameManager.SendCardAddMoney(WL.InGamePlayer.Account, 2, SerialNumber, Password);
        }
        finally
        {
            g_Func.SetGOActive(m_Pnl_MyCardSerialForm, false);
        }
    }

    //開啟好友表單
    void OpenFriendForm()
    {
        if (UIHandle.UI_FriendForm != null)
        {
            // Nothing happens when no friend form is registered on UIHandle.
            UIHandle.UI_FriendForm.TriggerAppear();
        }
    }

    //查看剩餘記憶體
    public void ShowFreeRamSize()
    {
		// The figure is shown with an MB suffix for one second.
		long FreeMemory = CMemoryManager.GetFreeMemory();
		UIHandle.AC_shortMsgForm.showMsg("剩餘記憶體(RAM): " + FreeMemory.ToString() + " MB", 1f);
    }

    //開啟或關閉自動偵測記憶體
    public void SetAutoCheckMemory()
    {
        // Each call flips the mode, and the label below is rewritten with the same expression
        // Start uses.
        if (WL.GameManager.MemoryManager != null)
            WL.GameManager.MemoryManager.AutoCheck = !WL.GameManager.MemoryManager.AutoCheck;

        if (Label_SetMemory != null)
            Label_SetMemory.text = WL.GameManager.MemoryManager.AutoCheck ? "目前自動偵測記憶體" : "目前手動設定記憶體";
    }

    //設定剩餘記憶體
    public void SetLastMemory()
    {
        // The hint does not stop the method; the typed value is still parsed and written below.
        if (WL.GameManager.MemoryManager.AutoCheck)
            UIHandle.AC_shortMsgForm.showMsg("請關閉自動偵測記憶體", 1f);

        int LastMemory = 0;
        // Text that is not an int leaves FreeMemory unchanged.
        if (!int.TryParse(Label_LastMemory.text, out LastMemory))
            return;

        if (WL.GameManager.MemoryManager != null)
            WL.GameManager.MemoryManager.FreeMemory = LastMemory;
    }

    //爆商城
    public void SendRefreshShop()
    {
	    // Sends sub-code 6 with an empty payload.
	    WL.GameManager.FConnect.SedMessage( (byte)75,
		    							(byte)6,
			    						string.Empty );
    }

	public void OpenCareerForm()
	{
        // Toggles the career form through its own TriggerAppear.
        UIHandle.CareerForm.TriggerAppear();
	}

}
