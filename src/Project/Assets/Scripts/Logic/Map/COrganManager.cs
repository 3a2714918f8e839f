/*
 * Keeps the client's copy of the player's organization and applies organization packets from the
 * server to it. Each Rev method reads fields in order from a packet string with
 * CBaseConnect.PacketReadOne, advancing the shared iPos, then updates the member table, the
 * general ID list and the guild or recommendation forms. Slot 1 of Se_ArmyMemberList holds the
 * chief, slots 2 to 5 hold deputies, and regular members follow from slot 6, with m_GeneralID
 * mirroring the IDs of slots 1 to 5. Invitations and promotion requests from other players open a
 * yes/no dialog and store one pending request, which Update answers as busy after ten seconds. The
 * Send and Do methods build outgoing OrganMsg packets.
 */
using Game.Connect;
using Game.Logic;
using static Game.Logic.UIHandle;
using Game.Type;
using Game.Type.Role;
using Game.Utility;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Index 0 of both member arrays is never written by this class, and every loop starts at 1, so new
/// code that walks these lists should start at 1 as well.
/// </summary>
public class COrganManager : MonoBehaviour
{
    /// <summary>
    /// Seconds a received request may wait before Update answers it as busy through DoNoAnswer.
    /// </summary>
    private const float C_AutoResonseTime = 10f;

    /// <summary>
    /// Records which request the open dialog answers. DoNoAnswer uses it to pick the reply message
    /// type, and with None it sends nothing.
    /// </summary>
    private enum E_AskType
    {
        None,
        InviteOrgan,
        SubChief,
        Chief
    }

    public String Name = String.Empty;
    /// <summary>
    /// Number of filled deputy slots. Receive caps it at 4, so it can only cover slots 2 to 5.
    /// </summary>
    public byte deputyNum;
    /// <summary>
    /// Highest used index in Se_ArmyMemberList rather than a head count: it includes empty deputy
    /// placeholders in slots 2 to 5 and is capped at 100. GetMemberNum gives the number of filled
    /// slots.
    /// </summary>
    public byte Se_MemberNum;
    /// <summary>
    /// IDs of the chief at index 1 and the deputies at 2 to 5, kept alongside the member table. A 0
    /// marks a free deputy slot, which SetAsDeputy and setAsChief look for.
    /// </summary>
    private int[] m_GeneralID = new int[6];
    /// <summary>
    /// Holds 101 entries, so indices 1 to 100 are usable. AddMember stops adding once Se_MemberNum
    /// reaches 100.
    /// </summary>
    public TSe_ArmyMember[] Se_ArmyMemberList = new TSe_ArmyMember[101];
    public string Declaration;
    /// <summary>
    /// OLE Automation date of the automatic dismissal. A value of 0 or less means none is
    /// scheduled, and Receive then leaves DissmissWarning empty.
    /// </summary>
    public double DismissDate;
    public string DissmissWarning = String.Empty;
    public double BirthDay;
    public bool NOAllyFuncFlag;
    /// <summary>
    /// One scratch entry that RevPlayerApplyAddOrg refills for each applicant before adding it to
    /// the dictionary and the form.
    /// </summary>
    private TNJ_ApplyJoinOrgInfo nj_AJOInof = new TNJ_ApplyJoinOrgInfo();
    /// <summary>
    /// Pending join applications keyed by applicant ID. RevPlayerApplyAddOrg skips IDs that are
    /// already present.
    /// </summary>
    public Dictionary<int, TNJ_ApplyJoinOrgInfo> dic_NJ_ApplyJoinOrgInfo = new Dictionary<int, TNJ_ApplyJoinOrgInfo>();
    /// <summary>
    /// Holds up to 10 recommended organizations at indices 1 to 10. RevRandomOrgList fills it and
    /// FindSuggestOrgIdx searches it by serial.
    /// </summary>
    private TNJ_SuggestOrg[] NJ_SuggestOrgList = new TNJ_SuggestOrg[11]; // 0 index not used

    /// <summary>
    /// ID of the player whose request awaits an answer. A non-zero value means a dialog is open:
    /// later requests then get a busy reply, and Update counts time.
    /// </summary>
    private int m_iAskID = 0;
    /// <summary>
    /// Seconds elapsed since the pending request arrived. It is reset to 0 whenever a request is
    /// stored or answered.
    /// </summary>
    private float m_fWaitResponeTime;
    private E_AskType m_eAskType = E_AskType.None;
    /// <summary>
    /// Number of applications added since the last reset. It feeds the red hint badge through
    /// RefreshRedHintApplyCount.
    /// </summary>
    private byte m_byApplyJoinOrgNum = 0;
    private int iOrgTotalWin = 0;

    /// <summary>
    /// Non-zero while a request dialog is pending.
    /// </summary>
    public int RequestID { get { return m_iAskID; } }
    public byte ApplyJoinOrgNum { get { return m_byApplyJoinOrgNum; } set { m_byApplyJoinOrgNum = value; } }
    public int OrgTotalWin { get { return iOrgTotalWin; } set { iOrgTotalWin = value; } }

    private void Start()
    {

    }

    private void Update()
    {
        // Time is counted only while a request is pending, so the timer stays idle otherwise.
        if (m_iAskID != 0)
        {
            // Auto Response
            m_fWaitResponeTime += Time.deltaTime;
            // At 60 frames per second each frame adds about 0.0167, so the automatic reply fires
            // after roughly 600 frames.
            if (m_fWaitResponeTime >= C_AutoResonseTime)
            {
                DoNoAnswer();
            }
        }
    }

    // Response when you request to create Band (strPacket.Length == 1)
    public void RevCreateMsg(string strPacket, ref int iPos)
    {
        //  0:成功 1:組織名不合法 2:沒有創組織資格 3:重複創組織 4:組織飽和 5:與其他組織名重複 255:不明原因
        byte result = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        // Result codes outside the listed ones show nothing.
        switch (result)
        {
            case 0:
                // On success the local player becomes chief: its GeneralID and the chief slot of
                // m_GeneralID both take its own ID. The member list itself is not filled here.
                if (WL.InGamePlayer != null)
                {
                    WL.InGamePlayer.GeneralID = WL.InGamePlayer.ID;
                    m_GeneralID[1] = WL.InGamePlayer.ID;
                }
                break;
            case 1:
                AC_shortMsgForm.showMsg("組織名不合法而失敗", 6f);
                break;
            case 2:
                AC_shortMsgForm.showMsg("沒有創組織資格而失敗", 6f);
                break;
            case 3:
                AC_shortMsgForm.showMsg("重複創組織而失敗", 6f);
                break;
            case 4:
                AC_shortMsgForm.showMsg("組織飽和而失敗", 6f);
                break;
            case 5:
                AC_shortMsgForm.showMsg("與其他組織名重複而失敗", 6f);
                break;
            case 255:
                AC_shortMsgForm.showMsg("不明原因而失敗", 6f);
                break;
        }
    }

