/*
 * Runs battle scenarios against the shared game session, acting as the server by feeding packet
 * lines and reading the packet log it prints. xUnit builds a new instance for each test, so the
 * constructor starts a fresh fight, waits for the action menu, and Dispose ends the fight unless
 * the test already did. Tests drive the battle screen through player clicks and check the outgoing
 * packets with WaitRecv. WaitRecv keeps its own cursor into the server log, starting at the line
 * count taken in the constructor. Tests that send out a pet, add a team mate or turn on auto play
 * undo that in finally blocks, so later tests start from the same map state.
 */
using System.Linq;
using Game.Logic;
using Game.Type;
using UnityEngine;
using Xunit;

// 戰鬥：伺服器的戰鬥封包經 CConnect 開啟戰鬥畫面，選單、目標、技能、結果、自動戰鬥
public class FightTests : System.IDisposable
{
	/// <summary>
	/// Scene paths for Find and click. The numbers in the two RoleContainer paths match the
	/// player's PID 1001 and the monster's NpcID 101 in the records below.
	/// </summary>
	const string C_Choose = "UI Root/FightStatusUI/Panel_FightChoose/";
	const string C_MyRole = "Fight/RolePanel/FightNPC1001/RoleContainer/";
	const string C_Enemy = "Fight/RolePanel/FightNPC101/RoleContainer/";
	// 主角 (2,1) 與一隻怪物 (3,1)：格 列 種類 PID NpcID 主人 等級 五行 職業 轉生 HP MaxHP SP MaxSP
	const string C_Player = "b:2 b:1 b:3 i:1001 w:0 i:0 b:5 b:3 b:1 b:0 i:80 i:100 w:30 w:40";
	/// <summary>
	/// Monster with level 3, element 2 and 50 of 50 HP. FightPacketBuildsBattleScreen checks those
	/// values on screen, and RoundResultPlaysDamageAndEndsFight checks the drop from 50 HP.
	/// </summary>
	const string C_Monster = "b:3 b:1 b:6 i:9001 w:101 i:0 b:3 b:2 b:0 b:0 i:50 i:50 w:0 w:0";

	/// <summary>
	/// Every test shares the one logged-in session, so state left by one test is seen by the next.
	/// </summary>
	readonly GameSession m_cSession = GameSession.Shared;
	/// <summary>
	/// Index of the next server log line that WaitRecv will examine.
	/// </summary>
	int m_iSeen;

	// 開一場新的戰鬥並開始選擇行動
	public FightTests()
	{
		// Taken before the fight packet is sent, so WaitRecv never matches lines from earlier
		// tests.
		m_iSeen = m_cSession.ServerLines.Length;
		// The byte just before the fighter records equals the number of records: 2 here, 3 in the
		// pet test, 4 in the status-row test.
		m_cSession.ServerInput("send 11 250 b:1 b:1 b:0 b:2 " + C_Player + " " + C_Monster);
		// The fight screen is only usable once the monster at grid (3,1) has a unit; waiting for
		// the UI instance alone is not enough.
		Assert.True(m_cSession.StepUntil(() => CFightUI.Instance != null && CFightUI.Instance.GetFighter(3, 1) != null), "戰鬥畫面沒有出現");
		// 52-1 opens the choosing phase, and the menu's attack button marks it as ready.
		m_cSession.ServerInput("send 52 1");
		Assert.True(m_cSession.StepUntil(() => GameSession.Find(C_Choose + "Btn_Attack") != null), "沒有行動選單");
	}

	// 結束戰鬥回到地圖，主畫面重新出現
	public void Dispose()
	{
		// Some tests end the fight themselves, so the end packet is sent only while still
		// fighting; the wait below runs either way.
		if (WL.GameManager.FightManage.IsFighting)
			m_cSession.ServerInput("send 11 0 b:1");
		Assert.True(m_cSession.StepUntil(() => CFightUI.Instance == null && UIHandle.MainForm.Visible), "沒有回到地圖");
	}

