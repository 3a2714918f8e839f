using Game.Logic;
using UnityEngine;
using Xunit;

// 商城、福袋、儲值、商城廣告與交易所
public class ShopTests
{
	/// <summary>
	/// Tests pair Toggle_shopTab_N with the row ShopInfoN under Row, so a page switch is checked
	/// through the row that becomes active.
	/// </summary>
	const string Shop = "UI Root/Form_Shop/", Row = Shop + "shopping_2_shoppoint/Grid_ShopList/";
	/// <summary>
	/// xUnit creates a new instance for each test, so this static flag keeps the menu packets to
	/// one send per process; the session that stored them is shared by all tests.
	/// </summary>
	static bool s_bMenus;
	readonly GameSession m_S = GameSession.Shared;

	// 伺服器送來商城清單 (75/1 綠鑽、75/10 紅利) 與綠鑽 (35/4)，再以主畫面的按鈕開啟商城
	public ShopTests()
	{
		if (!s_bMenus)
		{
			s_bMenus = true;
			m_S.ServerInput("send 75 1 w:3 w:20001 b:1 w:100 b:100 b:0 b:1 w:1 w:30001 b:1 w:50 b:100 b:0 b:3 w:2 w:40001 b:1 w:500 b:100 b:0 b:4 w:3");
			m_S.ServerInput("send 75 10 w:1 w:30001 b:1 w:20 b:100 b:0 b:3 w:4");
			// Waiting for the single 75-10 entry to be stored keeps the first test from starting
			// before both menus have arrived.
			Assert.True(m_S.StepUntil(() => WL.GameManager.ShoppingManager.ItemMenuB5.Count == 1));
		}
		// Reset for every test because the buy test spends points and tests may run in any order.
		SetPoint(300);
		// Only tests that closed the mall need the main-screen button again.
		if (!UIHandle.UI_ShopForm.Visible)
			m_S.Run("click UI Root/Form_Main/Menu/Btn_Shop");
		// 開啟時在第 1 頁，各頁的物品列建好 (未顯示)
		Assert.True(m_S.StepUntil(() => GameSession.Find("UI Root/Form_Shop").transform.Find("shopping_2_shoppoint/Grid_ShopList/ShopInfo5") != null));
	}

	/// <summary>
	/// Sends 35-4 with the new total and waits until the shopping manager holds exactly that value,
	/// so callers can read labels right after.
	/// </summary>
	void SetPoint(uint uPoint)
	{
		m_S.ServerInput("send 35 4 i:" + uPoint + " b:0");
		Assert.True(m_S.StepUntil(() => WL.GameManager.ShoppingManager.SavePoint == uPoint));
	}

	/// <summary>
	/// True only when the object exists and it and all its parents are active; a row that is built
	/// but hidden counts as false.
	/// </summary>
	static bool Active(string strPath) { GameObject go = GameSession.Find(strPath); return go != null && go.activeInHierarchy; }

	[Fact]
	public void MallMenusSwitchByTabAndPointKind()
	{
		Assert.Equal("300", GameSession.LabelText(Shop + "Label_Shoppoint"));
		// Switching page tabs shows only that page's row: ShopInfo2 on page 2 and ShopInfo5 on
		// page 5, never both.
		m_S.Run("click " + Shop + "title_botton2/Toggle_shopTab_2");
		Assert.Equal("布衣", GameSession.LabelText(Row + "ShopInfo2/Label_name"));
		Assert.True(Active(Row + "ShopInfo2") && !Active(Row + "ShopInfo5"));
		m_S.Run("click " + Shop + "title_botton2/Toggle_shopTab_5");
		Assert.True(Active(Row + "ShopInfo5") && !Active(Row + "ShopInfo2"));
		// The bonus toggle replaces the whole points list with the bonus list, whose row comes
		// from the 75-10 menu.
		m_S.Run("click " + Shop + "title_botton1/Toggle_Bouns");
		Assert.True(Active(Shop + "shopping_2_bonus/Grid_ShopList/ShopInfo10") && !Active(Shop + "shopping_2_shoppoint"));
		m_S.Run("click " + Shop + "title_botton1/Toggle_ShopPoint");
		Assert.True(Active(Row + "ShopInfo5"));
	}