    // simple info for entering scene
    public void Receive(string strPacket, ref int iPos)
    {
        //TSe_Say
        byte byNameLen = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        // Each name follows a one-byte length, so it is at most 255 bytes.
        // GTransWordsFunc.GetString turns the bytes into text.
        byte[] byTemp = (byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray, ref iPos, byNameLen);
        Name = GTransWordsFunc.GetString(byTemp);

        deputyNum = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        // Caps the number of deputies at 4, which is the array length 6 minus index 0 and the
        // chief slot. For example, a value of 7 becomes 4.
        if (deputyNum > m_GeneralID.Length - 2)
        {
            deputyNum = (byte)(m_GeneralID.Length - 2);
        }
        Se_MemberNum = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        // Caps the index at 100 so the loop below stays inside the 101-entry array. Any member
        // records beyond that are not read.
        if (Se_MemberNum >= Se_ArmyMemberList.Length)
        {
            Se_MemberNum = (byte)(Se_ArmyMemberList.Length - 1);
        }
        int iAryPos = 1;
        int iMyPID = 0;
        byte byValue = 0;
        // Position i in the packet maps directly to slot i in the table, so members are not packed
        // together.
        for (int i = 1; i <= Se_MemberNum; ++i)
        {
            iAryPos = i;
            // Adjust for Old Server Info (maybe have idle general member)
            if ((iAryPos >= 2) && (iAryPos <= 5))
            {
                // Deputy slots past deputyNum carry no data in the packet, so they are marked
                // empty and skipped without moving iPos. For example, with deputyNum 2 and
                // Se_MemberNum 8, slots 1, 2, 3, 6, 7 and 8 are read while slots 4 and 5 stay 0.
                if ((iAryPos - 1) > deputyNum)
                {
                    Se_ArmyMemberList[iAryPos].ID = 0;
                    continue;
                }
            }
            iMyPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            byNameLen = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            byTemp = (byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray, ref iPos, byNameLen);
            Se_ArmyMemberList[iAryPos].Name = GTransWordsFunc.GetString(byTemp);
            // Slots 1 to 5 hold the chief and deputies, so their IDs also go into m_GeneralID. The
            // ID in slot 1 becomes the local player's GeneralID.
            if (iAryPos <= 5)
            {
                m_GeneralID[iAryPos] = iMyPID;
                if (WL.InGamePlayer != null && iAryPos == 1)
                {
                    WL.InGamePlayer.GeneralID = iMyPID;
                }
            }
            Se_ArmyMemberList[iAryPos].ID = iMyPID;
            Se_ArmyMemberList[iAryPos].Lv = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            Se_ArmyMemberList[iAryPos].Job = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            Se_ArmyMemberList[iAryPos].Degree = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            Se_ArmyMemberList[iAryPos].Element = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            Se_ArmyMemberList[iAryPos].Sex = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            Se_ArmyMemberList[iAryPos].HeadStyle = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            // Palette1 and Palette5 are packed colour digits, built the same way AddMember builds
            // them.
            Se_ArmyMemberList[iAryPos].Palette1 = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            Se_ArmyMemberList[iAryPos].Palette5 = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            byNameLen = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            byTemp = (byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray, ref iPos, byNameLen);
            Se_ArmyMemberList[iAryPos].Nickname = GTransWordsFunc.GetString(byTemp);
            Se_ArmyMemberList[iAryPos].DonateValue = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            Se_ArmyMemberList[iAryPos].OnState_Kind = 3; // default offline until we recieve another specific update message
            // Authority info
            byValue = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            // Each authority flag takes one byte, and only a value of 1 counts as granted.
            Se_ArmyMemberList[iAryPos].authority.organize = (byValue == 1);
            byValue = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            Se_ArmyMemberList[iAryPos].authority.InviteJoin = (byValue == 1);
            byValue = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            Se_ArmyMemberList[iAryPos].authority.WarehouseView = (byValue == 1);
            byValue = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            Se_ArmyMemberList[iAryPos].authority.WarehouseUse = (byValue == 1);
            byValue = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            Se_ArmyMemberList[iAryPos].authority.EditEmblem = (byValue == 1);
            iPos += 5;   // Skip some unknown characters
        }
        byNameLen = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        byTemp = (byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray, ref iPos, byNameLen);
        Declaration = GTransWordsFunc.GetString(byTemp);
        // Both dates are read as float and stored in double fields.
        DismissDate = CBaseConnect.PacketReadOne<float>(strPacket, ref iPos);
        BirthDay = CBaseConnect.PacketReadOne<float>(strPacket, ref iPos);
        NOAllyFuncFlag = CBaseConnect.PacketReadOne<bool>(strPacket, ref iPos);

        // Marks the local player as being in an organization and gives it the organization name.
        if (WL.InGamePlayer != null)
        {
            WL.InGamePlayer.ArmyGroupName = Name;
            WL.InGamePlayer.FHaveArmyGroup = true;
        }

        if (UI_GuildForm != null)
        {
            UI_GuildForm.RefreshDeclaration();
        }

        // When the recommendation form is visible, it is reset and hidden, and the guild form is
        // shown in its place.
        if (UI_RecommendGuildForm != null && UI_RecommendGuildForm.FShowObj != null && UI_RecommendGuildForm.FShowObj.activeSelf)
        {
            UI_RecommendGuildForm.DoReset();
            UI_RecommendGuildForm.Disappear();
            if (UI_GuildForm != null)
            {
                UI_GuildForm.TriggerAppear();
            }
        }

        // A warning is built only when a date is scheduled. FromOADate turns the day count into a
        // date, which is formatted as year-month-day.
        if (DismissDate > 0)
        {
            DateTime datetime = DateTime.FromOADate(DismissDate);
            string d = datetime.ToString("yyyy-MM-dd");
            DissmissWarning = string.Format("※組織10級以上組員人數不滿15人\n將於{0:G}自動解散", d);
        }
        else
        {
            DissmissWarning = string.Empty;
        }
        // Called after every organization field above has been set.
        WL.GameManager.HumManage.AddOtherPlayersAllToScene();
    }

    // Recieved invite to join band (strPacket.Length == 4)
    public void RevInviteOrgan(string strPacket, ref int iPos)
    {
        int iAskID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        // The request is refused with Rev_If_Busy when a friend or team request is pending, this
        // manager already has one, a fight is on, or a movie is playing. RevAskSetSubChief and
        // RevAskSetChief use the same test.
        if ((WL.GameManager.FriendManager.RequestID > 0) || (WL.GameManager.TeamManager.RequestID > 0) || (m_iAskID != 0) || WL.IsFighting || WL.GameManager.MovieDataMgr.IsMoviePlaying)
        {
            WL.GameManager.FConnect.SedMessage((byte)Game.Type.E_SystemMessage.OrganMsg, (byte)Game.Type.E_OrganMsgType.ReplyInviteOrgan, CBaseConnect.IntToChar(iAskID) + CBaseConnect.ByteToChar((byte)Game.Type.E_ReplyMsgValue.Rev_If_Busy));
            return;
        }
        Game.Type.Role.CBasePlayer Player = WL.GameManager.HumManage.FindPlayer(iAskID);
        // An inviter who is not found in the scene is dropped with no reply and no pending state,
        // so Update never answers it.
        if (Player == null)
        {
            return;
        }
        // The type, ID and a zero timer are stored before the dialog opens, so Update can time out
        // the request if the player does nothing.
        m_eAskType = E_AskType.InviteOrgan;
        m_iAskID = iAskID;
        m_fWaitResponeTime = 0f;
        // The dialog is given the inviter through SetTalkingHuman before showMsg is called.
        Se_TalkMsgFormPlus.SetTalkingHuman(Player, true);
        Se_TalkMsgFormPlus.showMsg(DoYesButtonDown, DoNoButtonDown, "請你加入我的組織吧", true);
    }
    // Player Agree
    private void DoYesButtonDown()
    {
        // Sends the reply before clearing m_iAskID, because the payload is built from it. Clearing
        // it afterwards ends the pending state, so new requests are accepted again.
        WL.GameManager.FConnect.SedMessage((byte)Game.Type.E_SystemMessage.OrganMsg, (byte)Game.Type.E_OrganMsgType.ReplyInviteOrgan, CBaseConnect.IntToChar(m_iAskID) + CBaseConnect.ByteToChar((byte)Game.Type.E_ReplyMsgValue.Yes));
        m_iAskID = 0;
        m_fWaitResponeTime = 0f;
    }
    // Player Disagree
    private void DoNoButtonDown()
    {
        // Works like DoYesButtonDown, except the reply value is No.
        WL.GameManager.FConnect.SedMessage((byte)Game.Type.E_SystemMessage.OrganMsg, (byte)Game.Type.E_OrganMsgType.ReplyInviteOrgan, CBaseConnect.IntToChar(m_iAskID) + CBaseConnect.ByteToChar((byte)Game.Type.E_ReplyMsgValue.No));
        m_iAskID = 0;
        m_fWaitResponeTime = 0f;
    }
    private void DoNoAnswer()
    {
        // Sends the busy reply through the message type that matches the stored request kind. With
        // None, no message goes out, but the dialog is still closed and the state cleared.
        switch (m_eAskType)
        {
            case E_AskType.InviteOrgan:
                WL.GameManager.FConnect.SedMessage((byte)Game.Type.E_SystemMessage.OrganMsg, (byte)Game.Type.E_OrganMsgType.ReplyInviteOrgan, CBaseConnect.IntToChar(m_iAskID) + CBaseConnect.ByteToChar((byte)Game.Type.E_ReplyMsgValue.Rev_If_Busy));
                break;
            case E_AskType.SubChief:
                WL.GameManager.FConnect.SedMessage((byte)Game.Type.E_SystemMessage.OrganMsg, (byte)Game.Type.E_OrganMsgType.ReplyAskSetSubChief, CBaseConnect.IntToChar(m_iAskID) + CBaseConnect.ByteToChar((byte)Game.Type.E_ReplyMsgValue.Rev_If_Busy));
                break;
            case E_AskType.Chief:
                WL.GameManager.FConnect.SedMessage((byte)Game.Type.E_SystemMessage.OrganMsg, (byte)Game.Type.E_OrganMsgType.ReplyAskSetChief, CBaseConnect.IntToChar(m_iAskID) + CBaseConnect.ByteToChar((byte)Game.Type.E_ReplyMsgValue.Rev_If_Busy));
                break;
        }
        // Closes the dialog that the request opened, since the player never clicked either button.
        Se_TalkMsgFormPlus.OnClickBtn_Close();
        m_eAskType = E_AskType.None;
        m_iAskID = 0;
        m_fWaitResponeTime = 0f;
    }

    // Notified player response to invite join band (strPacket.Length == 5)
    public void RevInviteMsg(string strPacket, ref int iPos)
    {
        //TSe_ReplyBand
        int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        // Replies about players not found in the scene are dropped before the reply byte is read.
        Game.Type.Role.CBasePlayer Player = WL.GameManager.HumManage.FindPlayer(iPID);
        if (Player == null)
        {
            return;
        }
        byte byReply = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        // Reply values outside 1 to 4 show nothing.
        switch (byReply)
        {
            case 1: AC_shortMsgForm.showMsg(Player.Name + "同意加入組織", 1.2f); break;
            case 2: AC_shortMsgForm.showMsg(Player.Name + "拒絕加入組織", 1.2f); break;
            case 3: AC_shortMsgForm.showMsg(Player.Name + "無回應", 1.2f); break;
            case 4: AC_shortMsgForm.showMsg(Player.Name + "邀請失敗", 1.2f); break;
        }
    }

