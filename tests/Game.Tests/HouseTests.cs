/*
 * Runs house scenarios against the shared game session. Every test calls InHouse, which empties
 * the bag, enters the player's house scene and waits for the starting desk, furniture 3 at
 * (30,40). Dispose sends the player back to scene 1 whenever the house is loaded. Tests place
 * furniture with 62-1 records built by Fur, drive the house forms through clicks and drags, and
 * match the packets the client sends with WaitServerRecv. They then feed the server's replies and
 * wait for the state those replies produce.
 */
using System.Linq;
using System.Threading;
using Game.Logic;
using UnityEngine;
using Xunit;

// 住宅：進入住宅場景、放置器具、器具選單
public class HouseTests : System.IDisposable
{
	/// <summary>
	/// Scene and form paths for Find, click and drag. C_Confirm is the yes/no dialog used before
	/// consuming diamonds or destroying items.
	/// </summary>
	const string C_House = "GameRoot/House";
	const string C_FurForm = "UI Root/Form_House/Form_Furniture";
	const string C_MakeList = "UI Root/Form_House/Form_MakeList";
	const string C_OwnFur = "UI Root/Form_House/Form_OwnFur";
	const string C_Confirm = "UI Root/AC_ShorMsgForm";
	// 放上的器具都叫 Furniture(Clone)：路徑找到的是最先放上、還在的那一個
	const string C_Piece = C_House + "/Furniture(Clone)";

	// 一個器具記錄 rdRE_Furniture (57 bytes)：ID X Y Z 方向 容器 內容[11] 次數 費用 樓層 狀態 毀損 保留[7]
	static string Fur(ushort wID, int iX, int iY)
	{
		// Layout: ID w2, X, Y and Z as i4 (Z fixed at 1), direction b1, container w2, 11 w2, two
		// i4 and three b1, then 7 b1. That adds up to 2+12+1+2+22+8+3+7 = 57 bytes.
		return "w:" + wID + " i:" + iX + " i:" + iY + " i:1 b:0 w:0" + Repeat(" w:0", 11) + " i:0 i:0 b:0 b:0 b:0" + Repeat(" b:0", 7);
	}

	/// <summary>
	/// Joins n copies of s with no separator. Repeat(" w:0", 2) gives " w:0 w:0".
	/// </summary>
	static string Repeat(string s, int n) { return string.Concat(System.Linq.Enumerable.Repeat(s, n)); }

	// 主角在住宅場景中 (預設是自己的家，家具記錄 62-4 有一張木桌)，背包是空的
	static GameSession InHouse(int iOwner = 1001)
	{
		GameSession cSession = GameSession.Shared;
		// Empties the bag with 23-5 so that bag slot numbers and the furniture page start from a
		// known state.
		cSession.ServerInput("send 23 5");
		Assert.True(cSession.StepUntil(() => WL.InGamePlayer.Thing.All(t => t == null || t.ID == 0), 3));
		// iOwner only takes effect when the house is entered here. Dispose leaves the house after
		// each test, so every test normally enters fresh.
		if (GameSession.Find(C_House) == null)
		{
			// Entry is delayed until item data is loaded, which house forms such as the furniture
			// menu draw from.
			Assert.True(cSession.StepUntil(() => Game.Data.DataMgrs.ItemData.IsLoaded));
			// Line count taken before 7-0, so the later check only looks at lines from this entry.
			int iLines = cSession.ServerLines.Length;
			cSession.ServerInput("send 7 0 i:1001 w:63501 w:5 w:5 b:2");
			// 家具記錄在 7-0 之後：遊戲已開始換到住宅場景時才送到 (換場景中的封包先留著)
			Assert.True(cSession.StepUntil(() => WL.GameManager.CurrGameStatus.LoadingStatus != Game.Type.E_LoadingStatus.Complete));
			cSession.ServerInput("send 62 4 i:" + iOwner + " w:3 " + Fur(39001, 30, 40));
			// SpinWait polls the log without stepping frames, so the client does not process
			// packets until the server confirms it sent 62-4.
			Assert.True(SpinWait.SpinUntil(() => cSession.ServerLines.Skip(iLines).Any(l => l.StartsWith("sent type=62 kind=4")), 3000));
			// The house is ready once the floor tile at 30,40 exists and furniture 3, the desk
			// from 62-4, is live.
			Assert.True(cSession.StepUntil(() => GameSession.Find(C_House + "/Floor/Floor_30,40") != null && Live(3) != null));
			cSession.Player.Step();
		}
		return cSession;
	}

