using Game.Logic;
using UnityEngine;
using Xunit;

// 議題 12：系統視窗、伺服器通知、離線修練、快訊、線上抽獎、除錯面板與小元件
public class SystemTests
{
	const string Root = "UI Root/";
	readonly GameSession m_cSession = GameSession.Shared;

	bool Shown(string strPath) { return GameSession.Find(Root + strPath) != null; }

	void Click(string strPath)
	{
		Assert.True(m_cSession.StepUntil(() => Shown(strPath)), "沒有 " + strPath);
		Assert.Null(m_cSession.Run("click " + Root + strPath));
	}

	// 確認後回到登入畫面 (伺服器看到斷線、等下一個連線)，再登入回來
	void ConfirmBackToLogin(string strForm, string strMsg)
	{
		Assert.True(m_cSession.StepUntil(() => GameSession.LabelText(Root + strForm + "/Label_Msg") == strMsg), "沒有 " + strMsg);
		Click(strForm + "/Btn_Yes");
		Assert.NotNull(m_cSession.WaitServerRecv("client disconnected"));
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
		Assert.Equal("目前 本機-一線", GameSession.LabelText(Root + Grid + "0/Lable_Server"));
		Click(Grid + "1");
		Click("AC_ShorMsgForm/Btn_Yes");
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
		Assert.Equal("Btn_On_5-02", GameSession.Find(Root + "Form_System/Btn_PK").GetComponent<UIButton>().normalSprite);
		Assert.Equal("[4D6395]目前分流[000000]   本機-一線", GameSession.LabelText(Root + "Form_System/Label_Server"));
		Click("Form_System/Btn_DecBGM");
		Assert.Equal(0.95f, GameSession.Find(Root + "Form_System/Bar_BGMVol").GetComponent<UISprite>().fillAmount, 3);
		Click("Form_System/Btn_Return");
		Click("Form_TalkMsg/Select/0");
		Assert.Equal("你確定要回新手海灘嗎?", GameSession.LabelText(Root + "Form_TalkMsg/Label_Msg"));
		Click("Form_TalkMsg/Btn_Yes");
		Assert.NotNull(m_cSession.WaitServerRecv("recv type=33 kind=3 bytes=01"));
		Assert.False(UIHandle.UI_SystemForm.Visible);
	}

	// 1-9 換了分流的名稱
	[Fact]
	public void ServerIdPacketSetsServerName()
	{
		m_cSession.ServerInput("send 1 9 w:101 b:0 z:本機一線");
		Assert.True(m_cSession.StepUntil(() => WL.GameManager.ServerName == "本機一線"));
		Assert.Equal(101, WL.GameManager.ServerID);
	}

	// 105-4 問要不要練功，確定送 105-2 並先關 PK (記在 PlayerPrefs)；105-2 開始練功擺出姿勢；
	// 105-1 開視窗顯示經驗；解除送 105-3；105-3 解除後 PK 打開回來
	[Fact]
	public void OfflineTrainingStartsShowsAndReleases()
	{
		Cplayer cPlayer = WL.InGamePlayer;
		m_cSession.ServerInput("send 33 2 b:1 b:1");
		Assert.True(m_cSession.StepUntil(() => Flags.Systems.GetSwitchFlagStatus(1) == 1));
		m_cSession.ServerInput("send 105 4 b:10");
		Assert.True(m_cSession.StepUntil(() => Shown("Form_WarningMsg/Btn_Yes")));
		Assert.StartsWith("將使用[FF0000]LV10木人樁", GameSession.LabelText(Root + "Form_WarningMsg/Label_Msg"));
		Click("Form_WarningMsg/Btn_Yes");
		Assert.NotNull(m_cSession.WaitServerRecv("recv type=33 kind=2 bytes=01 02"));
		Assert.NotNull(m_cSession.WaitServerRecv("recv type=105 kind=2"));
		Assert.Equal(1, PlayerPrefs.GetInt("Hanging_1001_PKStatuc"));

		m_cSession.ServerInput("send 105 2 i:1001 w:5 w:9");
		Assert.True(m_cSession.StepUntil(() => cPlayer.mbUseHangingNet && cPlayer.Role.CurrPose == Game.Type.E_Pose.Magic, 3));
		m_cSession.ServerInput("send 105 1 b:1 b:20 w:75 b:1 i:300 b:0 i:0 i:0 w:0");
		Assert.True(m_cSession.StepUntil(() => Shown("Form_OutLineExercise/Btn_Release")));
		Assert.Equal("[000000]自動練功累計[0000FF]01時15分", GameSession.LabelText(Root + "Form_OutLineExercise/Label_Time"));
		Assert.Equal("[0000FF]勇者[000000]累計獲得經驗值共[0000FF]300 Exp", GameSession.LabelText(Root + "Form_OutLineExercise/Label_PlayerExp"));
		Click("Form_OutLineExercise/Btn_Release");
		Assert.NotNull(m_cSession.WaitServerRecv("recv type=105 kind=3"));
		Assert.False(UIHandle.OutLineExerciseForm.Visible);

		m_cSession.ServerInput("send 105 3 i:1001");
		Assert.NotNull(m_cSession.WaitServerRecv("recv type=33 kind=2 bytes=01 01"));
		Assert.False(cPlayer.mbUseHangingNet);
		Assert.Equal(0, PlayerPrefs.GetInt("Hanging_1001_PKStatuc"));
	}

	static bool OnScreen(string strText)
	{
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
		Assert.True(m_cSession.StepUntil(() => !OnScreen("組隊中，不可自動練功"), 5));
	}

	// 線上抽獎：任務 12051 完成後主畫面出現抽獎鈕；122-1 剩 2 次、已累積 60 分 (每 180 分一次)；
	// 開視窗看次數與時間，抽一次送 122-2，122-2 回來顯示獎品
	[Fact]
	public void OnlineLotteryShowsDrawsAndReward()
	{
		const string Btn = "Form_Main/Btn_Lottery";
		Assert.False(Shown(Btn));
		m_cSession.ServerInput("send 24 5 w:100 b:1");
		Assert.True(m_cSession.StepUntil(() => Shown(Btn)));
		m_cSession.ServerInput("send 122 1 b:2 w:180 w:60");
		Assert.True(m_cSession.StepUntil(() => GameSession.LabelText(Root + Btn + "/LotteryRedHint/Label_LotteryNum") == "2"));
		Assert.Equal("Btn_Lottery_Light", GameSession.Find(Root + Btn).GetComponent<UISprite>().spriteName);
		Click(Btn);
		Assert.True(m_cSession.StepUntil(() => Shown("Form_Lottery/Spr_Remain2")));
		Assert.False(Shown("Form_Lottery/Spr_Remain3"));
		Assert.Equal("01:59:59", GameSession.LabelText(Root + "Form_Lottery/Label_RemainTime"));
		Assert.True(m_cSession.StepUntil(() => GameSession.LabelText(Root + "Form_Lottery/Label_RemainTime") == "01:59:58", 2));
		Click("Form_Lottery/Btn_Use");
		Assert.NotNull(m_cSession.WaitServerRecv("recv type=122 kind=2"));
		m_cSession.ServerInput("send 122 2 w:34443 b:3");
		string strReward = Game.Data.DataMgrs.ItemData.GetName(34443) + " x3";
		Assert.True(m_cSession.StepUntil(() => GameSession.LabelText(Root + "Form_Lottery/Label_Reward") == strReward));
		Click("Form_Lottery/Btn_Close");
	}
}
