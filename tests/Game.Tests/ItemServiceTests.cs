/*
 * Drives the item windows from start to finish through one shared GameSession. Each test first
 * rebuilds the bag with a server 23-5 packet. It then opens a window, either by using a bag item
 * or through a server packet, and clicks or drags UI paths by name. Next it checks the bytes the
 * client sends and feeds in the server's reply. StepUntil and WaitServerRecv poll the session, so
 * each assert passes only after the client has handled the input. SetBag, UseItem, Confirm and
 * Shown wrap the steps that repeat.
 */
using System.Linq;
using Game.Logic;
using Xunit;

// 物品服務：錢莊、賣給商店、合成、針線包、修理、升級、潛力、能力提升、傳送、GPS、藏寶圖、變身、木人玩偶、便攜倉庫
public class ItemServiceTests
{
	/// <summary>
	/// Root of the bank window, used both when a server packet opens it and when the portable
	/// warehouse item opens it.
	/// </summary>
	const string Bank = "UI Root/Form_Bank";
	/// <summary>
	/// One session shared by every test, so bag contents and open windows carry over from one test
	/// to the next. No constructor resets them, so each test calls SetBag first.
	/// </summary>
	readonly GameSession m_Session = GameSession.Shared;

	// 伺服器重送身上物品 (23-5)：第 1 格放 iQuant 個 iID，其餘清空
	void SetBag(int iID, int iQuant)
	{
		// 23-5 replaces the whole bag, so this one record in slot 1 empties every other slot. The
		// fields after ID and quantity are sent as zero, so the item is undamaged.
		m_Session.ServerInput("send 23 5 b:1 w:" + iID + " b:" + iQuant + " b:0 b:0 b:0 i:0 w:0 w:0 i:0 i:0 b:0 b:0 w:0 w:0");
		// Waits for both ID and quantity in slot 1. This keeps later steps from acting on the bag
		// left by an earlier test.
		Assert.True(m_Session.StepUntil(() => WL.InGamePlayer.Thing[1].ID == iID && WL.InGamePlayer.Thing[1].Quant == iQuant));
	}

	// 伺服器重送身上物品 (23-5)：依序放 (格子, ID, 數量)，其餘清空
	void SetBag(params (int iIdx, int iID, int iQuant)[] aryItems) { SetBag(0, aryItems); }

	// 同上，每件的耐久損耗為 iDam
	void SetBag(int iDam, params (int iIdx, int iID, int iQuant)[] aryItems)
	{
		// Appends one 23-5 record per tuple, with iDam in the byte after quantity. For example,
		// SetBag(5, (1, 34200, 1), (2, 20002, 1)) sends both slots with damage 5. This is what
		// makes the gear in RepairSendsDamagedGear count as damaged.
		m_Session.ServerInput("send 23 5" + string.Concat(aryItems.Select(t => " b:" + t.iIdx + " w:" + t.iID + " b:" + t.iQuant + " b:" + iDam + " b:0 b:0 i:0 w:0 w:0 i:0 i:0 b:0 b:0 w:0 w:0")));
		// Checks only the IDs of the listed slots, not their quantities.
		Assert.True(m_Session.StepUntil(() => aryItems.All(t => WL.InGamePlayer.Thing[t.iIdx].ID == t.iID)));
	}

	// 主畫面的物品鈕開背包，點格子、再點物品資訊的使用鈕
	void UseItem(int iIdx)
	{
		// Presses the menu button only while the item window is hidden, so back-to-back calls do
		// not press it again.
		if (!UIHandle.UI_ItemForm.Visible)
			m_Session.Run("click UI Root/Form_Main/Menu/Btn_Item");
		Assert.True(m_Session.StepUntil(() => UIHandle.UI_ItemForm.Visible, 3));
		// The children of Equip are named by bag index. Clicking one selects it and shows the
		// item-info popup, whose Use button is pressed next. Run's result is asserted null as the
		// success value.
		Assert.Null(m_Session.Run("click UI Root/Form_Equipment/Go_SetActive/Equip/" + iIdx));
		Assert.Null(m_Session.Run("click UI Root/Form_Main/PopItemInfo/Btn_Use"));
	}