    // (strPacket.Length == 4)
    public void RevDelMember(string strPacket, ref int iPos)
    {
        int iDelPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        DelMember(iDelPID);
    }
    // Other people's or your own removal
    public void DelMember(int iPID)
    {
        // Searches slots 1 to Se_MemberNum for the ID and acts only on the first match.
        for (int i = 1; i <= Se_MemberNum; ++i)
        {
            if (iPID == Se_ArmyMemberList[i].ID)
            {
                string name = Se_ArmyMemberList[i].Name;
                AC_shortMsgForm.showMsg("玩家 " + name + "退出組員名單", 2f);
                // The slot is cleared first, but in both branches the shift that follows then
                // overwrites it.
                Se_ArmyMemberList[i] = new TSe_ArmyMember();
                // When a deputy leaves, the later deputies shift down one slot and the last one is
                // freed. Se_MemberNum is left alone because the empty slot stays as a placeholder.
                // For example, with deputyNum 3 and the deputy in slot 2 leaving, slot 3 moves to
                // 2, slot 4 moves to 3, slot 4 is cleared and deputyNum becomes 2.
                if (i >= 2 && i <= 5)
                {
                    for (int j = i; j <= deputyNum; j++)
                    {
                        Se_ArmyMemberList[j] = Se_ArmyMemberList[j + 1];
                        m_GeneralID[j] = m_GeneralID[j + 1];
                    }
                    Se_ArmyMemberList[deputyNum + 1] = new TSe_ArmyMember();
                    m_GeneralID[deputyNum + 1] = 0;
                    deputyNum--;
                }
                else
                {
                    // Later members move down one slot and the count drops. For example, with
                    // Se_MemberNum 8, removing slot 6 moves slots 7 and 8 to 6 and 7 and clears
                    // slot 8. Slot 1 also takes this branch, so every later slot, deputies
                    // included, moves down one.
                    for (int k = i; k < Se_MemberNum; k++)
                    {
                        Se_ArmyMemberList[k] = Se_ArmyMemberList[k + 1];
                    }
                    Se_ArmyMemberList[Se_MemberNum] = new TSe_ArmyMember();
                    Se_MemberNum--;
                }
                if (UI_GuildForm != null)
                {
                    UI_GuildForm.DelMember(iPID);
                }
                break;
            }
        }
    }

    // DeleteMyArmyRE (strPacket.Length => 5 one ; strPacket.Length == 2 fail)
    public void RevDelMemberMsg(string strPacket, ref int iPos)
    {
        //  0:成功 1:不在組織中 2:組織長不可離開 3:權限不足 255:不明原因
        byte result = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        switch (result)
        {
            case 0:
                // Without a local player there is no ID to compare with, so the method returns
                // before reading it.
                if (WL.InGamePlayer == null)
                {
                    return;
                }
                // A success packet carries the departing player's ID. When it is the local player,
                // GeneralID and all organization data are cleared and the guild form is hidden.
                int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
                // Is you? Or other people.
                if (iPID == WL.InGamePlayer.ID)
                {
                    AC_shortMsgForm.showMsg("你已離開組織", 1.2f);
                    WL.InGamePlayer.GeneralID = 0;
                    Reset();
                    if (UI_GuildForm != null)
                    {
                        UI_GuildForm.Disappear();
                    }
                }
                else
                {
                    AC_shortMsgForm.showMsg("對方離開組織", 1.2f);
                }
                break;
            case 1:
                AC_shortMsgForm.showMsg("不在組織中", 1.2f);
                break;
            case 2:
                AC_shortMsgForm.showMsg("組織長不可離開", 1.2f);
                break;
            case 3:
                AC_shortMsgForm.showMsg("權限不足", 1.2f);
                break;
            case 255:
                AC_shortMsgForm.showMsg("其他理由", 1.2f);
                break;
        }
    }

    /// <summary>
    /// Clears organization data by replacing the member and general arrays with new ones and
    /// zeroing the counters and dictionary. NOAllyFuncFlag, DissmissWarning and the recommended
    /// list keep their values; LogoutDo clears the recommended list before calling this.
    /// </summary>
    private void Reset()
    {
        Name = String.Empty;
        m_GeneralID = new int[6];
        deputyNum = 0;
        Declaration = String.Empty;
        DismissDate = 0;
        BirthDay = 0;
        Se_ArmyMemberList = new TSe_ArmyMember[101];
        Se_MemberNum = 0;
        dic_NJ_ApplyJoinOrgInfo.Clear();
        ApplyJoinOrgNum = 0;
        OrgTotalWin = 0;
    }

    // Received someone join teams (TSE_SetPlayerList) (strPacket.Length == 4)
    public void RevAddMember(string strPacket, ref int iPos)
    {
        int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        AddMember(iPID);
    }
    public void AddMember(int iPID)
    {
        // Adding stops once slot 100 is used, so the 101-entry table is never exceeded.
        if (Se_MemberNum >= Se_ArmyMemberList.Length - 1)
        {
            return;
        }
        // The ID is stored before the scene lookup, so a player who is not in the scene is still
        // counted but keeps only the ID.
        Se_MemberNum++;
        Se_ArmyMemberList[Se_MemberNum].ID = iPID;
        Game.Type.Role.CBasePlayer Player = WL.GameManager.HumManage.FindPlayer(iPID);
        if (Player == null)
        {
            return;
        }
        Se_ArmyMemberList[Se_MemberNum].Face = Player.Face;
        Se_ArmyMemberList[Se_MemberNum].Sex = Player.Sex;
        Se_ArmyMemberList[Se_MemberNum].HeadStyle = Player.HeadStyle;
        Se_ArmyMemberList[Se_MemberNum].Name = Player.Name;
        Se_ArmyMemberList[Se_MemberNum].Lv = Player.Lv;
        Se_ArmyMemberList[Se_MemberNum].Job = (byte)Player.Job;
        Se_ArmyMemberList[Se_MemberNum].Element = Player.Element;
        Se_ArmyMemberList[Se_MemberNum].Name = Player.Name;
        // Each colour channel takes one decimal digit: C is the ones digit, B the tens and A the
        // hundreds, for derma, then hair, then hat. For example, derma A1 B2 C3 and hair C4, with
        // everything else 0, give 3 + 20 + 100 + 4000 = 4123. A channel value above 9 spills into
        // the next digit.
        Se_ArmyMemberList[Se_MemberNum].Palette1 = Player.PlayerPallet.DermaColorC + Player.PlayerPallet.DermaColorB * 10 + Player.PlayerPallet.DermaColorA * 100
            + Player.PlayerPallet.HairColorC * 1000 + Player.PlayerPallet.HairColorB * 10000 + Player.PlayerPallet.HairColorA * 100000
            + Player.PlayerPallet.HatColorC * 1000000 + Player.PlayerPallet.HatColorB * 10000000 + Player.PlayerPallet.HatColorA * 100000000;
        // Palette5 packs the shoe, ornament and clothes colours using the same digit rule.
        Se_ArmyMemberList[Se_MemberNum].Palette5 = Player.PlayerPallet.ShoeColorC + Player.PlayerPallet.ShoeColorB * 10 + Player.PlayerPallet.ShoeColorA * 100
            + Player.PlayerPallet.Orna1ColorC * 1000 + Player.PlayerPallet.Orna1ColorB * 10000 + Player.PlayerPallet.Orna1ColorA * 100000
            + Player.PlayerPallet.ClothesColorC * 1000000 + Player.PlayerPallet.ClothesColorB * 10000000 + Player.PlayerPallet.ClothesColorA * 100000000;
        // The guild form is resynced only when its show object exists.
        if (UI_GuildForm != null && UI_GuildForm.FShowObj != null)
        {
            UI_GuildForm.SyncAllMember();
            UI_GuildForm.ResetMemberInfoPos();
        }
        WL.GameManager.HumManage.AddOtherPlayersAllToScene();
    }


    // Disband Army
    //  0:成功 1:不在組織中 2:組織長不可離開 3:不是組織長 255:不明原因
    public void RevDisMissArmy(string strPacket, ref int iPos)
    {
        byte result = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        switch (result)
        {
            // On success the local player loses its GeneralID and all organization data is reset,
            // as when leaving in RevDelMemberMsg.
            case 0:
                AC_shortMsgForm.showMsg("組織已解散", 1.2f);
                if (WL.InGamePlayer != null)
                {
                    WL.InGamePlayer.GeneralID = 0;
                }
                Reset();
                if (UI_GuildForm != null)
                {
                    UI_GuildForm.Disappear();
                }
                break;
            case 1:
                AC_shortMsgForm.showMsg("不在組織中", 1.2f);
                break;
            case 2:
                AC_shortMsgForm.showMsg("組織長不可離開", 1.2f);
                break;
            case 3:
                AC_shortMsgForm.showMsg("不是組織長", 1.2f);
                break;
            case 255:
                AC_shortMsgForm.showMsg("其他理由", 1.2f);
                break;
        }
    }