	// 每個測試後回到村子 (場景 1)，別的測試照舊
	public void Dispose()
	{
		if (GameSession.Find(C_House) == null) return;
		GameSession.Shared.ServerInput("send 7 0 i:1001 w:1 w:6 w:5 b:2");
		// Ready when the house root is gone and the player's map role object exists.
		Assert.True(GameSession.Shared.StepUntil(() => GameSession.Find(C_House) == null && GameSession.Find("Map/Role1001") != null));
	}

	// 進入住宅：地板與牆由住宅場景建好，住宅視窗載入，新放的器具 (62-1) 放上地板
	[Fact]
	public void EnterHousePlacesFurniture()
	{
		GameSession cSession = InHouse();
		Assert.NotNull(GameSession.Find(C_House + "/Wall/Wall_25,31"));
		Assert.NotNull(GameSession.Find("UI Root/Form_House"));
		cSession.ServerInput("send 62 1 w:7 " + Fur(39001, 35, 45));
		Assert.True(cSession.StepUntil(() => CUtensilManage.Instance.FindUtensilIdx(7) != 0));
		TGdUtensil cFur = CUtensilManage.Instance.UtensilAry[CUtensilManage.Instance.FindUtensilIdx(7)];
		Assert.Equal("39001", cFur.uiSprite.spriteName);
		// A piece placed at 35,45 is found in the floor index at [36,46,1], layer 1.
		Assert.Equal(cFur.Index, WL.GameManager.HouseManager.FloorUtensilIdx[36, 46, 1]);
	}

	// 放一個器具 (62-1) 並傳回它
	static TGdUtensil Place(GameSession cSession, ushort wFurIdx, ushort wID, int iX, int iY)
	{
		cSession.ServerInput("send 62 1 w:" + wFurIdx + " " + Fur(wID, iX, iY));
		// One extra frame after the piece appears, so it is fully set up before the caller clicks
		// or uses it.
		Assert.True(cSession.StepUntil(() => Live(wFurIdx) != null));
		cSession.Player.Step();
		return Live(wFurIdx);
	}

	// 這次進住宅放上的器具 (上次進來的已刪除，仍留在器具陣列中)
	static TGdUtensil Live(ushort wFurIdx)
	{
		ushort wIdx = CUtensilManage.Instance.FindUtensilIdx(wFurIdx);
		// FindUtensilIdx returns 0 when it finds nothing; a null array slot also gives null.
		return wIdx != 0 && CUtensilManage.Instance.UtensilAry[wIdx] != null ? CUtensilManage.Instance.UtensilAry[wIdx] : null;
	}

	// 主人點選器具 (進住宅時 62-4 放上的木桌)：出現器具選單；旋轉送出 62-3 (新方向)，收回背包 (有空位) 送出 62-2
	[Fact]
	public void OwnerRotatesAndGathersFurniture()
	{
		GameSession cSession = InHouse();
		Assert.Null(cSession.Run("click " + C_Piece));
		Assert.Contains("木桌", GameSession.LabelText(C_FurForm + "/Label"));
		Assert.Null(cSession.Run("click " + C_FurForm + "/Btn_Rotate"));
		// The bytes are furniture 3 as 03 00, X 30 (1E 00 00 00), Y 40 (28 00 00 00), layer 1 (01
		// 00 00 00) and direction 1.
		Assert.NotNull(cSession.WaitServerRecv("recv type=62 kind=3 bytes=03 00 1E 00 00 00 28 00 00 00 01 00 00 00 01", 3));
		Assert.Null(GameSession.Find(C_FurForm));
		// The menu closed after rotating, so the desk is clicked again before Gather.
		Assert.Null(cSession.Run("click " + C_Piece));
		Assert.Null(cSession.Run("click " + C_FurForm + "/Btn_Gather"));
		Assert.NotNull(cSession.WaitServerRecv("recv type=62 kind=2 bytes=03 00", 3));
	}

	// 點選器具後按「使用」
	static void Use(GameSession cSession, TGdUtensil cFur)
	{
		// Clicks the object through UICamera rather than by path, because every piece shares the
		// Furniture(Clone) name.
		UICamera.Click(cFur.gameObject);
		Assert.Null(cSession.Run("click " + C_FurForm + "/Btn_OK"));
	}

