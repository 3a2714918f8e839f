// 寵物與隊伍視窗、隊伍、好友、公會、PK 與加入戰鬥
using System.Linq;
using System.Text;
using Game.Logic;
using Game.Type;
using Game.Type.Role;
using Xunit;

/// <summary>
/// Each Fact feeds server messages through the shared session as "send type kind field…" text and
/// steps the game until the client catches up. Fields are typed as b, w, i, f, s or z. It then
/// checks client state, UI labels, or the bytes the client sent back in "recv type= kind= bytes="
/// form. Four-byte IDs in those bytes are little-endian; for example 2002 appears as D2 07 00 00.
/// </summary>
public class PetTeamGuildTests
{
	/// <summary>
	/// One session object is reused by every test, so state left by one Fact carries into the next.
	/// That is why several tests first send 13-4 or 39-10, or close forms, before they start.
	/// </summary>
	readonly GameSession s = GameSession.Shared;
	readonly Cplayer me = WL.InGamePlayer;

	// 15-8 一隻隨從的完整資料：欄位 名字 等級 生命 法力 能力 技能 六件裝備
	static string InitPet(int iIdx, int iNpcID, string strName)
	{
		// Builds a 15-8 message for pet slot iIdx. The leading fixed fields are what the tests
		// later read back: b:3 becomes Lv and w:5 becomes Int, as PetsFromServer asserts. The
		// field order must match the client's 15-8 reader exactly, or every later field shifts.
		StringBuilder sb = new StringBuilder("send 15 8 b:" + iIdx + " w:" + iNpcID + " i:100 b:3 i:50 w:20 w:5 w:6 w:7 w:8 w:9 b:0 b:80 b:1 w:0 s:" + strName);
		// Three skill entries, each a zeroed byte and int pair.
		for (int i = 0; i < 3; i++) sb.Append(" b:0 i:0");
		// Six equipment entries, each made of nine zeroed fields.
		for (int i = 0; i < 6; i++) sb.Append(" w:0 b:0 b:0 b:0 w:0 f:0 b:0 b:0 w:0");
		return sb.Append(" b:0 b:0 b:0 b:0").ToString();
	}

	// 1. 伺服器送來的寵物：初始化、加入、改名、出戰、騎乘、屬性改變、刪除
	[Fact]
	public void PetsFromServer()
	{
		s.ServerInput(InitPet(2, 301, "小白"));
		Assert.True(s.StepUntil(() => me.Npc[2] != null && me.Npc[2].ID == 301));
		// Both sides are boxed in object arrays so one assertion checks all three. The casts are
		// needed because a boxed int 3 is not Equal to a boxed byte 3.
		Assert.Equal(new object[] { "小白", (byte)3, (ushort)5 }, new object[] { me.Npc[2].Name, me.Npc[2].Lv, me.Npc[2].Int });
		// 15-1 加入：能力 等級 經驗 三個技能 忠誠 裝備 運動經驗 轉生 潛能
		s.ServerInput("send 15 1 i:1001 i:302 b:1 w:11 w:12 w:13 w:14 w:15 b:7 i:0 b:0 i:0 b:0 i:0 b:0 i:0 b:70 w:0 b:0 b:0 b:0");
		// 15-1 does not name a slot, so the pet is looked up by its NPC ID 302. Int 13 is the
		// third of the w:11…w:15 fields.
		Assert.True(s.StepUntil(() => CFNpcManager.GetPlayerFNpc(302) != null && CFNpcManager.GetPlayerFNpc(302).Lv == 7));
		Assert.Equal((ushort)13, CFNpcManager.GetPlayerFNpc(302).Int);
		s.ServerInput("send 15 9 i:1001 b:2 z:阿白");
		Assert.True(s.StepUntil(() => me.Npc[2].Name == "阿白"));
		// 19-1 names the pet by NPC ID 301, the pet placed in slot 2, and not by slot.
		s.ServerInput("send 19 1 i:301");
		Assert.True(s.StepUntil(() => me.GoFightNpc == me.Npc[2]));
		// 出戰的寵物畫在地圖上：改名 (15-9) 後名字跟著改，休息 (19-2) 後不再顯示
		UnityEngine.GameObject goPet = me.Npc[2].CurrentShowObj.gameObject;
		Assert.True(goPet.activeSelf);
		s.ServerInput("send 15 9 i:1001 b:2 z:小黑");
		Assert.True(s.StepUntil(() => goPet.transform.Find("Label").GetComponent<UILabel>().text == "小黑"));
		s.ServerInput("send 19 2");
		Assert.True(s.StepUntil(() => me.GoFightNpc == null));
		Assert.False(goPet.activeSelf);
		s.ServerInput("send 15 16 b:2 i:1001 i:301");
		Assert.True(s.StepUntil(() => me.FHorse == me.Npc[2]));
		s.ServerInput("send 15 17 i:1001");
		Assert.True(s.StepUntil(() => me.FHorse == null));
		// Only the resulting Lv of 99 is checked; the other fields of this 8-2 attribute change
		// are not asserted here.
		s.ServerInput("send 8 2 b:4 w:2 b:35 b:1 i:99 i:0");
		Assert.True(s.StepUntil(() => me.Npc[2].Lv == 99));
		s.ServerInput("send 15 2 i:1001 b:2");
		// Either a cleared slot or a zeroed ID counts as removed.
		Assert.True(s.StepUntil(() => me.Npc[2] == null || me.Npc[2].ID == 0));
		Assert.Null(me.GoFightNpc);
	}