    public void RevSceneAllTitle(string strPacket, ref int iPos)
    {
        // The packet is a run of records read until it is used up. Each record is an int player
        // ID, an int organization serial, a one-byte name length and the name. Records for players
        // not in the scene still update the friend list when the ID belongs to a friend.
        while (iPos < strPacket.Length)
        {
            int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            int dwSerialNo = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            byte strOrgNameSize = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            byte[] strTemp = (byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray, ref iPos, strOrgNameSize);
            string strOrgName = GTransWordsFunc.GetString(strTemp);

            Game.Type.Role.CBasePlayer player = WL.GameManager.HumManage.FindPlayer(iPID);
            if (player != null)
            {
                player.ArmyGroupName = strOrgName;
                player.OrgSerial = dwSerialNo;
                // The local player's own record also refreshes this manager's Name.
                if (WL.InGamePlayer != null && player.ID == WL.InGamePlayer.ID)
                {
                    Name = strOrgName;
                }
                if (player.Role != null)
                {
                    player.Role.SetUpGuildName();
                }
            }
            if (WL.GameManager.FriendManager.IsFriend(iPID))
            {
                WL.GameManager.FriendManager.RefreshGuildName(iPID, strOrgName);
            }
        }
    }

    // New Declaration in sys-Msg (strPacket.Length >= 1)
    public void RevNewMemo(string strPacket, ref int iPos)
    {
        // The memo takes every packet character but one. The cast to byte keeps only the low 8
        // bits, so a 300-character packet gives 299, which becomes 43.
        byte strTextSize = (byte)(strPacket.Length - 1);
        byte[] strTemp = (byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray, ref iPos, strTextSize);
        string TheNewMemo = GTransWordsFunc.GetString(strTemp);
        Declaration = TheNewMemo;
        if (UI_GuildForm != null)
        {
            UI_GuildForm.RefreshDeclaration();
        }
    }

    // SetDeputy (strPacket.Length == 4)
    public void RevSetDeputy(string strPacket, ref int iPos)
    {
        int iNewDeputyID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        SetAsDeputy(iNewDeputyID);
    }
    public void SetAsDeputy(int iPID)
    {
        int newDeputyIdx = 0;
        // Takes the first free deputy slot in m_GeneralID. When all four are taken, it returns
        // without changing anything or showing a message.
        for (int i = 2; i <= 5; ++i)
        {
            //	Find Idle Deputy
            if (m_GeneralID[i] == 0)
            {
                m_GeneralID[i] = iPID;
                newDeputyIdx = i;
                break;
            }
        }
        if (newDeputyIdx == 0)
        {
            return;
        }
        // Only regular slots from 6 up are searched, since slots 1 to 5 hold the chief and
        // deputies.
        for (int i = 6; i <= Se_MemberNum; ++i)
        {
            if (Se_ArmyMemberList[i].ID == iPID)
            {
                // Moves the member into the deputy slot, closes the gap in the regular list and
                // clears its last entry. Se_MemberNum drops only when it is above 5, so the five
                // reserved slots stay counted. For example, with Se_MemberNum 8 and the member in
                // slot 7 moving to slot 3, slot 8 moves to 7, slot 8 is cleared, Se_MemberNum
                // becomes 7 and deputyNum rises by one.
                Se_ArmyMemberList[newDeputyIdx] = Se_ArmyMemberList[i];
                for (int j = i; j < Se_MemberNum; j++)
                {
                    Se_ArmyMemberList[j] = Se_ArmyMemberList[j + 1];
                }
                Se_ArmyMemberList[Se_MemberNum] = new TSe_ArmyMember();
                if (Se_MemberNum > 5)
                {
                    Se_MemberNum--;
                }
                deputyNum++;
                break;
            }
        }
        // If the ID was not found in slots 6 and up, m_GeneralID already holds it, but the list
        // and deputyNum are unchanged, and the message names whoever is in that slot.
        AC_shortMsgForm.showMsg(String.Format("「{0:G}」被任用為副組織長", Se_ArmyMemberList[newDeputyIdx].Name), 2.5f);
        if (UI_GuildForm != null && UI_GuildForm.FShowObj != null)
        {
            UI_GuildForm.SyncAllMember();
            UI_GuildForm.ResetMemberInfoPos();
        }
    }

    // SetNonDeputy (strPacket.Length == 4)
    public void RevSetNonDeputy(string strPacket, ref int iPos)
    {
        int iNonDeputyID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        SetAsNonDeputy(iNonDeputyID);
    }
    public void SetAsNonDeputy(int iPID)
    {
        // The demoted deputy is appended after the last member. Later deputies then shift down,
        // and the freed deputy slot is cleared in both arrays. For example, with deputyNum 2,
        // Se_MemberNum 8 and the deputy in slot 2, that deputy goes to slot 9, slot 3 moves to 2,
        // slot 3 is cleared and deputyNum becomes 1.
        for (int i = 2; i <= 5; i++)
        {
            if (Se_ArmyMemberList[i].ID == iPID)
            {
                // Se_MemberNum rises first, so the copy lands in a new last slot instead of
                // overwriting a member.
                Se_MemberNum++;
                Se_ArmyMemberList[Se_MemberNum] = Se_ArmyMemberList[i];
                for (int j = i; j <= deputyNum; j++)
                {
                    Se_ArmyMemberList[j] = Se_ArmyMemberList[j + 1];
                    m_GeneralID[j] = m_GeneralID[j + 1];
                }
                m_GeneralID[deputyNum + 1] = 0;
                Se_ArmyMemberList[deputyNum + 1] = new TSe_ArmyMember();
                deputyNum--;
                break;
            }
        }
        if (UI_GuildForm != null && UI_GuildForm.FShowObj != null)
        {
            UI_GuildForm.SyncAllMember();
            UI_GuildForm.ResetMemberInfoPos();
        }
    }

    // SetLeader (strPacket.Length == 5)
    public void RevSetChief(string strPacket, ref int iPos)
    {
        // The byte giving the former chief's new rank comes before the new chief's ID in the
        // packet.
        byte byFormerLeaderRank = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        int iNewLeaderID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        setAsChief(iNewLeaderID, byFormerLeaderRank);
    }
    // byFormerChiefRank: 0 none; 2 deputy; 3 member
    public void setAsChief(int iNewChiefID, byte byFormerChiefRank)
    {
        // Hold Before Replace
        TSe_ArmyMember tempOldChief = Se_ArmyMemberList[1];

        // Searches from slot 2 for the new chief and acts on the first match. If no match is
        // found, only the form is resynced.
        for (int i = 2; i <= Se_MemberNum; ++i)
        {
            if (Se_ArmyMemberList[i].ID == iNewChiefID)
            {
                // Replace Cheif's General Info
                Se_ArmyMemberList[1] = Se_ArmyMemberList[i];
                // The local player's GeneralID tracks the chief's ID rather than its own.
                m_GeneralID[1] = iNewChiefID;
                if (WL.InGamePlayer != null)
                {
                    WL.InGamePlayer.GeneralID = iNewChiefID;
                }
                // replace New Chief ID into General ID
                for (int j = 2; j <= 5; j++)
                {
                    // If the new chief was a deputy, later deputies shift down to fill the gap and
                    // deputyNum drops by one. This runs before the rank switch, which still uses
                    // the original index i.
                    if (m_GeneralID[j] == iNewChiefID)
                    {
                        for (int k = j; k <= deputyNum; ++k)
                        {
                            m_GeneralID[k] = m_GeneralID[k + 1];
                            Se_ArmyMemberList[k] = Se_ArmyMemberList[k + 1];
                        }
                        m_GeneralID[deputyNum + 1] = 0;
                        Se_ArmyMemberList[deputyNum + 1] = new TSe_ArmyMember();
                        deputyNum--;
                        break;
                    }
                }
                // Check Old Chief settings
                switch (byFormerChiefRank)
                {
                    // With rank 0 the old chief is dropped from the list. A new chief taken from a
                    // regular slot leaves a gap, which is closed and removed from the count.
                    case 0:
                        // 0:Any Role
                        if (i > 5)
                        {
                            for (int k = i; k < Se_MemberNum; ++k)
                            {
                                Se_ArmyMemberList[k] = Se_ArmyMemberList[k + 1];
                            }
                            Se_ArmyMemberList[Se_MemberNum] = new TSe_ArmyMember();
                            Se_MemberNum--;
                        }
                        break;
                    // With rank 2 the old chief takes the first free deputy slot, which the shift
                    // above may just have freed. The regular gap is then closed as with rank 0.
                    case 2:
                        // 2:Deputy
                        for (int k = 2; k <= 5; k++)
                        {
                            if (m_GeneralID[k] == 0)
                            {
                                m_GeneralID[k] = tempOldChief.ID;
                                Se_ArmyMemberList[k] = tempOldChief;
                                deputyNum++;
                                break;
                            }
                        }
                        if (i > 5)
                        {
                            for (int k = i; k < Se_MemberNum; ++k)
                            {
                                Se_ArmyMemberList[k] = Se_ArmyMemberList[k + 1];
                            }
                            Se_ArmyMemberList[Se_MemberNum] = new TSe_ArmyMember();
                            Se_MemberNum--;
                        }
                        break;
                    // With rank 3 the old chief takes the new chief's regular slot if that slot
                    // was 6 or later; otherwise the old chief is appended after the last member.
                    case 3:
                        // 3:Member
                        if (i > 5)
                        {
                            Se_ArmyMemberList[i] = tempOldChief;
                        }
                        else
                        {
                            Se_MemberNum++;
                            Se_ArmyMemberList[Se_MemberNum] = tempOldChief;
                        }
                        break;
                }
                break;
            }
        }
        if (UI_GuildForm != null && UI_GuildForm.FShowObj != null)
        {
            UI_GuildForm.SyncAllMember();
            UI_GuildForm.ResetMemberInfoPos();
        }
    }

