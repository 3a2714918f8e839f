/*
 * Sends join requests and invites under type 13. It handles incoming ones through a yes/no dialog,
 * allowing only one pending ask at a time, which is tracked by RequestID. Team packets are written
 * into every team member found in the scene, and leave or dismiss packets reset the members' team
 * data. After each change it refreshes the group form and the scene's players. Partner arrays use
 * slots 1..C_MaxPartner and leave slot 0 unused.
 */
using UnityEngine;
using Game.Type;
using Game.Type.Role;
using Game.Logic;
using Game.Connect;

/// <summary>
/// 隊伍 : 申請入隊、邀請入隊的詢問與回覆, 伺服器的隊伍資料寫入每位隊員
/// 大類 13 (C_TEAM_SEG.MSG_Team)
/// </summary>
public class CTeamManager : CBaseManage
{
	private const byte C_Kind_Request = 1;		//申請加入對方隊伍 / 有人申請加入
	private const byte C_Kind_Invite = 2;		//邀請對方入隊 / 被邀請
	private const byte C_Kind_RequestAns = 6;	//回覆申請
	private const byte C_Kind_InviteAns = 7;	//回覆邀請
	private const byte C_Kind_Refused = 8;		//對方拒絕
	private const int C_MaxPartner = 3;

	//詢問中的對方PID (0:沒有)
	public int RequestID { get; private set; }
	/// <summary>
	/// The kind of the pending ask (1 request or 2 invite). It decides which answer kind SendAnswer
	/// sends.
	/// </summary>
	private byte m_byAskKind = 0;

	private static byte TeamType
	{
		get { return (byte)C_TEAM_SEG.MSG_Team; }
	}

	/// <summary>
	/// 玩家是否和主角同隊
	/// </summary>
	public bool IsInPlayerTeam(int iPID)
	{
		Cplayer cMain = WL.InGamePlayer;
		// A PID of 0, a missing main player, or having no team never counts as a match.
		if (cMain == null || iPID == 0 || cMain.TeamStatus == E_TeamStatus.None)
			return false;
		if (cMain.Team.LeaderID == iPID)
			return true;
		// Starts at slot 1 because slot 0 of Partner is unused.
		for (int i = 1; cMain.Team.Partner != null && i < cMain.Team.Partner.Length; i++)
		{
			if (cMain.Team.Partner[i].ID == iPID)
				return true;
		}
		return false;
	}

	#region 送出
	/// <summary>
	/// 申請加入對方的隊伍
	/// </summary>
	public void RequestAddTeam(CBasePlayer cTarget)
	{
		if (!CheckCanTeam(cTarget))
			return;
		// The payload is the target PID. The short message only confirms that the request was
		// sent.
		WL.GameManager.FConnect.SedMessage(TeamType, C_Kind_Request, CBaseConnect.IntToChar(cTarget.ID));
		UIHandle.AC_shortMsgForm.showMsg("已向 " + cTarget.Name + " 申請入隊", 1.5f);
	}

	/// <summary>
	/// 邀請對方加入自己的隊伍
	/// </summary>
	public void InviteAddTeam(CBasePlayer cTarget)
	{
		if (!CheckCanTeam(cTarget))
			return;
		// Only Members are blocked here. Leaders and players without a team may invite.
		if (WL.InGamePlayer.TeamStatus == E_TeamStatus.Member)
		{
			UIHandle.AC_shortMsgForm.showMsg("隊員不能邀請別人入隊", 1.5f);
			return;
		}
		WL.GameManager.FConnect.SedMessage(TeamType, C_Kind_Invite, CBaseConnect.IntToChar(cTarget.ID));
		UIHandle.AC_shortMsgForm.showMsg("已邀請 " + cTarget.Name + " 入隊", 1.5f);
	}

