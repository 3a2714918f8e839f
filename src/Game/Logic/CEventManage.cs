/*
 * Runs server-driven story events on the client. A click on a map NPC goes through RunEvent, which
 * locks further requests until EndEvent clears the flags; EndEvent is reached from the server's
 * 20-8, a nonzero exception kind, or the player closing the dialog. Event results become talk,
 * choice or short-message windows, and their callbacks send the next step back to the server. A
 * scene change inside an event is bridged by a flag that RevEveChangeScene sets and LoadEvent
 * consumes. DoUpdate separately steps the inn sleep animation, and LogoutDo resets every flag.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Type;
using Game.Data;
using Game.Connect;

namespace Game.Logic
{
	/// <summary>
	/// 劇情事件 : 點地圖Npc向伺服器要求事件, 依伺服器回來的結果顯示對話與選項, 事件結束後才能再要求
	/// </summary>
	public class CEventManage : CBaseManage
	{
		//封包大類
		private const byte C_EventType = 20;
		private const byte C_LightGuessType = 16;
		//事件種類 (20-1~6 的小類)
		private const byte C_EveSelect = 2;
		private const byte C_EveShortMsg = 3;
		//睡覺各階段的秒數
		private const float C_SleepStepTime = 1.5f;

		//事件中移動的地圖Npc
		private List<CNpcAction> m_tMovingNpc = new List<CNpcAction>();
		//事件換場景中, 場景讀完後通知伺服器
		private bool m_bEveChangeScene = false;
		/// <summary>
		/// Seconds accumulated toward the next sleep step; set back to 0 each time a step fires.
		/// </summary>
		private float m_fSleepTime = 0f;

		//可以向伺服器要求事件
		public bool IsCanAskServerEvent = true;
		//事件進行中
		public bool DoingEvent = false;
		//伺服器的事件對話進行中
		public bool C_SSessioning = false;
		//住宿休息中
		public bool IsLiving = false;
		public E_SleepState ESleepState = E_SleepState.None;
		//伺服器設定的事件例外種類
		public byte ExceptKind { get; private set; }

		/// <summary>
		/// 有事件中的地圖Npc正在移動
		/// </summary>
		public bool C_MapNpcMoving
		{
			get { return m_tMovingNpc.Count > 0; }
		}

		#region 事件的開始與結束
		/// <summary>
		/// 點了地圖Npc : 向伺服器要求該Npc的事件 [Npc編號]
		/// </summary>
		public void RunEvent(int iMapNpcIdx)
		{
			// Both flags are set before the request goes out, so repeated clicks are ignored until
			// EndEvent clears them (RevPlayerRestINN also clears the request flag). Only the low
			// 16 bits of the index are sent.
			if (!IsCanAskServerEvent || DoingEvent || WL.IsFighting)
				return;
			IsCanAskServerEvent = false;
			DoingEvent = true;
			WL.GameManager.FConnect.SedMessage(C_EventType, 1, CBaseConnect.WordToChar((ushort)iMapNpcIdx));
		}

		/// <summary>
		/// 20-8 伺服器結束事件
		/// </summary>
		public void RevSerEndEvent()
		{
			EndEvent();
		}

		private void EndEvent()
		{
			DoingEvent = false;
			C_SSessioning = false;
			IsCanAskServerEvent = true;
			m_bEveChangeScene = false;
		}

		/// <summary>
		/// 20-10~17 伺服器控制的事件進行中 (地圖Npc移動、演出)
		/// </summary>
		public void RevSerControlEveProcess()
		{
			DoingEvent = true;
			C_SSessioning = true;
		}

		/// <summary>
		/// 事件中移動的地圖Npc : 開始(true) / 走完或隱藏(false)
		/// </summary>
		public void SignEventMovingMapNpc(CNpcAction cNpc, bool bMoving)
		{
			if (cNpc == null)
				return;
			if (bMoving)
			{
				// The Contains check keeps one entry per NPC, so a single false call for that NPC
				// removes it and can make C_MapNpcMoving false.
				if (!m_tMovingNpc.Contains(cNpc))
					m_tMovingNpc.Add(cNpc);
			}
			else
				m_tMovingNpc.Remove(cNpc);
		}

		/// <summary>
		/// 20-7 事件要換場景 : 場景讀完後(LoadEvent)通知伺服器繼續
		/// </summary>
		public void RevEveChangeScene()
		{
			m_bEveChangeScene = true;
			// Moving NPCs belong to the old scene, so the list is emptied here; LoadEvent empties
			// it again after the load.
			m_tMovingNpc.Clear();
			if (UIHandle.Se_TalkMsgFormPlus != null && UIHandle.Se_TalkMsgFormPlus.Visible)
				UIHandle.Se_TalkMsgFormPlus.Disappear();
		}

		/// <summary>
		/// 進入遊戲場景後 : 事件換場景時通知伺服器繼續事件
		/// </summary>
		public void LoadEvent()
		{
			m_tMovingNpc.Clear();
			// Only a scene load that followed 20-7 sends the continue message. The flag is cleared
			// first, so a later ordinary load does not send it again.
			if (!m_bEveChangeScene)
				return;
			m_bEveChangeScene = false;
			WL.GameManager.FConnect.SedMessage(C_EventType, 7);
		}

		/// <summary>
		/// 20-46 事件例外 : [種類]
		/// </summary>
		public void RevSetExceptKind(string strPacket, ref int iPos)
		{
			ExceptKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			// Kind 0 leaves the event running; any other value ends it locally and sends nothing
			// to the server.
			if (ExceptKind != 0)
				EndEvent();
		}

		/// <summary>
		/// 20-20 活動提示
		/// </summary>
		public void RevShowActiveTipMsg()
		{
			UIHandle.AC_shortMsgForm.showMsg("活動進行中, 請查看行動表", 2f);
		}
		#endregion

		#region 事件的內容
		/// <summary>
		/// 20-1~6 事件結果 :
		/// 1 對話 [對話編號]; 2 選項 [對話編號, 選項數, 選項對話編號...]; 3 快訊 [對話編號]; 其他同對話
		/// </summary>
		public void RevNormalEventResult(string strPacket)
		{
			// Reading starts at offset 0 here, unlike the castle handler: a byte kind, then a
			// ushort talk ID whose text is looked up before the switch.
			int iPos = 0;
			byte byKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			ushort wTalkID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			string strMsg = DataMgrs.TalkData.GetTalkMemo(wTalkID);
			DoingEvent = true;
			C_SSessioning = true;
			switch (byKind)
			{
				case C_EveSelect:
					byte byCount = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
					List<string> tList = new List<string>();
					for (int i = 0; i < byCount; i++)
						tList.Add(DataMgrs.TalkData.GetTalkMemo(CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos)));
					UIHandle.Se_TalkMsgFormPlus.showMsg(OnSelectEvent, OnCloseEvent, strMsg, tList);
					break;
				case C_EveShortMsg:
					UIHandle.AC_shortMsgForm.showMsg(strMsg, 2f);
					// A short message needs no input, so the continue step (0) is sent right away.
					SendEventNext(0);
					break;
				default:
					UIHandle.Se_TalkMsgFormPlus.showMsg(OnTalkNext, OnCloseEvent, strMsg, true);
					break;
			}
		}

		private void OnTalkNext()
		{
			SendEventNext(0);
		}

		private void OnSelectEvent(int iSelect)
		{
			// The UI index is 0-based; adding 1 keeps 0 free to mean continue. For example, the
			// second option (index 1) is sent as 2.
			SendEventNext((byte)(iSelect + 1));
		}

		//對話看完/選好, 通知伺服器進行下一步 [選擇(0:繼續)]
		private void SendEventNext(byte bySelect)
		{
			WL.GameManager.FConnect.SedMessage(C_EventType, 2, CBaseConnect.ByteToChar(bySelect));
		}

		//中途關閉對話 : 結束事件
		private void OnCloseEvent()
		{
			// The lantern riddle window uses this same close callback, so closing a riddle also
			// sends the event-type end message and clears the event flags.
			WL.GameManager.FConnect.SedMessage(C_EventType, 8);
			EndEvent();
		}

		/// <summary>
		/// 16-1 猜燈謎題目 : [題目長度, 題目, 選項數, (選項長度, 選項)...]
		/// </summary>
		public void RevLightGuessQuestion(string strPacket, ref int iPos)
		{
			string strQuestion = CHumManage.PacketReadName(strPacket, ref iPos);
			byte byCount = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			List<string> tList = new List<string>();
			for (int i = 0; i < byCount; i++)
				tList.Add(CHumManage.PacketReadName(strPacket, ref iPos));
			UIHandle.Se_TalkMsgFormPlus.showMsg(OnLightGuessSelect, OnCloseEvent, strQuestion, tList);
		}

		private void OnLightGuessSelect(int iSelect)
		{
			// Answers go out under packet type 16, using the same 1-based option number as event
			// choices.
			WL.GameManager.FConnect.SedMessage(C_LightGuessType, 2, CBaseConnect.ByteToChar((byte)(iSelect + 1)));
		}

		/// <summary>
		/// 16-2 猜燈謎結果 : [答對]
		/// </summary>
		public void RevLightGuessAns(string strPacket, ref int iPos)
		{
			bool bRight = CBaseConnect.PacketReadOne<bool>(strPacket, ref iPos);
			UIHandle.AC_shortMsgForm.showMsg(bRight ? "恭喜答對了!" : "答錯了, 再接再厲", 2f);
			if (bRight)
				WL.PlaySEB("wav0152");
		}
		#endregion

		#region 住宿
		/// <summary>
		/// 31-2 住宿休息完畢 : [PID] 生命精神回滿
		/// </summary>
		public void RevPlayerRestINN(string strPacket, ref int iPos)
		{
			int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			Cplayer cMain = WL.InGamePlayer;
			// The request lock is lifted before the ID check, so a rest-complete packet for any
			// PID re-enables event requests.
			IsCanAskServerEvent = true;
			if (cMain == null || cMain.ID != iPID)
				return;
			cMain.SetAttr(E_AttrKind.Hp, cMain.MaxHp);
			cMain.SetAttr(E_AttrKind.Sp, cMain.MaxSp);
			UIHandle.AC_shortMsgForm.showMsg("休息完畢, 生命與精神已回滿", 2f);
		}

		/// <summary>
		/// 每幀 : 住宿睡覺的階段 (黑幕→睡覺→ZZZ→醒來)
		/// </summary>
		public void DoUpdate()
		{
			if (!IsLiving)
				return;
			m_fSleepTime += Time.deltaTime;
			if (m_fSleepTime < C_SleepStepTime)
				return;
			m_fSleepTime = 0f;
			// While the state is below ZZZ, each 1.5 s step advances it by one enum value. The
			// first step after reaching ZZZ resets it to None and ends the stay. Example: starting
			// two values below ZZZ, the sleep ends after three steps, 4.5 s.
			if (ESleepState < E_SleepState.ZZZ)
			{
				ESleepState++;
				return;
			}
			ESleepState = E_SleepState.None;
			IsLiving = false;
		}
		#endregion

		public void LogoutDo()
		{
			EndEvent();
			m_tMovingNpc.Clear();
			IsLiving = false;
			ESleepState = E_SleepState.None;
			ExceptKind = 0;
		}

		public override void ResetOnLogout()
		{
			LogoutDo();
		}
	}
}
