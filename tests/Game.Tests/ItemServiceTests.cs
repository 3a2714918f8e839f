using Game.Logic;
using Xunit;

// 物品服務：錢莊、賣給商店、合成、針線包、修理、升級、潛力、能力提升、傳送、GPS、藏寶圖、變身
public class ItemServiceTests
{
	const string Bank = "UI Root/Form_Bank";
	readonly GameSession m_Session = GameSession.Shared;

	// 伺服器重送身上物品 (23-5)：第 1 格放 iQuant 個 iID，其餘清空
	void SetBag(int iID, int iQuant)
	{
		m_Session.ServerInput("send 23 5 b:1 w:" + iID + " b:" + iQuant + " b:0 b:0 b:0 i:0 w:0 w:0 i:0 i:0 b:0 b:0 w:0 w:0");
		Assert.True(m_Session.StepUntil(() => WL.InGamePlayer.Thing[1].ID == iID && WL.InGamePlayer.Thing[1].Quant == iQuant));
	}

	// 29-6 開錢莊，點身上物品、存入 → 30-2；伺服器回 30-2 後寄存格子顯示
	[Fact]
	public void BankDepositsSelectedItem()
	{
		SetBag(31001, 3);
		m_Session.ServerInput("send 29 6");
		Assert.True(m_Session.StepUntil(() => GameSession.Find(Bank + "/Bg_Bank/Btn_ToBank") != null));
		Assert.Null(m_Session.Run("click " + Bank + "/BankAbove/1"));
		Assert.Null(m_Session.Run("click " + Bank + "/Bg_Bank/Btn_ToBank"));
		Assert.NotNull(m_Session.WaitServerRecv("recv type=30 kind=2 bytes=01"));
		m_Session.ServerInput("send 30 2 w:31001 b:3 b:0 b:0 b:0 i:0 w:0 w:0 i:0 i:0 b:0 b:0 w:0 w:0");
		Assert.True(m_Session.StepUntil(() => GameSession.LabelText(Bank + "/BankDown/1/quant") == "3"));
		Assert.Equal(31001, WL.InGamePlayer.BankThing[1].ID);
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
		Assert.Equal("30", GameSession.LabelText(Sale + "/Lab_TotalSaleGold"));
		Assert.Null(m_Session.Run("click " + Sale + "/Btn_OK"));
		Assert.NotNull(m_Session.WaitServerRecv("recv type=27 kind=2 bytes=01 01"));
		int iGold = WL.InGamePlayer.Gold;
		m_Session.ServerInput("send 27 6 i:30 b:1 b:3");
		Assert.True(m_Session.StepUntil(() => WL.InGamePlayer.Gold == iGold + 30));
		Assert.Equal(0, WL.InGamePlayer.Thing[1].ID);
	}
}