	// 等確認視窗出現並按確定
	void Confirm()
	{
		const string Yes = "UI Root/Form_WarningMsg/Btn_Yes";
		// The dialog can appear a few frames later, or only after a server packet, so this waits
		// for the button before clicking it.
		Assert.True(m_Session.StepUntil(() => GameSession.Find(Yes) != null, 3));
		Assert.Null(m_Session.Run("click " + Yes));
	}

	// 畫面上有這段文字的標籤
	static bool Shown(string strText)
	{
		// Matches the whole label text exactly and checks only active labels, because
		// FindObjectsOfType skips inactive objects.
		return UnityEngine.Object.FindObjectsOfType<UILabel>().Any(l => l.text == strText);
	}

	// 29-6 開錢莊，點身上物品、存入 → 30-2；伺服器回 30-2 後寄存格子顯示；
	// 提領 (30-1) 後伺服器以 30-3 (物品 數量) 或 30-5 (格子 數量) 刪除寄存物品
	[Theory]
	[InlineData("send 30 3 w:31001 b:3")]
	[InlineData("send 30 5 b:1 b:3")]
	public void BankDepositsAndWithdrawsSelectedItem(string strDelete)
	{
		SetBag(31001, 3);
		m_Session.ServerInput("send 29 6");
		Assert.True(m_Session.StepUntil(() => GameSession.Find(Bank + "/Bg_Bank/Btn_ToBank") != null));
		Assert.Null(m_Session.Run("click " + Bank + "/BankAbove/1"));
		Assert.Null(m_Session.Run("click " + Bank + "/Bg_Bank/Btn_ToBank"));
		// Byte 01 is the selected bag slot 1.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=30 kind=2 bytes=01"));
		// 23-9 takes the 3 units out of bag slot 1. This makes the Thing[1].ID == 0 part of the
		// wait below true.
		m_Session.ServerInput("send 23 9 b:1 b:3");
		// 30-2 carries no slot number. The assertion below shows it lands in bank slot 1.
		m_Session.ServerInput("send 30 2 w:31001 b:3 b:0 b:0 b:0 i:0 w:0 w:0 i:0 i:0 b:0 b:0 w:0 w:0");
		// Sent before the wait because the wait also needs the save button's animation to have
		// stopped.
		m_Session.ServerInput("send 30 7");
		Assert.True(m_Session.StepUntil(() => GameSession.LabelText(Bank + "/BankDown/1/quant") == "3" && WL.InGamePlayer.Thing[1].ID == 0 && !UIHandle.UI_BankForm.SaveBtnAnimated));
		Assert.Equal(31001, WL.InGamePlayer.BankThing[1].ID);
		// 存走的格子不再是選取的：再按存入只給訊息
		Assert.Null(m_Session.Run("click " + Bank + "/Bg_Bank/Btn_ToBank"));
		// The deposited slot is now empty and no longer selected, so pressing Btn_ToBank only
		// shows a prompt and sends nothing.
		Assert.True(m_Session.StepUntil(() => Shown("請在上方選擇想要儲存的物品"), 3));
		// 提領 (30-1)；伺服器刪除寄存物品後，再按提領只給訊息
		Assert.Null(m_Session.Run("click " + Bank + "/BankDown/1"));
		Assert.Null(m_Session.Run("click " + Bank + "/Bg_Bank/Btn_ToBody"));
		// Byte 01 is bank slot 1.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=30 kind=1 bytes=01"));
		// Both InlineData forms remove the 3 units of 31001 from bank slot 1. One names them by
		// item and count, the other by slot and count.
		m_Session.ServerInput(strDelete);
		m_Session.ServerInput("send 30 6");
		Assert.True(m_Session.StepUntil(() => WL.InGamePlayer.BankThing[1].ID == 0 && !UIHandle.UI_BankForm.DrawBtnAnimated));
		Assert.Null(m_Session.Run("click " + Bank + "/Bg_Bank/Btn_ToBody"));
		Assert.True(m_Session.StepUntil(() => Shown("請在下方選擇想要提領的物品"), 3));
		// A 0.5 wait returning null shows that the second withdraw press sent no type-30 packet.
		Assert.Null(m_Session.WaitServerRecv("recv type=30", 0.5));
		Assert.Null(m_Session.Run("click " + Bank + "/Bg_Bank/Btn_Close1"));
	}

