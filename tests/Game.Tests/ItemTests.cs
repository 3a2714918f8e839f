/*
 * Tests the equipment window and the player state behind it through the shared GameSession. The
 * constructor empties the bag and the floating messages before each test. GiveItem then adds items
 * with a server 23-6 packet and returns the slot where they land, since the slot is not fixed.
 * Each test clicks or drags UI paths and checks the client's outgoing packets as hex bytes, with
 * slot numbers formatted by ToString("X2"). It also checks how the windows react to the server's
 * replies. Tests that change lasting state, such as HP, level, pets or hotkeys, either undo it or
 * depend on the constructor's reset.
 */
using Game.Logic;
using Game.Show.UI;
using System.Linq;
using Xunit;

// 物品與裝備視窗：開啟、伺服器給物品、使用、賣出、丟棄、加點、裝備、快捷列、金錢與任務
public class ItemTests
{
	/// <summary>
	/// Root of the equipment window. Bag slots are its Equip children, named by index.
	/// </summary>
	const string Form = "UI Root/Form_Equipment/Go_SetActive/";
	const string Stuff = Form + "StateStuffs/";
	/// <summary>
	/// The same shared session as the other test class, so state carries between tests.
	/// </summary>
	readonly GameSession m_Session = GameSession.Shared;

	// 每個測試從空背包、沒有飄浮訊息開始 (23-5 沒有物品)
	public ItemTests()
	{
		// xUnit builds a new instance for each test, so this reset runs before every test. Old
		// floating messages could otherwise match Shown.
		WL.GameManager.FlyMsgManager.OnLogoutClear();
		// A 23-5 with no records empties the bag. The wait accepts slots that are null or hold ID
		// 0.
		m_Session.ServerInput("send 23 5");
		Assert.True(m_Session.StepUntil(() => WL.InGamePlayer.Thing.All(t => t == null || t.ID == 0), 3));
	}

	// 主畫面的物品鈕開啟物品視窗 (已開就不動)
	CUI_ItemForm OpenItemForm()
	{
		// Presses the menu button only when the window is hidden, then returns the window for
		// callers that need it.
		if (!UIHandle.UI_ItemForm.Visible)
			m_Session.Run("click UI Root/Form_Main/Menu/Btn_Item");
		Assert.True(m_Session.StepUntil(() => UIHandle.UI_ItemForm.Visible, 3));
		return UIHandle.UI_ItemForm;
	}

	// 23-6 得到物品：ID 數量 … (價格為 8 位元組)
	void GetItem(int iId, int iQuant)
	{
		// Quantity is a word here, unlike the byte in 23-5. The remaining fields are zero.
		m_Session.ServerInput("send 23 6 w:" + iId + " w:" + iQuant + " b:0 b:0 b:0 i:0 w:0 w:0 i:0 i:0 b:0 b:0 w:0 w:0");
	}

	[Fact]
	public void ItemButtonOpensEquipmentForm()
	{
		OpenItemForm();
		Assert.Equal("勇者", GameSession.LabelText(Stuff + "PlayerInfo/Label_PlayerName"));
		Assert.Equal(WL.InGamePlayer.Gold.ToString(), GameSession.LabelText(Stuff + "Label_Gold"));
		// The HP label starts at 80 / 100.
		Assert.Equal("80 / 100", GameSession.LabelText(Stuff + "Hp_bar/Hp_label"));
		// 5-3 改變生命：開著的視窗跟著更新
		m_Session.ServerInput("send 5 3 b:25 i:90");
		Assert.True(m_Session.StepUntil(() => GameSession.LabelText(Stuff + "Hp_bar/Hp_label") == "90 / 100", 3));
		// Puts HP back to 80 so later tests see the same starting value.
		m_Session.ServerInput("send 5 3 b:25 i:80");
		Assert.True(m_Session.StepUntil(() => GameSession.LabelText(Stuff + "Hp_bar/Hp_label") == "80 / 100", 3));
	}

	// 畫面上有這段文字的標籤
	static bool Shown(string strText)
	{
		// Exact match over active labels only.
		return UnityEngine.Object.FindObjectsOfType<UILabel>().Any(l => l.text == strText);
	}

