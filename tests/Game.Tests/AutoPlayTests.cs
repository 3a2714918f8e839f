using System.Linq;
using Game.Logic;
using UnityEngine;
using Xunit;

// 自動練功：使用遙控器開視窗，設定存進 PlayerPrefs，開始後在地圖上依門檻吃藥
public class AutoPlayTests
{
	const string C_Form = "UI Root/Form_AutoPlay/";
	readonly GameSession m_cSession = GameSession.Shared;

	// 遙控器 (34390) 在第 1 格、紅藥水 (30020, 補 HP) 在第 2 格
	public AutoPlayTests()
	{
		m_cSession.ServerInput("send 23 5 b:1 w:34390 b:1 b:0 b:0 b:0 i:0 w:0 w:0 i:0 i:0 b:0 b:0 w:0 w:0 b:2 w:30020 b:5 b:0 b:0 b:0 i:0 w:0 w:0 i:0 i:0 b:0 b:0 w:0 w:0");
		Assert.True(m_cSession.StepUntil(() => WL.InGamePlayer.Thing[2].ID == 30020, 3));
	}

	void Click(string strPath) { Assert.Null(m_cSession.Run("click " + strPath)); }

	// 7. 使用遙控器 (23-76) 開視窗，勾自動吃藥開始 → 設定存進 WLF_AutoPlay_1001；HP 低於 50% 時吃藥 (23-15)
	[Fact]
	public void AutoPlayEatsPotionUnderThreshold()
	{
		if (!UIHandle.UI_ItemForm.Visible)
			Click("UI Root/Form_Main/Menu/Btn_Item");
		Assert.True(m_cSession.StepUntil(() => UIHandle.UI_ItemForm.Visible));
		Click("UI Root/Form_Equipment/Go_SetActive/Equip/1");
		Click("UI Root/Form_Main/PopItemInfo/Btn_Use");
		Assert.NotNull(m_cSession.WaitServerRecv("recv type=23 kind=76 bytes=01", 3));
		Assert.True(m_cSession.StepUntil(() => GameSession.Find(C_Form + "Btn_Start") != null), "自動練功視窗沒有出現");
		Click(C_Form + "Tog_AutoEat");
		Click(C_Form + "Btn_Start");
		try
		{
			Assert.Equal("自動練功中", GameSession.LabelText(C_Form + "Label_State"));
			Assert.Equal("1,False,False,True,", PlayerPrefs.GetString("WLF_AutoPlay_1001").Substring(0, 19));
			m_cSession.ServerInput("send 5 3 b:25 i:30");
			Assert.NotNull(m_cSession.WaitServerRecv("recv type=23 kind=15 bytes=02 01 00 00", 3));
		}
		finally
		{
			Click(C_Form + "Btn_Stop");
			Click(C_Form + "Btn_Close");
			m_cSession.ServerInput("send 5 3 b:25 i:80");
			m_cSession.ServerInput("send 23 5");
			Assert.True(m_cSession.StepUntil(() => WL.InGamePlayer.Hp == 80 && WL.InGamePlayer.Thing.All(t => t == null || t.ID == 0), 3));
		}
		Assert.False(Flags.AutoPlay.IsWorking);
		Assert.True(UIHandle.MainForm.Visible);
	}
}