	// 29-6 開錢莊，把身上的布衣 (不會疊上別的寄存物品) 拖到寄存第 3 格 → 30-4 (目標 來源)；伺服器回 30-4 後放進寄存格子
	[Fact]
	public void BankDepositsDraggedItem()
	{
		SetBag(20001, 1);
		m_Session.ServerInput("send 29 6");
		Assert.True(m_Session.StepUntil(() => GameSession.Find(Bank + "/Bg_Bank/Btn_ToBank") != null));
		Assert.Null(m_Session.Run("drag " + Bank + "/BankAbove/1 " + Bank + "/BankDown/3"));
		// Bytes 03 01 are the target bank slot 3 and then the source bag slot 1.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=30 kind=4 bytes=03 01", 3));
		// The server's 30-4 names the target slot (3) and the full item record to place there.
		m_Session.ServerInput("send 30 4 b:3 w:20001 b:1 b:0 b:0 b:0 i:0 w:0 w:0 i:0 i:0 b:0 b:0 w:0 w:0");
		Assert.True(m_Session.StepUntil(() => WL.InGamePlayer.BankThing[3].ID == 20001, 3));
		Assert.Null(m_Session.Run("click " + Bank + "/Bg_Bank/Btn_Close1"));
	}

	// 27-3 開賣給商店，點物品 (總價更新)、確定 → 27-2 格子與商店種類；27-6 加金錢
	[Fact]
	public void SaleToNpcSellsSelectedItem()
	{
		const string Sale = "UI Root/Form_SaleToNpc/Go_SetActive";
		SetBag(31001, 3);
		m_Session.ServerInput("send 27 3");
		Assert.True(m_Session.StepUntil(() => GameSession.Find(Sale + "/Btn_OK") != null));
		Assert.Null(m_Session.Run("click " + Sale + "/SaleToNpc/1"));
		// The total shows 30 for the three units of 31001. SellButtonConfirmsAndSends27_3 shows 20
		// for two units of the same item.
		Assert.Equal("30", GameSession.LabelText(Sale + "/Lab_TotalSaleGold"));
		Assert.Null(m_Session.Run("click " + Sale + "/Btn_OK"));
		// Bytes 01 01 are bag slot 1 and the shop kind.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=27 kind=2 bytes=01 01"));
		int iGold = WL.InGamePlayer.Gold;
		// 27-6 carries the gold (30), then the bag slot (1) and quantity (3). So the gold rises by
		// 30 and slot 1 is emptied.
		m_Session.ServerInput("send 27 6 i:30 b:1 b:3");
		Assert.True(m_Session.StepUntil(() => WL.InGamePlayer.Gold == iGold + 30));
		Assert.Equal(0, WL.InGamePlayer.Thing[1].ID);
		Assert.Null(m_Session.Run("click " + Sale + "/Btn_Close"));
	}

	// 使用魔晶石開合成視窗 (魔晶石已選)，點裝備、合成 → 23 種類 14；23-77 鑲嵌完成
	[Fact]
	public void CompoundInlaysSparIntoEquip()
	{
		const string Compound = "UI Root/Form_Compound/Go_SetActive/";
		SetBag((1, 35001, 1), (2, 20001, 1));
		UseItem(1);
		Assert.True(m_Session.StepUntil(() => GameSession.Find(Compound + "Bg_Compound/Btn_Compound") != null, 3));
		// The spar in slot 1 is already selected when the window opens, so clicking slot 2 adds
		// the gear as the second material. Material2's quantity label becomes 1.
		Assert.Null(m_Session.Run("click " + Compound + "Compound/2"));
		Assert.Equal("1", GameSession.LabelText(Compound + "Box/Material2/quant"));
		Assert.Null(m_Session.Run("click " + Compound + "Bg_Compound/Btn_Compound"));
		Assert.NotNull(m_Session.WaitServerRecv("recv type=23 kind=14 bytes=02 01 02", 3));
		// 23-77 names the gear slot (2) and the spar ID set as its MagicSparId.
		m_Session.ServerInput("send 23 77 b:2 w:35001");
		Assert.True(m_Session.StepUntil(() => WL.InGamePlayer.Thing[2].MagicSparId == 35001, 3));
		Assert.True(m_Session.StepUntil(() => Shown("紅魔晶石已經鑲嵌到[ 布衣 ]"), 3));
		Assert.Null(m_Session.Run("click " + Compound + "Bg_Compound/Btn_Close1"));
	}