	[Fact]
	public void BuyRowSendsTradeApplyAndShowsResult()
	{
		const string Check = Shop + "ChildUI/Check_Form/Background/";
		m_S.Run("click " + Shop + "title_botton2/Toggle_shopTab_5");
		m_S.Run("click " + Row + "ShopInfo5/Btn_Buy");
		// One press of plus takes the count from its starting 1 to 2.
		m_S.Run("click " + Check + "Btn_plus");
		Assert.Equal("2", GameSession.LabelText(Check + "Label_Number"));
		Assert.Equal("[FFFF37]100[FFFFFF]", GameSession.LabelText(Check + "Label_priceunit"));
		m_S.Run("click " + Check + "Btn_Buy");
		// The expected line must equal the whole logged packet, so any change in field order or
		// width breaks it.
		Assert.NotNull(m_S.WaitServerRecv("recv type=75 kind=3 bytes=01 31 75 03 02 02 00"));
		m_S.ServerInput("send 75 3 i:200 i:100 w:30001 b:2");
		Assert.True(m_S.StepUntil(() => GameSession.LabelText(Shop + "Label_Shoppoint") == "200"));
		Assert.False(Active(Shop + "ChildUI/Check_Form"));
		Assert.Contains("[00FF00]購買 藥水2個 成功，扣除綠鑽:100[-]\n[00FF00]剩餘綠鑽:200[-]", GameSession.LabelText("UI Root/Form_Main/ChatMsg/Label_ChatMsg"));
		// A plain item purchase must not add the furniture-stored line to the chat.
		Assert.DoesNotContain("傢俱已存放", GameSession.LabelText("UI Root/Form_Main/ChatMsg/Label_ChatMsg"));
		// 綠鑽不足：開啟儲值視窗
		m_S.Run("click " + Shop + "title_botton2/Toggle_shopTab_4");
		m_S.Run("click " + Row + "ShopInfo4/Btn_Buy");
		// Points are 200 here after the purchase above; page 4 uses the single-item confirm form,
		// and confirming it opens the exchange form.
		m_S.Run("click " + Shop + "ChildUI/Check_Form_single/Background/Btn_Buy");
		Assert.True(m_S.StepUntil(() => UIHandle.UI_ExchangeForm.Visible));
		// Closing the card-kind picker returns to the mall, which must still be visible.
		m_S.Run("click UI Root/Form_Exchange/Sub_ChoseKind/Btn_Close_s");
		Assert.True(m_S.StepUntil(() => UIHandle.UI_ShopForm.Visible));
	}

	// 5. 福袋：第 4 頁福袋的圖示 → 91-1 (物品編號、版本)；91-2 送來內容後顯示內容一覽
	[Fact]
	public void LuckyBagIconShowsContents()
	{
		const string Inside = Shop + "ChildUI/InSide/";
		m_S.Run("click " + Shop + "title_botton2/Toggle_shopTab_4");
		// The icon, not the buy button, is what asks for the bag contents.
		m_S.Run("click " + Row + "ShopInfo4/Icon_Item");
		Assert.NotNull(m_S.WaitServerRecv("recv type=91 kind=1 bytes=41 9C 00"));
		// The contents row is the item name and count joined by X, so count 5 gives 藥水X5.
		m_S.ServerInput("send 91 2 w:40001 b:1 w:30001 b:5");
		Assert.True(m_S.StepUntil(() => GameSession.LabelText(Inside + "Label_Inside") == "幸運福袋內容一覽"));
		Assert.Equal("藥水X5", GameSession.LabelText(Inside + "Panel_BagList/Grid_BagList/OneBagItem(Clone)/Label_name"));
		m_S.Run("click " + Inside + "Btn_close_s_1");
		Assert.False(Active(Inside));
	}

	// 伺服器告知主角的帳號 (1-4，儲值要用)；商城的儲值鈕 → 選卡種 → 打卡號密碼 → 確定
	void EnterCard(string strKindBtn, string strSub, string strNo, string strPass)
	{
		// Form of the chosen card kind; Input_Field, Input_Pass and Btn_Model are expected under
		// it.
		string strCard = "UI Root/Form_Exchange/" + strSub + "/";
		// The top-up button is only pressed after the player object holds the account, so the wait
		// comes first.
		m_S.ServerInput("send 1 4 i:1001 s:" + GameSession.Account);
		Assert.True(m_S.StepUntil(() => WL.InGamePlayer.Account == GameSession.Account));
		m_S.Run("click " + Shop + "Btn_TopUp");
		Assert.True(m_S.StepUntil(() => UIHandle.UI_ExchangeForm.Visible));
		// strKindBtn is the button name inside Sub_ChoseKind, for example "2" for the nine card.
		m_S.Run("click UI Root/Form_Exchange/Sub_ChoseKind/" + strKindBtn);
		m_S.Run("type " + strCard + "Input_Field " + strNo);
		m_S.Run("type " + strCard + "Input_Pass " + strPass);
		m_S.Run("click " + strCard + "Btn_Model");
	}