	/// <summary>
	/// Grid (2,1) is where C_Player places the player.
	/// </summary>
	static CFightUnit Me { get { return CFightUI.Instance.GetFighter(2, 1); } }

	static bool ShowsMsg(string strMsg)
	{
		// Scans every UILabel in the scene and is true on the first exact text match; any open
		// form can satisfy it.
		foreach (UILabel cLabel in Object.FindObjectsOfType<UILabel>())
			if (cLabel.text == strMsg) return true;
		return false;
	}

	// 等伺服器收到封包 (只看這個測試開始後的行，不動共用的 WaitServerRecv 位置)
	string WaitRecv(string strStart)
	{
		string strFound = null;
		m_cSession.StepUntil(delegate
		{
			string[] aryLines = m_cSession.ServerLines;
			// When a match is found, the increment still runs before the loop exits, so the next
			// call starts after the matched line. Unmatched lines that were skipped are consumed
			// too, which means expected packets must be awaited in the order they are sent.
			for (; m_iSeen < aryLines.Length && strFound == null; m_iSeen++)
				if (aryLines[m_iSeen].StartsWith(strStart)) strFound = aryLines[m_iSeen];
			return strFound != null;
		}, 5);
		return strFound;
	}

	/// <summary>
	/// The player returns text only when something goes wrong, so any non-null reply fails the
	/// test.
	/// </summary>
	void Click(string strPath) { Assert.Null(m_cSession.Run("click " + strPath)); }

	// 結束戰鬥回到地圖，伺服器給主角第 1 隻寵物 (NpcID 301、名字、第 3 件裝備，15-8) 並讓牠出戰 (19-1)
	void SendOutPet(string strName, ushort wEquip3)
	{
		// The pet has to be given and sent out on the map, so the current fight is ended first.
		m_cSession.ServerInput("send 11 0 b:1");
		Assert.True(m_cSession.StepUntil(() => CFightUI.Instance == null && UIHandle.MainForm.Visible), "沒有回到地圖");
		System.Text.StringBuilder sb = new System.Text.StringBuilder("send 15 8 b:1 w:301 i:100 b:3 i:50 w:20 w:5 w:6 w:7 w:8 w:9 b:0 b:80 b:1 w:0 s:" + strName);
		// Three zero pairs come first. Then six equipment records follow, and only the third
		// carries wEquip3: 20002 for 小白, and 0, meaning no item, for 阿福. Four trailing zero bytes
		// close the packet.
		for (int i = 0; i < 3; i++) sb.Append(" b:0 i:0");
		for (int i = 1; i <= 6; i++) sb.Append(" w:" + (i == 3 ? wEquip3 : 0) + " b:0 b:0 b:0 w:0 f:0 b:0 b:0 w:0");
		m_cSession.ServerInput(sb.Append(" b:0 b:0 b:0 b:0").ToString());
		m_cSession.ServerInput("send 19 1 i:301");
		// Waits until the sent-out pet has both ID 301 and the requested name, proving that 15-8
		// and 19-1 were both applied.
		Assert.True(m_cSession.StepUntil(() => WL.InGamePlayer.GoFightNpc != null && WL.InGamePlayer.GoFightNpc.ID == 301 && WL.InGamePlayer.GoFightNpc.Name == strName));
	}

	// 1. 戰鬥開始：11-250 換到戰鬥場景，每個戰士一個戰鬥單位 (HP、等級、五行)
	[Fact]
	public void FightPacketBuildsBattleScreen()
	{
		CFightUnit cMonster = CFightUI.Instance.GetFighter(3, 1);
		Assert.Equal(101, cMonster.NPCID);
		Assert.NotNull(cMonster.FightRoleAct);
		// Level 3 in the monster record shows as "LV3", and element 2 selects the element sprite.
		Assert.Equal("LV3", GameSession.LabelText(C_Enemy + "Label_Lv"));
		Assert.Equal("Icon_Element_2_1", GameSession.Find(C_Enemy + "Icon_Element").GetComponent<UISprite>().spriteName);
		// HP 80 of MaxHP 100 gives a bar fill of 0.8, checked to three decimal places.
		Assert.Equal(0.8f, Me.SpriteHP.fillAmount, 3);
		Assert.NotEqual(E_WarType.War_None, WL.InGamePlayer.War_Style);
	}