	// 使用針線包開視窗 (用後面的格子：關閉後格子的選取不會清掉)，拖造型 (確認) 與數值裝備到格子 (拖出格子就取消、再拖回)、
	// 確定 (確認) → 23-105；回 23-105 設定造型
	[Fact]
	public void SewingKitSetsModeling()
	{
		const string Sewing = "UI Root/Form_SewingKit/Go_SetActive/";
		SetBag((41, 34167, 1), (42, 20002, 1), (43, 20002, 1));
		UseItem(41);
		Assert.True(m_Session.StepUntil(() => GameSession.Find(Sewing + "Btn_Confirm") != null, 3));
		// Dragging slot 42 onto cell 1 sets the modeling item, and this raises a confirmation.
		Assert.Null(m_Session.Run("drag " + Sewing + "SewingKit/42 " + Sewing + "1"));
		Confirm();
		Assert.Null(m_Session.Run("drag " + Sewing + "SewingKit/43 " + Sewing + "2"));
		Assert.Equal("20002", GameSession.Find(Sewing + "2").GetComponent<UISprite>().spriteName);
		// Dragging cell 2 out onto a label cancels it, which resets its sprite name to "0". The
		// next drag puts the same item back.
		Assert.Null(m_Session.Run("drag " + Sewing + "2 " + Sewing + "Label_NumericalItem"));
		Assert.Equal("0", GameSession.Find(Sewing + "2").GetComponent<UISprite>().spriteName);
		Assert.Null(m_Session.Run("drag " + Sewing + "SewingKit/43 " + Sewing + "2"));
		Assert.Null(m_Session.Run("click " + Sewing + "Btn_Confirm"));
		Confirm();
		// The bytes are 01, then 0x29 = 41 (kit slot), 0x2B = 43 (numerical cell 2), 0x2A = 42
		// (modeling cell 1).
		Assert.NotNull(m_Session.WaitServerRecv("recv type=23 kind=105 bytes=01 29 2B 2A", 3));
		// The reply names slot 43 and modeling 20002, which becomes that item's Modeling value.
		m_Session.ServerInput("send 23 105 b:1 b:43 w:20002");
		Assert.True(m_Session.StepUntil(() => WL.InGamePlayer.Thing[43].Modeling == 20002, 3));
		Assert.True(m_Session.StepUntil(() => Shown("設定造型成功"), 3));
	}

	// 使用修理天秤 (能力 130) 開修理視窗，點損壞的裝備、確定 → 23-84 裝備 ID、格子、天秤格子
	[Fact]
	public void RepairSendsDamagedGear()
	{
		const string Repair = "UI Root/Form_Repair/";
		// Both slots get damage 5, so the leather armour in slot 2 needs repair.
		SetBag(5, (1, 34200, 1), (2, 20002, 1));
		UseItem(1);
		Assert.True(m_Session.StepUntil(() => GameSession.Find(Repair + "Btn_determine") != null, 3));
		Assert.Equal("修理天秤", GameSession.LabelText(Repair + "Label_Title"));
		Assert.Null(m_Session.Run("click " + Repair + "background/parent_Items/parent_Item2"));
		Assert.Null(m_Session.Run("click " + Repair + "Btn_determine"));
		// The bytes are 22 4E = 20002 (little-endian ID), then gear slot 02, then scale slot 01.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=23 kind=84 bytes=22 4E 02 01", 3));
		Assert.True(m_Session.StepUntil(() => Shown("皮甲已修復"), 3));
		Assert.Null(m_Session.Run("click " + Repair + "Btn_Close"));
	}

	// 使用混沌結晶石開強化視窗 (顯示數量)，點裝備、確定 → 23-127 裝備與結晶石格子；23-214 顯示強化後等級
	[Fact]
	public void ConfuseStoneUpgradesGear()
	{
		const string Strengthen = "UI Root/Form_ItemStrengthen/";
		SetBag((1, 36001, 3), (2, 20002, 1));
		UseItem(1);
		Assert.True(m_Session.StepUntil(() => GameSession.Find(Strengthen + "Buttons/Btn_determine") != null, 3));
		// The crystal count label shows the 3 units of 36001 in slot 1.
		Assert.Equal("3", GameSession.LabelText(Strengthen + "Label_crystalNumber"));
		Assert.Null(m_Session.Run("click " + Strengthen + "background/parent_Items/parent_Item2"));
		Assert.Null(m_Session.Run("click " + Strengthen + "Buttons/Btn_determine"));
		// Bytes 02 01 are the gear slot and then the stone slot.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=23 kind=127 bytes=02 01", 3));
		m_Session.ServerInput("send 23 214 b:1 b:1");
		Assert.True(m_Session.StepUntil(() => Shown("強化成功! 目前等級 1"), 3));
		Assert.Null(m_Session.Run("click " + Strengthen + "Buttons/Btn_Close"));
	}

