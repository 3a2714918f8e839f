/*
 * Keeps the local client's friend list and recommended players in step with server packets, and
 * answers incoming friend requests. Packet handlers such as RevAllFriend, RevOneFriendInfo,
 * RevUpdateFriend and RevUpdateConnectStatus fill FriendList, whose slots 1 to 50 hold friends and
 * whose count is m_iCurrentFriendNum; lookups, IsOnline and the recommendation code read the same
 * array. An incoming request is stored in iNewFriendID and shown in a yes/no dialog. The Yes or No
 * handler answers it, or Update does after a timeout, and each sends a response byte back.
 * FriendList is null until Reset or RevAllFriend allocates it.
 */
using System;
using UnityEngine;
using Game.Connect;
using Game.Type;
using Game.Logic;
using Game.Utility;
using Game.Type.Role;

public class CFriendManager : MonoBehaviour {
    /// <summary>
    /// Seconds an incoming friend request may wait for an answer before Update declines it with
    /// response code 3.
    /// </summary>
    private const float C_AutoResonseTime = 10.0f;
    /// <summary>
    /// Limit on random draws GetRecommandID evaluates before giving up with -1.
    /// </summary>
    private const int TryGetRecommandTime = 20;
    /// <summary>
    /// Player ID of the incoming friend request now shown to the user. 0 means none is pending; any
    /// other value runs the timeout in Update and makes NewFriendRequest turn away further
    /// requests.
    /// </summary>
    private int iNewFriendID = 0;
    /// <summary>
    /// Recommended player IDs live in slots 1 to 4, and 0 marks an empty slot. Slot 0 is never read
    /// or written here.
    /// </summary>
    public int[] RecommandID = new int[5];
    /// <summary>
    /// Highest occupied friend slot. Friends sit contiguously in slots 1 to this value, so it is
    /// also the friend count.
    /// </summary>
    private int m_iCurrentFriendNum = 0;
    /// <summary>
    /// Friend records indexed from 1. Reset sizes it to 51, so at most 50 friends fit, and
    /// RevAllFriend puts entries with IDs 100, 101 or 102 in slot 0.
    /// </summary>
    public TOneFriend[] FriendList = null;
    private float m_fWaitTime = 0.0f;

    public int RequestID {
        get {
            return this.iNewFriendID;
        }
    }

    public int CurrentFriendNum {
        get {
            return this.m_iCurrentFriendNum;
        }
    }

    void Start() { }

    /// <summary>
    /// Counts time only while a request is pending. Once the wait reaches 10 seconds the request is
    /// declined and the timer restarts from zero.
    /// </summary>
    void Update() {
        if (this.iNewFriendID != 0) {
            this.m_fWaitTime += Time.deltaTime;
            if (this.m_fWaitTime >= C_AutoResonseTime) {
                this.DoTimeUp();
                this.m_fWaitTime = 0.0f;
            }
        }
    }

    /// <summary>
    /// Reads the requester's ID and either queues the request for the user or replies code 3 at
    /// once. It replies at once when a team or organization request is pending, another friend
    /// request is open, a fight is on, or a movie is playing. If the requester is not in the player
    /// table, nothing is sent and no request is stored.
    /// </summary>
    public void NewFriendRequest(string strPacket, ref int iPos) {
        int iPID = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);
        if ((WL.GameManager.TeamManager.RequestID > 0) ||
            (WL.GameManager.OrganManager.RequestID > 0) ||
            (this.iNewFriendID != 0) ||
            (WL.IsFighting) ||
            (WL.GameManager.MovieDataMgr.IsMoviePlaying)) {
            WL.GameManager.FConnect.SedMessage((byte)MessageHeader.GNC_MESSAGE, (byte)GncSubHeader.GNC_FRIENDRESPONSE, CBaseConnect.IntToChar(iPID) + CBaseConnect.ByteToChar(3));
            return;
        }

        CBasePlayer player = WL.GameManager.HumManage.FindPlayer(iPID);
        if (player == null) {
            return;
        }