    public void RevErrorMsg(string strPacket, ref int iPos)
    {
        //  1:已在其他組織中 2:組織某職位已滿 3:組織不存在 4:己無空間可放置組員 5:無法讓位給組員 6:無法讓位給副組織長 7:權限不足 8:該玩家不在線上 9:對方不願意當副組織長 10:對方無回應 11:對方不願意當組織長 12:答應擔任副組織長 13:金錢不足,捐獻失敗 14:數量不足,捐獻失敗 15:物資已滿 16:該物品不可捐獻 17:貢獻度滿了 18:你必須裝備鋤頭 19:等級不夠,無法生產 20:請加入組織才可以執行生產 21:你己被禁止上傳組織徽 22:對方忙碌中 23:身上物己滿,無法放置 24:需為大型城池才可製作 25:只有組織長才可製作 26:貢獻度不足 27:職位人數已滿 100:權限不足,無法製造 101:物資不足,停止製造 254:其他理由 255:無法使用該功能
        byte result = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        // Codes outside the listed ones show nothing.
        switch (result)
        {
            case 1:
                AC_shortMsgForm.showMsg("已在其他組織中", 1.2f);
                break;
            case 2:
                AC_shortMsgForm.showMsg("組織某職位已滿", 1.2f);
                break;
            case 3:
                AC_shortMsgForm.showMsg("組織不存在", 1.2f);
                break;
            case 4:
                AC_shortMsgForm.showMsg("己無空間可放置組員", 1.2f);
                break;
            case 5:
                AC_shortMsgForm.showMsg("無法讓位給組員", 1.2f);
                break;
            case 6:
                AC_shortMsgForm.showMsg("無法讓位給副組織長", 1.2f);
                break;
            case 7:
                AC_shortMsgForm.showMsg("權限不足", 1.2f);
                break;
            case 8:
                AC_shortMsgForm.showMsg("該玩家不在線上", 1.2f);
                break;
            case 9:
                AC_shortMsgForm.showMsg("對方不願意當副組織長", 1.2f);
                break;
            case 10:
                AC_shortMsgForm.showMsg("對方無回應", 1.2f);
                break;
            case 11:
                AC_shortMsgForm.showMsg("對方不願意當組織長", 1.2f);
                break;
            case 12:
                AC_shortMsgForm.showMsg(" 答應擔任副組織長", 1.2f);
                break;
            case 13:
                AC_shortMsgForm.showMsg("金錢不足,捐獻失敗", 1.2f);
                break;
            case 14:
                AC_shortMsgForm.showMsg("數量不足,捐獻失敗", 1.2f);
                break;
            case 15:
                AC_shortMsgForm.showMsg("物資已滿", 1.2f);
                break;
            case 16:
                AC_shortMsgForm.showMsg("該物品不可捐獻", 1.2f);
                break;
            case 17:
                AC_shortMsgForm.showMsg("貢獻度滿了", 1.2f);
                break;
            case 18:
                AC_shortMsgForm.showMsg("你必須裝備鋤頭", 1.2f);
                break;
            case 19:
                AC_shortMsgForm.showMsg("等級不夠,無法生產", 1.2f);
                break;
            case 20:
                AC_shortMsgForm.showMsg("請加入組織才可以執行生產", 1.2f);
                break;
            case 21:
                AC_shortMsgForm.showMsg("你己被禁止上傳組織徽", 1.2f);
                break;
            case 22:
                AC_shortMsgForm.showMsg("對方忙碌中", 1.2f);
                break;
            case 23:
                AC_shortMsgForm.showMsg("身上物己滿,無法放置", 1.2f);
                break;
            case 24:
                AC_shortMsgForm.showMsg("需為大型城池才可製作", 1.2f);
                break;
            case 25:
                AC_shortMsgForm.showMsg("只有組織長才可製作", 1.2f);
                break;
            case 26:
                AC_shortMsgForm.showMsg("貢獻度不足", 1.2f);
                break;
            case 27:
                AC_shortMsgForm.showMsg("職位人數已滿", 1.2f);
                break;
            case 100:
                AC_shortMsgForm.showMsg("權限不足,無法製造", 1.2f);
                break;
            case 101:
                AC_shortMsgForm.showMsg("物資不足,停止製造", 1.2f);
                break;
            case 254:
                AC_shortMsgForm.showMsg("其他理由", 1.2f);
                break;
            case 255:
                AC_shortMsgForm.showMsg("無法使用該功能", 1.2f);
                break;
        }
    }

    // Auto dismiss time (strPacket.Length == 4)
    public void RevDismissData(string strPacket, ref int iPos)
    {
        // Unlike Receive, this posts the notice to chat and leaves DissmissWarning as it was.
        DismissDate = CBaseConnect.PacketReadOne<float>(strPacket, ref iPos);
        DateTime datetime = DateTime.FromOADate(DismissDate);
        string dismissDate = datetime.ToString("yyyy-MM-dd");
        if (DismissDate > 0)
        {
            MainForm.ChatMsgForm.Add(0, String.Format("※組織10級以上組員人數不滿15人\n將於{0:G}自動解散", dismissDate), 0, 255, 0);
        }
        else
        {
            MainForm.ChatMsgForm.Add(0, "您的組織因為十五級以上組員人數滿十人將不會自動解散", 0, 255, 0);
        }
    }

    public void RevUseDefineText()
    {
        // Replaces the declaration with fixed guidance text and refreshes the guild form. Nothing
        // is read from the packet.
        Declaration = "各位組織長們, 規章的使用方式\n很簡單, 使用方式如下:\n1.字數限一百中文字\n2.點選修改規章\n3.將想要向全組織宣佈的話KEY\n  在對話框內";
        if (UI_GuildForm != null)
        {
            UI_GuildForm.RefreshDeclaration();
        }
    }

    // Set Role: Sub Leader (strPacket.Length == 4)
    public void RevAskSetSubChief(string strPacket, ref int iPos)
    {
        int iAskID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        // Uses the same busy test and automatic reply as RevInviteOrgan, but answers through
        // ReplyAskSetSubChief.
        if ((WL.GameManager.FriendManager.RequestID > 0) || (WL.GameManager.TeamManager.RequestID > 0) || (m_iAskID != 0) || WL.IsFighting || WL.GameManager.MovieDataMgr.IsMoviePlaying)
        {
            WL.GameManager.FConnect.SedMessage((byte)Game.Type.E_SystemMessage.OrganMsg, (byte)Game.Type.E_OrganMsgType.ReplyAskSetSubChief, CBaseConnect.IntToChar(iAskID) + CBaseConnect.ByteToChar((byte)Game.Type.E_ReplyMsgValue.Rev_If_Busy));
            return;
        }
        // As with invitations, an asker not found in the scene gets no reply and leaves no pending
        // state.
        Game.Type.Role.CBasePlayer Player = WL.GameManager.HumManage.FindPlayer(iAskID);
        if (Player == null)
        {
            return;
        }
        m_eAskType = E_AskType.SubChief;
        m_iAskID = iAskID;
        m_fWaitResponeTime = 0f;

        Se_TalkMsgFormPlus.showMsg(DoYesSetSubChief, DoNoSetSubChief, Player.Name + "邀請你擔任副組織長?", true);
    }
    // Response yes to be deputy
    private void DoYesSetSubChief()
    {
        // Both replies work like DoYesButtonDown and DoNoButtonDown but use ReplyAskSetSubChief.
        WL.GameManager.FConnect.SedMessage((byte)Game.Type.E_SystemMessage.OrganMsg, (byte)Game.Type.E_OrganMsgType.ReplyAskSetSubChief, CBaseConnect.IntToChar(m_iAskID) + CBaseConnect.ByteToChar((byte)Game.Type.E_ReplyMsgValue.Yes));
        m_iAskID = 0;
        m_fWaitResponeTime = 0f;
    }
    // Response no to be deputy
    private void DoNoSetSubChief()
    {
        WL.GameManager.FConnect.SedMessage((byte)Game.Type.E_SystemMessage.OrganMsg, (byte)Game.Type.E_OrganMsgType.ReplyAskSetSubChief, CBaseConnect.IntToChar(m_iAskID) + CBaseConnect.ByteToChar((byte)Game.Type.E_ReplyMsgValue.No));
        m_iAskID = 0;
        m_fWaitResponeTime = 0f;
    }