	// 6. 點數卡儲值：商城的儲值鈕 → 九易卡 → 卡號密碼 → 1-1 (卡種、卡號、密碼)；35-3 顯示伺服器的回答
	[Fact]
	public void NineCardTopUpSendsCardAndShowsAnswer()
	{
		EnterCard("2", "Sub_9Card", "1234567890", "0987654321");
		Assert.NotNull(m_S.WaitServerRecv("recv type=1 kind=1 bytes=03 00 0A 31 32 33 34 35 36 37 38 39 30 0A 30 39 38 37 36 35 34 33 32 31"));
		// Sending the card closes the exchange form and leaves the mall open behind it.
		Assert.True(m_S.StepUntil(() => UIHandle.UI_ShopForm.Visible && !UIHandle.UI_ExchangeForm.Visible));
		m_S.ServerInput("send 35 3 b:3 i:0");
		// The answer appears as a floating label, so every UILabel in the scene is searched for
		// its text.
		Assert.True(m_S.StepUntil(() => System.Array.Exists(Object.FindObjectsOfType<UILabel>(), l => l.text == "卡已用過")));
	}

	// 點數卡儲值 (MyCard)：儲值視窗的 MyCard 點數卡鈕 → 卡號密碼 → 1-1 (卡種 2、卡號、密碼)
	[Fact]
	public void MyCardTopUpSendsCard()
	{
		EnterCard("Btn_MycardCard", "Sub_MyCard", "ABCDE12345", "5432112345");
		// The packet layout matches the nine-card test; only the leading kind byte and the two
		// card strings differ.
		Assert.NotNull(m_S.WaitServerRecv("recv type=1 kind=1 bytes=02 00 0A 41 42 43 44 45 31 32 33 34 35 0A 35 34 33 32 31 31 32 33 34 35"));
		Assert.True(m_S.StepUntil(() => UIHandle.UI_ShopForm.Visible && !UIHandle.UI_ExchangeForm.Visible));
	}

	// 75-13 商城有新消息：主畫面商城鈕上的提示出現，開商城後消失
	[Fact]
	public void ShopHintShownUntilMallOpens()
	{
		const string Hint = "UI Root/Form_Main/Menu/Btn_Shop/ShopHint";
		// The mall is closed first so that opening it again is what must clear the hint.
		m_S.Run("click " + Shop + "Btn_close_s");
		m_S.ServerInput("send 75 13");
		Assert.True(m_S.StepUntil(() => Active(Hint), 3));
		m_S.Run("click UI Root/Form_Main/Menu/Btn_Shop");
		Assert.True(m_S.StepUntil(() => UIHandle.UI_ShopForm.Visible, 3));
		Assert.False(Active(Hint));
	}

	// 8. 愛心精靈盒 (30101)：商城開過後關閉 (視窗刪除)，使用物品 → 商城重新建立並開在第 6 頁
	[Fact]
	public void HeartBoxOpensMallOnTab6()
	{
		m_S.Run("click " + Shop + "Btn_close_s");
		// 23-5 puts item 30101 into bag slot 1, the slot clicked below as Equip/1.
		m_S.ServerInput("send 23 5 b:1 w:30101 b:1 b:0 b:0 b:0 i:0 w:0 w:0 i:0 i:0 b:0 b:0 w:0 w:0");
		Assert.True(m_S.StepUntil(() => WL.InGamePlayer.Thing[1].ID == 30101));
		if (!UIHandle.UI_ItemForm.Visible)
			m_S.Run("click UI Root/Form_Main/Menu/Btn_Item");
		Assert.True(m_S.StepUntil(() => UIHandle.UI_ItemForm.Visible));
		m_S.Run("click UI Root/Form_Equipment/Go_SetActive/Equip/1");
		m_S.Run("click UI Root/Form_Main/PopItemInfo/Btn_Use");
		// Using the box must open the mall with the page 6 toggle on and close the bag.
		Assert.True(m_S.StepUntil(() => UIHandle.UI_ShopForm.Visible && GameSession.Find(Shop + "title_botton2/Toggle_shopTab_6").GetComponent<UIToggle>().value));
		Assert.False(UIHandle.UI_ItemForm.Visible);
		// Back to page 5 so later tests start from the ordinary rows.
		m_S.Run("click " + Shop + "title_botton2/Toggle_shopTab_5");
	}

