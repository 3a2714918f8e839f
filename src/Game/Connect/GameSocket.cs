/*
 * Keeps one TCP connection to the game server. Every frame is a 2-byte little-endian length
 * followed by that many payload bytes. Connecting (in non-blocking mode) and receiving run on a
 * background thread that cuts frames into m_RevMsgList, and the caller drains it through
 * PopStringMsg. Outgoing frames queue in m_SendMsgList and are written once the state is
 * Connected. m_oLock guards the client, the state and both queues. Each worker keeps its own
 * TcpClient and checks it against m_tClient, so a thread left over from an earlier Connect drops
 * its results. SetConnect must come before Connect.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace Game.Connect
{
	/// <summary>
	/// 與遊戲伺服器的 TCP 連線
	/// 封包格式 (兩個方向相同):
	///   [長度 2 bytes, little-endian][內容 長度個 bytes]
	///   長度只算內容，不含這 2 bytes，最大 65535；長度 0 的封包略過。
	///   內容 = 封包字串，每個字元一個 byte (字元碼 0..255，即 Latin-1；超過 255 的字元送 '?')。
	///   內容第 1 個 byte 為大類(type)，第 2 個為小類(kind)，其後為欄位，
	///   欄位寫法見 CBaseConnect：byte 1、bool 1、word 2、int/dword 4、float 4、double 8，皆 little-endian；
	///   字串為 GTransWordsFunc 轉出的本地編碼位元組。
	/// 連線與接收在背景執行緒，收到的封包排入佇列，由 PopStringMsg 依序取出。
	/// </summary>
	public class GameSocket
	{
		private enum E_SocketState { None, Connecting, Connected, Closed }

		private const int C_HeadSize = 2;
		/// <summary>
		/// 65535 is both the largest payload and the size of the receive buffer after the header.
		/// </summary>
		private const int C_MaxPacketSize = ushort.MaxValue;

		private readonly bool m_bBlocking;		// true: Connect 等到連上才返回
		private string m_strHost = string.Empty;
		private ushort m_wPort;

		private TcpClient m_tClient;
		private E_SocketState meState = E_SocketState.None;
		private readonly object m_oLock = new object();
		private readonly object m_oSendLock = new object();
		private readonly Queue<string> m_RevMsgList = new Queue<string>();
		private readonly Queue<byte[]> m_SendMsgList = new Queue<byte[]>();

		public GameSocket(bool bBlocking)
		{
			m_bBlocking = bBlocking;
		}

		public void SetConnect(string strHost, ushort wPort)
		{
			m_strHost = strHost;
			m_wPort = wPort;
		}

		public void Connect()
		{
			// Reconnecting first closes the old client and empties both queues, so packets that
			// were not yet popped or sent are lost.
			Disconnect();
			// With no host or port set, the socket stays in state None after the Disconnect above.
			if (string.IsNullOrEmpty(m_strHost) || m_wPort == 0)
				return;

			TcpClient tClient = new TcpClient();
			tClient.NoDelay = true;
			lock (m_oLock)
			{
				m_tClient = tClient;
				meState = E_SocketState.Connecting;
			}
			// In blocking mode the caller's thread connects, and a failure leaves the state Closed
			// with no thread started. In non-blocking mode RevLoop connects on its own thread.
			if (m_bBlocking && !DoConnect(tClient))
				return;

			Thread tThread = new Thread(() => RevLoop(tClient));
			tThread.IsBackground = true;
			tThread.Name = "GameSocket";
			tThread.Start();
		}

		public void Disconnect()
		{
			TcpClient tClient;
			lock (m_oLock)
			{
				tClient = m_tClient;
				m_tClient = null;
				meState = E_SocketState.None;
				m_RevMsgList.Clear();
				m_SendMsgList.Clear();
			}
			if (tClient != null)
				tClient.Close();
		}

		/// <summary>連線中，或已斷線但還有未取出的封包</summary>
		public bool Enable()
		{
			lock (m_oLock)
			{
				// A Closed socket still counts as enabled while received packets wait, so the
				// caller can drain them before treating the link as down.
				return meState == E_SocketState.Connecting || meState == E_SocketState.Connected
					|| (meState == E_SocketState.Closed && m_RevMsgList.Count > 0);
			}
		}

		/// <summary>送出連線前或上次未送完的封包</summary>
		public void Update()
		{
			FlushSend();
		}

		public void SendPacket(string strMsg)
		{
			// Empty messages, and messages longer than 65535 chars, are dropped without any error.
			if (string.IsNullOrEmpty(strMsg) || strMsg.Length > C_MaxPacketSize)
				return;

			byte[] aryData = new byte[C_HeadSize + strMsg.Length];
			// The header is the little-endian length: 300 chars gives 0x2C, 0x01.
			aryData[0] = (byte)(strMsg.Length & 0xFF);
			aryData[1] = (byte)(strMsg.Length >> 8);
			for (int i = 0; i < strMsg.Length; i++)
				aryData[C_HeadSize + i] = strMsg[i] <= 0xFF ? (byte)strMsg[i] : (byte)'?';

			lock (m_oLock)
			{
				// While Connecting, the frame waits in the queue until DoConnect calls FlushSend.
				// In state None or Closed it is discarded.
				if (meState != E_SocketState.Connecting && meState != E_SocketState.Connected)
					return;
				m_SendMsgList.Enqueue(aryData);
			}
			FlushSend();
		}

		/// <summary>取出下一個完整封包，沒有時傳回 null</summary>
		public string PopStringMsg()
		{
			lock (m_oLock)
			{
				return m_RevMsgList.Count > 0 ? m_RevMsgList.Dequeue() : null;
			}
		}

		#region 背景執行緒
		private bool DoConnect(TcpClient tClient)
		{
			try
			{
				tClient.Connect(m_strHost, m_wPort);
			}
			catch (Exception)
			{
				SetClosed(tClient);
				return false;
			}
			lock (m_oLock)
			{
				// If Disconnect or Connect replaced the client during the blocking connect, this
				// result is ignored.
				if (m_tClient != tClient)
					return false;
				meState = E_SocketState.Connected;
			}
			FlushSend();
			return true;
		}

		private void RevLoop(TcpClient tClient)
		{
			// In blocking mode Connect has already connected this client, so the connect step is
			// skipped.
			if (!tClient.Connected && !DoConnect(tClient))
				return;

			byte[] aryRead = new byte[4096];
			byte[] aryBuf = new byte[C_HeadSize + C_MaxPacketSize];
			int iBufLen = 0;
			try
			{
				NetworkStream tStream = tClient.GetStream();
				while (true)
				{
					// Reading at most the free buffer space means a full frame of 2+65535 bytes
					// always fits, and the copy never overruns aryBuf.
					int iRead = tStream.Read(aryRead, 0, Math.Min(aryRead.Length, aryBuf.Length - iBufLen));
					// A read of 0 means the server closed the stream.
					if (iRead <= 0)
						break;
					Buffer.BlockCopy(aryRead, 0, aryBuf, iBufLen, iRead);
					iBufLen += iRead;
					iBufLen = CutPackets(tClient, aryBuf, iBufLen);
				}
			}
			catch (Exception)
			{
			}
			// Whether the stream ended or Read threw, the state becomes Closed, but only if this
			// client is still the current one.
			SetClosed(tClient);
		}

		// 切出完整封包排入佇列，傳回剩下未完整的長度
		private int CutPackets(TcpClient tClient, byte[] aryBuf, int iBufLen)
		{
			int iPos = 0;
			while (iBufLen - iPos >= C_HeadSize)
			{
				int iLen = aryBuf[iPos] | (aryBuf[iPos + 1] << 8);
				// An incomplete frame stays in the buffer until more bytes arrive.
				if (iBufLen - iPos - C_HeadSize < iLen)
					break;
				// Zero-length frames are consumed but never queued.
				if (iLen > 0)
				{
					char[] aryChar = new char[iLen];
					for (int i = 0; i < iLen; i++)
						aryChar[i] = (char)aryBuf[iPos + C_HeadSize + i];
					lock (m_oLock)
					{
						// Frames from a replaced client are thrown away.
						if (m_tClient == tClient)
							m_RevMsgList.Enqueue(new string(aryChar));
					}
				}
				iPos += C_HeadSize + iLen;
			}
			if (iPos > 0)
				Buffer.BlockCopy(aryBuf, iPos, aryBuf, 0, iBufLen - iPos);
			return iBufLen - iPos;
		}

		private void FlushSend()
		{
			// m_oSendLock keeps frames from two callers from interleaving on the stream. m_oLock
			// is held only while dequeuing, so PopStringMsg is not blocked during Write.
			lock (m_oSendLock)
			{
				TcpClient tClient;
				byte[] aryData;
				while (true)
				{
					lock (m_oLock)
					{
						// Returns while not Connected, leaving the queue for a later Update or for
						// DoConnect.
						if (meState != E_SocketState.Connected || m_SendMsgList.Count == 0)
							return;
						tClient = m_tClient;
						aryData = m_SendMsgList.Dequeue();
					}
					try
					{
						tClient.GetStream().Write(aryData, 0, aryData.Length);
					}
					catch (Exception)
					{
						// The frame that failed is already dequeued, and SetClosed clears the
						// rest.
						SetClosed(tClient);
						return;
					}
				}
			}
		}

		private void SetClosed(TcpClient tClient)
		{
			lock (m_oLock)
			{
				// A stale client only gets closed by its owner, so the current connection's state
				// is left alone.
				if (m_tClient != tClient)
					return;
				meState = E_SocketState.Closed;
				m_SendMsgList.Clear();
			}
			tClient.Close();
		}
		#endregion
	}
}