	// 伺服器給物品並等它放進背包, 傳回格子索引
	int GiveItem(int iId, int iQuant)
	{
		GetItem(iId, iQuant);
		// FindIDX returns 0 until the item is found, so 0 means no slot. The wait loops until a
		// real slot appears.
		Assert.True(m_Session.StepUntil(() => WL.GameManager.ThingManage.FindIDX(iId, false) != 0, 3));
		return WL.GameManager.ThingManage.FindIDX(iId, false);
	}

	[Fact]
	public void ServerItemFillsGridAndShowsMessage()
	{
		OpenItemForm();
		int iIdx = GiveItem(30001, 3);
		Assert.Equal(3, WL.InGamePlayer.Thing[iIdx].Quant);
		Assert.Equal("3", GameSession.LabelText(Form + "Equip/" + iIdx + "/quant"));
		// The gain message uses the quantity and item name, for example 3 potions of 30001.
		Assert.True(m_Session.StepUntil(() => Shown("得到 3 個 藥水"), 3));
		// 23-9 removes the given quantity from the slot. Removing all 3 empties it, and its quant
		// label becomes blank.
		m_Session.ServerInput("send 23 9 b:" + iIdx + " b:3");
		Assert.True(m_Session.StepUntil(() => WL.InGamePlayer.Thing[iIdx].ID == 0, 3));
		Assert.Equal("", GameSession.LabelText(Form + "Equip/" + iIdx + "/quant"));
	}

	[Fact]
	public void SellButtonConfirmsAndSends27_3()
	{
		OpenItemForm();
		int iIdx = GiveItem(31001, 2);
		m_Session.Run("click " + Form + "Equip/" + iIdx);
		m_Session.Run("click " + Form + "Bg_Equipment/Btn_Sale");
		Assert.True(m_Session.StepUntil(() => GameSession.LabelText("UI Root/Form_WarningMsg/Label_Msg") != null, 3));
		// Two units of 31001 give 20 gold in the warning.
		Assert.Contains("販賣後可獲得[FF0000]20金幣", GameSession.LabelText("UI Root/Form_WarningMsg/Label_Msg"));
		m_Session.Run("click UI Root/Form_WarningMsg/Btn_Yes");
		// For example, slot 1 formats as 01 and slot 10 as 0A.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=27 kind=3 bytes=" + iIdx.ToString("X2"), 3));
		// Clears the sold item so the bag matches the server.
		m_Session.ServerInput("send 23 9 b:" + iIdx + " b:2");
	}

	// 背包的衣服按使用 → 23-11；伺服器 23-17 穿上；點身上的衣服按使用 (卸下) → 23-12；伺服器 23-16 放回背包
	[Fact]
	public void EquipAndTakeOffSends23_11And23_12()
	{
		const string Pop = "UI Root/Form_Main/PopItemInfo/";
		OpenItemForm();
		int iIdx = GiveItem(20001, 1);
		m_Session.Run("click " + Form + "Equip/" + iIdx);
		m_Session.Run("click " + Pop + "Btn_Use");
		Assert.NotNull(m_Session.WaitServerRecv("recv type=23 kind=11 bytes=" + iIdx.ToString("X2"), 3));
		// 23-17 moves the bag slot into equip slot 2, which the window shows as Body.
		m_Session.ServerInput("send 23 17 b:" + iIdx + " b:2");
		Assert.True(m_Session.StepUntil(() => WL.InGamePlayer.Equip[2].ID == 20001, 3));
		Assert.Equal(0, WL.InGamePlayer.Thing[iIdx].ID);
		m_Session.Run("click " + Stuff + "Equipments/Body");
		Assert.Equal("布衣", GameSession.LabelText(Pop + "Label_PopName"));
		m_Session.Run("click " + Pop + "Btn_Use");
		// Bytes 02 01 are equip slot 2 and then the bag slot 1 to put it in.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=23 kind=12 bytes=02 01", 3));
		m_Session.ServerInput("send 23 16 b:2 b:1");
		Assert.True(m_Session.StepUntil(() => WL.InGamePlayer.Equip[2].ID == 0 && WL.InGamePlayer.Thing[1].ID == 20001, 3));
	}