	// 1b. 資料檔 Formula.dat：伺服器送來的寵物 (等級 3、體質 7) 的最大生命照公式算出；物品視窗右箭頭切到牠時顯示 "生命 / 最大生命"；
	// 非戰鬥中對牠使用背包的衣服 → 23-17 (隨從 格子)
	[Fact]
	public void PetMaxHpFromFormula()
	{
		const string Stuff = "UI Root/Form_Equipment/Go_SetActive/StateStuffs/";
		s.ServerInput("send 23 5 b:1 w:20001 b:1 b:0 b:0 b:0 i:0 w:0 w:0 i:0 i:0 b:0 b:0 w:0 w:0");
		s.ServerInput(InitPet(1, 302, "阿黑"));
		Assert.True(s.StepUntil(() => me.Npc[1] != null && me.Npc[1].ID == 302));
		Game.Data.COneFormulaData fm = Game.Data.DataMgrs.FormulaData.Current;
		Assert.True(me.Npc[1].MaxHp > 0);
		// With level 3 and constitution 7 the expected value is aW32·3 + aW33·7·3^aW34 + aW35·7 +
		// aBaseHp, rounded to the nearest int.
		Assert.Equal((int)System.Math.Round(fm.aW32 * 3 + fm.aW33 * 7 * System.Math.Pow(3, fm.aW34) + fm.aW35 * 7 + fm.aBaseHp), me.Npc[1].MaxHp);
		// The Visible guard keeps the menu button from being clicked while the form is already
		// showing from an earlier test.
		if (!UIHandle.UI_ItemForm.Visible) s.Run("click UI Root/Form_Main/Menu/Btn_Item");
		Assert.True(s.StepUntil(() => UIHandle.UI_ItemForm.Visible));
		s.Run("click " + Stuff + "Btn_ChangeCharacter/Btn_RightArrow");
		Assert.Equal("阿黑", GameSession.LabelText(Stuff + "PlayerInfo/Label_PlayerName"));
		Assert.Equal(me.Npc[1].HP + " / " + me.Npc[1].MaxHp, GameSession.LabelText(Stuff + "Hp_bar/Hp_label"));
		Assert.True(s.StepUntil(() => me.Thing[1].ID == 20001));
		s.Run("click UI Root/Form_Equipment/Go_SetActive/Equip/1");
		s.Run("click UI Root/Form_Main/PopItemInfo/Btn_Use");
		// 01 01 is the pet slot followed by the bag slot of the used item.
		Assert.NotNull(s.WaitServerRecv("recv type=23 kind=17 bytes=01 01"));
		UIHandle.UI_ItemForm.Disappear();
		// Removes pet slot 1 so later tests that use slot 1 start empty.
		s.ServerInput("send 15 2 i:1001 b:1");
		Assert.True(s.StepUntil(() => me.Npc[1] == null || me.Npc[1].ID == 0));
	}

