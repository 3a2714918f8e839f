using Game.Logic;
using Xunit;

public class StartTests
{
	// 由播放器開始，在登入視窗登入 (伺服器替身跑 assets/login.txt)，進入遊戲世界
	[Fact]
	public void LogInEntersGameWorld()
	{
		GameSession cSession = GameSession.Shared;
		Assert.NotNull(cSession.WaitServerRecv("recv type=1 kind=12 bytes=04 68 65 72 6F 04 31 32 33 34"));
		Assert.NotNull(cSession.WaitServerRecv("recv type=1 kind=4 bytes=E9 03 00 00"));
		Assert.Equal("勇者", WL.InGamePlayer.Name);
		Assert.Equal(5, WL.InGamePlayer.Lv);
		Assert.Equal(1, WL.InGamePlayer.SceneNum);
		Assert.True(UIHandle.MainForm.Visible);
		Assert.Equal("勇者", GameSession.LabelText("UI Root/Form_Main/Status/Label_Name"));
		Assert.Equal("5", GameSession.LabelText("UI Root/Form_Main/Status/Label_Lv"));
		Assert.Equal("500", GameSession.LabelText("UI Root/Form_Main/Status/Label_Gold"));
		// HP is filled in on a later frame, so it is polled rather than read once.
		Assert.True(cSession.StepUntil(() => GameSession.LabelText("UI Root/Form_Main/Status/Label_Hp") == "80/100"));
		Assert.NotNull(GameSession.Find("Map/Role1001"));
		Assert.True(cSession.StepUntil(() => WL.InGamePlayer.DestX == 6));
	}
}
