// 遊戲的一次執行：伺服器替身 (跑一個腳本，之後讀標準輸入) 與播放器替身，由播放器自己的程式開始、輸入與跑幀。
// 引擎替身是靜態的：整個測試只有一個 Shared，已經登入到遊戲世界；測試依序執行。
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Game.Logic;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("StartFirstOrderer", "Game.Tests")]

// 登入的測試先跑 (它看的是剛進入遊戲時的狀態)，其他的依名稱
public sealed class StartFirstOrderer : ITestCollectionOrderer
{
	/// <summary>
	/// Ordering key: 0 for collections whose display name contains StartTests and 1 for all others,
	/// then alphabetical. StartTests therefore always runs first, and FightTests runs before
	/// HouseTests.
	/// </summary>
	public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
	{
		return testCollections.OrderBy(c => c.DisplayName.Contains("StartTests") ? 0 : 1).ThenBy(c => c.DisplayName);
	}
}

public sealed class GameSession
{
	/// <summary>
	/// Credentials typed into the login form by LogIn.
	/// </summary>
	public const string Account = "hero", Password = "1234";
	public const string LoginForm = "UI Root/UI_Login/Form_Login";

	/// <summary>
	/// Created on first use of Shared and kept for the whole test run.
	/// </summary>
	static GameSession s_Shared;
	readonly Process m_Server;
	/// <summary>
	/// Every line the server has printed, filled by the reader thread and guarded by a lock on
	/// itself.
	/// </summary>
	readonly List<string> m_ServerLines = new List<string>();
	/// <summary>
	/// Shared cursor for WaitServerRecv, kept across all callers and tests.
	/// </summary>
	int m_iSeen = 0;

	public UnityPlayer Player { get; } = new UnityPlayer();
	public int Port { get; }

	// 第一次取用時開始遊戲並登入
	public static GameSession Shared
	{
		get
		{
			if (s_Shared == null)
			{
				// The server runs login.txt first, and LogIn then brings the player into the world
				// before any test sees the session.
				s_Shared = new GameSession(Path.Combine(UnityPlayer.FindAssets(), "login.txt"));
				s_Shared.LogIn();
			}
			return s_Shared;
		}
	}

	// 開伺服器 (隨便一個空的埠)，把下載區複製一份並讓伺服器清單指向它，再開始遊戲
	GameSession(string strScript)
	{
		string strAssets = UnityPlayer.FindAssets();
		ProcessStartInfo psi = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
		psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GameServer.dll"));
		psi.ArgumentList.Add("--port");
		// Port 0 lets the server pick a free port.
		psi.ArgumentList.Add("0");
		psi.ArgumentList.Add(strScript);
		m_Server = Process.Start(psi);
		// The server's first output line is read before the reader thread starts. The text after
		// its first ':' must be the port number, so that line never enters ServerLines.
		Port = int.Parse(m_Server.StandardOutput.ReadLine().Split(':')[1]);
		new Thread(ReadServer) { IsBackground = true }.Start();

		string strTemp = Path.Combine(Path.GetTempPath(), "wl-test-" + Port);
		// On process exit the server is killed and the temp folder deleted; errors are ignored
		// because either may already be gone.
		AppDomain.CurrentDomain.ProcessExit += delegate
		{
			try { m_Server.Kill(); Directory.Delete(strTemp, true); } catch (Exception) { }
		};
		CopyDir(Path.Combine(strAssets, "Download"), Path.Combine(strTemp, "Download"));
		File.WriteAllText(Path.Combine(strTemp, "Download/Android/Data/ServerIp.txt"), "DBNo\tDBName\tName\tIP\tPort\n1\t本機\t一線\t127.0.0.1\t" + Port + "\n1\t本機\t二線\t127.0.0.1\t" + Port + "\n");
		// The download location becomes a file URI with a trailing slash, pointing at the copied
		// folder.
		Environment.SetEnvironmentVariable("WL_DOWNLOAD_URL", new Uri(Path.Combine(strTemp, "Download") + "/").AbsoluteUri);
		Application.persistentDataPath = Path.Combine(strTemp, "Data");
		// The game is booted last, after the server list, download location and data path are in
		// place.
		Player.Boot(strAssets);
	}

