using Game.Logic;
using Game.Show.UI;
using System.Linq;
using Xunit;

// 物品與裝備視窗：開啟、伺服器給物品、使用、賣出、丟棄、加點、裝備、快捷列、金錢與任務
public class ItemTests
{
	const string Form = "UI Root/Form_Equipment/Go_SetActive/";
	const string Stuff = Form + "StateStuffs/";
	readonly GameSession m_Session = GameSession.Shared;

	// 每個測試從空背包開始 (23-5 沒有物品)
	public ItemTests()
	{
		m_Session.ServerInput("send 23 5");
		Assert.True(m_Session.StepUntil(() => WL.InGamePlayer.Thing.All(t => t == null || t.ID == 0), 3));
	}

	// 主畫面的物品鈕開啟物品視窗 (已開就不動)
	CUI_ItemForm OpenItemForm()
	{
		if (!UIHandle.UI_ItemForm.Visible)
			m_Session.Run("click UI Root/Form_Main/Menu/Btn_Item");
		Assert.True(m_Session.StepUntil(() => UIHandle.UI_ItemForm.Visible, 3));
		return UIHandle.UI_ItemForm;
	}

	// 23-6 得到物品：ID 數量 … (價格為 8 位元組)
	void GetItem(int iId, int iQuant)
	{
		m_Session.ServerInput("send 23 6 w:" + iId + " w:" + iQuant + " b:0 b:0 b:0 i:0 w:0 w:0 i:0 i:0 b:0 b:0 w:0 w:0");
	}

	[Fact]
	public void ItemButtonOpensEquipmentForm()
	{
		OpenItemForm();
		Assert.Equal("勇者", GameSession.LabelText(Stuff + "PlayerInfo/Label_PlayerName"));
		Assert.Equal(WL.InGamePlayer.Gold.ToString(), GameSession.LabelText(Stuff + "Label_Gold"));
		Assert.Equal("80 / 100", GameSession.LabelText(Stuff + "Hp_bar/Hp_label"));
	}

	// 畫面上有這段文字的標籤
	static bool Shown(string strText)
	{
		return UnityEngine.Object.FindObjectsOfType<UILabel>().Any(l => l.text == strText);
	}

	// 伺服器給物品並等它放進背包, 傳回格子索引
	int GiveItem(int iId, int iQuant)
	{
		GetItem(iId, iQuant);
		Assert.True(m_Session.StepUntil(() => WL.GameManager.ThingManage.FindIDX(iId, false) != 0, 3));
		return WL.GameManager.ThingManage.FindIDX(iId, false);
	}

	[Fact]
	public void TrashCanSends23_3()
	{
		OpenItemForm();
		int iIdx = GiveItem(20001, 1);
		m_Session.Run("click " + Form + "Bg_Equipment/Btn_TrashCan");
		Assert.True(Shown(" 未選定物品或指定快捷 !! "));
		m_Session.Run("click " + Form + "Equip/" + iIdx);
		m_Session.Run("click " + Form + "Bg_Equipment/Btn_TrashCan");
		Assert.NotNull(m_Session.WaitServerRecv("recv type=23 kind=3 bytes=" + iIdx.ToString("X2") + " 01 01", 3));
		m_Session.ServerInput("send 23 9 b:" + iIdx + " b:1");
	}
}