	// 2. 選單：防禦送出防禦特技，我方都選好後通知伺服器
	[Fact]
	public void GuardSendsGuardSkill()
	{
		Click(C_Choose + "Btn_Gurd");
		// Actor (2,1) with target bytes 00 00; 53-5 is awaited after it, because the cursor only
		// moves forward.
		Assert.NotNull(WaitRecv("recv type=50 kind=1 bytes=02 01 00 00 75 EA"));
		Assert.NotNull(WaitRecv("recv type=53 kind=5"));
		Assert.Equal(E_FightChoose.Guard, Me.LastChoose);
		Assert.True(Me.IsChoosed);
		Assert.Null(GameSession.Find(C_Choose + "Btn_Attack"));
	}

	// 3. 目標：攻擊後點自己被擋下，點敵人送出攻擊
	[Fact]
	public void AttackTargetsEnemyOnly()
	{
		Click(C_Choose + "Btn_Attack");
		Assert.Equal("Arrow_Red", GameSession.Find(C_Enemy + "Icon_Point").GetComponent<UISprite>().spriteName);
		Click(C_MyRole + "FightRole");
		Assert.True(ShowsMsg("不可對我方進行攻擊"));
		Click(C_Enemy + "FightRole");
		// The bytes are actor grid 02 01, target grid 03 01 and skill 00 00 for a plain attack;
		// the target arrow disappears once the attack is sent.
		Assert.NotNull(WaitRecv("recv type=50 kind=1 bytes=02 01 03 01 00 00"));
		Assert.Null(GameSession.Find(C_Enemy + "Icon_Point"));
	}

	// 4. 技能選單：列出學會的技能，武器不適用的變灰，選了之後對敵人施展
	[Fact]
	public void SkillPickerSetsSkillAttack()
	{
		// The player learns skills 11001 and 11002. Waiting for the second one covers both, since
		// packets are applied in order.
		m_cSession.ServerInput("send 50 5 w:11001 b:1");
		m_cSession.ServerInput("send 50 5 w:11002 b:1");
		Assert.True(m_cSession.StepUntil(() => WL.InGamePlayer.SkillIDList.Contains(11002)));
		Click(C_Choose + "Btn_Skill");
		const string C_Grid = "UI Root/Form_BattleSkill/Panel_Skills/Grid_Skill/";
		Assert.True(m_cSession.StepUntil(() => GameSession.Find(C_Grid + "Skill11002") != null), "技能選單沒有出現");
		Assert.Equal("icon_sk11s", GameSession.Find(C_Grid + "Skill11001/Icon_Skill").GetComponent<UISprite>().spriteName);
		// The "_g" sprite marks 11002 as unusable with the current weapon, and clicking it only
		// shows the warning message.
		Assert.Equal("icon_sk12s_g", GameSession.Find(C_Grid + "Skill11002/Icon_Skill").GetComponent<UISprite>().spriteName);
		Click(C_Grid + "Skill11002");
		Assert.True(ShowsMsg("所持武器不適用此技能"));
		Click(C_Grid + "Skill11001");
		Assert.False(UIHandle.BattleSkillForm.Visible);
		Assert.Equal("使用技能：火球術", GameSession.LabelText("Fight/RolePanel/Panel_SkillInfo/Label_SkillName"));
		Click(C_Enemy + "FightRole");
		// The skill id appears little-endian in the last two bytes: 11001 = 0x2AF9, which gives F9
		// 2A.
		Assert.NotNull(WaitRecv("recv type=50 kind=1 bytes=02 01 03 01 F9 2A"));
		Assert.Equal(E_FightChoose.SkillAttack, Me.LastChoose);
	}

