using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Game.Logic;
using UnityEngine;
using Xunit;

// 系統視窗、伺服器通知、離線修練、快訊、線上抽獎、除錯面板與小元件
public class SystemTests
{
	const string Root = "UI Root/";
	readonly GameSession m_cSession = GameSession.Shared;

	/// <summary>
	/// Only checks that Find returns an object under UI Root; whether it is active is not tested.
	/// </summary>
	bool Shown(string strPath) { return GameSession.Find(Root + strPath) != null; }

	void Click(string strPath)
	{
		// Waiting first lets forms that open a few frames later still be clicked; the failure
		// message names the missing path.
		Assert.True(m_cSession.StepUntil(() => Shown(strPath)), "沒有 " + strPath);
		// Any return from Run other than null fails the test.
		Assert.Null(m_cSession.Run("click " + Root + strPath));
	}

	// 確認後回到登入畫面 (伺服器看到斷線、等下一個連線)，再登入回來
	void ConfirmBackToLogin(string strForm, string strMsg)
	{
		Assert.True(m_cSession.StepUntil(() => GameSession.LabelText(Root + strForm + "/Label_Msg") == strMsg), "沒有 " + strMsg);
		Click(strForm + "/Btn_Yes");
		Assert.NotNull(m_cSession.WaitServerRecv("client disconnected"));
		// Logging in again restores the game world for whichever test runs next.
		m_cSession.LogIn();
	}

	// 系統視窗的登出：問過後斷線回到登入畫面
	[Fact]
	public void LogOutReturnsToLoginScreen()
	{
		Click("Form_Main/Menu/Btn_System");
		Click("Form_System/Btn_LogOut");
		ConfirmBackToLogin("Form_WarningMsg", "確定要登出遊戲?");
	}

	// 換分流：清單標出目前的分流，選二線確定後回到登入畫面並選好二線
	[Fact]
	public void ChangeServerReturnsToLoginWithIt()
	{
		const string Grid = "Form_System/ChangeServer/Scroll View/Grid/";
		Click("Form_Main/Menu/Btn_System");
		Click("Form_System/Btn_ChangeServer");
		// Grid rows are numbered from 0; row 0 is the current line and carries the 目前 prefix.
		Assert.Equal("目前 本機-一線", GameSession.LabelText(Root + Grid + "0/Lable_Server"));
		Click(Grid + "1");
		Click("AC_ShorMsgForm/Btn_Yes");
		// The login form's server label must show the line picked in row 1.
		Assert.True(m_cSession.StepUntil(() => GameSession.LabelText(GameSession.LoginForm + "/AccountPart/Label_Server") == "本機-二線"));
		m_cSession.LogIn();
	}

	// 伺服器送 0-4 (踢下線)：顯示原因，確定後回到登入畫面
	[Fact]
	public void DisconnectReasonReturnsToLogin()
	{
		m_cSession.ServerInput("send 0 4");
		ConfirmBackToLogin("Form_WarningMsg", "被Server踢下線");
	}

	// 伺服器斷線：顯示「與Server連線中斷」，確定後回到登入畫面
	[Fact]
	public void LostConnectionReturnsToLogin()
	{
		m_cSession.ServerInput("close");
		ConfirmBackToLogin("Form_WarningMsg", "與Server連線中斷");
	}

	// 主畫面的系統鈕開視窗：PK 開關送 33-2，音量減一格，選回新手海灘確定後送 33-3
	[Fact]
	public void SystemFormSwitchesAndReturnsToBornPoint()
	{
		Click("Form_Main/Menu/Btn_System");
		Click("Form_System/Btn_PK");
		Assert.NotNull(m_cSession.WaitServerRecv("recv type=33 kind=2 bytes=01 01"));
		// The PK button's sprite switches to the on sprite after the click.
		Assert.Equal("Btn_On_5-02", GameSession.Find(Root + "Form_System/Btn_PK").GetComponent<UIButton>().normalSprite);
		Assert.Equal("[4D6395]目前分流[000000]   本機-一線", GameSession.LabelText(Root + "Form_System/Label_Server"));
		UISprite sprBGM = GameSession.Find(Root + "Form_System/Bar_BGMVol").GetComponent<UISprite>();
		float fBefore = sprBGM.fillAmount;
		Click("Form_System/Btn_DecBGM");
		// One press lowers the fill by 0.05, compared to 3 decimal places, for example from 0.5 to
		// 0.45.
		Assert.Equal(fBefore - 0.05f, sprBGM.fillAmount, 3);
		Click("Form_System/Btn_Return");
		// Option 0 of the return list is the beginner beach, which the confirm text then names.
		Click("Form_TalkMsg/Select/0");
		Assert.Equal("你確定要回新手海灘嗎?", GameSession.LabelText(Root + "Form_TalkMsg/Label_Msg"));
		Click("Form_TalkMsg/Btn_Yes");
		Assert.NotNull(m_cSession.WaitServerRecv("recv type=33 kind=3 bytes=01"));
		// Confirming sends 33-3 and closes the system form.
		Assert.False(UIHandle.UI_SystemForm.Visible);
	}

