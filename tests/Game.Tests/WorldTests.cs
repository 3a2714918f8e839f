using Game.Logic;
using Game.Type;
using UnityEngine;
using Xunit;

// 世界：其他玩家、點玩家、地圖 Npc、地上物品、交通工具、動作表情、泡溫泉、迷宮
public class WorldTests
{
	const string C_ClickForm = "UI Root/Form_ClickPlayer";
	readonly GameSession m_cSession = GameSession.Shared;

	// 伺服器送來的封包，等到條件成立
	void Send(string strLine, System.Func<bool> fnDone)
	{
		m_cSession.ServerInput(strLine);
		Assert.True(m_cSession.StepUntil(fnDone, 5), strLine);
	}

	// 5-1 其他玩家進入 : ID 名字 性別 髮型 等級 場景 X Y 方向
	void AddOther(int iPID, string strName, int iX)
	{
		Send("send 5 1 i:" + iPID + " s:" + strName + " b:1 b:1 b:9 w:1 w:" + iX + " w:10 b:2", () => WL.GameManager.HumManage.OtherPlayers.ContainsKey(iPID));
	}

	// 本測試開始後伺服器收到以 strStart 開頭的封包 (找過的行之後)
	int m_iSeen = GameSession.Shared.ServerLines.Length;
	bool Recv(string strStart)
	{
		return m_cSession.StepUntil(delegate
		{
			int iIdx = System.Array.FindIndex(m_cSession.ServerLines, m_iSeen, s => s.StartsWith(strStart));
			if (iIdx >= 0)
				m_iSeen = iIdx + 1;
			return iIdx >= 0;
		}, 3);
	}

	// 其他玩家 (好友才顯示) 由 5-1 進入、6-1 走動、1-1 離線
	[Fact]
	public void OtherPlayerEntersWalksAndLeaves()
	{
		Send("send 14 3 i:2001 b:1", () => WL.GameManager.FriendManager.IsFriend(2001));
		AddOther(2001, "路人", 10);
		Assert.NotNull(GameSession.Find("Map/Role2001"));
		COtherPlayer cOther = WL.GameManager.HumManage.OtherPlayers[2001];
		Assert.Equal("[00FFFFFF]路人", GameSession.LabelText("Map/Role2001/Label"));
		Assert.Equal(new Vector3(10, -10, 0), cOther.Role.transform.localPosition);
		Send("send 6 1 i:2001 w:40 w:10", () => cOther.Role.IsWalking);
		Assert.Equal(E_Pose.Walk, cOther.Role.CurrPose);
		Assert.True(m_cSession.StepUntil(() => !cOther.Role.IsWalking, 3));
		Assert.Equal(40f, cOther.Role.transform.localPosition.x, 1);
		Send("send 1 1 i:2001", () => GameSession.Find("Map/Role2001") == null);
		Assert.False(WL.GameManager.HumManage.OtherPlayers.ContainsKey(2001));
	}

	// 點隊友 : 點玩家視窗顯示等級與名字，加好友送出 14-2
	[Fact]
	public void ClickPlayerAddsFriend()
	{
		AddOther(2002, "隊友", 20);
		Assert.Null(GameSession.Find("Map/Role2002"));
		Send("send 13 13 i:1001 b:1 i:2002", () => GameSession.Find("Map/Role2002") != null);
		Assert.Null(m_cSession.Run("click Map/Role2002"));
		Assert.True(m_cSession.StepUntil(() => GameSession.Find(C_ClickForm) != null, 3));
		Assert.Equal("Lv 9", GameSession.LabelText(C_ClickForm + "/Label_PlayerLv"));
		Assert.Equal("隊友", GameSession.LabelText(C_ClickForm + "/Label_PlayerName"));
		Assert.True(GameSession.Find(C_ClickForm + "/Grid_BtnList/Btn_Team").activeSelf);
		Assert.Null(m_cSession.Run("click " + C_ClickForm + "/Grid_BtnList/Btn_AddFriend"));
		Assert.True(Recv("recv type=14 kind=2 bytes=D2 07 00 00"));
		Assert.True(m_cSession.StepUntil(() => GameSession.Find(C_ClickForm) == null, 1));
	}