	// 4. 寵物的技能選單：出戰的小白 (NPC 資料的技能 劍氣、拿著皮甲) 在戰鬥中輪到牠時，技能鈕列出牠自己的技能，選了對敵人施展
	[Fact]
	public void PetSkillPickerListsNpcSkills()
	{
		SendOutPet("小白", 20002);
		try
		{
			// 寵物 (2,2)：種類 4、NpcID 301、主人 1001
			m_cSession.ServerInput("send 11 250 b:1 b:1 b:0 b:3 " + C_Player + " b:2 b:2 b:4 i:5001 w:301 i:1001 b:3 b:2 b:0 b:0 i:50 i:50 w:20 w:20 " + C_Monster);
			Assert.True(m_cSession.StepUntil(() => CFightUI.Instance != null && CFightUI.Instance.GetFighter(2, 2) != null), "戰鬥畫面沒有出現");
			m_cSession.ServerInput("send 52 1");
			Assert.True(m_cSession.StepUntil(() => GameSession.Find(C_Choose + "Btn_Gurd") != null), "沒有行動選單");
			Click(C_Choose + "Btn_Gurd");
			// The player's turn is used up by guarding first, so the next menu belongs to the pet.
			Assert.NotNull(WaitRecv("recv type=50 kind=1 bytes=02 01 00 00 75 EA"));
			Click(C_Choose + "Btn_Skill");
			const string C_Grid = "UI Root/Form_BattleSkill/Panel_Skills/Grid_Skill/";
			Assert.True(m_cSession.StepUntil(() => GameSession.Find(C_Grid + "Skill11002") != null), "寵物的技能沒有列出");
			Assert.Equal("icon_sk12s", GameSession.Find(C_Grid + "Skill11002/Icon_Skill").GetComponent<UISprite>().spriteName);
			Click(C_Grid + "Skill11002");
			Click(C_Enemy + "FightRole");
			// The pet at 02 02 targets 03 01 with skill 11002 = 0x2AFA, which gives FA 2A.
			Assert.NotNull(WaitRecv("recv type=50 kind=1 bytes=02 02 03 01 FA 2A"));
		}
		finally
		{
			// Always ends this second fight and removes pet slot 1 with 15-2, so later tests find
			// no pet out.
			m_cSession.ServerInput("send 11 0 b:1");
			Assert.True(m_cSession.StepUntil(() => CFightUI.Instance == null && UIHandle.MainForm.Visible), "沒有回到地圖");
			m_cSession.ServerInput("send 15 2 i:1001 b:1");
			Assert.True(m_cSession.StepUntil(() => WL.InGamePlayer.Npc[1] == null || WL.InGamePlayer.Npc[1].ID == 0));
		}
	}

	// 5. 結果：攻擊封包播放傷害數字與血條，倒下，戰鬥結束回到地圖
	[Fact]
	public void RoundResultPlaysDamageAndEndsFight()
	{
		CFightUnit cMonster = CFightUI.Instance.GetFighter(3, 1);
		// The monster takes 30 damage: 50 − 30 = 20 HP. The damage label shows "30", and the bar
		// falls to 20/50 = 0.4, which is below 0.5.
		m_cSession.ServerInput("send 50 1 b:2 b:1 w:11001 b:1 b:3 b:1 w:0 b:25 i:-30 i:20");
		Assert.True(m_cSession.StepUntil(() => GameSession.LabelText(C_Enemy + "Label_DynamicNum(Clone)") == "30"), "沒有傷害數字");
		Assert.True(m_cSession.StepUntil(() => cMonster.SpriteHP.fillAmount < 0.5f), "血條沒有變化");
		Assert.Equal(20, WL.GameManager.FightManage.GetFighterInfo(3, 1).HP);
		m_cSession.ServerInput("send 53 2 b:3 b:1");
		Assert.True(m_cSession.StepUntil(() => cMonster.IsDead));
		// The reward packet goes before the end packet, so the victory message with 120 experience
		// and 35 money is shown during the return to the map.
		m_cSession.ServerInput("send 11 12 b:1 i:120 i:35");
		m_cSession.ServerInput("send 11 0 b:1");
		Assert.True(m_cSession.StepUntil(() => ShowsMsg("戰鬥勝利! 獲得經驗 120, 金錢 35")));
		Assert.True(m_cSession.StepUntil(() => CFightUI.Instance == null && UIHandle.MainForm.Visible), "沒有回到地圖");
		Assert.False(WL.GameManager.FightManage.IsFighting);
		Assert.Equal(E_WarType.War_None, WL.InGamePlayer.War_Style);
	}

