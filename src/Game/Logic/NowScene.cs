/*
 * Keeps the map Npcs of the current scene in a dictionary keyed by their scene index, and applies
 * the server's event-22 packets to them. RevInitMNpcStatus creates or reuses each entry through
 * GetOrAddMapNpc and builds its show object when CurrMap is set. The other handlers read an index
 * with ReadShowObj, then change either the stored Npc or its show object. ShowAllMapNpc adds show
 * objects for Npcs that arrived before the map, and ClearMapNpc destroys every entry when the
 * scene changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Connect;
using Game.Type;
using Game.Type.Role;
using Game.Utility;

namespace Game.Logic
{
	/// <summary>
	/// 目前場景 : 地圖與地圖 Npc (劇情事件封包 22)
	/// </summary>
	public static class NowScene
	{
		/// <summary>
		/// Name of the child, under an Npc's show object, that holds the overhead sign sprite;
		/// RevChangeSignIcon looks it up by this name and stops if it is absent.
		/// </summary>
		private const string C_SignIconName = "SignIcon";

		// 目前的地圖
		public static CMap CurrMap;

		// 地圖 Npc (以場景中的編號為索引)
		private static Dictionary<int, TMapNpc> m_tMapNpcs = new Dictionary<int, TMapNpc>();

		/// <summary>
		/// 取得地圖 Npc
		/// </summary>
		public static TMapNpc MapNpc(int iIndex)
		{
			TMapNpc mNpc;
			// Gives null both when the index is missing and when it maps to a null entry, so
			// callers need only one null check.
			if (m_tMapNpcs.TryGetValue(iIndex, out mNpc) && mNpc != null)
				return mNpc;
			return null;
		}

		/// <summary>
		/// 清除全部地圖 Npc (換場景時)
		/// </summary>
		public static void ClearMapNpc()
		{
			// Every stored Npc is destroyed before the dictionary is emptied, so a later packet
			// for the same index gets a new instance through GetOrAddMapNpc.
			foreach (TMapNpc mNpc in m_tMapNpcs.Values)
			{
				if (mNpc != null)
					g_Func.DestroyAndGC(mNpc, false, false, false);
			}
			m_tMapNpcs.Clear();
		}

		/// <summary>
		/// 地圖載入後, 為還沒有顯示物件的 Npc 產生顯示
		/// </summary>
		public static void ShowAllMapNpc()
		{
			foreach (TMapNpc mNpc in m_tMapNpcs.Values)
			{
				// Only Npcs without a show object are handled, so calling this again does not
				// create duplicates.
				if (mNpc != null && mNpc.CurrentShowObj == null)
					CreateShowObj(mNpc);
			}
		}

		/// <summary>
		/// 依顯示範圍決定 Npc 顯示與載圖
		/// </summary>
		public static void CheckMapNpcShow(Rect rcSeen)
		{
			foreach (TMapNpc mNpc in m_tMapNpcs.Values)
			{
				// Inactive show objects are skipped, so only active Npcs run the visibility check
				// and body image loading.
				if (mNpc != null && mNpc.CurrentShowObj != null && mNpc.CurrentShowObj.gameObject.activeSelf)
					mNpc.CurrentShowObj.DoCheckShow(rcSeen, false);
			}
		}

		/// <summary>
		/// 小地圖要求每個地圖 Npc 的標記
		/// </summary>
		public static void CallAllMiniMapObj()
		{
			foreach (TMapNpc mNpc in m_tMapNpcs.Values)
			{
				if (mNpc != null)
					UIHandle.UI_MiniMapForm.CallMNpcObj(mNpc.CurrentShowObj);
			}
		}

		private static void CreateShowObj(TMapNpc mNpc)
		{
			// With no current map the Npc stays without a show object until ShowAllMapNpc runs
			// after the map loads.
			if (CurrMap == null)
				return;
			// The object is named from the scene index: index 7 gives "MapNpc_7".
			CNpcAction cShow = CNpcAction.GetShowNpc(mNpc, mNpc.Index, mNpc.ID, CurrMap, true, "MapNpc_" + mNpc.Index);
			mNpc.SetShowObj(cShow);
		}

		private static TMapNpc GetOrAddMapNpc(int iIndex, int iNpcID)
		{
			TMapNpc mNpc = MapNpc(iIndex);
			// The same index with a different Npc ID means another Npc now holds the slot, so the
			// old one is destroyed and a fresh instance replaces it. With a matching ID, the
			// existing Npc and its show object are reused.
			if (mNpc != null && mNpc.ID != iNpcID)
			{
				g_Func.DestroyAndGC(mNpc, false, false, false);
				mNpc = null;
			}
			if (mNpc == null)
			{
				mNpc = ScriptableObject.CreateInstance<TMapNpc>();
				m_tMapNpcs[iIndex] = mNpc;
			}
			return mNpc;
		}

		private static CNpcAction ReadShowObj(string strPacket, ref int iPos, out TMapNpc mNpc)
		{
			// The index is read from the packet even when no Npc matches, so the caller's next
			// reads stay aligned.
			ushort wIdx = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			mNpc = MapNpc(wIdx);
			return (mNpc != null) ? mNpc.CurrentShowObj : null;
		}

		#region 接收封包
		/// <summary>
		/// 22-4 地圖 Npc 狀態 : [編號, NpcID, X, Y, 方向, 動作, 顯示] 重複
		/// </summary>
		public static void RevInitMNpcStatus(string strPacket, ref int iPos)
		{
			// Records repeat until the packet ends; each record is four ushort fields followed by
			// three byte fields, in the order read below.
			while (iPos < strPacket.Length)
			{
				ushort wIdx = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
				ushort wNpcID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
				ushort wX = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
				ushort wY = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
				byte byDir = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
				byte byPose = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
				byte byShow = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

				// All seven fields are already read, so an unknown index still leaves iPos at the
				// start of the next record.
				TMapNpc mNpc = GetOrAddMapNpc(wIdx, wNpcID);
				mNpc.DoInit(wIdx, wNpcID, wX, wY);
				mNpc.Pose_Kind = (E_Pose)byPose;
				// A show object is only made when CurrMap is set; otherwise direction and show
				// state are not applied here, and ShowAllMapNpc builds the object later.
				if (mNpc.CurrentShowObj == null)
					CreateShowObj(mNpc);
				if (mNpc.CurrentShowObj != null)
				{
					mNpc.CurrentShowObj.FBeginDirection = byDir;
					mNpc.CurrentShowObj.SetShowDirection(byDir);
					mNpc.CurrentShowObj.ShowStatus = (byShow != 0) ? E_ShowState.Visible : E_ShowState.Hide;
				}
			}
			// 已在地圖上時 : 在可視範圍內的載入身體圖
			if (CurrMap != null)
				CheckMapNpcShow(CMap.PlayerSeenRect);
			// 小地圖開著時 : 加上 Npc 標記
			if (UIHandle.UI_MiniMapForm.Visible)
				CallAllMiniMapObj();
		}

		/// <summary>
		/// 22-1 改變固定格 : [編號, 格]
		/// </summary>
		public static void RevMapNpcChangeStep(string strPacket, ref int iPos)
		{
			TMapNpc mNpc;
			ReadShowObj(strPacket, ref iPos, out mNpc);
			byte byStep = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			if (mNpc != null)
				mNpc.SetSerForceStep(byStep);
		}

		/// <summary>
		/// 22-2 走到某處 : [編號, X, Y, 速度]
		/// </summary>
		public static void RevMapNpcMove(string strPacket, ref int iPos)
		{
			TMapNpc mNpc;
			CNpcAction cShow = ReadShowObj(strPacket, ref iPos, out mNpc);
			ushort wX = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			ushort wY = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			byte bySpeed = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			// With a show object the Npc walks there at the given speed. Without one, only the
			// stored coordinates change, keeping the index and ID.
			if (cShow != null)
				cShow.Movement(wX, wY, bySpeed);
			else if (mNpc != null)
				mNpc.DoInit(mNpc.Index, mNpc.ID, wX, wY);
		}

		/// <summary>
		/// 22-3, 22-10 隱藏一段時間 : [編號, 毫秒]
		/// </summary>
		public static void RevMapNpcHideTime(string strPacket, ref int iPos)
		{
			SetShowTime(strPacket, ref iPos, E_ShowState.TimeHide);
		}

		/// <summary>
		/// 22-11 顯示一段時間 : [編號, 毫秒]
		/// </summary>
		public static void RevMapNpcVisibleTime(string strPacket, ref int iPos)
		{
			SetShowTime(strPacket, ref iPos, E_ShowState.TimeVisible);
		}

		private static void SetShowTime(string strPacket, ref int iPos, E_ShowState eState)
		{
			TMapNpc mNpc;
			CNpcAction cShow = ReadShowObj(strPacket, ref iPos, out mNpc);
			int iMs = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			// The milliseconds value is already read, so returning here leaves the packet position
			// correct; Npcs without a show object ignore timed hide and show.
			if (cShow == null)
				return;
			cShow.ShowStatus = eState;
			cShow.NeedWaitTime = iMs;
		}

		/// <summary>
		/// 22-5 瞬間移動 : [編號, X, Y]
		/// </summary>
		public static void RevMapNpcTransPos(string strPacket, ref int iPos)
		{
			TMapNpc mNpc;
			ReadShowObj(strPacket, ref iPos, out mNpc);
			ushort wX = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			ushort wY = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			if (mNpc == null)
				return;
			mNpc.DoInit(mNpc.Index, mNpc.ID, wX, wY);
			if (mNpc.CurrentShowObj != null)
				mNpc.CurrentShowObj.SetPosition(wX, wY);
		}

		/// <summary>
		/// 22-6 顯示或隱藏 : [編號, 1 顯示/0 隱藏]
		/// </summary>
		public static void RevMapNpcShow(string strPacket, ref int iPos)
		{
			TMapNpc mNpc;
			CNpcAction cShow = ReadShowObj(strPacket, ref iPos, out mNpc);
			byte byShow = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			if (cShow != null)
				cShow.ShowStatus = (byShow != 0) ? E_ShowState.Visible : E_ShowState.Hide;
		}

		/// <summary>
		/// 22-7 表情 : [編號, 表情]
		/// </summary>
		public static void RevMapNpcEmotion(string strPacket, ref int iPos)
		{
			TMapNpc mNpc;
			CNpcAction cShow = ReadShowObj(strPacket, ref iPos, out mNpc);
			byte byEmotion = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			if (cShow != null)
				cShow.SetEmotion(byEmotion);
		}

		/// <summary>
		/// 22-8 動作 : [編號, 動作]
		/// </summary>
		public static void RevMapNpcPose(string strPacket, ref int iPos)
		{
			TMapNpc mNpc;
			ReadShowObj(strPacket, ref iPos, out mNpc);
			byte byPose = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			if (mNpc != null)
				mNpc.SetSerMotion((E_Pose)byPose);
		}

		/// <summary>
		/// 22-9 動作與固定格 : [編號, 動作, 格]
		/// </summary>
		public static void RevMapNpcPoseStep(string strPacket, ref int iPos)
		{
			TMapNpc mNpc;
			ReadShowObj(strPacket, ref iPos, out mNpc);
			byte byPose = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			byte byStep = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			if (mNpc == null)
				return;
			mNpc.SetSerMotion((E_Pose)byPose);
			mNpc.SetSerForceStep(byStep);
		}

		/// <summary>
		/// 22-12 頭上標示圖 : [編號, 圖號 (0 為不顯示)]
		/// </summary>
		public static void RevChangeSignIcon(string strPacket, ref int iPos)
		{
			TMapNpc mNpc;
			CNpcAction cShow = ReadShowObj(strPacket, ref iPos, out mNpc);
			byte byIcon = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			if (cShow == null)
				return;
			Transform trSign = cShow.transform.FindChild(C_SignIconName);
			if (trSign == null)
				return;
			UISprite cSign = trSign.GetComponent<UISprite>();
			if (cSign != null)
				cSign.spriteName = "Sign_" + byIcon;
			g_Func.SetGOActive(trSign.gameObject, byIcon > 0);
		}
		#endregion
	}
}