	/// <summary>
	/// Pet1 is the first pet row of the group form's status grid.
	/// </summary>
	const string Group = "UI Root/Form_Group/", Pet1 = Group + "Grid_Status/FNpc_CtrlState_1/";

	// 從主畫面的隊伍按鈕打開隊伍視窗
	void OpenGroup()
	{
		if (!UIHandle.UI_GroupForm.Visible) s.Run("click UI Root/Form_Main/Menu/Btn_Team");
		Assert.True(s.StepUntil(() => UIHandle.UI_GroupForm.Visible));
	}

	// 2. 隊伍視窗的寵物頁：出戰、騎乘、休息、改名、放逐 (確認後)
	[Fact]
	public void GroupFormPets()
	{
		s.ServerInput(InitPet(1, 303, "小花"));
		Assert.True(s.StepUntil(() => me.Npc[1] != null && me.Npc[1].ID == 303));
		OpenGroup();
		Assert.Equal("小花", GameSession.LabelText(Pet1 + "_NpcName"));
		// The fight and ride buttons sit in the PetStatus panel, which this click shows first.
		s.Run("click " + Pet1 + "Btn_ModifyState");
		s.Run("click " + Pet1 + "PetStatus/Btn_AssignFight");
		// 2F 01 00 00 is NPC ID 303, so the fight request names the pet by NPC ID. The form then
		// closes, which is why it is reopened below.
		Assert.NotNull(s.WaitServerRecv("recv type=19 kind=1 bytes=2F 01 00 00"));
		Assert.False(UIHandle.UI_GroupForm.Visible);
		OpenGroup();
		s.Run("click " + Pet1 + "Btn_ModifyState");
		s.Run("click " + Pet1 + "PetStatus/Btn_AssignRide");
		// The slot byte 01 comes first, followed by NPC ID 303.
		Assert.NotNull(s.WaitServerRecv("recv type=15 kind=16 bytes=01 2F 01 00 00"));
		OpenGroup();
		s.Run("type " + Pet1 + "_NpcName 阿白");
		// Pressing the team button again commits the typed name, and 15-9 goes out for slot 1 with
		// the new name's bytes.
		s.Run("click UI Root/Form_Main/Menu/Btn_Team");
		Assert.NotNull(s.WaitServerRecv("recv type=15 kind=9 bytes=01 AA FC A5 D5"));
		OpenGroup();
		s.Run("click " + Pet1 + "Btn_AssignLeave");
		// The prompt still shows the old name because the server never confirmed the rename.
		Assert.Equal("確定要放逐小花?", GameSession.LabelText("UI Root/Form_TalkMsg/Label_Msg"));
		s.Run("click UI Root/Form_TalkMsg/Btn_Yes");
		Assert.NotNull(s.WaitServerRecv("recv type=15 kind=2 bytes=01"));
	}

