/*
 * Tracks castle-siege state from server packets. RevMsgs sets the owner organisation name and the
 * list of castle scene IDs, and turns the war flag on and off. IsInWarScene combines that flag
 * with the main player's current scene, and ResetOnLogout empties all three values.
 */
using System.Collections.Generic;
using Game.Connect;

namespace Game.Logic
{
	/// <summary>
	/// 城堡(攻城戰) : 擁有城堡的組織、城堡範圍的場景與攻城戰期間
	/// </summary>
	public class CCastleManage : CBaseManage
	{
		private const byte C_Msg_Info = 1;		//城堡資訊
		private const byte C_Msg_WarStart = 2;	//攻城開始
		private const byte C_Msg_WarEnd = 3;	//攻城結束

		/// <summary>
		/// Scene IDs covered by the castle; each info message replaces the whole list, so a count
		/// of 0 makes IsInOrgAllScene false for every scene.
		/// </summary>
		private List<ushort> m_tCastleScene = new List<ushort>();
		private bool m_bWarTime = false;

		//擁有城堡的組織名
		public string OwnerOrgName { get; private set; }

		/// <summary>
		/// 場景屬於城堡範圍
		/// </summary>
		public bool IsInOrgAllScene(ushort wSceneID)
		{
			return m_tCastleScene.Contains(wSceneID);
		}

		/// <summary>
		/// 攻城戰期間, 主角在城堡範圍的場景中
		/// </summary>
		public static bool IsInWarScene()
		{
			if (WL.GameManager == null || WL.GameManager.CastleManage == null || WL.InGamePlayer == null)
				return false;
			CCastleManage cCastle = WL.GameManager.CastleManage;
			return cCastle.m_bWarTime && cCastle.IsInOrgAllScene(WL.InGamePlayer.SceneNum);
		}

		/// <summary>
		/// 70-1 城牆戰訊息 :
		/// 1 城堡資訊 [組織名長度, 組織名, 場景數, 場景ID...]; 2 攻城開始; 3 攻城結束 [組織名長度, 組織名]
		/// </summary>
		public void RevMsgs(string strPacket)
		{
			// Reading starts at offset 1, so the packet's first character is skipped; the next
			// byte picks the message kind, and unknown kinds are ignored.
			int iPos = 1;
			byte byKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			switch (byKind)
			{
				case C_Msg_Info:
					OwnerOrgName = CHumManage.PacketReadName(strPacket, ref iPos);
					// Cleared before the count is read, so the new list replaces the old one
					// instead of extending it.
					m_tCastleScene.Clear();
					byte byCount = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
					for (int i = 0; i < byCount; i++)
						m_tCastleScene.Add(CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos));
					break;
				case C_Msg_WarStart:
					m_bWarTime = true;
					UIHandle.AC_shortMsgForm.showMsg("攻城戰開始了!", 3f);
					break;
				case C_Msg_WarEnd:
					m_bWarTime = false;
					OwnerOrgName = CHumManage.PacketReadName(strPacket, ref iPos);
					UIHandle.AC_shortMsgForm.showMsg("攻城戰結束, 城堡由 " + OwnerOrgName + " 佔領", 3f);
					break;
			}
		}

		public override void ResetOnLogout()
		{
			m_bWarTime = false;
			OwnerOrgName = string.Empty;
			m_tCastleScene.Clear();
		}
	}
}