	// 使用潛能結晶開潛能視窗 (數量)，使用 → 23-126 結晶格子與對象；23-213 設定玩家的潛能並更新視窗
	[Fact]
	public void PotentialCrystalRaisesPotential()
	{
		const string Potential = "UI Root/Form_PotentialEnergy/";
		SetBag((1, 34269, 2));
		UseItem(1);
		Assert.True(m_Session.StepUntil(() => GameSession.Find(Potential + "Btn_OK") != null, 3));
		// The label shows the 2 crystals in slot 1.
		Assert.Equal("2", GameSession.LabelText(Potential + "Label_ItemQuant"));
		Assert.Null(m_Session.Run("click " + Potential + "Btn_OK"));
		// Bytes 01 00 are crystal slot 1 and target 0.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=23 kind=126 bytes=01 00", 3));
		// The third field (3) becomes PotentialEnergy, and the open window redraws its label as
		// 3/12.
		m_Session.ServerInput("send 23 213 b:1 b:0 b:3");
		Assert.True(m_Session.StepUntil(() => WL.InGamePlayer.PotentialEnergy == 3, 3));
		Assert.Equal("3/12", GameSession.LabelText(Potential + "Label_Potential"));
		Assert.Null(m_Session.Run("click " + Potential + "Btn_Close"));
	}

	// 使用攻擊強化書 → 184-1 格子；184-2 設定能力值，184-3 顯示「ATK提升N」
	[Fact]
	public void AbilityUpgradeItemRaisesAttack()
	{
		SetBag((1, 34300, 1));
		UseItem(1);
		// Byte 01 is the bag slot of the book.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=184 kind=1 bytes=01", 3));
		// 184-2 sets the stored ATK value (5), which GetAbilityValue returns below. 184-3 with the
		// same numbers produces the on-screen message.
		m_Session.ServerInput("send 184 2 b:1 b:5");
		m_Session.ServerInput("send 184 3 b:1 b:5");
		Assert.True(m_Session.StepUntil(() => Shown("ATK提升5"), 3));
		Assert.Equal(5, WL.GameManager.UpgradeAbilityManage.GetAbilityValue(Game.Type.E_AbilityKind.E_AbilityKind_ATK));
	}

	// 使用二階魔轉球開傳送視窗 (傳送點資料的按鈕)，點傳送點、確認 → 74-5 傳送點、道具格子、道具種類
	[Fact]
	public void TransferItemTeleportsToPoint()
	{
		const string Point = "UI Root/Form_Teleport/ScrollView_Transfer/Grid_BtnList/parent_Transfer01/Btn_complete";
		SetBag((1, 34163, 1));
		UseItem(1);
		Assert.True(m_Session.StepUntil(() => GameSession.Find(Point) != null, 3));
		// The point's button shows the name and coordinates from the teleport point data.
		Assert.Equal("家園", GameSession.LabelText(Point + "/Label_location"));
		Assert.Equal("X:10 Y:20", GameSession.LabelText(Point + "/Label_point"));
		Assert.Null(m_Session.Run("click " + Point));
		Confirm();
		// Bytes 01 01 01 are point 1, item slot 1 and transfer kind 1. The window closes once the
		// packet is sent.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=74 kind=5 bytes=01 01 01", 3));
		Assert.False(UIHandle.TransferForm.Visible);
	}