	// 6. 自動戰鬥：自動時自己選目標送出攻擊，取消後停止
	[Fact]
	public void AutoFightAttacksAndCancels()
	{
		Click(C_Choose + "Btn_Auto");
		Assert.True(CFightUI.Instance.IsAutoFight);
		// Auto fight picks the target itself, producing the same plain attack bytes as a manual
		// click on (3,1).
		Assert.NotNull(WaitRecv("recv type=50 kind=1 bytes=02 01 03 01 00 00"));
		Click("UI Root/FightStatusUI/Btn_CancelAuto");
		Assert.False(CFightUI.Instance.IsAutoFight);
		Assert.Null(GameSession.Find("UI Root/FightStatusUI/Btn_CancelAuto"));
	}

	// 6. 自動練功的進階設定：指定技能順序第一個 (火球術) 對敵方施展
	[Fact]
	public void AdvSettingPicksSkillAndTarget()
	{
		m_cSession.ServerInput("send 50 5 w:11001 b:1");
		Assert.True(m_cSession.StepUntil(() => WL.InGamePlayer.SkillIDList.Contains(11001)));
		// The first entry of the player's skill order is set to skill 11001 against the enemy
		// side, and is stored back with SetAdvSettingInfo before auto play starts.
		CAutoPlayManager cAuto = Flags.AutoPlay;
		rAdvSettingInfo rInfo = cAuto.GetAdvSettingInfo(E_AdvSettingKind.Player);
		rInfo.UseAssignSkill = true;
		rInfo.IDList_Order[0] = new rAutoPlaySkillInfo { EIDKind = E_IDKind.SKill, ID = 11001, EToWho = E_ToWho.EnemySide };
		cAuto.SetAdvSettingInfo(E_AdvSettingKind.Player, rInfo);
		cAuto.IsWorking = true;
		try
		{
			Click(C_Choose + "Btn_Auto");
			Assert.NotNull(WaitRecv("recv type=50 kind=1 bytes=02 01 03 01 F9 2A"));
			Assert.Equal(E_FightChoose.SkillAttack, Me.LastChoose);
		}
		finally
		{
			// Auto play is switched off and reset even on failure. StatusRowsListTeamMateAndPet
			// expects no auto icon.
			cAuto.IsWorking = false;
			cAuto.Reset();
		}
	}