	// 1-9 換了分流的名稱
	[Fact]
	public void ServerIdPacketSetsServerName()
	{
		m_cSession.ServerInput("send 1 9 w:101 b:0 z:本機一線");
		Assert.True(m_cSession.StepUntil(() => WL.GameManager.ServerName == "本機一線"));
		// The same 1-9 packet also sets the server ID to 101.
		Assert.Equal(101, WL.GameManager.ServerID);
	}

	// 聊天區：2-1 別人說的話與 23-136 額外空間到期的系統訊息 (綠字) 都顯示在主畫面的聊天區
	[Fact]
	public void ChatAndSystemLinesShowInChatArea()
	{
		const string Chat = "Form_Main/ChatMsg/Label_ChatMsg";
		m_cSession.ServerInput("send 2 1 i:2001 z:大家好");
		m_cSession.ServerInput("send 23 136 b:6");
		// Both lines must appear together and in this order, the chat in white then the notice in
		// green; ?? covers a label with no text yet.
		Assert.True(m_cSession.StepUntil(() => (GameSession.LabelText(Root + Chat) ?? "").Contains("[FFFFFF]大家好[-]\n[00FF00]加值空間使用期限已到,空間收回[-]")));
		// The chat buffer is empty once the lines are shown.
		Assert.Empty(WL.GameManager.ChatListBuff);
	}

	// 105-4 問要不要練功，確定送 105-2 並先關 PK (記在 PlayerPrefs)；105-2 開始練功擺出姿勢、頭上顯示練功中；
	// 105-1 開視窗顯示經驗；解除送 105-3；105-3 解除後 PK 打開回來、頭上的字拿掉
	[Fact]
	public void OfflineTrainingStartsShowsAndReleases()
	{
		Cplayer cPlayer = WL.InGamePlayer;
		m_cSession.ServerInput("send 33 2 b:1 b:1");
		// Flag 1 starts at 1 so the switch on confirm and the restore on release can both be seen.
		Assert.True(m_cSession.StepUntil(() => Flags.Systems.GetSwitchFlagStatus(1) == 1));
		m_cSession.ServerInput("send 105 4 b:10");
		Assert.True(m_cSession.StepUntil(() => Shown("Form_WarningMsg/Btn_Yes")));
		Assert.StartsWith("將使用[FF0000]LV10木人樁", GameSession.LabelText(Root + "Form_WarningMsg/Label_Msg"));
		Click("Form_WarningMsg/Btn_Yes");
		// The 33-2 change goes out before the 105-2 request.
		Assert.NotNull(m_cSession.WaitServerRecv("recv type=33 kind=2 bytes=01 02"));
		Assert.NotNull(m_cSession.WaitServerRecv("recv type=105 kind=2"));
		// PlayerPrefs keeps 1 so the PK state can be put back after training ends.
		Assert.Equal(1, PlayerPrefs.GetInt("Hanging_1001_PKStatuc"));

		m_cSession.ServerInput("send 105 2 i:1001 w:5 w:9");
		// 105-2 for ID 1001 puts the own player into hanging mode with the Magic pose.
		Assert.True(m_cSession.StepUntil(() => cPlayer.mbUseHangingNet && cPlayer.Role.CurrPose == Game.Type.E_Pose.Magic, 3));
		Assert.Equal("自動練功中", GameSession.LabelText("Map/Role1001/Lab_HangingNet"));
		m_cSession.ServerInput("send 105 1 b:1 b:20 w:75 b:1 i:300 b:0 i:0 i:0 w:0");
		Assert.True(m_cSession.StepUntil(() => Shown("Form_OutLineExercise/Btn_Release")));
		// The 75 in 105-1 is shown as 01時15分, 75 minutes being 1 hour 15 minutes.
		Assert.Equal("[000000]自動練功累計[0000FF]01時15分", GameSession.LabelText(Root + "Form_OutLineExercise/Label_Time"));
		Assert.Equal("[0000FF]勇者[000000]累計獲得經驗值共[0000FF]300 Exp", GameSession.LabelText(Root + "Form_OutLineExercise/Label_PlayerExp"));
		Click("Form_OutLineExercise/Btn_Release");
		Assert.NotNull(m_cSession.WaitServerRecv("recv type=105 kind=3"));
		// Release closes the window at once, before any 105-3 reply.
		Assert.False(UIHandle.OutLineExerciseForm.Visible);

		m_cSession.ServerInput("send 105 3 i:1001");
		// 105-3 sends the same 33-2 as the starting state, turning PK back on.
		Assert.NotNull(m_cSession.WaitServerRecv("recv type=33 kind=2 bytes=01 01"));
		Assert.False(cPlayer.mbUseHangingNet);
		// The stored value is cleared to 0 after the restore.
		Assert.Equal(0, PlayerPrefs.GetInt("Hanging_1001_PKStatuc"));
		Assert.True(m_cSession.StepUntil(() => GameSession.Find("Map/Role1001/Lab_HangingNet") == null, 1));
	}