	// 40-1 放進快捷列第 1 格, 點該格使用 → 23-15；背包物品按快捷鈕 → 40-1 (種類 ID 頁 格)
	[Fact]
	public void HotKeyFilledBy40_1UsesAndAssigns()
	{
		const string Hot = "UI Root/Form_Main/Form_HotKey/Bg_HotKey/HotKeyGridParent/";
		OpenItemForm();
		int iIdx = GiveItem(30001, 3);
		// 40-1 fields are kind 1, ID 30001, page 1, cell 1.
		m_Session.ServerInput("send 40 1 b:1 w:30001 b:1 b:1");
		Assert.True(m_Session.StepUntil(() => UIHandle.UI_HotKeyForm.GetHotKeyAry(1).ID == 30001, 3));
		Assert.Equal("30001", GameSession.Find(Hot + "1/PicPanel/Pic").GetComponent<UISprite>().spriteName);
		m_Session.Run("click " + Hot + "1");
		// Using a hotkey sends 23-15 with the bag slot found for the ID, quantity 01 and two zero
		// bytes.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=23 kind=15 bytes=" + iIdx.ToString("X2") + " 01 00 00", 3));
		int iIdx2 = GiveItem(31001, 1);
		m_Session.Run("click " + Form + "Equip/" + iIdx2);
		m_Session.Run("click UI Root/Form_Main/PopItemInfo/Btn_HotKey");
		// The bytes are kind 01, 19 79 = 31001 little-endian, page 01, cell 02. Cell 1 is already
		// taken by the potion.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=40 kind=1 bytes=01 19 79 01 02", 3));
		Assert.Equal(31001, UIHandle.UI_HotKeyForm.GetHotKeyAry(2).ID);
	}

	// 快捷列第 1 格拖到第 4 格 → 40-1 清掉兩格、放進第 4 格；物品視窗的快捷格 4 拖到背包 → 40-1 清掉第 4 格；
	// 背包的物品拖到快捷格 → 40-1 放進那一格
	[Fact]
	public void HotKeyDragMovesAndClears()
	{
		const string Hot = "UI Root/Form_Main/Form_HotKey/Bg_HotKey/HotKeyGridParent/";
		OpenItemForm();
		GiveItem(30001, 3);
		m_Session.ServerInput("send 40 1 b:1 w:30001 b:1 b:1");
		Assert.True(m_Session.StepUntil(() => UIHandle.UI_HotKeyForm.GetHotKeyAry(1).ID == 30001, 3));
		Assert.Null(m_Session.Run("drag " + Hot + "1 " + Hot + "4"));
		// The bytes are kind 01, 31 75 = 30001, page 01, cell 04. Cell 1 is cleared on the client.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=40 kind=1 bytes=01 31 75 01 04", 3));
		Assert.Equal(0, UIHandle.UI_HotKeyForm.GetHotKeyAry(1).ID);
		Assert.Equal("30001", GameSession.Find(Hot + "4/PicPanel/Pic").GetComponent<UISprite>().spriteName);
		Assert.Null(m_Session.Run("drag " + Form + "HotArea/ItemFormHotKey_4 " + Form + "Equip/7"));
		// Dragging the hotkey onto the bag sends kind 0 and ID 0 for cell 4, which clears it.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=40 kind=1 bytes=00 00 00 01 04", 3));
		Assert.Equal(0, UIHandle.UI_HotKeyForm.GetHotKeyAry(4).ID);
		// 背包的物品拖到主畫面快捷列第 2 格、物品視窗的快捷格 5 → 40-1 放進那一格
		int iIdx = WL.GameManager.ThingManage.FindIDX(30001, false);
		Assert.Null(m_Session.Run("drag " + Form + "Equip/" + iIdx + " " + Hot + "2"));
		Assert.NotNull(m_Session.WaitServerRecv("recv type=40 kind=1 bytes=01 31 75 01 02", 3));
		Assert.Null(m_Session.Run("drag " + Form + "Equip/" + iIdx + " " + Form + "HotArea/ItemFormHotKey_5"));
		Assert.NotNull(m_Session.WaitServerRecv("recv type=40 kind=1 bytes=01 31 75 01 05", 3));
		Assert.Equal(30001, UIHandle.UI_HotKeyForm.GetHotKeyAry(5).ID);
	}