	// 使用器具：工作台列出 Compound2Data 中它能做的家具；坐上木椅送出 23-71 (器具, 位置 1)，伺服器的 23-75 (器具 0) 站起
	[Fact]
	public void UseFurnitureListsRecipesAndSits()
	{
		GameSession cSession = InHouse();
		// The workbench is furniture 9; its recipe list shows the chair at 10 points.
		Use(cSession, Place(cSession, 9, 39002, 40, 40));
		Assert.True(GameSession.Find(C_MakeList + "/Scroll View/Grid/1").activeInHierarchy);
		Assert.Equal("木椅", GameSession.LabelText(C_MakeList + "/Scroll View/Grid/1/Label"));
		Assert.Equal("10 分", GameSession.LabelText(C_MakeList + "/Scroll View/Grid/1/Label2"));
		Use(cSession, Place(cSession, 10, 39003, 42, 36));
		// Furniture 10 is 0A 00, and 01 is seat position 1; SitHomeIdx then holds 10.
		Assert.NotNull(cSession.WaitServerRecv("recv type=23 kind=71 bytes=0A 00 01", 3));
		Assert.Equal(10, WL.InGamePlayer.SitHomeIdx);
		// 23-75 with furniture 0 stands the player up, and SitHomeIdx returns to 0.
		cSession.ServerInput("send 23 75 i:1001 w:0 b:0");
		Assert.True(cSession.StepUntil(() => WL.InGamePlayer.SitHomeIdx == 0, 3));
	}

	// 伺服器給背包一個物品 (23-6)，傳回格子
	static int GiveItem(GameSession cSession, int iId)
	{
		// Adds exactly one of the item; callers use the returned slot in expected packet bytes.
		cSession.ServerInput("send 23 6 w:" + iId + " w:1 b:0 b:0 b:0 i:0 w:0 w:0 i:0 i:0 b:0 b:0 w:0 w:0");
		Assert.True(cSession.StepUntil(() => WL.GameManager.ThingManage.FindIDX(iId, false) != 0, 3));
		return WL.GameManager.ThingManage.FindIDX(iId, false);
	}

	// 自己的器具頁列出背包中的木桌；拖到地板上送出 62-1 (格子, X, Y, 層 1, 不掛牆)，伺服器的 62-1 把它放上地板
	[Fact]
	public void OwnFurDropsBagItemOnFloor()
	{
		GameSession cSession = InHouse();
		int iSlot = GiveItem(cSession, 39001);
		Assert.Null(cSession.Run("click UI Root/Form_House/Btn_OwnFur"));
		Assert.Equal("1/1", GameSession.LabelText(C_OwnFur + "/Label"));
		Assert.Null(cSession.Run("drag " + C_OwnFur + "/Items/1 " + C_House + "/Floor/Floor_38,42"));
		// The bytes are the slot in hex, X 38 (26 00 00 00), Y 42 (2A 00 00 00), layer 1 and 00
		// for not on a wall, matching the Floor_38,42 drop.
		Assert.NotNull(cSession.WaitServerRecv("recv type=62 kind=1 bytes=" + iSlot.ToString("X2") + " 26 00 00 00 2A 00 00 00 01 00 00 00 00", 3));
		// The server's own 62-1 for furniture 20 is what actually places the desk, which then
		// reports X 38.
		Assert.Equal(38, Place(cSession, 20, 39001, 38, 42).rdFur.X);
	}

	// 自己的器具頁把地板貼紙拖到地板送出 62-10 (格子)，伺服器的 62-14 換上地板；壁紙送出 62-11，62-15 換上牆
	[Fact]
	public void OwnFurDropsStickerAndWallpaper()
	{
		GameSession cSession = InHouse();
		int iSticker = GiveItem(cSession, 39080);
		int iPaper = GiveItem(cSession, 39090);
		Assert.Null(cSession.Run("click UI Root/Form_House/Btn_OwnFur"));
		// The bag was emptied and the sticker was given first, so it is item 1 on the page and the
		// wallpaper is item 2.
		Assert.Null(cSession.Run("drag " + C_OwnFur + "/Items/1 " + C_House + "/Floor/Floor_38,42"));
		Assert.NotNull(cSession.WaitServerRecv("recv type=62 kind=10 bytes=" + iSticker.ToString("X2"), 3));
		cSession.ServerInput("send 62 14 w:39080");
		// The floor sticker changes the floor sprite; wallpaper changes the wall tile at 25,40.
		Assert.True(cSession.StepUntil(() => GameSession.Find(C_House + "/Floor/Sprite(Clone)").GetComponent<UISprite>().spriteName == "39080", 3));
		Assert.Null(cSession.Run("drag " + C_OwnFur + "/Items/2 " + C_House + "/Floor/Floor_38,42"));
		Assert.NotNull(cSession.WaitServerRecv("recv type=62 kind=11 bytes=" + iPaper.ToString("X2"), 3));
		cSession.ServerInput("send 62 15 w:39090");
		Assert.True(cSession.StepUntil(() => GameSession.Find(C_House + "/Wall/Wall_25,40").GetComponent<UISprite>().spriteName == "39090", 3));
	}

