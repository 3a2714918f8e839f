/*
 * Keeps the client's view of players: the single main player, other players seen by the server,
 * and fight-only players that never appear on the map. Packet handlers read fields from the
 * server's string packets, find or create the matching player, and update its data. They then
 * decide whether its role object is created, placed, hidden or destroyed, depending on whether its
 * scene and floor match the main player's. OtherPlayers and OtherPlayersID must change together;
 * GetOrAddOtherPlayer and DelOtherPlayer keep them paired, and Update walks the ID list once per
 * frame. DoReset destroys every player on logout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Type;
using Game.Type.Role;
using Game.Data;
using Game.Utility;
using Game.Connect;

namespace Game.Logic
{
	/// <summary>
	/// 世界中的玩家 : 主角(WL.InGamePlayer)與同場景的其他玩家, 由伺服器的封包建立與更新
	/// </summary>
	public class CHumManage : CBaseManage
	{
		/// <summary>
		/// Resources path loaded by CheckCreateRole whenever a player has no role object.
		/// </summary>
		private const string C_RolePrefab = "Prefabs/Role";
		//登入時等待角色進入遊戲的讀取畫面 (進入遊戲場景後移除)
		private const string C_LoginWaitKey = "WaitingCharacterSelect";
		//未塗色的色碼
		private const byte C_NoColor = 4;
		//色盤中每一部位的顏色數(A,B,C)
		private const int C_ColorPerPart = 3;

		private Cplayer m_cInGamePlayer = null;
		/// <summary>
		/// Frame number of the last Update pass; -1 means there has been no pass yet.
		/// </summary>
		private int m_iLastUpdateFrame = -1;
		//戰鬥中才出現的玩家 (假玩家PK)
		private Dictionary<int, CBasePlayer> m_tFightNPC = new Dictionary<int, CBasePlayer>();

		//同場景的其他玩家
		public Dictionary<int, COtherPlayer> OtherPlayers = new Dictionary<int, COtherPlayer>();
		/// <summary>
		/// IDs paired with OtherPlayers in insertion order; Update and the reset and scene-change
		/// loops walk this list by index instead of the dictionary.
		/// </summary>
		public List<int> OtherPlayersID = new List<int>();
		//裝備能力換算時的暫存
		public rAttr TempAttr;

		/// <summary>
		/// 使用中的其他玩家數
		/// </summary>
		public int UsedCount
		{
			get
			{
				// Counts only non-null entries flagged Used, so the result can be lower than
				// OtherPlayers.Count.
				int iCount = 0;
				foreach (COtherPlayer cPlayer in OtherPlayers.Values)
				{
					if (cPlayer != null && cPlayer.Used)
						iCount++;
				}
				return iCount;
			}
		}

		#region 取得玩家
		public Cplayer GetInGamePlayer()
		{
			return m_cInGamePlayer;
		}

		/// <summary>
		/// 以ID找主角或其他玩家
		/// </summary>
		public CBasePlayer FindPlayer(int iPID)
		{
			// The main player is checked first. Fight-only players in m_tFightNPC are never
			// returned here; FindFightNPC handles those.
			if (m_cInGamePlayer != null && m_cInGamePlayer.ID == iPID)
				return m_cInGamePlayer;
			COtherPlayer cPlayer;
			if (OtherPlayers.TryGetValue(iPID, out cPlayer) && cPlayer != null)
				return cPlayer;
			return null;
		}

		/// <summary>
		/// 戰鬥中才有的玩家 (不在場景上)
		/// </summary>
		public CBasePlayer FindFightNPC(int iPID)
		{
			CBasePlayer cPlayer;
			if (m_tFightNPC.TryGetValue(iPID, out cPlayer) && cPlayer != null)
				return cPlayer;
			return null;
		}

		public void AddFightNPC(CBasePlayer cPlayer)
		{
			if (cPlayer == null)
				return;
			CBasePlayer cOld = FindFightNPC(cPlayer.ID);
			// A different object already stored under the same ID is destroyed before it is
			// replaced; re-adding the same instance keeps it.
			if (cOld != null && cOld != cPlayer)
				g_Func.DestroyAndGC(cOld, false);
			m_tFightNPC[cPlayer.ID] = cPlayer;
		}

		public void ClearFightNPC()
		{
			foreach (CBasePlayer cPlayer in m_tFightNPC.Values)
			{
				if (cPlayer != null)
					g_Func.DestroyAndGC(cPlayer, false);
			}
			m_tFightNPC.Clear();
		}

		/// <summary>
		/// 主角的記錄值 (0/1)
		/// </summary>
		public int DetectBitMission(ushort wMissionIdx)
		{
			if (m_cInGamePlayer == null || wMissionIdx == 0)
				return 0;
			// Bits are packed eight per byte, starting at array index 1. Example: mission 9 gives
			// ceil(9/8)=2 and gap 9-8=1, so bit 0 of BitMission[2]; mission 8 gives index 1, gap
			// 8, bit 7. Index 0 is never read, and an index past the end returns 0.
			int iBitIdx = Mathf.CeilToInt(wMissionIdx / 8f);
			int iBitGap = wMissionIdx - (iBitIdx - 1) * 8;
			if (iBitIdx >= m_cInGamePlayer.BitMission.Length)
				return 0;
			return (m_cInGamePlayer.BitMission[iBitIdx] >> (iBitGap - 1)) & 1;
		}

		private Cplayer CreateInGamePlayer()
		{
			// Created only once; later calls return the same object, so 1-4 and the 3/4 login
			// packet fill in the same player.
			if (m_cInGamePlayer == null)
			{
				m_cInGamePlayer = ScriptableObject.CreateInstance<Cplayer>();
				m_cInGamePlayer.Used = true;
				// 裝備格的部位 (同索引)
				for (byte i = 0; i < m_cInGamePlayer.Equip.Length; i++)
					m_cInGamePlayer.Equip[i].DoEquipInit(i);
			}
			return m_cInGamePlayer;
		}

		private COtherPlayer GetOrAddOtherPlayer(int iPID)
		{
			COtherPlayer cPlayer;
			if (OtherPlayers.TryGetValue(iPID, out cPlayer) && cPlayer != null)
				return cPlayer;
			// A new object is created only when the ID is missing or its entry is null, and its ID
			// is added to OtherPlayersID without duplicates.
			cPlayer = ScriptableObject.CreateInstance<COtherPlayer>();
			cPlayer.ID = iPID;
			cPlayer.Used = true;
			OtherPlayers[iPID] = cPlayer;
			if (!OtherPlayersID.Contains(iPID))
				OtherPlayersID.Add(iPID);
			return cPlayer;
		}

		private void DelOtherPlayer(int iPID)
		{
			COtherPlayer cPlayer;
			if (OtherPlayers.TryGetValue(iPID, out cPlayer) && cPlayer != null)
				g_Func.DestroyAndGC(cPlayer, false);
			// The ID is removed from both collections even when no object was stored, keeping them
			// paired.
			OtherPlayers.Remove(iPID);
			OtherPlayersID.Remove(iPID);
		}
		#endregion

		#region 角色顯示
		/// <summary>
		/// 玩家沒有顯示物件(或已隨舊場景刪除)時產生
		/// </summary>
		private void CheckCreateRole(CBasePlayer cPlayer)
		{
			// An existing role is kept. Unity's null comparison also treats a role destroyed with
			// the old scene as missing, so that role is recreated.
			if (cPlayer == null || cPlayer.Role != null)
				return;
			GameObject goPrefab = Resources.Load(C_RolePrefab) as GameObject;
			if (goPrefab == null)
			{
				WL.DebugLog.AddWarningLog("找不到角色物件 " + C_RolePrefab);
				return;
			}
			GameObject goRole = Instantiate(goPrefab) as GameObject;
			// Each role object is named after the player ID, and a missing CRoleAction is added,
			// so Role is set whenever the prefab loaded.
			goRole.name = "Role" + cPlayer.ID;
			CRoleAction cRole = goRole.GetComponent<CRoleAction>();
			if (cRole == null)
				cRole = goRole.AddComponent<CRoleAction>();
			cPlayer.Role = cRole;
			cRole.SetRoleName(cPlayer.Name, cPlayer.Hum_Kind);
			cPlayer.DoRefreshBodyOff();
		}

		/// <summary>
		/// 把玩家放到目前的地圖上
		/// </summary>
		private void PutOnMap(CBasePlayer cPlayer)
		{
			CMap cMap = NowScene.CurrMap;
			if (cMap == null || cPlayer == null)
				return;
			CheckCreateRole(cPlayer);
			if (cPlayer.Role == null)
				return;
			// The role is reparented under the map and its scale reset to one. It is then
			// activated and moved to DestX/DestY with the stored direction.
			cPlayer.Role.transform.parent = cMap.transform;
			cPlayer.Role.transform.localScale = Vector3.one;
			g_Func.SetGOActive(cPlayer.Role.gameObject, true);
			cPlayer.SetMapXY(cPlayer.DestX, cPlayer.DestY, false);
			cPlayer.Role.Direction = cPlayer.Direction;
		}

		private bool IsInMyScene(CBasePlayer cPlayer)
		{
			// A player is in my scene only when both SceneNum and NowFloorIdx match the main
			// player's; with no main player, no one is.
			return m_cInGamePlayer != null && cPlayer.SceneNum == m_cInGamePlayer.SceneNum && cPlayer.NowFloorIdx == m_cInGamePlayer.NowFloorIdx;
		}

		/// <summary>
		/// 進入遊戲場景後, 同場景的其他玩家放到地圖上
		/// </summary>
		public void AddOtherPlayersAllToScene()
		{
			if (NowScene.CurrMap == null)
				return;
			foreach (COtherPlayer cPlayer in OtherPlayers.Values)
			{
				if (cPlayer != null && cPlayer.Used)
					ShowOtherPlayer(cPlayer);
			}
		}

		/// <summary>
		/// 同場景且可以顯示(隊友、好友、同組織)的玩家放上地圖, 其他隱藏
		/// </summary>
		private void ShowOtherPlayer(COtherPlayer cPlayer)
		{
			// Hiding only deactivates the role object, so PutOnMap can reactivate the same role
			// when the player becomes visible again.
			if (WL.GameManager.InGame && IsInMyScene(cPlayer) && gGameRuleFunc.CanShowThisPlayer(cPlayer))
				PutOnMap(cPlayer);
			else if (cPlayer.Role != null)
				g_Func.SetGOActive(cPlayer.Role.gameObject, false);
		}

		/// <summary>
		/// 換場景前隱藏其他玩家
		/// </summary>
		public void HideAllOtherPlayer()
		{
			foreach (COtherPlayer cPlayer in OtherPlayers.Values)
			{
				if (cPlayer != null && cPlayer.Role != null)
					g_Func.SetGOActive(cPlayer.Role.gameObject, false);
			}
		}

		/// <summary>
		/// 場景載入完成 : 進入遊戲場景時主角重新產生顯示物件, 顯示主畫面
		/// </summary>
		void OnLevelWasLoaded(int iLevel)
		{
			if (WL.GameManager == null || m_cInGamePlayer == null)
				return;
			// Only loads that land in the game scene recreate the main role and bring up the main
			// form.
			if (WL.GameManager.CurrGameStatus.SceneStatus != E_GameScene.GameScene)
				return;
			CheckCreateRole(m_cInGamePlayer);
			if (UIHandle.MainForm != null && !UIHandle.MainForm.Visible)
				UIHandle.MainForm.Appear();
		}
		#endregion

		#region 每幀更新
		public void Update()
		{
			//CGame 也會呼叫, 每幀只做一次
			if (m_cInGamePlayer == null || m_iLastUpdateFrame == Time.frameCount)
				return;
			// The main player updates before the others, and every other player receives the main
			// player as its reference.
			m_iLastUpdateFrame = Time.frameCount;
			m_cInGamePlayer.DoUpdate(m_cInGamePlayer);
			for (int i = 0; i < OtherPlayersID.Count; i++)
			{
				COtherPlayer cPlayer;
				if (OtherPlayers.TryGetValue(OtherPlayersID[i], out cPlayer) && cPlayer != null)
					cPlayer.DoUpdate(m_cInGamePlayer);
			}
		}
		#endregion

		#region 重置
		/// <summary>
		/// 回到登入畫面時, 清除所有玩家
		/// </summary>
		public void DoReset()
		{
			// Iterated backward because DelOtherPlayer removes entries from OtherPlayersID; the
			// Clear calls after the loop remove dictionary entries whose IDs were not in the list.
			for (int i = OtherPlayersID.Count - 1; i >= 0; i--)
				DelOtherPlayer(OtherPlayersID[i]);
			OtherPlayers.Clear();
			OtherPlayersID.Clear();
			ClearFightNPC();
			if (m_cInGamePlayer != null)
				g_Func.DestroyAndGC(m_cInGamePlayer, false);
			m_cInGamePlayer = null;
			// Zeroed so no equipment-conversion values carry over to the next login.
			TempAttr = default(rAttr);
		}

		public override void ResetOnLogout()
		{
			DoReset();
		}
		#endregion

		#region 換場景
		/// <summary>
		/// 主角移到某場景的座標, 不同場景時下載地圖並換到遊戲場景
		/// </summary>
		public void DoChangeScene(ushort wSceneNum, ushort wX, ushort wY)
		{
			Cplayer cMain = m_cInGamePlayer;
			if (cMain == null || WL.GameManager == null)
				return;
			// A scene change is also forced when not yet in game, so the first login loads the map
			// even if the scene number already matches.
			bool bNewScene = cMain.SceneNum != wSceneNum || !WL.GameManager.InGame;
			cMain.DestX = wX;
			cMain.DestY = wY;
			cMain.DataSceneNum = wSceneNum;
			cMain.SceneNum = wSceneNum;
			if (bNewScene)
			{
				//舊場景的其他玩家不再顯示
				for (int i = OtherPlayersID.Count - 1; i >= 0; i--)
				{
					COtherPlayer cPlayer;
					// Backward loop because DelOtherPlayer shrinks the list; players already
					// recorded in the target scene are kept.
					if (OtherPlayers.TryGetValue(OtherPlayersID[i], out cPlayer) && cPlayer != null && cPlayer.SceneNum != wSceneNum)
						DelOtherPlayer(OtherPlayersID[i]);
				}
				// Skipped while a scene change is already being prepared, so back-to-back position
				// packets start only one load.
				if (!WL.GameManager.IsPreparingNextScene)
					WL.GameManager.StartChangePlayerGameScene(E_ChangePlrSceneNeed.MapData);
			}
			else
				cMain.SetMapXY(wX, wY, false);
		}

		/// <summary>
		/// 7, 12 玩家的位置 : [PID, 場景, X, Y, 方向]
		/// 主角換場景; 其他玩家在同場景時放上地圖, 離開時移除
		/// </summary>
		public void ChangeMap(string strPacket)
		{
			// Reading starts at offset 1, so the packet's first character is skipped.
			int iPos = 1;
			int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			ushort wScene = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			ushort wX = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			ushort wY = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			byte byDir = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

			// The main player's packet is handled entirely by DoChangeScene; the branch below
			// ignores unknown IDs.
			if (m_cInGamePlayer != null && iPID == m_cInGamePlayer.ID)
			{
				m_cInGamePlayer.Direction = byDir;
				DoChangeScene(wScene, wX, wY);
				return;
			}

			COtherPlayer cPlayer;
			if (!OtherPlayers.TryGetValue(iPID, out cPlayer) || cPlayer == null)
				return;
			cPlayer.SceneNum = wScene;
			cPlayer.DestX = wX;
			cPlayer.DestY = wY;
			cPlayer.Direction = byDir;
			// A player leaving the main player's scene or floor is deleted, not hidden. This
			// method ignores unknown IDs, so only a 5-1 packet through RevEquip_OtherPlayer adds
			// that player back.
			if (!IsInMyScene(cPlayer))
			{
				DelOtherPlayer(iPID);
				RefreshPlayerList();
			}
			else
				ShowOtherPlayer(cPlayer);
		}
		#endregion

		#region 登入
		/// <summary>
		/// 1-4 主角的帳號 : [PID, 帳號長度, 帳號]
		/// </summary>
		public void RevPlayerIDAccount(string strPacket, ref int iPos)
		{
			Cplayer cMain = CreateInGamePlayer();
			cMain.ID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			cMain.Account = PacketReadName(strPacket, ref iPos);
		}

		/// <summary>
		/// 3, 4 進入遊戲的主角資料 :
		/// [PID, 名字長度, 名字, 性別, 髮型, 臉, 體型, 五行, 職業, 等級, 轉生, 經驗, 金錢, 場景, X, Y, 方向]
		/// </summary>
		public void LogInGame(string strPacket)
		{
			int iPos = 1;
			Cplayer cMain = CreateInGamePlayer();
			cMain.Hum_Kind = E_HumKind.Player;
			cMain.ID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			cMain.Name = PacketReadName(strPacket, ref iPos);
			cMain.Sex = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			cMain.HeadStyle = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			cMain.Face = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			cMain.BodyStyle = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			cMain.Element = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			cMain.Job = (E_CareerType)CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			cMain.Lv = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			cMain.Degree = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			cMain.Exp = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			cMain.Gold = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			ushort wScene = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			ushort wX = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			ushort wY = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			cMain.Direction = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			cMain.OnState_Kind = E_OnState.None;

			if (WL.GameManager.MissionGuide)
				WL.GameManager.MissionGuide.OnCompleteRecvOne(E_PlayerInfoGot.Base);
			WL.GameManager.mRemoveNowLoading_On_Login = C_LoginWaitKey;
			DoChangeScene(wScene, wX, wY);
		}

		/// <summary>
		/// 5-3 主角屬性 : [屬性種類, 值] 重複
		/// </summary>
		public void RevPlayerInfo(string strPacket)
		{
			int iPos = 1;
			Cplayer cMain = m_cInGamePlayer;
			if (cMain == null)
				return;
			// Reads byte-kind and int-value pairs until the read position reaches the packet
			// length.
			while (iPos < strPacket.Length)
			{
				E_AttrKind eKind = (E_AttrKind)CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
				int iValue = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
				cMain.SetAttr(eKind, iValue);
			}
			if (CMainForm.Instance != null)
				CMainForm.Instance.RefreshAllPlayerInfo();
			// 開著的物品視窗也更新 (CGame.InvokeRenewPlayerInfo)
			WL.GameManager.Invoke("InvokeRenewPlayerInfo", 0f);
		}
		#endregion

		#region 其他玩家
		/// <summary>
		/// 1-1 玩家離線
		/// </summary>
		public void OtherPlayerLogOut(int iPID)
		{
			// A logout packet for the main player's own ID is ignored.
			if (m_cInGamePlayer != null && iPID == m_cInGamePlayer.ID)
				return;
			DelOtherPlayer(iPID);
			RefreshPlayerList();
		}

		/// <summary>
		/// 5-1 其他玩家進入 : [PID, 名字長度, 名字, 性別, 髮型, 等級, 場景, X, Y, 方向, 裝備(1~6)]
		/// 5-2 其他玩家換裝 : [PID, 裝備(1~6)]
		/// </summary>
		public void RevEquip_OtherPlayer(string strPacket)
		{
			// Kind is read from offset 0 here, so the first character selects 1 (enter) or 2
			// (equipment change).
			int iPos = 0;
			byte byKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			if (m_cInGamePlayer != null && iPID == m_cInGamePlayer.ID)
				return;
			COtherPlayer cPlayer;
			// Kind 1 creates or refreshes the player; any other kind only updates the equipment of
			// a player already known.
			if (byKind == 1)
			{
				cPlayer = GetOrAddOtherPlayer(iPID);
				cPlayer.Name = PacketReadName(strPacket, ref iPos);
				cPlayer.Sex = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
				cPlayer.HeadStyle = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
				cPlayer.Lv = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
				cPlayer.SceneNum = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
				cPlayer.DestX = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
				cPlayer.DestY = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
				cPlayer.Direction = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			}
			else if (!OtherPlayers.TryGetValue(iPID, out cPlayer) || cPlayer == null)
				return;

			// Slot 0 is skipped. One ushort item ID per slot is read from slot 1 until either the
			// equipment array or the packet ends, so a shorter packet leaves the later slots
			// unchanged.
			for (int i = 1; i < cPlayer.Equip.Length && iPos < strPacket.Length; i++)
			{
				ushort wItemID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
				// A slot whose Equip_Kind is still 0 is initialised with its own index before its
				// ID is set.
				if (cPlayer.Equip[i].Equip_Kind == 0)
					cPlayer.Equip[i].DoEquipInit((byte)i);
				cPlayer.Equip[i].ID = wItemID;
			}
			if (cPlayer.Role != null)
				cPlayer.DoRefreshBodyOff();
			// Only an entering player is placed or hidden; an equipment change only redraws the
			// body, and only when a role exists.
			if (byKind == 1)
				ShowOtherPlayer(cPlayer);
			RefreshPlayerList();
		}

		/// <summary>
		/// 6-1 其他玩家走動 : [PID, X, Y]
		/// </summary>
		public void RevOthetPlayersWalk(string strPacket)
		{
			int iPos = 1;
			int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			ushort wX = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			ushort wY = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			COtherPlayer cPlayer;
			if (!OtherPlayers.TryGetValue(iPID, out cPlayer) || cPlayer == null)
				return;
			cPlayer.DestX = wX;
			cPlayer.DestY = wY;
			// The walk runs only for an active role; a hidden player just keeps the new
			// destination. Y is passed negated to WalkTo_MapPt.
			if (cPlayer.Role != null && cPlayer.Role.gameObject.activeSelf)
				cPlayer.Role.WalkTo_MapPt(wX, -wY);
		}

		/// <summary>
		/// 5-8 玩家上線狀態 : [PID, 狀態] 重複
		/// </summary>
		public void RevPlayersOnState(string strPacket, ref int iPos)
		{
			// PID/state pairs are read until the packet ends; pairs for unknown PIDs are still
			// consumed and skipped.
			while (iPos < strPacket.Length)
			{
				int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
				E_OnState eState = (E_OnState)CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
				CBasePlayer cPlayer = FindPlayer(iPID);
				if (cPlayer != null)
					cPlayer.OnState_Kind = eState;
			}
			RefreshPlayerList();
		}

		private void RefreshPlayerList()
		{
			if (UIHandle.UI_PlayerListForm != null && UIHandle.UI_PlayerListForm.Visible)
				UIHandle.UI_PlayerListForm.OnShowStateChange();
		}
		#endregion

		#region 玩家狀態
		/// <summary>
		/// 5-0 主角的裝備 : [物品ID, 損壞, 五行, 五行值, 魔晶石, 期限, 強化, 習性, 外型] 重複
		/// </summary>
		public void RevEquipAll(string strPacket)
		{
			int iPos = 1;
			Cplayer cMain = m_cInGamePlayer;
			if (cMain == null)
				return;
			// Slots 1 and up are cleared first, so any slot missing from this packet ends up
			// empty; slot 0 is left as it is.
			for (int i = 1; i < cMain.Equip.Length; i++)
				cMain.Equip[i].Clear();
			while (iPos < strPacket.Length)
			{
				ushort wItemID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
				byte byDamage = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
				byte byElm = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
				byte byElmValue = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
				ushort wSparID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
				double dAvailTime = CBaseConnect.PacketReadOne<double>(strPacket, ref iPos);
				byte byBeatLv = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
				byte byDiffer = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
				ushort wModeling = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
				// Entries with item ID 0 are still read in full, keeping the position aligned, but
				// nothing is fitted.
				if (wItemID != 0)
					cMain.FitEquip(wItemID, byDamage, byElm, byElmValue, wSparID, dAvailTime, byBeatLv, byDiffer, wModeling, false);
			}
			cMain.DoRefreshBodyOff();
			if (UIHandle.UI_ItemForm != null)
				UIHandle.UI_ItemForm.OnShowStateChange();
		}

		/// <summary>
		/// 8-1 玩家的戰鬥狀態 : [PID, 戰鬥種類]
		/// </summary>
		public void RevSerRoleStateMsg(string strPacket)
		{
			int iPos = 1;
			int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			E_WarType eWar = (E_WarType)CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			CBasePlayer cPlayer = FindPlayer(iPID);
			if (cPlayer != null)
				cPlayer.War_Style = eWar;
		}

		/// <summary>
		/// 8-3 玩家屬性 : [PID, 屬性種類, 值]
		/// </summary>
		public void RevSetAttr(string strPacket, ref int iPos)
		{
			int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			E_AttrKind eKind = (E_AttrKind)CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			int iValue = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			CBasePlayer cPlayer = FindPlayer(iPID);
			if (cPlayer != null)
				cPlayer.SetAttr(eKind, iValue);
		}

		/// <summary>
		/// 5-18 升級 : [PID, 等級]
		/// </summary>
		public void UpLvDate(string strPacket, ref int iPos)
		{
			int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			byte byLv = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			CBasePlayer cPlayer = FindPlayer(iPID);
			if (cPlayer == null)
				return;
			cPlayer.SetAttr(E_AttrKind.Lv, byLv);
			// The message and sound play only for the main player; other players just get the new
			// level.
			if (cPlayer == m_cInGamePlayer)
			{
				UIHandle.AC_shortMsgForm.showMsg("等級提升到 " + byLv + " 級", 2f);
				WL.PlaySEB("wav0150");
			}
		}

		/// <summary>
		/// 5-23 轉職 : [PID, 職業]
		/// </summary>
		public void UpDateJob(string strPacket, ref int iPos)
		{
			int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			byte byJob = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			CBasePlayer cPlayer = FindPlayer(iPID);
			if (cPlayer != null)
				cPlayer.SetAttr(E_AttrKind.Job, byJob);
		}

		/// <summary>
		/// 5-5 變身 : [PID, 變身NpcID(0:還原)]
		/// </summary>
		public void RevBodyOff(string strPacket, ref int iPos)
		{
			int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			ushort wNpcID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			CBasePlayer cPlayer = FindPlayer(iPID);
			if (cPlayer == null)
				return;
			cPlayer.BodyOffId = wNpcID;
			cPlayer.DoRefreshBodyOff();
		}

		/// <summary>
		/// 5-12 變身的施放者 : [PID, 施放者PID]
		/// </summary>
		public void RevBodyOffMaster(string strPacket, ref int iPos)
		{
			int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			int iMasterID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			CBasePlayer cPlayer = FindPlayer(iPID);
			if (cPlayer != null)
				cPlayer.MasterID = iMasterID;
		}

		/// <summary>
		/// 32-2 玩家姿勢 : [PID, 姿勢]
		/// </summary>
		public void RevPose(string strPacket)
		{
			int iPos = 1;
			int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			E_Pose ePose = (E_Pose)CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			CBasePlayer cPlayer = FindPlayer(iPID);
			if (cPlayer != null && cPlayer.Role != null)
				cPlayer.Role.SetPose(ePose);
		}

		/// <summary>
		/// 23-57 禮金 : [金額]
		/// </summary>
		public void RevCashGiftMsg(string strPacket, ref int iPos)
		{
			int iGold = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			// The message and sound appear only when AddGold accepts the amount.
			if (m_cInGamePlayer == null || !m_cInGamePlayer.AddGold(iGold))
				return;
			UIHandle.AC_shortMsgForm.showMsg("收到禮金 " + iGold + "金", 2f);
			WL.PlaySEB("wav0152");
		}

		/// <summary>
		/// 23-69 寵物穿裝備 : [寵物欄, 物品ID, 損壞, 五行, 五行值, 魔晶石, 期限, 強化, 習性, 外型]
		/// </summary>
		public void RevFightNpcEquip(string strPacket)
		{
			int iPos = 1;
			byte byFIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			ushort wItemID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			byte byDamage = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			byte byElm = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			byte byElmValue = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			ushort wSparID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			double dAvailTime = CBaseConnect.PacketReadOne<double>(strPacket, ref iPos);
			byte byBeatLv = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			byte byDiffer = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			ushort wModeling = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			// All fields are read before the checks. A pet slot outside 1–4, or an empty one, ends
			// the handler without changes.
			if (m_cInGamePlayer == null || byFIdx < 1 || byFIdx > 4 || m_cInGamePlayer.Npc[byFIdx] == null)
				return;
			m_cInGamePlayer.ItemIdxToEquipFNpc(byFIdx, wItemID, byDamage, byElm, byElmValue, wSparID, dAvailTime, byBeatLv, byDiffer, wModeling);
			// RefreshEquip is keyed by the pet's own ID, not by the slot number.
			WL.GameManager.FightManage.RefreshEquip(m_cInGamePlayer.Npc[byFIdx].ID);
		}

		/// <summary>
		/// 23-70 寵物卸下裝備 : [寵物欄, 裝備欄]
		/// </summary>
		public void RevFightNpcUnfit(string strPacket)
		{
			int iPos = 1;
			byte byFIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			byte byEquipIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			if (m_cInGamePlayer == null || byFIdx < 1 || byFIdx > 4)
				return;
			CFollowNpc cNpc = m_cInGamePlayer.Npc[byFIdx];
			// Equipment slot 0 is never unfitted; valid slots run from 1 to Equips.Length - 1.
			if (cNpc == null || byEquipIdx < 1 || byEquipIdx >= cNpc.Equips.Length)
				return;
			cNpc.UnFitEquip_FNpc(byEquipIdx, cNpc.Equips[byEquipIdx].ID);
			WL.GameManager.FightManage.RefreshEquip(cNpc.ID);
		}
		#endregion

		#region 共用
		/// <summary>
		/// 讀一個名字 : [長度, 字]
		/// </summary>
		public static string PacketReadName(string strPacket, ref int iPos)
		{
			// A length byte comes first, then that many characters, read as a byte array and
			// converted by GTransWordsFunc.
			byte byLen = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			byte[] aryName = (byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray, ref iPos, byLen);
			return GTransWordsFunc.GetString(aryName);
		}

		/// <summary>
		/// 色碼寫入色盤 :
		/// byEquipIdx 為 255 時, iPatt 是九位數的身體色碼, 依序填入第 byLayer 組的三個部位(各A,B,C);
		/// 其他為裝備欄, 物品的色碼(0~255)填入該裝備部位的 A(1外), B(2中), C(3內) 色, 4 為武器飾色
		/// </summary>
		public static void SeparatePatt(ref rPallet rPal, int iPatt, byte byLayer, byte byEquipIdx)
		{
			// The palette is converted to a byte array, edited by index, and converted back into
			// rPal at the end.
			byte[] aryColor = g_Func.StructToByteAry(rPal);
			if (byEquipIdx == 255)
			{
				// Each layer holds three parts of three colours, 9 bytes, so layer 1 starts at
				// byte 0 and layer 2 at byte 9. Digits are taken from the right: 123456789 on
				// layer 1 writes 1 through 9 into bytes 0 through 8. Indexes outside the array are
				// skipped.
				int iStart = (byLayer - 1) * C_ColorPerPart * C_ColorPerPart;
				for (int i = C_ColorPerPart * C_ColorPerPart - 1; i >= 0; i--)
				{
					if (iStart + i >= 0 && iStart + i < aryColor.Length)
						aryColor[iStart + i] = (byte)(iPatt % 10);
					iPatt /= 10;
				}
			}
			else
			{
				// Layer 4 always targets the weapon-ornament part and its first colour, whatever
				// the slot. Example: clothes (slot 2, part 3) on layer 2 gives index 3*3+1=10;
				// layer 4 gives 10*3+0=30.
				int iPart = GetEquipColorPart(byLayer == 4 ? (byte)0 : byEquipIdx);
				int iIdx = iPart * C_ColorPerPart + (byLayer == 4 ? 0 : byLayer - 1);
				if (iPart < 0 || byLayer < 1 || byLayer > 4 || iIdx >= aryColor.Length)
					return;
				// A zero pattern means uncoloured and stores C_NoColor; any other value is cast to
				// byte.
				aryColor[iIdx] = (iPatt == 0) ? C_NoColor : (byte)iPatt;
			}
			rPal = g_Func.ByteAryToStruct<rPallet>(aryColor);
		}

		//裝備欄對應的色盤部位 (0:武器飾)
		private static int GetEquipColorPart(byte byEquipIdx)
		{
			// Slots without an entry return -1, which makes SeparatePatt return without writing.
			switch (byEquipIdx)
			{
				case 0: return 10;	//WeaponOrna1
				case 1: return 0;	//Hat
				case 2: return 3;	//Clothes
				case 3: return 9;	//WeaponBase
				case 4: return 11;	//HandRing
				case 5: return 8;	//Shoe
				case 6: return 4;	//Orna1
			}
			return -1;
		}
		#endregion
	}
}