	static void CopyDir(string strFrom, string strTo)
	{
		// Only files are enumerated, with their folders created on demand, so empty directories
		// are not copied. Existing files are overwritten.
		foreach (string strFile in Directory.GetFiles(strFrom, "*", SearchOption.AllDirectories))
		{
			string strDest = Path.Combine(strTo, Path.GetRelativePath(strFrom, strFile));
			Directory.CreateDirectory(Path.GetDirectoryName(strDest));
			File.Copy(strFile, strDest, true);
		}
	}

	void ReadServer()
	{
		string strLine;
		// ReadLine returns null when the server's output closes, which ends the thread.
		while ((strLine = m_Server.StandardOutput.ReadLine()) != null)
			lock (m_ServerLines) m_ServerLines.Add(strLine);
	}

	// 伺服器印出的行 (recv type=T kind=K bytes=.. / sent ..)
	public string[] ServerLines { get { lock (m_ServerLines) return m_ServerLines.ToArray(); } }

	// 交給伺服器的一行：send T K 欄位… / on T K / wait MS
	public void ServerInput(string strLine)
	{
		m_Server.StandardInput.WriteLine(strLine);
		// Flushed right away so the server acts on the line before the next frame is stepped.
		m_Server.StandardInput.Flush();
	}

	// 等伺服器收到以 strStart 開頭的封包行 (例如 "recv type=1 kind=4")，傳回那一行；
	// 只找上次找到的那一行之後的，所以先點再等也不會錯過
	public string WaitServerRecv(string strStart, double dSeconds = 10)
	{
		string strFound = null;
		StepUntil(delegate
		{
			string[] aryLines = ServerLines;
			// Lines passed while searching are consumed. Waiting for kind 5 and then kind 4, when
			// kind 4 was sent first, makes the second wait miss it.
			for (; m_iSeen < aryLines.Length && strFound == null; m_iSeen++)
				if (aryLines[m_iSeen].StartsWith(strStart)) strFound = aryLines[m_iSeen];
			return strFound != null;
		}, dSeconds);
		return strFound;
	}

	// 播放器的一行指令，然後跑一幀
	public string Run(string strCommand)
	{
		string strOut = Player.RunCommand(strCommand);
		// One frame is run after the command so its effects are visible to the caller.
		Player.Step();
		return strOut;
	}

	// 照 60 幀每秒跑幀，直到條件成立；逾時傳回 false
	public bool StepUntil(Func<bool> fnDone, double dSeconds = 10)
	{
		// 以幀計時 (一秒 60 幀)，機器忙時不會提早逾時
		int iFrames = (int)(dSeconds / PlayerLoop.FrameTime);
		for (int i = 0; !fnDone(); i++)
		{
			if (i > iFrames) return false;
			Player.Step();
			// Also sleeps one frame's length between steps, so the server process has real time to
			// answer.
			Thread.Sleep((int)(PlayerLoop.FrameTime * 1000));
		}
		return true;
	}

	public static GameObject Find(string strPath) { return UnityPlayer.FindTarget(strPath); }

	// 物件上的 UILabel 文字 (沒有時為 null)
	public static string LabelText(string strPath)
	{
		GameObject go = Find(strPath);
		UILabel label = go != null ? go.GetComponent<UILabel>() : null;
		// Null when the object is missing or has no UILabel.
		return label != null ? label.text : null;
	}

	// 在登入視窗打帳號密碼、連線、選第一個角色進入遊戲，等到主畫面出現
	public void LogIn()
	{
		Assert.True(StepUntil(() => Find(LoginForm + "/AccountPart/Btn_Connect") != null), "登入視窗沒有出現");
		Assert.Null(Run("type " + LoginForm + "/AccountPart/Input_Account " + Account));
		Assert.Null(Run("type " + LoginForm + "/AccountPart/Input_Password " + Password));
		Assert.Null(Run("click " + LoginForm + "/AccountPart/Btn_Connect"));
		Assert.True(StepUntil(() => Find(LoginForm + "/RolePart/Btn_Enter") != null), "沒有角色清單");
		// The first role's label must read "勇者 Lv5" before entering.
		Assert.Equal("勇者 Lv5", LabelText(LoginForm + "/RolePart/Roles/0/Label"));
		Assert.Null(Run("click " + LoginForm + "/RolePart/Btn_Enter"));
		Assert.True(StepUntil(() => UIHandle.MainForm != null && UIHandle.MainForm.Visible), "沒有進入遊戲");
	}
}