    // Set Role: Chief (strPacket.Length == 4)
    public void RevAskSetChief(string strPacket, ref int iPos)
    {
        int iAskID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        // The asker's name comes from the member table rather than the scene. When the ID is not a
        // member, FindMemberIdx gives 0 and the name is read from slot 0.
        int iIdx = FindMemberIdx(iAskID);
        // Busy handling matches the other requests but answers through ReplyAskSetChief.
        if ((WL.GameManager.FriendManager.RequestID > 0) || (WL.GameManager.TeamManager.RequestID > 0) || (m_iAskID != 0) || WL.IsFighting || WL.GameManager.MovieDataMgr.IsMoviePlaying)
        {
            WL.GameManager.FConnect.SedMessage((byte)Game.Type.E_SystemMessage.OrganMsg, (byte)Game.Type.E_OrganMsgType.ReplyAskSetChief, CBaseConnect.IntToChar(iAskID) + CBaseConnect.ByteToChar((byte)Game.Type.E_ReplyMsgValue.Rev_If_Busy));
            return;
        }
        m_eAskType = E_AskType.Chief;
        m_iAskID = iAskID;
        m_fWaitResponeTime = 0f;

        Se_TalkMsgFormPlus.showMsg(DoYesSetChief, DoNoSetChief, Se_ArmyMemberList[iIdx].Name + "邀請你擔任組織長?", true);
    }
    // Response yes to be chief
    private void DoYesSetChief()
    {
        // Like the other replies, it sends before clearing m_iAskID.
        WL.GameManager.FConnect.SedMessage((byte)Game.Type.E_SystemMessage.OrganMsg, (byte)Game.Type.E_OrganMsgType.ReplyAskSetChief, CBaseConnect.IntToChar(m_iAskID) + CBaseConnect.ByteToChar((byte)Game.Type.E_ReplyMsgValue.Yes));
        m_iAskID = 0;
        m_fWaitResponeTime = 0f;
    }
    // Response no to be chief
    private void DoNoSetChief()
    {
        WL.GameManager.FConnect.SedMessage((byte)Game.Type.E_SystemMessage.OrganMsg, (byte)Game.Type.E_OrganMsgType.ReplyAskSetChief, CBaseConnect.IntToChar(m_iAskID) + CBaseConnect.ByteToChar((byte)Game.Type.E_ReplyMsgValue.No));
        m_iAskID = 0;
        m_fWaitResponeTime = 0f;
    }

    // Auth Set (strPacket maybe >= 4)
    public void RevSetDuty(string strPacket, ref int iPos)
    {
        // The layout is an int member ID, a count byte, then that many pairs of authority index
        // and value. SendAuthority writes the same layout with a count of 1.
        int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        byte byPacketLen = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        for (int i = 1; i <= Se_MemberNum; ++i)
        {
            if (Se_ArmyMemberList[i].ID == iPID)
            {
                byte byAuthInd;
                byte byValue;
                // Pairs are read only inside the matched member's branch, so when the ID is not
                // listed, iPos stops after the count byte. Unknown authority indices are read and
                // ignored.
                for (int j = 1; j <= byPacketLen; j++)
                {
                    byAuthInd = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
                    byValue = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
                    switch (byAuthInd)
                    {
                        case (byte)Game.Type.E_Authority.Organize:
                            Se_ArmyMemberList[i].authority.organize = (byValue == 1);
                            break;
                        case (byte)Game.Type.E_Authority.InviteJoin:
                            Se_ArmyMemberList[i].authority.InviteJoin = (byValue == 1);
                            break;
                        case (byte)Game.Type.E_Authority.WarehouseView:
                            Se_ArmyMemberList[i].authority.WarehouseView = (byValue == 1);
                            break;
                        case (byte)Game.Type.E_Authority.WarehouseUse:
                            Se_ArmyMemberList[i].authority.WarehouseUse = (byValue == 1);
                            break;
                        case (byte)Game.Type.E_Authority.EditEmblem:
                            Se_ArmyMemberList[i].authority.EditEmblem = (byValue == 1);
                            break;
                    }
                }
                // Only a change to the local player's own authority refreshes the authority view.
                if (WL.InGamePlayer != null && WL.InGamePlayer.ID == iPID && UI_GuildForm != null)
                {
                    UI_GuildForm.RefreshPlayerAuthority();
                }
                break;
            }
        }
    }

    // OrgSetPowerOK (strPacket.Length == 5)
    public void RevSuccessMsg(string strPacket, ref int iPos)
    {
        // A value of 1 or 2 picks one of two acceptance messages. Other values, and players not in
        // the scene, show nothing.
        byte byIsLeader = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        Game.Type.Role.CBasePlayer Player = WL.GameManager.HumManage.FindPlayer(iPID);
        if (Player == null)
        {
            return;
        }
        switch (byIsLeader)
        {
            case 1:
                AC_shortMsgForm.showMsg(Player.Name + " 答應擔任副組織長", 1.5f);
                break;
            case 2:
                AC_shortMsgForm.showMsg(Player.Name + " 答應擔任組織長", 1.5f);
                break;
        }
    }

    // Refresh Data (strPacket.Length => 1)
    public void RevUpdateMemberInfo(string strPacket, ref int iPos)
    {
        //TSe_ArmyMember_UpdateInfo
        int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        // Unknown members return at once, leaving the rest of the packet unread.
        int iIdx = FindMemberIdx(iPID);
        if (iIdx == 0)
        {
            return;
        }
        // The field order matches Receive's member record up to Nickname. Donation and authority
        // are not part of this update.
        Se_ArmyMemberList[iIdx].ID = iPID;
        byte byNameLen = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        byte[] byTemp = (byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray, ref iPos, byNameLen);
        Se_ArmyMemberList[iIdx].Name = GTransWordsFunc.GetString(byTemp);
        Se_ArmyMemberList[iIdx].Lv = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        Se_ArmyMemberList[iIdx].Job = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        Se_ArmyMemberList[iIdx].Degree = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        Se_ArmyMemberList[iIdx].Element = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        Se_ArmyMemberList[iIdx].Sex = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        Se_ArmyMemberList[iIdx].HeadStyle = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        Se_ArmyMemberList[iIdx].Palette1 = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        Se_ArmyMemberList[iIdx].Palette5 = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        byNameLen = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        byTemp = (byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray, ref iPos, byNameLen);
        Se_ArmyMemberList[iIdx].Nickname = GTransWordsFunc.GetString(byTemp);

        if (UI_GuildForm != null && UI_GuildForm.FShowObj != null)
        {
            // Only this member's row is redrawn, along with the win total.
            UI_GuildForm.SetOneMember(iIdx, false);
            UI_GuildForm.RefreshOrgTotalWinNum();
        }
    }

    public int FindMemberIdx(int iPID)
    {
        // 0 doubles as the not-found result, and empty slots hold ID 0, so a query for 0 returns
        // early instead of matching an empty slot.
        if (iPID == 0)
        {
            return 0;
        }
        for (int i = 1; i <= Se_MemberNum; i++)
        {
            if (Se_ArmyMemberList[i].ID == iPID)
            {
                return i;
            }
        }
        return 0;
    }
    //Refresh network state (strPacket.Length must be Team.Size*5)
    public void RevUpdateMemberConnectStatus(string strPacket, ref int iPos)
    {
        // Each record is an int ID followed by a state byte, read until the packet ends. The
        // record is consumed before the lookup, so unknown IDs are skipped without losing
        // position.
        while (iPos < strPacket.Length)
        {
            int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            byte byInfo = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            int iIdx = FindMemberIdx(iPID);
            if (iIdx == 0)
            {
                continue;
            }
            Se_ArmyMemberList[iIdx].OnState_Kind = byInfo;
        }
    }