        // Storing the ID starts the Update timeout from zero; the dialog callbacks read this field
        // to address their reply.
        this.iNewFriendID = iPID;
        this.m_fWaitTime = 0.0f;
        UIHandle.Se_TalkMsgFormPlus.SetTalkingHuman(player, true);
        UIHandle.Se_TalkMsgFormPlus.showMsg(DoYesButtonDown, DoNOButtonDown, "我有這個榮幸,可以與你結交好友嗎?", true);
    }

    /// <summary>
    /// Accepts the pending request by sending code 1. If the list already holds 50 friends, it
    /// shows a message and declines with code 2 instead. The local list is not changed here.
    /// </summary>
    private void DoYesButtonDown() {
        if (this.m_iCurrentFriendNum >= 50) {
            UIHandle.AC_shortMsgForm.showMsg("好友太多，無法再加入", 2f);
            DoNOButtonDown();
            return;
        }

        WL.GameManager.FConnect.SedMessage((byte)MessageHeader.GNC_MESSAGE, (byte)GncSubHeader.GNC_FRIENDRESPONSE, CBaseConnect.IntToChar(this.iNewFriendID) + CBaseConnect.ByteToChar(1));
        // Clearing the ID stops the timeout and lets NewFriendRequest accept the next request.
        this.iNewFriendID = 0;
    }

    /// <summary>
    /// Declines the pending request with code 2 and clears it so the timeout stops.
    /// </summary>
    private void DoNOButtonDown() {
        WL.GameManager.FConnect.SedMessage((byte)MessageHeader.GNC_MESSAGE, (byte)GncSubHeader.GNC_FRIENDRESPONSE, CBaseConnect.IntToChar(this.iNewFriendID) + CBaseConnect.ByteToChar(2));
        this.iNewFriendID = 0;
    }

    /// <summary>
    /// Called from Update when the wait expires. It replies with code 3, closes the dialog left
    /// open by NewFriendRequest and clears the pending ID.
    /// </summary>
    private void DoTimeUp() {
        WL.GameManager.FConnect.SedMessage((byte)MessageHeader.GNC_MESSAGE, (byte)GncSubHeader.GNC_FRIENDRESPONSE, CBaseConnect.IntToChar(this.iNewFriendID) + CBaseConnect.ByteToChar(3));
        UIHandle.Se_TalkMsgFormPlus.OnClickBtn_Close();
        this.iNewFriendID = 0;
    }

    /// <summary>
    /// Handles the answer to a request this client sent: code 1 adds the player as a friend. A
    /// short message is shown for every code, but only when the player is found in the player
    /// table. Codes other than 1, 2 and 3 share the default message.
    /// </summary>
    public void RevAddFriendResponse(string strPacket, ref int iPos) {
        int iPID = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);
        byte byResponse = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);

        CBasePlayer player = WL.GameManager.HumManage.FindPlayer(iPID);
        switch (byResponse) {
            case 1:
                // AddFriend runs even when the player is not found, in which case only the ID is
                // stored.
                this.AddFriend(iPID);
                if (player != null) {
                    UIHandle.AC_shortMsgForm.showMsg("玩家 " + player.Name + " 接受好友的邀請", 2f);
                }
                break;
            case 2:
                if (player != null) {
                    UIHandle.AC_shortMsgForm.showMsg("玩家 " + player.Name + " 拒絕加入好友", 2f);
                }
                break;
            case 3:
                if (player != null) {
                    UIHandle.AC_shortMsgForm.showMsg("玩家 " + player.Name + "忙碌中", 2f);
                }
                break;
            default:
                if (player != null) {
                    UIHandle.AC_shortMsgForm.showMsg("玩家 " + player.Name + "對方忙碌中", 2f);
                }
                break;
        }
    }

    /// <summary>
    /// Reads one player ID and removes that friend if present; the form is resynced either way.
    /// </summary>
    public void GetFriendDeleted(string strPacket, ref int iPos) {
        int iPID = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);

        this.DeleteFriend(iPID);
    }

    /// <summary>
    /// Rebuilds the whole list from one packet of back-to-back friend records. Each record is read
    /// in a fixed order: ID, length-prefixed name, six bytes, two ints, length-prefixed nickname
    /// and organization name, then the win count. The reads must stay in step with the sender's
    /// layout, or every later record is misread.
    /// </summary>
    public void RevAllFriend(string strPacket, ref int iPos) {
        // Reset allocates a new 51-slot array and zeroes the count, so stale entries never survive
        // a full refresh.
        Reset();

        while (iPos < strPacket.Length) {
            int iID = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);
            byte byTemp = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
            byte[] temp = (byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray, ref iPos, byTemp);
            string szName = GTransWordsFunc.GetString(temp);

            // IDs 100, 101 and 102 are written to slot 0 and reset the count to 0, so regular
            // records after such an entry start again at slot 1. For example, records A, B, 100, C
            // leave C in slot 1 and a count of 1.
            if (iID == 100 || iID == 101 || iID == 102) {
                m_iCurrentFriendNum = 0;
            }
            else {
                // With 50 friends stored the loop stops before reading the rest of the record,
                // leaving the remaining bytes unread.
                if (m_iCurrentFriendNum >= this.FriendList.Length - 1) {
                    break;
                }
                m_iCurrentFriendNum++;
            }

            this.FriendList[m_iCurrentFriendNum].ID = iID;
            this.FriendList[m_iCurrentFriendNum].Name = szName;

            this.FriendList[m_iCurrentFriendNum].LV = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);//LV
            this.FriendList[m_iCurrentFriendNum].Job = (E_CareerType)(byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
            this.FriendList[m_iCurrentFriendNum].Degree = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);//Degree
            this.FriendList[m_iCurrentFriendNum].Element = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);//Element
            this.FriendList[m_iCurrentFriendNum].Sex = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);//Sex
            this.FriendList[m_iCurrentFriendNum].HeadStyle = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);//HeadStyle
            this.FriendList[m_iCurrentFriendNum].Palette1 = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);
            this.FriendList[m_iCurrentFriendNum].Palette5 = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);


            byTemp = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
            temp = (byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray, ref iPos, byTemp);
            this.FriendList[m_iCurrentFriendNum].Nickname = GTransWordsFunc.GetString(temp);

            byTemp = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
            temp = (byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray, ref iPos, byTemp);
            this.FriendList[m_iCurrentFriendNum].OrgName = GTransWordsFunc.GetString(temp);

            this.FriendList[m_iCurrentFriendNum].PKWinNum = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);
            // Passes each friend's win count to the PK manager as soon as it is read.
            WL.GameManager.PkManager.RefreshTotalWinNum(this.FriendList[m_iCurrentFriendNum].ID, this.FriendList[m_iCurrentFriendNum].PKWinNum);

            // Splits the two palette values into PlayerPallet at positions 1 and 5.
            CHumManage.SeparatePatt(ref this.FriendList[m_iCurrentFriendNum].PlayerPallet, this.FriendList[m_iCurrentFriendNum].Palette1, 1, 255);
            CHumManage.SeparatePatt(ref this.FriendList[m_iCurrentFriendNum].PlayerPallet, this.FriendList[m_iCurrentFriendNum].Palette5, 5, 255);
            // Status 3 is stored for every loaded friend. IsOnline treats only 0 as online, so
            // friends read as offline until RevUpdateConnectStatus reports otherwise.
            this.FriendList[m_iCurrentFriendNum].ConnectStatus = 3;
        }

        // The form is synced only when it exists and is showing.
        if (UIHandle.UI_FriendForm != null && UIHandle.UI_FriendForm.FShowObj != null) {
            UIHandle.UI_FriendForm.SyncAllFriendInfo();
        }
        WL.GameManager.HumManage.AddOtherPlayersAllToScene();
    }

    /// <summary>
    /// Updates an existing friend's profile in place. The fields after the ID are read only when a
    /// matching slot is found, so an unknown ID leaves the rest of the packet unread. Unlike
    /// RevAllFriend, it reads no win count and leaves ConnectStatus unchanged.
    /// </summary>
    public void RevUpdateFriend(string strPacket, ref int iPos) {
        int iPID = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);

        // Checks slots 1 to 50, so an entry in slot 0 is never updated here.
        for (int i = 1; i <= 50; ++i) {
            if (this.FriendList[i].ID == iPID) {
                byte byTemp = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
                byte[] temp = (byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray, ref iPos, byTemp);
                this.FriendList[i].Name = GTransWordsFunc.GetString(temp);
                this.FriendList[i].LV = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
                this.FriendList[i].Job = (E_CareerType)(byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
                this.FriendList[i].Degree = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
                this.FriendList[i].Element = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
                this.FriendList[i].Sex = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
                this.FriendList[i].HeadStyle = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
                this.FriendList[i].Palette1 = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);
                this.FriendList[i].Palette5 = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);

                byTemp = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
                temp = (byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray, ref iPos, byTemp);
                this.FriendList[i].Nickname = GTransWordsFunc.GetString(temp);

                byTemp = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
                temp = (byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray, ref iPos, byTemp);
                this.FriendList[i].OrgName = GTransWordsFunc.GetString(temp);

                CHumManage.SeparatePatt(ref this.FriendList[i].PlayerPallet, this.FriendList[i].Palette1, 1, 255);
                CHumManage.SeparatePatt(ref this.FriendList[i].PlayerPallet, this.FriendList[i].Palette5, 5, 255);
                if (UIHandle.UI_FriendForm != null && UIHandle.UI_FriendForm.FShowObj != null) {
                    UIHandle.UI_FriendForm.SyncOneFriendInfo(i);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Inserts or overwrites one friend's record: an existing slot with the same ID is reused,
    /// otherwise the next free slot is taken. Unlike RevAllFriend, it reads no organization name or
    /// win count.
    /// </summary>
    public void RevOneFriendInfo(string strPacket, ref int iPos) {
        int iPID = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);

        int iIdx = 0;
        for (int i = 1; i <= 50; ++i) {
            if (this.FriendList[i].ID == iPID) {
                iIdx = i;
                break;
            }
        }

        // Index 0 means no match. When all 50 slots are used, the packet is dropped before its
        // fields are read.
        if (iIdx == 0) {
            if (m_iCurrentFriendNum >= this.FriendList.Length - 1) {
                return;
            }
            m_iCurrentFriendNum++;
            iIdx = m_iCurrentFriendNum;
        }

        this.FriendList[iIdx].ID = iPID;
        byte byTemp = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
        byte[] temp = (byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray, ref iPos, byTemp);
        this.FriendList[iIdx].Name = GTransWordsFunc.GetString(temp);

        this.FriendList[iIdx].LV = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);//LV
        this.FriendList[iIdx].Job = (E_CareerType)(byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
        this.FriendList[iIdx].Degree = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);//Degree
        this.FriendList[iIdx].Element = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);//Element
        this.FriendList[iIdx].Sex = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);//Sex
        this.FriendList[iIdx].HeadStyle = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);//HeadStyle
        this.FriendList[iIdx].Palette1 = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);
        this.FriendList[iIdx].Palette5 = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);


        byTemp = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
        temp = (byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray, ref iPos, byTemp);
        this.FriendList[iIdx].Nickname = GTransWordsFunc.GetString(temp);

        CHumManage.SeparatePatt(ref this.FriendList[iIdx].PlayerPallet, this.FriendList[iIdx].Palette1, 1, 255);
        CHumManage.SeparatePatt(ref this.FriendList[iIdx].PlayerPallet, this.FriendList[iIdx].Palette5, 5, 255);
        if (UIHandle.UI_FriendForm != null && UIHandle.UI_FriendForm.FShowObj != null) {
            UIHandle.UI_FriendForm.SyncOneFriendInfo(iIdx);
        }
    }

    /// <summary>
    /// Appends a friend from the live player table after an accepted request. IDs 101 and 102 are
    /// ignored, and nothing is added once 50 friends are stored.
    /// </summary>
    private void AddFriend(int iPID) {
        if (iPID == 101 || iPID == 102) {
            return;
        }

        if (this.m_iCurrentFriendNum >= this.FriendList.Length - 1) {
            return;
        }

        this.m_iCurrentFriendNum++;
        // The slot is claimed and its ID set before the lookup. A player not in the table
        // therefore still counts as a friend but has no other fields filled.
        this.FriendList[m_iCurrentFriendNum].ID = iPID;
        CBasePlayer player = WL.GameManager.HumManage.FindPlayer(iPID);
        if (player == null) {
            return;
        }

        this.FriendList[m_iCurrentFriendNum].Face = player.Face;
        this.FriendList[m_iCurrentFriendNum].Sex = player.Sex;
        this.FriendList[m_iCurrentFriendNum].HeadStyle = player.HeadStyle;
        this.FriendList[m_iCurrentFriendNum].Name = player.Name;
        this.FriendList[m_iCurrentFriendNum].Nickname = player.NickName;
        this.FriendList[m_iCurrentFriendNum].LV = player.Lv;
        this.FriendList[m_iCurrentFriendNum].Job = player.Job;
        this.FriendList[m_iCurrentFriendNum].Degree = player.Degree;
        this.FriendList[m_iCurrentFriendNum].Element = player.Element;
        this.FriendList[m_iCurrentFriendNum].OrgName = player.orgName;
        this.FriendList[m_iCurrentFriendNum].Palette1 = player.Patt1;
        this.FriendList[m_iCurrentFriendNum].Palette5 = player.Patt2;

        CHumManage.SeparatePatt(ref this.FriendList[m_iCurrentFriendNum].PlayerPallet, this.FriendList[m_iCurrentFriendNum].Palette1, 1, 255);
        CHumManage.SeparatePatt(ref this.FriendList[m_iCurrentFriendNum].PlayerPallet, this.FriendList[m_iCurrentFriendNum].Palette5, 5, 255);
        if (UIHandle.UI_FriendForm != null && UIHandle.UI_FriendForm.FShowObj != null) {
            UIHandle.UI_FriendForm.SyncOneFriendInfo(m_iCurrentFriendNum);
        }
        WL.GameManager.HumManage.AddOtherPlayersAllToScene();

        // A new friend can no longer be recommended, so its recommendation slot, if any, is
        // redrawn.
        if (IsInRecommandID(iPID)) {
            this.RefreshOneRecommandID(iPID);
        }
    }

    /// <summary>
    /// Removes the first slot with the given ID and shifts later slots down by one up to slot 50,
    /// keeping the list contiguous, then decrements the count. For example, deleting slot 3 of 5
    /// moves slots 4 and 5 into 3 and 4 and leaves a count of 4. The message appears only if the
    /// player is in the table.
    /// </summary>
    private void DeleteFriend(int iPID) {
        for (int i = 1; i <= 50; i++) {
            if (this.FriendList[i].ID == iPID) {
                CBasePlayer player = WL.GameManager.HumManage.FindPlayer(iPID);
                if (player != null) {
                    UIHandle.AC_shortMsgForm.showMsg("玩家 " + player.Name + " 退出好友名單", 2f);
                }
                this.FriendList[i] = new TOneFriend();
                for (int j = i; j < 50; j++) {
                    this.FriendList[j] = this.FriendList[j + 1];
                }
                this.m_iCurrentFriendNum--;
                break;
            }
        }

        if (UIHandle.UI_FriendForm != null && UIHandle.UI_FriendForm.FShowObj != null) {
            UIHandle.UI_FriendForm.SyncAllFriendInfo();
        }
    }

    /// <summary>
    /// Reads ID/status pairs until the packet ends and stores each status on the matching friend.
    /// IDs not found in slots 1 to 50 are skipped without error.
    /// </summary>
    public void RevUpdateConnectStatus(string strPacket, ref int iPos) {
        int iPID = 0;
        byte byStatus = 0;
        while (iPos < strPacket.Length) {
            iPID = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);
            byStatus = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
            for (int i = 1; i <= 50; ++i) {
                if (this.FriendList[i].ID == iPID) {
                    this.FriendList[i].ConnectStatus = byStatus;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Looks only at occupied slots 1 to CurrentFriendNum and returns -1 when the ID is absent, so
    /// slot 0 is never reported.
    /// </summary>
    private int GetFriendIdx(int iPID) {
        for (int i = 1; i <= this.CurrentFriendNum; i++) {
            if (this.FriendList[i].ID == iPID) {
                return i;
            }
        }
        return -1;
    }

    public bool IsFriend(int iPID) {
        int iIdx = GetFriendIdx(iPID);
        return (iIdx > 0);
    }

    public string GetFriendName(int iPID) {
        string szName = string.Empty;
        int iIdx = GetFriendIdx(iPID);
        if (iIdx > 0) {
            szName = this.FriendList[iIdx].Name;
        }

        return szName;
    }

    /// <summary>
    /// True when some friend present in the player table is a team member whose team leader has the
    /// given ID. Friends not found, or not members, are skipped.
    /// </summary>
    public bool IsFriendLeader(int iPID) {
        for (int i = 1; i <= CurrentFriendNum; i++) {
            CBasePlayer player = WL.GameManager.HumManage.FindPlayer(this.FriendList[i].ID);
            if (player == null) {
                continue;
            }

            if (player.TeamStatus != E_TeamStatus.Member) {
                continue;
            }
            else {
                if (player.Team.LeaderID == iPID) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Only ConnectStatus 0 counts as online; a non-friend returns false.
    /// </summary>
    public bool IsOnline(int iPID) {
        int iIdx = GetFriendIdx(iPID);
        if (iIdx < 0) {
            return false;
        }

        return (this.FriendList[iIdx].ConnectStatus == 0);
    }

    /// <summary>
    /// Stores the new organization name on the friend and, if the form is showing, refreshes that
    /// friend's row.
    /// </summary>
    public void RefreshGuildName(int iPID, string strGuildName) {
        int iIdx = GetFriendIdx(iPID);
        if (iIdx < 0) {
            return;
        }

        this.FriendList[iIdx].OrgName = strGuildName;
        if (UIHandle.UI_FriendForm != null && UIHandle.UI_FriendForm.FShowObj) {
            UIHandle.UI_FriendForm.RefreshGuildName(iPID, iIdx);
        }
    }

    /// <summary>
    /// Fills up to four recommendation slots with random players in three passes of four draws
    /// each. Pass 1 keeps players in the local player's scene at level 30 or above, pass 2 any
    /// player in that scene, and pass 3 anyone. A draw that fails its pass is discarded, not
    /// retried. For example, if pass 1 fills two slots, later passes draw for slots 3 and 4 and
    /// stop once si passes 4.
    /// </summary>
    public void RefreshRecommandID() {
        ClearRecommandID();

        if (WL.GameManager.HumManage.OtherPlayersID.Count <= 0) {
            return;
        }

        int iIdx = 0;
        int si = 1;
        for (int j = 1; j <= 3; ++j) {
            for (int i = 1; i <= 4; ++i) {
                if (si > 4) {
                    return;
                }

                // -1 means twenty draws hit only friends or already recommended players, so the
                // rest of the refresh is abandoned.
                iIdx = this.GetRecommandID();
                if (iIdx == -1) {
                    return;
                }

                // IDs listed in OtherPlayersID but missing from OtherPlayers are skipped and use
                // up one draw.
                if (!WL.GameManager.HumManage.OtherPlayers.ContainsKey(iIdx)) {
                    continue;
                }

                COtherPlayer player = WL.GameManager.HumManage.OtherPlayers[iIdx];
                switch (j) {
                    case 1:
                        if (player.SceneNum == WL.InGamePlayer.SceneNum && player.Lv >= 30) {
                            this.RecommandID[si] = iIdx;
                            si++;
                        }
                        break;
                    case 2:
                        if (player.SceneNum == WL.InGamePlayer.SceneNum) {
                            this.RecommandID[si] = iIdx;
                            si++;
                        }
                        break;
                    default:
                        this.RecommandID[si] = iIdx;
                        si++;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Draws random entries from OtherPlayersID until one is neither a friend nor already
    /// recommended. tryingTime is checked after incrementing, so at most 20 draws are evaluated and
    /// the 21st returns -1. An empty list returns 0.
    /// </summary>
    private int GetRecommandID() {
        int iTemp = 0;
        int iPID = 0;

        int tryingTime = 0;
        if (WL.GameManager.HumManage.OtherPlayersID.Count == 0) {
            return iPID;
        }
        do {
            iTemp = UnityEngine.Random.Range(0, WL.GameManager.HumManage.OtherPlayersID.Count);
            iPID = WL.GameManager.HumManage.OtherPlayersID[iTemp];
            tryingTime++;
            if (tryingTime > TryGetRecommandTime) {
                return -1;
            }
        } while (this.IsFriend(iPID) || this.IsInRecommandID(iPID));

        return iPID;
    }

    private void ClearRecommandID() {
        for (int i = 1; i <= 4; ++i) {
            this.RecommandID[i] = 0;
        }
    }

    /// <summary>
    /// Checks slots 1 to 4. An empty slot holds 0, so asking about ID 0 returns true while any slot
    /// is empty.
    /// </summary>
    public bool IsInRecommandID(int iPlayerID) {
        for (int i = 1; i <= 4; ++i) {
            if (this.RecommandID[i] == iPlayerID) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Replaces one recommendation, as AddFriend does when that player becomes a friend. The slot
    /// used is the last one holding the old ID; if none holds it, nothing happens.
    /// </summary>
    public void RefreshOneRecommandID(int iOldPlayerID) {
        int iSlot = 0;
        for (int i = 1; i <= 4; ++i) {
            if (this.RecommandID[i] == iOldPlayerID) {
                iSlot = i;
            }
        }

        if (iSlot == 0) {
            return;
        }
        this.RecommandID[iSlot] = 0;

        int iTryCount = 0;
        // Makes three draws with the same loosening criteria as the passes in RefreshRecommandID,
        // and writes each qualifying draw into the cleared slot. A draw whose ID is not in
        // OtherPlayers is skipped, so the slot stays 0 if no draw qualifies.
        for (int i = 1; i <= 3; ++i) {
            iTryCount = this.GetRecommandID();
            if (!WL.GameManager.HumManage.OtherPlayers.ContainsKey(iTryCount)) {
                continue;
            }

            COtherPlayer player = WL.GameManager.HumManage.OtherPlayers[iTryCount];
            switch (i) {
                case 1:
                    if (player.SceneNum == WL.InGamePlayer.SceneNum && player.Lv >= 30) {
                        this.RecommandID[iSlot] = iTryCount;
                    }
                    break;
                case 2:
                    if (player.SceneNum == WL.InGamePlayer.SceneNum) {
                        this.RecommandID[iSlot] = iTryCount;
                    }
                    break;
                default:
                    this.RecommandID[iSlot] = iTryCount;
                    break;
            }
        }

        // The row is refreshed whenever the form exists, even if it is hidden.
        if (UIHandle.UI_FriendForm != null) {
            UIHandle.UI_FriendForm.RefreshOneRecommand(iSlot);
        }
    }

    /// <summary>
    /// Also serves as the logout step. Recommendation slots and any pending request are left as
    /// they are.
    /// </summary>
    public void Reset() {
        this.FriendList = new TOneFriend[51];
        this.m_iCurrentFriendNum = 0;
    }

    public void LogoutDo() {
        this.Reset();
    }
}