	// 背包格子拖到第 7 格 → 23-10 (來源 數量 目標)；伺服器的 23-10 把物品搬過去
	[Fact]
	public void BagDragMovesItemSends23_10()
	{
		OpenItemForm();
		int iIdx = GiveItem(31001, 2);
		Assert.Null(m_Session.Run("drag " + Form + "Equip/" + iIdx + " " + Form + "Equip/7"));
		// Bytes are the source slot, quantity 02 and target 07.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=23 kind=10 bytes=" + iIdx.ToString("X2") + " 02 07", 3));
		m_Session.ServerInput("send 23 10 b:" + iIdx + " b:2 b:7");
		Assert.True(m_Session.StepUntil(() => WL.InGamePlayer.Thing[7].ID == 31001 && WL.InGamePlayer.Thing[iIdx].ID == 0, 3));
		Assert.Equal("2", GameSession.LabelText(Form + "Equip/7/quant"));
	}

	// 有屬性點 (5-3 種類 38) 時開視窗：大加點介面起初不顯示，加點鈕才開；五項各 +1，
	// 確定 → 8-1 (0 項數，每項 種類 點數：力 28、體 29、智 27、精 33、敏 30)，點數用完大介面關閉
	[Fact]
	public void AddPointsToFiveStatsSends8_1()
	{
		const string Points = Stuff + "Abilities/";
		m_Session.ServerInput("send 5 3 b:38 i:5");
		Assert.True(m_Session.StepUntil(() => WL.InGamePlayer.AttrPot == 5, 3));
		// Closes the window first, because the large panel is checked on a freshly opened window.
		if (UIHandle.UI_ItemForm.Visible)
			m_Session.Run("click " + Form + "Bg_Equipment/Btn_Close1");
		OpenItemForm();
		Assert.Equal(WL.InGamePlayer.Agi.ToString(), GameSession.LabelText(Points + "Ability_Labels/Label_Agi"));
		// The large points panel does not exist yet, so Find returns null.
		Assert.Null(GameSession.Find(Points + "LargePoints"));
		// The small add button opens the large panel and does not spend a point. The five clicks
		// below each add one.
		m_Session.Run("click " + Points + "Points/Btns/Btn1_AddStr");
		foreach (string strBtn in new[] { "Btn1_AddStr", "Btn2_AddCon", "Btn3_AddInt", "Btn4_AddWis", "Btn5_AddAgi" })
			Assert.Null(m_Session.Run("click " + Points + "LargePoints/Btns/" + strBtn));
		Assert.Equal("1", GameSession.LabelText(Points + "LargePoints/Labels/Lab_AddWis"));
		Assert.Equal("1", GameSession.LabelText(Points + "Points/Labels/Lab_AddAgi"));
		// With five points and five +1s, the remaining count reaches 0.
		Assert.Equal("0", GameSession.LabelText(Points + "LargePoints/Ability_Labels/Label_Point"));
		m_Session.Run("click " + Points + "LargePoints/Btn_Confirm");
		// After 00 comes the count 05. Each stat is a kind byte followed by a little-endian int 1:
		// 1C = 28 Str, 1D = 29 Con, 1B = 27 Int, 21 = 33 Wis, 1E = 30 Agi.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=8 kind=1 bytes=00 05 1C 01 00 00 00 1D 01 00 00 00 1B 01 00 00 00 21 01 00 00 00 1E 01 00 00 00", 3));
		// Once the points are used up, the large panel is removed.
		Assert.Null(GameSession.Find(Points + "LargePoints"));
	}

	// 5-18 升級：等級換成新的，最大生命依新的實際等級算出；之後 5-18、5-3 (205、206) 還原等級與最大生命、法力
	[Fact]
	public void LevelUpRaisesMaxHpByNewLevel()
	{
		Cplayer me = WL.InGamePlayer;
		byte byLv = me.Lv;
		int iMaxHp = me.MaxHp, iMaxSp = me.MaxSp;
		// try/finally restores the level, max HP and max SP even when an assert fails, because
		// later tests share this player.
		try
		{
			m_Session.ServerInput("send 5 18 i:1001 b:" + (byLv + 1));
			Assert.True(m_Session.StepUntil(() => me.Lv == byLv + 1, 3));
			// The expected max HP uses the TrueLv attribute, not Lv, along with Con and the extra
			// HP sources.
			Assert.Equal(Game.Utility.gGameRuleFunc.CalcMaxHp(me.GetAttr(Game.Type.E_AttrKind.TrueLv), me.Con, me.EMHpEx, me.SpringHp, me.RideMHpEx), me.MaxHp);
		}
		finally
		{
			m_Session.ServerInput("send 5 18 i:1001 b:" + byLv);
			// 5-3 kinds 205 and 206 set max HP and max SP back to the values saved above.
			m_Session.ServerInput("send 5 3 b:205 i:" + iMaxHp + " b:206 i:" + iMaxSp);
			Assert.True(m_Session.StepUntil(() => me.Lv == byLv && me.MaxHp == iMaxHp && me.MaxSp == iMaxSp, 3));
		}
	}