	// 105-1 離線掛機 (種類 2) 消耗 2 個木人玩偶 (34442)：視窗寫出物品名稱，確定關閉
	[Fact]
	public void OfflineHangingShowsDollsUsed()
	{
		m_cSession.ServerInput("send 105 1 b:2 b:20 w:75 b:1 i:300 b:0 i:0 i:2 w:0");
		Assert.True(m_cSession.StepUntil(() => Shown("Form_OutLineExercise/Btn_Confirm")));
		// The doll line names the item and the count, here 2.
		Assert.Equal("本次消耗2個木人玩偶", GameSession.LabelText(Root + "Form_OutLineExercise/Label_DecDoolNum"));
		Click("Form_OutLineExercise/Btn_Confirm");
		Assert.False(UIHandle.OutLineExerciseForm.Visible);
	}

	static bool OnScreen(string strText)
	{
		// FindObjectsOfType only returns active objects, so a hidden label never matches.
		foreach (UILabel cLabel in Object.FindObjectsOfType<UILabel>())
			if (cLabel.text == strText) return true;
		return false;
	}

	// 快訊：105-6 的錯誤訊息飄在畫面上，時間到消失
	[Fact]
	public void ShortMessageShowsForItsTime()
	{
		m_cSession.ServerInput("send 105 6 b:2");
		Assert.True(m_cSession.StepUntil(() => OnScreen("組隊中，不可自動練功")));
		// The message must appear and then disappear within a limit of 5.
		Assert.True(m_cSession.StepUntil(() => !OnScreen("組隊中，不可自動練功"), 5));
	}