	// 7. 主畫面的廣告鈕 → 商城廣告 → 前往商城；交易所鈕 → 交易所 → 物品交易
	[Fact]
	public void AdvertOpensMallAndTradeHubOpensTradeItem()
	{
		m_S.Run("click " + Shop + "Btn_close_s");
		Assert.False(UIHandle.UI_ShopForm.Visible);
		m_S.Run("click UI Root/Form_Main/Menu/Btn_ADtoShop");
		Assert.True(m_S.StepUntil(() => Active("UI Root/Form_ADtoShop/Btn_toShop")));
		m_S.Run("click UI Root/Form_ADtoShop/Btn_toShop");
		Assert.True(m_S.StepUntil(() => UIHandle.UI_ShopForm.Visible && !UIHandle.UI_ADToShopForm.Visible));
		m_S.Run("click UI Root/Form_Main/Menu/Btn_Gold");
		Assert.True(m_S.StepUntil(() => Active("UI Root/Form_Gold/Go_SetActive/Btn_TradeItem")));
		m_S.Run("click UI Root/Form_Gold/Go_SetActive/Btn_TradeItem");
		// Row 1 of the item grid must be active, not just the form visible.
		Assert.True(m_S.StepUntil(() => UIHandle.UI_TradeItemForm.Visible && Active("UI Root/Form_TradeItem/ItemGridParent/1")));
		m_S.Run("click UI Root/Form_TradeItem/Btn_Close");
		m_S.Run("click UI Root/Form_Gold/Go_SetActive/Btn_Close");
		Assert.False(UIHandle.UI_TradeItemForm.Visible || UIHandle.UI_GoldForm.Visible);
	}

	// 4. 試穿：第 2 頁衣服的圖示 → 預覽角色穿上、攻擊加成顯示，不送封包；再點一次卸下
	[Fact]
	public void TryOnClothesDressesPreview()
	{
		const string Try = Shop + "TryClothe/", Cloth = Try + "Role(Clone)/ShowBodyContainer/Equip_Body";
		m_S.Run("click " + Shop + "title_botton2/Toggle_shopTab_2");
		// 只數伺服器收到的封包 (它送出的行可能晚到)
		int iLines = System.Array.FindAll(m_S.ServerLines, l => l.StartsWith("recv")).Length;
		// Before the icon click the preview wears no body equipment.
		Assert.False(Active(Cloth));
		m_S.Run("click " + Row + "ShopInfo2/Icon_Item");
		Assert.True(Active(Cloth));
		// Attack shows the base plus the clothing bonus, 0+5, and falls back to 0 when the clothes
		// come off.
		Assert.Equal("0+5", GameSession.LabelText(Try + "Ability_Labels/Label_Atk"));
		m_S.Run("click " + Row + "ShopInfo2/Icon_Item");
		Assert.False(Active(Cloth));
		Assert.Equal("0", GameSession.LabelText(Try + "Ability_Labels/Label_Atk"));
		// The recv count is unchanged, so trying clothes on sent nothing to the server.
		Assert.Equal(iLines, System.Array.FindAll(m_S.ServerLines, l => l.StartsWith("recv")).Length);
	}

	// 3. 鍛造：第 6 頁點身上的衣服 → 鍛造鈕 → 確認 → 75-6 (格子)；75-6 (成功) 更新鍛造等級
	[Fact]
	public void SmithingSendsBeatApplyAndUpdatesLevel()
	{
		const string Smith = Shop + "smithing/";
		// 23-5 puts item 20001 into bag slot 1, which the smithing grid shows as Equip/1.
		m_S.ServerInput("send 23 5 b:1 w:20001 b:1 b:0 b:0 b:0 i:0 w:0 w:0 i:0 i:0 b:0 b:0 w:0 w:0");
		Assert.True(m_S.StepUntil(() => WL.InGamePlayer.Thing[1].ID == 20001));
		m_S.Run("click " + Shop + "title_botton2/Toggle_shopTab_6");
		m_S.Run("click " + Smith + "Equip/1");
		Assert.Equal("鍛造等級：+0", GameSession.LabelText(Smith + "Label_smithLv"));
		// The cost label is padded with leading spaces, so the whole string is compared.
		Assert.Equal("      3", GameSession.LabelText(Smith + "Label_smithCost"));
		m_S.Run("click " + Smith + "Btn_smithing");
		// A warning asks first; only Yes sends the 75-6 request.
		Assert.True(m_S.StepUntil(() => Active("UI Root/Form_WarningMsg/Btn_Yes"), 3));
		m_S.Run("click UI Root/Form_WarningMsg/Btn_Yes");
		Assert.NotNull(m_S.WaitServerRecv("recv type=75 kind=6 bytes=01"));
		// The 75-6 reply must raise BeatLv to 1 and update the level label to +1.
		m_S.ServerInput("send 75 6 b:1 b:1 b:1");
		Assert.True(m_S.StepUntil(() => WL.InGamePlayer.Thing[1].BeatLv == 1 && GameSession.LabelText(Smith + "Label_smithLv") == "鍛造等級：+1", 3));
		// 回到一般分頁 (重建物品列)
		m_S.Run("click " + Shop + "title_botton2/Toggle_shopTab_5");
	}
}