	// 點好友的密語鈕：點玩家視窗關閉，主畫面的聊天區切到密語並顯示對象
	[Fact]
	public void ClickPlayerSendMsgSetsPrivateTarget()
	{
		Send("send 14 3 i:2005 b:1", () => WL.GameManager.FriendManager.IsFriend(2005));
		AddOther(2005, "密友", 40);
		Assert.Null(m_cSession.Run("click Map/Role2005"));
		Assert.True(m_cSession.StepUntil(() => GameSession.Find(C_ClickForm) != null, 3));
		Assert.Null(m_cSession.Run("click " + C_ClickForm + "/Grid_BtnList/Btn_SendMsg"));
		Assert.Equal("密友", GameSession.LabelText("UI Root/Form_Main/ChatMsg/Label_PrivateName"));
		Assert.Equal(2, CUI_ChatMsgForm.instance.TabKind);
		Assert.True(m_cSession.StepUntil(() => GameSession.Find(C_ClickForm) == null, 1));
		Send("send 1 1 i:2005", () => !WL.GameManager.HumManage.OtherPlayers.ContainsKey(2005));
	}

	// 玩家清單：主畫面的清單鈕列出附近玩家，點一列開點玩家視窗 (有返回清單鈕)，返回清單再列出
	[Fact]
	public void PlayerListRowOpensClickPlayerAndBack()
	{
		const string List = "UI Root/Form_PlayerList/", Row = List + "List/Player_2006";
		AddOther(2006, "路過", 50);
		Assert.Null(m_cSession.Run("click UI Root/Form_Main/Menu/Btn_PlayerList"));
		Assert.True(m_cSession.StepUntil(() => GameSession.Find(Row) != null, 3));
		Assert.Equal("路過 Lv9", GameSession.LabelText(Row + "/Label_Name"));
		Assert.Null(m_cSession.Run("click " + Row));
		Assert.True(m_cSession.StepUntil(() => GameSession.Find(C_ClickForm + "/Btn_backtolist") != null, 3));
		Assert.Equal("路過", GameSession.LabelText(C_ClickForm + "/Label_PlayerName"));
		Assert.Null(GameSession.Find(List));
		Assert.Null(m_cSession.Run("click " + C_ClickForm + "/Btn_backtolist"));
		Assert.True(m_cSession.StepUntil(() => GameSession.Find(Row) != null && GameSession.Find(C_ClickForm) == null, 3));
		Assert.Null(m_cSession.Run("click " + List + "Btn_Close"));
		Send("send 1 1 i:2006", () => GameSession.Find(List) == null && !WL.GameManager.HumManage.OtherPlayers.ContainsKey(2006));
	}

	// 主畫面的動作鈕開動作表情視窗 : 動作送 32-2 並擺出 (身體圖集有坐姿的圖)，表情送 32-1 並在頭上播放
	[Fact]
	public void PoseAndEmotionButtons()
	{
		const string C_Form = "UI Root/Form_Action/GameObject/";
		Assert.Null(m_cSession.Run("click UI Root/Form_Main/Menu/Btn_Action"));
		Assert.True(m_cSession.StepUntil(() => GameSession.Find(C_Form + "Action/Btn_Action_13") != null, 3));
		Assert.Null(m_cSession.Run("click " + C_Form + "Action/Btn_Action_13"));
		Assert.Equal(E_Pose.Sit, WL.InGamePlayer.Role.CurrPose);
		Assert.True(Recv("recv type=32 kind=2 bytes=2E"));
		Assert.Null(m_cSession.Run("click " + C_Form + "parent_SelectList/Tog_EmotionSelect"));
		Assert.Null(m_cSession.Run("click " + C_Form + "Emotion/Btn_mood_24"));
		Assert.True(Recv("recv type=32 kind=1 bytes=7C"));
		Assert.Equal("E124", GameSession.Find("Map/Role1001/Emotion").GetComponent<UISpriteAnimation>().namePrefix);
		Assert.True(GameSession.Find("Map/Role1001/Emotion").activeSelf);
		Assert.True(m_cSession.StepUntil(() => GameSession.Find("Map/Role1001/Emotion") == null, 3));
	}