	// 3. 隊伍視窗的隊員頁：隊員的名字等級血條，換隊長、踢人、解散，當隊員時離隊
	[Fact]
	public void GroupFormTeam()
	{
		const string Team = Group + "Panel_Players/", Mate = Team + "Grid_PlayerGroup/Player_CtrlState_1/";
		s.ServerInput("send 5 1 i:2002 s:阿明 b:1 b:1 b:8 w:1 w:7 w:5 b:2");
		// With 1001, which is this player, first and 2002 as the member, the client becomes
		// Leader.
		s.ServerInput("send 13 13 i:1001 b:1 i:2002");
		Assert.True(s.StepUntil(() => me.TeamStatus == E_TeamStatus.Leader));
		OpenGroup();
		s.Run("click " + Group + "Buttons/PlayerGroup_1");
		Assert.Equal("阿明", GameSession.LabelText(Mate + "Player_Name"));
		Assert.Equal("Lv 8", GameSession.LabelText(Mate + "Player_Lv"));
		s.Run("click " + Mate + "Btn_Leader");
		// 01 followed by member ID 2002.
		Assert.NotNull(s.WaitServerRecv("recv type=13 kind=5 bytes=01 D2 07 00 00"));
		s.Run("click " + Mate + "Btn_AssugnLeave");
		Assert.NotNull(s.WaitServerRecv("recv type=13 kind=4 bytes=D2 07 00 00"));
		s.Run("click " + Team + "Btn_Disband");
		// Disband carries this player's own ID 1001.
		Assert.NotNull(s.WaitServerRecv("recv type=13 kind=3 bytes=E9 03 00 00"));
		// The roles are swapped so this player becomes a member; the form then offers Leave
		// instead of Disband.
		s.ServerInput("send 13 13 i:2002 b:1 i:1001");
		Assert.True(s.StepUntil(() => GameSession.Find(Team + "Btn_Leave") != null));
		Assert.Null(GameSession.Find(Team + "Btn_Disband"));
		s.Run("click " + Team + "Btn_Leave");
		// Leave carries the leader's ID 2002, not this player's.
		Assert.NotNull(s.WaitServerRecv("recv type=13 kind=3 bytes=D2 07 00 00"));
		s.ServerInput("send 13 4");
		Assert.True(s.StepUntil(() => me.TeamStatus == E_TeamStatus.None));
		Assert.Null(GameSession.Find(Team + "Btn_Leave"));
		// 隊員跟著隊長走 (好友才顯示在地圖上)：隊長走遠後隊員走過去，遠路走得久
		s.ServerInput("send 5 1 i:2008 s:阿強 b:1 b:1 b:8 w:1 w:7 w:5 b:2");
		// The friend entry and the 33-2 switch are both needed for player 2008 to have a Role on
		// the map.
		s.ServerInput("send 14 3 i:2008 b:1");
		s.ServerInput("send 33 2 b:1 b:1");
		Assert.True(s.StepUntil(() => WL.GameManager.HumManage.FindPlayer(2008) != null && WL.GameManager.HumManage.FindPlayer(2008).Role != null));
		CRoleAction cMate = WL.GameManager.HumManage.FindPlayer(2008).Role;
		s.ServerInput("send 13 13 i:1001 b:1 i:2008");
		Assert.True(s.StepUntil(() => cMate.FollowTarget == me.Role.gameObject));
		s.ServerInput("send 7 0 i:1001 w:1 w:200 w:5 b:2");
		Assert.True(s.StepUntil(() => cMate.IsWalking));
		// After 60 steps the mate is still walking, which shows that a long path takes longer than
		// a fixed short move.
		for (int i = 0; i < 60; i++) s.Player.Step();
		Assert.True(cMate.IsWalking);
		Assert.True(s.StepUntil(() => !cMate.IsWalking, 5));
		Assert.Equal(180f, cMate.transform.localPosition.x, 0);
		// Cleanup: leave the team, drop the friend, remove player 2008 and move the leader back to
		// x 6.
		s.ServerInput("send 13 4");
		s.ServerInput("send 14 4 i:2008");
		s.ServerInput("send 1 1 i:2008");
		s.ServerInput("send 7 0 i:1001 w:1 w:6 w:5 b:2");
		Assert.True(s.StepUntil(() => WL.GameManager.HumManage.FindPlayer(2008) == null && me.Role.transform.localPosition.x == 6));
	}