	// 金錢 (26-1 加、26-2 減)、錢莊金錢 (29-4 設定、29-1 存、29-2 領)、任務 (24-1 加、24-2 減)
	[Fact]
	public void ServerGoldBankGoldAndMissionsUpdatePlayer()
	{
		OpenItemForm();
		Cplayer player = WL.InGamePlayer;
		int iGold = player.Gold;
		m_Session.ServerInput("send 26 1 i:100");
		Assert.True(m_Session.StepUntil(() => player.Gold == iGold + 100, 3));
		Assert.Equal((iGold + 100).ToString(), GameSession.LabelText("UI Root/Form_Main/Status/Label_Gold"));
		Assert.Equal((iGold + 100).ToString(), GameSession.LabelText(Stuff + "Label_Gold"));
		Assert.True(m_Session.StepUntil(() => Shown("獲得 100金"), 3));
		m_Session.ServerInput("send 26 2 i:40");
		m_Session.ServerInput("send 29 4 i:70");
		m_Session.ServerInput("send 29 1 i:30");
		m_Session.ServerInput("send 29 2 i:10");
		// Gold is iGold + 100 − 40 = +60. Bank gold is set to 70, then 70 + 30 − 10 = 90. 29-1 and
		// 29-2 do not change the carried gold.
		Assert.True(m_Session.StepUntil(() => player.Gold == iGold + 60 && player.BankGold == 90, 3));
		m_Session.ServerInput("send 24 1 w:12345 b:2");
		Assert.True(m_Session.StepUntil(() => player.FindMission(12345) != 0, 3));
		// FindMission returns the mission's index, or 0 when absent. The index is used to read the
		// quantity of 2.
		Assert.Equal(2, player.Mission[player.FindMission(12345)].Quantity);
		// Removing the full quantity of 2 drops the mission, so FindMission returns 0.
		m_Session.ServerInput("send 24 2 w:12345 b:2");
		Assert.True(m_Session.StepUntil(() => player.FindMission(12345) == 0, 3));
	}

	// 29-5 開錢莊存款：身上與錢莊的金錢，打金額按存 → 29-1；伺服器 26-2 與 29-1 後兩邊更新
	[Fact]
	public void MoneyBankSavesGold()
	{
		const string Bank = "UI Root/Form_MoneyBank/";
		Cplayer player = WL.InGamePlayer;
		int iGold = player.Gold;
		m_Session.ServerInput("send 29 4 i:70");
		m_Session.ServerInput("send 29 5");
		Assert.True(m_Session.StepUntil(() => GameSession.Find(Bank + "Btn_Save") != null, 3));
		Assert.Equal("70", GameSession.LabelText(Bank + "Label_BankGold"));
		Assert.Equal(iGold.ToString(), GameSession.LabelText(Bank + "Label_Gold"));
		m_Session.Run("type " + Bank + "Input_Money 30");
		m_Session.Run("click " + Bank + "Btn_Save");
		// 1E 00 00 00 is 30 as a little-endian int.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=29 kind=1 bytes=1E 00 00 00", 3));
		m_Session.ServerInput("send 26 2 i:30");
		m_Session.ServerInput("send 29 1 i:30");
		// The window updates only from the server's replies: the bank becomes 70 + 30 = 100 and
		// the carried gold drops by 30.
		Assert.True(m_Session.StepUntil(() => GameSession.LabelText(Bank + "Label_BankGold") == "100" && GameSession.LabelText(Bank + "Label_Gold") == (iGold - 30).ToString(), 3));
		m_Session.Run("click " + Bank + "Btn_Close");
		Assert.Null(GameSession.Find(Bank));
	}

