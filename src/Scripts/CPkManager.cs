/*
 * Keeps the client-side state for player-versus-player matching and handles its network traffic.
 * It sends CMSG_PK requests, decodes the server replies that RevPacketFromGS routes to it, and
 * pushes the results into the PK form, the main form and the guild form. Requests that could be
 * repeated are guarded by a pending flag, which is set on send and cleared when the matching reply
 * arrives or on logout. Queue membership, the queued player list, three reward slots, energy, a
 * reset countdown and a cache of up to 300 ranking entries all live here, and ranking pages show
 * four entries each. Every decoder reads from a shared cursor passed by reference, so fields must
 * be read in exactly the server's order.
 */
using System;
using System.Collections.Generic;
using Game.Type;
using Game.Type.Role;
using Role = Game.Type.Role;
using Game.Utility;
using Game.Connect;
using Game.Logic;
using UnityEngine;

/// <summary>
/// Timers here are started, checked and cancelled by method name through Invoke, IsInvoking and
/// CancelInvoke. Renaming CheckIsInPkQueue or CountTreasureResetSec therefore needs the matching
/// strings changed too.
/// </summary>
public class CPkManager : CBaseManage
{
    /// <summary>
    /// An entry in the queued player list, keyed by player ID in m_Dic_PkPlayers. Because it is a
    /// struct, a value fetched from the dictionary is a copy and must be stored back after editing,
    /// as ChangePKStatus does.
    /// </summary>
    public struct rPkPlayerInfo
    {
        /// <summary>
        /// Only LoginRevInFightInfo fills this; entries created by AddOnePlayerInfo or LoginRevInfo
        /// leave it at zero.
        /// </summary>
        public int VictoryCount;
        public bool IsPking;       
    };

    /// <summary>
    /// RequireGetReward_Pk_10RankToday passes this to ThingManage.FindEmpty before asking for the
    /// daily top-ten reward, and a result of 0 stops the request.
    /// </summary>
    const ushort C_Sample1GridItemID = 55164;		//方格小禮物盒子的物品id

    /// <summary>
    /// Number of ranking entries the cache holds. It is taken from the first ranking packet and
    /// capped at 300, which is the last usable index of m_Top_X00_Infos.
    /// </summary>
    private ushort m_uTop100_TotalNum = 0;
    /// <summary>
    /// Zero-based index of the page of four ranking entries now shown. Page p covers ranks p*4+1 to
    /// p*4+4, so page 2 shows ranks 9 to 12.
    /// </summary>
    private byte m_byTop100_NowShowingBegin_PageNum = 0;

    /// <summary>
    /// Set from the login packet and from RevOffLineFightFlag. The value 1 matches what
    /// SendOpenOffLineFight sends and 2 matches what SendCloseOffLineFight sends.
    /// </summary>
    byte m_OfflineFightFlag = 1;
    public byte OfflineFightFlag
    {
        get { return m_OfflineFightFlag; }
        set { m_OfflineFightFlag = value; }
    }

    /// <summary>
    /// Backing field for IsInPkQueue. Write it through the property so the forms and the role stay
    /// in step.
    /// </summary>
    bool m_IsInPkQueue;

    /// <summary>
    /// SendGetRewardorResetTreasureSpace reads this, possibly later from the reset confirmation UI.
    /// ClearRewardFlagInfo and the logout reset set it back to 0.
    /// </summary>
    byte bySendResetTreasureIndex;	//每次寄送指令前先暫存下來的switch

    /// <summary>
    /// CountTreasureResetSec lowers this once per second from 60 and puts it back to 60 when it
    /// reaches 0.
    /// </summary>
    byte m_byTreasureResetSec = 60;		//給通知計算剩下秒數用
    /// <summary>
    /// True after a minutes packet (kind 1) and false after the fixed-text packet (kind 2). Each
    /// countdown tick checks it to decide whether to keep counting.
    /// </summary>
    bool m_IsShowTreasureResetTime;		//這次顯示的是秒數還是整點
    public string m_ResetRewardTimestr = string.Empty;		//這次顯示的是秒數還是整點-字串結果
    public string m_NewResetRewardTimestr2 = string.Empty;	//這次最新倒數秒數提示

    /// <summary>
    /// Pending-request flags. Each is set when its request is sent and blocks a second send until a
    /// reply handler or ResetOnLogout clears it.
    /// </summary>
    bool m_IsSendingQuitQueueRequire;
    bool m_IsSendingJoinQueueRequire;
    bool m_IsSendingUseGreenDimondRegainEnergy;
    bool m_IsSendingNearByRankRequire;
    bool m_IsSendingTop10RankRequire;
    bool m_IsSendGetRewardRequire;
    bool m_IsSendingOneDayRankReWardRequire;
    /// <summary>
    /// RevResetGroupInfo sets this for the local player. It is cleared when a top-ten list with at
    /// least one entry arrives, and on logout.
    /// </summary>
    bool m_bDontShowTodayRank10;

    /// <summary>
    /// Status of each reward slot, used at indexes 1 to 3 by the loops. Index 0 is touched only by
    /// the bounds-checked single-slot handlers and the logout reset.
    /// </summary>
    public byte[] PkRewards = new byte[4];
    /// <summary>
    /// Item kind of each reward slot, indexed like PkRewards. JoinPkSequence counts a slot as full
    /// only when both its kind and its status are nonzero.
    /// </summary>
    public ushort[] TreasuresKind = new ushort[4];
    /// <summary>
    /// Ranking cache indexed by rank from 1 to 300. The decoders never fill index 0, hence the
    /// length of 301.
    /// </summary>
    T_OnePkRankStr[] m_Top_X00_Infos = new T_OnePkRankStr[301];

    #region for store pk player who join in
    /// <summary>
    /// Players known to be in the queue, keyed by player ID; only IDs that HumManage.FindPlayer
    /// resolves are added. Its count decides whether the main form shows the invite indicator.
    /// </summary>
    Dictionary<int, rPkPlayerInfo> m_Dic_PkPlayers = new Dictionary<int, rPkPlayerInfo>();
    /// <summary>
    /// Lifetime win totals per player ID. RevTotalWinNum and RefreshTotalWinNum fill it, and
    /// GetTotalWinNum reads it for the guild form.
    /// </summary>
    Dictionary<int, int> m_Dic_TotalWinNum = new Dictionary<int, int>();

    /// <summary>
    /// The public properties below expose the pending flags read-only; only this class changes
    /// them.
    /// </summary>
    public bool mIsSendingQuitQueueRequire
    {
        get { return m_IsSendingQuitQueueRequire; }
        private set { m_IsSendingQuitQueueRequire = value; }
    }

    public bool mIsSendingJoinQueueRequire
    {
        get { return m_IsSendingJoinQueueRequire; }
        private set { m_IsSendingJoinQueueRequire = value; }
    }

    public bool mIsSendingUseGreenDimondRegainEnergy
    {
        get { return m_IsSendingUseGreenDimondRegainEnergy; }
        private set { m_IsSendingUseGreenDimondRegainEnergy = value; }
    }

    public bool mIsSendingNearByRankRequire
    {
        get { return m_IsSendingNearByRankRequire; }
        private set { m_IsSendingNearByRankRequire = value; }
    }

    public bool mIsSendingTop10RankRequire
    {
        get { return m_IsSendingTop10RankRequire; }
        private set { m_IsSendingTop10RankRequire = value; }
    }

    public bool mIsSendGetRewardRequire
    {
        get { return m_IsSendGetRewardRequire; }
        private set { m_IsSendGetRewardRequire = value; }
    }

    public bool mIsSendingOneDayRankReWardRequire
    {
        get { return m_IsSendingOneDayRankReWardRequire; }
        private set { m_IsSendingOneDayRankReWardRequire = value; }
    }

    #endregion
    /// <summary>
    /// Shortcut to the local player held by WL. JoinPkSequence, QuitPkSequence and
    /// ShowMainformPKBtnMsg return early when it is null.
    /// </summary>
    Cplayer Player
    {
        get { return WL.InGamePlayer; }
    }