	// 4. 好友：14-2 詢問是否結交 → 同意送 14-2；14-3 加入清單、14-4 刪除，好友視窗跟著變
	[Fact]
	public void Friends()
	{
		const string Row = "UI Root/Form_Friend/List/Friend_1/";
		s.ServerInput("send 5 1 i:2003 s:小美 b:2 b:1 b:9 w:1 w:8 w:5 b:2");
		s.ServerInput("send 14 2 i:2003");
		Assert.True(s.StepUntil(() => GameSession.LabelText("UI Root/Form_TalkMsg/Label_Msg") == "我有這個榮幸,可以與你結交好友嗎?"));
		s.Run("click UI Root/Form_TalkMsg/Btn_Yes");
		// 2003 followed by 01, the accept answer.
		Assert.NotNull(s.WaitServerRecv("recv type=14 kind=2 bytes=D3 07 00 00 01"));
		s.Run("click UI Root/Form_Main/Menu/Btn_Friend");
		Assert.True(s.StepUntil(() => UIHandle.UI_FriendForm.Visible));
		s.ServerInput("send 14 3 i:2003 b:1");
		Assert.True(s.StepUntil(() => GameSession.LabelText(Row + "Label_Name") == "小美"));
		Assert.Equal("9", GameSession.LabelText(Row + "Label_Lv"));
		s.ServerInput("send 14 4 i:2003");
		Assert.True(s.StepUntil(() => GameSession.Find(Row + "Label_Name") == null));
		// Removing the entry also brings the friend count back to zero.
		Assert.Equal(0, WL.GameManager.FriendManager.CurrentFriendNum);
		// 不回答：10 秒後只送忙碌 (3)，不再送拒絕 (2)
		s.ServerInput("send 14 2 i:2003");
		Assert.True(s.StepUntil(() => WL.GameManager.FriendManager.RequestID == 2003));
		// Runs 660 steps without answering the prompt, more than the 10-second wait noted above.
		for (int i = 0; i < 11 * 60; i++) s.Player.Step();
		Assert.NotNull(s.WaitServerRecv("recv type=14 kind=2 bytes=D3 07 00 00 03"));
		// Kind 2 must not be sent on timeout; only the busy answer 03 is expected.
		Assert.Null(s.WaitServerRecv("recv type=14 kind=2 bytes=D3 07 00 00 02", 1));
		Assert.Null(GameSession.Find("UI Root/Form_TalkMsg/Label_Msg"));
	}

	// 飄浮的短訊息中有這一句
	static bool FlyMsg(string strMsg)
	{
		// Searches every UILabel in the scene. A match needs both the FlyMsgLabel name prefix and
		// exactly equal text.
		return UnityEngine.Object.FindObjectsOfType<UILabel>().Any(lb => lb.name.StartsWith("FlyMsgLabel") && lb.text == strMsg);
	}

	// 39-2 組織的一位成員：ID 名字 等級 職業 階級 屬性 性別 髮型 兩個調色 暱稱 貢獻 五個權限 與五個略過的字
	static string OrgMember(int iPID, string strName) { return " i:" + iPID + " s:" + strName + " b:12 b:1 b:0 b:1 b:1 b:1 i:0 i:0 s:- i:30 b:1 b:1 b:0 b:0 b:0 i:0 b:0"; }

