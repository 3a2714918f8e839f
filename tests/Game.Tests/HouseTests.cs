using Game.Logic;
using UnityEngine;
using Xunit;

// 住宅：進入住宅場景、放置器具、器具選單
public class HouseTests : System.IDisposable
{
	const string C_House = "GameRoot/House";
	const string C_FurForm = "UI Root/Form_House/Form_Furniture";

	// 一個器具記錄 rdRE_Furniture (57 bytes)：ID X Y Z 方向 容器 內容[11] 次數 費用 樓層 狀態 毀損 保留[7]
	static string Fur(ushort wID, int iX, int iY)
	{
		return "w:" + wID + " i:" + iX + " i:" + iY + " i:1 b:0 w:0" + Repeat(" w:0", 11) + " i:0 i:0 b:0 b:0 b:0" + Repeat(" b:0", 7);
	}

	static string Repeat(string s, int n) { return string.Concat(System.Linq.Enumerable.Repeat(s, n)); }

	// 主角在住宅場景中 (自己的家，家具記錄 62-4 有一張木桌)
	static GameSession InHouse()
	{
		GameSession cSession = GameSession.Shared;
		if (GameSession.Find(C_House) == null)
		{
			Assert.True(cSession.StepUntil(() => Game.Data.DataMgrs.ItemData.IsLoaded));
			cSession.ServerInput("send 7 0 i:1001 w:63501 w:5 w:5 b:2");
			Assert.True(cSession.StepUntil(() => GameSession.Find(C_House + "/Floor/Floor_30,40") != null));
			cSession.ServerInput("send 62 4 i:1001 w:3 " + Fur(39001, 30, 40));
			Assert.True(cSession.StepUntil(() => CUtensilManage.Instance.isOwner() && CUtensilManage.Instance.FurnitureAry[3].ID == 39001));
		}
		return cSession;
	}

	// 每個測試後回到村子 (場景 1)，別的測試照舊
	public void Dispose()
	{
		if (GameSession.Find(C_House) == null) return;
		GameSession.Shared.ServerInput("send 7 0 i:1001 w:1 w:6 w:5 b:2");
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
		Assert.Equal(cFur.Index, WL.GameManager.HouseManager.FloorUtensilIdx[36, 46, 1]);
	}
}