    //---------------------------------------------------------------
    #region Properties
    public bool IsInPkQueue
    {
        get
        {
            return m_IsInPkQueue;
        }
        // Only a real change does any work. A change switches the match state on the PK form if it
        // is visible, sets the waiting message on the player's role, and updates the main form
        // indicators.
        set
        {
            if (m_IsInPkQueue != value)
            {
                m_IsInPkQueue = value;
                if (UIHandle.UI_PkForm != null && UIHandle.UI_PkForm.GetVisible())
                {
                    UIHandle.UI_PkForm.SwitchMatchState(m_IsInPkQueue);
                }
                if (Player != null && Player.Role != null)
                {
                    Player.Role.SetWaittingPKMsg(m_IsInPkQueue);
                }
                ShowMainformPKBtnMsg();
            }
        }
    }
    #endregion


    #region Player Operations

    /// <summary>
    /// Checks that the local player may queue, then either sends the join request or shows a choice
    /// UI. Nothing is sent while an earlier join is still pending.
    /// </summary>
    public void JoinPkSequence()
    {
        if (Player == null) return;
        // Each refusal shows a one-second short message and returns before any request is built.
        if (gGameRuleFunc.IsFurSysSceneNum(Player.SceneNum))
        {
            UIHandle.AC_shortMsgForm.showMsg("小屋中無法參加PK", 1.0f);
            return;
        }
        if (Player.BodyOffId != 0)
        {
            UIHandle.AC_shortMsgForm.showMsg("變身中無法參加PK", 1.0f);
            return;
        }
        if ((Player.TeamStatus == Role.E_TeamStatus.Member) || (Player.TeamStatus == Role.E_TeamStatus.Leader))
        {
            UIHandle.AC_shortMsgForm.showMsg("組隊中無法參加PK", 1.0f);
            return;
        }
        if (!mIsSendingJoinQueueRequire && Player != null)
        {
            string RecordStr = string.Empty;
            byte EmptyTreasure = 0;

            // Slots 1 to 3 count as full when both their item kind and status are nonzero. With
            // all three full the join is refused before the energy choice, and the no-space UI is
            // told whether energy is also zero.
            for (int i = 1; i <= 3; ++i)
            {
                if (TreasuresKind[i] != 0 && PkRewards[i] != 0)
                {
                    EmptyTreasure++;
                }
            }

            // Zero energy does not block the join by itself. It adds a warning text, and the later
            // branches test only whether that text is present, not what it says.
            if (Player.Energy == 0)
            {
                RecordStr += "[00FFFFFF]活力度不足"+'\n' +"勝場和戰績不會增加";
            }
            if (EmptyTreasure == 3)
            {
                if (RecordStr == string.Empty)
                {
                    UIHandle.UI_PkForm.ShowNoTreasureSpaceUI(false);
                }
                else
                {
                    UIHandle.UI_PkForm.ShowNoTreasureSpaceUI(true);
                }
                return;
            }

            // With energy available the request goes out at once. Otherwise the energy shortage UI
            // is shown and nothing is sent here.
            if (RecordStr == string.Empty)
            {
                SendJoinPkSequence();
            }
            else
            {
                UIHandle.UI_PkForm.ShowEnergyShortageUI();
            }
        }
    }

	/// <summary>
	/// Shows a yes/no warning. Yes calls SendJoinPkSequence directly, skipping the checks in
	/// JoinPkSequence; no does nothing.
	/// </summary>
	public void CallShowNoEnergyUI()
	{
		string str = "[00FFFFFF]活力度不足"+'\n' +"勝場和戰績不會增加";
		Action yes = () => {
			SendJoinPkSequence();
		};
		Action no = () => {
			DoNothing();
		};
		UIHandle.WarningMsgForm.showMsg(yes, no, str);
	}

    /// <summary>
    /// Sends the join request with the local player's ID, marks it pending, switches the form to
    /// matching, and starts an 8-second timeout for CheckIsInPkQueue. NewPlayerInQueue cancels the
    /// timeout once the server confirms the local player. Player.ID is read without a null check,
    /// so callers must have a player in game.
    /// </summary>
    public void SendJoinPkSequence()
    {
        WL.GameManager.FConnect.SedMessage((byte)Opcodes.CMSG_PK, (byte)eCsPkId.eCsPkId_JoinQueue, CBaseConnect.IntToChar(Player.ID));
        mIsSendingJoinQueueRequire = true;

        UIHandle.UI_PkForm.SwitchMatchState(true);
        Invoke("CheckIsInPkQueue", 8);
    }

	/// <summary>
	/// Sends the energy-regain request only once, until the regain success reply in RevEnergy
	/// clears the flag. The regain UI closes whether or not a request was sent.
	/// </summary>
	public void SendGreenDimondRegainEnergy()
	{
		if(!mIsSendingUseGreenDimondRegainEnergy)
		{
            WL.GameManager.FConnect.SedMessage((byte)Opcodes.CMSG_PK, (byte)eCsPkId.eCsPkId_UseGreenDimondRegainEnergy, CBaseConnect.ByteToChar(4));
			mIsSendingUseGreenDimondRegainEnergy = true;
		}
		
		UIHandle.UI_PkForm.CloseRegainEnergyUI();
	}

    /// <summary>
    /// Handles the join timeout. If no confirmation has arrived after 8 seconds, the pending flag
    /// is released so the player can try again, and the form shows a lost-link state and leaves
    /// matching.
    /// </summary>
    void CheckIsInPkQueue()
    {
        if(IsInPkQueue)
        {
            return;
        }

        mIsSendingJoinQueueRequire  = false;
        UIHandle.UI_PkForm.ShowLostLinkUI();
        UIHandle.UI_PkForm.SwitchMatchState(false);
    }

    void DoNothing()
    {
    }


    /// <summary>
    /// Sends a leave request once. The flag is cleared when OldPlayerLeaveQueue or NewPlayerInQueue
    /// sees the local player's ID.
    /// </summary>
    public void QuitPkSequence()
    {
        if (!mIsSendingQuitQueueRequire && Player != null)
        {
            WL.GameManager.FConnect.SedMessage((byte)Opcodes.CMSG_PK, (byte)eCsPkId.eCsPkId_LeaveQueue, CBaseConnect.IntToChar(Player.ID));
            mIsSendingQuitQueueRequire = true;
        }
    }

    /// <summary>
    /// Asks for the queued player list with an empty payload; no pending flag guards this request.
    /// </summary>
    public void RequireQueueInfo()
    {
        WL.GameManager.FConnect.SedMessage((byte)Opcodes.CMSG_PK, (byte)eCsPkId.eCsPkId_PlayerListInQueue, string.Empty);
    }


    /// <summary>
    /// Entry point for PK server packets. Kind selects a decoder, and each decoder moves iPos past
    /// the fields it reads. Unlisted kinds and eScPkId_RevLoginInFightInfo are left unread.
    /// </summary>
    public void RevPacketFromGS(byte Kind, string strPacket, ref int iPos)
    {
        switch ((int)Kind)
        {
            case eScPkId.eScPkId_NewPlayerInQueue:
                NewPlayerInQueue(strPacket, ref iPos);
                break;
            case eScPkId.eScPkId_OldPlayerLeaveQueue:
                OldPlayerLeaveQueue(strPacket, ref iPos);
                break;
            case eScPkId.eScPkId_LoginRevInfo:
                LoginRevInfo(strPacket, ref iPos);
                break;
            case eScPkId.eScPkId_RevChangePKStatus:
                RevChangePKStatus(strPacket, ref iPos);
                break;
            case eScPkId.eScPkId_RevMyVictoryCount:
                RevMyVictoryCount(strPacket, ref iPos); 
                break;
            case eScPkId.eScPkId_RevLoginInFightInfo:
                break;
            case eScPkId.eScPkId_LoginRevInfo_EX:
                RevTop100Rank(strPacket, ref iPos);
                break;
            case eScPkId.eScPkId_RevNearByRank:
                RevNearByRank(strPacket, ref iPos);
                break;
            case eScPkId.eScPkId_RevNotInRank:
                RevNotInRank(strPacket, ref iPos);
                break;
            case eScPkId.eScPkId_RevServerGetDaliyReward:
                RevServerGetDaliyReward(strPacket,ref iPos);
                break;
            case eScPkId.eScPkId_RevEnergySystem:
                RevEnergy(strPacket, ref iPos);
                break;
			case eScPkId.eScPkId_RevPK_Today_10Rank:
                RevPK_Today_10Rank(strPacket, ref iPos);
                break;
            case eScPkId.eScPkId_RevOffLineFlag:
                RevOffLineFightFlag(strPacket, ref iPos);
                break;
            case eScPkId.eScPkId_RevTotalWinNum:
                RevTotalWinNum(strPacket, ref iPos);
                break;
        }
    }