	// 5. 組織：39-2 組織與成員 → 組織視窗；選副組織長免職、開除；邀請加入 (是)；解散 (確認後) 與 39-10 的回覆
	[Fact]
	public void Guild()
	{
		const string Form = "UI Root/Form_Guild/", Row = Form + "Members/MemberItem_2/";
		// b:2 is the member count and matches the two OrgMember calls. The row MemberItem_2
		// therefore shows the second member, 2005.
		s.ServerInput("send 39 2 s:義勇軍 b:1 b:2" + OrgMember(me.ID, me.Name) + OrgMember(2005, "阿強") + " s:守規矩 f:0 f:0 b:0");
		Assert.True(s.StepUntil(() => WL.GameManager.OrganManager.GetMemberCount() == 2));
		s.Run("click UI Root/Form_Main/Menu/Btn_Guild");
		Assert.True(s.StepUntil(() => UIHandle.UI_GuildForm.Visible));
		Assert.Equal("義勇軍", GameSession.LabelText(Form + "Label_OrgName"));
		Assert.Equal("阿強", GameSession.LabelText(Row + "Label_Name"));
		// 39-2 的成員先是離線 (3)；39-61 上線 (0) 後點選成員時更新
		Assert.Equal("離線", GameSession.LabelText(Row + "Label_State"));
		s.ServerInput("send 39 61 i:2005 b:0");
		Assert.True(s.StepUntil(() => WL.GameManager.OrganManager.IsOnline(2005)));
		// The row is clicked by its own path, so the trailing slash used for child paths is
		// stripped.
		s.Run("click " + Row.TrimEnd('/'));
		// The label changes only after the row is clicked, even though IsOnline already became
		// true.
		Assert.Equal("上線", GameSession.LabelText(Row + "Label_State"));
		s.Run("click " + Form + "Btn_Deputy");
		// Deputy removal and expel both target 2005, the selected row.
		Assert.NotNull(s.WaitServerRecv("recv type=39 kind=13 bytes=D5 07 00 00"));
		s.Run("click " + Form + "Btn_Expel");
		Assert.NotNull(s.WaitServerRecv("recv type=39 kind=6 bytes=D5 07 00 00"));
		s.ServerInput("send 5 1 i:2006 s:小龍 b:1 b:1 b:8 w:1 w:7 w:5 b:2");
		s.ServerInput("send 39 3 i:2006");
		Assert.True(s.StepUntil(() => GameSession.LabelText("UI Root/Form_TalkMsg/Label_Msg") == "請你加入我的組織吧"));
		s.Run("click UI Root/Form_TalkMsg/Btn_Yes");
		// 2006 followed by 01, the accept answer.
		Assert.NotNull(s.WaitServerRecv("recv type=39 kind=3 bytes=D6 07 00 00 01"));
		s.Run("click " + Form + "Btn_Dismiss");
		Assert.Equal("確定要解散組織嗎?", GameSession.LabelText("UI Root/Form_TalkMsg/Label_Msg"));
		s.Run("click UI Root/Form_TalkMsg/Btn_Yes");
		Assert.NotNull(s.WaitServerRecv("recv type=39 kind=10 bytes="));
		s.ServerInput("send 39 10 b:0");
		// The server's 39-10 reply, not the click, closes the form and empties the member list.
		Assert.True(s.StepUntil(() => !UIHandle.UI_GuildForm.Visible && FlyMsg("組織已解散")));
		Assert.Equal(0, WL.GameManager.OrganManager.GetMemberCount());
	}

	// 6. 沒有組織時主畫面的組織按鈕開推薦組織：顯示時送 39-55，39-64 填清單，申請送 39-66，39-65 顯示回覆
	[Fact]
	public void RecommendGuild()
	{
		const string Row = "UI Root/Form_RecommendGuild/List/Grid_Info/OneInfo(Clone)/";
		// Leaving any organization first makes the guild button open the recommend form instead of
		// the guild form.
		s.ServerInput("send 39 10 b:0");
		Assert.True(s.StepUntil(() => WL.GameManager.OrganManager.GetMemberCount() == 0));
		if (UIHandle.UI_GuildForm.Visible) UIHandle.UI_GuildForm.Disappear();
		s.Run("click UI Root/Form_Main/Menu/Btn_Guild");
		// The request carries this player's ID 1001.
		Assert.NotNull(s.WaitServerRecv("recv type=39 kind=55 bytes=E9 03 00 00"));
		s.ServerInput("send 39 64 i:1 i:77 i:6 z:天龍會 i:25 b:3 i:4 z:阿福");
		Assert.True(s.StepUntil(() => GameSession.LabelText(Row + "Label_OrgName") == "天龍會"));
		Assert.Equal(new[] { "25", "3", "阿福" }, new[] { GameSession.LabelText(Row + "Label_OrgMemberCount"), GameSession.LabelText(Row + "Label_OrgLv"), GameSession.LabelText(Row + "Label_ChiefName") });
		s.Run("click " + Row + "Btn_ApplyFor");
		// Organization ID 77 from the 39-64 entry, followed by this player's ID 1001.
		Assert.NotNull(s.WaitServerRecv("recv type=39 kind=66 bytes=4D 00 00 00 E9 03 00 00"));
		Assert.NotNull(GameSession.Find(Row + "Label_WaitAns"));
		s.ServerInput("send 39 65 i:77 b:1");
		Assert.True(s.StepUntil(() => FlyMsg("已送出申請")));
		s.Run("click UI Root/Form_RecommendGuild/Btn_X_Close");
		Assert.False(UIHandle.UI_RecommendGuildForm.Visible);
	}