	// 製作：在工作台選木椅，零件表列出草藥 2/2；製作送出 64-1 (器具, 第 1 筆, 1 個, 草藥的格子與數量)；
	// 伺服器的 64-1 (排程) 與 64-2 (開始) 讓進度條出現，64-3 (暫停) 收起
	[Fact]
	public void CraftSendsMaterialsAndShowsProgress()
	{
		GameSession cSession = InHouse();
		cSession.ServerInput("send 23 6 w:31001 w:2 b:0 b:0 b:0 i:0 w:0 w:0 i:0 i:0 b:0 b:0 w:0 w:0");
		Assert.True(cSession.StepUntil(() => WL.GameManager.ThingManage.FindIDX(31001, false) != 0, 3));
		int iSlot = WL.GameManager.ThingManage.FindIDX(31001, false);
		Use(cSession, Place(cSession, 9, 39002, 40, 40));
		Assert.Null(cSession.Run("click " + C_MakeList + "/Scroll View/Grid/1"));
		string strParts = "UI Root/Form_House/Form_MakeList2/Scroll View/Grid/1/";
		Assert.Equal("草藥", GameSession.LabelText(strParts + "Label"));
		// The formatted text shows 2 owned in green against 2 needed.
		Assert.Equal("[00AA00FF]2[000000FF] /  2 個", GameSession.LabelText(strParts + "Label2"));
		Assert.Null(cSession.Run("click UI Root/Form_House/Form_MakeList2/Btn_MakeUp"));
		// The packet starts with furniture 9 (09 00) and later carries the herb's slot followed by
		// its quantity 02.
		Assert.NotNull(cSession.WaitServerRecv("recv type=64 kind=1 bytes=09 00 01 00 01 00 00 00 00 00 00 01 " + iSlot.ToString("X2") + " 02 00 00 00 00 00 00 00 00", 3));
		cSession.ServerInput("send 64 1 b:1 w:39003 i:0 b:1");
		cSession.ServerInput("send 64 2 b:1");
		// The progress bar needs both the 64-1 queue entry and the 64-2 start; MakingThingIdx then
		// holds entry 1.
		Assert.True(cSession.StepUntil(() => GameSession.Find("UI Root/Form_House/TimeBar") != null, 3));
		Assert.Equal(1, WL.InGamePlayer.MakingThingIdx);
		cSession.ServerInput("send 64 3 b:1");
		Assert.True(cSession.StepUntil(() => GameSession.Find("UI Root/Form_House/TimeBar") == null, 3));
	}

