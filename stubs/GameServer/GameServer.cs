// Stands in for the game server (it is not the game server): speaks GameSocket's packet framing on 127.0.0.1,
// prints each packet it receives (type, kind, bytes) and sends the packets typed on its input or written in a script file.
//
// Use: GameServer [--port N] [script file]
// Each line (input or script):
//   send TYPE KIND FIELDS…   fields: b:number (1 byte) w:number (2) i:number (4) f:number (float) s:text (length byte + Big5) z:text (Big5, no length)
//   on TYPE KIND             wait until such a packet comes, then go on (lines typed meanwhile run at once)
//   wait MS
//   close                    drop this client (then wait for the next connection)
//   quit
// After the script it reads standard input; when the client leaves, it waits for the next connection and runs the script again for it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class GameServer
{
	static readonly object s_oLock = new object();
	static readonly List<string> s_RevList = new List<string>();	// 收到的 "大類 小類"
	static readonly Queue<string> s_InputList = new Queue<string>();	// 標準輸入讀到、還沒執行的行
	static NetworkStream s_Stream;
	static Encoding s_Big5;

	public static int Main(string[] args)
	{
		Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		s_Big5 = Encoding.GetEncoding(950);
		int iPort = 7000;
		string strScript = null;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--port") iPort = int.Parse(args[++i]);
			else strScript = args[i];
		}
		TcpListener listener = new TcpListener(IPAddress.Loopback, iPort);
		listener.Start();
		Console.WriteLine("listening 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
		new Thread(ReadInput) { IsBackground = true }.Start();
		while (true)
		{
			TcpClient client = listener.AcceptTcpClient();
			lock (s_oLock) s_RevList.Clear();
			s_Stream = client.GetStream();
			Console.WriteLine("client connected");
			new Thread(ReadLoop) { IsBackground = true }.Start(s_Stream);
			bool bOpen = true;
			if (strScript != null)
			{
				foreach (string line in File.ReadAllLines(strScript))
				{
					if (bOpen) bOpen = RunLine(line);
				}
			}
			// 執行輸入的行，直到用戶端離線
			while (bOpen)
			{
				string strLine;
				lock (s_oLock)
				{
					while (s_InputList.Count == 0 && !s_RevList.Contains("closed")) Monitor.Wait(s_oLock);
					if (s_InputList.Count == 0) break;
					strLine = s_InputList.Dequeue();
				}
				bOpen = RunLine(strLine);
			}
			client.Close();
		}
	}

	static void ReadInput()
	{
		string strLine;
		while ((strLine = Console.ReadLine()) != null)
		{
			lock (s_oLock)
			{
				s_InputList.Enqueue(strLine);
				Monitor.PulseAll(s_oLock);
			}
		}
	}

	static void ReadLoop(object oStream)
	{
		NetworkStream stream = (NetworkStream)oStream;
		try
		{
			byte[] head = new byte[2];
			while (true)
			{
				ReadAll(stream, head);
				byte[] body = new byte[head[0] | (head[1] << 8)];
				ReadAll(stream, body);
				if (body.Length == 0) continue;
				int iKind = body.Length > 1 ? body[1] : 0;
				string strBytes = body.Length > 2 ? BitConverter.ToString(body, 2).Replace('-', ' ') : "";
				Console.WriteLine("recv type=" + body[0] + " kind=" + iKind + " bytes=" + strBytes);
				lock (s_oLock)
				{
					s_RevList.Add(body[0] + " " + iKind);
					Monitor.PulseAll(s_oLock);
				}
			}
		}
		catch (Exception)
		{
			Console.WriteLine("client disconnected");
			lock (s_oLock)
			{
				s_RevList.Add("closed");
				Monitor.PulseAll(s_oLock);
			}
		}
	}

	static void ReadAll(NetworkStream stream, byte[] buf)
	{
		int iPos = 0;
		while (iPos < buf.Length)
		{
			int n = stream.Read(buf, iPos, buf.Length - iPos);
			if (n <= 0) throw new IOException("closed");
			iPos += n;
		}
	}

	static bool RunLine(string strLine)
	{
		string[] words = strLine.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return true;
		switch (words[0])
		{
		case "quit":
			Environment.Exit(0);
			return false;
		case "close":
			return false;
		case "wait":
			Thread.Sleep(int.Parse(words[1]));
			return true;
		case "on":
			string strWant = int.Parse(words[1]) + " " + int.Parse(words[2]);
			while (true)
			{
				string strInput = null;
				lock (s_oLock)
				{
					if (s_RevList.Remove(strWant)) return true;
					if (s_RevList.Contains("closed")) return false;
					if (s_InputList.Count > 0) strInput = s_InputList.Dequeue();
					else Monitor.Wait(s_oLock);
				}
				if (strInput != null && !RunLine(strInput)) return false;
			}
		case "send":
			try { Send(words); }
			catch (IOException) { return false; }
			return true;
		}
		Console.WriteLine("unknown: " + strLine);
		return true;
	}

	static void Send(string[] words)
	{
		List<byte> body = new List<byte> { byte.Parse(words[1]), byte.Parse(words[2]) };
		for (int i = 3; i < words.Length; i++)
		{
			string strVal = words[i].Substring(2);
			switch (words[i][0])
			{
			case 'b': body.Add((byte)int.Parse(strVal)); break;
			case 'w': body.AddRange(BitConverter.GetBytes((ushort)int.Parse(strVal))); break;
			case 'i': body.AddRange(BitConverter.GetBytes(int.Parse(strVal))); break;
			case 'f': body.AddRange(BitConverter.GetBytes(float.Parse(strVal))); break;
			case 's':
				byte[] str = s_Big5.GetBytes(strVal);
				body.Add((byte)str.Length);
				body.AddRange(str);
				break;
			case 'z': body.AddRange(s_Big5.GetBytes(strVal)); break;
			}
		}
		byte[] packet = new byte[body.Count + 2];
		packet[0] = (byte)body.Count;
		packet[1] = (byte)(body.Count >> 8);
		body.CopyTo(packet, 2);
		lock (s_Stream)
		{
			s_Stream.Write(packet, 0, packet.Length);
		}
		Console.WriteLine("sent type=" + words[1] + " kind=" + words[2]);
	}
}
