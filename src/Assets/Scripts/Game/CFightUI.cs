/*
 * Drives the turn-based battle screen. It keeps a 4 × 4 grid of fight units addressed by 1-based
 * column and row, where columns 1–2 form one party and columns 3–4 the other. ShowChoosePanel
 * picks the local player's next unchosen unit and places the action buttons over it. A button
 * handler then records the action with DoChoose and either moves straight on to the next unit or
 * lights target arrows, after which SetTarget checks the picked slot, sends the attack or item use
 * through FightManage and calls ShowChoosePanel again, until no unit is left and FightManage is
 * told that choosing is over. With auto fight on, ShowChoosePanel calls AutoSetSkill, which picks
 * a skill, item or normal attack and a target from the auto-play settings, so the same
 * ShowChoosePanel–SetTarget loop runs through every unit without input; Update ticks the units,
 * shows the countdown, eases the camera back and confirms a long-pressed target.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Data;
using Game.Utility;
using Game.Type;
using Game.Type.Role;
using Game.Logic;
using static Game.Logic.UIHandle;

public class CFightUI : MonoBehaviour
{
    #region < Variables >
    /// <summary>
    /// Equals the grid size C_MaxColm × C_MaxRow, 4 × 4 = 16 slots.
    /// </summary>
    private const int C_MaxFightHum = 16;
    /// <summary>
    /// Grid width. Every side test splits it at C_MaxColm / 2 = 2, so a unit in column 1 or 2 is on
    /// one side and a unit in column 3 or 4 on the other.
    /// </summary>
    private const int C_MaxColm = 4;
    private const int C_MaxRow = 4;
    /// <summary>
    /// Largest step passed to Vector3.MoveTowards per call: MoveCameraToTarget moves at most 6
    /// units per call, and ReturningCamera moves twice that, 12 units per frame.
    /// </summary>
    private const float C_CameraSpeed = 6.0f;
    /// <summary>
    /// Vertical offset in local units from a fighter's StartPos to the place where ShowChoosePanel
    /// puts the action buttons above it.
    /// </summary>
    private const float C_FightChooseUpShift = 25.0f;
    private const string C_NPCPrefabName = "FightNPC";

    /// <summary>
    /// Set in Awake so other code can reach the active battle screen; the Awake of a later instance
    /// replaces it.
    /// </summary>
    public static CFightUI Instance = null;
    private GameObject m_FightCamera;
    public GameObject FightCamera
    {
        get { return m_FightCamera; }
        private set { m_FightCamera = value; }
    }
    /// <summary>
    /// Local camera position captured in LinkObj. ReturningCamera eases back to it, and
    /// MoveCameraToTarget keeps its y and its z (plus the push offset) while following a target's
    /// x.
    /// </summary>
    private Vector3 m_OriCameraPos;
    /// <summary>
    /// While true, ReturningCamera moves the camera toward m_OriCameraPos each frame. It clears
    /// itself once the position matches, and MoveCameraToTarget clears it so the two moves never
    /// compete.
    /// </summary>
    private bool m_bIsReturnCamera = false;
    /// <summary>
    /// When true, MoveCameraToTarget pushes the camera 40 units along z from its original depth.
    /// </summary>
    private bool m_bIsPushCamera = false;
    public bool IsPushCamera
    {
        get { return m_bIsPushCamera; }
        set { m_bIsPushCamera = value; }
    }
    private bool m_bIsAutoFight = false;
    public bool IsAutoFight
    {
        get { return m_bIsAutoFight; }
        set
        {
            // Only a real change calls SetAutoFight, so assigning true while auto fight is already
            // on does not start another auto choice.
            if (m_bIsAutoFight != value)
            {
                m_bIsAutoFight = value;
                SetAutoFight();
            }
        }
    }

    /// <summary>
    /// Status panel told when the local player enters the fight and when allied players or NPCs are
    /// placed. Every use is null-checked, so it may stay unassigned.
    /// </summary>
    public CFightStatusUI FightStausUI = null;

    private GameObject m_RolePanel = null;
    /// <summary>
    /// Hidden template under RolePanel that SetNPC hands to CFightUnit.CreateNew for each placed
    /// unit.
    /// </summary>
    private GameObject m_DefaultUnit = null;
    private UILabel m_LabelCountDown = null;
    private GameObject m_ChoosePanel = null;
    private UIButton m_Btn_Attack = null;
    private UIButton m_Btn_Skill = null;
    private UIButton m_Btn_Guard = null;
    private UIButton m_Btn_Grab = null;
    private UIButton m_Btn_Escape = null;
    private UIButton m_Btn_Auto = null;
    private UIButton m_Btn_Item = null;
    private UIButton m_Btn_Choose = null;
    /// <summary>
    /// Overlay shown over the item button in the two server PK war types, where OnClickItem also
    /// refuses to open the item form.
    /// </summary>
    private UISprite m_Forbid_Item = null;

    private UIButton m_Btn_CancelAutoFight = null;
    private UIButton m_Btn_ExitGuest = null;

    private GameObject m_Panel_SkillInfo = null;
    private UILabel m_Label_SkillName = null;
    private UIButton m_Btn_CancelSkill = null;

    /// <summary>
    /// Long-press state. HoverFightUnit stores the hovered slot here, Update confirms it as the
    /// target through SetTarget on mouse release, and HideAllYellowArrow clears the flag.
    /// </summary>
    private bool m_bIsLongPress = false;
    private byte m_byLongPressCol = 0;
    private byte m_byLongPressRow = 0;

    /// <summary>
    /// Grid indexed [column − 1, row − 1]. Callers pass 1-based column and row, so slot (3, 2)
    /// lives at [2, 1]. Empty slots hold null.
    /// </summary>
    private CFightUnit[,]   m_FightPool = new CFightUnit[C_MaxColm, C_MaxRow];
    /// <summary>
    /// Unit whose NPC ID matched the local player's ID when SetNPC placed it. GetNextChooseFighter
    /// offers it first while it is alive and unchosen, and its column decides which half counts as
    /// the player's side.
    /// </summary>
    private CFightUnit      m_PlayerFighter;
    public CFightUnit FleeFighter
    {
        get
        {
            return m_FleeFighter;
        }
    }
    /// <summary>
    /// Unit taken out of the grid by ClearOneFighter without being destroyed. It stays here until
    /// ClearFleeFighter clears and destroys it.
    /// </summary>
    private CFightUnit      m_FleeFighter;
    /// <summary>
    /// True only while the unit being chosen for is the local player's own unit, not another unit
    /// of the party.
    /// </summary>
    public bool IsSettingPlayerAtk
    {
        get
        {
            bool isAtkPlayer = false;
            if (m_CurrentChooseFighter != null &&
                m_PlayerFighter == m_CurrentChooseFighter)
            {
                isAtkPlayer = true;
            }
            return isAtkPlayer;
        }
    }
    /// <summary>
    /// Unit whose action is being chosen. It is null when no controllable unit is left, and most
    /// handlers below act on it.
    /// </summary>
    private CFightUnit      m_CurrentChooseFighter;
    public CFightUnit CurrentChooseFighter
    {
        get
        {
            return m_CurrentChooseFighter;
        }
    }
    /// <summary>
    /// Reports None until SetNPC has placed the player's own unit.
    /// </summary>
    public Game.Type.E_FightPartyKind PlayerPartyKind
    {
        get
        {
            if (m_PlayerFighter == null)
            {
                return Game.Type.E_FightPartyKind.None;
            }
            return m_PlayerFighter.FightPartyKind;
        }
    }
    #endregion

    #region < Initialize >
	/// <summary>
	/// Runs before Start, so the singleton and every UI reference cached by LinkObj exist before
	/// units are placed and the panel is opened.
	/// </summary>
	private void Awake ()
	{
        Instance = this;
        LinkObj();
	}
	
	private void Start ()
    {
        // FightManage places the fighters first. Then the choose panel opens unless it is already
        // visible, which starts the choosing loop for the first unit.
        WL.GameManager.FightManage.SetFightNPC();
        if (m_ChoosePanel.activeSelf == false)
        {
            ShowChoosePanel();
        }
	}

    private void Update()
    {
        //戰鬥倒數時間顯示
        if (m_LabelCountDown != null)
        {
            // While the countdown runs, the label is shown for anyone who is not watching as a
            // guest, and it shows at least two digits, e.g. 7 as "07".
            if (WL.GameManager.FightManage.CountDownTime > 0)
            {
                if (WL.InGamePlayer != null && 
                    WL.InGamePlayer.War_Style != E_WarType.War_Guest &&
                    m_LabelCountDown.gameObject.activeSelf == false)
                {
                    g_Func.SetGOActive(m_LabelCountDown.gameObject, true);
                }
                m_LabelCountDown.text = WL.GameManager.FightManage.CountDownTime.ToString("00");
            }
            else
            {
                // Once time is up, a pending long-press is dropped and HideAllOtherUI closes the
                // choosing UI. Its guard on the label's active state turns the later frames' calls
                // into no-ops.
                if (m_bIsLongPress)
                {
                    SetTarget(m_byLongPressCol, m_byLongPressRow);
                    m_bIsLongPress = false;
                }
                HideAllOtherUI();
            }
        }
		// Units are made with ScriptableObject.CreateInstance, and Unity does not tick those, so
		// each occupied slot's Update is called from here once per frame.
		for(int col = 0; col < C_MaxColm; col++)
        {
			for(int row = 0; row < C_MaxRow; row++)
            {
				if (m_FightPool[col, row] != null)
                {
					m_FightPool[col, row].Update();
				}
			}
		}
        // Moves the camera only while ResetCameraPos has asked for it.
        ReturningCamera();

        // A slot stored by HoverFightUnit becomes the target as soon as the left mouse button is
        // released.
        if (m_bIsLongPress)
        {
            if (Input.GetMouseButtonUp(0))
            {
                SetTarget(m_byLongPressCol, m_byLongPressRow);
                m_bIsLongPress = false;
            }
        }
	}
    #endregion

    #region < Public Functions >
    /// <summary>
    /// Caches every UI object this screen uses and wires the button clicks. Each lookup is
    /// null-checked, so a missing child just leaves its field null. The cancel-auto and exit
    /// buttons and the choose panel live under WL.FormRoot/FightStatusUI, while RolePanel is a
    /// child of this object.
    /// </summary>
    private void LinkObj()
    {
        FightCamera = GameObject.Find( "FightCamera" );
        if (FightCamera != null)
        {
            m_OriCameraPos = FightCamera.transform.localPosition;
        }

        // The cancel-auto button starts hidden. SetAutoFight shows it while auto fight is on.
        Transform tempTransform = WL.FormRoot.transform.FindChild("FightStatusUI/Btn_CancelAuto");
        if (tempTransform != null)
        {
            m_Btn_CancelAutoFight = tempTransform.gameObject.GetComponent<UIButton>();
            m_Btn_CancelAutoFight.onClick.Add(new EventDelegate(CancelAutoFight));
            g_Func.SetGOActive(m_Btn_CancelAutoFight.gameObject, false);
        }
        tempTransform = WL.FormRoot.transform.FindChild("FightStatusUI/Btn_ExitGuest");
        if (tempTransform != null)
        {
            m_Btn_ExitGuest = tempTransform.gameObject.GetComponent<UIButton>();
            m_Btn_ExitGuest.onClick.Add(new EventDelegate(ExitGuest));
            // The exit button is visible only while the local player watches as a guest.
            // RefreshExitGuest applies the same rule again later.
            g_Func.SetGOActive(m_Btn_ExitGuest.gameObject, WL.InGamePlayer.War_Style == E_WarType.War_Guest);
        }

        tempTransform = transform.FindChild("RolePanel");
        if (tempTransform != null)
        {
            m_RolePanel = tempTransform.gameObject;

            tempTransform = m_RolePanel.transform.FindChild("FightUnit");
            if (tempTransform != null)
            {
                m_DefaultUnit = tempTransform.gameObject;
                // The template itself is kept inactive.
                g_Func.SetGOActive(m_DefaultUnit.gameObject, false);
            }
            tempTransform = m_RolePanel.transform.FindChild("Label_CountDown");
            if (tempTransform != null)
            {
                m_LabelCountDown = tempTransform.gameObject.GetComponent<UILabel>();
                m_LabelCountDown.text = string.Empty;
            }

            tempTransform = m_RolePanel.transform.FindChild("Panel_SkillInfo");
            if (tempTransform != null)
            {
                m_Panel_SkillInfo = tempTransform.gameObject;
                tempTransform = m_Panel_SkillInfo.transform.FindChild("Label_SkillName");
                if (tempTransform != null)
                {
                    m_Label_SkillName = tempTransform.gameObject.GetComponent<UILabel>();
                }
                tempTransform = m_Panel_SkillInfo.transform.FindChild("Btn_CancelSkill");
                if (tempTransform != null)
                {
                    m_Btn_CancelSkill = tempTransform.gameObject.GetComponent<UIButton>();
                    // The cancel button on the skill info panel undoes the pending choice through
                    // CancelCurrentChoose.
                    m_Btn_CancelSkill.onClick.Add(new EventDelegate(CancelCurrentChoose));
                }

                g_Func.SetGOActive(m_Panel_SkillInfo, false);
            }
        }

        tempTransform = WL.FormRoot.transform.FindChild("FightStatusUI/Panel_FightChoose");
        if (tempTransform != null)
        {
            m_ChoosePanel = tempTransform.gameObject;

            tempTransform = m_ChoosePanel.transform.FindChild("Btn_Attack");
            if (tempTransform != null)
            {
                m_Btn_Attack = tempTransform.gameObject.GetComponent<UIButton>();
                m_Btn_Attack.onClick.Add(new EventDelegate(OnClickNormalAttack));
            }
            tempTransform = m_ChoosePanel.transform.FindChild("Btn_Skill");
            if (tempTransform != null)
            {
                m_Btn_Skill = tempTransform.gameObject.GetComponent<UIButton>();
                m_Btn_Skill.onClick.Add(new EventDelegate(OnClickSkillAttack));
            }
            tempTransform = m_ChoosePanel.transform.FindChild("Btn_Gurd");
            if (tempTransform != null)
            {
                m_Btn_Guard = tempTransform.gameObject.GetComponent<UIButton>();
                m_Btn_Guard.onClick.Add(new EventDelegate(OnClickGuard));
            }
            tempTransform = m_ChoosePanel.transform.FindChild("Btn_Grab");
            if (tempTransform != null)
            {
                m_Btn_Grab = tempTransform.gameObject.GetComponent<UIButton>();
                m_Btn_Grab.onClick.Add(new EventDelegate(OnClickGrab));
            }
            tempTransform = m_ChoosePanel.transform.FindChild("Btn_Escape");
            if (tempTransform != null)
            {
                m_Btn_Escape = tempTransform.gameObject.GetComponent<UIButton>();
                m_Btn_Escape.onClick.Add(new EventDelegate(OnClickEscape));
            }
            tempTransform = m_ChoosePanel.transform.FindChild("Btn_Auto");
            if (tempTransform != null)
            {
                m_Btn_Auto = tempTransform.gameObject.GetComponent<UIButton>();
                m_Btn_Auto.onClick.Add(new EventDelegate(OnClickAuto));
            }
            tempTransform = m_ChoosePanel.transform.FindChild("Btn_Item");
            if (tempTransform != null)
            {
                m_Btn_Item = tempTransform.gameObject.GetComponent<UIButton>();
                m_Btn_Item.onClick.Add(new EventDelegate(OnClickItem));
            }
            tempTransform = m_ChoosePanel.transform.FindChild("Btn_Choose");
            if (tempTransform != null)
            {
                m_Btn_Choose = tempTransform.gameObject.GetComponent<UIButton>();
                m_Btn_Choose.onClick.Add(new EventDelegate(OnClickChoose));
            }
            tempTransform = m_ChoosePanel.transform.FindChild("Forbid_Item");
            if (tempTransform != null)
            {
                m_Forbid_Item = tempTransform.gameObject.GetComponent<UISprite>();
                if (m_Forbid_Item != null)
                {
                    // Item use is refused in the two server PK war types, so the forbid overlay is
                    // shown there. RefreshForbit applies the same test again.
                    g_Func.SetGOActive(m_Forbid_Item,
                        CFightManager.FFWarType == E_FWSType.FWS_SerWorldPK ||
                        CFightManager.FFWarType == E_FWSType.FWS_SerPKFakePlayer);
                }
            }

            // The panel starts hidden. Start or ShowChoosePanel opens it once there is a unit to
            // choose for.
            g_Func.SetGOActive(m_ChoosePanel, false);
        }
    }

    /// <summary>
    /// Places a unit at 1-based (byCol, byRow) and reports it to the status and main forms. A
    /// column or row outside 1–4 is ignored, and so is an occupied slot, so a repeated placement
    /// keeps the first unit. A Players unit is added to the status panel only when it sits on the
    /// same half as the local player's unit, which must therefore be placed first. E.g. the player
    /// in column 2 and an ally in column 1 both satisfy &lt;= 2, so the ally is added.
    /// </summary>
    public void SetNPC(int iMasterID, int iNPCID, byte byCol, byte byRow, E_HumKind eHumanKind)
    {
        if (byCol <= 0 || byRow <= 0)
        {
            return;
        }
        if (byCol > C_MaxColm || byRow > C_MaxRow)
        {
            return;
        }
        if (m_FightPool[byCol - 1, byRow - 1] != null)
        {
            return;
        }

        CFightUnit newFightUnit = ScriptableObject.CreateInstance<CFightUnit>();
        m_FightPool[byCol - 1, byRow - 1] = newFightUnit;
        // An ID matching the local player's marks this as the player's own unit and switches the
        // status panel into fight mode.
        if (iNPCID == WL.InGamePlayer.ID)
        {
            m_PlayerFighter = newFightUnit;

            if (FightStausUI != null)
            {
                FightStausUI.InFight(true);
            }
        }
        // Player and Players units are created from their own ID with a zero NPC number. Every
        // other kind is created under its master's ID, with the NPC ID narrowed to ushort, and is
        // reported to the status panel by slot.
        if (eHumanKind == E_HumKind.Player)
        {
            newFightUnit.CreateNew(byCol, byRow, m_DefaultUnit, iNPCID, 0);
        }
        else if (eHumanKind == E_HumKind.Players)
        {
            newFightUnit.CreateNew(byCol, byRow, m_DefaultUnit, iNPCID, 0);
            if (FightStausUI != null && iNPCID != WL.InGamePlayer.ID &&
                m_PlayerFighter != null)
            {
                // Same-side test: both columns are <= 2, or both are > 2.
                if ((m_PlayerFighter.Col <= C_MaxColm / 2) && (byCol <= C_MaxColm / 2) ||
                    (m_PlayerFighter.Col > C_MaxColm / 2) && (byCol > C_MaxColm / 2))
                {
                    FightStausUI.AddPlayer(iNPCID);
                }
            }
        }
        else
        {
            newFightUnit.CreateNew(byCol, byRow, m_DefaultUnit, iMasterID, (ushort)iNPCID);
            if (FightStausUI != null)
            {
                FightStausUI.AddFNPC(byCol, byRow);
            }
        }
        if (CMainForm.Instance != null)
        {
            CMainForm.Instance.InFight(true);
        }
    }

    /// <summary>
    /// 做Debug時，暫時將8v8補滿
    /// </summary>
    public void DebugSet8V8()
    {
        // Outside debug builds this does nothing. Each empty slot is filled through SetNPC with
        // the local player's ID and set to the Prepare pose. Because the ID matches the local
        // player, each call also makes the new unit m_PlayerFighter, so after the loop that
        // reference points to the last slot filled, in column-then-row order.
        if (WL.IsDebug == false)
        {
            return;
        }

        for (int col = 1; col <= C_MaxColm; col++)
        {
            for (int row = 1; row <= C_MaxRow; row++)
            {
                if (m_FightPool[col - 1, row - 1] != null)
                {
                    continue;
                }
                SetNPC(WL.InGamePlayer.ID, WL.InGamePlayer.ID, (byte)col, (byte)row, E_HumKind.Player);
                m_FightPool[col - 1, row - 1].SetPose(E_Pose.Prepare);
            }
        }
    }

    /// <summary>
    /// 取得特定位置的戰士
    /// </summary>
    /// <param name="byCol"></param>
    /// <param name="byRow"></param>
    /// <returns></returns>
    public CFightUnit GetFighter(byte byCol, byte byRow)
    {
        // Converts to 0-based before the bounds check. A byte 0 wraps to 255 on the subtraction,
        // so column or row 0 fails the upper bound and returns null. The auto-play code turns
        // Vector2 slots into units here, so its (0, 0) "not found" vector also gives null.
        byCol -= 1;
        byRow -= 1;
        if (byCol >= 0 && byCol < C_MaxColm &&
            byRow >= 0 && byRow < C_MaxRow)
        {
            return m_FightPool[byCol, byRow];
        }
        return null;
    }

    #region ChooseAttack
    /// <summary>
    /// 顯示戰鬥選項視窗
    /// </summary>
    public void ShowChoosePanel()
    {
        // Guest spectators never choose actions.
        if (WL.InGamePlayer.War_Style == E_WarType.War_Guest)
        {
            return;
        }

        // Picks the next controllable unit. When none is left, FightManage is told that the
        // choosing phase is over and the panel is hidden.
        GetNextChooseFighter();

        if (m_CurrentChooseFighter == null)
        {
            //沒有可以操作的戰鬥者，就結束選擇戰鬥行為
            WL.GameManager.FightManage.ChooseOver();
            HideChoosePanel();
        }

        if (m_ChoosePanel != null && m_CurrentChooseFighter != null)
        {
            g_Func.SetGOActive(m_ChoosePanel, true);

            Vector3 fighterStartPos = m_CurrentChooseFighter.StartPos;
            // The panel sits C_FightChooseUpShift above the unit's start position and 1 lower on
            // z, e.g. StartPos (100, −50, 0) puts it at (100, −25, −1).
            m_ChoosePanel.transform.localPosition = new Vector3(
                fighterStartPos.x,
                fighterStartPos.y + C_FightChooseUpShift, 
                fighterStartPos.z - 1.0f);

            COneFighterInfo oneFighter = WL.GameManager.FightManage.GetFighterInfo(m_CurrentChooseFighter.Col, m_CurrentChooseFighter.Row);
            if (oneFighter != null && oneFighter.PID == WL.InGamePlayer.ID)
            {
                //如果是自己就看特技條件有沒有開啟然後決定特技能不能按
                m_Btn_Skill.isEnabled = (WL.InGamePlayer.BodyOffId == 0) ? true : false;
            }
            else
            {
                m_Btn_Skill.isEnabled = true;
            }

            if (m_Btn_Choose != null)
            {
                // The repeat button is hidden on a unit's first fight. Otherwise it shows the icon
                // of the unit's last choice, with the attack icon as fallback, and OnClickChoose
                // repeats that choice.
                g_Func.SetGOActive(m_Btn_Choose.gameObject, !m_CurrentChooseFighter.IsFirstFight);
                switch (m_CurrentChooseFighter.LastChoose)
                {
                    case E_FightChoose.NormalAttack:
                        m_Btn_Choose.normalSprite = m_Btn_Attack.normalSprite;
                        break;
                    case E_FightChoose.SkillAttack:
                        m_Btn_Choose.normalSprite = m_Btn_Skill.normalSprite;
                        break;
                    case E_FightChoose.Guard:
                        m_Btn_Choose.normalSprite = m_Btn_Guard.normalSprite;
                        break;
                    case E_FightChoose.Grab:
                        m_Btn_Choose.normalSprite = m_Btn_Grab.normalSprite;
                        break;
                    case E_FightChoose.Esacape:
                        m_Btn_Choose.normalSprite = m_Btn_Escape.normalSprite;
                        break;
                    case E_FightChoose.Auto:
                        m_Btn_Choose.normalSprite = m_Btn_Auto.normalSprite;
                        break;
                    case E_FightChoose.Item:
                        m_Btn_Choose.normalSprite = m_Btn_Item.normalSprite;
                        break;
                    default:
                        m_Btn_Choose.normalSprite = m_Btn_Attack.normalSprite;
                        break;
                }
            }
        }

        // In auto fight the choice is made at once. AutoSetSkill ends in SetTarget, which calls
        // this method again, so one call can run through every remaining unit.
        if (IsAutoFight)
        {
            AutoSetSkill();
        }
    }

    /// <summary>
    /// 底下會自動找到玉自己隊伍相關的人，
    /// </summary>
    private void GetNextChooseFighter()
    {
        // m_PlayerFighter must already be placed. The player's own unit comes first while it is
        // alive and unchosen, and the item and hotkey forms are then pointed at index 0.
        if (m_PlayerFighter.IsChoosed == false && m_PlayerFighter.IsDead == false)
        {
            m_CurrentChooseFighter = m_PlayerFighter;

            UI_ItemForm.FightInfoPlayer = 0;
            UI_HotKeyForm.ShowHotImg(0);
        }
        else
        {
            // Otherwise only the player's half is scanned, 0-based columns 0–1 for the left party
            // or 2–3 for the right, column by column and, within a column, row by row.
            int firstForIndex = 0;
            int secondForIndex = C_MaxColm / 2 - 1;
            if (m_PlayerFighter.FightPartyKind == E_FightPartyKind.Right)
            {
                firstForIndex = C_MaxColm / 2;
                secondForIndex = C_MaxColm - 1;
            }
            for (int col = firstForIndex; col <= secondForIndex; col++)
            {
                for (int row = 0; row < C_MaxRow; row++)
                {
                    if (m_FightPool[col, row] == null)
                    {
                        continue;
                    }

                    COneFighterInfo oneInfo = WL.GameManager.FightManage.GetFighterInfo(m_FightPool[col, row].Col, m_FightPool[col, row].Row);
                    // Other players' characters are skipped, and so is any unit whose master is
                    // not the local player, so only the local player's own units are left.
                    if (oneInfo.HumanKind == E_HumKind.Players)
                    {
                        if (oneInfo.PID != WL.InGamePlayer.ID)
                        {
                            continue;
                        }
                    }

                    //看有沒有寵物
                    if (oneInfo.MasterID != WL.InGamePlayer.ID)
                    {
                        continue;
                    }

                    if (m_FightPool[col, row].IsChoosed ||
                        m_FightPool[col, row].IsDead)
                    {
                        continue;
                    }

                    // A unit with a SealStatus from 1 to 50, or with a FaintStatus of 173, is
                    // skipped.
                    if (m_FightPool[col, row].SealStatus >= 1 && m_FightPool[col, row].SealStatus <= 50)
                    {
                        continue;
                    }

                    if (m_FightPool[col, row].FaintStatus == 173)
                    {
                        continue;
                    }

                    // The first unit that passes becomes the current one, and its NPCIdx drives
                    // the item and hotkey forms. When nothing passes, the current unit becomes
                    // null.
                    m_CurrentChooseFighter = m_FightPool[col, row];

                    UI_ItemForm.FightInfoPlayer = (byte)oneInfo.NPCIdx;
                    UI_HotKeyForm.ShowHotImg(oneInfo.NPCIdx);
                    return;
                }
            }

            m_CurrentChooseFighter = null;
        }
    }

    /// <summary>
    /// 清除所有的特技動作
    /// </summary>
    public void ClearAllSkillMotion()
    {
        // Calls ClearOnce on the round action of every living unit that has one. Empty slots,
        // fallen units and units without a RoundAction are skipped.
        for (int col = 0; col < C_MaxColm; col++)
        {
            for (int row = 0; row < C_MaxRow; row++)
            {
                if (m_FightPool[col, row] == null)
                {
                    continue;
                }
                if (m_FightPool[col, row].IsDead)
                {
                    continue;
                }
                if (m_FightPool[col, row].RoundAction == null)
                {
                    continue;
                }
                m_FightPool[col, row].RoundAction.ClearOnce();
            }
        }
    }

    /// <summary>
    /// 重置整個隊伍的動作
    /// </summary>
    public void ResetChoose()
    {
        // Without the player's own unit there is no choosing phase, so nothing is reset.
        if (m_PlayerFighter == null)
        {
            return;
        }

        // Every unit's choice is cleared, so the ShowChoosePanel call below starts again from the
        // player's own unit.
        for (int col = 0; col < C_MaxColm; col++)
        {
            for (int row = 0; row < C_MaxRow; row++)
            {
                if (m_FightPool[col, row] == null)
                {
                    continue;
                }
                m_FightPool[col, row].ResetChoose();
            }
        }

        HideAllArrow();
        ShowChoosePanel();
    }

    /// <summary>
    /// 隱藏戰鬥選項視窗
    /// </summary>
    public void HideChoosePanel()
    {
        g_Func.SetGOActive(m_ChoosePanel, false);
    }

    /// <summary>
    /// Shows the panel where it is, without picking a new unit or moving the panel, unlike
    /// ShowChoosePanel.
    /// </summary>
    public void OnlyShowChoosePanel()
    {
        g_Func.SetGOActive(m_ChoosePanel, true);
    }

    private void OnClickNormalAttack()
    {
        // Records a normal attack and lights arrows over living enemies. The attack is sent only
        // once SetTarget receives a target slot.
        if (m_Btn_Choose != null)
        {
            m_Btn_Choose.normalSprite = m_Btn_Attack.normalSprite;
        }
        if (m_CurrentChooseFighter != null)
        {
            m_CurrentChooseFighter.DoChoose(E_FightChoose.NormalAttack);
        }
        ShowTargetArrow();
        HideChoosePanel();
    }

    private void OnClickSkillAttack()
    {
        // Same rule as in ShowChoosePanel: the player's own unit (NPCID 0) cannot use skills while
        // BodyOffId is non-zero.
        if (m_CurrentChooseFighter.NPCID == 0 &&
            WL.InGamePlayer.BodyOffId > 0)
        {
            return;
        }

        if (m_Btn_Choose != null)
        {
            m_Btn_Choose.normalSprite = m_Btn_Skill.normalSprite;
        }
        if (m_CurrentChooseFighter != null && CUI_BattleSkill.instance != null)
        {
            // The skill window opens for the player's ID when the unit is the player's own, and
            // for the unit's NPC ID otherwise. The choose panel hides only when that window
            // exists.
            if (m_CurrentChooseFighter.NPCID == 0)
            {
                CUI_BattleSkill.instance.Appear(WL.InGamePlayer.ID);
            }
            else
            {
                CUI_BattleSkill.instance.Appear(m_CurrentChooseFighter.NPCID);
            }

            HideChoosePanel();
        }
    }

    private void OnClickGuard()
    {
        if (m_Btn_Choose != null)
        {
            m_Btn_Choose.normalSprite = m_Btn_Guard.normalSprite;
        }
        // Guard needs no target, so after recording it the panel moves straight on to the next
        // unit.
        if (m_CurrentChooseFighter != null)
        {
            m_CurrentChooseFighter.DoChoose(E_FightChoose.Guard);
        }
        ShowChoosePanel();
    }

    private void OnClickGrab()
    {
        if (m_Btn_Choose != null)
        {
            m_Btn_Choose.normalSprite = m_Btn_Grab.normalSprite;
        }
        // Grab needs a target. GetCurrentChooseID maps it to skill 10008, so the arrows and
        // SetTarget follow that skill's target rules.
        if (m_CurrentChooseFighter != null)
        {
            m_CurrentChooseFighter.DoChoose(E_FightChoose.Grab);
        }
        ShowTargetArrow();
        HideChoosePanel();
    }

    private void OnClickEscape()
    {
        if (m_Btn_Choose != null)
        {
            m_Btn_Choose.normalSprite = m_Btn_Escape.normalSprite;
        }
        // Like guard, escape needs no target, so the next unit is offered at once.
        if (m_CurrentChooseFighter != null)
        {
           m_CurrentChooseFighter.DoChoose(E_FightChoose.Esacape);
        }
        ShowChoosePanel();
    }

    private void OnClickAuto()
    {
        if (m_Btn_Choose != null)
        {
            m_Btn_Choose.normalSprite = m_Btn_Auto.normalSprite;
        }
        if (m_CurrentChooseFighter != null)
        {
            m_CurrentChooseFighter.DoChoose(E_FightChoose.Auto);
        }
        // Turning auto fight on runs SetAutoFight, and through it AutoSetSkill, for the current
        // unit. If auto fight was already on, the setter does nothing more.
        IsAutoFight = true;
    }

    private void OnClickItem()
    {
        // Items are refused in the two server PK war types, which matches the Forbid_Item overlay.
        // Otherwise the item form opens; SetCurrentUseItem is where an item choice is recorded and
        // its arrows shown.
        if (CFightManager.FFWarType == E_FWSType.FWS_SerWorldPK)
        {
            return;
        }
        if (CFightManager.FFWarType == E_FWSType.FWS_SerPKFakePlayer)
        {
            return;
        }

        if (m_Btn_Choose != null)
        {
            m_Btn_Choose.normalSprite = m_Btn_Item.normalSprite;
        }
        UI_ItemForm.Appear();
    }

    private void OnClickChoose()
    {
        // Repeats the unit's last action.
        if (m_CurrentChooseFighter == null)
        {
            return;
        }

        // A repeated skill is refused with a message when the unit's current SP is below the
        // skill's ReduceSP, e.g. 20 SP against a cost of 30.
        if (m_CurrentChooseFighter.LastChoose == E_FightChoose.SkillAttack)
        {
            COneSkillData oneSkill = DataMgrs.SkillData.FindOne(m_CurrentChooseFighter.ChooseSkillID);
            int usebleSP = WL.GameManager.FightManage.GetFighterAttr(m_CurrentChooseFighter.Col, m_CurrentChooseFighter.Row, E_AttrKind.Sp);
            if (usebleSP < oneSkill.ReduceSP)
            {
                AC_shortMsgForm.showMsg("Sp不足無法使用", 1.2f);
                return;
            }
        }

        m_CurrentChooseFighter.DoChoose(
            E_FightChoose.LastChoose);

        // For an attack or skill, the last target is reused through AutoSetTarget when one was
        // recorded (LastChooseCol > 0), and for a skill only when its FightWay is 1 or 2.
        // Otherwise the player picks from arrows. AutoSetTarget moves to another living unit of
        // that half if the old target has fallen.
        if (m_CurrentChooseFighter.LastChoose == E_FightChoose.NormalAttack ||
            m_CurrentChooseFighter.LastChoose == E_FightChoose.SkillAttack)
        {
            bool showLastTarget = true;
            if (m_CurrentChooseFighter.LastChoose == E_FightChoose.SkillAttack)
            {
                COneSkillData oneSkill = DataMgrs.SkillData.FindOne(m_CurrentChooseFighter.ChooseSkillID);
                if (oneSkill.FightWay != 2 && oneSkill.FightWay != 1)
                {
                    showLastTarget = false;
                }
            }
            if (showLastTarget && m_CurrentChooseFighter.LastChooseCol > 0)
            {
                AutoSetTarget(m_CurrentChooseFighter.LastChooseCol, m_CurrentChooseFighter.LastChooseRow);
            }
            else
            {
                ShowTargetArrow();
                HideChoosePanel();
            }
        }
        else if (m_CurrentChooseFighter.LastChoose == E_FightChoose.Grab)
        {
            ShowTargetArrow();
            HideChoosePanel();
        }
        else
        {
            // Actions without a target move straight on to the next unit.
            ShowChoosePanel();
        }
    }

    #region 自動戰鬥用
    /// <summary>
    /// Maps Left to Right, and every other value, None included, to Left.
    /// </summary>
    private E_FightPartyKind FindEnemyPartyKind(E_FightPartyKind eFightPartyKind)
    {
        E_FightPartyKind eFightPartyKindEnemy = E_FightPartyKind.None;
        if (eFightPartyKind == E_FightPartyKind.Left)
        {
            eFightPartyKindEnemy = E_FightPartyKind.Right;
        }
        else
        {
            eFightPartyKindEnemy = E_FightPartyKind.Left;
        }

        return eFightPartyKindEnemy;
    }

    /// <summary>
    /// Chooses an action for the current unit in auto fight. When auto play is working,
    /// AutoSetToFight tries its rules first. If it is not working or no rule succeeds,
    /// FightManage's suggested skill is used: 0, or a skill SetCurrentFightChoose refuses, falls
    /// back to a normal attack, and AutoSetTarget then picks the default enemy slot.
    /// </summary>
    private void AutoSetSkill()
    {
        if (m_CurrentChooseFighter != null)
        {
            if (Flags.AutoPlay != null && Flags.AutoPlay.IsWorking)
            {
                if (AutoSetToFight())
                {
                    return;
                }
            }
            ushort skillID = WL.GameManager.FightManage.GetAutoSkill(m_CurrentChooseFighter.Col, m_CurrentChooseFighter.Row);
            if (skillID == 0)
            {
                m_CurrentChooseFighter.DoChoose(E_FightChoose.NormalAttack);
                AutoSetTarget();
            }
            else
            {
                if (SetCurrentFightChoose(skillID) == false)
                {
                    m_CurrentChooseFighter.DoChoose(E_FightChoose.NormalAttack);
                }
                AutoSetTarget();
            }
        }
    }

    /// <summary>
    /// 找到要自動挑戰的技能或道具
    /// </summary>
    /// <returns></returns>
    private bool AutoSetToFight()
    {
        // Rules are tried in a fixed priority, and the first success stops the chain: revive on a
        // fallen ally, enemy HP threshold, own-side HP, own-side SP, the per-round list, the
        // ordered list, and last a plain normal attack. A rule that succeeds has already recorded
        // the choice and sent its target.
        bool bIsSuccess = false;
        if (m_CurrentChooseFighter == null)
        {
            return bIsSuccess;
        }
        rAdvSettingInfo advSettingInfo = new rAdvSettingInfo();
        advSettingInfo.Init();

        // Only the player's character (Players) and a following NPC (FollowNpc) have settings. For
        // any other kind this returns false, and AutoSetSkill falls back to FightManage's
        // suggestion.
        E_HumKind eHumKind = WL.GameManager.FightManage.GetFighterHumKind(m_CurrentChooseFighter.Col, m_CurrentChooseFighter.Row);
        if (eHumKind == E_HumKind.Players)
        {
            advSettingInfo.CopyFrom(Flags.AutoPlay.GetAdvSettingInfo(E_AdvSettingKind.Player));
        }
        else
        if (eHumKind == E_HumKind.FollowNpc)
        {
            advSettingInfo.CopyFrom(Flags.AutoPlay.GetAdvSettingInfo(E_AdvSettingKind.Pet));
        }
        else
        {
            return bIsSuccess;
        }

        bIsSuccess = OnMySideDie_AutoPlay(advSettingInfo);
        if (bIsSuccess == false)
        {
            bIsSuccess = OnEnemyLessThanHP_AutoPlay(advSettingInfo);
        }
        if (bIsSuccess == false)
        {
            bIsSuccess = OnMySideLessThanHP_AutoPlay(advSettingInfo);
        }
        if (bIsSuccess == false)
        {
            bIsSuccess = OnMySideLessThanSP_AutoPlay(advSettingInfo);
        }
        if (bIsSuccess == false)
        {
            bIsSuccess = OnRoundProcess_AutoPlay(advSettingInfo);
        }
        if (bIsSuccess == false)
        {
            bIsSuccess = OnOrderProcess_AutoPlay(advSettingInfo);
        }
        if (bIsSuccess == false)
        {
            bIsSuccess = UseNormalAttack();
        }

        return bIsSuccess;
    }

    /// <summary>
    /// Uses skill 10001 against the first enemy from FindEmemy. vBeHit holds the caster's own slot
    /// and vSrc the target, the order SkillUseCheck expects. With no living enemy vSrc stays (0, 0)
    /// and nothing is chosen.
    /// </summary>
    private bool UseNormalAttack()
    {
        bool bIsSuccess = false;
        ushort skillID = 10001;
        Vector2 vSrc = Vector2.zero;
        Vector2 vBeHit = Vector2.zero;
        if (m_CurrentChooseFighter == null)
        {
            return bIsSuccess;
        }
        if (m_PlayerFighter == null)
        {
            return bIsSuccess;
        }
        E_FightPartyKind eFightPartyKind = m_PlayerFighter.FightPartyKind;
        E_FightPartyKind eFightPartyKindEnemy = FindEnemyPartyKind(eFightPartyKind);

        vBeHit = new Vector2(m_CurrentChooseFighter.Col, m_CurrentChooseFighter.Row);
        vSrc = FindEmemy(eFightPartyKindEnemy);
        if (vSrc != Vector2.zero)
        {
            if (SkillUseCheck(skillID, vBeHit, vSrc) == false)
            {
                return bIsSuccess;
            }
            bIsSuccess = SetCurrentFightChoose(skillID);
        }

        if (bIsSuccess)
        {
            AutoSetTarget2(
               (byte)vSrc.x,
               (byte)vSrc.y);
        }
        return bIsSuccess;
    }

    /// <summary>
    /// When UseAssignSkill is set, tries the two entries of IDList_Order in turn and skips any
    /// entry whose ID or kind is 0. Skills 60021 and 60041 are cast on the caster itself, and
    /// anything else on the first enemy. A failed SkillUseCheck ends the search at once, so the
    /// second entry is tried only when the first is empty, finds no enemy, or is refused by
    /// SetCurrentFightChoose.
    /// </summary>
    private bool OnOrderProcess_AutoPlay(rAdvSettingInfo advSettingInfo)
    {
        bool bIsSuccess = false;
        ushort skillID = 0;
        Vector2 vSrc = Vector2.zero;
        Vector2 vBeHit = Vector2.zero;
        if (m_CurrentChooseFighter == null)
        {
            return bIsSuccess;
        }
        if (m_PlayerFighter == null)
        {
            return bIsSuccess;
        }
        if (advSettingInfo.UseAssignSkill == false)
        {
            return bIsSuccess;
        }

        E_FightPartyKind eFightPartyKind = m_PlayerFighter.FightPartyKind;
        E_FightPartyKind eFightPartyKindEnemy = FindEnemyPartyKind(eFightPartyKind);

        vBeHit = new Vector2(m_CurrentChooseFighter.Col, m_CurrentChooseFighter.Row);
        for (int i = 0; i < 2; i++)
        {
            if (advSettingInfo.IDList_Order[i].ID == 0)
            {
                continue;
            }
            if ((int)advSettingInfo.IDList_Order[i].EIDKind == 0)
            {
                continue;
            }
            skillID = advSettingInfo.IDList_Order[i].ID;

            if (skillID == 60021 || skillID == 60041)
            {
                vSrc = vBeHit;
            }
            else
            {
                vSrc = FindEmemy(eFightPartyKindEnemy);
            }
            if (vSrc != Vector2.zero)
            {
                if (SkillUseCheck(skillID, vBeHit, vSrc) == false)
                {
                    return bIsSuccess;
                }
                bIsSuccess = SetCurrentFightChoose(skillID);
                if (bIsSuccess)
                {
                    break;
                }
            }
        }

        if (bIsSuccess)
        {
            AutoSetTarget2(
               (byte)vSrc.x,
               (byte)vSrc.y);
        }
        return bIsSuccess;
    }

    /// <summary>
    /// Uses one entry of IDList_Round per call, in order, for the first three calls. The counter
    /// AutoProcCount lives on the player, at index 1 for the player's character and index 2 for a
    /// following NPC. It is advanced before the entry is checked, so an empty or failing entry
    /// still uses up its turn. E.g. a counter of 1 reads IDList_Round[1] and leaves the counter at
    /// 2; once it reaches 3 this rule no longer fires.
    /// </summary>
    private bool OnRoundProcess_AutoPlay(rAdvSettingInfo advSettingInfo)
    {
        bool bIsSuccess = false;
        ushort skillID = 0;
        Vector2 vSrc = Vector2.zero;
        Vector2 vBeHit = Vector2.zero;
        byte byIdx = 0;
        int nCount = 0;
        Cplayer player = null;
        if (m_CurrentChooseFighter == null)
        {
            return bIsSuccess;
        }
        if (m_PlayerFighter == null)
        {
            return bIsSuccess;
        }
        if (advSettingInfo.UseOnRound == false)
        {
            return bIsSuccess;
        }

        player = WL.InGamePlayer;
        E_ToWho eToWho;
        E_FightPartyKind eFightPartyKind = m_PlayerFighter.FightPartyKind;
        E_FightPartyKind eFightPartyKindEnemy = FindEnemyPartyKind(eFightPartyKind);

        E_HumKind eHumKind = WL.GameManager.FightManage.GetFighterHumKind(m_CurrentChooseFighter.Col, m_CurrentChooseFighter.Row);
        if (eHumKind == E_HumKind.Players)
        {
            byIdx = 1;
        }
        else
        if (eHumKind == E_HumKind.FollowNpc)
        {
            byIdx = 2;
        }
        else
        {
            return bIsSuccess;
        }

        vBeHit = new Vector2(m_CurrentChooseFighter.Col, m_CurrentChooseFighter.Row);
        nCount = player.AutoProcCount[byIdx];
        if (nCount < 3)
        {
            player.AutoProcCount[byIdx] = nCount + 1;

            if (advSettingInfo.IDList_Round[nCount].ID == 0)
            {
                return bIsSuccess;
            }
            if ((int)advSettingInfo.IDList_Round[nCount].EIDKind == 0)
            {
                return bIsSuccess;
            }
            skillID = advSettingInfo.IDList_Round[nCount].ID;
            eToWho = advSettingInfo.IDList_Round[nCount].EToWho;

            // The target comes from FindCastTarget with the entry's EToWho. A skill entry must
            // still pass SkillUseCheck, while an item entry goes through AutoUseItemInFight.
            vSrc = FindCastTarget(skillID, eToWho);
            if (vSrc != Vector2.zero)
            {
                if (advSettingInfo.IDList_Round[nCount].EIDKind == E_IDKind.SKill)
                {
                    if (SkillUseCheck(skillID, vBeHit, vSrc) == false)
                    {
                        return bIsSuccess;
                    }
                    bIsSuccess = SetCurrentFightChoose(skillID);
                }
                else
                    if (advSettingInfo.IDList_Round[nCount].EIDKind == E_IDKind.Item)
                    {
                        bIsSuccess = AutoUseItemInFight(skillID);
                    }
            }
        }
        if (bIsSuccess)
        {
            AutoSetTarget2(
               (byte)vSrc.x,
               (byte)vSrc.y);
        }
        return bIsSuccess;
    }

    /// <summary>
    /// Uses the configured skill or item when the checked ally's SP is below SPValue. It needs
    /// UseOnWhenHPSP set and a non-zero ID, kind and SPValue.
    /// </summary>
    private bool OnMySideLessThanSP_AutoPlay(rAdvSettingInfo advSettingInfo)
    {
        bool bIsSuccess = false;
        ushort skillID = 0;
        Vector2 vSrc = Vector2.zero;
        Vector2 vBeHit = Vector2.zero;
        COneFighterInfo oneFightInfo = null;
        COneSkillData oneSkillData = new COneSkillData();
        if (m_CurrentChooseFighter == null)
        {
            return bIsSuccess;
        }
        if (m_PlayerFighter == null)
        {
            return bIsSuccess;
        }
        if (advSettingInfo.UseOnWhenHPSP == false)
        {
            return bIsSuccess;
        }
        if (advSettingInfo.ID_LessThanSP.ID == 0)
        {
            return bIsSuccess;
        }
        if ((int)advSettingInfo.ID_LessThanSP.EIDKind == 0)
        {
            return bIsSuccess;
        }
        if (advSettingInfo.SPValue == 0)
        {
            return bIsSuccess;
        }

        skillID = advSettingInfo.ID_LessThanSP.ID;

        E_FightPartyKind eFightPartyKind = m_PlayerFighter.FightPartyKind;
        E_FightPartyKind eFightPartyKindEnemy = FindEnemyPartyKind(eFightPartyKind);

        // The checked slot starts as the caster's own. On the My side it becomes the lowest-SP
        // living ally from FindLowSP. On the Player side a caster in column 2 checks column 1 and
        // one in column 3 checks column 4. Otherwise a caster in column 1 checks column 2 and one
        // in column 4 checks column 3, always in the same row.
        vBeHit = new Vector2(m_CurrentChooseFighter.Col, m_CurrentChooseFighter.Row);
        vSrc = vBeHit;
        if (advSettingInfo.ESideType_LessThanHP == E_SideType.My)
        {
            vSrc = FindLowSP(eFightPartyKind, advSettingInfo.ID_LessThanSP);
        }
        else
        if (advSettingInfo.ESideType_LessThanHP == E_SideType.Player)
        {
            //我是第幾排，角色就往前一排補
            if (vBeHit.x == 2)
            {
                vSrc.x--;
            }
            else
            if (vBeHit.x == 3)
            {
                vSrc.x++;
            }
        }
        //左邊是1，右邊是4
        else
        if (vBeHit.x == 1)
        {
            vSrc.x++;
        }
        else
        if (vBeHit.x == 4)
        {
            vSrc.x--;
        }

        // The slot must hold a fighter whose SP is below the threshold, e.g. with SPValue 100 the
        // rule fires at SP 40 but not at SP 100.
        if (vSrc != Vector2.zero)
        {
            //找出被打的人身上SP小於自己設定的值
            oneFightInfo = WL.GameManager.FightManage.GetFighterInfo((byte)vSrc.x, (byte)vSrc.y);
            if (oneFightInfo == null)
            {
                return bIsSuccess;
            }
            if (oneFightInfo.SP >= advSettingInfo.SPValue)
            {
                return bIsSuccess;
            }
            // For a skill, the final target is chosen again from its TargetKind: Me casts on the
            // caster, Enemy on the first enemy, and any other kind stays on the checked ally. An
            // unknown skill (ID 0) does nothing.
            if (advSettingInfo.ID_LessThanSP.EIDKind == E_IDKind.SKill)
            {
                oneSkillData = DataMgrs.SkillData.FindOne(skillID);
                if (oneSkillData.ID > 0)
                {
                    //技能類型是給自己來的！
                    if (oneSkillData.TargetKind == (int)E_TargetType.Me)
                    {
                        vSrc = vBeHit;
                    }
                    else
                    if (oneSkillData.TargetKind == (int)E_TargetType.Enemy)
                    {
                        vSrc = FindEmemy(eFightPartyKindEnemy);
                    }
                    if (SkillUseCheck(skillID, vBeHit, vSrc) == false)
                    {
                        return bIsSuccess;
                    }
                    bIsSuccess = SetCurrentFightChoose(skillID);
                }
            }
            else
                if (advSettingInfo.ID_LessThanSP.EIDKind == E_IDKind.Item)
                {
                    // An item goes to the checked slot, using the first usable stack that
                    // AutoUseItemInFight finds.
                    bIsSuccess = AutoUseItemInFight(skillID);
                }
        }
        if (bIsSuccess)
        {
            AutoSetTarget2(
               (byte)vSrc.x,
               (byte)vSrc.y);
        }
        return bIsSuccess;
    }
    
    /// <summary>
    /// Same flow as the SP rule, but it compares HP against HPValue and uses FindLowHP on the My
    /// side. The guards, the slot rules and the skill retargeting are the same.
    /// </summary>
    private bool OnMySideLessThanHP_AutoPlay(rAdvSettingInfo advSettingInfo)
    {
        bool bIsSuccess = false;
        ushort skillID = 0;
        Vector2 vSrc = Vector2.zero;
        Vector2 vBeHit = Vector2.zero;
        COneFighterInfo oneFightInfo = null;
        COneSkillData oneSkillData = new COneSkillData();
        if (m_CurrentChooseFighter == null)
        {
            return bIsSuccess;
        }
        if (m_PlayerFighter == null)
        {
            return bIsSuccess;
        }
        if (advSettingInfo.UseOnWhenHPSP == false)
        {
            return bIsSuccess;
        }
        if (advSettingInfo.ID_LessThanHP.ID == 0)
        {
            return bIsSuccess;
        }
        if ((int)advSettingInfo.ID_LessThanHP.EIDKind == 0)
        {
            return bIsSuccess;
        }
        if (advSettingInfo.HPValue == 0)
        {
            return bIsSuccess;
        }

        skillID = advSettingInfo.ID_LessThanHP.ID;

        E_FightPartyKind eFightPartyKind = m_PlayerFighter.FightPartyKind;
        E_FightPartyKind eFightPartyKindEnemy = FindEnemyPartyKind(eFightPartyKind);

        vBeHit = new Vector2(m_CurrentChooseFighter.Col, m_CurrentChooseFighter.Row);
        vSrc = vBeHit;
        if (advSettingInfo.ESideType_LessThanHP == E_SideType.My)
        {
            vSrc = FindLowHP(eFightPartyKind, advSettingInfo.ID_LessThanHP);
        }
        else
        if (advSettingInfo.ESideType_LessThanHP == E_SideType.Player)
        {
            //我是第幾排，角色就往前一排補
            if (vBeHit.x == 2)
            {
                vSrc.x--;
            }
            else
            if (vBeHit.x == 3)
            {
                vSrc.x++;
            }
        }
        //左邊是1，右邊是4
        else
        if (vBeHit.x == 1)
        {
            vSrc.x++;
        }
        else
        if (vBeHit.x == 4)
        {
            vSrc.x--;
        }
        // E.g. with HPValue 500 the rule fires for an ally at 320 HP, and not for one at 500.
        if (vSrc != Vector2.zero)
        {
            //找出被打的人身上HP小於自己設定的值
            oneFightInfo = WL.GameManager.FightManage.GetFighterInfo((byte)vSrc.x, (byte)vSrc.y);
            if (oneFightInfo == null)
            {
                return bIsSuccess;
            }
            if (oneFightInfo.HP >= advSettingInfo.HPValue)
            {
                return bIsSuccess;
            }
            if (advSettingInfo.ID_LessThanHP.EIDKind == E_IDKind.SKill)
            {
                oneSkillData = DataMgrs.SkillData.FindOne(skillID);
                if (oneSkillData.ID > 0)
                {
                    //技能類型是給自己來的！
                    if (oneSkillData.TargetKind == (int)E_TargetType.Me)
                    {
                        vSrc = vBeHit;
                    }
                    else
                    if (oneSkillData.TargetKind == (int)E_TargetType.Enemy)
                    {
                        vSrc = FindEmemy(eFightPartyKindEnemy);
                    }
                    if (SkillUseCheck(skillID, vBeHit, vSrc) == false)
                    {
                        return bIsSuccess;
                    }
                    bIsSuccess = SetCurrentFightChoose(skillID);
                }
            }
            else
                if (advSettingInfo.ID_LessThanHP.EIDKind == E_IDKind.Item)
                {
                    bIsSuccess = AutoUseItemInFight(skillID);
                }
        }
        if (bIsSuccess)
        {
            AutoSetTarget2(
               (byte)vSrc.x,
               (byte)vSrc.y);
        }
        return bIsSuccess;
    }

    /// <summary>
    /// Casts a configured skill when an enemy crosses an HP threshold. With LessThan, the weakest
    /// living enemy must have HP below HPValue_Enemy; otherwise the strongest must have HP above
    /// it. A LessThan threshold of 0 is refused, because FindLowHP only returns living fighters and
    /// none can have HP below 0.
    /// </summary>
    private bool OnEnemyLessThanHP_AutoPlay(rAdvSettingInfo advSettingInfo)
    {
        bool bIsSuccess = false;
        ushort skillID = 0;
        Vector2 vSrc = Vector2.zero;
        Vector2 vBeHit = Vector2.zero;
        COneFighterInfo oneFightInfo = null;
        bool bCheck = false;
        if (m_CurrentChooseFighter == null)
        {
            return bIsSuccess;
        }
        if (m_PlayerFighter == null)
        {
            return bIsSuccess;
        }
        if (advSettingInfo.UseOnWhenHPSP_Enemy == false)
        {
            return bIsSuccess;
        }
        if (advSettingInfo.ID_LessThanHP_Enemy.ID == 0)
        {
            return bIsSuccess;
        }
        if ((int)advSettingInfo.ID_LessThanHP_Enemy.EIDKind == 0)
        {
            return bIsSuccess;
        }
        if (advSettingInfo.ECompareKind_HP_Enemy == E_CompareKind.LessThan &&
            advSettingInfo.HPValue_Enemy == 0)
        {
            return bIsSuccess;
        }

        E_FightPartyKind eFightPartyKind = m_PlayerFighter.FightPartyKind;
        E_FightPartyKind eFightPartyKindEnemy = FindEnemyPartyKind(eFightPartyKind);

        vBeHit = new Vector2(m_CurrentChooseFighter.Col, m_CurrentChooseFighter.Row);
        if (advSettingInfo.ECompareKind_HP_Enemy == E_CompareKind.LessThan)
        {
            vSrc = FindLowHP(eFightPartyKindEnemy, advSettingInfo.ID_LessThanHP_Enemy);
        }
        else
        {
            vSrc = FindMaxHP(eFightPartyKindEnemy, advSettingInfo.ID_LessThanHP_Enemy);
        }
        if (vSrc != Vector2.zero)
        {
            //找出被打的人身上HP小於自己設定的值
            oneFightInfo = WL.GameManager.FightManage.GetFighterInfo((byte)vSrc.x, (byte)vSrc.y);
            if (oneFightInfo == null)
            {
                return bIsSuccess;
            }
            // E.g. LessThan 500 with enemies at 300 and 800 HP: FindLowHP picks 300, and 300 < 500
            // passes.
            if (advSettingInfo.ECompareKind_HP_Enemy == E_CompareKind.LessThan)
            {
                bCheck = (oneFightInfo.HP < advSettingInfo.HPValue_Enemy) ? true : false;
            }
            else
            {
                bCheck = (oneFightInfo.HP > advSettingInfo.HPValue_Enemy) ? true : false;
            }
            if (bCheck == false)
            {
                return bIsSuccess;
            }

            //到這裡表示要對某個人做技能施展
            skillID = advSettingInfo.ID_LessThanHP_Enemy.ID;
            // The slot that passed the test only triggers the rule. The actual target is computed
            // again by FindCastTarget from EToWho, and a (0, 0) result makes SkillUseCheck fail
            // through GetFighter. This rule goes only through the skill path.
            E_ToWho eToWho = advSettingInfo.ID_LessThanHP_Enemy.EToWho;
            vSrc = FindCastTarget(skillID, eToWho);
            if (SkillUseCheck(skillID, vBeHit, vSrc) == false)
            {
                return bIsSuccess;
            }
            bIsSuccess = SetCurrentFightChoose(skillID);
        }
        if (bIsSuccess)
        {
            AutoSetTarget2(
               (byte)vSrc.x,
               (byte)vSrc.y);
        }
        return bIsSuccess;
    }

    /// <summary>
    /// Reacts when an ally has fallen. FindDied finds a fallen fighter on the player's side, and
    /// the configured skill or item is used for it.
    /// </summary>
    private bool OnMySideDie_AutoPlay(rAdvSettingInfo advSettingInfo)
    {
        bool bIsSuccess = false;
        ushort skillID = 0;
        Vector2 vSrc = Vector2.zero;
        Vector2 vBeHit = Vector2.zero;
        if (m_CurrentChooseFighter == null)
        {
            return bIsSuccess;
        }
        if (m_PlayerFighter == null)
        {
            return bIsSuccess;
        }
        E_FightPartyKind eFightPartyKind = m_PlayerFighter.FightPartyKind;
        E_FightPartyKind eFightPartyKindEnemy = FindEnemyPartyKind(eFightPartyKind);
        COneSkillData oneSkillData = new COneSkillData();
        if (advSettingInfo.UseOnDie == false)
        {
            return bIsSuccess;
        }
        if ((int)advSettingInfo.ID_OnDie.EIDKind == 0)
        {
            return bIsSuccess;
        }
        if (advSettingInfo.ID_OnDie.ID == 0)
        {
            return bIsSuccess;
        }

        vBeHit = new Vector2(m_CurrentChooseFighter.Col, m_CurrentChooseFighter.Row);
        skillID = advSettingInfo.ID_OnDie.ID;
        vSrc = FindDied(eFightPartyKind);
        if (vSrc != Vector2.zero)
        {
            if (advSettingInfo.ID_OnDie.EIDKind == E_IDKind.SKill)
            {
                oneSkillData = DataMgrs.SkillData.FindOne(advSettingInfo.ID_OnDie.ID);
                if (oneSkillData.ID > 0)
                {
                    // Skills 60021 and 60041 are cast on the caster itself, and skills with an
                    // Enemy target on the first enemy. Every other skill goes to the fallen ally's
                    // slot.
                    if (skillID == 60021 || skillID == 60041)
                    {
                        vSrc = vBeHit;
                    }
                    else
                        if (oneSkillData.TargetKind == (int)E_TargetType.Enemy)
                        {
                            vSrc = FindEmemy(eFightPartyKindEnemy);
                        }
                    if (SkillUseCheck(skillID, vBeHit, vSrc) == false)
                    {
                        return bIsSuccess;
                    }
                    bIsSuccess = SetCurrentFightChoose(skillID);
                }
            }
            else
                if (advSettingInfo.ID_OnDie.EIDKind == E_IDKind.Item)
                {
                    bIsSuccess = AutoUseItemInFight(skillID);
                }
        }

        if (bIsSuccess)
        {
            AutoSetTarget2(
               (byte)vSrc.x,
               (byte)vSrc.y);
        }
        return bIsSuccess;
    }

    /// <summary>
    /// 找到可以使用的道具
    /// </summary>
    /// <param name="wItemID"></param>
    /// <returns></returns>
    private bool AutoUseItemInFight(ushort wItemID)
    {
        // Searches inventory slots 1 to 50 for a stack of the item that has a non-zero quantity,
        // is unlocked (IsClientLockCheck returns 0) and is idle, and records the first one through
        // SetCurrentUseItem. Unknown item data or a missing manager or player returns false.
        bool bIsSuccess = false;
        if (wItemID == 0)
        {
            return bIsSuccess;
        }
        COneItemData oneItem = DataMgrs.ItemData.GetOneItem(wItemID);
        if (oneItem.ID == 0)
        {
            return bIsSuccess;
        }

        if (WL.GameManager == null)
        {
            return bIsSuccess;
        }
        if (WL.GameManager.HumManage == null)
        {
            return bIsSuccess;
        }
        if (WL.GameManager.ThingManage == null)
        {
            return bIsSuccess;
        }
        Cplayer player = WL.InGamePlayer;
        if (player == null)
        {
            return bIsSuccess;
        }

        for (int i = 1; i <= 50; i++)
        {
            if (player.Thing[i].ID != wItemID)
            {
                continue;
            }
            if (player.Thing[i].Quant == 0)
            {
                continue;
            }
            if (WL.GameManager.ThingManage.IsClientLockCheck(i, false, 0) == 0 &&
                WL.GameManager.ThingManage.ThingIsIdle(i))
            {
                SetCurrentUseItem(i, wItemID);
                bIsSuccess = true;
                break;
            }
        }

        return bIsSuccess;
    }

    /// <summary>
    /// 技能檢查
    /// </summary>
    /// <param name="wSkillID"></param>
    /// <param name="v2HitIdx"></param>
    /// <param name="BehitIdx"></param>
    /// <returns></returns>
    private bool SkillUseCheck(ushort wSkillID, Vector2 v2HitIdx, Vector2 BehitIdx)
    {
        // Checks whether the current unit may cast wSkillID from slot v2HitIdx (the caster) on
        // slot BehitIdx (the target). The skill must exist, the caster slot must be occupied, and
        // the caster must own the skill: the player's character checks its own skill list, and a
        // following NPC checks the skill list of the player's GoFightNpc by its Index. Any other
        // kind fails. Skill 60021 skips the ownership check.
        bool bIsSuccess = false;
        int nPort = -1;
        if (m_CurrentChooseFighter == null)
        {
            return bIsSuccess;
        }
        if (wSkillID == 0)
        {
            return bIsSuccess;
        }
        COneSkillData oneSkill = DataMgrs.SkillData.FindOne(wSkillID);
        if (oneSkill.ID == 0)
        {
            return bIsSuccess;
        }

        Cplayer player = WL.InGamePlayer;
        if (player == null)
        {
            return bIsSuccess;
        }
        E_AtkM eAtkMethod = (E_AtkM)oneSkill.FightWay;
        E_TargetType eTargetType = (E_TargetType)oneSkill.TargetKind;
        CFightUnit pHitUnit = GetFighter((byte)v2HitIdx.x, (byte)v2HitIdx.y);
        if (pHitUnit == null)
        {
            return bIsSuccess;
        }
        E_HumKind eHumKind = WL.GameManager.FightManage.GetFighterHumKind(m_CurrentChooseFighter.Col, m_CurrentChooseFighter.Row);
        if (eHumKind == E_HumKind.Players)
        {
            if (wSkillID == 60021)
            {
                bIsSuccess = true;
            }
            else
                if (player.CheckOwnSkill(E_AdvSettingKind.Player, wSkillID, false) == false)
                {
                    return bIsSuccess;
                }
        }
        else
            if (eHumKind == E_HumKind.FollowNpc)
            {
                if (player.GoFightNpc != null)
                {
                    nPort = player.GoFightNpc.Index;
                    if (wSkillID == 60021)
                    {
                        bIsSuccess = true;
                    }
                    else
                        if (player.CheckOwnSkill(E_AdvSettingKind.Pet, wSkillID, nPort, false) == false)
                        {
                            return bIsSuccess;
                        }
                }
                else
                {
                    return bIsSuccess;
                }
            }
            else
            {
                return bIsSuccess;
            }
        CFightUnit pBeHitUnit = GetFighter((byte)BehitIdx.x, (byte)BehitIdx.y);
        if (pBeHitUnit == null)
        {
            return bIsSuccess;
        }

        // A caster with status 178 in either faint slot may only use skills whose FightWay is one
        // of the seven listed methods, and even then not the five listed skill IDs.
        if (pHitUnit.FaintStatus == 178 || pHitUnit.Faint2Status == 178)
        {
            //下面是可以有必傷技能的狀況
            if (eAtkMethod != E_AtkM.ja && eAtkMethod != E_AtkM.am &&
                eAtkMethod != E_AtkM.def &&
                eAtkMethod != E_AtkM.Catch && eAtkMethod != E_AtkM.Esc &&
                eAtkMethod != E_AtkM.Item && eAtkMethod != E_AtkM.RState)
            {
                return bIsSuccess;
            }
            //下以是無法施展必傷的技能
            if (wSkillID == 15222 || wSkillID == 15225 || wSkillID == 25067 || wSkillID == 15166 || wSkillID == 25147)
            {
                return bIsSuccess;
            }
        }

        //再來判斷技能類型
        //自己加自己
        if (eTargetType == E_TargetType.Me)
        {
            if (v2HitIdx != BehitIdx)
            {
                return bIsSuccess;
            }
        }
        //只能加別人
        else
            if (eTargetType == E_TargetType.OnlyPartner)
            {
                if (v2HitIdx == BehitIdx)
                {
                    return bIsSuccess;
                }
            }
        //再來判斷被施展人身上是不是有這個技能，若有，則不用再施展
        for (int i = 1; i <= 5; i++)
        {
            if (pBeHitUnit.StateSkillID[i] == wSkillID)
            {
                return bIsSuccess;
            }
        }
        bIsSuccess = true;
        return bIsSuccess;
    }

    /// <summary>
    /// 取得左右方的列舉
    /// </summary>
    /// <param name="eFightPartyKind"></param>
    /// <param name="tmpIndex"></param>
    private void SetSearchIndex(E_FightPartyKind eFightPartyKind, ref List<int> tmpIndex)
    {
        // Fills the list with a party's 1-based column numbers: Left gives [1, 2] and Right gives
        // [4, 3]. Any other kind leaves the list empty, so every search built on it returns (0,
        // 0). A null list is left alone.
        if (tmpIndex == null)
        {
            return;
        }
        tmpIndex.Clear();
        if (eFightPartyKind == E_FightPartyKind.Left)
        {
            tmpIndex.Add(1);
            tmpIndex.Add(2);
        }
        else
            if (eFightPartyKind == E_FightPartyKind.Right)
            {
                tmpIndex.Add(4);
                tmpIndex.Add(3);
            }
    }

    /// <summary>
    /// Returns the slot of a living fighter (non-zero PID, HP &gt; 0) in the given party, or (0,
    /// 0). The break leaves only the row loop, so a hit in the second listed column replaces one in
    /// the first: for the left party a living fighter in column 2 wins over column 1, for the right
    /// party column 3 wins over column 4, and within a column the lowest row wins. E.g. living left
    /// fighters at (1, 1) and (2, 3) give (2, 3).
    /// </summary>
    private Vector2 FindEmemy(E_FightPartyKind eFightPartyKind)
    {
        Vector2 vResult = Vector2.zero;
        COneFighterInfo oneFightInfo = null;
        List<int> tmpIndex = new List<int>();
        SetSearchIndex(eFightPartyKind, ref tmpIndex);

        for (int nForControl = 0; nForControl < tmpIndex.Count; nForControl++)
        {
            for (int i = 1; i <= C_MaxRow; i++)
            {
                oneFightInfo = WL.GameManager.FightManage.GetFighterInfo((byte)tmpIndex[nForControl], (byte)i);
                if (oneFightInfo == null)
                {
                    continue;
                }
                if (oneFightInfo.PID == 0)
                {
                    continue;
                }
                if (oneFightInfo.HP <= 0)
                {
                    continue;
                }
                vResult = new Vector2(tmpIndex[nForControl], i);
                break;
            }
        }
        tmpIndex = null;
        return vResult;
    }

    /// <summary>
    /// Returns the living fighter with the highest HP in the party, or (0, 0). Only a strictly
    /// greater HP replaces the best, so on a tie the earlier slot stays. For a skill entry,
    /// fighters that already carry that skill in StateSkillID slots 1 to 5 are passed over. Since
    /// the best starts at 0, any living fighter beats it.
    /// </summary>
    private Vector2 FindMaxHP(E_FightPartyKind eFightPartyKind, rAutoPlaySkillInfo autoPlaySkillInfo)
    {
        Vector2 vResult = Vector2.zero;
        COneFighterInfo oneFightInfo = null;
        CFightUnit fightUnit = null;
        List<int> tmpIndex = new List<int>();
        int nMaxHP = 0;
        bool bCheck = false;
        SetSearchIndex(eFightPartyKind, ref tmpIndex);

        for (int nForControl = 0; nForControl < tmpIndex.Count; nForControl++)
        {
            for (int i = 1; i <= C_MaxRow; i++)
            {
                bCheck = false;
                oneFightInfo = WL.GameManager.FightManage.GetFighterInfo((byte)tmpIndex[nForControl], (byte)i);
                if (oneFightInfo == null)
                {
                    continue;
                }

                if (oneFightInfo.PID == 0)
                {
                    continue;
                }
                if (oneFightInfo.HP <= 0)
                {
                    continue;
                }
                if (nMaxHP >= oneFightInfo.HP)
                {
                    continue;
                }
                if (autoPlaySkillInfo.EIDKind == E_IDKind.SKill)
                {
                    fightUnit = GetFighter((byte)tmpIndex[nForControl], (byte)i);
                    if (fightUnit != null)
                    {
                        for (int nForState = 1; nForState <= 5; nForState++)
                        {
                            if (autoPlaySkillInfo.ID == fightUnit.StateSkillID[nForState])
                            {
                                bCheck = true;
                                break;
                            }
                        }
                    }
                    if (bCheck)
                    {
                        continue;
                    }
                }
                nMaxHP = oneFightInfo.HP;
                vResult = new Vector2(tmpIndex[nForControl], i);
            }
        }
        tmpIndex = null;
        return vResult;
    }

    /// <summary>
    /// Same as FindMaxHP in reverse: it starts from int.MaxValue and keeps the strictly lowest
    /// living HP, and it also passes over fighters that already carry the skill state. E.g. allies
    /// at 400 and 250 HP give the 250 slot.
    /// </summary>
    private Vector2 FindLowHP(E_FightPartyKind eFightPartyKind, rAutoPlaySkillInfo autoPlaySkillInfo)
    {
        Vector2 vResult = Vector2.zero;
        COneFighterInfo oneFightInfo = null;
        CFightUnit fightUnit = null;
        List<int> tmpIndex = new List<int>();
        int nLowHP = int.MaxValue;
        bool bCheck = false;
        SetSearchIndex(eFightPartyKind, ref tmpIndex);

        for (int nForControl = 0; nForControl < tmpIndex.Count; nForControl++)
        {
            for (int i = 1; i <= C_MaxRow; i++)
            {
                bCheck = false;
                oneFightInfo = WL.GameManager.FightManage.GetFighterInfo((byte)tmpIndex[nForControl], (byte)i);
                if (oneFightInfo == null)
                {
                    continue;
                }
                if (oneFightInfo.PID == 0)
                {
                    continue;
                }
                if (oneFightInfo.HP <= 0)
                {
                    continue;
                }
                if (nLowHP <= oneFightInfo.HP)
                {
                    continue;
                }
                if (autoPlaySkillInfo.EIDKind == E_IDKind.SKill)
                {
                    fightUnit = GetFighter((byte)tmpIndex[nForControl], (byte)i);
                    if (fightUnit != null)
                    {
                        for (int nForState = 1; nForState <= 5; nForState++)
                        {
                            if (autoPlaySkillInfo.ID == fightUnit.StateSkillID[nForState])
                            {
                                bCheck = true;
                                break;
                            }
                        }
                    }
                    if (bCheck)
                    {
                        continue;
                    }
                }
                nLowHP = oneFightInfo.HP;
                vResult = new Vector2(tmpIndex[nForControl], i);
            }
        }
        tmpIndex = null;
        return vResult;
    }

    /// <summary>
    /// Like FindLowHP, but ranks by SP, ignores fighters whose SP is above MaxSP, and for skill
    /// 15075 also ignores the unit now choosing. E.g. allies at 30/100 and 10/50 SP give the
    /// second; a fighter at 120/100 is never picked.
    /// </summary>
    private Vector2 FindLowSP(E_FightPartyKind eFightPartyKind, rAutoPlaySkillInfo autoPlaySkillInfo)
    {
        Vector2 vResult = Vector2.zero;
        COneFighterInfo oneFightInfo = null;
        CFightUnit fightUnit = null;
        List<int> tmpIndex = new List<int>();
        int nLowSP = int.MaxValue;
        bool bCheck = false;
        SetSearchIndex(eFightPartyKind, ref tmpIndex);

        for (int nForControl = 0; nForControl < tmpIndex.Count; nForControl++)
        {
            for (int i = 1; i <= C_MaxRow; i++)
            {
                bCheck = false;
                oneFightInfo = WL.GameManager.FightManage.GetFighterInfo((byte)tmpIndex[nForControl], (byte)i);
                if (oneFightInfo == null)
                {
                    continue;
                }
                if (oneFightInfo.PID == 0)
                {
                    continue;
                }
                if (oneFightInfo.HP <= 0)
                {
                    continue;
                }
                if (nLowSP <= oneFightInfo.SP)
                {
                    continue;
                }
                if (oneFightInfo.SP > oneFightInfo.MaxSP)
                {
                    continue;
                }

                if (autoPlaySkillInfo.EIDKind == E_IDKind.SKill)
                {
                    fightUnit = GetFighter((byte)tmpIndex[nForControl], (byte)i);
                    if (fightUnit != null)
                    {
                        for (int nForState = 1; nForState <= 5; nForState++)
                        {
                            if (autoPlaySkillInfo.ID == fightUnit.StateSkillID[nForState])
                            {
                                bCheck = true;
                                break;
                            }
                        }
                        if (bCheck == false)
                        {
                            //要特別處理技能typeeeee
                            if (autoPlaySkillInfo.ID == 15075)
                            {
                                //看是不是要對自己使用
                                if (this.CurrentChooseFighter == fightUnit)
                                {
                                    bCheck = true;
                                }
                            }
                        }
                        if (bCheck)
                        {
                            continue;
                        }
                    }
                }
                nLowSP = oneFightInfo.SP;
                vResult = new Vector2(tmpIndex[nForControl], i);
            }
        }
        tmpIndex = null;
        return vResult;
    }

    /// <summary>
    /// Finds a fallen fighter (non-zero PID, HP &lt;= 0) of the party. It uses the same column
    /// order as FindEmemy, so a hit in the second listed column replaces one in the first.
    /// </summary>
    private Vector2 FindDied(E_FightPartyKind eFightPartyKind)
    {
        Vector2 vResult = Vector2.zero;
        COneFighterInfo oneFightInfo = null;
        List<int> tmpIndex = new List<int>();
        SetSearchIndex(eFightPartyKind, ref tmpIndex);

        for (int nForControl = 0; nForControl < tmpIndex.Count; nForControl++)
        {
            for (int i = 1; i <= C_MaxRow; i++)
            {
                oneFightInfo = WL.GameManager.FightManage.GetFighterInfo((byte)tmpIndex[nForControl], (byte)i);
                if (oneFightInfo == null)
                {
                    continue;
                }
                if (oneFightInfo.PID == 0)
                {
                    continue;
                }
                if (oneFightInfo.HP > 0)
                {
                    continue;
                }
                vResult = new Vector2(tmpIndex[nForControl], i);
                break;
            }
        }
        tmpIndex = null;
        return vResult;
    }

    /// <summary>
    /// 找到技能施展的目標
    /// </summary>
    /// <param name="wSkillID"></param>
    /// <param name="eToWho"></param>
    private Vector2 FindCastTarget(ushort wSkillID, E_ToWho eToWho)
    {
        // Works out the target slot for an auto-play entry. Skills 60021 and 60041 always target
        // the caster. EToWho Player or FollowNpc is handed to the unit's own FindCastTarget, and
        // anything else takes the first enemy of the party opposite the current unit. Unknown
        // skill data or no current unit gives (0, 0).
        Vector2 vTarget = Vector2.zero;
        if (m_CurrentChooseFighter == null)
        {
            return vTarget;
        }
        COneSkillData oneSkillData = DataMgrs.SkillData.FindOne(wSkillID);
        if (oneSkillData.ID == 0)
        {
            return vTarget;
        }

        Vector2 vSelf = new Vector2(m_CurrentChooseFighter.Col, m_CurrentChooseFighter.Row);
        vTarget = vSelf;
        E_FightPartyKind eFightPartyKind = m_CurrentChooseFighter.FightPartyKind;
        E_FightPartyKind eFightPartyKindEnemy = FindEnemyPartyKind(eFightPartyKind);

        if (wSkillID == 60021 || wSkillID == 60041)
        {
            vTarget = vSelf;
        }
        else
            if (eToWho == E_ToWho.Player || eToWho == E_ToWho.FollowNpc)
            {
                vTarget = m_CurrentChooseFighter.FindCastTarget(eToWho);
            }
            else
            {
                vTarget = FindEmemy(eFightPartyKindEnemy);
            }
        return vTarget;
    }

    /// <summary>
    /// 考慮到有可能選擇的目標號死掉，則允許自動攻擊隊伍中另外一個人
    /// </summary>
    private void AutoSetTarget()
    {
        // The default auto target is row 1 of the other side's column 1 or 3: a unit in column 3
        // or 4 aims at (1, 1), and one in column 1 or 2 aims at (3, 1).
        byte byOtherCol = (m_CurrentChooseFighter.Col > C_MaxColm / 2) ? (byte)1 : (byte)3;

        //打同一列的另外一排人
        AutoSetTarget(byOtherCol, (byte)1);
    }

    /// <summary>
    /// If the requested slot is empty or fallen, a living unit of that slot's half is used instead.
    /// The break leaves only the row loop, so the last column of the half that has a living unit
    /// wins, at its lowest living row. E.g. a fallen target at (3, 1) with living units at (3, 2)
    /// and (4, 4) becomes (4, 4). With no living unit the original slot is kept, and SetTarget
    /// decides.
    /// </summary>
    private void AutoSetTarget(byte byTargetCol, byte byTargetRow)
    {
        if (m_FightPool[byTargetCol - 1, byTargetRow - 1] == null ||
            m_FightPool[byTargetCol - 1, byTargetRow - 1].IsDead)
        {
            int iFirst = (byTargetCol > C_MaxColm / 2) ? C_MaxColm / 2 : 0;
            int iSecond = (byTargetCol > C_MaxColm / 2) ? C_MaxColm - 1 : C_MaxColm / 2 - 1;
            for (int col = iFirst; col <= iSecond; col++)
            {
                for (int row = 0; row < C_MaxRow; row++)
                {
                    if (m_FightPool[col, row] == null)
                    {
                        continue;
                    }
                    if (m_FightPool[col, row].IsDead)
                    {
                        continue;
                    }
                    //自動挑戰補目標的位置，考慮到可能把自己選到的目標等於自己
                    byTargetCol = (byte)(col + 1);
                    byTargetRow = (byte)(row + 1);
                    break;
                }
            }
        }

        HideChoosePanel();
        SetTarget(byTargetCol, byTargetRow);
    }

    /// <summary>
    /// Sends the target as given, with no fallback. The auto-play rules call it with the slot they
    /// searched for and checked.
    /// </summary>
    private bool AutoSetTarget2(byte byTargetCol, byte byTargetRow)
    {
        bool bIsSuccess = false;

        HideChoosePanel();
        SetTarget(byTargetCol, byTargetRow);

        return bIsSuccess;
    }
    #endregion

    /// <summary>
    /// 法術按下確定後發生的事情
    /// </summary>
    /// <param name="wSkillID"></param>
    public bool SetCurrentFightChoose(ushort wSkillID)
    {
        // Records wSkillID as the current unit's skill choice and lights the arrows for it. Except
        // for Divide units, it refuses with a message and returns false when SP is below the
        // skill's ReduceSP, and auto fight then falls back to a normal attack. A wSkillID of 0
        // stores 0 without calling DoChoose.
        if (m_CurrentChooseFighter == null)
        {
            return false;
        }
        if (WL.GameManager.FightManage.GetFighterHumKind(m_CurrentChooseFighter.Col, m_CurrentChooseFighter.Row) != E_HumKind.Divide)
        {
            //SP不足則不行使用
            COneSkillData oneSkill = DataMgrs.SkillData.FindOne(wSkillID);
            int usebleSP = WL.GameManager.FightManage.GetFighterAttr(m_CurrentChooseFighter.Col, m_CurrentChooseFighter.Row, E_AttrKind.Sp);
            if (usebleSP < oneSkill.ReduceSP)
            {
                AC_shortMsgForm.showMsg("Sp不足無法使用", 1.2f);
                return false;
            }
        }

        if (m_CurrentChooseFighter != null)
        {
            m_CurrentChooseFighter.ChooseSkillID = wSkillID;
            if (wSkillID > 0)
            {
                //設定動作為技能施展
                m_CurrentChooseFighter.DoChoose(E_FightChoose.SkillAttack);
            }
        }
        ShowTargetArrow();
        HideChoosePanel();

        return true;
    }

    /// <summary>
    /// 選擇攻擊目標
    /// </summary>
    /// <param name="byTargetCol"></param>
    /// <param name="byTargetRow"></param>
	public void SetTarget(byte byTargetCol, byte byTargetRow)
    {
        // Targets only while the countdown runs. At 0 this returns without sending anything and
        // without calling ShowChoosePanel, which also stops an auto-fight chain.
        if (WL.GameManager.FightManage.CountDownTime <= 0)
        {
            return;
        }
        // An empty slot is refused with a message.
        if (m_FightPool[byTargetCol - 1, byTargetRow - 1] == null)
        {
            AC_shortMsgForm.showMsg("無法對該目標使用", 1.2f);
            return;
        }

        //設定目標
        if (m_CurrentChooseFighter != null)
        {
            //取出使用法術的ID
            ushort wSkillID = 0;
            // The skill ID is found the same way as in GetCurrentChooseID: a skill choice gives
            // ChooseSkillID, a grab gives 10008, and a pending item overrides both with its
            // ItemSkillID. An unchosen unit keeps 0 and is treated as a normal attack.
            if (m_CurrentChooseFighter.IsChoosed)
            {
                if (m_CurrentChooseFighter.LastChoose == E_FightChoose.SkillAttack)
                {
                    wSkillID = m_CurrentChooseFighter.ChooseSkillID;
                }
                //找出道具的技能
                if (m_CurrentChooseFighter.LastChoose == E_FightChoose.Grab)
                {
                    wSkillID = 10008;
                }
                if (m_CurrentChooseFighter.ChooseItemIdx > 0 && m_CurrentChooseFighter.ChooseItemId > 0)
                {
                    wSkillID = m_CurrentChooseFighter.ItemSkillID;
                }
            }

            // A plain attack must hit a living unit on the other half, e.g. a unit in column 2 may
            // only target columns 3 and 4. The slot is then remembered for OnClickChoose.
            if (wSkillID == 0)
            {
                //不可對已經倒地的人攻擊
                if (m_FightPool[byTargetCol - 1, byTargetRow - 1].IsDead)
                {
                    AC_shortMsgForm.showMsg("不能對倒地的人做出攻擊", 1.2f);
                    return;
                }
                //不可對已我方進行攻擊
                if (m_CurrentChooseFighter.Col <= C_MaxColm / 2 &&
                    byTargetCol <= C_MaxColm / 2)
                {
                    AC_shortMsgForm.showMsg("不可對我方進行攻擊", 1.2f);
                    return;
                }
                if (m_CurrentChooseFighter.Col > C_MaxColm / 2 &&
                    byTargetCol > C_MaxColm / 2)
                {
                    AC_shortMsgForm.showMsg("不可對我方進行攻擊", 1.2f);
                    return;
                }
                m_CurrentChooseFighter.LastChooseCol = byTargetCol;
                m_CurrentChooseFighter.LastChooseRow = byTargetRow;
            }
            else
            {
                COneSkillData oneSkill = DataMgrs.SkillData.FindOne(wSkillID);
                //第一個if是判斷施展的地方不為死亡狀態時，對空氣施展是不允許的
                if (m_FightPool[byTargetCol - 1, byTargetRow - 1].IsDead && oneSkill.FightWay != (int)E_AtkM.RState)
                {
                    AC_shortMsgForm.showMsg("不能對倒地的人做出攻擊", 1.2f);
                    return;
                }
                // An RState skill is also refused on a living unit, so it only ever lands on
                // fallen ones.
                if (m_FightPool[byTargetCol - 1, byTargetRow - 1].IsDead == false && oneSkill.FightWay == (int)E_AtkM.RState)
                {
                    AC_shortMsgForm.showMsg("無法對該目標使用", 1.2f);
                    return;
                }

                //判斷是不是SP不足了，不能使用技能了
                int usebleSP = WL.GameManager.FightManage.GetFighterAttr(m_CurrentChooseFighter.Col, m_CurrentChooseFighter.Row, E_AttrKind.Sp);
                if (usebleSP < oneSkill.ReduceSP)
                {
                    AC_shortMsgForm.showMsg("Sp不足無法使用", 1.2f);
                    return;
                }

                //先判斷加給誰
                switch ((E_TargetType)oneSkill.TargetKind)
                {
                    // Partner keeps the target on the caster's half, Enemy on the other half, and
                    // Me on the caster's own slot. Else allows anything but the caster, and
                    // OnlyPartner the caster's half without the caster. Both and any other kind
                    // pass unchecked.
                    case E_TargetType.Partner:
                        if (m_CurrentChooseFighter.Col <= C_MaxColm / 2
                            && byTargetCol > C_MaxColm / 2)
                        {
                            AC_shortMsgForm.showMsg("不可對敵方施展", 1.2f);
                            return;
                        }
                        if (m_CurrentChooseFighter.Col > C_MaxColm / 2 && byTargetCol <= C_MaxColm / 2)
                        {
                            AC_shortMsgForm.showMsg("不可對敵方施展", 1.2f);
                            return;
                        }
                        break;
                    case E_TargetType.Enemy:
                        if (m_CurrentChooseFighter.Col <= C_MaxColm / 2 && byTargetCol <= C_MaxColm / 2)
                        {
                            AC_shortMsgForm.showMsg("不可對我方進行攻擊", 1.2f);
                            return;
                        }
                        if (m_CurrentChooseFighter.Col > C_MaxColm / 2 && byTargetCol > C_MaxColm / 2)
                        {
                            AC_shortMsgForm.showMsg("不可對我方進行攻擊", 1.2f);
                            return;
                        }
                        break;
                    case E_TargetType.Me:
                        if (m_CurrentChooseFighter.Col != byTargetCol || m_CurrentChooseFighter.Row != byTargetRow)
                        {
                            AC_shortMsgForm.showMsg("只能對自己施展", 1.2f);
                            return;
                        }
                        break;
                    case E_TargetType.Else:
                        if (m_CurrentChooseFighter.Col == byTargetCol && m_CurrentChooseFighter.Row == byTargetRow)
                        {
                            AC_shortMsgForm.showMsg("無法對該目標使用", 1.2f);
                            return;
                        }
                        break;
                    case E_TargetType.OnlyPartner:
                        if (m_CurrentChooseFighter.Col <= C_MaxColm / 2 &&
                            byTargetCol > C_MaxColm / 2)
                        {
                            AC_shortMsgForm.showMsg("無法對該目標使用", 1.2f);
                            return;
                        }

                        if (m_CurrentChooseFighter.Col > C_MaxColm / 2 &&
                            byTargetCol <= C_MaxColm / 2)
                        {
                            AC_shortMsgForm.showMsg("無法對該目標使用", 1.2f);
                            return;
                        }

                        if (m_CurrentChooseFighter.Col == byTargetCol && m_CurrentChooseFighter.Row == byTargetRow)
                        {
                            AC_shortMsgForm.showMsg("無法對該目標使用", 1.2f);
                            return;
                        }
                        break;
                }
                // Only ja and am skills that are not item uses remember their target for
                // OnClickChoose.
                if (m_CurrentChooseFighter.ChooseItemIdx == 0 || m_CurrentChooseFighter.ChooseItemId == 0)
                {
                    if (oneSkill.FightWay == (int)E_AtkM.ja || oneSkill.FightWay == (int)E_AtkM.am)
                    {
                        m_CurrentChooseFighter.LastChooseCol = byTargetCol;
                        m_CurrentChooseFighter.LastChooseRow = byTargetRow;
                    }
                }
            }

            //道具處理流程
            if (m_CurrentChooseFighter.ChooseItemIdx > 0 && m_CurrentChooseFighter.ChooseItemId > 0)
            {
                // The item use is sent with its inventory slot and ID, and then cleared so the
                // next round starts without it.
                WL.GameManager.FightManage.SendUseItem(m_CurrentChooseFighter.Col, m_CurrentChooseFighter.Row,
                    byTargetCol, byTargetRow, m_CurrentChooseFighter.ChooseItemIdx, m_CurrentChooseFighter.ChooseItemId);
                m_CurrentChooseFighter.ChooseItemId = 0;
                m_CurrentChooseFighter.ChooseItemIdx = 0;
                m_CurrentChooseFighter.ItemSkillID = 0;
            }
            else
            {
                // Otherwise the attack or skill is sent. A target clicked with no action chosen
                // counts as a normal attack.
                WL.GameManager.FightManage.SendAttack(m_CurrentChooseFighter.Col, m_CurrentChooseFighter.Row,
                byTargetCol, byTargetRow, wSkillID);

                if (m_CurrentChooseFighter.IsChoosed == false)
                {
                    m_CurrentChooseFighter.DoChoose(E_FightChoose.NormalAttack);
                }
            }
        }

        // After sending, the arrows go away and the next unit is offered, or FightManage is told
        // that choosing is over.
        HideAllArrow();
        ShowChoosePanel();
    }

    /// <summary>
    /// Shows the skill info panel, with the skill's name when wSkillID is non-zero and an empty
    /// label for 0. HoverFightUnit only reacts while this panel is visible.
    /// </summary>
    private void ShowSkillInfo(ushort wSkillID)
    {
        if (m_Panel_SkillInfo == null)
            return;

        string skillName = string.Empty;
        if (wSkillID > 0)
        {
            COneSkillData oneSkill = DataMgrs.SkillData.FindOne(wSkillID);
            skillName = string.Format("使用技能：{0:G}", oneSkill.Name.ToString());
        }

        if (m_Label_SkillName != null)
        {
            m_Label_SkillName.text = skillName;
        }

        g_Func.SetGOActive(m_Panel_SkillInfo, true);
    }

    private void HideSkillInfo()
    {
        if (m_Panel_SkillInfo == null)
            return;

        g_Func.SetGOActive(m_Panel_SkillInfo, false);
    }

    /// <summary>
    /// Undoes the current unit's pending choice, item included, and shows the panel again for the
    /// same unit without picking a new one.
    /// </summary>
    private void CancelCurrentChoose()
    {
        if (m_CurrentChooseFighter == null) return;
        m_CurrentChooseFighter.IsChoosed = false;
        m_CurrentChooseFighter.ChooseItemIdx = 0;
        m_CurrentChooseFighter.ChooseItemId = 0;
        m_CurrentChooseFighter.ItemSkillID = 0;
        g_Func.SetGOActive(m_ChoosePanel, true);
        HideAllArrow();
    }

    /// <summary>
    /// Handles a flee on the half that holds byCol (columns 1–2 or 3–4). The choose panel is hidden
    /// first. Then every living unit there that has not fled has any guard choice reset and is told
    /// of the flee through its own RevFlee.
    /// </summary>
    public void RevFlee(byte byCol)
    {
        HideChoosePanel();
        int iFirst = (byCol > C_MaxColm / 2) ? C_MaxColm / 2 : 0;
        int iSecond = (byCol > C_MaxColm / 2) ? C_MaxColm - 1 : C_MaxColm / 2 - 1;
        for (int col = iFirst; col <= iSecond; col++)
        {
            for (int row = 0; row < C_MaxRow; row++)
            {
                if (m_FightPool[col, row] == null)
                {
                    continue;
                }

                if (m_FightPool[col, row].IsDead)
                {
                    continue;
                }

                if (m_FightPool[col, row].IsFlee)
                {
                    continue;
                }

                if (m_FightPool[col, row].IsDef)
                {
                    m_FightPool[col, row].ResetChoose();
                }
                m_FightPool[col, row].RevFlee();
            }
        }
    }

    /// <summary>
    /// Lights the arrows for the current unit's pending action and shows the skill info panel.
    /// Ranges are 0-based: a unit in column 3 has its own half at 2–3 and the other half at 0–1.
    /// </summary>
    public void ShowTargetArrow()
    {
        if (m_CurrentChooseFighter == null)
        {
            return;
        }
        int iFirst = (m_CurrentChooseFighter.Col > C_MaxColm / 2) ? C_MaxColm / 2 : 0;
        int iSecond = (m_CurrentChooseFighter.Col > C_MaxColm / 2) ? C_MaxColm - 1 : C_MaxColm / 2 - 1;

        int iFirst_ElseSide = (m_CurrentChooseFighter.Col > C_MaxColm / 2) ? 0 : C_MaxColm / 2;
        int iSecond_ElseSide = (m_CurrentChooseFighter.Col > C_MaxColm / 2) ? C_MaxColm / 2 - 1 : C_MaxColm - 1;

        ushort wSkillID = GetCurrentChooseID();
        ShowSkillInfo(wSkillID);
        //沒有選取技能
        if (wSkillID == 0)
        {
            // With no skill chosen, every living unit on the other half gets an arrow.
            for (int col = iFirst_ElseSide; col <= iSecond_ElseSide; col++)
            {
                for (int row = 0; row < C_MaxRow; row++)
                {
                    if (m_FightPool[col, row] == null)
                    {
                        continue;
                    }
                    if (m_FightPool[col, row].IsDead)
                    {
                        continue;
                    }
                    m_FightPool[col, row].ShowArrow(true, true);
                }
            }
        }
        //有選擇特定技能或動作
        else
        {
            COneSkillData oneSkill = DataMgrs.SkillData.FindOne(wSkillID);
            // RState skills point at fallen units and every other skill at living ones, because a
            // unit is lit only when its IsDead equals bShowDead.
            bool bShowDead = (oneSkill.FightWay == (int)E_AtkM.RState) ? true : false;
            // Partner and OnlyPartner light the caster's half (OnlyPartner without the caster),
            // Enemy the other half, Me only the caster, Else every slot but the caster, and Both
            // every slot.
            switch ((E_TargetType)oneSkill.TargetKind)
            {
                case E_TargetType.Partner:
                    for (int col = iFirst; col <= iSecond; col++)
                    {
                        for (int row = 0; row < C_MaxRow; row++)
                        {
                            if (m_FightPool[col, row] == null)
                            {
                                continue;
                            }
                            if (m_FightPool[col, row].IsDead != bShowDead)
                            {
                                continue;
                            }
                            m_FightPool[col, row].ShowArrow(true, false);
                        }
                    }
                    break;
                case E_TargetType.Enemy:
                    for (int col = iFirst_ElseSide; col <= iSecond_ElseSide; col++)
                    {
                        for (int row = 0; row < C_MaxRow; row++)
                        {
                            if (m_FightPool[col, row] == null)
                            {
                                continue;
                            }
                            if (m_FightPool[col, row].IsDead != bShowDead)
                            {
                                continue;
                            }
                            m_FightPool[col, row].ShowArrow(true, true);
                        }
                    }
                    break;
                case E_TargetType.Me:
                    m_CurrentChooseFighter.ShowArrow(true, false);
                    break;
                case E_TargetType.Else:
                    for (int col = 0; col < C_MaxColm; col++)
                    {
                        for (int row = 0; row < C_MaxRow; row++)
                        {
                            if (m_FightPool[col, row] == null)
                            {
                                continue;
                            }
                            if (m_FightPool[col, row].IsDead != bShowDead)
                            {
                                continue;
                            }
                            if (col + 1 == m_CurrentChooseFighter.Col && row + 1 == m_CurrentChooseFighter.Row)
                            {
                                continue;
                            }
                            m_FightPool[col, row].ShowArrow(true, true);
                        }
                    }
                    break;
                case E_TargetType.OnlyPartner:
                    for (int col = iFirst; col <= iSecond; col++)
                    {
                        for (int row = 0; row < C_MaxRow; row++)
                        {
                            if (m_FightPool[col, row] == null)
                            {
                                continue;
                            }
                            if (m_FightPool[col, row].IsDead != bShowDead)
                            {
                                continue;
                            }
                            if (col + 1 == m_CurrentChooseFighter.Col && row + 1 == m_CurrentChooseFighter.Row)
                            {
                                continue;
                            }
                            m_FightPool[col, row].ShowArrow(true, false);
                        }
                    }
                    break;
                case E_TargetType.Both:
                    for (int col = 0; col < C_MaxColm; col++)
                    {
                        for (int row = 0; row < C_MaxRow; row++)
                        {
                            if (m_FightPool[col, row] == null)
                            {
                                continue;
                            }
                            if (m_FightPool[col, row].IsDead != bShowDead)
                            {
                                continue;
                            }
                            m_FightPool[col, row].ShowArrow(true, true);
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Clears the target arrows, the skill info panel and the yellow range arrows; clearing the
    /// yellow arrows also drops any pending long-press.
    /// </summary>
    public void HideAllArrow()
    {
        for (int col = 0; col < C_MaxColm; col++)
        {
            for (int row = 0; row < C_MaxRow; row++)
            {
                if (m_FightPool[col, row] == null)
                {
                    continue;
                }
                m_FightPool[col, row].ShowArrow(false, false);
            }
        }
        HideSkillInfo();
        HideAllYellowArrow();
    }

    /// <summary>
    /// Called every frame from Update. It moves at most 12 units per frame, so a camera 30 units
    /// away is back after three frames, and it stops asking for the return once it is there.
    /// </summary>
    private void ReturningCamera()
    {
        if (m_bIsReturnCamera == false)
        {
            return;
        }
        if (m_bIsReturnCamera && FightCamera.transform.localPosition != m_OriCameraPos)
        {
            //往原本的位置移動
            FightCamera.transform.localPosition = Vector3.MoveTowards(FightCamera.transform.localPosition,
                                                    m_OriCameraPos, C_CameraSpeed * 2.0f);
        }
        if (FightCamera.transform.localPosition == m_OriCameraPos)
        {
            m_bIsReturnCamera = false;
        }
    }

    /// <summary>
    /// Only asks for the return. The move itself happens over later frames in ReturningCamera.
    /// </summary>
    public void ResetCameraPos()
    {
        m_bIsReturnCamera = true;
    }

    /// <summary>
    /// Moves the camera by at most 6 units toward the target's x, clamped to −240…240, at the
    /// original height and at the original depth plus 40 when IsPushCamera is set. E.g. a target at
    /// x 300 aims at x 240. A pending return is cancelled first, and callers must keep calling to
    /// reach the target.
    /// </summary>
    public void MoveCameraToTarget(Vector3 target)
    {
        if (m_bIsReturnCamera)
        {
            m_bIsReturnCamera = false;
        }
        if (FightCamera != null)
        {
            float pushCameraDistance = 0.0f;
            if (IsPushCamera == true)
            {
                pushCameraDistance = 40.0f;
            }

            float MaxDistanceX = target.x;
            if (MaxDistanceX < -240)
                MaxDistanceX = -240;
            if (MaxDistanceX > 240)
                MaxDistanceX = 240;

            FightCamera.transform.localPosition = Vector3.MoveTowards(FightCamera.transform.localPosition,
                new Vector3(MaxDistanceX, m_OriCameraPos.y, m_OriCameraPos.z + pushCameraDistance), C_CameraSpeed);
        }
    }

    private void CancelAutoFight()
    {
        IsAutoFight = false;
    }

    /// <summary>
    /// Shows the cancel-auto button while auto fight is on, and starts an auto choice for the
    /// current unit.
    /// </summary>
    private void SetAutoFight()
    {
        if (m_Btn_CancelAutoFight != null)
        {
            if (IsAutoFight)
            {
                g_Func.SetGOActive(m_Btn_CancelAutoFight.gameObject, true);
            }
            else
            {
                g_Func.SetGOActive(m_Btn_CancelAutoFight.gameObject, false);
            }
        }
        if (IsAutoFight)
        {
            AutoSetSkill();
        }
    }

    /// <summary>
    /// A guest leaves the battle by sending a flee request.
    /// </summary>
    private void ExitGuest()
    {
        WL.GameManager.FightManage.SendFightFlee();
    }
    #endregion
    #endregion

    #region < Reset Funtions >
    /// <summary>
    /// Empties a 1-based slot. With bDestroy the unit is cleared and destroyed; otherwise it is
    /// kept as FleeFighter until ClearFleeFighter runs. An empty slot is left as it is.
    /// </summary>
    public void ClearOneFighter(byte byCol, byte byRow, bool bDestroy)
    {
        if (m_FightPool[byCol - 1, byRow - 1] != null)
        {
            if (bDestroy)
            {
                m_FightPool[byCol - 1, byRow - 1].Clear();
                g_Func.DestroyAndGC(m_FightPool[byCol - 1, byRow - 1]);
            }
            else
            {
                m_FleeFighter = m_FightPool[byCol - 1, byRow - 1];
            }
            m_FightPool[byCol - 1, byRow - 1] = null;
        }
    }

    /// <summary>
    /// Clears the kept flee unit and destroys it.
    /// </summary>
    public void ClearFleeFighter()
    {
        if (m_FleeFighter != null)
        {
            m_FleeFighter.Clear();
        }
        g_Func.DestroyAndGC(m_FleeFighter);
    }

    /// <summary>
    /// Closes the choosing UI once when time runs out. The countdown label's active state works as
    /// the guard, so the repeated calls from Update do nothing until the label is shown again.
    /// Every form that can be closed is also closed through UIHandle.
    /// </summary>
    public void HideAllOtherUI()
    {
        if (m_LabelCountDown.gameObject.activeSelf)
        {
            g_Func.SetGOActive(m_LabelCountDown.gameObject, false);
            HideChoosePanel();
            HideAllArrow();
            Game.Logic.UIHandle.DisappearAllCanCloseForm();
        }
    }

    /// <summary>
    /// Records an item use for the current unit; itemIdx is the inventory slot and itemID the item.
    /// Items of Kind 24 act through their linked skill, which must have skill data and motion data
    /// with a non-zero MotionTotalPoint. Other items use skill 10024 for Player, Players and Divide
    /// units and 10025 for the rest. The unit is then marked chosen and target arrows shown, and
    /// SetTarget sends the use.
    /// </summary>
    public void SetCurrentUseItem(int itemIdx, int itemID)
    {
        if (m_CurrentChooseFighter == null)
        {
            return;
        }

        m_CurrentChooseFighter.ChooseItemIdx = itemIdx;
        m_CurrentChooseFighter.ChooseItemId = itemID;
        COneItemData oneItem = DataMgrs.ItemData.GetOneItem(itemID);
        // With unknown item data, the slot and ID stay stored, but no skill is set and the unit is
        // not marked chosen.
        if (oneItem.ID == 0)
        {
            return;
        }

        ushort wSkillID = 0;
        if (oneItem.Kind == 24)
        {
            wSkillID = (ushort)oneItem.SkillLink;
            COneSkillData oneSkill = DataMgrs.SkillData.FindOne(wSkillID);
            if (oneSkill.ID == 0)
            {
                AC_shortMsgForm.showMsg("找不到特技資料", 1.20f);
                return;
            }
            CH_TMotionInfo_RunTime motionData = DataMgrs.MotionData.FindOneData(wSkillID);
            if (motionData.MotionTotalPoint == 0)
            {
                AC_shortMsgForm.showMsg("找不到特技檔案", 1.20f);
                return;
            }
        }
        else
        {
            COneFighterInfo oneFighter = WL.GameManager.FightManage.GetFighterInfo(m_CurrentChooseFighter.Col, m_CurrentChooseFighter.Row);
            if (oneFighter.HumanKind == E_HumKind.Player || oneFighter.HumanKind == E_HumKind.Players || oneFighter.HumanKind == E_HumKind.Divide)
            {
                wSkillID = 10024;
            }
            else
            {
                wSkillID = 10025;
            }
        }

        m_CurrentChooseFighter.ItemSkillID = wSkillID;
        m_CurrentChooseFighter.IsChoosed = true;
        HideChoosePanel();
        ShowTargetArrow();
    }

    /// <summary>
    /// NPC ID of the unit being chosen for, or 0 when there is none. The player's own unit also
    /// reports 0, which OnClickSkillAttack depends on.
    /// </summary>
    public ushort GetFighterID()
    {
        if (m_CurrentChooseFighter != null)
        {
            return m_CurrentChooseFighter.NPCID;
        }
        return 0;
    }

    /// <summary>
    /// 使用裝備時，只會影響一個戰士
    /// </summary>
    public void SendEquip()
    {
        // Equipping counts as the unit's action, so the unit is marked chosen and the next unit is
        // offered.
        if (m_CurrentChooseFighter != null)
        {
            m_CurrentChooseFighter.IsChoosed = true;
            ShowChoosePanel();
        }
    }

    public void SendChangeFighter()
    {
        HideChoosePanel();
    }

    /// <summary>
    /// 播放格放震動
    /// </summary>
    public void ShakeFightScene()
    {
        // The shake amplitude (6, 3) is scaled by the game root's x scale, e.g. a scale of 0.5
        // gives (3, 1.5) over 0.1 s.
        float rootScale = WL.GameRootObj.transform.localScale.x;
        iTween.ShakePosition(this.gameObject, (new Vector3(6f, 3f)) * rootScale, 0.1f);
    }
    
    public void RefreshExitGuest()
    {
        // Applies again the guest-only visibility that LinkObj sets.
        g_Func.SetGOActive(m_Btn_ExitGuest.gameObject, WL.InGamePlayer.War_Style == E_WarType.War_Guest);
    }

    public void RefreshForbit()
    {
        // Applies again the PK war-type test that LinkObj uses for the overlay.
        if (m_Forbid_Item != null)
        {
            g_Func.SetGOActive(m_Forbid_Item,
                CFightManager.FFWarType == E_FWSType.FWS_SerWorldPK ||
                CFightManager.FFWarType == E_FWSType.FWS_SerPKFakePlayer);
        }
    }

    /// <summary>
    /// 1.先對技能Key值去抓找『格放類型』
    /// 2.根據格放類型在畫出黃色的箭頭
    /// 3.實行技能格放
    /// </summary>
    /// <param name="byCol"></param>
    /// <param name="byRow"></param>
    public void HoverFightUnit(byte byCol, byte byRow)
    {
        // Reacts only while a target is being picked: it needs the local player, a current unit
        // and a visible skill info panel, which ShowTargetArrow shows.
        if (WL.InGamePlayer == null)
        {
            return;
        }

        if (m_CurrentChooseFighter == null)
        {
            return;
        }
        //如果沒有顯示技能Panel
        if (m_Panel_SkillInfo == null)
        {
            return;
        }
        if (!m_Panel_SkillInfo.activeSelf)
        {
            return;
        }

        // The hovered slot must show a target arrow. Its yellow arrow is shown and the slot is
        // stored as the long-press target, which Update sends through SetTarget on mouse release.
        if (m_FightPool[byCol - 1, byRow - 1] != null && m_FightPool[byCol - 1, byRow - 1].IsShowArrow)
        {
            HideAllYellowArrow();
            ushort wSkillID = GetCurrentChooseID();

            byte byZone = 0;
            // The area type comes from the skill's range at the caster's skill level. The level is
            // read from the player's GoFightNpc for a unit with a non-zero NPCID and from the
            // player otherwise. With no skill the zone stays 0, and only the hovered slot is
            // marked.
            if (wSkillID != 0)
            {
                byte byCurrentSkillLv = 0;
                if (m_CurrentChooseFighter.NPCID > 0)
                {
                    if (WL.InGamePlayer.GoFightNpc != null)
                    {
                        byCurrentSkillLv = WL.InGamePlayer.GoFightNpc.GetSkillLv(wSkillID);
                    }
                }
                else
                {
                    byCurrentSkillLv = WL.InGamePlayer.GetSkillLv(wSkillID);
                }
                byZone = DataMgrs.SkillData.GetRange(wSkillID, byCurrentSkillLv);
            }
            m_FightPool[byCol - 1, byRow - 1].ShowYellowArrow(true);
            m_bIsLongPress = true;
            m_byLongPressCol = byCol;
            m_byLongPressRow = byRow;

            int i, j, x, y, z, w, c, d, a, b, v, k, m, l, n, s;
            switch ((E_SkillSelectType)byZone)
            {
                //單體目標、或是無類型
                case E_SkillSelectType.Single:
                case E_SkillSelectType.Unknow:
                    break;
                //橫行
                case E_SkillSelectType.Row:
                    // Row: the neighbouring columns in the same row, kept on the hovered unit's
                    // half. E.g. hovering (3, 2) also marks (4, 2) but not (2, 2).
                    for (j = -1; j <= 1; j++)
                    {
                        if (j == 0)
                        {
                            continue;
                        }
                        i = byCol + j;
                        if (i <= 0 || i > C_MaxColm)
                        {
                            continue;
                        }
                        //不打我方
                        if (byCol <= C_MaxColm / 2 && i > C_MaxColm / 2)
                        {
                            continue;
                        }
                        //不打敵方
                        if (byCol > C_MaxColm / 2 && i <= C_MaxColm / 2)
                        {
                            continue;
                        }
                        if (m_FightPool[i - 1, byRow - 1] == null)
                        {
                            continue;
                        }
                        if (m_FightPool[i - 1, byRow - 1].IsDead)
                        {
                            continue;
                        }
                        m_FightPool[i - 1, byRow - 1].ShowYellowArrow(true);
                    }
                    break;
                //直列
                case E_SkillSelectType.Column:
                    // Column: the rows above and below in the same column. x = 0 is not skipped,
                    // so the hovered slot is simply marked again.
                    for (x = -1; x <= 1; x++)
                    {
                        z = byRow + x;
                        if (z <= 0 || z > C_MaxRow)
                        {
                            continue;
                        }
                        if (m_FightPool[byCol - 1, z - 1] == null)
                        {
                            continue;
                        }
                        if (m_FightPool[byCol - 1, z - 1].IsDead)
                        {
                            continue;
                        }
                        m_FightPool[byCol - 1, z - 1].ShowYellowArrow(true);
                    }
                    break;
                //十字
                case E_SkillSelectType.Cross:
                    // Cross: the Column neighbours plus the Row neighbours, e.g. hovering (1, 2)
                    // marks (1, 1), (1, 3) and (2, 2).
                    for (w = -1; w <= 1; w++)
                    {
                        if (w == 0)
                        {
                            continue;
                        }
                        z = byRow + w;
                        if (z <= 0 || z > C_MaxRow)
                        {
                            continue;
                        }
                        if (m_FightPool[byCol - 1, z - 1] == null)
                        {
                            continue;
                        }
                        if (m_FightPool[byCol - 1, z - 1].IsDead)
                        {
                            continue;
                        }
                        m_FightPool[byCol - 1, z - 1].ShowYellowArrow(true);
                    }
                    for (c = -1; c <= 1; c++)
                    {
                        if (c == 0)
                        {
                            continue;
                        }
                        i = byCol + c;
                        if (i <= 0 || i > C_MaxColm)
                        {
                            continue;
                        }
                        //不打我方
                        if (byCol <= C_MaxColm / 2 && i > C_MaxColm / 2)
                        {
                            continue;
                        }
                        //不打敵方
                        if (byCol > C_MaxColm / 2 && i <= C_MaxColm / 2)
                        {
                            continue;
                        }
                        if (m_FightPool[i - 1, byRow - 1] == null)
                        {
                            continue;
                        }
                        if (m_FightPool[i - 1, byRow - 1].IsDead)
                        {
                            continue;
                        }
                        m_FightPool[i - 1, byRow - 1].ShowYellowArrow(true);
                    }
                    break;
                case E_SkillSelectType.Line1:
                    // Line1: every other living unit in the hovered column.
                    for (v = 1; v <= C_MaxRow; v++)
                    {
                        if (v == byRow)
                        {
                            continue;
                        }
                        if (m_FightPool[byCol - 1, v - 1] == null)
                        {
                            continue;
                        }
                        if (m_FightPool[byCol - 1, v - 1].IsDead)
                        {
                            continue;
                        }
                        m_FightPool[byCol - 1, v - 1].ShowYellowArrow(true);
                    }
                    break;
                case E_SkillSelectType.Line3:
                    // Line3 applies only to columns 2 and 3. It marks up to three rows around the
                    // hovered row in the outer column of that half, column 1 or 4. E.g. hovering
                    // (2, 2) marks (1, 1), (1, 2) and (1, 3), while hovering column 1 or 4 marks
                    // nothing more.
                    if (byCol == 2 || byCol == 3)
                    {
                        k = (byCol == 2) ? 1 : 4;
                        for (x = -1; x <= 1; x++)
                        {
                            z = byRow + x;
                            if (z <= 0 || z > C_MaxRow)
                            {
                                continue;
                            }
                            if (m_FightPool[k - 1, z - 1] == null)
                            {
                                continue;
                            }
                            if (m_FightPool[k - 1, z - 1].IsDead)
                            {
                                continue;
                            }
                            m_FightPool[k - 1, z - 1].ShowYellowArrow(true);
                        }
                    }
                    break;
                case E_SkillSelectType.Line5:
                    // Line5: both columns of the hovered half, in the rows from byRow − 1 to byRow
                    // + 1, except the hovered slot. E.g. hovering (4, 1) marks (3, 1), (3, 2) and
                    // (4, 2).
                    if (byCol <= C_MaxColm / 2)
                    {
                        for (m = 1; m <= C_MaxColm / 2; m++)
                        {
                            for (l = byRow - 1; l <= byRow + 1; l++)
                            {
                                if (l < 1 || l > C_MaxRow)
                                {
                                    continue;
                                }
                                if (m == byCol && l == byRow)
                                {
                                    continue;
                                }
                                if (m_FightPool[m - 1, l - 1] == null)
                                {
                                    continue;
                                }
                                if (m_FightPool[m - 1, l - 1].IsDead)
                                {
                                    continue;
                                }
                                m_FightPool[m - 1, l - 1].ShowYellowArrow(true);
                            }
                        }
                    }
                    else
                    {
                        for (n = C_MaxColm / 2 + 1; n <= C_MaxColm; n++)
                        {
                            for (a = byRow - 1; a <= byRow + 1; a++)
                            {
                                if (a < 1 || a > C_MaxRow)
                                {
                                    continue;
                                }
                                if (n == byCol && a == byRow)
                                {
                                    continue;
                                }
                                if (m_FightPool[n - 1, a - 1] == null)
                                {
                                    continue;
                                }
                                if (m_FightPool[n - 1, a - 1].IsDead)
                                {
                                    continue;
                                }
                                m_FightPool[n - 1, a - 1].ShowYellowArrow(true);
                            }
                        }
                    }
                    break;
                case E_SkillSelectType.Line7:
                    // Line7: every other living unit on the hovered half.
                    if (byCol <= C_MaxColm / 2)
                    {
                        for (b = 1; b <= C_MaxColm / 2; b++)
                        {
                            for (s = 1; s <= C_MaxRow; s++)
                            {
                                if (s < 1 || s > C_MaxRow)
                                {
                                    continue;
                                }
                                if (b == byCol && s == byRow)
                                {
                                    continue;
                                }
                                if (m_FightPool[b - 1, s - 1] == null)
                                {
                                    continue;
                                }
                                if (m_FightPool[b - 1, s - 1].IsDead)
                                {
                                    continue;
                                }
                                m_FightPool[b - 1, s - 1].ShowYellowArrow(true);
                            }
                        }
                    }
                    else
                    {
                        for (d = C_MaxColm / 2 + 1; d <= C_MaxColm; d++)
                        {
                            for (v = 1; v <= C_MaxRow; v++)
                            {
                                if (v < 1 || v > C_MaxRow)
                                {
                                    continue;
                                }
                                if (d == byCol && v == byRow)
                                {
                                    continue;
                                }
                                if (m_FightPool[d - 1, v - 1] == null)
                                {
                                    continue;
                                }
                                if (m_FightPool[d - 1, v - 1].IsDead)
                                {
                                    continue;
                                }
                                m_FightPool[d - 1, v - 1].ShowYellowArrow(true);
                            }
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Clears every yellow range arrow and cancels a pending long-press, so the slot must be
    /// hovered again before a release confirms a target.
    /// </summary>
    private void HideAllYellowArrow()
    {
        for (int col = 0; col < C_MaxColm; col++)
        {
            for (int row = 0; row < C_MaxRow; row++)
            {
                if (m_FightPool[col, row] == null)
                {
                    continue;
                }
                m_FightPool[col, row].ShowYellowArrow(false);
            }
        }
        m_bIsLongPress = false;
    }

    /// <summary>
    /// 取得目前自己選擇技能的ID
    /// </summary>
    /// <returns></returns>
    private ushort GetCurrentChooseID()
    {
        // Needs a current unit. Only a chosen unit has an ID: SkillAttack gives ChooseSkillID,
        // Grab gives 10008, and a pending item with a non-zero slot and ID overrides both with
        // ItemSkillID. Anything else gives 0, which means a plain attack.
        ushort wSkillID = 0;
        if (m_CurrentChooseFighter.IsChoosed)
        {
            if (m_CurrentChooseFighter.LastChoose == E_FightChoose.SkillAttack)
            {
                wSkillID = m_CurrentChooseFighter.ChooseSkillID;
            }
            if (m_CurrentChooseFighter.LastChoose == E_FightChoose.Grab)
            {
                wSkillID = 10008;
            }
            if (m_CurrentChooseFighter.ChooseItemIdx > 0 && m_CurrentChooseFighter.ChooseItemId > 0)
            {
                wSkillID = m_CurrentChooseFighter.ItemSkillID;
            }
        }
        return wSkillID;
    }

    /// <summary>
    /// Clears, destroys and empties every slot of the grid. The flee unit is not in the grid and is
    /// left for ClearFleeFighter.
    /// </summary>
    public void ClearAllFightUnit()
    {
        for (int col = 0; col < C_MaxColm; col++)
        {
            for (int row = 0; row < C_MaxRow; row++)
            {
                if (m_FightPool[col, row] == null)
                {
                    continue;
                }

                m_FightPool[col, row].Clear();
                g_Func.DestroyAndGC(m_FightPool[col, row]);
                m_FightPool[col, row] = null;
            }
        }
    }
    #endregion
}