	// 儲藏室 (50 格)：使用後開倉庫視窗；選上方身上的草藥存入送出 62-18 (器具, 格子)；
	// 伺服器的 62-11 放進倉庫第 1 格，選它提領送出 62-19 (器具, 1)
	[Fact]
	public void StoreRoomSavesAndDraws()
	{
		GameSession cSession = InHouse();
		int iSlot = GiveItem(cSession, 31001);
		Use(cSession, Place(cSession, 12, 39030, 40, 44));
		const string C_Storage = "UI Root/Form_Storage";
		// The storage window lists bag items by slot number under StorageAbove.
		Assert.True(cSession.StepUntil(() => GameSession.Find(C_Storage + "/StorageAbove/" + iSlot) != null, 3));
		Assert.Equal("儲藏室(50格)", GameSession.LabelText(C_Storage + "/Label_Name"));
		Assert.Null(cSession.Run("click " + C_Storage + "/StorageAbove/" + iSlot));
		Assert.Null(cSession.Run("click " + C_Storage + "/Btn_ToStorage"));
		// Furniture 12 (0C 00) followed by the bag slot.
		Assert.NotNull(cSession.WaitServerRecv("recv type=62 kind=18 bytes=0C 00 " + iSlot.ToString("X2"), 3));
		cSession.ServerInput("send 62 11 w:31001 b:1 b:0 b:0 b:0 i:0 w:0 b:1 w:0 f:0 b:0 b:0 w:0 w:0 b:1");
		// The server's 62-11 fills storage grid slot 1; the window then draws it from slot 1.
		Assert.True(cSession.StepUntil(() => Game.Logic.UIHandle.UI_StorageGrid50Form.ItemImage[1].ID == 31001, 3));
		Assert.Null(cSession.Run("click " + C_Storage + "/StorageItems/Grid50/1"));
		Assert.Null(cSession.Run("click " + C_Storage + "/Btn_ToBody"));
		// Draws storage slot 1 back to the body: 0C 00 01.
		Assert.NotNull(cSession.WaitServerRecv("recv type=62 kind=19 bytes=0C 00 01", 3));
	}

	// 立即完成：製作中按 Btn_CompleteMake，確認消耗綠鑽後送出 64-5 (第 1 筆)；伺服器的 64-4 (用了 4 綠鑽) 完成製作、從 10 綠鑽扣掉
	[Fact]
	public void CraftFinishNowForDiamonds()
	{
		GameSession cSession = InHouse();
		Use(cSession, Place(cSession, 9, 39002, 40, 40));
		Assert.Null(cSession.Run("click " + C_MakeList + "/Scroll View/Grid/1"));
		cSession.ServerInput("send 64 1 b:1 w:39003 i:0 b:1");
		cSession.ServerInput("send 64 2 b:1");
		// Waits for entry 1 to be in progress before pressing Btn_CompleteMake.
		Assert.True(cSession.StepUntil(() => WL.InGamePlayer.MakingThingIdx == 1, 3));
		Assert.Null(cSession.Run("click UI Root/Form_House/Btn_CompleteMake"));
		// The confirm text names a cost of 4 diamonds; it is read through "" + so that a missing
		// label gives an empty string.
		Assert.True(cSession.StepUntil(() => ("" + GameSession.LabelText(C_Confirm + "/Label_Msg")).Contains("製作立即完成需消耗[FF0000FF]4綠鑽"), 3));
		Assert.Null(cSession.Run("click " + C_Confirm + "/Btn_Yes"));
		Assert.NotNull(cSession.WaitServerRecv("recv type=64 kind=5 bytes=01", 3));
		// Sets the balance to 10 before 64-4 uses 4, so the expected remainder is 10 − 4 = 6.
		cSession.ServerInput("send 35 4 i:10 b:0");
		cSession.ServerInput("send 64 4 b:1 w:4");
		Assert.True(cSession.StepUntil(() => WL.InGamePlayer.MakingThingIdx == 0 && GameSession.Find("UI Root/Form_House/TimeBar") == null, 3));
		Assert.Equal(6u, WL.GameManager.ShoppingManager.SavePoint);
	}
	// 回收：把地上的木桌 (進來時的器具 3) 拖到回收桶的地板，確認後送出 62-6 (器具, 回收桶)，伺服器的 62-2 收走木桌；
	// 自己的器具頁把背包的木桌拖到回收桶，確認後送出 62-5 (格子, 數量, 回收桶)
	[Fact]
	public void RecycleBagItemAndFurniture()
	{
		GameSession cSession = InHouse();
		int iSlot = GiveItem(cSession, 39001);
		// The trash can is furniture 13 at 40,44. C_Piece still resolves to the desk, the earliest
		// piece still present.
		Place(cSession, 13, 38055, 40, 44);
		Assert.Null(cSession.Run("drag " + C_Piece + " " + C_House + "/Floor/Floor_40,44"));
		Assert.True(cSession.StepUntil(() => ("" + GameSession.LabelText(C_Confirm + "/Label_Msg")).Contains("直接銷毀"), 3));
		Assert.Null(cSession.Run("click " + C_Confirm + "/Btn_Yes"));
		// Furniture 3 (03 00) dropped on the trash can 13 (0D 00).
		Assert.NotNull(cSession.WaitServerRecv("recv type=62 kind=6 bytes=03 00 0D 00", 3));
		cSession.ServerInput("send 62 2 w:3");
		Assert.True(cSession.StepUntil(() => Live(3) == null, 3));
		Assert.Null(cSession.Run("click UI Root/Form_House/Btn_OwnFur"));
		// With the desk removed by 62-2, C_Piece now resolves to the trash can, which is why the
		// bag drop names 13.
		Assert.Null(cSession.Run("drag " + C_OwnFur + "/Items/1 " + C_Piece));
		Assert.True(cSession.StepUntil(() => ("" + GameSession.LabelText(C_Confirm + "/Label_Msg")).Contains("直接銷毀"), 3));
		Assert.Null(cSession.Run("click " + C_Confirm + "/Btn_Yes"));
		// The bytes are the slot, quantity 01 and trash can 0D 00.
		Assert.NotNull(cSession.WaitServerRecv("recv type=62 kind=5 bytes=" + iSlot.ToString("X2") + " 01 0D 00", 3));
	}