	// 使用飛天面具 (傳送種類 2) 開傳送視窗，點傳送點、確認 → 74-5 傳送點、道具格子、種類 2；
	// 曼羅幸運箭 (種類 3) 只能去造訪過的：沒造訪過的傳送點點了顯示訊息
	[Fact]
	public void AlderflyAndTransferToolOpenTeleport()
	{
		const string Point = "UI Root/Form_Teleport/ScrollView_Transfer/Grid_BtnList/parent_Transfer01/";
		SetBag((1, 34169, 1), (2, 34435, 1));
		UseItem(1);
		Assert.True(m_Session.StepUntil(() => GameSession.Find(Point + "Btn_complete") != null, 3));
		Assert.Null(m_Session.Run("click " + Point + "Btn_complete"));
		Confirm();
		// The same layout as the magic ball, but the last byte is kind 2 for this item.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=74 kind=5 bytes=01 01 02", 3));
		UseItem(2);
		// The kind-3 item marks an unvisited point with Btn_undone instead of Btn_complete.
		// Clicking it only shows the message and sends no 74-5.
		Assert.True(m_Session.StepUntil(() => GameSession.Find(Point + "Btn_undone") != null, 3));
		Assert.Null(GameSession.Find(Point + "Btn_complete"));
		Assert.Null(m_Session.Run("click " + Point + "Btn_undone"));
		Assert.True(m_Session.StepUntil(() => Shown("未曾造訪過該場景，無法進行傳送"), 3));
		Assert.Null(m_Session.Run("click UI Root/Form_Teleport/Btn_Close"));
		Assert.False(UIHandle.TransferForm.Visible);
	}

	// 使用木人玩偶 → 105-10 格子；105-9 有木人樁的傳送點時問要不要傳送，確定 → 105-9
	[Fact]
	public void KungDollAsksAndTransfersToWoodMan()
	{
		SetBag((1, 34442, 2));
		UseItem(1);
		// Byte 01 is the doll's bag slot.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=105 kind=10 bytes=01", 3));
		// 105-9 from the server makes the client ask about teleporting. After Yes, the client
		// sends its own 105-9.
		m_Session.ServerInput("send 105 9 b:1");
		Assert.True(m_Session.StepUntil(() => (GameSession.LabelText("UI Root/Form_WarningMsg/Label_Msg") ?? "").Contains("家園LV0木人樁"), 3));
		Confirm();
		Assert.NotNull(m_Session.WaitServerRecv("recv type=105 kind=9", 3));
	}

	// 使用便攜倉庫開錢莊 (記下倉庫的格子)，關閉後清掉
	[Fact]
	public void PortableWarehouseOpensBank()
	{
		SetBag((1, 34452, 1), (2, 31001, 3));
		UseItem(1);
		Assert.True(m_Session.StepUntil(() => GameSession.Find(Bank + "/Bg_Bank/Btn_ToBank") != null, 3));
		// The warehouse item's bag slot (1) is stored while the bank is open, and closing resets
		// it to 0.
		Assert.Equal(1, UIHandle.UI_ItemForm.mbyPortableWarehouseIdx);
		// Bag slot 2's three units appear on the bank's bag side.
		Assert.Equal("3", GameSession.LabelText(Bank + "/BankAbove/2/quant"));
		Assert.Null(m_Session.Run("click " + Bank + "/Bg_Bank/Btn_Close1"));
		Assert.Equal(0, UIHandle.UI_ItemForm.mbyPortableWarehouseIdx);
	}

	// 使用武器針線包 (34170) 開武器造型的針線包視窗，拖造型 (確認) 與數值武器到格子，確定時問要不要用武器針線包 → 23-105
	[Fact]
	public void WeaponSewingKitSewsWeapons()
	{
		const string Sewing = "UI Root/Form_SewingKit/Go_SetActive/";
		SetBag((41, 34170, 1), (42, 21001, 1), (43, 21002, 1));
		UseItem(41);
		Assert.True(m_Session.StepUntil(() => GameSession.Find(Sewing + "Btn_Confirm") != null, 3));
		// These labels show the weapon wording, unlike the clothing kit.
		Assert.Equal("造型武器", GameSession.LabelText(Sewing + "Label_ModelingItem"));
		Assert.Equal("數值武器", GameSession.LabelText(Sewing + "Label_NumericalItem"));
		Assert.Null(m_Session.Run("drag " + Sewing + "SewingKit/42 " + Sewing + "1"));
		Confirm();
		Assert.Null(m_Session.Run("drag " + Sewing + "SewingKit/43 " + Sewing + "2"));
		Assert.Equal("21002", GameSession.Find(Sewing + "2").GetComponent<UISprite>().spriteName);
		Assert.Null(m_Session.Run("click " + Sewing + "Btn_Confirm"));
		// The question is matched only at the end of the message with EndsWith, and then Yes is
		// clicked directly.
		Assert.True(m_Session.StepUntil(() => (GameSession.LabelText("UI Root/Form_WarningMsg/Label_Msg") ?? "").EndsWith("確定使用武器針線包?"), 3));
		Assert.Null(m_Session.Run("click UI Root/Form_WarningMsg/Btn_Yes"));
		// The packet layout matches the clothing kit: 01, then slot 41, 43 and 42 in hex. After
		// sending, the window is hidden.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=23 kind=105 bytes=01 29 2B 2A", 3));
		Assert.False(UIHandle.SewingKitForm.Visible);
	}