	// 戰鬥中用物品：行動選單的物品鈕開背包，點藥水、主畫面的物品資訊按使用，點自己 → 50-2 (格 列 目標格 列 背包格 物品ID)
	[Fact]
	public void PotionOnSelfSends50_2()
	{
		// Adds 3 of item 30001 to the bag. FindIDX returns 0 while the item is absent, which is
		// why the wait tests for non-zero.
		m_cSession.ServerInput("send 23 6 w:30001 w:3 b:0 b:0 b:0 i:0 w:0 w:0 i:0 i:0 b:0 b:0 w:0 w:0");
		Assert.True(m_cSession.StepUntil(() => WL.GameManager.ThingManage.FindIDX(30001, false) != 0, 3));
		int iIdx = WL.GameManager.ThingManage.FindIDX(30001, false);
		try
		{
			Assert.True(UIHandle.MainForm.Visible);
			Click(C_Choose + "Btn_Item");
			Assert.True(m_cSession.StepUntil(() => UIHandle.UI_ItemForm.Visible, 3));
			Click("UI Root/Form_Equipment/Go_SetActive/Equip/" + iIdx);
			Click("UI Root/Form_Main/PopItemInfo/Btn_Use");
			Click(C_MyRole + "FightRole");
			// The bytes are actor 02 01, target 02 01 (the player itself), the bag slot as two hex
			// digits, and then the item id: 30001 = 0x7531, which gives 31 75.
			Assert.NotNull(WaitRecv("recv type=50 kind=2 bytes=02 01 02 01 " + iIdx.ToString("X2") + " 31 75"));
		}
		finally
		{
			if (UIHandle.UI_ItemForm.Visible)
				Click("UI Root/Form_Equipment/Go_SetActive/Bg_Equipment/Btn_Close1");
			// 23-5 empties the bag, and the wait confirms that the potion is gone before the next
			// test.
			m_cSession.ServerInput("send 23 5");
			Assert.True(m_cSession.StepUntil(() => WL.GameManager.ThingManage.FindIDX(30001, false) == 0, 3));
		}
	}

	// 隊友狀態列：站在主角前面幾格的隊友 (5-1 進來的玩家 2005) 與出戰的寵物 (主人 1001，以牠的名字) 都列出，
	// 敵方的怪物不列；沒有自動練功時不顯示自動圖示
	[Fact]
	public void StatusRowsListTeamMateAndPet()
	{
		SendOutPet("阿福", 0);
		// The team mate is placed in the player's current scene number, so they count as present
		// on this map.
		m_cSession.ServerInput("send 5 1 i:2005 s:阿明 b:1 b:1 b:9 w:" + WL.InGamePlayer.SceneNum + " w:30 w:10 b:2");
		Assert.True(m_cSession.StepUntil(() => WL.GameManager.HumManage.OtherPlayers.ContainsKey(2005)));
		try
		{
			const string C_Pet = "b:1 b:1 b:4 i:0 w:301 i:1001 b:3 b:2 b:0 b:0 i:60 i:60 w:10 w:10";
			const string C_Mate = "b:1 b:2 b:3 i:2005 w:0 i:0 b:9 b:1 b:1 b:0 i:90 i:90 w:20 w:20";
			// Pet at (1,1) owned by 1001, mate 2005 at (1,2), then the player and the monster. The
			// count byte is 4.
			m_cSession.ServerInput("send 11 250 b:1 b:1 b:0 b:4 " + C_Pet + " " + C_Mate + " " + C_Player + " " + C_Monster);
			Assert.True(m_cSession.StepUntil(() => CFightUI.Instance != null && CFightUI.Instance.GetFighter(3, 1) != null), "戰鬥畫面沒有出現");
			Assert.NotNull(CFightUI.Instance.FightStausUI);
			// Collects the name label of every status row clone. The pet row shows 阿福, the name
			// given by SendOutPet, and the monster gets no row.
			string[] aryNames = Object.FindObjectsOfType<UILabel>().Where(l => l.transform.parent.name == "StatusTemplate(Clone)" && l.name == "Label_Name").Select(l => l.text).ToArray();
			Assert.Equal(new[] { "阿福", "阿明" }, aryNames);
			Assert.Null(GameSession.Find("UI Root/FightStatusUI/Spr_AutoPlay"));
		}
		finally
		{
			// Sends 1-1 for player 2005 and 15-2 for pet slot 1, then waits until that slot is
			// empty.
			m_cSession.ServerInput("send 1 1 i:2005");
			m_cSession.ServerInput("send 15 2 i:1001 b:1");
			Assert.True(m_cSession.StepUntil(() => WL.InGamePlayer.Npc[1] == null || WL.InGamePlayer.Npc[1].ID == 0, 3));
		}
	}
}