	// 主畫面的任務鈕開任務檢視：24-1 加任務時列出，24-2 減完後不再列出
	[Fact]
	public void TaskButtonListsMissions()
	{
		const string Task = "UI Root/Form_TaskView/";
		m_Session.Run("click UI Root/Form_Main/Menu/Btn_Task");
		Assert.True(m_Session.StepUntil(() => GameSession.Find(Task + "Label_TaskList") != null, 3));
		m_Session.ServerInput("send 24 1 w:23456 b:3");
		// Entries read as the mission ID followed by the quantity.
		Assert.True(m_Session.StepUntil(() => GameSession.LabelText(Task + "Label_TaskList").Contains("任務 23456 : 3"), 3));
		m_Session.ServerInput("send 24 2 w:23456 b:3");
		Assert.True(m_Session.StepUntil(() => !GameSession.LabelText(Task + "Label_TaskList").Contains("任務 23456"), 3));
		m_Session.Run("click " + Task + "Btn_Close");
		Assert.Null(GameSession.Find(Task));
	}

	// 點背包格顯示物品資訊，主畫面的使用鈕 → 23-15 (格子 數量 對象 種類)
	[Fact]
	public void UseButtonSends23_15()
	{
		OpenItemForm();
		int iIdx = GiveItem(30001, 3);
		m_Session.Run("click " + Form + "Equip/" + iIdx);
		Assert.Equal("藥水", GameSession.LabelText("UI Root/Form_Main/PopItemInfo/Label_PopName"));
		m_Session.Run("click UI Root/Form_Main/PopItemInfo/Btn_Use");
		// The same 23-15 layout as the hotkey: slot, quantity 01, two zero bytes.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=23 kind=15 bytes=" + iIdx.ToString("X2") + " 01 00 00", 3));
	}

	[Fact]
	public void TrashCanSends23_3AndConfirms23_124()
	{
		OpenItemForm();
		int iIdx = GiveItem(20001, 1);
		m_Session.Run("click " + Form + "Bg_Equipment/Btn_TrashCan");
		// Without a selection, the trash can only shows a message.
		Assert.True(m_Session.StepUntil(() => Shown(" 未選定物品或指定快捷 !! "), 3));
		m_Session.Run("click " + Form + "Equip/" + iIdx);
		m_Session.Run("click " + Form + "Bg_Equipment/Btn_TrashCan");
		// Bytes are the slot, then 01 01.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=23 kind=3 bytes=" + iIdx.ToString("X2") + " 01 01", 3));
		// 伺服器要再確認 (23-212)：警告訊息, 確定 → 23-124
		m_Session.ServerInput("send 23 212 b:0 b:" + iIdx + " w:20001 b:0");
		// 23-212 makes the client warn with the item name and count before the final 23-124.
		Assert.True(m_Session.StepUntil(() => (GameSession.LabelText("UI Root/Form_WarningMsg/Label_Msg") ?? "").Contains("布衣 1個"), 3));
		m_Session.Run("click UI Root/Form_WarningMsg/Btn_Yes");
		Assert.NotNull(m_Session.WaitServerRecv("recv type=23 kind=124 bytes=" + iIdx.ToString("X2") + " 01 02", 3));
		// Removes the item so the bag matches the server.
		m_Session.ServerInput("send 23 9 b:" + iIdx + " b:1");
	}

	// 15-8 給第 1 隻寵物 小白 (等級 3、信仰 80、武器 皮甲)
	void AddPet()
	{
		// Header for pet 1 with ID 301, level 3 and faith 80, named 小白.
		System.Text.StringBuilder sb = new System.Text.StringBuilder("send 15 8 b:1 w:301 i:100 b:3 i:50 w:20 w:5 w:6 w:7 w:8 w:9 b:0 b:80 b:1 w:0 s:小白");
		for (int i = 0; i < 3; i++) sb.Append(" b:0 i:0");
		// Six equipment records. Record 3 holds 20002, which the window shows in the Hand slot.
		for (int i = 1; i <= 6; i++) sb.Append(" w:" + (i == 3 ? 20002 : 0) + " b:0 b:0 b:0 w:0 f:0 b:0 b:0 w:0");
		m_Session.ServerInput(sb.Append(" b:0 b:0 b:0 b:0").ToString());
		// Npc[1] may be null before the pet arrives, so the wait checks for null before reading
		// ID.
		Assert.True(m_Session.StepUntil(() => WL.InGamePlayer.Npc[1] != null && WL.InGamePlayer.Npc[1].ID == 301, 3));
	}