	// 7. 39-40 打開創立組織：名稱太長給訊息，合法的名稱以 39-1 送出
	[Fact]
	public void CreateGuild()
	{
		const string Form = "UI Root/Form_createguild/";
		s.ServerInput("send 39 40");
		Assert.True(s.StepUntil(() => UIHandle.UI_CreateGuildForm.Visible));
		s.Run("type " + Form + "Label_ENTERNAME 一二三四五六七八");
		s.Run("click " + Form + "Btn_determine");
		Assert.True(s.StepUntil(() => FlyMsg("名稱超過限制字數")));
		Assert.True(UIHandle.UI_CreateGuildForm.Visible);
		s.Run("type " + Form + "Label_ENTERNAME 天龍");
		s.Run("click " + Form + "Btn_determine");
		Assert.NotNull(s.WaitServerRecv("recv type=39 kind=1 bytes=A4 D1 C0 73"));
		Assert.False(UIHandle.UI_CreateGuildForm.Visible);
	}

	// 8. 世界PK：主畫面的 PK 鈕開 PK 視窗；活力、我的勝場、報名與取消配對 (183-1、183-2，配對中頭上顯示等待)、排行、領寶箱
	[Fact]
	public void WorldPk()
	{
		const string Form = "UI Root/Form_Pk/";
		// Clears team state left by earlier tests before the PK form is used.
		s.ServerInput("send 13 4");
		Assert.True(s.StepUntil(() => me.TeamStatus == E_TeamStatus.None));
		if (UIHandle.UI_PkForm.Visible) UIHandle.UI_PkForm.Disappear();
		s.Run("click UI Root/Form_Main/Menu/Btn_PK");
		Assert.True(s.StepUntil(() => UIHandle.UI_PkForm.Visible));
		// 開啟時要排行 (183-7)、我的勝場 (183-18) 與配對中的玩家 (183-3)
		Assert.NotNull(s.WaitServerRecv("recv type=183 kind=7 bytes="));
		Assert.NotNull(s.WaitServerRecv("recv type=183 kind=18 bytes="));
		Assert.NotNull(s.WaitServerRecv("recv type=183 kind=3 bytes="));
		// 離線對戰：點「關」送 183-17 (2)，伺服器回 2 後只有「關」勾選
		s.Run("click " + Form + "Tog_OffLineOff");
		Assert.NotNull(s.WaitServerRecv("recv type=183 kind=17 bytes=02"));
		s.ServerInput("send 183 17 b:2");
		Assert.True(s.StepUntil(() => WL.GameManager.PkManager.OfflineFightFlag == 2));
		// After the server echoes 2, the On toggle is off and the Off toggle is on.
		Assert.Equal(new[] { false, true }, new[] { GameSession.Find(Form + "Tog_OffLineOn").GetComponent<UIToggle>().value, GameSession.Find(Form + "Tog_OffLineOff").GetComponent<UIToggle>().value });
		s.ServerInput("send 183 12 b:1 b:5");
		Assert.True(s.StepUntil(() => GameSession.LabelText(Form + "Label_Energy") == "5"));
		// 183-5 我的勝場 12、排名 5
		s.ServerInput("send 183 5 i:1001 i:12 w:3 i:5");
		Assert.True(s.StepUntil(() => GameSession.LabelText(Form + "Label_MyWinNum") == "12"));
		s.Run("click " + Form + "Btn_Join");
		Assert.NotNull(s.WaitServerRecv("recv type=183 kind=1 bytes=E9 03 00 00"));
		s.ServerInput("send 183 1 i:1001");
		// Joining the queue needs the server's 183-1 echo. The searching marker and the wait label
		// over Role1001 appear only after it.
		Assert.True(s.StepUntil(() => WL.GameManager.PkManager.IsInPkQueue && GameSession.Find("UI Root/Form_Main/Menu/Btn_PK/SearchingPK") != null));
		Assert.Equal("等待PK中...", GameSession.LabelText("Map/Role1001/Label_WaitPK"));
		s.Run("click " + Form + "Btn_Quit");
		Assert.NotNull(s.WaitServerRecv("recv type=183 kind=2 bytes=E9 03 00 00"));
		s.ServerInput("send 183 2 i:1001");
		Assert.True(s.StepUntil(() => GameSession.Find(Form + "Btn_Join") != null));
		// Queue flag and the label over the role both clear on the 183-2 echo.
		Assert.False(WL.GameManager.PkManager.IsInPkQueue);
		Assert.Null(GameSession.Find("Map/Role1001/Label_WaitPK"));
		s.ServerInput("send 183 7 b:1 i:1001 i:5 w:1 i:2005 i:30 b:1 b:1 i:0 i:0 b:4 b:12 z:阿強");
		// The entry is rendered as "rank. name LvN 勝 wins" from rank 1, level 12, 30 wins and name
		// 阿強.
		Assert.True(s.StepUntil(() => GameSession.LabelText(Form + "Top10Info/Top100Item_0") == "1. 阿強 Lv12 勝 30"));
		Assert.Equal("5", GameSession.LabelText(Form + "Label_MyRank"));
		s.ServerInput("send 183 11 b:5 b:1 w:100 b:0 w:0 b:0 w:0");
		// Reward index 1 becomes 1, and clicking Spr_Reward1 then sends that index.
		Assert.True(s.StepUntil(() => WL.GameManager.PkManager.PkRewards[1] == 1));
		s.Run("click " + Form + "Spr_Reward1");
		Assert.NotNull(s.WaitServerRecv("recv type=183 kind=11 bytes=01"));
	}