    // ReplaceLeader ( strPacket.Length == 4 )
    public void RevAbdicate(string strPacket, ref int iPos)
    {
        int iLeaderID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        // Unknown IDs are ignored. Otherwise the new leader swaps places with the old chief in the
        // table.
        int iIdx = FindMemberIdx(iLeaderID);
        if (iIdx == 0)
        {
            return;
        }
        int leaderIdx = 0;
        TSe_ArmyMember tempOldChief = Se_ArmyMemberList[1];
        Se_ArmyMemberList[1] = Se_ArmyMemberList[iIdx];
        Se_ArmyMemberList[iIdx] = tempOldChief;
        // When the new leader was a general, the loop checks that m_GeneralID[1] equals the local
        // player's GeneralID, keeps that ID in leaderIdx, and then swaps the two IDs in
        // m_GeneralID. If the check fails, it returns before the GeneralID, message and form
        // updates below. For example, with generals 10, 20, 30 in slots 1 to 3 and leader 20, slot
        // 1 becomes 20 and slot 2 becomes 10.
        if (IsGeneral(iLeaderID))
        {
            for (int i = 1; i < 6; i++)
            {
                if (i == 1)
                {
                    if (m_GeneralID[i] != WL.InGamePlayer.GeneralID)
                    {
                        return;
                    }
                    leaderIdx = WL.InGamePlayer.GeneralID;
                }
                else if (m_GeneralID[i] == iLeaderID)
                {
                    if (leaderIdx == 0)
                        return; // never will be
                    m_GeneralID[1] = iLeaderID;
                    m_GeneralID[i] = leaderIdx;
                }
            }
        }
        else
        {
            // A regular member only replaces the chief ID, and the old chief's ID is not kept
            // among the generals.
            m_GeneralID[1] = iLeaderID;
        }
        if (WL.InGamePlayer != null)
        {
            WL.InGamePlayer.GeneralID = iLeaderID;
        }
        // The name is read from slot 1 after the swap, so it is the new leader's name.
        AC_shortMsgForm.showMsg("組織長更新為[" + Se_ArmyMemberList[1].Name + "]", 2.5f);

        if (UI_GuildForm != null && UI_GuildForm.FShowObj != null)
        {
            UI_GuildForm.SyncAllMember();
            UI_GuildForm.ResetMemberInfoPos();
            UI_GuildForm.RefreshPlayerAuthority();
        }
    }

    public void RevRandomOrgList(string strPacket, ref int iPos)
    {
        int iOrgCount = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        // An empty list resets the recommendation form and stops.
        if (iOrgCount == 0)
        {
            UI_RecommendGuildForm.DoReset();
            return;
        }
        // At most 10 entries are shown, which is the size of the suggestion list minus the unused
        // index 0.
        int iListCount = Math.Min(iOrgCount, NJ_SuggestOrgList.Length - 1);
        // Every entry is parsed so that iPos keeps moving, but only entries 1 to 10 are stored.
        // For example, with 15 organizations all are read, entries 11 to 15 are discarded and
        // UpdateList gets 10.
        for (int i = 1; i <= iOrgCount; ++i)
        {
            uint dwOrgSerialNo = CBaseConnect.PacketReadOne<uint>(strPacket, ref iPos);
            // Names in this packet have int length prefixes and are read as strings, unlike the
            // byte-prefixed byte arrays used elsewhere.
            int byNameLen = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            string strName = CBaseConnect.PacketReadOne<string>(strPacket, ref iPos, byNameLen);
            strName = GTransWordsFunc.ToString(strName);
            int iPopulation = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            byte byLv = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            byNameLen = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            string strChiefName = CBaseConnect.PacketReadOne<string>(strPacket, ref iPos, byNameLen);
            strChiefName = GTransWordsFunc.ToString(strChiefName);

            if (i >= NJ_SuggestOrgList.Length)
            {
                continue;
            }
            NJ_SuggestOrgList[i].OrgSerialNo = dwOrgSerialNo;
            NJ_SuggestOrgList[i].OrgName = strName;
            NJ_SuggestOrgList[i].OrgMemberCount = iPopulation;
            NJ_SuggestOrgList[i].OrgLv = byLv;
            NJ_SuggestOrgList[i].ChiefName = strChiefName;
        }

        UI_RecommendGuildForm.UpdateList(iListCount, NJ_SuggestOrgList);
    }

    // Leader respond to your apply
    public void RevApplyAddOrgAns(string strPacket, ref int iPos)
    {
        uint dwSerialNo = CBaseConnect.PacketReadOne<uint>(strPacket, ref iPos);
        byte byAnswer = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        // Answers for an organization not in the current suggestion list are ignored, so the index
        // passed on is always between 1 and 10.
        byte byIdx = FindSuggestOrgIdx(dwSerialNo);
        if (byIdx == 0)
        {
            return;
        }

        UI_RecommendGuildForm.UpdateApplyInfo(byIdx, byAnswer);
    }

    // Applyer list for chief
    public void RevPlayerApplyAddOrg(string strPacket, ref int iPos)
    {
        // The count is a byte, so a packet holds at most 255 applicants.
        byte byNum = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        int iApplyPID;
        byte byAppNameLen;
        string strName;
        byte byLv;
        byte byElement;
        byte bySex;
        byte byHeadStyle;
        int iPall1;
        int iPall5;
        for (byte i = 0; i < byNum; ++i)
        {
            iApplyPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            byAppNameLen = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            strName = CBaseConnect.PacketReadOne<string>(strPacket, ref iPos, (int)byAppNameLen);
            strName = GTransWordsFunc.ToString(strName);
            byLv = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            byElement = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            bySex = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            byHeadStyle = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            iPall1 = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            iPall5 = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            // All fields are read before the duplicate check, so skipping an applicant already
            // listed keeps iPos aligned. Duplicates do not raise ApplyJoinOrgNum.
            if (dic_NJ_ApplyJoinOrgInfo.ContainsKey(iApplyPID))
            {
                continue;
            }

            nj_AJOInof.ID = iApplyPID;
            nj_AJOInof.Name = strName;
            nj_AJOInof.Sex = bySex;
            nj_AJOInof.HeadStyle = byHeadStyle;
            nj_AJOInof.Pall1 = iPall1;
            nj_AJOInof.Pall5 = iPall5;
            nj_AJOInof.Lv = byLv;
            nj_AJOInof.Element = byElement;
            dic_NJ_ApplyJoinOrgInfo.Add(iApplyPID, nj_AJOInof); // synch
            ApplyJoinOrgNum++;
            if (UI_GuildForm != null)
            {
                UI_GuildForm.AddApplyInfo(nj_AJOInof);
            }
        }

        // The badge is refreshed once, after the whole batch.
        RefreshRedHintApplyCount();
    }
    // Remove speciic apply
    public void RevClearApplyInfo(string strPacket, ref int iPos)
    {
        int iApplyPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        // Unknown IDs are ignored, and the form row is removed only if the dictionary entry was
        // removed.
        if (dic_NJ_ApplyJoinOrgInfo.ContainsKey(iApplyPID))
        {
            bool success = dic_NJ_ApplyJoinOrgInfo.Remove(iApplyPID); // synch
            if (success && UI_GuildForm != null)
            {
                UI_GuildForm.DelApplyInfo(iApplyPID);
            }
        }
    }

    public void RevClearAllApplyInfo(string strPacket, ref int iPos)
    {
        // Empties every pending application and its form rows. Nothing is read from the packet.
        dic_NJ_ApplyJoinOrgInfo.Clear();
        if (UI_GuildForm != null)
        {
            UI_GuildForm.DelAllApplyInfo();
        }
    }

    private byte FindSuggestOrgIdx(uint dwSerialNo)
    {
        // Scans indices 1 to 10 and returns the first match. 0 means no match, and callers treat
        // it as not found.
        for (byte i = 1; i <= 10; ++i)
        {
            if (NJ_SuggestOrgList[i].OrgSerialNo == dwSerialNo)
            {
                return i;
            }
        }
        return 0;
    }

    public int GetMemberCount()
    {
        // Counts filled slots up to Se_MemberNum, skipping empty deputy placeholders. For example,
        // Se_MemberNum 8 with slots 4 and 5 empty gives 6.
        int iCount = 0;
        for (int i = 1; i <= Se_MemberNum; ++i)
        {
            if (Se_ArmyMemberList[i].ID > 0)
            {
                iCount++;
            }
        }
        return iCount;
    }

    public string GetMemberName(int idx)
    {
        // Indices past the table return an empty string, while index 0 returns the name in slot 0.
        if (idx >= Se_ArmyMemberList.Length)
        {
            return String.Empty;
        }
        return Se_ArmyMemberList[idx].Name;
    }

    public void DoDismissArmy()
    {
        // Sends the request with an empty payload.
        WL.GameManager.FConnect.SedMessage((byte)Game.Type.E_SystemMessage.OrganMsg, (byte)Game.Type.E_OrganMsgType.DisMissArmy, String.Empty);
    }

    public void SendDeclaration(string strDeclaration)
    {
        // A declaration longer than 200, as measured by GTransWordsFunc.GetLength, is refused
        // locally with a message and never sent.
        if (GTransWordsFunc.GetLength(strDeclaration) > 200)
        {
            AC_shortMsgForm.showMsg("抱歉,你的規章字數過長", 1.2f);
            return;
        }
        // The text is converted with GTransWordsFunc.ToLocalStr before sending. The local
        // Declaration is not changed here.
        WL.GameManager.FConnect.SedMessage((byte)Game.Type.E_SystemMessage.OrganMsg, (byte)Game.Type.E_OrganMsgType.SendNewDeclaration, GTransWordsFunc.ToLocalStr(strDeclaration));
    }

    public TTH_authority GetMemberAuthority(int iPID)
    {
        // Players who are not members get a new, default TTH_authority.
        int iIdx = FindMemberIdx(iPID);
        if (iIdx <= 0)
        {
            return new TTH_authority();
        }
        return Se_ArmyMemberList[iIdx].authority;
    }

    public bool IsGeneral(int iPID)
    {
        // Checks slots 1 to 5 of m_GeneralID. Because free slots hold 0, a query for 0 returns
        // true whenever a deputy slot is free.
        for (int i = 1; i < m_GeneralID.Length; i++)
        {
            if (m_GeneralID[i] == iPID)
            {
                return true;
            }
        }
        return false;
    }

