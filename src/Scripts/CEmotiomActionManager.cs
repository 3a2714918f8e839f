/*
 * Handles the server's emotion notice: it finds the player with the given PID, turns the emotion
 * display on and sets the emotion on that player's role. An unknown player, or one without a role,
 * is ignored after both fields are read.
 */
using Game.Type.Role;
using Game.Connect;

/// <summary>
/// 表情 : 伺服器通知玩家做表情時, 在角色頭上播放 (32-1)
/// </summary>
public class CEmotiomActionManager : CBaseManage
{
	/// <summary>
	/// 32-1 表情 : [PID, 表情編號]
	/// </summary>
	public void RevEmotion(string strPacket, ref int iPos)
	{
		int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
		byte byEmotion = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		CBasePlayer cPlayer = WL.GameManager.HumManage.FindPlayer(iPID);
		if (cPlayer == null || cPlayer.Role == null)
			return;
		cPlayer.Role.SetEmotionActive(true);
		cPlayer.Role.SetEmotion(byEmotion);
	}

	public override void ResetOnLogout()
	{
	}
}
