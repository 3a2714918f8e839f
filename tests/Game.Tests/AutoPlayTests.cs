/*
 * Exercises auto-play end to end through one shared GameSession. A test feeds server packets with
 * ServerInput, lets frames pass with StepUntil, clicks and types through Run, and checks what the
 * client sent with WaitServerRecv. xUnit builds a new instance for every test, so the constructor
 * restocks the bag each time. Five of the six tests end in a finally block that calls Stop, which
 * resets HP, empties the bag and checks that auto-play is off. Because the session is shared, that
 * cleanup is what returns the next test to the main map screen.
 */
using System.Linq;
using Game.Logic;
using UnityEngine;
using Xunit;

// 自動練功：使用遙控器開視窗，設定存進 PlayerPrefs，開始後在地圖上吃藥、回家、卸下損壞裝備；吸塵器自動採集
public class AutoPlayTests
{
	/// <summary>
	/// Path prefix of the auto-play form; lookups of controls on the form append a child name to
	/// it.
	/// </summary>
	const string C_Form = "UI Root/Form_AutoPlay/";
	/// <summary>
	/// The five toggles that Start puts into a known state. Toggles missing from its argument list
	/// are switched off, so a state saved by an earlier test does not carry over.
	/// </summary>
	static readonly string[] s_aryTogs = { "Tog_AutoWalk", "Tog_AutoEat", "Tog_NoFoodLeave", "Tog_RemoveBroken", "Tog_DieLeave" };
	/// <summary>
	/// Bag packet sent by the constructor. Two tests append one more slot group to it. For example,
	/// " b:3 w:20001 ..." leads to the assertion that Thing[3].ID is 20001.
	/// </summary>
	const string C_Bag = "send 23 5 b:1 w:34390 b:1 b:0 b:0 b:0 i:0 w:0 w:0 i:0 i:0 b:0 b:0 w:0 w:0 b:2 w:30020 b:5 b:0 b:0 b:0 i:0 w:0 w:0 i:0 i:0 b:0 b:0 w:0 w:0";
	/// <summary>
	/// One session serves every test, so bag, HP, open forms and fights persist between tests
	/// unless a test restores them.
	/// </summary>
	readonly GameSession m_cSession = GameSession.Shared;

	// 遙控器 (34390) 在第 1 格、紅藥水 (30020, 補 HP) 在第 2 格
	public AutoPlayTests()
	{
		m_cSession.ServerInput(C_Bag);
		// Waits, with a limit of 3, until slot 2 holds 30020, so the test body never runs against
		// the previous bag.
		Assert.True(m_cSession.StepUntil(() => WL.InGamePlayer.Thing[2].ID == 30020, 3));
	}

	/// <summary>
	/// Any text returned by Run fails the test at this click, so a path that cannot be found is
	/// reported right where it is used.
	/// </summary>
	void Click(string strPath) { Assert.Null(m_cSession.Run("click " + strPath)); }

	// 主畫面的物品鈕開背包，點格子、再點物品資訊的使用鈕
	void UseBagItem(int iIdx)
	{
		// Clicks the menu button only while the item form is hidden, so a second UseBagItem in the
		// same test reuses the open form.
		if (!UIHandle.UI_ItemForm.Visible)
			Click("UI Root/Form_Main/Menu/Btn_Item");
		Assert.True(m_cSession.StepUntil(() => UIHandle.UI_ItemForm.Visible));
		// Slot buttons under Equip are named by bag index, so iIdx selects the item whose info
		// pop-up provides Btn_Use.
		Click("UI Root/Form_Equipment/Go_SetActive/Equip/" + iIdx);
		Click("UI Root/Form_Main/PopItemInfo/Btn_Use");
	}

	// 使用遙控器 (23-76) 開自動練功視窗
	void Open()
	{
		UseBagItem(1);
		// Confirms that the use request went out before waiting for the form to appear.
		Assert.NotNull(m_cSession.WaitServerRecv("recv type=23 kind=76 bytes=01", 3));
		Assert.True(m_cSession.StepUntil(() => GameSession.Find(C_Form + "Btn_Start") != null), "自動練功視窗沒有出現");
	}