	private bool CheckCanTeam(CBasePlayer cTarget)
	{
		// A null target, no main player, or targeting oneself is rejected silently, with no
		// message.
		if (cTarget == null || WL.InGamePlayer == null || cTarget.ID == WL.InGamePlayer.ID)
			return false;
		if (WL.IsFighting)
		{
			UIHandle.AC_shortMsgForm.showMsg("戰鬥中無法組隊", 1.5f);
			return false;
		}
		// Only targets with Member status are refused, so a team leader can still be asked.
		if (cTarget.TeamStatus == E_TeamStatus.Member)
		{
			UIHandle.AC_shortMsgForm.showMsg("對方已經有隊伍了", 1.5f);
			return false;
		}
		return true;
	}
	#endregion

	#region 接收
	/// <summary>
	/// 大類13 :
	/// 1 有人申請入隊 [PID]; 2 有人邀請入隊 [PID]; 3 隊員離隊 [PID]; 4 隊伍解散; 5 換隊長 [PID];
	/// 8 對方拒絕 [PID]; 13 隊伍資料 [隊長PID, 隊員數, 隊員PID...]
	/// </summary>
	public void RevServerMsg(string strPacket, byte byKind, ref int iPos)
	{
		int iPID;
		switch (byKind)
		{
			case C_Kind_Request:
			case C_Kind_Invite:
				// Both kinds carry one PID. byKind is passed on so the answer uses the matching
				// reply kind.
				iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
				AskJoin(iPID, byKind);
				break;
			case (byte)C_TEAM_SEG.MSG_Leave:
				iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
				ShowPlayerMsg(iPID, " 離開了隊伍");
				RemoveMember(iPID);
				break;
			case (byte)C_TEAM_SEG.MSG_Dismiss:
				DismissTeam();
				UIHandle.AC_shortMsgForm.showMsg("隊伍已解散", 1.5f);
				break;
			case (byte)C_TEAM_SEG.MSG_AssignNewLeader:
				// Only shows the message. The team data is not changed here.
				iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
				ShowPlayerMsg(iPID, " 成為新隊長");
				break;
			case C_Kind_Refused:
				iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
				ShowPlayerMsg(iPID, " 拒絕了組隊");
				break;
			case (byte)C_TEAM_SEG.MSG_Team:
				RevTeamInfo(strPacket, ref iPos);
				break;
		}
	}

	private void AskJoin(int iPID, byte byKind)
	{
		// While an ask is pending or a fight is on, a new ask is refused at once, so RequestID is
		// never overwritten.
		if (RequestID > 0 || WL.IsFighting)
		{
			SendAnswer(iPID, byKind, false);
			return;
		}
		CBasePlayer cPlayer = WL.GameManager.HumManage.FindPlayer(iPID);
		// If the player is not in the scene, the PID text is shown instead of the name.
		string strName = (cPlayer != null) ? cPlayer.Name : iPID.ToString();
		RequestID = iPID;
		m_byAskKind = byKind;
		string strMsg = (byKind == C_Kind_Request) ? strName + " 申請加入隊伍, 是否同意?" : strName + " 邀請你加入隊伍, 是否同意?";
		UIHandle.WarningMsgForm.showMsg(OnAgree, OnRefuse, strMsg);
	}

	private void OnAgree()
	{
		// Answers the stored ask, then clears RequestID so the next ask can be accepted.
		SendAnswer(RequestID, m_byAskKind, true);
		RequestID = 0;
	}

	private void OnRefuse()
	{
		SendAnswer(RequestID, m_byAskKind, false);
		RequestID = 0;
	}

	private void SendAnswer(int iPID, byte byAskKind, bool bYes)
	{
		// A request (1) is answered with kind 6, and an invite (2) with kind 7. The payload is the
		// PID followed by a yes/no bool.
		byte byKind = (byAskKind == C_Kind_Request) ? C_Kind_RequestAns : C_Kind_InviteAns;
		WL.GameManager.FConnect.SedMessage(TeamType, byKind, CBaseConnect.IntToChar(iPID) + CBaseConnect.BoolToChar(bYes));
	}

