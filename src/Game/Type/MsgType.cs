/*
 * Byte-backed codes for packet main types and subtypes, organization message subtypes, and
 * invitation replies. Each value fits in a single packet byte.
 */
namespace Game.Type
{
	#region 封包大類/小類
	public enum MsgMainType : byte
	{
		CM_Walk = 6,
		CM_Team = 13,
	}
	public enum MsgDetail_Team : byte
	{
		CM_LeaveTeam = 3,	// 同 C_TEAM_SEG.MSG_Leave
	}
	public enum MsgDetail_Walk : byte
	{
		C_Back = 2,			// 回家
	}

	// 組織 (回 39/x)
	public enum E_SystemMessage : byte
	{
		OrganMsg = 39,
	}
	public enum E_OrganMsgType : byte
	{
		/// <summary>
		/// These are the second byte sent under OrganMsg, which is 39.
		/// </summary>
		ReplyInviteOrgan = 3,
		DelArmy = 6,
		SelfDelArmy = 7,
		DisMissArmy = 10,
		SendNewDeclaration = 11,
		SetNonSub = 13,
		AskSetChief = 14,
		ReplyAskSetSubChief = 18,
		ReplyAskSetChief = 19,
		SetRight = 24,
		ApplyAddOrgAns = 65,
		Req_ApplyAddOrg = 66,
		ApplyAddOrgAnsAll = 68,
	}
	// 回覆邀請 (與好友回覆相同: 1同意 2拒絕 3忙碌)
	public enum E_ReplyMsgValue : byte
	{
		Yes = 1,
		No = 2,
		Rev_If_Busy = 3,
	}
	#endregion
}