	// 開視窗，只勾 aryOn 裡的開關，死亡上限 1，開始自動練功
	void Start(params string[] aryOn)
	{
		Open();
		foreach (string strTog in s_aryTogs)
			if (GameSession.Find(C_Form + strTog).GetComponent<UIToggle>().value != aryOn.Contains(strTog))
				Click(C_Form + strTog);
		// The player's type command splits at the longest leading path that names a UIInput, so
		// the trailing "1" is typed into Input_DieLimit.
		Assert.Null(m_cSession.Run("type " + C_Form + "Input_DieLimit 1"));
		Click(C_Form + "Btn_Start");
		Assert.Equal("自動練功中", GameSession.LabelText(C_Form + "Label_State"));
	}

	// 停止、關視窗、清空背包，回到地圖主畫面 (戰鬥關掉的視窗再用遙控器打開)
	void Stop()
	{
		if (GameSession.Find(C_Form + "Btn_Stop") == null)
			Open();
		Click(C_Form + "Btn_Stop");
		Click(C_Form + "Btn_Close");
		// Sends HP and then an empty bag list. The wait below accepts only HP 80 with every slot
		// empty or ID 0.
		m_cSession.ServerInput("send 5 3 b:25 i:80");
		m_cSession.ServerInput("send 23 5");
		Assert.True(m_cSession.StepUntil(() => WL.InGamePlayer.Hp == 80 && WL.InGamePlayer.Thing.All(t => t == null || t.ID == 0), 3));
		// Fails here if auto-play is still working or the main form is hidden, so leftover state
		// is caught in the test that caused it.
		Assert.False(Flags.AutoPlay.IsWorking);
		Assert.True(UIHandle.MainForm.Visible);
	}

	// 7. 勾自動吃藥開始 → 設定存進 WLF_AutoPlay_1001；HP 低於 50% 時吃藥 (23-15)
	[Fact]
	public void AutoPlayEatsPotionUnderThreshold()
	{
		Start("Tog_AutoEat");
		try
		{
			// Compares only the first 19 characters, which is exactly the length of the expected
			// text: 2 + 6 + 6 + 5.
			Assert.Equal("1,False,False,True,", PlayerPrefs.GetString("WLF_AutoPlay_1001").Substring(0, 19));
			m_cSession.ServerInput("send 5 3 b:25 i:30");
			// Expects the eat request after the HP drop, within the step limit.
			Assert.NotNull(m_cSession.WaitServerRecv("recv type=23 kind=15 bytes=02 01 00 00", 3));
		}
		finally { Stop(); }
	}

	// 7. 沒藥回家：SP 低於門檻而背包沒有補 SP 的藥 → 回家 (6-2)
	[Fact]
	public void AutoPlayGoesHomeWithoutFood()
	{
		// Saves SP so the finally block can restore it. Stop resets only HP, so a low SP would
		// otherwise reach later tests.
		int iSp = WL.InGamePlayer.Sp;
		Start("Tog_AutoEat", "Tog_NoFoodLeave");
		try
		{
			m_cSession.ServerInput("send 5 3 b:26 i:1");
			Assert.NotNull(m_cSession.WaitServerRecv("recv type=6 kind=2", 3));
			// Checks the flag that FisSendAutoGoBack records, as well as the go-home packet
			// itself.
			Assert.True(Flags.AutoPlay.FisSendAutoGoBack);
		}
		finally
		{
			m_cSession.ServerInput("send 5 3 b:26 i:" + iSp);
			Stop();
		}
	}

	// 7. 死亡回家：上限 1 次，戰鬥中顯示自動圖示，主角倒下 (53-2)，戰鬥結束回到地圖後回家 (6-2)
	[Fact]
	public void AutoPlayGoesHomeAfterDeaths()
	{
		Start("Tog_DieLeave");
		try
		{
			m_cSession.ServerInput("send 11 250 b:1 b:1 b:0 b:2 b:2 b:1 b:3 i:1001 w:0 i:0 b:5 b:3 b:1 b:0 i:80 i:100 w:30 w:40 b:3 b:1 b:6 i:9001 w:101 i:0 b:3 b:2 b:0 b:0 i:50 i:50 w:0 w:0");
			// Waits until the fighters exist before sending the death packet.
			Assert.True(m_cSession.StepUntil(() => CFightUI.Instance != null && CFightUI.Instance.GetFighter(2, 1) != null, 3));
			Assert.NotNull(GameSession.Find("UI Root/FightStatusUI/Spr_AutoPlay"));
			m_cSession.ServerInput("send 53 2 b:2 b:1");
			// The death must be counted before the fight ends.
			Assert.True(m_cSession.StepUntil(() => Flags.AutoPlay.PlayerDieCnt == 1, 3));
			m_cSession.ServerInput("send 11 0 b:0");
			Assert.NotNull(m_cSession.WaitServerRecv("recv type=6 kind=2", 3));
			Assert.True(m_cSession.StepUntil(() => CFightUI.Instance == null && UIHandle.MainForm.Visible, 3));
			// Checks that the death count is back to 0 after going home.
			Assert.Equal(0, Flags.AutoPlay.PlayerDieCnt);
		}
		finally { Stop(); }
	}