	// 使用傳送小精靈開 GPS 視窗，定位 (確認) → 74-1；74-1 記下定位點並顯示，箭頭切換定位點，傳送 → 74-2
	[Fact]
	public void GPSLocatesAndDelivers()
	{
		const string GPS = "UI Root/Form_GPS/";
		SetBag((1, 34195, 1));
		UseItem(1);
		Assert.True(m_Session.StepUntil(() => GameSession.Find(GPS + "Btn_Locate") != null, 3));
		Assert.Equal("傳送小精靈", GameSession.LabelText(GPS + "Label_title"));
		Assert.Null(m_Session.Run("click " + GPS + "Btn_Locate"));
		Confirm();
		// Bytes 01 01 are sent after the confirmation.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=74 kind=1 bytes=01 01", 3));
		// The reply stores the location. Its map name and X 10 are shown.
		m_Session.ServerInput("send 74 1 b:1 b:1 w:1 w:10 w:20");
		Assert.True(m_Session.StepUntil(() => GameSession.LabelText(GPS + "Label_location") == "新手村", 3));
		Assert.Equal("X：10", GameSession.LabelText(GPS + "Label_X_Point"));
		Assert.Null(m_Session.Run("click " + GPS + "Btn_Arrow_R"));
		// The right arrow moves to a point that has no data, so the location label is empty. The
		// left arrow goes back before delivering.
		Assert.Equal("", GameSession.LabelText(GPS + "Label_location"));
		Assert.Null(m_Session.Run("click " + GPS + "Btn_Arrow_L"));
		Assert.Null(m_Session.Run("click " + GPS + "Btn_Deliver"));
		// 74-2 is sent with bytes 01 01.
		Assert.NotNull(m_Session.WaitServerRecv("recv type=74 kind=2 bytes=01 01", 3));
	}

	// 使用藏寶圖開啟藏寶圖視窗，點一下就關閉
	[Fact]
	public void TreasureMapOpensAndClosesOnClick()
	{
		SetBag((1, 34441, 1));
		UseItem(1);
		Assert.True(m_Session.StepUntil(() => UIHandle.TreasureMapForm.Visible, 3));
		// Clicking anywhere on the form both hides it and removes it, so Find returns null.
		Assert.Null(m_Session.Run("click UI Root/Form_TreasureMap"));
		Assert.False(UIHandle.TreasureMapForm.Visible);
		Assert.Null(GameSession.Find("UI Root/Form_TreasureMap"));
	}

	// 使用變身道具 (能力 66) → 23-114 [1, 格子]；23-207 設定變身狀態、顯示剩餘時間；變身中再用要確認
	[Fact]
	public void ChangeToolTransformsPlayer()
	{
		SetBag((1, 34500, 2));
		UseItem(1);
		Assert.NotNull(m_Session.WaitServerRecv("recv type=23 kind=114 bytes=01 01", 3));
		m_Session.ServerInput("send 23 207 b:1 b:1");
		// 23-207 with kind 1 sets IsChangeStus to 1. Kind 2 sets the remaining time: 90 minutes
		// shows as 1 hour 30 minutes.
		m_Session.ServerInput("send 23 207 b:2 w:90");
		Assert.True(m_Session.StepUntil(() => WL.InGamePlayer.IsChangeStus == 1 && Shown("變身時間剩餘: 1小時30分鐘"), 3));
		// While transformed, using the item again first needs a confirmation before the same
		// 23-114 is sent.
		UseItem(1);
		Confirm();
		Assert.NotNull(m_Session.WaitServerRecv("recv type=23 kind=114 bytes=01 01", 3));
		// Kind 1 with value 0 ends the transformation.
		m_Session.ServerInput("send 23 207 b:1 b:0");
		Assert.True(m_Session.StepUntil(() => WL.InGamePlayer.IsChangeStus == 0, 3));
	}
}