	// 9. 主畫面選 PK 模式 (飄出提示) 再點場景中的玩家 (好友才顯示在地圖上；33-2 打開自己的 PK 開關) → 11-2 帶模式 2 與對方 ID；再按一次取消
	[Fact]
	public void JoinFightPk()
	{
		s.ServerInput("send 13 4");
		s.ServerInput("send 5 1 i:2007 s:阿虎 b:1 b:1 b:8 w:1 w:7 w:5 b:2");
		s.ServerInput("send 14 3 i:2007 b:1");
		s.ServerInput("send 33 2 b:1 b:1");
		// Waits for all preconditions together: no team, PK switch on, and player 2007 present
		// with a map Role.
		Assert.True(s.StepUntil(() => me.TeamStatus == E_TeamStatus.None && Flags.Systems.SwitchFlagAry[1] == 1 && WL.GameManager.HumManage.FindPlayer(2007) != null && WL.GameManager.HumManage.FindPlayer(2007).Role != null));
		// Starts from a cleared selection so the button press below sets the join type from a
		// known state.
		WL.GameManager.JoinFightMnager.ClearSelect();
		s.Run("click UI Root/Form_Main/Menu/Btn_MapPK");
		Assert.Equal(E_WarType.War_PkMapNPC, WL.GameManager.JoinFightMnager.JoinType);
		Assert.True(s.StepUntil(() => FlyMsg("請選擇PK對象")));
		Assert.Null(s.Run("click Map/Role2007"));
		// Mode 02, then target ID 2007, then two zero bytes.
		Assert.NotNull(s.WaitServerRecv("recv type=11 kind=2 bytes=02 D7 07 00 00 00 00"));
		// A second press clears the join type back to War_None.
		s.Run("click UI Root/Form_Main/Menu/Btn_MapPK");
		Assert.Equal(E_WarType.War_None, WL.GameManager.JoinFightMnager.JoinType);
		// Turns the PK switch back to 2 so later tests do not inherit it on.
		s.ServerInput("send 33 2 b:1 b:2");
		Assert.True(s.StepUntil(() => Flags.Systems.SwitchFlagAry[1] == 2));
	}
}