	// 線上抽獎：任務 12051 完成後主畫面出現抽獎鈕；122-1 剩 2 次、已累積 60 分 (每 180 分一次)；122-3 獎品清單；
	// 開視窗看次數、時間與輪流顯示的獎品，抽一次送 122-2，122-2 回來顯示獎品
	[Fact]
	public void OnlineLotteryShowsDrawsAndReward()
	{
		const string Btn = "Form_Main/Btn_Lottery";
		// The lottery button is hidden until the 24-5 packet arrives.
		Assert.False(Shown(Btn));
		m_cSession.ServerInput("send 24 5 w:100 b:1");
		Assert.True(m_cSession.StepUntil(() => Shown(Btn)));
		m_cSession.ServerInput("send 122 1 b:2 w:180 w:60");
		// The red hint on the button shows the 2 draws left from 122-1.
		Assert.True(m_cSession.StepUntil(() => GameSession.LabelText(Root + Btn + "/LotteryRedHint/Label_LotteryNum") == "2"));
		Assert.Equal("Btn_Lottery_Light", GameSession.Find(Root + Btn).GetComponent<UISprite>().spriteName);
		m_cSession.ServerInput("send 122 3 w:31001 b:3 w:30001 b:1");
		Click(Btn);
		Assert.True(m_cSession.StepUntil(() => Shown("Form_Lottery/Spr_Remain2")));
		Assert.False(Shown("Form_Lottery/Spr_Remain3"));
		string strStart = GameSession.LabelText(Root + "Form_Lottery/Label_RemainTime");
		// 180 minus 60 leaves 120 minutes, shown as 01:59:58 or 01:59:59 because a second or two
		// has already passed.
		Assert.Matches("^01:59:5[89]$", strStart);
		// The format is fixed-width, so an ordinal compare that comes out smaller means the
		// countdown went down.
		Assert.True(m_cSession.StepUntil(() => string.CompareOrdinal(GameSession.LabelText(Root + "Form_Lottery/Label_RemainTime"), strStart) < 0, 2));
		// 122-3 的獎品清單輪流顯示
		Assert.True(m_cSession.StepUntil(() => GameSession.LabelText(Root + "Form_Lottery/Label_RewardItem") == "草藥", 2));
		Assert.True(m_cSession.StepUntil(() => GameSession.LabelText(Root + "Form_Lottery/Label_RewardItem") == "藥水", 2));
		Click("Form_Lottery/Btn_Use");
		Assert.NotNull(m_cSession.WaitServerRecv("recv type=122 kind=2"));
		m_cSession.ServerInput("send 122 2 w:34443 b:3");
		// The reward name comes from the item data rather than a fixed string, followed by " x3"
		// for the count of 3.
		string strReward = Game.Data.DataMgrs.ItemData.GetName(34443) + " x3";
		Assert.True(m_cSession.StepUntil(() => GameSession.LabelText(Root + "Form_Lottery/Label_Reward") == strReward));
		Click("Form_Lottery/Btn_Close");
	}

	const string Console = "DebugForm/Console/";

	// 除錯版才有除錯面板：Btn_Debug 打開主控台
	void OpenConsole()
	{
		// Only debug builds have the panel, so this fails early on a release build.
		Assert.True(WL.IsDebug);
		Click("DebugForm/Btn_Debug");
		Assert.True(Shown(Console + "Label_NowScene"));
	}

	// 除錯面板：PK 開關送 33-2 並換字，加錢送 26-1，(1-4 給了帳號後) MyCard 序號送 1-1
	[Fact]
	public void DebugConsoleSendsGmCommands()
	{
		// Flag 2 here makes the console button offer 打開PK before the click.
		m_cSession.ServerInput("send 33 2 b:1 b:2");
		Assert.True(m_cSession.StepUntil(() => Flags.Systems.GetSwitchFlagStatus(1) == 2));
		OpenConsole();
		Assert.Equal("打開PK", GameSession.LabelText(Root + Console + "Btn_PKSwitch/Label"));
		Click(Console + "Btn_PKSwitch");
		Assert.NotNull(m_cSession.WaitServerRecv("recv type=33 kind=2 bytes=01 01"));
		// After sending 33-2 the button text flips to 關閉PK.
		Assert.Equal("關閉PK", GameSession.LabelText(Root + Console + "Btn_PKSwitch/Label"));
		Click(Console + "Btn_Gold");
		Assert.Null(m_cSession.Run("type " + Root + Console + "Parent_GoldForm/Input_Money 500"));
		Click(Console + "Parent_GoldForm/Btn_AddGold");
		Assert.NotNull(m_cSession.WaitServerRecv("recv type=26 kind=1 bytes=F4 01 00 00"));
		// Adding gold closes the gold panel.
		Assert.False(Shown(Console + "Parent_GoldForm"));
		// The MyCard serial panel is used only after the player holds the account.
		m_cSession.ServerInput("send 1 4 i:1001 s:" + GameSession.Account);
		Assert.True(m_cSession.StepUntil(() => WL.InGamePlayer.Account == GameSession.Account));
		Click(Console + "Btn_OpenMyCardSerial");
		Assert.Null(m_cSession.Run("type " + Root + Console + "Pnl_MyCardSerial/Input_Serial 1234567890"));
		Assert.Null(m_cSession.Run("type " + Root + Console + "Pnl_MyCardSerial/Input_Password ABCDEFGHIJ"));
		Click(Console + "Pnl_MyCardSerial/Btn_OK");
		Assert.NotNull(m_cSession.WaitServerRecv("recv type=1 kind=1 bytes=02 00 0A 31 32 33 34 35 36 37 38 39 30 0A 41"));
	}