	/// <summary>
	/// 隊伍資料寫入所有隊員
	/// </summary>
	private void RevTeamInfo(string strPacket, ref int iPos)
	{
		TCY_Team rTeam = new TCY_Team();
		rTeam.Partner = new TCY_Partner[C_MaxPartner + 1];
		rTeam.LeaderID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
		rTeam.PartnerNum = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		// Reads at most C_MaxPartner IDs, even when PartnerNum is larger. Slots past the count
		// keep ID 0.
		for (int i = 1; i <= rTeam.PartnerNum && i <= C_MaxPartner; i++)
			rTeam.Partner[i].ID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);

		// Writes to the leader first, then to each partner slot. Slots with ID 0 are skipped
		// inside SetTeam.
		SetTeam(rTeam.LeaderID, rTeam, E_TeamStatus.Leader);
		for (int i = 1; i <= C_MaxPartner; i++)
			SetTeam(rTeam.Partner[i].ID, rTeam, E_TeamStatus.Member);
		RefreshTeamShow();
	}

	private void SetTeam(int iPID, TCY_Team rTeam, E_TeamStatus eStatus)
	{
		CBasePlayer cPlayer = (iPID != 0) ? WL.GameManager.HumManage.FindPlayer(iPID) : null;
		if (cPlayer == null)
			return;
		cPlayer.Team = rTeam;
		// Each player's Partner is replaced with its own clone of the received array.
		cPlayer.Team.Partner = (TCY_Partner[])rTeam.Partner.Clone();
		cPlayer.TeamStatus = eStatus;
		cPlayer.RefreshFollowTarget();
	}

	private void RemoveMember(int iPID)
	{
		Cplayer cMain = WL.InGamePlayer;
		if (cMain == null)
			return;
		// If the main player or the leader leaves, the whole team is cleared instead.
		if (iPID == cMain.ID || iPID == cMain.Team.LeaderID)
		{
			DismissTeam();
			return;
		}
		ClearPlayerTeam(WL.GameManager.HumManage.FindPlayer(iPID));
		// Clears each slot matching the PID and lowers PartnerNum once for each match.
		for (int i = 1; cMain.Team.Partner != null && i < cMain.Team.Partner.Length; i++)
		{
			if (cMain.Team.Partner[i].ID == iPID)
			{
				cMain.Team.Partner[i].ID = 0;
				cMain.Team.PartnerNum--;
			}
		}
		RefreshTeamShow();
	}

	private void DismissTeam()
	{
		Cplayer cMain = WL.InGamePlayer;
		if (cMain == null)
			return;
		// Clears the leader, every partner slot, and then the main player. Players not found in
		// the scene are skipped.
		ClearPlayerTeam(WL.GameManager.HumManage.FindPlayer(cMain.Team.LeaderID));
		for (int i = 1; cMain.Team.Partner != null && i < cMain.Team.Partner.Length; i++)
			ClearPlayerTeam(WL.GameManager.HumManage.FindPlayer(cMain.Team.Partner[i].ID));
		ClearPlayerTeam(cMain);
		RefreshTeamShow();
	}

	private void ClearPlayerTeam(CBasePlayer cPlayer)
	{
		if (cPlayer == null)
			return;
		cPlayer.Team = new TCY_Team();
		// A fresh array of C_MaxPartner + 1 slots keeps later loops over Partner non-null.
		cPlayer.Team.Partner = new TCY_Partner[C_MaxPartner + 1];
		cPlayer.TeamStatus = E_TeamStatus.None;
		cPlayer.RefreshFollowTarget();
	}

	private void RefreshTeamShow()
	{
		if (UIHandle.UI_GroupForm != null && UIHandle.UI_GroupForm.Visible)
			UIHandle.UI_GroupForm.RefreshTeam();
		if (WL.GameManager.HumManage != null)
			WL.GameManager.HumManage.AddOtherPlayersAllToScene();
	}

	private void ShowPlayerMsg(int iPID, string strMsg)
	{
		CBasePlayer cPlayer = WL.GameManager.HumManage.FindPlayer(iPID);
		if (cPlayer != null)
			UIHandle.AC_shortMsgForm.showMsg(cPlayer.Name + strMsg, 1.5f);
	}
	#endregion

	public override void ResetOnLogout()
	{
		// Logout drops any pending ask.
		RequestID = 0;
		m_byAskKind = 0;
	}
}
