/*
 * Runs the client side of a battle on a grid of 4 columns by 4 rows. The 11-250 start packet
 * clears the old state, reads each fighter into its cell and either loads the fight scene, keeping
 * the form root alive, or places the fighters at once. During the choosing phase, SetCountDown
 * starts a 30 s countdown and the Send methods send chosen actions, remembering the last skill for
 * auto fight. Results from 50-1 and 50-2 are queued and played one at a time by PlayNextAct, with
 * AddSkillCount and RevSkillEnd bracketing each animation and Update forcing a 10 s timeout. An
 * end notice only takes effect once the queue is empty and nothing is playing; EndFight then
 * resets state and returns to the map scene.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Type;
using Game.Type.Role;
using Game.Data;
using Game.Logic;
using Game.Utility;
using Game.Connect;

/// <summary>
/// 戰鬥的控制 : 戰鬥中所有戰士(4x4格)的資料, 行動的送出與伺服器回來的行動依序播放
/// </summary>
public class CFightManager : CBaseManage
{
	#region 常數
	/// <summary>
	/// The grid arrays below are sized one larger than this, so cells are indexed 1..4 and index 0
	/// is unused.
	/// </summary>
	private const int C_MaxColm = 4;
	private const int C_MaxRow = 4;
	private const int C_MemSkillCount = 3;
	//每回合選擇行動的秒數
	private const float C_ChooseTime = 30f;
	//一個行動最多等待的秒數
	private const float C_MaxActTime = 10f;
	//逃跑、防禦的特技
	private const ushort C_EscapeSkill = 60041;
	/// <summary>
	/// Neither of these two skills is remembered as a cell's auto skill in SendAttack.
	/// </summary>
	private const ushort C_GuardSkill = 60021;

	//封包大類
	private const byte C_FightType = 11;
	/// <summary>
	/// Major types used when sending: skill actions use 50, ChooseOver uses 53, and flee and the
	/// debug result use 11.
	/// </summary>
	private const byte C_SkillType = 50;
	private const byte C_StatusType = 53;
	#endregion

	#region 行動資料
	//一個目標受到的影響
	private struct rFightHit
	{
		public byte Col;
		public byte Row;
		public ushort HitID;		//受擊動作 (0:非攻擊)
		public E_AttrKind AttrKind;
		public int Value;			//變化值
		/// <summary>
		/// ApplyAttr uses Remain, the absolute value after the change; Value is only shown as a
		/// floating number.
		/// </summary>
		public int Remain;			//變化後的值
	}

	//一次行動
	private struct rFightAct
	{
		public byte Col;
		public byte Row;
		public ushort SkillID;
		/// <summary>
		/// One entry per target; an item use builds a single entry.
		/// </summary>
		public List<rFightHit> Hits;
	}
	#endregion

	#region 成員
	//戰場種類
	public static E_FWSType FFWarType = E_FWSType.FWS_None;
	//主角的戰鬥種類
	public static E_WarType PlayerWarType = E_WarType.War_None;

	/// <summary>
	/// Fighter data per cell, owned here: replaced or removed entries are destroyed with
	/// DestroyAndGC.
	/// </summary>
	private COneFighterInfo[,] m_aryFighter = new COneFighterInfo[C_MaxColm + 1, C_MaxRow + 1];
	private ushort[,] m_aryFNpcWeapon = new ushort[C_MaxColm + 1, C_MaxRow + 1];
	private ushort[,] m_aryAutoSkill = new ushort[C_MaxColm + 1, C_MaxRow + 1];
	/// <summary>
	/// The player's three common skills in slots 1..3. ClearFighters keeps them between fights;
	/// only LogOutClear resets them.
	/// </summary>
	private ushort[] m_aryMemSkill = new ushort[C_MemSkillCount + 1];
	/// <summary>
	/// Keyed by NpcID rather than by cell, so pets with the same NpcID share one entry and the
	/// later packet wins.
	/// </summary>
	private Dictionary<ushort, ushort[]> m_tFNpcMemSkill = new Dictionary<ushort, ushort[]>();
	//遺棄女神戰鬥時可用的專屬技能
	private List<ushort> m_tGoddessSkill = new List<ushort>();

	/// <summary>
	/// Actions from 50-1 and 50-2 wait here until PlayNextAct plays them one at a time.
	/// </summary>
	private Queue<rFightAct> m_tActQueue = new Queue<rFightAct>();
	//戰鬥狀態列與行動選單 (戰鬥中在視窗根下)
	private GameObject m_goStatusUI = null;
	//戰鬥中暫放在遊戲主物件下的視窗根物件
	private GameObject m_goKeptRoot = null;
	//播放中的行動數
	private int m_iPlayingCount = 0;
	//伺服器已通知戰鬥結束, 行動播完後離開
	private bool m_bWaitOver = false;
	//行動播放的時間, 超過時不再等待
	private float m_fPlayingTime = 0f;

	/// <summary>
	/// True from the 11-250 start until EndFight or logout; RefreshEquip does nothing while it is
	/// false.
	/// </summary>
	public bool IsFighting { get; private set; }
	//選擇行動的倒數秒數
	public float CountDownTime { get; private set; }
	//本場戰鬥擊倒的敵人數
	public ushort KillEnemyNum { get; private set; }
	#endregion

	#region 取得戰士資料
	public COneFighterInfo GetFighterInfo(byte byCol, byte byRow)
	{
		// Coordinates outside 1..4 give null, so callers can pass packet values unchecked.
		if (byCol < 1 || byCol > C_MaxColm || byRow < 1 || byRow > C_MaxRow)
			return null;
		return m_aryFighter[byCol, byRow];
	}

	public int GetFighterAttr(byte byCol, byte byRow, E_AttrKind eKind)
	{
		COneFighterInfo cInfo = GetFighterInfo(byCol, byRow);
		if (cInfo == null)
			return 0;
		switch (eKind)
		{
			case E_AttrKind.Hp: return cInfo.HP;
			case E_AttrKind.MaxHp: return cInfo.MaxHP;
			case E_AttrKind.Sp: return cInfo.SP;
			case E_AttrKind.MaxSp: return cInfo.MaxSP;
			case E_AttrKind.Lv: return cInfo.LV;
			case E_AttrKind.Element: return (int)cInfo.Element;
		}
		// Kinds not listed, and empty cells, give 0.
		return 0;
	}

	public E_HumKind GetFighterHumKind(byte byCol, byte byRow)
	{
		COneFighterInfo cInfo = GetFighterInfo(byCol, byRow);
		// An empty cell reports FightUnit as its kind.
		return (cInfo != null) ? cInfo.HumanKind : E_HumKind.FightUnit;
	}

	public ushort GetFNPCFighterWeapon(byte byCol, byte byRow)
	{
		if (byCol < 1 || byCol > C_MaxColm || byRow < 1 || byRow > C_MaxRow)
			return 0;
		return m_aryFNpcWeapon[byCol, byRow];
	}

	/// <summary>
	/// 主角的三個共通技 (1~3)
	/// </summary>
	public ushort GetMemSkill(int iIdx)
	{
		// For example, GetMemSkill(0) and GetMemSkill(4) both give 0.
		return (iIdx >= 1 && iIdx <= C_MemSkillCount) ? m_aryMemSkill[iIdx] : (ushort)0;
	}

	/// <summary>
	/// 寵物的三個共通技 (伺服器沒給時用Npc資料的技能)
	/// </summary>
	public ushort GetFNPCMemSkill(ushort wNpcID, int iIdx)
	{
		if (iIdx < 1 || iIdx > C_MemSkillCount)
			return 0;
		ushort[] arySkill;
		if (m_tFNpcMemSkill.TryGetValue(wNpcID, out arySkill))
			return arySkill[iIdx];
		COneNpcData cNpc = DataMgrs.NpcData.FindOne(wNpcID);
		// The NPC data array is indexed with the same 1-based iIdx, guarded by its length; with a
		// Skill array of length 3, iIdx 3 gives 0.
		return (cNpc != null && iIdx < cNpc.Skill.Length) ? cNpc.Skill[iIdx] : (ushort)0;
	}

	/// <summary>
	/// 自動戰鬥時用的特技 : 該戰士上次送出的特技(0:普通攻擊)
	/// </summary>
	public ushort GetAutoSkill(byte byCol, byte byRow)
	{
		if (byCol < 1 || byCol > C_MaxColm || byRow < 1 || byRow > C_MaxRow)
			return 0;
		return m_aryAutoSkill[byCol, byRow];
	}

	/// <summary>
	/// 遺棄女神戰鬥中, 非專屬技能不能用
	/// </summary>
	public bool IsRestrainGoddess(ushort wSkillID)
	{
		// An empty list means no restriction. Otherwise a skill outside the list is refused with a
		// message and true is returned.
		if (m_tGoddessSkill.Count == 0 || m_tGoddessSkill.Contains(wSkillID))
			return false;
		UIHandle.AC_shortMsgForm.showMsg("非遺棄女神專屬技能, 無法使用", 1.2f);
		return true;
	}
	#endregion

	#region 戰鬥開始與結束
	/// <summary>
	/// 11-250 戰鬥開始 : [戰場種類, 戰鬥種類, 專屬技能數, 技能ID..., 戰士數, 戰士...]
	/// 戰士 : [格, 列, 人物種類, PID, NpcID, 主人PID, 等級, 五行, 職業, 轉生, HP, MaxHP, SP, MaxSP]
	/// </summary>
	public void RevFightInfo(string strPacket, ref int iPos)
	{
		// Old fighters, pet data, goddess skills and queued actions are cleared first, so nothing
		// carries over from an earlier fight.
		ClearFighters();
		FFWarType = (E_FWSType)CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		PlayerWarType = (E_WarType)CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		byte byCount = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		for (int i = 0; i < byCount; i++)
			m_tGoddessSkill.Add(CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos));
		byCount = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		// ReadOneFighter only places each fighter in its cell; nothing is shown yet, because the
		// fight screen may not exist.
		for (int i = 0; i < byCount; i++)
			ReadOneFighter(strPacket, ref iPos);

		IsFighting = true;
		KillEnemyNum = 0;
		if (WL.InGamePlayer != null)
			WL.InGamePlayer.War_Style = PlayerWarType;
		// Coming from the map, the form root is kept across the fight scene load and the fighters
		// are shown later through SetFightNPC. If already in the fight scene with a fight UI, they
		// are placed at once.
		if (WL.GameManager.CurrGameStatus.SceneStatus != E_GameScene.Fight)
		{
			KeepFormRoot(true);
			WL.GameManager.DoLoadLevel(E_GameScene.Fight);
		}
		else if (CFightUI.Instance != null)
			SetFightNPC();
	}

	/// <summary>
	/// 視窗根物件 (主畫面、快捷列) 跨過戰鬥場景的載入 : 戰鬥開始時放上戰鬥狀態列, 暫放在不刪除的遊戲主物件下;
	/// 戰鬥結束時放回場景中, 隨下一次換場景刪除
	/// </summary>
	private void KeepFormRoot(bool bKeep)
	{
		if (bKeep)
		{
			// WL.FormRoot is read again on every keep; if it is null, nothing is created or moved.
			m_goKeptRoot = WL.FormRoot;
			if (m_goKeptRoot == null)
				return;
			if (m_goStatusUI == null)
				m_goStatusUI = WL.InstanceGameObject("FightStatusUI", m_goKeptRoot);
			m_goKeptRoot.transform.parent = WL.GameManager.transform;
			return;
		}
		// Releasing destroys the status UI and puts the root back at the scene's top level.
		g_Func.DestroyAndGC(m_goStatusUI, false);
		m_goStatusUI = null;
		if (m_goKeptRoot != null)
			m_goKeptRoot.transform.parent = null;
		m_goKeptRoot = null;
	}

	private COneFighterInfo ReadOneFighter(string strPacket, ref int iPos)
	{
		byte byCol = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		byte byRow = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		COneFighterInfo cInfo = ScriptableObject.CreateInstance<COneFighterInfo>();
		cInfo.Col = byCol;
		cInfo.Row = byRow;
		cInfo.HumanKind = (E_HumKind)CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		cInfo.PID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
		cInfo.NPCIdx = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
		cInfo.MasterID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
		cInfo.LV = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		cInfo.Element = (E_ElementType)CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		cInfo.Job = (E_CareerType)CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		cInfo.Degree = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		cInfo.HP = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
		cInfo.SetMaxHP(CBaseConnect.PacketReadOne<int>(strPacket, ref iPos));
		cInfo.SP = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
		cInfo.SetMaxSP(CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos));
		// Every field is read before the range check, so iPos moves past the whole record even
		// when the cell is invalid and the record is dropped.
		if (byCol < 1 || byCol > C_MaxColm || byRow < 1 || byRow > C_MaxRow)
		{
			g_Func.DestroyAndGC(cInfo, false);
			return null;
		}
		// A fighter already in that cell is destroyed and replaced, for example when a support
		// fighter joins into an occupied cell.
		if (m_aryFighter[byCol, byRow] != null)
			g_Func.DestroyAndGC(m_aryFighter[byCol, byRow], false);
		m_aryFighter[byCol, byRow] = cInfo;
		return cInfo;
	}

	/// <summary>
	/// 戰鬥畫面產生後, 把所有戰士放上去
	/// </summary>
	public void SetFightNPC()
	{
		if (CFightUI.Instance == null)
			return;
		// The status UI created in KeepFormRoot is handed to the fight UI if it has none.
		if (CFightUI.Instance.FightStausUI == null && m_goStatusUI != null)
			CFightUI.Instance.FightStausUI = m_goStatusUI.GetComponent<CFightStatusUI>();
		// 先放主角 : 隊友依主角在哪一邊列進狀態列
		for (int iPass = 0; iPass < 2; iPass++)
		{
			for (int iCol = 1; iCol <= C_MaxColm; iCol++)
			{
				for (int iRow = 1; iRow <= C_MaxRow; iRow++)
				{
					// Pass 0 shows only the player's own fighter; pass 1 shows every occupied
					// cell, the player's own included, so the player reaches SetNPC first.
					if (iPass == 1 || IsMyPlayer(m_aryFighter[iCol, iRow]))
						ShowFighter(m_aryFighter[iCol, iRow]);
				}
			}
		}
	}

	// 是不是主角自己
	public bool IsMyPlayer(COneFighterInfo cInfo)
	{
		// Both the PID and a player kind must match; a pet whose PID equals the player's ID does
		// not count.
		return cInfo != null && WL.InGamePlayer != null && cInfo.PID == WL.InGamePlayer.ID && (cInfo.HumanKind == E_HumKind.Player || cInfo.HumanKind == E_HumKind.Players);
	}

	private void ShowFighter(COneFighterInfo cInfo)
	{
		if (cInfo == null || CFightUI.Instance == null)
			return;
		bool bPlayer = cInfo.HumanKind == E_HumKind.Player || cInfo.HumanKind == E_HumKind.Players;
		// Players are identified to SetNPC by PID, everything else by NPC index.
		CFightUI.Instance.SetNPC(cInfo.MasterID, bPlayer ? cInfo.PID : cInfo.NPCIdx, cInfo.Col, cInfo.Row, cInfo.HumanKind);
	}

	/// <summary>
	/// 11-0 戰鬥結束 : [結果(1:勝 0:敗)]
	/// </summary>
	public void RevFightOver(string strPacket, ref int iPos)
	{
		// The result byte is optional and is only read to skip it; the outcome message comes from
		// RevFightResult.
		if (iPos < strPacket.Length)
			CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		// The fight ends only after queued and playing actions finish; PlayNextAct calls
		// CheckFightOver again later.
		m_bWaitOver = true;
		CountDownTime = 0f;
		CheckFightOver();
	}

	/// <summary>
	/// 11-1 離開戰鬥 : [格, 列] 主角離開時整隊逃跑
	/// </summary>
	public void RevExitFight(string strPacket, ref int iPos)
	{
		byte byCol = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		byte byRow = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		COneFighterInfo cInfo = GetFighterInfo(byCol, byRow);
		if (cInfo == null)
			return;
		// When the player leaves, the fight UI runs the flee for the player's column and the fight
		// ends as with 11-0. Anyone else is just removed from the screen and the grid.
		if (IsMyPlayer(cInfo))
		{
			if (CFightUI.Instance != null)
				CFightUI.Instance.RevFlee(byCol);
			m_bWaitOver = true;
			CheckFightOver();
			return;
		}
		if (CFightUI.Instance != null)
			CFightUI.Instance.ClearOneFighter(byCol, byRow, true);
		g_Func.DestroyAndGC(cInfo, false);
		m_aryFighter[byCol, byRow] = null;
	}

	private void CheckFightOver()
	{
		// All three must hold: an end notice was received, no action is playing and the queue is
		// empty.
		if (!m_bWaitOver || m_iPlayingCount > 0 || m_tActQueue.Count > 0)
			return;
		m_bWaitOver = false;
		EndFight();
	}

	private void EndFight()
	{
		// Statics and the player's war type are reset first, then the UI and the data are cleared,
		// and the form root is released before the map scene loads so that this load removes it.
		IsFighting = false;
		CountDownTime = 0f;
		FFWarType = E_FWSType.FWS_None;
		PlayerWarType = E_WarType.War_None;
		if (WL.InGamePlayer != null)
			WL.InGamePlayer.War_Style = E_WarType.War_None;
		if (CMainForm.Instance != null)
			CMainForm.Instance.InFight(false);
		if (CFightUI.Instance != null)
		{
			if (CFightUI.Instance.FightStausUI != null)
				CFightUI.Instance.FightStausUI.InFight(false);
			CFightUI.Instance.ClearAllFightUnit();
		}
		ClearFighters();
		// Auto play is told the fight is over after the fighter data has been cleared.
		if (Flags.AutoPlay != null)
			Flags.AutoPlay.OnFightOverDo();
		// Fight NPCs, such as PK fake players, are removed from the human manager.
		if (WL.GameManager.HumManage != null)
			WL.GameManager.HumManage.ClearFightNPC();
		KeepFormRoot(false);
		// The scene only changes if currently in the fight scene; otherwise the current scene
		// stays.
		if (WL.GameManager.CurrGameStatus.SceneStatus == E_GameScene.Fight)
			WL.GameManager.DoLoadLevel(E_GameScene.GameScene);
	}

	/// <summary>
	/// 戰鬥結束回到地圖 : 主畫面隨戰鬥場景刪除, 重新顯示
	/// </summary>
	void OnLevelWasLoaded(int iLevel)
	{
		// Checks both the previous and the current scene, so loads between other scenes leave the
		// main form alone.
		if (!IsFighting && WL.GameManager.CurrGameStatus.BeforeScene == E_GameScene.Fight && WL.GameManager.CurrGameStatus.SceneStatus == E_GameScene.GameScene)
			UIHandle.MainForm.Appear();
	}

	private void ClearFighters()
	{
		for (int iCol = 1; iCol <= C_MaxColm; iCol++)
		{
			for (int iRow = 1; iRow <= C_MaxRow; iRow++)
			{
				if (m_aryFighter[iCol, iRow] != null)
					g_Func.DestroyAndGC(m_aryFighter[iCol, iRow], false);
				m_aryFighter[iCol, iRow] = null;
				m_aryFNpcWeapon[iCol, iRow] = 0;
				m_aryAutoSkill[iCol, iRow] = 0;
			}
		}
		m_tFNpcMemSkill.Clear();
		m_tGoddessSkill.Clear();
		m_tActQueue.Clear();
		// Resetting the playing count and end flag drops any action still animating; a later
		// RevSkillEnd is then ignored because the count stays at 0.
		m_iPlayingCount = 0;
		m_bWaitOver = false;
	}

	/// <summary>
	/// Unlike EndFight, this loads no scene and leaves auto play and the human manager alone, but
	/// it also clears the common skills.
	/// </summary>
	public void LogOutClear()
	{
		KeepFormRoot(false);
		ClearFighters();
		IsFighting = false;
		CountDownTime = 0f;
		FFWarType = E_FWSType.FWS_None;
		PlayerWarType = E_WarType.War_None;
		for (int i = 0; i < m_aryMemSkill.Length; i++)
			m_aryMemSkill[i] = 0;
	}

	public override void ResetOnLogout()
	{
		LogOutClear();
	}
	#endregion

	#region 戰場資訊
	/// <summary>
	/// 11-4 PK的假玩家 : [PID, 名字長度, 名字, 性別, 髮型, 等級, 裝備(1~6)] 重複
	/// </summary>
	public void RevInitialPKPlayers(string strPacket, ref int iPos)
	{
		// Records repeat until the packet ends; each one has a variable length because of the
		// name.
		while (iPos < strPacket.Length)
		{
			COtherPlayer cPlayer = ScriptableObject.CreateInstance<COtherPlayer>();
			cPlayer.ID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			cPlayer.Name = CHumManage.PacketReadName(strPacket, ref iPos);
			cPlayer.Sex = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			cPlayer.HeadStyle = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			cPlayer.Lv = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			// Marked as server PK fake players and added as fight NPCs, which is where RevDPKEquip
			// and ShowPlayerMsg later look them up.
			cPlayer.War_Style = E_WarType.War_SerPKFakePlayer;
			ReadEquipIDs(cPlayer, strPacket, ref iPos);
			WL.GameManager.HumManage.AddFightNPC(cPlayer);
		}
	}

	/// <summary>
	/// 11-251 PK假玩家的裝備 : [PID, 裝備(1~6)]
	/// </summary>
	public void RevDPKEquip(string strPacket, ref int iPos)
	{
		int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
		// Looked up among fight NPCs only; for an unknown PID the equipment fields are left
		// unread.
		CBasePlayer cPlayer = WL.GameManager.HumManage.FindFightNPC(iPID);
		if (cPlayer == null)
			return;
		// The equipment is read into the player before RefreshEquip redraws any fighter whose PID
		// or NPC index equals this PID.
		ReadEquipIDs(cPlayer, strPacket, ref iPos);
		RefreshEquip(iPID);
	}

	private void ReadEquipIDs(CBasePlayer cPlayer, string strPacket, ref int iPos)
	{
		// Slot 0 is skipped. A slot whose Equip_Kind is still 0 is initialised with its own index
		// before its item ID is read.
		for (int i = 1; i < cPlayer.Equip.Length; i++)
		{
			if (cPlayer.Equip[i].Equip_Kind == 0)
				cPlayer.Equip[i].DoEquipInit((byte)i);
			cPlayer.Equip[i].ID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
		}
	}

	/// <summary>
	/// 11-5 支援的戰士加入 : [戰士]
	/// </summary>
	public void RevSupportRoleInfo(string strPacket, ref int iPos)
	{
		// ShowFighter ignores the null returned for an out-of-range cell, so a bad record adds
		// nothing.
		ShowFighter(ReadOneFighter(strPacket, ref iPos));
	}

	/// <summary>
	/// 11-13 寵物戰士 : [格, 列, NpcID, 武器, 共通技(1~3)] 重複
	/// </summary>
	public void RevFightNPCInfo(string strPacket, ref int iPos)
	{
		while (iPos < strPacket.Length)
		{
			byte byCol = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			byte byRow = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			ushort wNpcID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			ushort wWeapon = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			// Sized 4 so that the three skills sit at 1..3, like m_aryMemSkill.
			ushort[] arySkill = new ushort[C_MemSkillCount + 1];
			for (int i = 1; i <= C_MemSkillCount; i++)
				arySkill[i] = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			// Skills are stored even when the cell is out of range; only the weapon needs a valid
			// cell.
			m_tFNpcMemSkill[wNpcID] = arySkill;
			if (byCol >= 1 && byCol <= C_MaxColm && byRow >= 1 && byRow <= C_MaxRow)
				m_aryFNpcWeapon[byCol, byRow] = wWeapon;
		}
	}

	/// <summary>
	/// 5-11 主角的共通技 : [特技(1~3)]
	/// </summary>
	public void RevCommonSkill(string strPacket, ref int iPos)
	{
		// Stops at the end of the packet, so a shorter packet leaves the remaining slots
		// unchanged.
		for (int i = 1; i <= C_MemSkillCount && iPos < strPacket.Length; i++)
			m_aryMemSkill[i] = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
		if (UIHandle.BattleSkillForm != null && UIHandle.BattleSkillForm.Visible)
			UIHandle.BattleSkillForm.OnShowStateChange();
	}

	/// <summary>
	/// 11-10 戰場種類 : [戰場種類]
	/// </summary>
	public void RevFightFieldWarType(string strPacket, ref int iPos)
	{
		FFWarType = (E_FWSType)CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		if (CFightUI.Instance != null)
			CFightUI.Instance.RefreshForbit();
	}

	/// <summary>
	/// 50-6 戰場背景 : [背景編號]
	/// </summary>
	public void RevFightArea(string strPacket, ref int iPos)
	{
		ushort wBG = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
		// The number is passed on even if the fight screen is not up yet; CFightBGManager keeps it
		// for its Start.
		CFightBGManager.SetFightBG(wBG);
	}

	/// <summary>
	/// 53-7 戰士換位置 : [格, 列, 新格, 新列]
	/// </summary>
	public void RevChgColmRow(string strPacket, ref int iPos)
	{
		byte byCol = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		byte byRow = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		byte byNewCol = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		byte byNewRow = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		COneFighterInfo cInfo = GetFighterInfo(byCol, byRow);
		// Both the old and the new cell must be valid, otherwise the packet is ignored.
		if (cInfo == null || byNewCol < 1 || byNewCol > C_MaxColm || byNewRow < 1 || byNewRow > C_MaxRow)
			return;
		if (CFightUI.Instance != null)
			CFightUI.Instance.ClearOneFighter(byCol, byRow, true);
		// The old cell is emptied before the info moves, so when old and new cell are the same the
		// fighter is just shown again in place.
		m_aryFighter[byCol, byRow] = null;
		cInfo.Col = byNewCol;
		cInfo.Row = byNewRow;
		m_aryFighter[byNewCol, byNewRow] = cInfo;
		ShowFighter(cInfo);
	}
	#endregion

	#region 回合
	void Update()
	{
		// Counts down to exactly 0: with 0.3 s left and a 0.5 s frame, the result is 0 rather than
		// -0.2.
		if (CountDownTime > 0f)
			CountDownTime = Mathf.Max(0f, CountDownTime - Time.deltaTime);
		if (m_iPlayingCount > 0)
		{
			// While an action plays, time is accumulated. Once 10 s pass without RevSkillEnd, the
			// count is forced to 0 so the queue cannot stall.
			m_fPlayingTime += Time.deltaTime;
			if (m_fPlayingTime < C_MaxActTime)
				return;
			m_iPlayingCount = 0;
		}
		// This also runs on every frame with no action playing, so CheckFightOver is re-checked
		// each frame.
		PlayNextAct();
	}

	/// <summary>
	/// 52-1 開始選擇行動的倒數
	/// </summary>
	public void SetCountDown()
	{
		CountDownTime = C_ChooseTime;
		if (CFightUI.Instance != null)
			CFightUI.Instance.ResetChoose();
	}

	/// <summary>
	/// 51-2 選擇時間結束
	/// </summary>
	public void ReSetTime()
	{
		CountDownTime = 0f;
		// Stops the countdown and hides the choice panel even if time remained.
		if (CFightUI.Instance != null)
			CFightUI.Instance.HideChoosePanel();
	}

	/// <summary>
	/// 我方所有戰士都選好行動
	/// </summary>
	public void ChooseOver()
	{
		CountDownTime = 0f;
		// Sub code 5 of the status type, with no payload.
		WL.GameManager.FConnect.SedMessage(C_StatusType, 5);
	}

	/// <summary>
	/// 53-5 戰士已選好行動 : [格, 列]
	/// </summary>
	public void RevActSetOK(string strPacket, ref int iPos)
	{
		byte byCol = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		byte byRow = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		CFightUnit cUnit = GetUnit(byCol, byRow);
		// Only units already built on the fight screen are marked.
		if (cUnit != null)
			cUnit.IsChoosed = true;
	}

	public void SendAttack(byte byCol, byte byRow, byte byTargetCol, byte byTargetRow, ushort wSkillID)
	{
		// Escape and guard are not remembered, so auto fight repeats the last real skill. An
		// out-of-range cell is still sent but not stored.
		if (wSkillID != C_EscapeSkill && wSkillID != C_GuardSkill && byCol >= 1 && byCol <= C_MaxColm && byRow >= 1 && byRow <= C_MaxRow)
			m_aryAutoSkill[byCol, byRow] = wSkillID;
		// Payload: one char each for attacker column, attacker row, target column and target row,
		// then the skill as a word.
		WL.GameManager.FConnect.SedMessage(C_SkillType, 1,
			CBaseConnect.ByteToChar(byCol) + CBaseConnect.ByteToChar(byRow) +
			CBaseConnect.ByteToChar(byTargetCol) + CBaseConnect.ByteToChar(byTargetRow) +
			CBaseConnect.WordToChar(wSkillID));
	}

	public void SendUseItem(byte byCol, byte byRow, byte byTargetCol, byte byTargetRow, int iItemIdx, int iItemID)
	{
		// Same layout as SendAttack, but with the bag slot as one byte before the item ID word;
		// both ints are narrowed by the casts.
		WL.GameManager.FConnect.SedMessage(C_SkillType, 2,
			CBaseConnect.ByteToChar(byCol) + CBaseConnect.ByteToChar(byRow) +
			CBaseConnect.ByteToChar(byTargetCol) + CBaseConnect.ByteToChar(byTargetRow) +
			CBaseConnect.ByteToChar((byte)iItemIdx) + CBaseConnect.WordToChar((ushort)iItemID));
	}

	/// <summary>
	/// 戰鬥中從物品欄選了戰鬥道具 : 給目前選擇中的戰士使用
	/// </summary>
	public void SetConItem(int iItemID, int iItemIdx)
	{
		if (CFightUI.Instance != null)
			CFightUI.Instance.SetCurrentUseItem(iItemIdx, iItemID);
	}

	/// <summary>
	/// 逃跑或離開觀戰
	/// </summary>
	public void SendFightFlee()
	{
		// Sub code 1 of the fight type, with no payload.
		WL.GameManager.FConnect.SedMessage(C_FightType, 1);
	}

	public void DebugSendWin()
	{
		// Sends the same type and sub code as the 11-0 end notice, with 1 for a win, and only in
		// debug mode.
		if (WL.IsDebug)
			WL.GameManager.FConnect.SedMessage(C_FightType, 0, CBaseConnect.ByteToChar(1));
	}

	public void DebugSendLose()
	{
		if (WL.IsDebug)
			WL.GameManager.FConnect.SedMessage(C_FightType, 0, CBaseConnect.ByteToChar(0));
	}

	/// <summary>
	/// 50-1 特技攻擊 : [格, 列, 特技, 目標數, 目標...]
	/// 目標 : [格, 列, 受擊動作, 屬性種類, 變化值, 變化後的值]
	/// </summary>
	public void RevAttackSkill(string strPacket, ref int iPos)
	{
		// The action is queued rather than played directly, so a result arriving during another
		// animation waits its turn.
		rFightAct rAct = new rFightAct();
		rAct.Col = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		rAct.Row = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		rAct.SkillID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
		rAct.Hits = new List<rFightHit>();
		byte byCount = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		for (int i = 0; i < byCount; i++)
		{
			rFightHit rHit = new rFightHit();
			rHit.Col = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			rHit.Row = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			rHit.HitID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			rHit.AttrKind = (E_AttrKind)CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			rHit.Value = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			rHit.Remain = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			rAct.Hits.Add(rHit);
		}
		m_tActQueue.Enqueue(rAct);
		PlayNextAct();
	}

	/// <summary>
	/// 50-2 使用道具 : [格, 列, 特技, 物品ID, 目標格, 目標列, 屬性種類, 變化值, 變化後的值]
	/// </summary>
	public void RevApplyUseItem(string strPacket, ref int iPos)
	{
		rFightAct rAct = new rFightAct();
		rAct.Col = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		rAct.Row = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		rAct.SkillID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
		ushort wItemID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
		// HitID stays 0, so the target shows a number when Value is non-zero but never a hit
		// motion or a miss.
		rFightHit rHit = new rFightHit();
		rHit.Col = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		rHit.Row = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		rHit.AttrKind = (E_AttrKind)CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		rHit.Value = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
		rHit.Remain = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
		rAct.Hits = new List<rFightHit>();
		rAct.Hits.Add(rHit);
		m_tActQueue.Enqueue(rAct);

		COneItemData cItem = DataMgrs.ItemData.GetOneItem(wItemID);
		// An item entry with ID 0 is treated as not found.
		if (cItem != null && cItem.ID != 0 && WL.GameManager.FlyMsgManager != null)
			WL.GameManager.FlyMsgManager.AddMsg("使用 " + cItem.Name);
		PlayNextAct();
	}

	/// <summary>
	/// 播放佇列中的下一個行動; 沒有戰鬥畫面時直接套用結果
	/// </summary>
	private void PlayNextAct()
	{
		// With no attacker unit on screen, AddSkillCount is not called and the loop applies the
		// next action at once. With one, the count becomes 1 and the loop stops until RevSkillEnd
		// or the Update timeout.
		while (m_iPlayingCount == 0 && m_tActQueue.Count > 0)
		{
			rFightAct rAct = m_tActQueue.Dequeue();
			CFightUnit cAttacker = GetUnit(rAct.Col, rAct.Row);
			if (cAttacker != null)
				cAttacker.SetSkill(rAct.SkillID);
			for (int i = 0; i < rAct.Hits.Count; i++)
			{
				rFightHit rHit = rAct.Hits[i];
				// Attributes are applied from Remain for every hit, even when the target is not on
				// screen, so the data stays right without the fight screen.
				ApplyAttr(rHit.Col, rHit.Row, rHit.AttrKind, rHit.Remain);
				CFightUnit cTarget = GetUnit(rHit.Col, rHit.Row);
				if (cTarget == null)
					continue;
				if (rHit.HitID != 0)
					cTarget.SetHitMotion(rHit.HitID);
				// A non-zero Value shows a number; a Value of 0 with a hit motion shows a miss;
				// when both are 0, nothing is shown.
				if (rHit.Value != 0)
					cTarget.ShowDynamicNum(rHit.Value, rHit.AttrKind);
				else if (rHit.HitID != 0)
					cTarget.ShowMiss();
				TOneTargetInfo rTarget = new TOneTargetInfo();
				rTarget.Col = rHit.Col;
				rTarget.Row = rHit.Row;
				if (cAttacker != null)
					cAttacker.AddTargetInfo(rTarget);
			}
			if (cAttacker != null)
			{
				cAttacker.OnRoundActInfoDone();
				AddSkillCount();
			}
		}
		// Checked after the loop stops, so an end notice that arrived mid-playback ends the fight
		// once the last action finishes.
		CheckFightOver();
	}

	/// <summary>
	/// 一個行動開始播放
	/// </summary>
	public void AddSkillCount()
	{
		m_iPlayingCount++;
		// Each new action restarts the 10 s timeout.
		m_fPlayingTime = 0f;
	}

	/// <summary>
	/// 一個行動播放完畢 (CFightUnit.FinishSkill)
	/// </summary>
	public void RevSkillEnd()
	{
		// The count never goes below 0, so a late RevSkillEnd after the timeout reset is ignored.
		if (m_iPlayingCount > 0)
			m_iPlayingCount--;
		PlayNextAct();
	}

	//戰鬥畫面上已產生完成的戰士
	private CFightUnit GetUnit(byte byCol, byte byRow)
	{
		CFightUnit cUnit = (CFightUI.Instance != null) ? CFightUI.Instance.GetFighter(byCol, byRow) : null;
		// Units whose RoundAction is not yet set count as absent.
		return (cUnit != null && cUnit.RoundAction != null) ? cUnit : null;
	}

	/// <summary>
	/// 戰士屬性改變, 主角本身的HP/SP一併改變
	/// </summary>
	private void ApplyAttr(byte byCol, byte byRow, E_AttrKind eKind, int iValue)
	{
		COneFighterInfo cInfo = GetFighterInfo(byCol, byRow);
		if (cInfo == null)
			return;
		switch (eKind)
		{
			case E_AttrKind.Hp: cInfo.SetHP(iValue); break;
			// Negative SP is clamped to 0 before the ushort cast; for example, -5 becomes 0.
			case E_AttrKind.Sp: cInfo.SetSP((ushort)Mathf.Max(0, iValue)); break;
			case E_AttrKind.MaxHp: cInfo.SetMaxHP(iValue); break;
			case E_AttrKind.MaxSp: cInfo.SetMaxSP(iValue); break;
			// Other kinds change neither the fighter nor the main player.
			default: return;
		}
		Cplayer cMain = WL.InGamePlayer;
		// The main player's own attributes follow only when this cell holds the player, matched
		// the same way as IsMyPlayer.
		if (cMain != null && (cInfo.HumanKind == E_HumKind.Player || cInfo.HumanKind == E_HumKind.Players) && cInfo.PID == cMain.ID)
			cMain.SetAttr(eKind, iValue);
	}
	#endregion

	#region 戰士狀態
	/// <summary>
	/// 51-1 戰士屬性改變 : [格, 列, 屬性種類, 值]
	/// </summary>
	public void RevChangeAttrib(string strPacket, ref int iPos)
	{
		byte byCol = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		byte byRow = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		E_AttrKind eKind = (E_AttrKind)CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		int iValue = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
		ApplyAttr(byCol, byRow, eKind, iValue);
		// SyncHP runs after the data change, so the unit shows the updated value.
		CFightUnit cUnit = GetUnit(byCol, byRow);
		if (cUnit != null)
			cUnit.SyncHP();
	}

	/// <summary>
	/// 53-2 戰士倒下 : [格, 列]
	/// </summary>
	public void RevDead(string strPacket, ref int iPos)
	{
		byte byCol = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		byte byRow = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		// HP is set to 0 in the data before the death is counted and the unit is laid down.
		ApplyAttr(byCol, byRow, E_AttrKind.Hp, 0);
		CountAutoPlayDie(GetFighterInfo(byCol, byRow));
		CFightUnit cUnit = GetUnit(byCol, byRow);
		if (cUnit == null)
			return;
		cUnit.SyncHP();
		cUnit.SetPose(E_Pose.Lie);
	}

	// 自動練功中記下主角與自己寵物的死亡數
	private void CountAutoPlayDie(COneFighterInfo cInfo)
	{
		CAutoPlayManager cAuto = Flags.AutoPlay;
		if (cInfo == null || WL.InGamePlayer == null || cAuto == null || !cAuto.IsWorking)
			return;
		// Counts the player's own death, or the death of a pet whose master is the player; no
		// other fighter is counted.
		if (IsMyPlayer(cInfo))
			cAuto.PlayerDieCnt++;
		else if (cInfo.MasterID == WL.InGamePlayer.ID && cInfo.HumanKind == E_HumKind.FNPC)
			cAuto.FNpcDieCnt++;
	}

	/// <summary>
	/// 53-3 戰士被擊飛 : [格, 列]
	/// </summary>
	public void RevFlyOut(string strPacket, ref int iPos)
	{
		byte byCol = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		byte byRow = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		// Unlike RevDead, a fly-out sets HP to 0 but adds no auto-play death.
		ApplyAttr(byCol, byRow, E_AttrKind.Hp, 0);
		CFightUnit cUnit = GetUnit(byCol, byRow);
		if (cUnit != null)
			cUnit.IsFlyOut = true;
	}

	/// <summary>
	/// 50-3 戰士中了狀態 : [格, 列, 特技, 狀態種類, 屬性]
	/// </summary>
	public void RevSpecEffect(string strPacket, ref int iPos)
	{
		byte byCol = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		byte byRow = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		ushort wSkillID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
		byte byKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		byte byAttr = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		CFightUnit cUnit = GetUnit(byCol, byRow);
		if (cUnit != null)
			cUnit.RestoreStatus(wSkillID, byKind, byAttr);
	}

	/// <summary>
	/// 53-1 戰士狀態解除 : [格, 列, 狀態種類, 屬性]
	/// </summary>
	public void RevRestoreStatus(string strPacket, ref int iPos)
	{
		byte byCol = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		byte byRow = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		byte byKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		byte byAttr = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		CFightUnit cUnit = GetUnit(byCol, byRow);
		if (cUnit != null)
			cUnit.RestoreStatus(0, byKind, byAttr);
	}

	/// <summary>
	/// 50-4 反擊 : [格, 列, 魔法反擊, 值]
	/// </summary>
	public void RevCounterAtr(string strPacket, ref int iPos)
	{
		byte byCol = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		byte byRow = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		bool bMagic = CBaseConnect.PacketReadOne<bool>(strPacket, ref iPos);
		int iValue = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
		CFightUnit cUnit = GetUnit(byCol, byRow);
		if (cUnit != null)
			cUnit.SetCounterAtk(bMagic, iValue);
	}

	/// <summary>
	/// 裝備改變 : 戰鬥中該人物(或寵物)重新穿上
	/// </summary>
	public void RefreshEquip(int iID)
	{
		if (!IsFighting)
			return;
		for (int iCol = 1; iCol <= C_MaxColm; iCol++)
		{
			for (int iRow = 1; iRow <= C_MaxRow; iRow++)
			{
				COneFighterInfo cInfo = m_aryFighter[iCol, iRow];
				// iID may match either the fighter's PID or its NPC index; the unit is always
				// refreshed with the PID.
				if (cInfo == null || (cInfo.PID != iID && cInfo.NPCIdx != iID))
					continue;
				CFightUnit cUnit = GetUnit((byte)iCol, (byte)iRow);
				if (cUnit != null)
					cUnit.RefreshEquip(cInfo.PID);
			}
		}
	}
	#endregion

	#region 訊息
	/// <summary>
	/// 11-3 行動失敗 : [原因(1:逃跑 2:捕捉)]
	/// </summary>
	public void RevFailMsg(string strPacket, ref int iPos)
	{
		byte byKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		switch (byKind)
		{
			case 1: UIHandle.AC_shortMsgForm.showMsg("逃跑失敗", 1.2f); break;
			case 2: UIHandle.AC_shortMsgForm.showMsg("捕捉失敗", 1.2f); break;
			// Any reason other than 1 or 2 gets the general message.
			default: UIHandle.AC_shortMsgForm.showMsg("行動失敗", 1.2f); break;
		}
	}

	/// <summary>
	/// 11-12 戰鬥結果 : [結果(1:勝), 經驗, 金錢]
	/// </summary>
	public void RevFightResult(string strPacket, ref int iPos)
	{
		byte byWin = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		int iExp = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
		int iGold = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
		// Any non-zero result counts as a win; exp and gold are still read on a loss.
		if (byWin == 0)
		{
			UIHandle.AC_shortMsgForm.showMsg("戰鬥失敗", 2f);
			return;
		}
		UIHandle.AC_shortMsgForm.showMsg("戰鬥勝利! 獲得經驗 " + iExp + ", 金錢 " + iGold, 2f);
	}

	/// <summary>
	/// 11-6 求救 : [PID]
	/// </summary>
	public void RevSos(string strPacket, ref int iPos)
	{
		ShowPlayerMsg(CBaseConnect.PacketReadOne<int>(strPacket, ref iPos), " 請求支援!");
	}

	/// <summary>
	/// 53-6 求助 : [PID]
	/// </summary>
	public void RevHelpMsg(string strPacket, ref int iPos)
	{
		ShowPlayerMsg(CBaseConnect.PacketReadOne<int>(strPacket, ref iPos), " 需要幫助!");
	}

	/// <summary>
	/// 11-11 隊伍PK中有人逃跑 : [PID]
	/// </summary>
	public void RevTeamPkEscape(string strPacket, ref int iPos)
	{
		ShowPlayerMsg(CBaseConnect.PacketReadOne<int>(strPacket, ref iPos), " 逃離了PK");
	}

	private void ShowPlayerMsg(int iPID, string strMsg)
	{
		CBasePlayer cPlayer = WL.GameManager.HumManage.FindPlayer(iPID);
		// Falls back to fight NPCs, so PK fake players from 11-4 are found by PID too.
		if (cPlayer == null)
			cPlayer = WL.GameManager.HumManage.FindFightNPC(iPID);
		if (cPlayer != null && WL.GameManager.FlyMsgManager != null)
			WL.GameManager.FlyMsgManager.AddMsg(cPlayer.Name + strMsg);
	}

	/// <summary>
	/// 53-4 戰鬥中得到寶物 : [物品ID]
	/// </summary>
	public void RevFlyTreasure(string strPacket, ref int iPos)
	{
		ushort wItemID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
		COneItemData cItem = DataMgrs.ItemData.GetOneItem(wItemID);
		if (cItem != null && cItem.ID != 0)
			UIHandle.AC_shortMsgForm.showMsg("獲得寶物: " + cItem.Name, 2f);
	}

	/// <summary>
	/// 53-8 擊倒敵人數 : [數量]
	/// </summary>
	public void RevKillEmyNum(string strPacket, ref int iPos)
	{
		// The packet's value replaces the previous count rather than adding to it.
		KillEnemyNum = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
		if (WL.GameManager.FlyMsgManager != null)
			WL.GameManager.FlyMsgManager.AddMsg("擊倒敵人數: " + KillEnemyNum);
	}

	/// <summary>
	/// 50-5 戰鬥中學會技能 : [特技, 等級]
	/// </summary>
	public void RevLearnSkill(string strPacket, ref int iPos)
	{
		ushort wSkillID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
		byte byLv = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		// The skill ID is passed as the extra argument, with the level as the value.
		if (WL.InGamePlayer != null)
			WL.InGamePlayer.SetAttr(E_AttrKind.Skill, byLv, wSkillID);
	}
	#endregion
}