	// 自動戰鬥的進階設定：玩家面板勾「HP/SP 低於」、我方、HP 90、物品 30020；寵物面板勾「我方陣亡」、技能 60021，
	// 開始時存進 WLF_AutoPlay_1001；戰鬥中 (HP 80) 按自動 → 對自己用紅藥水 (50-2)
	[Fact]
	public void AdvSettingFromFormUsesPotionInFight()
	{
		const string C_Player = C_Form + "Adv_Player/", C_Pet = C_Form + "Adv_Pet/";
		Open();
		Click(C_Player + "Tog_OnHPSP");
		// Turning on Tog_OnHPSP must leave Tog_SideMy on.
		Assert.True(GameSession.Find(C_Player + "Tog_SideMy").GetComponent<UIToggle>().value);
		Assert.Null(m_cSession.Run("type " + C_Player + "Input_HP 90"));
		Assert.Null(m_cSession.Run("type " + C_Player + "LessHP/Input_ID 30020"));
		Click(C_Player + "LessHP/Tog_Item");
		Click(C_Pet + "Tog_OnDie");
		Assert.Null(m_cSession.Run("type " + C_Pet + "OnDie/Input_ID 60021"));
		Click(C_Form + "Btn_Start");
		try
		{
			string strSave = PlayerPrefs.GetString("WLF_AutoPlay_1001");
			// Only fragments of the saved line are matched: the player part holding 90 and 30020,
			// and the pet part at the end holding 60021.
			Assert.Contains(",True,1,90,1,30020,0,", strSave);
			Assert.EndsWith(",True,2,60021,0,", strSave);
			m_cSession.ServerInput("send 11 250 b:1 b:1 b:0 b:2 b:2 b:1 b:3 i:1001 w:0 i:0 b:5 b:3 b:1 b:0 i:80 i:100 w:30 w:40 b:3 b:1 b:6 i:9001 w:101 i:0 b:3 b:2 b:0 b:0 i:50 i:50 w:0 w:0");
			Assert.True(m_cSession.StepUntil(() => CFightUI.Instance != null && CFightUI.Instance.GetFighter(3, 1) != null, 3));
			m_cSession.ServerInput("send 52 1");
			// Btn_Auto is clicked only once the countdown is positive and the button exists.
			Assert.True(m_cSession.StepUntil(() => WL.GameManager.FightManage.CountDownTime > 0 && GameSession.Find("UI Root/FightStatusUI/Panel_FightChoose/Btn_Auto") != null, 3));
			Click("UI Root/FightStatusUI/Panel_FightChoose/Btn_Auto");
			Assert.NotNull(m_cSession.WaitServerRecv("recv type=50 kind=2 bytes=02 01 02 01 02 44 75", 3));
		}
		finally
		{
			// Ends the fight and waits for the map first, because Stop asserts that the main form
			// is visible. Flags.AutoPlay.Reset runs last.
			m_cSession.ServerInput("send 11 0 b:1");
			Assert.True(m_cSession.StepUntil(() => CFightUI.Instance == null && UIHandle.MainForm.Visible, 3));
			Stop();
			Flags.AutoPlay.Reset();
		}
	}