	// 主畫面的小地圖鈕開小地圖 : 目前場景的地圖圖集與場景編號、地圖 Npc 的標記，關閉鈕關上；
	// 換場景後，開之前已在的 Npc 與開著時 22-4 進來的 Npc 都有標記
	[Fact]
	public void MiniMapShowsCurrentScene()
	{
		const string C_Form = "UI Root/Form_MiniMap/", C_Mark = C_Form + "Spr_Map/Atlas_Role_3001";
		Cplayer cMain = WL.InGamePlayer;
		System.Action<int> fnScene = delegate(int iScene)
		{
			Send("send 7 0 i:1001 w:" + iScene + " w:6 w:5 b:2", () => cMain.SceneNum == iScene && !WL.GameManager.IsPreparingNextScene && WL.GameManager.InGame && NowScene.CurrMap != null && cMain.Role.transform.parent == NowScene.CurrMap.transform);
		};
		System.Action fnOpen = delegate
		{
			Assert.Null(m_cSession.Run("click UI Root/Form_Main/Menu/Btn_MiniMap"));
			Assert.True(m_cSession.StepUntil(() => UIHandle.UI_MiniMapForm.Visible, 3));
		};
		fnOpen();
		UISprite cMap = GameSession.Find(C_Form + "Spr_Map").GetComponent<UISprite>();
		Assert.True(m_cSession.StepUntil(() => cMap.atlas != null, 3));
		Assert.Equal("MiniMap_1", cMap.spriteName);
		Assert.Equal("1", GameSession.LabelText(C_Form + "Label_Scene"));
		Assert.Null(m_cSession.Run("click " + C_Form + "Btn_Close"));
		Assert.False(UIHandle.UI_MiniMapForm.Visible);
		fnScene(10110);
		fnScene(1);
		Assert.Null(GameSession.Find(C_Mark));
		Send("send 22 4 w:6 w:301 w:80 w:40 b:2 b:8 b:1", () => NowScene.MapNpc(6) != null && NowScene.MapNpc(6).CurrentShowObj.BodySprite.atlas != null);
		fnOpen();
		Assert.True(m_cSession.StepUntil(() => GameSession.Find(C_Mark) != null, 3));
		Assert.NotNull(GameSession.Find(C_Mark).GetComponent<UISprite>().atlas);
		Assert.Null(m_cSession.Run("click " + C_Form + "Btn_Close"));
		fnScene(10110);
		fnScene(1);
		fnOpen();
		Send("send 22 4 w:6 w:301 w:80 w:40 b:2 b:8 b:1", () => GameSession.Find(C_Mark) != null);
		Assert.Null(m_cSession.Run("click " + C_Form + "Btn_Close"));
	}

	// 地上物品 : 23-4 場景物品與 23-3 丟出的物品出現，點一下送 23-2 撿取，伺服器 23-2 移除
	[Fact]
	public void GroundItemShownPickedAndRemoved()
	{
		Game.Logic.CGroundGoodManager cGood = WL.GameManager.GoodManager;
		Send("send 23 4 b:3 w:7 i:31001 w:40 w:30 i:0", () => cGood.GdThing[7] != null && cGood.GdThing[7].ID == 31001);
		Send("send 23 3 w:31001 w:30 w:20 i:0", () => cGood.GdThing[1] != null && cGood.GdThing[1].ID == 31001);
		GameObject goItem = cGood.GdThing[1].GroundThing;
		Assert.Equal(new Vector3(30, -20, 0), goItem.transform.localPosition);
		UICamera.Click(goItem);
		Assert.True(Recv("recv type=23 kind=2 bytes=01 00 00 00"));
		Send("send 23 2 w:1", () => goItem == null);
		Assert.Equal(0, cGood.GdThing[1].ID);
	}

