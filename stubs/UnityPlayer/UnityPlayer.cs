// Stands in for the Unity player: creates the first scene's root object with CGame on it, runs the
// frames, and hands the commands typed on standard input to the game. It is not the Unity player and
// draws nothing.
//
// Commands (one a line):
//   click PATH        click an object (e.g. click UI Root/Form_Login/Btn_Connect)
//   type PATH TEXT    type TEXT into a UIInput (PATH is the longest leading part that names an input)
//   drag FROM TO      drag the object FROM and drop it on the object TO (FROM is the longest leading
//                     part that names an object while the rest names one too)
//   slide PATH VALUE  set a UISlider to VALUE (0 to 1)
//   key KEYCODE       press a key (a KeyCode name, e.g. Return, F8)
//   wait FRAMES       let frames pass (60 a second)
//   show              print the active widgets and their texts
//   quit              stop
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

public class UnityPlayer
{
	private int m_iWaitFrames = 0;
	private bool m_bQuit = false;

	public bool IsQuit { get { return m_bQuit || Application.isQuitting; } }
	public int WaitFrames { get { return m_iWaitFrames; } }

	// 找 assets 資料夾：從程式所在處往上找
	public static string FindAssets()
	{
		for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
		{
			string strPath = Path.Combine(dir.FullName, "assets");
			if (Directory.Exists(Path.Combine(strPath, "Download"))) return strPath;
		}
		return Path.Combine(Directory.GetCurrentDirectory(), "assets");
	}

	// 設定資料夾，建立第一個場景的根物件並掛上 CGame
	public void Boot(string strAssets)
	{
		if (Environment.GetEnvironmentVariable("WL_RESOURCES") == null)
			Resources.RootPath = Path.Combine(strAssets, "Resources");
		if (Environment.GetEnvironmentVariable("WL_DOWNLOAD_URL") == null)
			Environment.SetEnvironmentVariable("WL_DOWNLOAD_URL", new Uri(Path.Combine(strAssets, "Download") + "/").AbsoluteUri);
		GameObject oRoot = new GameObject("Game");
		oRoot.AddComponent<CGame>();
	}

	// 跑一幀
	public void Step()
	{
		PlayerLoop.Step();
		if (m_iWaitFrames > 0) m_iWaitFrames--;
	}

	// 執行一行指令，回傳要印出的文字
	public string RunCommand(string strLine)
	{
		strLine = strLine.Trim();
		int iSpace = strLine.IndexOf(' ');
		string strCmd = iSpace < 0 ? strLine : strLine.Substring(0, iSpace);
		string strArg = iSpace < 0 ? "" : strLine.Substring(iSpace + 1).Trim();
		// 輸入在幀的 Update 中送達，那時新出現的元件都已 Start
		PlayerLoop.StartPending();
		switch (strCmd)
		{
		case "":
			return null;
		case "click":
			GameObject goClick = FindTarget(strArg);
			if (goClick == null) return "找不到 " + strArg;
			Input.PressKey(KeyCode.Mouse0);
			UICamera.Click(goClick);
			return null;
		case "type":
			// 路徑與文字之間：最長的可以找到的路徑
			for (int i = strArg.Length; i > 0; i = strArg.LastIndexOf(' ', i - 1))
			{
				GameObject goInput = FindTarget(strArg.Substring(0, i));
				if (goInput != null && goInput.GetComponent<UIInput>() != null)
				{
					UICamera.Type(goInput, i < strArg.Length ? strArg.Substring(i + 1) : "", false);
					return null;
				}
				if (i <= 0) break;
			}
			return "找不到輸入框 " + strArg;
		case "drag":
			// 兩個路徑之間：最長的可以找到的來源，其後的部分也找得到
			for (int i = strArg.LastIndexOf(' '); i > 0; i = strArg.LastIndexOf(' ', i - 1))
			{
				GameObject goFrom = FindTarget(strArg.Substring(0, i));
				GameObject goTo = goFrom != null ? FindTarget(strArg.Substring(i + 1)) : null;
				if (goTo != null)
				{
					Input.PressKey(KeyCode.Mouse0);
					UICamera.Drag(goFrom, goTo);
					return null;
				}
			}
			return "找不到 " + strArg;
		case "slide":
			// 路徑與 0 到 1 的值：把滑桿拉到那個位置
			int iLast = strArg.LastIndexOf(' ');
			float fValue;
			UISlider cSlider = iLast > 0 ? FindTarget(strArg.Substring(0, iLast))?.GetComponent<UISlider>() : null;
			if (cSlider == null || !float.TryParse(strArg.Substring(iLast + 1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fValue))
				return "找不到滑桿 " + strArg;
			cSlider.value = fValue;
			return null;
		case "key":
			KeyCode eKey;
			if (!Enum.TryParse(strArg, true, out eKey)) return "沒有這個鍵 " + strArg;
			Input.PressKey(eKey);
			return null;
		case "wait":
			int iFrames;
			m_iWaitFrames = int.TryParse(strArg, out iFrames) ? iFrames : 60;
			return null;
		case "show":
			return Show();
		case "quit":
			m_bQuit = true;
			return null;
		}
		return "不認得的指令 " + strCmd;
	}

	// 依路徑找作用中的物件
	public static GameObject FindTarget(string strPath)
	{
		return GameObject.Find(strPath.Trim());
	}

	// 畫面上作用中的元件與文字
	public static string Show()
	{
		StringBuilder sb = new StringBuilder();
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
			if (label.enabled && !string.IsNullOrEmpty(label.text)) sb.AppendLine(PathOf(label.transform) + " \"" + label.text + "\"");
		foreach (UIInput input in UnityEngine.Object.FindObjectsOfType<UIInput>())
			sb.AppendLine(PathOf(input.transform) + " [" + input.value + "]");
		foreach (UIToggle toggle in UnityEngine.Object.FindObjectsOfType<UIToggle>())
			sb.AppendLine(PathOf(toggle.transform) + (toggle.value ? " (v)" : " ( )"));
		foreach (UIButton button in UnityEngine.Object.FindObjectsOfType<UIButton>())
			sb.AppendLine(PathOf(button.transform) + " <按鈕>");
		return sb.ToString().TrimEnd();
	}

	public static string PathOf(Transform tf)
	{
		return tf.parent == null ? tf.name : PathOf(tf.parent) + "/" + tf.name;
	}

	public static int Main(string[] args)
	{
		Console.OutputEncoding = Encoding.UTF8;
		UnityPlayer cPlayer = new UnityPlayer();
		cPlayer.Boot(args.Length > 0 ? args[0] : FindAssets());

		BlockingCollection<string> tLines = new BlockingCollection<string>();
		Thread tReader = new Thread(() =>
		{
			string strLine;
			while ((strLine = Console.ReadLine()) != null) tLines.Add(strLine);
			tLines.Add("quit");
		});
		tReader.IsBackground = true;
		tReader.Start();

		while (!cPlayer.IsQuit)
		{
			string strLine;
			if (cPlayer.WaitFrames == 0 && tLines.TryTake(out strLine))
			{
				string strOut = cPlayer.RunCommand(strLine);
				if (strOut != null) Console.WriteLine(strOut);
			}
			cPlayer.Step();
			Thread.Sleep((int)(PlayerLoop.FrameTime * 1000));
		}
		return 0;
	}
}
