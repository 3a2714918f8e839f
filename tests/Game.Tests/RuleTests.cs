/*
 * Tests the rules under the game logic. The socket tests open a loopback TcpListener, write raw
 * bytes from the server side and read messages back with Pop, which polls PopStringMsg. The
 * remaining tests feed "send" lines to the shared GameSession and step frames until bag, bank,
 * gold or saved settings match. GameSession.Shared and its player persist across tests, so each
 * test that changes them restores a clean state: the bag, bank and settings tests in finally
 * blocks, and the gold test with a final 26-4.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Game.Connect;
using Game.Data;
using Game.Logic;
using Game.Type;
using UnityEngine;
using Xunit;

// 工作底下的規則：封包切割、短封包、背包堆疊、錢莊格數、資料表、自動練功存檔
public class RuleTests
{
	/// <summary>
	/// Twelve zeroed fields appended after the ID and quantity of each 23-6 and 30-x item record.
	/// </summary>
	const string C_Fields = " b:0 b:0 b:0 i:0 w:0 w:0 i:0 i:0 b:0 b:0 w:0 w:0";
	readonly GameSession m_S = GameSession.Shared;

	// 連上一個自己開的 TcpListener，傳回 GameSocket 與伺服器端的 Socket
	static GameSocket Open(out Socket sServer)
	{
		// Port 0 lets the system choose a free port, which is then read from LocalEndpoint.
		TcpListener tListen = new TcpListener(IPAddress.Loopback, 0);
		tListen.Start();
		GameSocket cSocket = new GameSocket(true);
		cSocket.SetConnect("127.0.0.1", (ushort)((IPEndPoint)tListen.LocalEndpoint).Port);
		cSocket.Connect();
		// One connection is accepted and then listening stops. The accepted socket stays open for
		// the test.
		sServer = tListen.AcceptSocket();
		tListen.Stop();
		return cSocket;
	}

	static string Pop(GameSocket cSocket, int iMs = 3000)
	{
		string strMsg = null;
		// Polls every 10 ms for up to iMs: 3000 gives 300 tries, 200 gives 20. Returns null if
		// nothing arrived.
		for (int i = 0; i < iMs / 10 && (strMsg = cSocket.PopStringMsg()) == null; i++) Thread.Sleep(10);
		return strMsg;
	}

	[Fact]
	public void SocketCutsOneWriteIntoPackets()
	{
		GameSocket cSocket = Open(out Socket sServer);
		// One write carries two packets. The client yields exactly two messages, and the 200 ms
		// null check shows nothing is left over.
		sServer.Send(new byte[] { 0, 0, 2, 0, 0x1A, 0x01, 3, 0, 0x63, 0x64, 0x65 });
		Assert.Equal("\u001A\u0001", Pop(cSocket));
		Assert.Equal("cde", Pop(cSocket));
		Assert.Null(Pop(cSocket, 200));
		cSocket.Disconnect();
		sServer.Close();
	}

	[Fact]
	public void SocketJoinsPacketSplitAcrossWrites()
	{
		GameSocket cSocket = Open(out Socket sServer);
		// A partial packet across two writes is not surfaced (null after 200 ms) until its
		// remaining bytes arrive.
		sServer.Send(new byte[] { 4 });
		Thread.Sleep(50);
		sServer.Send(new byte[] { 0, 0xE9, 0x03 });
		Assert.Null(Pop(cSocket, 200));
		sServer.Send(new byte[] { 0x00, 0xFF });
		Assert.Equal("\u00E9\u0003\u0000\u00FF", Pop(cSocket));
		cSocket.Disconnect();
		sServer.Close();
	}

	// 伺服器關閉：佇列裡的封包讀完前仍算連線中，讀完才斷
	[Fact]
	public void SocketStaysEnabledUntilQueuedPacketsRead()
	{
		GameSocket cSocket = Open(out Socket sServer);
		sServer.Send(new byte[] { 1, 0, 0x41, 1, 0, 0x42 });
		// The server closes right after sending two packets.
		sServer.Close();
		Assert.Equal("A", Pop(cSocket));
		Thread.Sleep(500);
		// After 500 ms the socket still reports enabled because B is queued. Popping B turns it
		// off.
		Assert.True(cSocket.Enable());
		Assert.Equal("B", cSocket.PopStringMsg());
		Assert.False(cSocket.Enable());
	}

	// 26-1 少了欄位 (金錢只有 2 bytes)：RevMessage 接住，同一幀的下一個封包照樣處理
	[Fact]
	public void ShortPacketSkippedAndNextHandled()
	{
		int iGold = WL.InGamePlayer.Gold;
		// Counting earlier 26-1 lines makes the wait below count only these two.
		int iSent = m_S.ServerLines.Count(l => l.StartsWith("sent type=26 kind=1"));
		// The first packet is short (w instead of i). The second is complete.
		m_S.ServerInput("send 26 1 w:5");
		m_S.ServerInput("send 26 1 i:7");
		for (int i = 0; i < 300 && m_S.ServerLines.Count(l => l.StartsWith("sent type=26 kind=1")) < iSent + 2; i++) Thread.Sleep(10);
		// The extra sleep lets both packets be received before the single Step, so they are
		// handled in the same frame.
		Thread.Sleep(500);
		m_S.Player.Step();
		// Only 7 is added: the short packet changed nothing and did not block the next one.
		Assert.Equal(iGold + 7, WL.InGamePlayer.Gold);
		// 26-4 sets gold back to its value before the test.
		m_S.ServerInput("send 26 4 i:" + iGold);
		Assert.True(m_S.StepUntil(() => WL.InGamePlayer.Gold == iGold, 3));
	}

	// 可堆疊物品一格最多 50，多的放新格；不可堆疊的一格一個
	[Fact]
	public void BagStacksToLimitAndSplitsUnstackable()
	{
		// An empty 23-5 clears the bag, so the slot counts below start from zero.
		m_S.ServerInput("send 23 5");
		Assert.True(m_S.StepUntil(() => WL.InGamePlayer.Thing.All(t => t == null || t.ID == 0), 3));
		try
		{
			// 30+30 of stackable 30001 gives one slot of 50 and one of 10. Two of unstackable
			// 20001 take two slots of 1.
			m_S.ServerInput("send 23 6 w:30001 w:30" + C_Fields);
			m_S.ServerInput("send 23 6 w:30001 w:30" + C_Fields);
			m_S.ServerInput("send 23 6 w:20001 w:2" + C_Fields);
			Assert.True(m_S.StepUntil(() => WL.InGamePlayer.Thing.Count(t => t != null && t.ID == 20001) == 2, 3));
			Assert.Equal(new[] { 10, 50 }, WL.InGamePlayer.Thing.Where(t => t != null && t.ID == 30001).Select(t => (int)t.Quant).OrderBy(q => q));
			Assert.All(WL.InGamePlayer.Thing.Where(t => t != null && t.ID == 20001), t => Assert.Equal(1, t.Quant));
		}
		finally
		{
			// The bag is emptied again even when an assertion failed.
			m_S.ServerInput("send 23 5");
			Assert.True(m_S.StepUntil(() => WL.InGamePlayer.Thing.All(t => t == null || t.ID == 0), 3));
		}
	}

	// 未解鎖只有 5 格：5 格都是滿的藥水時放不進去，解鎖一次後放到第 6 格
	[Fact]
	public void BankRefusesWhenLockedGridsFullThenUsesUnlocked()
	{
		// Five records for slots 1..5, each holding 50 of 30001.
		string strFull = string.Concat(Enumerable.Range(1, 5).Select(i => " b:" + i + " w:30001 b:50" + C_Fields));
		try
		{
			m_S.ServerInput("send 30 1 b:0" + strFull);
			Assert.True(m_S.StepUntil(() => WL.InGamePlayer.BankThing[5].Quant == 50, 3));
			// With the five locked slots full, one more is refused with the bank-full message.
			m_S.ServerInput("send 30 2 w:30001 b:1" + C_Fields);
			Assert.True(m_S.StepUntil(() => Object.FindObjectsOfType<UILabel>().Any(l => l.text == "錢莊物品己達上限,無法再新增"), 3));
			m_S.ServerInput("send 30 11 b:1 b:1");
			Assert.True(m_S.StepUntil(() => CBankThingManage.mbyCurrentReleaseLockCount == 1, 3));
			// After unlocking, slot 6 is still empty, so the refused item was not kept.
			Assert.Equal(0, WL.InGamePlayer.BankThing[6].Quant);
			m_S.ServerInput("send 30 2 w:30001 b:2" + C_Fields);
			Assert.True(m_S.StepUntil(() => WL.InGamePlayer.BankThing[6].Quant == 2, 3));
			// Take(6) covers indexes 0..5, so 250 is the five full stacks unchanged. Slot 6 is
			// outside the sum.
			Assert.Equal(250, WL.InGamePlayer.BankThing.Take(6).Sum(t => t == null ? 0 : t.Quant));
		}
		finally
		{
			WL.GameManager.FlyMsgManager.OnLogoutClear();
			// 30-8 and 30-11 with 0 relock the bank. The wait confirms the lock count is 0 and
			// slot 6 is empty.
			m_S.ServerInput("send 30 8");
			m_S.ServerInput("send 30 11 b:1 b:0");
			Assert.True(m_S.StepUntil(() => CBankThingManage.mbyCurrentReleaseLockCount == 0 && WL.InGamePlayer.BankThing[6].Quant == 0, 3));
		}
	}

	// 下載的資料表：BOM、CRLF、註解與空行略過，空格為 0 / 空字串，列舉可寫名稱或數字
	[Fact]
	public void ItemTableSkipsCommentsAndReadsEmptyAndEnums()
	{
		// Mixes a BOM, CRLF and LF endings, plain and indented comment lines, a blank line, empty
		// cells, an enum given by name and by number, and a comma list.
		string strText = "\uFEFFID\tName\tOverlap\tPrice\tClass\tEquipPic\r\n// 註解\t1\r\n\r\n  // 縮排的註解\n"
			+ "30001\t藥水\t1\t\tluckybag\t0,201\r\n20001\t\t\t7\t5\t\n";
		RTDATA tTable = new RTDATA(Encoding.UTF8.GetBytes(strText), Encoding.UTF8.GetByteCount(strText));
		// Exactly two data rows are read, and the comment and blank lines yield none.
		Assert.True(tTable.NextRow());
		COneItemData cA = new COneItemData(tTable), cB = tTable.NextRow() ? new COneItemData(tTable) : null;
		Assert.False(tTable.NextRow());
		Assert.Equal(new ushort[] { 30001, 20001 }, new[] { cA.ID, cB.ID });
		// Overlap 1 gives CanOverlap. An empty cell reads as 0, so 20001 does not stack.
		Assert.True(cA.CanOverlap && !cB.CanOverlap);
		Assert.Equal(new[] { 0, 7 }, new[] { cA.Price, cB.Price });
		Assert.Equal(new[] { "藥水", "" }, new[] { cA.Name, cB.Name });
		// "luckybag" matches LuckyBag despite case, and 5 is taken as a raw enum value.
		Assert.Equal(new[] { E_ItemClass.LuckyBag, (E_ItemClass)5 }, new[] { cA.Class, cB.Class });
		// "0,201" is split into EquipPic entries.
		Assert.Equal(new ushort[] { 0, 201 }, cA.EquipPic.Take(2));
	}

	// 自動練功的進階設定存進 PlayerPrefs 再讀回，每個欄位都不變
	[Fact]
	public void AdvSettingSurvivesSaveAndLoad()
	{
		CAutoPlayManager cAuto = Flags.AutoPlay;
		// Settings are stored per player ID. The old value is kept so finally can restore it.
		string strKey = "WLF_AutoPlay_" + WL.InGamePlayer.ID, strOld = PlayerPrefs.GetString(strKey);
		// S builds a skill entry with ID 11000+i. For example, S(6) gives 11006, asserted after
		// reload.
		rAutoPlaySkillInfo S(int i, E_ToWho e) { return new rAutoPlaySkillInfo { EIDKind = E_IDKind.SKill, ID = (ushort)(11000 + i), EToWho = e }; }
		rAdvSettingInfo rSet = cAuto.GetAdvSettingInfo(E_AdvSettingKind.Pet);
		// Every field gets a non-default value, so any field lost by Save/Load changes
		// ToSaveStyle.
		rSet.UseAssignSkill = rSet.UseOnRound = rSet.UseOnWhenHPSP = rSet.UseOnWhenHPSP_Enemy = rSet.UseOnDie = true;
		rSet.IDList_Order[1] = S(1, E_ToWho.Player);
		rSet.IDList_Round[2] = new rAutoPlaySkillInfo { EIDKind = E_IDKind.Item, ID = 30001, EToWho = E_ToWho.FollowNpc };
		rSet.ESideType_LessThanHP = E_SideType.FollowNpc;
		rSet.HPValue = 31; rSet.SPValue = 42; rSet.HPValue_Enemy = 53;
		rSet.ID_LessThanHP = S(3, E_ToWho.Player); rSet.ID_LessThanSP = S(4, E_ToWho.FollowNpc);
		rSet.ECompareKind_HP_Enemy = E_CompareKind.MoreThan;
		rSet.ID_LessThanHP_Enemy = S(5, E_ToWho.EnemySide); rSet.ID_OnDie = S(6, E_ToWho.Player);
		string strWant = rSet.ToSaveStyle();
		try
		{
			cAuto.SetAdvSettingInfo(E_AdvSettingKind.Pet, rSet);
			cAuto.Save();
			// Reset clears the in-memory settings, so Load(true) must supply the values from
			// PlayerPrefs.
			cAuto.Reset();
			cAuto.Load(true);
			rAdvSettingInfo rGot = cAuto.GetAdvSettingInfo(E_AdvSettingKind.Pet);
			Assert.Equal(strWant, rGot.ToSaveStyle());
			Assert.Equal(E_CompareKind.MoreThan, rGot.ECompareKind_HP_Enemy);
			Assert.Equal(11006, rGot.ID_OnDie.ID);
		}
		finally
		{
			// Puts back the earlier saved value, or deletes the key when GetString found none.
			// Reloading then leaves the shared Flags.AutoPlay matching storage.
			if (strOld.Length > 0) PlayerPrefs.SetString(strKey, strOld); else PlayerPrefs.DeleteKey(strKey);
			PlayerPrefs.Save();
			cAuto.Reset();
			cAuto.Load(true);
		}
	}
}