    public int GetMemberNum()
    {
        int iNum = 0;
        for (int i = 1; i <= Se_MemberNum; ++i)
        {
            if (Se_ArmyMemberList[i].ID > 0)
            {
                iNum++;
            }
        }
        return iNum;
    }

    public void SendAuthority(int iPID, E_Authority eAuthority, byte byValue)
    {
        // Sends one authority pair, with a count of 1, and then updates the local copy without
        // waiting for RevSetDuty.
        WL.GameManager.FConnect.SedMessage((byte)Game.Type.E_SystemMessage.OrganMsg, (byte)Game.Type.E_OrganMsgType.SetRight, CBaseConnect.IntToChar(iPID) + CBaseConnect.ByteToChar(1) + CBaseConnect.ByteToChar((byte)eAuthority) + CBaseConnect.ByteToChar(byValue));
        int iIdx = FindMemberIdx(iPID);
        if (iIdx > 0)
        {
            // Only InviteJoin, EditEmblem and Organize are mirrored here; the warehouse flags are
            // left for RevSetDuty.
            switch ((int)eAuthority)
            {
                case (int)E_Authority.InviteJoin: Se_ArmyMemberList[iIdx].authority.InviteJoin = (byValue == 1); break;
                case (int)E_Authority.EditEmblem: Se_ArmyMemberList[iIdx].authority.EditEmblem = (byValue == 1); break;
                case (int)E_Authority.Organize: Se_ArmyMemberList[iIdx].authority.organize = (byValue == 1); break;
            }
        }
    }

    public void ExpelMember(int iPID)
    {
        // Sends only the target ID under DelArmy.
        WL.GameManager.FConnect.SedMessage((byte)Game.Type.E_SystemMessage.OrganMsg, (byte)Game.Type.E_OrganMsgType.DelArmy, CBaseConnect.IntToChar(iPID));
    }

    public void SetSubChief(int iPID)
    {
        // Sends ReplyAskSetSubChief with a Yes value and the target ID, the same payload
        // DoYesSetSubChief sends.
        WL.GameManager.FConnect.SedMessage((byte)Game.Type.E_SystemMessage.OrganMsg, (byte)Game.Type.E_OrganMsgType.ReplyAskSetSubChief, CBaseConnect.IntToChar(iPID) + CBaseConnect.ByteToChar((byte)Game.Type.E_ReplyMsgValue.Yes));
    }

    public void UnSetSubChief(int iPID)
    {
        // Sends the target ID under SetNonSub.
        WL.GameManager.FConnect.SedMessage((byte)Game.Type.E_SystemMessage.OrganMsg, (byte)Game.Type.E_OrganMsgType.SetNonSub, CBaseConnect.IntToChar(iPID));
    }

    public void LeaveBand()
    {
        // Asks for confirmation first. Only the Yes button sends the leave request, and the other
        // button does nothing.
        Se_TalkMsgFormPlus.showMsg(DoLeaveBand, Game.Utility.g_Func.Nothing, "確定要離開組織嗎?", true);
    }

    private void DoLeaveBand()
    {
        WL.GameManager.FConnect.SedMessage((byte)Game.Type.E_SystemMessage.OrganMsg, (byte)Game.Type.E_OrganMsgType.SelfDelArmy, String.Empty);
    }

    public void SendAskDoChief(int iPID)
    {
        // Members not marked online in the table are refused locally.
        if (!IsOnline(iPID))
        {
            AC_shortMsgForm.showMsg("該玩家不在線上", 1.5f);
            return;
        }
        WL.GameManager.FConnect.SedMessage((byte)Game.Type.E_SystemMessage.OrganMsg, (byte)Game.Type.E_OrganMsgType.AskSetChief, CBaseConnect.IntToChar(iPID));
    }

    public bool IsOnline(int iPID)
    {
        // Players who are not members count as offline.
        int iIdx = FindMemberIdx(iPID);
        if (iIdx <= 0)
        {
            return false;
        }
        return (Se_ArmyMemberList[iIdx].OnState_Kind == (int)E_OnState.E_Online);
    }

    public bool IsMemberLeaderID(int iPID)
    {
        Game.Type.Role.CBasePlayer Player;
        // Returns true when any online member found in the scene has Member team status and a team
        // leader equal to iPID. Empty slots, offline members, members not in the scene and members
        // with any other team status are skipped.
        for (int i = 1; i <= Se_MemberNum; ++i)
        {
            if (Se_ArmyMemberList[i].ID == 0)
            {
                continue;
            }
            if (Se_ArmyMemberList[i].OnState_Kind != (int)E_OnState.E_Online)
            {
                continue;
            }
            Player = WL.GameManager.HumManage.FindPlayer(Se_ArmyMemberList[i].ID);
            if (Player == null)
            {
                continue;
            }
            if (Player.TeamStatus != Game.Type.Role.E_TeamStatus.Member)
            {
                continue;
            }
            if (Player.Team.LeaderID == iPID)
            {
                return true;
            }
        }
        return false;
    }

    public void SetAllApplyMemeberInfo()
    {
        if (UI_GuildForm == null)
        {
            return;
        }
        // Applications are pushed to the form only while the guild form is shown.
        if (!UI_GuildForm.FShowObj.activeSelf)
        {
            return;
        }

        // The enumerator is advanced once per entry, based on the count. Entries with key 0 are
        // not shown.
        var dicEnumerator = dic_NJ_ApplyJoinOrgInfo.GetEnumerator();
        for (int i = 0; i < dic_NJ_ApplyJoinOrgInfo.Count; ++i)
        {
            dicEnumerator.MoveNext();
            if (dicEnumerator.Current.Key != 0)
            {
                UI_GuildForm.AddApplyInfo(dicEnumerator.Current.Value);
            }
        }
    }

    public void SendApplyJoinOrg(byte byIdx)
    {
        // byIdx is a suggestion list index from 1 to 10, and 0 is ignored. The payload is the
        // organization serial followed by the local player's ID.
        if (byIdx == 0)
        {
            return;
        }
        WL.GameManager.FConnect.SedMessage((byte)Game.Type.E_SystemMessage.OrganMsg, (byte)Game.Type.E_OrganMsgType.Req_ApplyAddOrg
            , CBaseConnect.DWordToChar(NJ_SuggestOrgList[byIdx].OrgSerialNo) + CBaseConnect.IntToChar(WL.InGamePlayer.ID)
            );
    }

    public void SendAgreeApplyJoinOrg(int iApplyID, bool bAgree)
    {
        // An applicant ID of 0 is ignored. The payload is the local player's ID, the applicant's
        // ID and the agree flag.
        if (iApplyID == 0)
        {
            return;
        }
        WL.GameManager.FConnect.SedMessage((byte)Game.Type.E_SystemMessage.OrganMsg, (byte)Game.Type.E_OrganMsgType.ApplyAddOrgAns
            , CBaseConnect.IntToChar(WL.InGamePlayer.ID) + CBaseConnect.IntToChar(iApplyID) + CBaseConnect.BoolToChar(bAgree)
            );
    }

    public void SendAgreeAllApplyJoinOrg(bool bAgree)
    {
        // Answers every pending application at once with a single flag. The local dictionary is
        // not cleared here.
        WL.GameManager.FConnect.SedMessage((byte)Game.Type.E_SystemMessage.OrganMsg, (byte)Game.Type.E_OrganMsgType.ApplyAddOrgAnsAll
            , CBaseConnect.IntToChar(WL.InGamePlayer.ID) + CBaseConnect.BoolToChar(bAgree)
            );
    }

    public void RefreshRedHintApplyCount()
    {
        if (MainForm != null)
        {
            // The hint shows only when the count is above 0.
            MainForm.SetOrganSocialRedHint(ApplyJoinOrgNum > 0, ApplyJoinOrgNum);
        }
    }

    public void LogoutDo()
    {
        // Clears the suggestion list from index 1, then the applications and both forms, before
        // Reset clears the rest.
        for (int i = 1; i < NJ_SuggestOrgList.Length; ++i)
        {
            NJ_SuggestOrgList[i] = new TNJ_SuggestOrg();
        }
        dic_NJ_ApplyJoinOrgInfo.Clear();
        ApplyJoinOrgNum = 0;
        if (UI_RecommendGuildForm != null)
        {
            UI_RecommendGuildForm.DoReset();
        }
        if (UI_GuildForm != null)
        {
            UI_GuildForm.LogoutDo();
        }
        Reset();
    }

    public bool IsInGeneral(int iPID)
    {
        int i;
        // Unlike IsGeneral, this checks m_GeneralID only up to the smaller of 5 and Se_MemberNum.
        // For example, with Se_MemberNum 3, a deputy in slot 4 is not found.
        for (i = 1; i <= Se_MemberNum; i++)
        {
            if (i <= 5)
            {
                if (m_GeneralID[i] == iPID)
                {
                    return true;
                }
            }
            else
            {
                break;
            }
        }

        return false;
    }
}