	// 記憶體監看：開始時讀到本機的可用記憶體；主控台改手動設成 50MB 時不下載角色圖集
	[Fact]
	public void MemoryWatchHoldsBackRoleAtlasWhenLow()
	{
		CMemoryManager cMemory = WL.GameManager.MemoryManager;
		// Auto mode makes FreeMemory come from the device reading.
		if (!cMemory.AutoCheck) cMemory.AutoCheck = true;
		// FreeMemory must lie between half and double the plugin's free RAM, allowing for change
		// between the two readings.
		Assert.InRange(cMemory.FreeMemory, CAndroidPlugin.GetFreeRamSize() / 2, CAndroidPlugin.GetFreeRamSize() * 2);
		Assert.True(cMemory.CanDownloadRoleAtlas());
		OpenConsole();
		Click(Console + "Grid1/Btn_SwitchCheckMemory");
		Assert.Equal("目前手動設定記憶體", GameSession.LabelText(Root + Console + "Grid1/Btn_SwitchCheckMemory/Label"));
		Assert.Null(m_cSession.Run("type " + Root + Console + "Grid1/Input_LastMemory 50"));
		Click(Console + "Grid1/Btn_SetLastMemory");
		// The typed 50 becomes FreeMemory at once, and at that value the role atlas download is
		// held back.
		Assert.Equal(50, cMemory.FreeMemory);
		Assert.False(cMemory.CanDownloadRoleAtlas());
		// The value is set high again and auto mode restored so later tests can load role atlases.
		Assert.Null(m_cSession.Run("type " + Root + Console + "Grid1/Input_LastMemory 4000"));
		Click(Console + "Grid1/Btn_SetLastMemory");
		Click(Console + "Grid1/Btn_SwitchCheckMemory");
		Assert.True(cMemory.AutoCheck && cMemory.CanDownloadRoleAtlas());
	}