	// 地圖 Npc : 22-4 放上地圖 (身體圖集下載後)，滑過時變亮，點一下送 20-1 要求該 Npc 的事件；22-3 隱藏一段時間後再出現
	[Fact]
	public void MapNpcShownAndClickRunsEvent()
	{
		Send("send 22 4 w:3 w:301 w:60 w:40 b:2 b:8 b:1", () => GameSession.Find("Map/MapNpc_3") != null && GameSession.Find("Map/MapNpc_3").GetComponent<CRoleTriggerCtrl>() != null);
		CNpcAction cNpc = NowScene.MapNpc(3).CurrentShowObj;
		Assert.Equal(301, cNpc.NpcID);
		Assert.Equal(new Vector3(60, -40, 0), cNpc.transform.localPosition);
		Assert.True(m_cSession.StepUntil(() => cNpc.BodySprite.atlas != null, 3));
		Assert.Null(m_cSession.Run("click Map/MapNpc_3"));
		Assert.Equal(1.5f, cNpc.BodySprite.atlas.spriteMaterial.GetFloat("_Bright"));
		Assert.True(Recv("recv type=20 kind=1 bytes=03 00"));
		Assert.True(WL.GameManager.EventManage.DoingEvent);
		Send("send 20 8", () => !WL.GameManager.EventManage.DoingEvent);
		Send("send 22 3 w:3 i:500", () => !cNpc.gameObject.activeSelf);
		Assert.True(m_cSession.StepUntil(() => cNpc.gameObject.activeSelf, 3));
	}

	// 溫泉 : 換到溫泉場景 (5-4)，走進溫泉水域送 23-51 與泡湯動作；121 結束泡湯送 23-52；離開水域不再泡湯
	[Fact]
	public void HotSpringBathing()
	{
		Cplayer cMain = WL.InGamePlayer;
		Send("send 7 0 i:1001 w:10110 w:30 w:30 b:2", () => cMain.SceneNum == 10110 && WL.GameManager.InGame && NowScene.CurrMap != null && cMain.Role.transform.parent == NowScene.CurrMap.transform);
		Send("send 5 4", () => cMain.isSpringGround);
		Send("send 7 0 i:1001 w:10110 w:150 w:150 b:2", () => cMain.isDoBathSpring);
		Assert.True(Recv("recv type=23 kind=51"));
		Assert.True(Recv("recv type=32 kind=2 bytes=42"));
		Assert.Equal(E_Pose.Bath, cMain.Role.CurrPose);
		m_cSession.ServerInput("send 121 0");
		Assert.True(Recv("recv type=23 kind=52"));
		Send("send 7 0 i:1001 w:10110 w:30 w:30 b:2", () => !cMain.isDoBathSpring && cMain.Role.CurrPose == E_Pose.Walk);
		Send("send 7 0 i:1001 w:1 w:6 w:5 b:2", () => cMain.SceneNum == 1 && GameSession.Find("Map/Role1001") != null && GameSession.Find("UI Root/Form_Main/Menu/Btn_Item") != null);
	}