    /// <summary>
    /// Decodes the login snapshot in this order: offline flag, lifetime win total, victory count,
    /// three reward slots as (status byte, kind ushort), then player IDs up to the packet end. The
    /// queue list is rebuilt from scratch. The local variable Player here is a CBasePlayer that
    /// hides the Player property.
    /// </summary>
    void LoginRevInfo(string strPacket, ref int iPos)
    {
        int buffer = 0;
        int iPlsLifeTotal = 0;
        ushort u_Buffer = 0;
        CBasePlayer Player = null;
        m_Dic_PkPlayers.Clear();

		OfflineFightFlag = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        iPlsLifeTotal = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        u_Buffer = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);

        // Slots are 1 to 3, and each one is drawn on the PK form as soon as it is read.
        for (int i = 1 ; i <= 3 ; i++)
        {
            PkRewards[i] = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            TreasuresKind[i] = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
            UIHandle.UI_PkForm.SetRewardSprShow(i,PkRewards[i],TreasuresKind[i]);
        }

        Cplayer client = WL.InGamePlayer;
        if (client != null)
        {
            client.PKWinNum_Total = iPlsLifeTotal;
            client.PKVictoryCount = u_Buffer;
        }

        rPkPlayerInfo PkInfos;

        int loopTimes = 0;
        // IDs are read until the cursor passes the packet end. The cap of 1000 passes stops the
        // loop even if the cursor stops advancing, and IDs that HumManage cannot find are skipped.
        while (iPos < strPacket.Length)
        {
            //防錯寫法
            ++loopTimes;
            if (loopTimes > 1000) break;

            buffer = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            Player = WL.GameManager.HumManage.FindPlayer(buffer);
            if (Player != null)
            {
                PkInfos = new rPkPlayerInfo();
                m_Dic_PkPlayers.Add(buffer, PkInfos);
            }
        }