	// 角色調色：踢下線回到登入，連線後伺服器要建立角色 (1-3)，建立角色的部份有角色圖與調色滑桿；
	// 拉滑桿改變皮膚、眼睛、頭髮材質的顏色參數；建立角色送 9-3，成功後重新要角色清單 (1-12) 再進入遊戲
	[Fact]
	public void ColourSlidersSetMaterialColours()
	{
		const string Login = GameSession.LoginForm + "/", Change = Login + "CreatePart/ChangeMaterial/";
		m_cSession.ServerInput("send 0 4");
		Assert.True(m_cSession.StepUntil(() => GameSession.LabelText(Root + "Form_WarningMsg/Label_Msg") == "被Server踢下線"));
		Click("Form_WarningMsg/Btn_Yes");
		Assert.True(m_cSession.StepUntil(() => GameSession.Find(Login + "AccountPart/Btn_Connect") != null));
		Assert.Null(m_cSession.Run("type " + Login + "AccountPart/Input_Account " + GameSession.Account));
		Assert.Null(m_cSession.Run("type " + Login + "AccountPart/Input_Password " + GameSession.Password));
		// Connecting again sends 1-12; replying 1-3 turns the login form to role creation.
		Assert.Null(m_cSession.Run("click " + Login + "AccountPart/Btn_Connect"));
		Assert.NotNull(m_cSession.WaitServerRecv("recv type=1 kind=12"));
		m_cSession.ServerInput("send 1 3");
		Assert.True(m_cSession.StepUntil(() => GameSession.Find(Change + "Slider_SkinR") != null));
		CChangeMaterial cChange = GameSession.Find(Change).GetComponent<CChangeMaterial>();
		Assert.Null(m_cSession.Run("slide " + Change + "Slider_SkinR 0.8"));
		Assert.Null(m_cSession.Run("slide " + Change + "Slider_EyeG 0.2"));
		Assert.Null(m_cSession.Run("slide " + Change + "Slider_HairB 1"));
		// Each parameter is the slider value minus 0.5: 0.8 gives 0.3, 0.2 gives -0.3 and 1 gives
		// 0.5.
		Assert.Equal(0.3f, cChange.MainSprite.atlas.spriteMaterial.GetFloat("_SkinColorR"), 3);
		Assert.Equal(-0.3f, cChange.MainSprite.atlas.spriteMaterial.GetFloat("_EyeColorG"), 3);
		Assert.Equal(0.5f, cChange.HairSprite.atlas.spriteMaterial.GetFloat("_HairColorB"), 3);
		Assert.Equal("10-1", cChange.HairSprite.spriteName);

		Assert.Null(m_cSession.Run("type " + Login + "CreatePart/Input_RoleName 勇者"));
		Assert.Null(m_cSession.Run("click " + Login + "CreatePart/Btn_CreateRole"));
		// Creating the role sends the typed name in a 9-3 packet.
		Assert.NotNull(m_cSession.WaitServerRecv("recv type=9 kind=3 bytes=04 AB 69 AA CC"));
		// A 9-3 reply of 0 counts as success, and the client asks for the role list again with
		// 1-12.
		m_cSession.ServerInput("send 9 3 b:0");
		Assert.NotNull(m_cSession.WaitServerRecv("recv type=1 kind=12"));
		m_cSession.ServerInput("send 1 12 b:0 b:1 i:1001 s:勇者 b:5");
		Click("UI_Login/Form_Login/RolePart/Btn_Enter");
		// Entering with the listed role brings back the main form for later tests.
		Assert.True(m_cSession.StepUntil(() => UIHandle.MainForm != null && UIHandle.MainForm.Visible));
	}

	// 主畫面的活動鈕開活動視窗，X 關閉
	[Fact]
	public void ActivityFormOpensAndCloses()
	{
		Click("Form_Main/Menu/Btn_Activity");
		Click("Form_Activity/Btn_X_Close");
		Assert.False(UIHandle.UI_ActivityForm.Visible);
		// The close button must be gone as well as the form hidden.
		Assert.False(Shown("Form_Activity/Btn_X_Close"));
	}