	// 主人把地上的木桌 (進來時的器具 3) 拖到別的地板：送出 62-3 (器具, 新 X, 新 Y, 層 1, 方向)，伺服器的 62-3 記下新位置
	[Fact]
	public void OwnerDragsFurnitureToMove()
	{
		GameSession cSession = InHouse();
		Assert.Null(cSession.Run("drag " + C_Piece + " " + C_House + "/Floor/Floor_38,42"));
		// Furniture 3, X 38, Y 42, layer 1 and direction 0, the desk's unchanged direction.
		Assert.NotNull(cSession.WaitServerRecv("recv type=62 kind=3 bytes=03 00 26 00 00 00 2A 00 00 00 01 00 00 00 00", 3));
		cSession.ServerInput("send 62 3 w:3 i:38 i:42 i:1 b:0");
		// FurnitureAry is indexed by furniture number, so entry 3 holds the desk's new X.
		Assert.True(cSession.StepUntil(() => CUtensilManage.Instance.FurnitureAry[3].X == 38, 3));
	}

	// 訪客點器具就直接使用：點木椅送出 23-71，不出現器具選單
	[Fact]
	public void VisitorClickUsesFurniture()
	{
		// Owner 2002 is not the player's PID 1001, so the player enters as a visitor and clicks
		// use the piece directly.
		GameSession cSession = InHouse(2002);
		UICamera.Click(Place(cSession, 10, 39003, 42, 36).gameObject);
		Assert.NotNull(cSession.WaitServerRecv("recv type=23 kind=71 bytes=0A 00 01", 3));
		Assert.Null(GameSession.Find(C_FurForm));
		cSession.ServerInput("send 23 75 i:1001 w:0 b:0");
		Assert.True(cSession.StepUntil(() => WL.InGamePlayer.SitHomeIdx == 0, 3));
	}

	// 使用樓梯送出 62-14 (器具)
	[Fact]
	public void UseStairsSendsFloorChange()
	{
		GameSession cSession = InHouse();
		Use(cSession, Place(cSession, 14, 39040, 44, 40));
		// Furniture 14 is 0E 00.
		Assert.NotNull(cSession.WaitServerRecv("recv type=62 kind=14 bytes=0E 00", 3));
	}

	// 使用大水桶送出 23-55 (屋主, 器具)；伺服器的 23-73 讓主角在這個器具洗澡，23-74 洗完
	[Fact]
	public void UseBathTubBathes()
	{
		GameSession cSession = InHouse();
		Use(cSession, Place(cSession, 15, 39005, 44, 36));
		// Owner 1001 as E9 03 00 00, then furniture 15 as 0F 00.
		Assert.NotNull(cSession.WaitServerRecv("recv type=23 kind=55 bytes=E9 03 00 00 0F 00", 3));
		cSession.ServerInput("send 23 73 i:1001 w:15 b:1");
		// Both fields must be set: the bath flag, and the furniture index 15.
		Assert.True(cSession.StepUntil(() => WL.InGamePlayer.isDoBathinHome && WL.InGamePlayer.isBathFuridx == 15, 3));
		cSession.ServerInput("send 23 74 i:1001 b:0");
		Assert.True(cSession.StepUntil(() => !WL.InGamePlayer.isDoBathinHome, 3));
	}