	// 交通工具 : 背包的機車按使用送 15-18，伺服器 15-18 丟出後送 15-10，15-10 騎上並在主畫面顯示 (騎著時別人丟出的也放上)，15-14 耐久度；再按使用送 15-13，伺服器 15-13 收回；23-115 騎上、15-11 下來
	[Fact]
	public void VehicleFromBagRideAndRecycle()
	{
		const string C_Bag = "UI Root/Form_Equipment/Go_SetActive/Equip/", C_Status = "UI Root/Form_Main/TrafficStatus";
		Cplayer cMain = WL.InGamePlayer;
		Send("send 23 6 w:48007 w:1 b:0 b:0 b:0 i:0 w:0 w:0 i:0 i:0 b:0 b:0 w:0 w:0", () => WL.GameManager.ThingManage.FindIDX(48007, false) != 0);
		int iIdx = WL.GameManager.ThingManage.FindIDX(48007, false);
		string strIdx = iIdx.ToString("X2");
		System.Action fnUse = delegate
		{
			Assert.Null(m_cSession.Run("click UI Root/Form_Main/Menu/Btn_Item"));
			Assert.True(m_cSession.StepUntil(() => UIHandle.UI_ItemForm.Visible, 3));
			Assert.Null(m_cSession.Run("click " + C_Bag + iIdx));
			Assert.Null(m_cSession.Run("click UI Root/Form_Main/PopItemInfo/Btn_Use"));
		};
		fnUse();
		Assert.True(Recv("recv type=15 kind=18 bytes=" + strIdx + " 87 BB"));
		m_cSession.ServerInput("send 15 18 b:" + iIdx + " i:1001 w:48007 i:0 i:0");
		Assert.True(Recv("recv type=15 kind=10 bytes=" + strIdx + " 87 BB"));
		Send("send 15 10 b:" + iIdx + " i:1001 w:48007", () => cMain.isTrafficTool == E_TrafficUse.Use);
		Assert.Equal(E_Pose.Riding, cMain.Role.CurrPose);
		Assert.NotNull(GameSession.Find("Map/Role1001/" + CRoleAction.C_ShowTraffic));
		Assert.True(GameSession.Find(C_Status).activeSelf);
		// 騎著時別的玩家 (2009) 丟出的機車也放上地圖
		AddOther(2009, "阿福", 30);
		Send("send 15 18 b:2 i:2009 w:48007 i:0 i:0", () => CTrafficManage.instance.FindIndex(2009, 48007) > 0);
		Send("send 1 1 i:2009", () => !WL.GameManager.HumManage.OtherPlayers.ContainsKey(2009));
		UISlider cBar = GameSession.Find(C_Status + "/Bar_Duration").GetComponent<UISlider>();
		Send("send 15 14 b:" + iIdx + " i:1001 i:900 w:0", () => cBar.value == 0.5f);
		fnUse();
		Assert.True(Recv("recv type=15 kind=13 bytes=" + strIdx + " 87 BB"));
		Send("send 15 13 b:" + iIdx, () => cMain.Traffic == null);
		Assert.False(UIHandle.MainForm.TrafficStatusContainer.activeSelf);
		Assert.Equal(E_Pose.Stand, cMain.Role.CurrPose);
		Send("send 23 115 i:1001 w:48007", () => cMain.TrafficID == 48007 && cMain.Role.CurrPose == E_Pose.Riding);
		Send("send 15 11 b:1 i:1001", () => cMain.Traffic == null && cMain.Role.CurrPose == E_Pose.Stand);
		Send("send 23 9 b:" + iIdx + " b:1", () => cMain.Thing[iIdx].ID == 0);
	}

	// 迷宮 : 換到迷宮場景 (地圖資料有迷宮) 下載迷宮世界，區塊只在畫面中時顯示；主角走遠後兩塊互換
	[Fact]
	public void MazeTilesShownOnlyOnScreen()
	{
		Cplayer cMain = WL.InGamePlayer;
		// Entering scene 10300 at (30,30) builds Map/MazeWorld. The wait is for Block_2, so both
		// blocks exist before their UISprites are fetched.
		Send("send 7 0 i:1001 w:10300 w:30 w:30 b:2", () => cMain.SceneNum == 10300 && GameSession.Find("Map/MazeWorld/Block_2") != null);
		UISprite cNear = GameSession.Find("Map/MazeWorld/Block_1").GetComponent<UISprite>(), cFar = GameSession.Find("Map/MazeWorld/Block_2").GetComponent<UISprite>();
		Assert.True(m_cSession.StepUntil(() => cNear.enabled && !cFar.enabled, 1));
		// Moving along x from 30 to 1500 swaps which block is on screen. Visibility is shown by
		// the UISprite being enabled; the block objects stay in place.
		Send("send 7 0 i:1001 w:10300 w:1500 w:30 b:2", () => !cNear.enabled && cFar.enabled);
		// Returns to scene 1 and waits for the main menu, so later tests on the shared session
		// start from the usual map.
		Send("send 7 0 i:1001 w:1 w:6 w:5 b:2", () => cMain.SceneNum == 1 && GameSession.Find("Map/Role1001") != null && GameSession.Find("UI Root/Form_Main/Menu/Btn_Item") != null);
	}
}