	// 結束遊戲會結束整個程式：另開伺服器與播放器的程序 (下載區複製一份)，登入後系統視窗的離開鈕，
	// 確定後播放器程序自己結束 (輸入仍開著)。播放器以正式版 (WL_DEBUG_BUILD=0) 執行：進入遊戲後沒有除錯面板
	[Fact]
	public void QuitFromSystemFormEndsTheProgram()
	{
		// A uniquely named temp directory holds the player's download copy and data, and is
		// removed in finally.
		string strBin = System.AppContext.BaseDirectory, strTemp = Path.Combine(Path.GetTempPath(), "wl-quit-" + System.Guid.NewGuid().ToString("N"));
		// Port 0 lets the server choose a free port; its first output line carries the port after
		// the colon.
		Process cServer = Start(Path.Combine(strBin, "GameServer.dll"), "--port", "0", Path.Combine(UnityPlayer.FindAssets(), "login.txt"));
		Process cPlayer = null;
		try
		{
			string strPort = cServer.StandardOutput.ReadLine().Split(':')[1];
			string strDown = Path.Combine(strTemp, "Download");
			// The whole Download tree is copied, keeping relative paths, so the server list inside
			// it can be replaced without touching the shared assets.
			foreach (string strFile in Directory.GetFiles(Path.Combine(UnityPlayer.FindAssets(), "Download"), "*", SearchOption.AllDirectories))
			{
				string strDest = Path.Combine(strDown, Path.GetRelativePath(Path.Combine(UnityPlayer.FindAssets(), "Download"), strFile));
				Directory.CreateDirectory(Path.GetDirectoryName(strDest));
				File.Copy(strFile, strDest);
			}
			File.WriteAllText(Path.Combine(strDown, "Android/Data/ServerIp.txt"), "DBNo\tDBName\tName\tIP\tPort\n1\t本機\t一線\t127.0.0.1\t" + strPort + "\n");
			ProcessStartInfo psi = StartInfo(Path.Combine(strBin, "UnityPlayer.dll"));
			// A trailing slash makes the file URI a directory, so relative paths resolve inside
			// it.
			psi.Environment["WL_DOWNLOAD_URL"] = new System.Uri(strDown + "/").AbsoluteUri;
			psi.Environment["WL_DATA"] = Path.Combine(strTemp, "Data");
			psi.Environment["WL_DEBUG_BUILD"] = "0";
			cPlayer = Process.Start(psi);
			StringBuilder sbOut = new StringBuilder();
			// Output arrives on another thread, so sbOut is locked for every read and write.
			cPlayer.OutputDataReceived += (o, e) => { lock (sbOut) sbOut.AppendLine(e.Data); };
			cPlayer.BeginOutputReadLine();
			const string Login = GameSession.LoginForm + "/";
			PlayerCommand(cPlayer, sbOut, Login + "AccountPart/Input_Account", "type " + Login + "AccountPart/Input_Account " + GameSession.Account);
			PlayerCommand(cPlayer, sbOut, null, "type " + Login + "AccountPart/Input_Password " + GameSession.Password);
			PlayerCommand(cPlayer, sbOut, null, "click " + Login + "AccountPart/Btn_Connect");
			PlayerCommand(cPlayer, sbOut, Login + "RolePart/Btn_Enter", "click " + Login + "RolePart/Btn_Enter");
			// The show output listing the system button must not contain DebugForm, since this
			// build has no debug panel.
			Assert.DoesNotContain("DebugForm", PlayerCommand(cPlayer, sbOut, Root + "Form_Main/Menu/Btn_System", "click " + Root + "Form_Main/Menu/Btn_System"));
			foreach (string strPath in new[] { Root + "Form_System/Btn_Exit", Root + "Form_WarningMsg/Btn_Yes" })
				PlayerCommand(cPlayer, sbOut, strPath, "click " + strPath);
			// The player must exit by itself within 5 seconds with code 0 while its input is still
			// open.
			Assert.True(cPlayer.WaitForExit(5000), "播放器沒有結束");
			Assert.Equal(0, cPlayer.ExitCode);
		}
		finally
		{
			// Whatever happened, the processes are stopped so none outlive the test.
			if (cPlayer != null && !cPlayer.HasExited) cPlayer.Kill();
			cServer.Kill();
			// A temp directory that cannot be deleted is left behind without failing the test.
			try { Directory.Delete(strTemp, true); } catch (IOException) { }
		}
	}

	static ProcessStartInfo StartInfo(params string[] aryArgs)
	{
		// Runs a dll through dotnet with input and output redirected for commands and show output.
		ProcessStartInfo psi = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
		// ArgumentList takes each argument separately, so paths with spaces stay whole.
		foreach (string strArg in aryArgs) psi.ArgumentList.Add(strArg);
		return psi;
	}

	static Process Start(params string[] aryArgs) { return Process.Start(StartInfo(aryArgs)); }

	// 等 show 列出 strPath (為 null 時不等)，再下指令；傳回那時 show 印出的
	static string PlayerCommand(Process cPlayer, StringBuilder sbOut, string strPath, string strCommand)
	{
		string strShown = null;
		Stopwatch sw = Stopwatch.StartNew();
		// A null path skips the wait and sends the command at once, returning null.
		while (strPath != null)
		{
			lock (sbOut)
			{
				strShown = sbOut.ToString();
				// The path plus a space keeps a longer path that shares the prefix from matching.
				if (strShown.Contains(strPath + " ")) break;
				// Old output is dropped so the next check sees only the answer to the next show.
				sbOut.Clear();
			}
			// Gives up after 10 seconds, naming the path that never appeared.
			Assert.True(sw.Elapsed.TotalSeconds < 10, "沒有 " + strPath);
			cPlayer.StandardInput.WriteLine("show");
			cPlayer.StandardInput.Flush();
			Thread.Sleep(200);
		}
		// Cleared before the command so the next call sees only output that came after it.
		lock (sbOut) sbOut.Clear();
		cPlayer.StandardInput.WriteLine(strCommand);
		cPlayer.StandardInput.Flush();
		return strShown;
	}
}