	// 7. 卸下損壞裝備：身上布衣毀壞度 200 (23-27) → 脫到空格 (23-12)
	[Fact]
	public void AutoPlayTakesOffBrokenEquip()
	{
		m_cSession.ServerInput(C_Bag + " b:3 w:20001 b:1 b:0 b:0 b:0 i:0 w:0 w:0 i:0 i:0 b:0 b:0 w:0 w:0");
		m_cSession.ServerInput("send 23 17 b:3 b:2");
		m_cSession.ServerInput("send 23 27 b:2 b:200");
		// Waits until the body slot reports damage 200 before auto-play starts, so the take-off
		// comes from the start check.
		Assert.True(m_cSession.StepUntil(() => WL.InGamePlayer.Equip[2].Damage == 200, 3));
		Start("Tog_RemoveBroken");
		try
		{
			Assert.NotNull(m_cSession.WaitServerRecv("recv type=23 kind=12 bytes=02 03", 3));
			m_cSession.ServerInput("send 23 16 b:2 b:3");
			// The server's reply moves the cloth back, and the wait checks that Equip[2] is empty
			// and Thing[3] holds 20001.
			Assert.True(m_cSession.StepUntil(() => WL.InGamePlayer.Equip[2].ID == 0 && WL.InGamePlayer.Thing[3].ID == 20001, 3));
		}
		finally { Stop(); }
	}

	// 自動採集：背包的吸塵器 (29001) 按使用 → 23-11，23-17 裝到第 6 格；點地圖上的採集點 (19052) → 20-1 事件與 23-138 開始採集
	[Fact]
	public void VacuumStartsAutoGatherOnGatherNpc()
	{
		m_cSession.ServerInput(C_Bag + " b:3 w:29001 b:1 b:0 b:0 b:0 i:0 w:0 w:0 i:0 i:0 b:0 b:0 w:0 w:0");
		m_cSession.ServerInput("send 22 4 w:4 w:19052 w:60 w:40 b:2 b:8 b:1");
		// Both the vacuum in slot 3 and the map object must exist before the label is read.
		Assert.True(m_cSession.StepUntil(() => WL.InGamePlayer.Thing[3].ID == 29001 && GameSession.Find("Map/MapNpc_4") != null, 3));
		Assert.Equal("採集點", GameSession.LabelText("Map/MapNpc_4/Label"));
		UseBagItem(3);
		Assert.NotNull(m_cSession.WaitServerRecv("recv type=23 kind=11 bytes=03", 3));
		m_cSession.ServerInput("send 23 17 b:3 b:6");
		Assert.True(m_cSession.StepUntil(() => WL.InGamePlayer.Equip[6].ID == 29001, 3));
		// Closes the equipment form before clicking the map object.
		Click("UI Root/Form_Equipment/Go_SetActive/Bg_Equipment/Btn_Close1");
		Click("Map/MapNpc_4");
		Assert.NotNull(m_cSession.WaitServerRecv("recv type=20 kind=1 bytes=04 00", 3));
		Assert.NotNull(m_cSession.WaitServerRecv("recv type=23 kind=138 bytes=04 00 00 00", 3));
		Assert.True(WL.InGamePlayer.isAutoGather);
		// 伺服器結束事件與採集 (23-137)，吸塵器放回背包
		m_cSession.ServerInput("send 20 8");
		m_cSession.ServerInput("send 23 137 i:1001");
		m_cSession.ServerInput("send 23 16 b:6 b:3");
		// Ends with gathering off, the tool slot empty and no event running. This test has no
		// Stop, so these checks are its cleanup.
		Assert.True(m_cSession.StepUntil(() => !WL.InGamePlayer.isAutoGather && WL.InGamePlayer.Equip[6].ID == 0 && !WL.GameManager.EventManage.DoingEvent, 3));
	}

	// 7. 自動巡邏：勾自動行走開始 → 依巡邏路線 (gConst.BeePath) 在地圖區塊上尋路，一格一格送出走路封包 (6-1)
	[Fact]
	public void AutoPlayWalksBeePath()
	{
		Start("Tog_AutoWalk");
		try
		{
			string strWalk = m_cSession.WaitServerRecv("recv type=6 kind=1 bytes=", 3);
			// Any walk packet matches, whatever its bytes. Arrive being false shows that the
			// player is still moving.
			Assert.NotNull(strWalk);
			Assert.False(WL.InGamePlayer.Arrive);
		}
		finally
		{
			// Halts the walk before Stop runs.
			WL.GameManager.MapManage.RoleStopMove();
			Stop();
		}
	}
}