        FreshPKFormInfo();
        ShowMainformPKBtnMsg();
    }

    /// <summary>
    /// Decodes (player ID int, victory count ushort) pairs up to the packet end, and the local
    /// player's ID sets IsInPkQueue. A known player is added as fighting with its count, or flipped
    /// to fighting if already listed, with no refresh per entry. As in LoginRevInfo, the local
    /// Player hides the property.
    /// </summary>
    void LoginRevInFightInfo(string strPacket, ref int iPos)
    {
        int buffer = 0;
        ushort u_Buffer = 0;
        rPkPlayerInfo PkInfos;

        Cplayer player = WL.InGamePlayer;
        CBasePlayer Player = null;

        bool bFreshPkForm = false;

        while (iPos < strPacket.Length)
        {
            buffer = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            u_Buffer = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);

            if((player != null) && player.IsMe(buffer))
            {
                IsInPkQueue = true;
            }

            Player = WL.GameManager.HumManage.FindPlayer(buffer);
            if (Player != null)
            {
                PkInfos = new rPkPlayerInfo();
                PkInfos.IsPking = true;
                PkInfos.VictoryCount = u_Buffer;
                // Any resolved player forces one refresh after the loop, so the ChangePKStatus
                // result below does not change whether the form refreshes.
                bFreshPkForm = true;
                if(!m_Dic_PkPlayers.ContainsKey(buffer))
                {
                    m_Dic_PkPlayers.Add(buffer, PkInfos);
                }
                else if(ChangePKStatus(buffer, true, false))
                {
                    bFreshPkForm = true;
                }
            }
        }

        if (bFreshPkForm)
        {
            FreshPKFormInfo();
        }
    }

	/// <summary>
	/// Dispatches today's top-ten data on a leading kind byte. Kind 2 reads nothing more, and
	/// unknown kinds are ignored.
	/// </summary>
	void RevPK_Today_10Rank(string strPacket, ref int iPos)
	{
		byte byKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		
		switch((int)byKind)
        {
		case 1:
			Analyse10PkRankPlayersInfo(strPacket, ref iPos);
			break;
		case 2:
			break;
		case 3:
			RevCanGetOneDayPkReward(strPacket, ref iPos);
			break;
		case 4:
			RevGetReward_Pk_10RankToday_Success(strPacket, ref iPos);
			break;
        case 5:
				RevResetGroupInfo(strPacket, ref iPos);
			break;
		}
	}

    /// <summary>
    /// Only the local player's ID sets m_bDontShowTodayRank10.
    /// </summary>
    void RevResetGroupInfo(string strPacket, ref int iPos)
    {
        int revPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        if (revPID == Player.ID)
        {
			m_bDontShowTodayRank10 = true;
        }
    }

	/// <summary>
	/// A nonzero daily rank for the local player is stored on Player and opens the top-ten UI. A
	/// rank of 0, or another player's ID, changes nothing.
	/// </summary>
	void RevCanGetOneDayPkReward(string strPacket, ref int iPos)
	{
		int revPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        byte revDailyRank = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        if (revPID == Player.ID && revDailyRank != 0)
        {
            Player.Pk_RewardRank_Today = revDailyRank;
			if(UIHandle.UI_PkForm)
			{
				UIHandle.UI_PkForm.OpenRank10UI();
			}
        }
	}

	/// <summary>
	/// Reads nothing unless the PK form exists. The form's old entries are cleared before the
	/// header is read, and entries are decoded only for the local player's ID, so a packet for
	/// someone else leaves the list empty.
	/// </summary>
	void Analyse10PkRankPlayersInfo(string strPacket, ref int iPos)
	{
		if(UIHandle.UI_PkForm != null)
		{
			UIHandle.UI_PkForm.CleanOldInfos();
			T_OnePkRankStr TmpOnePkRankStr = new T_OnePkRankStr();
			int revPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			byte revSucceedCnt = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			
			if(revSucceedCnt > 0)
			{
				m_bDontShowTodayRank10 = false;
			}

			if(revPID == Player.ID)
			{
				// Each entry is laid out as: ID int, wins ushort, sex, head style, Pall1 int,
				// Pall5 int, name length byte, level byte, then the name bytes. The length comes
				// before the level even though the name is read after it.
				for(int i = 1; i <= revSucceedCnt; ++i)
				{
					int ID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
					ushort WinNum = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
					byte Sex = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
					byte HeadStyle = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
	
					int Pall1 = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
					int Pall5 = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
					byte charLen = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
					byte byLv = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
	
					string str = GTransWordsFunc.GetString((byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray, ref iPos, charLen));
	
					// The form gets the separate values, with i as the 1-based position of the
					// entry in the packet.
					TmpOnePkRankStr.ID = ID;
					TmpOnePkRankStr.WinNum = WinNum;
					TmpOnePkRankStr.Sex = Sex;
					TmpOnePkRankStr.HeadStyle = HeadStyle;
					TmpOnePkRankStr.Pall1 = Pall1;
					TmpOnePkRankStr.Pall5 = Pall5;
					TmpOnePkRankStr.Lv = byLv;
					TmpOnePkRankStr.Name = str;
	
					//PkForm要求物件,設定子物件的介面資訊
					UIHandle.UI_PkForm.AddPkRank10_OnePlayerInfo(i, ID, WinNum, Sex, HeadStyle, Pall1, Pall5, byLv, str);
				}
	
				// The form sorts the entries only after all of them have been added.
				UIHandle.UI_PkForm.SortToday_10Rank();
				UIHandle.UI_PkForm.ShowTodayRank10_Objs();
                UIHandle.UI_PkForm.Reset_Rank10ObjsPos();
			}
		}
	}

    /// <summary>
    /// Marks every listed ID as fighting. IDs not in the queue list, or already fighting, are
    /// ignored, and the form refreshes once only if at least one entry changed.
    /// </summary>
    void RevChangePKStatus(string strPacket, ref int iPos)
    {
        bool bFreshPKFormInfo = false;

        while (iPos < strPacket.Length)
        {
            int buffer = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            if (ChangePKStatus(buffer, true, false))
            {
                bFreshPKFormInfo = true;
            }
        }

        if (bFreshPKFormInfo)
        {
            FreshPKFormInfo();
        }
    }

    /// <summary>
    /// For the local player, stores the lifetime total, the victory count and the overall rank.
    /// Packets for other IDs still consume their fields but change nothing. For example, a reply
    /// with rank 42 sets PkRankTotal to 42 and refreshes the visible PK form and the active guild
    /// form.
    /// </summary>
    void RevMyVictoryCount(string strPacket, ref int iPos)
    {
        int iPid = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        int iPlsLifeTotal = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        ushort u_Buffer = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
        int PKRankTotal = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        Cplayer client = WL.InGamePlayer;

        if (client != null && client.IsMe(iPid))
        {
            if (iPlsLifeTotal != client.PKWinNum_Total)
            {
                client.PKWinNum_Total = iPlsLifeTotal;
            }
            if (u_Buffer != client.PKVictoryCount)
            {
                client.PKVictoryCount = u_Buffer;
            }
            client.PkRankTotal = PKRankTotal;

            if ((UIHandle.UI_PkForm != null) && UIHandle.UI_PkForm.GetVisible())
            {
                UIHandle.UI_PkForm.FreshFormInfo();
            }

            if ((UIHandle.UI_GuildForm != null) && UIHandle.UI_GuildForm.isActiveAndEnabled)
            {
                UIHandle.UI_GuildForm.RefreshTotalWinNum(iPid);
            }
        }
    }

    /// <summary>
    /// The PK form is refreshed only while it is visible.
    /// </summary>
    void FreshPKFormInfo()
    {
        if ((UIHandle.UI_PkForm != null) && UIHandle.UI_PkForm.GetVisible())
        {
            UIHandle.UI_PkForm.FreshFormInfo();
        }
    }

    /// <summary>
    /// Adds the new ID to the queue list. For the local player, both pending flags are released,
    /// IsInPkQueue is set, and the 8-second timeout is cancelled so CheckIsInPkQueue does not
    /// report a lost link.
    /// </summary>
    void NewPlayerInQueue(string strPacket, ref int iPos)
    {
        int NewPlayerID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        if (AddOnePlayerInfo(NewPlayerID))
        {
            ShowMainformPKBtnMsg();
        }

        if ((Player != null) && (NewPlayerID == Player.ID))
        {
            mIsSendingJoinQueueRequire = false;
            mIsSendingQuitQueueRequire = false;
            IsInPkQueue = true;
            if(IsInvoking("CheckIsInPkQueue"))
            {
                CancelInvoke("CheckIsInPkQueue");
            }
            UIHandle.AC_shortMsgForm.showMsg("正在搜尋對手", 1f);
        }
    }

    /// <summary>
    /// Removes the ID from the list. For the local player, the queue state and both pending flags
    /// are cleared.
    /// </summary>
    void OldPlayerLeaveQueue(string strPacket, ref int iPos)
    {
        int LeavePlayerID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        if (DelOnePlayerInfo(LeavePlayerID))
        {
            ShowMainformPKBtnMsg();
        }

        if ((Player != null) && (LeavePlayerID == Player.ID))
        {
            IsInPkQueue = false;
            mIsSendingQuitQueueRequire = false;
            mIsSendingJoinQueueRequire = false;
        }
    }

    // ----------------------------------------------------------------------
    // Private Members
    // ----------------------------------------------------------------------

    bool AddOnePlayerInfo(int iPID)
    {
        // Returns true only when a positive ID that is not yet listed resolves to a player through
        // HumManage. The new entry starts as not fighting.
        bool bRet = false;
        if (iPID <= 0) return bRet;

        if (!m_Dic_PkPlayers.ContainsKey(iPID))
        {
            rPkPlayerInfo rOnePlayerInfo;
            CBasePlayer TmpPlayer = WL.GameManager.HumManage.FindPlayer(iPID);

            if (TmpPlayer != null)
            {
                rOnePlayerInfo = new rPkPlayerInfo();
                rOnePlayerInfo.IsPking = false;
                m_Dic_PkPlayers.Add(iPID, rOnePlayerInfo);
                bRet = true;
            }
        }
        return bRet;
    }

    bool DelOnePlayerInfo(int iPID)
    {
        // Returns true only when a positive ID was listed and has now been removed.
        bool bRet = false;
        if (iPID <= 0) return bRet;

        if (m_Dic_PkPlayers.ContainsKey(iPID))
        {
            m_Dic_PkPlayers.Remove(iPID);
            bRet = true;
        }
        return bRet;
    }

    /// <summary>
    /// Sets the fighting flag for a listed player and returns true only if the value changed.
    /// rPlayerInfo is a struct copy, so the write back into the dictionary is what makes the change
    /// stick. Batch decoders pass false as the last argument and refresh once afterwards.
    /// </summary>
    bool ChangePKStatus(int iPID, bool bPkStatus, bool bFreshPKStatusToForm = true)
    {
        bool bRet = false;
        if (iPID <= 0) return bRet;

        rPkPlayerInfo rPlayerInfo;

        if (m_Dic_PkPlayers.TryGetValue(iPID, out rPlayerInfo))
        {
            if (rPlayerInfo.IsPking != bPkStatus)
            {
                rPlayerInfo.IsPking = bPkStatus;
                m_Dic_PkPlayers[iPID] = rPlayerInfo;
                bRet = true;

                if (bFreshPKStatusToForm)
                {
                    FreshPKFormInfo();
                }
            }
        }

        return bRet;
    }

    #endregion

    #region About PK List

    public int GetPkPlayersCount()
    {
        return m_Dic_PkPlayers.Count;
    }

    /// <summary>
    /// Returns the live dictionary, not a copy. Callers see later changes, and any edits they make
    /// change this manager's list.
    /// </summary>
    public Dictionary<int, rPkPlayerInfo> GetPkList()
    {
        return m_Dic_PkPlayers;
    }

    #endregion

    /// <summary>
    /// Clears all per-session state. IsInPkQueue is cleared through its setter, so a player still
    /// queued triggers the form, role and main form updates on the way out. The cache loop calls
    /// reset on all 301 entries, including index 0.
    /// </summary>
    public override void ResetOnLogout()
    {
        m_Dic_PkPlayers.Clear();
        IsInPkQueue = false;
        mIsSendingQuitQueueRequire = false;
        mIsSendingJoinQueueRequire = false;
        mIsSendingNearByRankRequire = false;
        mIsSendingOneDayRankReWardRequire = false;
        mIsSendingTop10RankRequire = false;
        mIsSendGetRewardRequire = false;
        bySendResetTreasureIndex = 0;
        m_byTreasureResetSec = 60;
        m_IsShowTreasureResetTime = false;
        m_ResetRewardTimestr = string.Empty;
        m_NewResetRewardTimestr2 = string.Empty;
        m_bDontShowTodayRank10 = false;

        for (int i = 0; i < m_Top_X00_Infos.Length; ++i)
        {
            m_Top_X00_Infos[i].reset();
        }
        m_uTop100_TotalNum = 0;
        m_byTop100_NowShowingBegin_PageNum = 0;
        for (int i = 0; i < PkRewards.Length; ++i)
        {
            PkRewards[i] = 0;           
            TreasuresKind[i] = 0;
        }

        if (UIHandle.UI_PkForm != null)
        {
            UIHandle.UI_PkForm.DoReset();
        }

        if (Player != null && Player.Role != null)
        {
            Player.Role.SetWaittingPKMsg(false);
        }
    }

    /// <summary>
    /// Sets the two main form indicators. While queued, searching is on and invite is off;
    /// otherwise searching is off and invite is on only when the queue list holds at least one
    /// player.
    /// </summary>
    public void ShowMainformPKBtnMsg()
    {
        if (UIHandle.MainForm == null)
        {
            return;
        }

        if (Player == null)
        {
            return;
        }
        
        if (IsInPkQueue)
        {
            UIHandle.MainForm.SetSearchingPKTargetObjActive(IsInPkQueue);
            UIHandle.MainForm.SetInvitePKObjActive(!IsInPkQueue);
        }
        else
        {
            UIHandle.MainForm.SetSearchingPKTargetObjActive(false);
            if (m_Dic_PkPlayers.Count <= 0)
            {
                UIHandle.MainForm.SetInvitePKObjActive(false);
            }
            else
            {
                UIHandle.MainForm.SetInvitePKObjActive(true);
            }
        }
    }

	//改成玩家傳封包,來要求收獲.
	public void RequireGetReward_Pk_10RankToday()	{
		//玩家有放置的空間才送封包請求GS給予寶箱物品
		if (WL.GameManager.ThingManage.FindEmpty(C_Sample1GridItemID) == 0)
		{
			//傳送飄飄訊息
			UIHandle.AC_shortMsgForm.showMsg("當前物品欄空間不足,無法領取", 1f);

			if(UIHandle.UI_ItemForm != null)
			{
				UIHandle.UI_ItemForm.Appear();
			}
			return;
		}

        // Sent once, until RevGetReward_Pk_10RankToday_Success clears the flag.
        if (!mIsSendingOneDayRankReWardRequire)
        {
            WL.GameManager.FConnect.SedMessage((byte)Opcodes.CMSG_PK, (byte)eCsPkId.eCsPkId_Get_Pk_10RankToday, CBaseConnect.ByteToChar(3));
            mIsSendingOneDayRankReWardRequire = true;
        }
	}

	/// <summary>
	/// Result 1 clears the stored daily rank and closes the top-ten UI. Result 0 shows the no-space
	/// message and the item form. Any result releases the pending flag.
	/// </summary>
	void RevGetReward_Pk_10RankToday_Success(string strPacket, ref int iPos)
	{
		byte byResult = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		if(byResult == 1)
		{
			//然後將名詞設為
			Player.Pk_RewardRank_Today = 0;

			//然後關閉UI..
			UIHandle.UI_PkForm.CloseRank10UI();
		}
		else if(byResult == 0)
		{
			UIHandle.AC_shortMsgForm.showMsg("當前物品欄空間不足,無法領取", 1f);

			if(UIHandle.UI_ItemForm != null)
			{
				UIHandle.UI_ItemForm.Appear();
			}
		}

		mIsSendingOneDayRankReWardRequire = false;
	}

    /// <summary>
    /// RevNearByRank or RevNotInRank clears the flag.
    /// </summary>
    public void RequireNearByRankInfo()
    {
        if (!mIsSendingNearByRankRequire)
        {
            WL.GameManager.FConnect.SedMessage((byte)Opcodes.CMSG_PK, (byte)eCsPkId.eCsPkId_NearByRank, string.Empty);
            mIsSendingNearByRankRequire = true;
        }
    }

    /// <summary>
    /// The pending flag is released before the ID check, so even a reply for another player lets
    /// the next request through. For the local player, the rank becomes 0 and the form shows it.
    /// </summary>
    void RevNotInRank(string strPacket, ref int iPos)
    {
        mIsSendingNearByRankRequire = false;
        int revPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        if (revPID == Player.ID)
        {
            UIHandle.AC_shortMsgForm.showMsg("尚未列入對戰排名", 1f);
            Player.PkRankTotal = 0;
            UIHandle.UI_PkForm.ShowMyRank();
        }
    }

    /// <summary>
    /// The header holds player ID, own rank, own total wins and a count byte, and the count decides
    /// which of three neighbour entries follow. Each entry is: ID int, wins int, sex, head icon,
    /// Pall1 int, Pall5 int, level, name length, name bytes. Here the level comes before the
    /// length, unlike the top-ten layout.
    /// </summary>
    void RevNearByRank(string strPacket, ref int iPos)
    {
        mIsSendingNearByRankRequire = false;
        // Loading is hidden and the flag is cleared even when the reply belongs to another player
        // and is then ignored.
        UIHandle.UI_PkForm.ShowLoading(false);

        int resPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        int resMyRank = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        int resMyTotalWinRecord = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);

        byte resRankerNum = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

        if (resPID != Player.ID)
        {
            return;
        }

        T_OnePkRankStr WinNumStr1;
        WinNumStr1 = new T_OnePkRankStr();

        T_OnePkRankStr WinNumStr2;
        WinNumStr2 = new T_OnePkRankStr();

        T_OnePkRankStr WinNumStr3;
        WinNumStr3 = new T_OnePkRankStr();

        // Count 4 reads no entries and shows a message; 3 reads only the third entry; 2 reads all
        // three; any other value, such as 1, reads the first two. Entries that are not read stay
        // as freshly constructed values.
        if (resRankerNum == 4)
        {
            UIHandle.AC_shortMsgForm.showMsg("沒有附近玩家", 1f);
        }
        else if (resRankerNum != 3)
        {
            int res1ID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            int res1WinNum = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);

            byte res1Sex = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            byte res1HeadIcon = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

            int res1Pall1 = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            int res1Pall5 = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            byte res1Lv = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

            byte res1NameLen = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            string resName1 = GTransWordsFunc.GetString((byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray, ref iPos, res1NameLen));

            WinNumStr1.ID = res1ID;
            WinNumStr1.WinNum = res1WinNum;
            WinNumStr1.Sex = res1Sex;
            WinNumStr1.HeadStyle = res1HeadIcon;
            WinNumStr1.Pall1 = res1Pall1;
            WinNumStr1.Pall5 = res1Pall5;
            WinNumStr1.Lv = res1Lv;
            WinNumStr1.Name = resName1;

            int res2ID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            int res2WinNum = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);

            byte res2Sex = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            byte res2HeadIcon = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

            int res2Pall1 = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            int res2Pall5 = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            byte res2Lv = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

            byte res2NameLen = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            string resName2 = GTransWordsFunc.GetString((byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray, ref iPos, res2NameLen));

            WinNumStr2.ID = res2ID;
            WinNumStr2.WinNum = res2WinNum;
            WinNumStr2.Sex = res2Sex;
            WinNumStr2.HeadStyle = res2HeadIcon;
            WinNumStr2.Pall1 = res2Pall1;
            WinNumStr2.Pall5 = res2Pall5;
            WinNumStr2.Lv = res2Lv;
            WinNumStr2.Name = resName2;
        }

        if (resRankerNum == 2 || resRankerNum == 3)
        {
            int tmp_res3ID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            int tmp_res3WinNum = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);

            byte tmp_res3Sex = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            byte tmp_res3HeadIcon = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

            int tmp_res3Pall1 = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            int tmp_res3Pall5 = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            byte tmp_res3Lv = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

            byte tmp_res3NameLen = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            string tmp_resName3 = GTransWordsFunc.GetString((byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray, ref iPos, tmp_res3NameLen));

            WinNumStr3.ID = tmp_res3ID;
            WinNumStr3.WinNum = tmp_res3WinNum;
            WinNumStr3.Sex = tmp_res3Sex;
            WinNumStr3.HeadStyle = tmp_res3HeadIcon;
            WinNumStr3.Pall1 = tmp_res3Pall1;
            WinNumStr3.Pall5 = tmp_res3Pall5;
            WinNumStr3.Lv = tmp_res3Lv;
            WinNumStr3.Name = tmp_resName3;
        }

        // All three entries are passed to the form, even those that were not read.
        if (UIHandle.UI_PkForm != null)
        {
            UIHandle.UI_PkForm.RevShowNearBy2Rank(resMyRank, WinNumStr1, WinNumStr2, WinNumStr3, resMyTotalWinRecord);
        }
    }


    //-------------------------- 第一名到第300名的部分
    #region first report -100 rank players total

    public void RequireTop10RankPlayersInfos()
    {
        // Among the reply handlers, only RevTop101To300 clears this flag, so it stays set until
        // the second ranking packet for the local player arrives.
        if (!mIsSendingTop10RankRequire)
        {
            WL.GameManager.FConnect.SedMessage((byte)Opcodes.CMSG_PK, (byte)eCsPkId.eCsPkId_GetTop300RankPlayers, string.Empty);
            mIsSendingTop10RankRequire = true;
        }
    }
    #endregion
    /// <summary>
    /// Sends a win-total request with an empty payload; no pending flag guards it.
    /// </summary>
    public void RequireWinNum()
    {
        WL.GameManager.FConnect.SedMessage((byte)Opcodes.CMSG_PK, (byte)eCsPkId.eCsPkId_GetTotalWinNum, string.Empty);
    }

    /// <summary>
    /// Handles the second ranking packet. It fills ranks 101 up to m_uTop100_TotalNum, so
    /// RevTop100Rank must have set that total first. With a total of 250 it reads 150 entries into
    /// indexes 101 to 250; with 100 or less it reads none. For the local player it then releases
    /// the ranking flag and hides loading.
    /// </summary>
    void RevTop101To300(string strPacket, ref int iPos)
    {
        int resPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        if (resPID != Player.ID)
        {
            return;
        }

        T_OnePkRankStr thisOneInfoStr = new T_OnePkRankStr();

        for (int i = 101; i <= m_uTop100_TotalNum; ++i)
        {
            int resID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            int resWinNum = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            byte Sex = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            byte HeadStyle = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

            int Pall1 = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            int Pall5 = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);

            byte charLen = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            byte byLv = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

            string str = GTransWordsFunc.GetString((byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray, ref iPos, charLen));

            thisOneInfoStr.ID = resID;
            thisOneInfoStr.WinNum = resWinNum;
            thisOneInfoStr.Sex = Sex;
            thisOneInfoStr.HeadStyle = HeadStyle;
            thisOneInfoStr.Pall1 = Pall1;
            thisOneInfoStr.Pall5 = Pall5;
            thisOneInfoStr.Lv = byLv;
            thisOneInfoStr.Name = str;

            m_Top_X00_Infos[i] = thisOneInfoStr;
        }

        mIsSendingTop10RankRequire = false;
        UIHandle.UI_PkForm.ShowLoading(false);
    }

    /// <summary>
    /// Handles the first ranking packet. A leading kind byte of 2 hands off to RevTop101To300;
    /// otherwise the packet carries player ID, own rank, a ushort count and up to 100 entries. The
    /// local rank is stored and shown, the page index goes back to 0, and the first four entries
    /// are drawn.
    /// </summary>
    void RevTop100Rank(string strPacket, ref int iPos)
    {
        byte byKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        if (byKind == 2)
        {
            RevTop101To300(strPacket, ref iPos);
            return;
        }

        T_OnePkRankStr thisOneInfoStr = new T_OnePkRankStr();

        int resPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        if (resPID != Player.ID)
        {
            return;
        }

        int resMyRank = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        Player.PkRankTotal = resMyRank;

        UIHandle.UI_PkForm.ShowMyRank();
        UInt16 resRankerNum = CBaseConnect.PacketReadOne<UInt16>(strPacket, ref iPos);

        // A count of 0 leaves m_uTop100_TotalNum at its previous value. Example: a count of 250
        // sets the total to 250, but only 100 entries are read here.
        if (resRankerNum > 0)
        {
            if (UIHandle.UI_PkForm != null)
            {
                UIHandle.UI_PkForm.ShowTop10InfoObjsDo();
            }
            m_uTop100_TotalNum = (ushort)Math.Min((int)resRankerNum, m_Top_X00_Infos.Length - 1);
        }
        if (UIHandle.UI_PkForm != null)
        {
            UIHandle.UI_PkForm.BeforeSetTop100RankDo();
            m_byTop100_NowShowingBegin_PageNum = 0;
            UIHandle.UI_PkForm.ShowPageNum(m_byTop100_NowShowingBegin_PageNum);
        }
        // At most 100 entries are read from this packet; RevTop101To300 reads the rest.
        if (resRankerNum > 100)
            resRankerNum = 100;

        for (int i = 1; i <= resRankerNum; ++i)
        {
            int resID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            int resWinNum = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);

            byte Sex = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            byte HeadStyle = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

            int Pall1 = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            int Pall5 = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);

            byte charLen = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            byte byLv = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

            string str = GTransWordsFunc.GetString((byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray, ref iPos, charLen));

            thisOneInfoStr.ID = resID;
            thisOneInfoStr.WinNum = resWinNum;
            thisOneInfoStr.Sex = Sex;
            thisOneInfoStr.HeadStyle = HeadStyle;
            thisOneInfoStr.Pall1 = Pall1;
            thisOneInfoStr.Pall5 = Pall5;
            thisOneInfoStr.Lv = byLv;
            thisOneInfoStr.Name = str;

            m_Top_X00_Infos[i] = thisOneInfoStr;

            // Every entry is cached, but only ranks 1 to 4, the first page, are drawn now.
            if (i > 4)
            {
                continue;
            }
            if (UIHandle.UI_PkForm != null)
            {
                UIHandle.UI_PkForm.SetAndShowTop100Rank(i, thisOneInfoStr);
            }
        }

        UIHandle.UI_PkForm.ResetRankPos();
    }

    /// <summary>
    /// Remembers the slot first, because the send may happen later from the reset confirmation UI.
    /// A slot in KeyGet or Get status is claimed at once, a CanResetUse slot opens the reset UI,
    /// and any other status does nothing. byIndex is used directly as an array index, so it must be
    /// less than 4.
    /// </summary>
    public void SendGetDailyRewardOrResetTreasure(byte byIndex)
    {
        bySendResetTreasureIndex = byIndex;

        if (PkRewards[byIndex] == (Byte)PkRewards_Kind.KeyGet || PkRewards[byIndex] == (Byte)PkRewards_Kind.Get)
        {
            SendGetRewardorResetTreasureSpace();
        }
        else if (PkRewards[byIndex] == (Byte)PkRewards_Kind.CanResetUse)
        {
            UIHandle.UI_PkForm.OpenResetTreasuireUI();
        }
    }

    /// <summary>
    /// Sends the remembered slot index once, until ClearRewardFlagInfo runs. The reset UI is closed
    /// either way.
    /// </summary>
    public void SendGetRewardorResetTreasureSpace()
    {
        if (!mIsSendGetRewardRequire)
        {
            WL.GameManager.FConnect.SedMessage((byte)Opcodes.CMSG_PK, (byte)eCsPkId.eCsPkId_GetReward, CBaseConnect.ByteToChar(bySendResetTreasureIndex));
            mIsSendGetRewardRequire = true;
        }
        UIHandle.UI_PkForm.CloseResetTreasuireUI();
    }

    /// <summary>
    /// Handles energy sub-packets: current energy, an amount gained from an item (shown as a
    /// message), minutes until regain, and the regain success that clears its pending flag. Unknown
    /// kinds read nothing.
    /// </summary>
    void RevEnergy(string strPacket, ref int iPos)
    {
        byte byKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        switch ((int)byKind)
        {
            case eScEnergyId.eScEnergyId_NowEnergy:
                byte byNowEnergy = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
                Player.Energy = byNowEnergy;
                UIHandle.UI_PkForm.SetEnergyShow();
                break;
            case eScEnergyId.eScEnergyId_UseItemEnergyAdd:
                byte byUseItemEnergyAdd = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
                string str = string.Format("使用[提神飲料]增加{0}活力度", byUseItemEnergyAdd.ToString());
                UIHandle.AC_shortMsgForm.showMsg(str, 1f);
                break;
            case eScEnergyId.eScEnergyId_Min2GetEnergy:
                byte byMin2GetEnergy = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
                Player.MinutesTilEnergyRegain = byMin2GetEnergy;
                UIHandle.UI_PkForm.SetLab_GtEnergyTime();
                break;
            case eScEnergyId.eScEnergyId_UseGreenDimondRegainEnergySuccess:
                if (mIsSendingUseGreenDimondRegainEnergy)
                {
                    mIsSendingUseGreenDimondRegainEnergy = false;
                }
                break;
        }
    }

    /// <summary>
    /// Dispatches reward sub-packets on a kind byte; each handler reads only its own fields.
    /// </summary>
    void RevServerGetDaliyReward(string strPacket, ref int iPos)
    {
        byte byKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        switch ((int)byKind)
        {
            case eScGetDailyRewardId.eScGetDailyRewardId_All:
                SetAllRewardsGetProcess(strPacket, ref iPos);
                break;
            case eScGetDailyRewardId.eScGetDailyRewardId_OneIndex:
                SetOneRewardGetProcess(strPacket, ref iPos);
                break;
            case eScGetDailyRewardId.eScGetDailyRewardId_GetFail:
                ResetmIsSendGetRewardRequire(strPacket, ref iPos);
                break;
            case eScGetDailyRewardId.eScGetDailyRewardId_ChangeTreasureSpace:
                RevNewTreasure(strPacket, ref iPos);
                break;
            case eScGetDailyRewardId.eScGetDailyRewardId_AddTreasureSpace:
                RevTreasuresInfo(strPacket, ref iPos);
                break;
            case eScGetDailyRewardId.eScGetDailyRewardId_AddTreasureConfirm:
                PlayGetRewardAni(strPacket, ref iPos);
                break;
            case eScGetDailyRewardId.eScGetDailyRewardId_ResetFail:
                ResetTreasureFail();
                break;
            case eScGetDailyRewardId.eScGetDailyRewardId_NoTreasureSpace:
                UIHandle.UI_PkForm.ShowNoTreasureSpaceUI_II();
                break;
            case eScGetDailyRewardId.eScGetDailyRewardId_SetResetTime:
                SetPkTreasureResetTime(strPacket, ref iPos);
                break;
        }
    }

    /// <summary>
    /// Kind 1 carries the minutes left and shows hours plus two-digit minutes; for example 125
    /// gives 2 and 05. At exactly one minute left, the per-second countdown starts from 60 and the
    /// method returns before the steps below. Kind 2 shows fixed text and clears the second string.
    /// Other kinds, or kind 1 with 0 minutes, leave the first text empty.
    /// </summary>
    void SetPkTreasureResetTime(string strPacket, ref int iPos)
    {
        byte byShowKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

        string str = string.Empty;

        if (byShowKind == 1)
        {
            m_IsShowTreasureResetTime = true;
            ushort uMin = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);

            if (uMin >= 1)
            {
                int iHours = uMin / 60;
                int iMins = uMin % 60;

                str = string.Format("自動清除寶箱 : {0}小時{1:D2}分後", iHours, iMins);

                m_NewResetRewardTimestr2 = string.Format("[FFFF00FF]{0}時{1:D2}分[FFFFFFFF]後自動清除一個已開啟寶箱", iHours, iMins);

                // Only the exact value of one minute starts the seconds countdown; larger values
                // just show hours and minutes.
                if (iHours == 0 && iMins == 1)
                {
                    m_byTreasureResetSec = 60;
                    InvokeRepeating("CountTreasureResetSec", 1, 1);
                    return;
                }
            }
        }
        else if (byShowKind == 2)
        {
            m_IsShowTreasureResetTime = false;
            str = "[FFFFFFFF](每6小時自動清除一個已開啟寶箱)";

            m_NewResetRewardTimestr2 = string.Empty;
        }

        m_ResetRewardTimestr = str;

        // Any running countdown stops whenever a new time arrives that does not start one.
        if (IsInvoking("CountTreasureResetSec"))
        {
            CancelInvoke("CountTreasureResetSec");
        }

        UIHandle.UI_PkForm.SetTreasureResetTimeLabel();
    }

    /// <summary>
    /// Runs once per second through InvokeRepeating. Starting from 60, the first tick shows 59 and
    /// the sixtieth shows 0, after which the counter goes back to 60 and the repeat stops. If the
    /// mode flag is false, the tick stops the repeat and shows the fixed text instead.
    /// </summary>
    void CountTreasureResetSec()
    {
        if (m_IsShowTreasureResetTime)
        {
            m_byTreasureResetSec--;

            string str = string.Format("自動清除寶箱 : {0}秒後", m_byTreasureResetSec);

            m_ResetRewardTimestr = str;
            m_NewResetRewardTimestr2 = string.Format("[FFFF00FF]{0}秒[FFFFFFFF]後自動清除一個已開啟寶箱", m_byTreasureResetSec);

            UIHandle.UI_PkForm.SetTreasureResetTimeLabel();

            if (m_byTreasureResetSec == 0)
            {
                m_byTreasureResetSec = 60;
                CancelInvoke("CountTreasureResetSec");
            }
        }
        else
        {
            if (IsInvoking("CountTreasureResetSec"))
            {
                CancelInvoke("CountTreasureResetSec");
            }

            m_ResetRewardTimestr = "[FFFFFFFF](每6小時自動清除一個已開啟寶箱)";

            UIHandle.UI_PkForm.SetTreasureResetTimeLabel();
        }
    }

    /// <summary>
    /// Opens the exchange link only when SavePoint is below 5; otherwise the failure has no visible
    /// effect here.
    /// </summary>
    void ResetTreasureFail()
    {
        if (WL.GameManager.ShoppingManager.SavePoint < 5)
        {
            UIHandle.LinkToExchange.Appear();
        }
    }

    /// <summary>
    /// Reads a show kind and a count, then count pairs of item kind (ushort) and slot position
    /// (byte). Each pair goes to the form before the combined animation starts.
    /// </summary>
    void PlayGetRewardAni(string strPacket, ref int iPos)
    {
        byte byShowKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

        byte byCount = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

        //取格子號及物品種類
        for (int i = 1; i <= byCount; ++i)
        {
            ushort TreasureKind = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
            byte byPosition = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            UIHandle.UI_PkForm.SetAndCheckCanShowGetRewardAni(TreasureKind, byPosition, byShowKind);
        }

        UIHandle.UI_PkForm.ShowGetRewardLightAndTreasurePosAni(byShowKind);
    }

    /// <summary>
    /// Updates a single slot, read as position, item kind, status. Positions of 4 or more are
    /// dropped after being read, so the cursor still moves past them. When kind and status are both
    /// 0, a confirmation message is shown.
    /// </summary>
    void RevNewTreasure(string strPacket, ref int iPos)
    {
        byte byPosition = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        ushort TreasureKind = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
        byte byStatus = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

        if (byPosition >= TreasuresKind.Length || byPosition >= PkRewards.Length)
        {
            return;
        }

        TreasuresKind[byPosition] = TreasureKind;
        PkRewards[byPosition] = byStatus;

        UIHandle.UI_PkForm.SetRewardSprShow(byPosition, PkRewards[byPosition], TreasuresKind[byPosition]);

        if (TreasureKind == 0 && byStatus == 0)
        {
            UIHandle.AC_shortMsgForm.showMsg("成功清除已領取寶箱", 1f);
        }
    }

    /// <summary>
    /// Reads all three slots in the same (status byte, kind ushort) layout as the login packet.
    /// </summary>
    void RevTreasuresInfo(string strPacket, ref int iPos)
    {
        for (int i = 1; i <= 3; ++i)
        {
            PkRewards[i] = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            TreasuresKind[i] = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
            UIHandle.UI_PkForm.SetRewardSprShow(i, PkRewards[i], TreasuresKind[i]);
        }
    }

    /// <summary>
    /// Only the local player's ID releases the reward request flag and clears the remembered slot.
    /// </summary>
    void ResetmIsSendGetRewardRequire(string strPacket, ref int iPos)
    {
        int revPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        if (revPID == Player.ID)
        {
            ClearRewardFlagInfo();
        }
    }

    void SetOneRewardGetProcess(string strPacket, ref int iPos)
    {
        //已經清除所有領取資訊
		ClearRewardFlagInfo();

        // The flag and remembered slot are cleared before reading, so an out-of-range position
        // still releases them. Only the status changes; the slot keeps its item kind.
        byte pos = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        byte resRewardIndex = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

        if (pos >= PkRewards.Length || pos >= TreasuresKind.Length)
        {
            return;
        }

        PkRewards[pos] = resRewardIndex;
        UIHandle.UI_PkForm.SetRewardSprShow(pos, PkRewards[pos], TreasuresKind[pos]);
    }

    void ClearRewardFlagInfo()
    {
        mIsSendGetRewardRequire = false;
        bySendResetTreasureIndex = 0;
    }

    /// <summary>
    /// Reads three status bytes only, unlike RevTreasuresInfo; item kinds are redrawn from their
    /// stored values.
    /// </summary>
    void SetAllRewardsGetProcess(string strPacket, ref int iPos)
    {
        for (int i = 1; i <= 3; ++i)
        {
            PkRewards[i] = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            UIHandle.UI_PkForm.SetRewardSprShow(i, PkRewards[i], TreasuresKind[i]);
        }
    }
    #region Offline Fight
    //Toggle On
	public void ToggleOffineFightOn()
	{
		// UIToggle.current is the toggle whose change is being handled. Only the change to checked
		// sends anything.
		if(UIToggle.current.value == false) return;
		SendOpenOffLineFight();
	}

    /// <summary>
    /// The local flag is not changed here; it follows the server's answer in RevOffLineFightFlag.
    /// Nothing is sent when the flag is already 1.
    /// </summary>
    public void SendOpenOffLineFight()
    {
        if (OfflineFightFlag == 1)
        {
            return;
        }

        WL.GameManager.FConnect.SedMessage((byte)Opcodes.CMSG_PK, (byte)eCsPkId.eCsPkId_Switch_OffLineFlag, CBaseConnect.ByteToChar(1));
    }

    //Toggle Off
	public void ToggleOffLineFightOff()
	{
		// Same guard as ToggleOffineFightOn, applied to the off toggle.
		if(UIToggle.current.value == false) return;
		SendCloseOffLineFight();
	}

    /// <summary>
    /// Nothing is sent when the flag is already 2.
    /// </summary>
    public void SendCloseOffLineFight()
    {
        if (OfflineFightFlag == 2)
        {
            return;
        }

        WL.GameManager.FConnect.SedMessage((byte)Opcodes.CMSG_PK, (byte)eCsPkId.eCsPkId_Switch_OffLineFlag, CBaseConnect.ByteToChar(2));
    }

    /// <summary>
    /// The message appears only when the value really changes, but the form is refreshed either
    /// way.
    /// </summary>
    void RevOffLineFightFlag(string strPacket, ref int iPos)
    {
        byte revData = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

        if (OfflineFightFlag != revData)
        {
            UIHandle.AC_shortMsgForm.showMsg("對戰設定已調整", 1.0f);

            OfflineFightFlag = revData;
        }

        if (UIHandle.UI_PkForm != null)
        {
            UIHandle.UI_PkForm.RefreshOffLineFlag();
        }
    }

    #endregion
    #region TotalWinNum

    void RevTotalWinNum(string strPacket, ref int iPos)
    {
        int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        int iTotalWinNum = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);

        RefreshTotalWinNum(iPID, iTotalWinNum);
    }

    /// <summary>
    /// Inserts or overwrites the total for the ID, then has the guild form refresh that ID if the
    /// form exists.
    /// </summary>
    public void RefreshTotalWinNum(int iPID, int iTotalWinNum)
    {
        if (!m_Dic_TotalWinNum.ContainsKey(iPID))
        {
            m_Dic_TotalWinNum.Add(iPID, iTotalWinNum);
        }
        else
        {
            m_Dic_TotalWinNum[iPID] = iTotalWinNum;
        }

        if (UIHandle.UI_GuildForm != null)
        {
            UIHandle.UI_GuildForm.RefreshTotalWinNum(iPID);
        }
    }

    /// <summary>
    /// Unknown IDs return 0, the same as a recorded total of 0.
    /// </summary>
    public int GetTotalWinNum(int iPID)
    {
        if (m_Dic_TotalWinNum.ContainsKey(iPID))
        {
            return m_Dic_TotalWinNum[iPID];
        }

        return 0;
    }

    #endregion

    /// <summary>
    /// Shows the last page of four. total starts as the count divided by 4 and drops by one when
    /// there is no remainder, giving the zero-based last page; the index is set one page earlier
    /// and ShowNext4Top100PlayerInfo steps forward. So 10 entries give page 2 (ranks 9 and 10), 8
    /// give page 1 (ranks 5 to 8), and 1 to 4 show page 0 directly. With 0 entries total is -1 and
    /// no page is drawn, but the buttons are still refreshed.
    /// </summary>
    public void ShowTop100LastPage()
    {
        int total = m_uTop100_TotalNum / 4;
        int remainder = m_uTop100_TotalNum % 4;
        if(remainder == 0)
        {
            total -= 1;
        }

        if(total > 0)
        {
            m_byTop100_NowShowingBegin_PageNum = (byte)(total - 1);
            ShowNext4Top100PlayerInfo(false);
        }
        else if(total == 0)
        {
            m_byTop100_NowShowingBegin_PageNum = 0;
            ShowNext4Top100PlayerInfo(true);
        }

        UIHandle.UI_PkForm.ShowPre4AndNext4Btn();
        UIHandle.UI_PkForm.ShowTop10InfoObjsDo();
    }

    /// <summary>
    /// Sets page 1 so ShowPre4Top100PlayerInfo can step back to page 0 and draw ranks 1 to 4.
    /// </summary>
    public void ShowTop100FirstPage()
    {
        m_byTop100_NowShowingBegin_PageNum = 1;
        ShowPre4Top100PlayerInfo();
        UIHandle.UI_PkForm.ShowPre4AndNext4Btn();
        UIHandle.UI_PkForm.ShowTop10InfoObjsDo();
    }

    /// <summary>
    /// Steps back one page and draws up to four cached entries; at page 0 nothing changes. Example:
    /// from page 2 it moves to page 1 and draws ranks 5 to 8.
    /// </summary>
    public void ShowPre4Top100PlayerInfo()
    {
        if(m_byTop100_NowShowingBegin_PageNum == 0)
        {
            return;
        }

        if (UIHandle.UI_PkForm != null)
        {
            UIHandle.UI_PkForm.BeforeSetTop100RankDo();
        }

        --m_byTop100_NowShowingBegin_PageNum;

        int iIndex = 1;
        int iBegin = m_byTop100_NowShowingBegin_PageNum * 4 + 1;

        for(int i = iBegin; (i <= m_uTop100_TotalNum) && (iIndex <= 4); ++i)
        {
            if (UIHandle.UI_PkForm != null)
            {
                UIHandle.UI_PkForm.SetAndShowTop100Rank(i, m_Top_X00_Infos[i]);
                ++iIndex;
            }
        }

        UIHandle.UI_PkForm.ShowPageNum(m_byTop100_NowShowingBegin_PageNum);
    }

    /// <summary>
    /// Picks the page that holds the local rank. Rank 1 shows the first page; ranks 2 to 300 use
    /// (rank-1)/4, reached by setting the page before it and stepping forward, so rank 10 gives
    /// page 2 and ranks 2 to 4 give the first page. Ranks above 300 hide the paging buttons and
    /// request the nearby ranking; rank 0 or below does nothing.
    /// </summary>
    public void ShowMeAndNearbyRank()
    {
        int iIndex = 0;

        if(Player.PkRankTotal == 1)
        {
            ShowTop100FirstPage();
        }
        else if((Player.PkRankTotal > 1) && (Player.PkRankTotal <= 300))
        {
            iIndex = (Player.PkRankTotal - 1) / 4;
            if(iIndex > 0)
            {
                // If the rank lies beyond the cached total, the forward step draws nothing, but
                // the page index keeps the value set here.
                m_byTop100_NowShowingBegin_PageNum = (byte)(iIndex - 1);
                ShowNext4Top100PlayerInfo(false);
            }
            else if(iIndex == 0)
            {
                ShowTop100FirstPage();
            }
        }
        else if(Player.PkRankTotal > 300)
        {
            UIHandle.UI_PkForm.DontShowPre4AndNext4Btn();
            UIHandle.UI_PkForm.ShowLoading(true);
            RequireNearByRankInfo();

            if(Player.PkRankTotal > 0)
            {
                UIHandle.UI_PkForm.ShowTop100PageNum(false);
            }
        }
    }

    /// <summary>
    /// With false, moves to the next page and draws it, or returns unchanged when that page would
    /// start past the cached total. With true, redraws from rank 1 without touching the index, so
    /// callers set it to 0 first. Example: with 10 entries, page 1 steps to page 2 (ranks 9 and
    /// 10); from page 2 the next start would be 13, so nothing happens.
    /// </summary>
    public void ShowNext4Top100PlayerInfo(bool bUsem_byTop100_NowShowingBegin_PageNum = false)
    {
        int iBegin = 0;
        int iIndex = 1;

        if(!bUsem_byTop100_NowShowingBegin_PageNum)
        {
            iBegin = (m_byTop100_NowShowingBegin_PageNum + 1) * 4 + 1;
            if(iBegin > m_uTop100_TotalNum)
            {
                return;
            }
            ++m_byTop100_NowShowingBegin_PageNum;
        }
        else
        {
            iBegin = 1;
        }

        if (UIHandle.UI_PkForm != null)
        {
            UIHandle.UI_PkForm.BeforeSetTop100RankDo();
        }

        // The loop stops after four entries have been drawn or at the end of the cache, whichever
        // comes first.
        for (int i = iBegin; (i <= m_uTop100_TotalNum) && (iIndex <= 4); ++i)
        {
            if (UIHandle.UI_PkForm != null)
            {
                UIHandle.UI_PkForm.SetAndShowTop100Rank(i, m_Top_X00_Infos[i]);
                ++iIndex;
            }
        }

        UIHandle.UI_PkForm.ShowPageNum(m_byTop100_NowShowingBegin_PageNum);
    }
}