	// 使用回收桶開回收視窗：選背包的木桌按確定送出 62-5 (格子, 數量, 回收桶)
	[Fact]
	public void UseTrashCanRecyclesSelected()
	{
		GameSession cSession = InHouse();
		int iSlot = GiveItem(cSession, 39001);
		Use(cSession, Place(cSession, 13, 38055, 40, 44));
		// The trash-can window lists bag items as Item plus the slot number, with the quantity
		// under quant.
		Assert.True(cSession.StepUntil(() => GameSession.Find("UI Root/Form_TrashCan/Items/Item" + iSlot) != null, 3));
		Assert.Equal("1", GameSession.LabelText("UI Root/Form_TrashCan/Items/Item" + iSlot + "/quant"));
		Assert.Null(cSession.Run("click UI Root/Form_TrashCan/Items/Item" + iSlot));
		Assert.Null(cSession.Run("click UI Root/Form_TrashCan/Btn_OK"));
		// Slot, quantity 01 and trash can 13 (0D 00), the same bytes as dropping onto the can.
		Assert.NotNull(cSession.WaitServerRecv("recv type=62 kind=5 bytes=" + iSlot.ToString("X2") + " 01 0D 00", 3));
		Assert.Null(cSession.Run("click UI Root/Form_TrashCan/Btn_Close"));
	}

	// 使用女僕：向伺服器要服務清單 76-1 (器具)；伺服器的清單出現在選項視窗，選第 2 項送出 76-2 (器具, 2)
	[Fact]
	public void UseMaidSelectsService()
	{
		GameSession cSession = InHouse();
		Use(cSession, Place(cSession, 16, 39050, 40, 40));
		Assert.NotNull(cSession.WaitServerRecv("recv type=76 kind=1 bytes=10 00", 3));
		// A count of 2 followed by the two option strings.
		cSession.ServerInput("send 76 1 b:2 s:打掃 s:煮飯");
		Assert.True(cSession.StepUntil(() => GameSession.LabelText("UI Root/Form_TalkMsg/Label_Msg") == "女僕能為您做什麼呢?", 3));
		// The option at path Select/1 is sent as 02.
		Assert.Null(cSession.Run("click UI Root/Form_TalkMsg/Select/1"));
		Assert.NotNull(cSession.WaitServerRecv("recv type=76 kind=2 bytes=10 00 02", 3));
	}