	// 15-2 刪除第 1 隻寵物
	void RemovePet()
	{
		m_Session.ServerInput("send 15 2 i:1001 b:1");
		// Accepts either a null entry or ID 0 as removed.
		Assert.True(m_Session.StepUntil(() => WL.InGamePlayer.Npc[1] == null || WL.InGamePlayer.Npc[1].ID == 0, 3));
	}

	// 有寵物時右箭頭切到寵物 (名字、等級), 左箭頭切回玩家
	[Fact]
	public void ArrowsSwitchBetweenPlayerAndPet()
	{
		AddPet();
		OpenItemForm();
		m_Session.Run("click " + Stuff + "Btn_ChangeCharacter/Btn_RightArrow");
		Assert.Equal("小白", GameSession.LabelText(Stuff + "PlayerInfo/Label_PlayerName"));
		Assert.Equal("3", GameSession.LabelText(Stuff + "PlayerInfo/Label_Lv"));
		// The pet view has no gold label.
		Assert.Null(GameSession.Find(Stuff + "Label_Gold"));
		Assert.Equal("20002", GameSession.Find(Stuff + "Equipments/Hand/ItemPic").GetComponent<UISprite>().spriteName);
		m_Session.Run("click " + Stuff + "Btn_ChangeCharacter/Btn_LeftArrow");
		Assert.Equal("勇者", GameSession.LabelText(Stuff + "PlayerInfo/Label_PlayerName"));
		Assert.Equal(WL.InGamePlayer.Gold.ToString(), GameSession.LabelText(Stuff + "Label_Gold"));
		// Back on the player, the empty Hand slot shows the NoColor sprite.
		Assert.Equal("NoColor", GameSession.Find(Stuff + "Equipments/Hand/ItemPic").GetComponent<UISprite>().spriteName);
		// Removes the pet so the next test starts without it.
		RemovePet();
	}

	// 快捷列的急救包 (特殊能力 6) 點了先選目標：點自己 → 23-20 (種類 ID 0 玩家 0 0)；出戰的寵物 → 23-20 (… 寵物 1 NpcID)
	[Fact]
	public void HotKeyTargetItemChoosesPlayerOrPetSends23_20()
	{
		const string Slot = "UI Root/Form_Main/Form_HotKey/Bg_HotKey/HotKeyGridParent/1";
		GiveItem(30002, 2);
		m_Session.ServerInput("send 40 1 b:1 w:30002 b:1 b:1");
		Assert.True(m_Session.StepUntil(() => UIHandle.UI_HotKeyForm.GetHotKeyAry(1).ID == 30002, 3));
		m_Session.Run("click " + Slot);
		// A target item waits in the Choosing state instead of sending right away.
		Assert.Equal(Game.Type.E_HotKeyState.Choosing, UIHandle.UI_HotKeyForm.HotKeyState);
		Assert.True(m_Session.StepUntil(() => Shown("請選擇目標"), 3));
		m_Session.Run("click Map/Role1001");
		// The bytes are 01, 32 75 = 30002, 00, target 02 for the player, then zeros.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=23 kind=20 bytes=01 32 75 00 02 00 00 00 00 00", 3));
		Assert.Equal(Game.Type.E_HotKeyState.None, UIHandle.UI_HotKeyForm.HotKeyState);
		AddPet();
		// 19-1 with the pet's ID 301 puts it on the map as FNpc_1001_1.
		m_Session.ServerInput("send 19 1 i:301");
		Assert.True(m_Session.StepUntil(() => GameSession.Find("Map/FNpc_1001_1") != null, 3));
		m_Session.Run("click " + Slot);
		m_Session.Run("click Map/FNpc_1001_1");
		// The target is 04 for a pet, then pet index 01, then 2D 01 = 301, the pet's ID.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=23 kind=20 bytes=01 32 75 00 04 01 2D 01 00 00", 3));
		RemovePet();
	}
}