	// 使用床：點空格送出 62-43 (器具, 格 1, 隨從 1)；伺服器的 62-43 寄放後格子顯示隨從名字，
	// 再點送出 62-44 取回，伺服器加回隨從 (15-1) 後的 62-44 把寄放的資料放回隨從並清空格子
	[Fact]
	public void UseBedSavesAndTakesFollower()
	{
		GameSession cSession = InHouse();
		Use(cSession, Place(cSession, 17, 39060, 40, 40));
		const string C_Bed = "UI Root/Form_House/Form_BedStorageNpc/";
		// The bed form has no third slot.
		Assert.Null(GameSession.Find(C_Bed + "Slot3"));
		Assert.Null(cSession.Run("click " + C_Bed + "Slot1"));
		// Furniture 17 (11 00), slot 1, follower 1.
		Assert.NotNull(cSession.WaitServerRecv("recv type=62 kind=43 bytes=11 00 01 01", 3));
		int iSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(Game.Type.FNpcRdBuf));
		// The zero padding is sized with Marshal.SizeOf of FNpcRdBuf, so it follows that struct's
		// layout rather than a fixed count.
		cSession.ServerInput("send 62 43 w:17 b:1 b:1 w:301 z:Bobo" + Repeat(" b:0", iSize - 6));
		Assert.True(cSession.StepUntil(() => GameSession.LabelText(C_Bed + "Slot1/Label") == "Bobo", 3));
		Assert.Null(cSession.Run("click " + C_Bed + "Slot1"));
		Assert.NotNull(cSession.WaitServerRecv("recv type=62 kind=44 bytes=11 00 01", 3));
		// The server adds follower 301 first; the index it receives is then sent back in 62-44.
		cSession.ServerInput("send 15 1 i:1001 i:301 b:1 w:11 w:12 w:13 w:14 w:15 b:7 i:0 b:0 i:0 b:0 i:0 b:0 i:0 b:70 w:0 b:0 b:0 b:0");
		Assert.True(cSession.StepUntil(() => CFNpcManager.GetPlayerFNpc(301) != null, 3));
		byte byIdx = CFNpcManager.GetPlayerFNpc(301).Index;
		cSession.ServerInput("send 62 44 w:17 b:1 b:1 b:" + byIdx);
		// After 62-44 the slot label is emptied, and the stored name Bobo is copied onto the
		// follower.
		Assert.True(cSession.StepUntil(() => GameSession.LabelText(C_Bed + "Slot1/Label") == "", 3));
		Assert.Equal("Bobo", WL.InGamePlayer.Npc[byIdx].Name);
		// Removes the follower again so no later test sees it.
		cSession.ServerInput("send 15 2 i:1001 b:" + byIdx);
		Assert.True(cSession.StepUntil(() => WL.InGamePlayer.Npc[byIdx] == null, 3));
	}

	// 小櫥櫃 (5 格)：使用後開倉庫視窗；選身上的草藥存入送出 62-41 (器具, 格子, 櫥櫃第 1 格)；
	// 伺服器的 62-41 放進第 1 格，選它提領送出 62-42 (器具, 1)，伺服器的 62-42 清空
	[Fact]
	public void CupboardSavesAndDraws()
	{
		GameSession cSession = InHouse();
		int iSlot = GiveItem(cSession, 31001);
		Use(cSession, Place(cSession, 18, 39070, 40, 40));
		const string C_Storage = "UI Root/Form_Storage";
		Assert.True(cSession.StepUntil(() => GameSession.Find(C_Storage + "/StorageAbove/" + iSlot) != null, 3));
		Assert.Null(cSession.Run("click " + C_Storage + "/StorageAbove/" + iSlot));
		Assert.Null(cSession.Run("click " + C_Storage + "/Btn_ToStorage"));
		// Furniture 18 (12 00), the bag slot, then cupboard slot 01.
		Assert.NotNull(cSession.WaitServerRecv("recv type=62 kind=41 bytes=12 00 " + iSlot.ToString("X2") + " 01", 3));
		int iSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(Game.Type.rThingBuf));
		// Padding is sized from rThingBuf in the same way as the bed's record.
		cSession.ServerInput("send 62 41 w:18 b:1 b:3 b:0 w:31001 b:1" + Repeat(" b:0", iSize - 4));
		Assert.True(cSession.StepUntil(() => Game.Logic.UIHandle.UI_StorageGrid5Form.ItemImage[1].ID == 31001, 3));
		Assert.Null(cSession.Run("click " + C_Storage + "/StorageItems/Grid5/1"));
		Assert.Null(cSession.Run("click " + C_Storage + "/Btn_ToBody"));
		Assert.NotNull(cSession.WaitServerRecv("recv type=62 kind=42 bytes=12 00 01", 3));
		cSession.ServerInput("send 62 42 w:18 b:1 b:3");
		// The server's 62-42 clears cupboard slot 1 back to ID 0.
		Assert.True(cSession.StepUntil(() => Game.Logic.UIHandle.UI_StorageGrid5Form.ItemImage[1].ID == 0, 3));
	}

	// 儲物箱 (10 格)：使用後開倉庫視窗；伺服器的 62-57 (種類 3) 放進材料櫃第 1 格，選它提領送出 62-57 (種類 4, 器具, 1)
	[Fact]
	public void StoreBoxDraws()
	{
		GameSession cSession = InHouse();
		Use(cSession, Place(cSession, 19, 39132, 40, 40));
		const string C_Storage = "UI Root/Form_Storage";
		Assert.True(cSession.StepUntil(() => GameSession.Find(C_Storage + "/StorageItems/Grid10/1") != null, 3));
		Assert.Equal("材料櫃(10格)", GameSession.LabelText(C_Storage + "/Label_Name"));
		// Kind 3 puts 5 of item 31001 in materials slot 1.
		cSession.ServerInput("send 62 57 b:3 b:1 w:31001 b:5");
		Assert.True(cSession.StepUntil(() => Game.Logic.UIHandle.UI_StorageGrid10Form.ItemImage[1].ID == 31001, 3));
		Assert.Null(cSession.Run("click " + C_Storage + "/StorageItems/Grid10/1"));
		Assert.Null(cSession.Run("click " + C_Storage + "/Btn_ToBody"));
		// Kind 4, then furniture 19 as a single byte 13, then slot 01.
		Assert.NotNull(cSession.WaitServerRecv("recv type=62 kind=57 bytes=04 13 01", 3));
	}
}
