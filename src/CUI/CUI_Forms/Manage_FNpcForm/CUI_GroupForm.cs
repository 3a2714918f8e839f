/*
 * Drives the group window, which has two tabs: one for the local player's follower NPCs in slots 1
 * to 4, and one for up to three other team members. OnCreateDo calls OnCreateGet_FNpc, which finds
 * every widget by child name, fills the per-slot arrays and binds click handlers. Many of those
 * handlers are bound by method name with the widget itself as the argument; they read the slot
 * number from the widget's tag through DoTagGetIdx. Handlers check the player's state, show a
 * short message when an action is blocked, and otherwise send a request through
 * GameManager.FConnect.SedMessage. RefreshNpcAbout and RefreshTeam rebuild the display from the
 * in-game player, and RefreshTeam also fills m_PIDToShowIdx for RefreshPlayerInfo, so the create
 * step must run before any refresh can fill anything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Game.Type;
using Game.Utility;
using Game.Data;
using Game.Connect;
using Game.Const;
using Game.Type.Role;
using Game.Logic;
using static Game.Logic.UIHandle;
using static WL;

using System.Linq;

/// <summary>
/// Pet and team panels share one form; only one of m_Panel_FNpc and m_Panel_PlayerTeam is active at
/// a time, switched by the two toggles.
/// </summary>
public class CUI_GroupForm : CBaseForm
{
    // UIHandle 的 視窗.Instance : 即視窗本身
    public CUI_GroupForm Instance { get { return this; } }
    /// <summary>
    /// Name pattern for the four NPC slot panels; with i = 3 the "{0:D}" format yields
    /// "FNpc_CtrlState_3".
    /// </summary>
    private const string C_OneFNpcCtrlPnlNameFmt = "FNpc_CtrlState_{0:D}";
    /// <summary>
    /// Npc index picked in OnLeaveBtnTagUp and kept until the confirmation callback, which takes no
    /// arguments, sends it; reset to 0 once sent.
    /// </summary>
    private byte FHandlingNpcIdx;

    #region ▇▇▇▇▇▇▇▇▇▇GetObjets▇▇▇▇▇▇▇▇▇▇▇▇
    private UIToggle m_Toggle_FNpc;
    private UIToggle m_Toggle_PlayerTeam;
    #region PlayerTeam 
    private GameObject m_Panel_PlayerTeam;
    private UIGrid mTeamGrid;
    /// <summary>
    /// Team row arrays have four entries, but the create step fills only indices 1 to 3, one per
    /// member row, and leaves index 0 null.
    /// </summary>
    private UIPanel[] mCtrlPlayersPnl = new UIPanel[4];
    private UISprite[] m_PlayersFace = new UISprite[4];
    private UIButton[] m_Btn_AssingLeader = new UIButton[4];
    private UIButton m_Btn_LeavTeam;
    private UIButton m_Btn_Dismiss;
    private UIButton[] m_Btn_BanMember = new UIButton[4];

    private UISprite[] m_PlayersElmPic = new UISprite[4];
    private UILabel[] m_PlayersName = new UILabel[4];
    private UILabel[] m_PlayersLv = new UILabel[4];
    private UISprite[] m_PlayersHpBar = new UISprite[4];
    private UISprite[] m_PlayersSpBar = new UISprite[4];
    /// <summary>
    /// Per-row atlas returned by gGameRuleFunc.SetShowInfoHeadPic for the member's palette;
    /// destroyed when the row's face changes and when the form hides.
    /// </summary>
    private UIAtlas[] m_CloneAtlas = new UIAtlas[4];

    /// <summary>
    /// Cleared and rebuilt by RefreshTeam, this maps a member's player ID to the row showing them.
    /// RefreshPlayerInfo uses it to update one row without a full rebuild and ignores IDs that have
    /// no row.
    /// </summary>
    private Dictionary<int, int> m_PIDToShowIdx = new Dictionary<int, int>();
    #endregion

    private GameObject m_Panel_FNpc;

    private UIGrid mStatusGrid;
    /// <summary>
    /// Name input currently open for editing. OnTagStartChangeName sets it, OnTagSubmitName clears
    /// it, and TriggerAppear submits it so an edit never stays open across a show or hide.
    /// </summary>
    private UIInput m_LastSelectInput;
    /// <summary>
    /// NPC slot arrays have five entries so that indices 1 to 4 match the player's Npc indices
    /// directly; index 0 is never filled.
    /// </summary>
    private UIPanel[] mCtrlPnl = new UIPanel[5];
    /// <summary>
    /// Per-slot popup holding the fight, rest and ride buttons; SwitchSubPanel keeps at most one of
    /// them visible.
    /// </summary>
    private UISprite[] mModifyUI = new UISprite[5];
    private UIButton[] mBtnChg = new UIButton[5];
    private UISprite[] mElmPic = new UISprite[5];
    private UISlider[] mHPBar = new UISlider[5];
    private UISlider[] mSPBar = new UISlider[5];
    private UILabel[] mLvLab = new UILabel[5];
    private UILabel[] mNameLab = new UILabel[5];
    private UISprite[] mHeadPic = new UISprite[5];
    #endregion ▇▇▇▇▇▇▇▇▇▇GetObjets▇▇▇▇▇▇▇▇▇▇▇▇

    //BaseOverride
    public override string MyObjName { get { return "Form_Group"; } }
    public override void OnCreateDo()
    {
        // Unity's implicit bool check on the shown object makes this return when it is missing or
        // destroyed, since every lookup below searches under it.
        if (!m_oShow)
            return;

        OnCreateGet_FNpc();
    }//public override void OnCreateDo()

    public override void OnShowStateChange()
    {
        // Every show-state change repopulates all four pet slots from the current player data.
        RefreshNpcAbout();
    }
    public override void Appear()
    {
        base.Appear();

        // Only the tab that is active is laid out. The team tab is rebuilt through RefreshTeam
        // rather than just repositioned, so membership changes made while hidden appear.
        if ( mStatusGrid != null && m_Panel_FNpc.activeSelf )
            mStatusGrid.Reposition();
        if ( mTeamGrid != null && m_Panel_PlayerTeam.activeSelf )
            RefreshTeam();
    }
    public override void Disappear()
    {
        // Frees the cloned face atlases of member rows 1 to 3 before hiding.
        for ( int i = 1; i <= 3; ++i )
        {
            if ( m_CloneAtlas[i] != null )
                g_Func.DestroyAndGC( m_CloneAtlas[i].gameObject );
        }//for

        base.Disappear();
    }
    public override void TriggerAppear()
    {
        // After the base toggle, Visible holds the new state: a shown form gets the same refresh
        // as Appear, and a hidden one frees its cloned atlases.
        base.TriggerAppear();

        if ( Visible )
        {
            if ( mStatusGrid != null && m_Panel_FNpc.activeSelf )
                mStatusGrid.Reposition();
            if ( mTeamGrid != null && m_Panel_PlayerTeam.activeSelf )
                RefreshTeam();
        }
        else
        {
            for ( int i = 1; i <= 3; ++i )
            {
                if ( m_CloneAtlas[i] != null )
                    g_Func.DestroyAndGC( m_CloneAtlas[i].gameObject );
            }//for
        }//if

        // Runs in both directions, so an open name editor is closed and its text submitted, which
        // may send a rename request.
        if ( m_LastSelectInput != null )
            OnTagSubmitName( m_LastSelectInput );
    }

    /// <summary>
    /// Binds the method named strFuncName, with the button itself as its single parameter, so the
    /// handler can read that button's tag. Clearing onClick first leaves exactly one binding even
    /// if this runs again. The named method must take one UIButton.
    /// </summary>
    private void Sub_DoAssignTagBtnFunc( UIButton cTarBtn, string strFuncName )
    {
        if ( cTarBtn == null )
            return;

        EventDelegate cDTag = new EventDelegate( this, strFuncName );
        cDTag.parameters[0] = new EventDelegate.Parameter( cTarBtn, "UIButton" );
        cTarBtn.onClick.Clear();
        cTarBtn.onClick.Add( cDTag );
    }

    private void OnCreateGet_FNpc()
    {
        #region ▇▇▇▇▇▇▇▇▇▇GetObjetsR2▇▇▇▇▇▇▇▇▇▇▇▇

        #region Close
        UIButton cBtn = null;
        // Both close buttons call Disappear by name.
        Transform trCtrl = m_oShow.transform.FindChild("Btn_Close");
        if ( trCtrl != null )
        {
            cBtn = trCtrl.GetComponent<UIButton>();
            if ( cBtn != null )
            {
                cBtn.onClick.Clear();
                cBtn.onClick.Add(new EventDelegate(this, "Disappear"));
            }//if
        }//if
        #endregion

        #region
        trCtrl = m_oShow.transform.FindChild("Btn_Close_X");
        if ( trCtrl != null )
        {
            cBtn = trCtrl.GetComponent<UIButton>();
            if ( cBtn != null )
            {
                cBtn.onClick.Clear();
                cBtn.onClick.Add(new EventDelegate(this, "Disappear"));
            }//if
        }//if
        #endregion

        #region Buttons
        trCtrl = m_oShow.transform.FindChild("Buttons");
        if ( trCtrl != null )
        {
            GameObject goButtons = trCtrl.gameObject;

            // click Team
            trCtrl = goButtons.transform.FindChild("PlayerGroup_1");
            if (trCtrl != null)
            {
                m_Toggle_PlayerTeam = trCtrl.gameObject.GetComponent<UIToggle>();
                if (m_Toggle_PlayerTeam != null)
                {
                    m_Toggle_PlayerTeam.onChange.Add(new EventDelegate(this, "OnClickTeam"));
                }
            }


            // click FNpc
            trCtrl = goButtons.transform.FindChild("NPCGroup_1");
            if (trCtrl != null)
            {
                m_Toggle_FNpc = trCtrl.gameObject.GetComponent<UIToggle>();
                if (m_Toggle_FNpc != null)
                {
                    m_Toggle_FNpc.onChange.Add(new EventDelegate(this, "OnClickFNpcTeam"));
                }
            }
        }//if

        #endregion

        #region PlayerTeam
        trCtrl = m_oShow.transform.FindChild("Panel_Players");
        if ( trCtrl != null )
        {
            m_Panel_PlayerTeam = trCtrl.gameObject;
            if (m_Panel_PlayerTeam != null)
            {
                trCtrl = m_Panel_PlayerTeam.transform.FindChild("Btn_Disband");
                if (trCtrl != null)
                {
                    m_Btn_Dismiss = trCtrl.gameObject.GetComponent<UIButton>();
                    if(m_Btn_Dismiss != null)
                    {
                        // Disband and Leave both call LeaveTeam. RefreshTeamBtn shows Disband only
                        // to a leader and Leave only to a member, so one request serves both.
                        m_Btn_Dismiss.onClick.Add(new EventDelegate(this,"LeaveTeam"));
                    }
                }

                trCtrl = m_Panel_PlayerTeam.transform.FindChild("Btn_Leave");
                if (trCtrl != null)
                {
                    m_Btn_LeavTeam = trCtrl.gameObject.GetComponent<UIButton>();
                    if (m_Btn_LeavTeam != null)
                    {
                        m_Btn_LeavTeam.onClick.Add(new EventDelegate(this, "LeaveTeam"));
                    }
                }

                trCtrl = m_Panel_PlayerTeam.transform.FindChild("Grid_PlayerGroup");
                if (trCtrl != null)
                {
                    mTeamGrid = trCtrl.gameObject.GetComponent<UIGrid>();
                    if (mTeamGrid != null)
                    {
                        // Three member rows, named "Player_CtrlState_1" to "Player_CtrlState_3",
                        // fill indices 1 to 3 of the row arrays.
                        for (int i=1; i <= 3; i++)
                        {
                            trCtrl = mTeamGrid.transform.FindChild("Player_CtrlState_" + i);
                            if (trCtrl != null)
                            {
                                mCtrlPlayersPnl[i] = trCtrl.GetComponent<UIPanel>();
                                if ( mCtrlPlayersPnl[i] != null )
                                {
                                    trCtrl = mCtrlPlayersPnl[i].transform.FindChild("Playe_Pic");
                                    if ( trCtrl != null )
                                    {
                                        m_PlayersFace[i] = trCtrl.GetComponent<UISprite>();
                                    }

                                    trCtrl = mCtrlPlayersPnl[i].transform.FindChild("Btn_Leader");
                                    if (trCtrl != null)
                                    {
                                        m_Btn_AssingLeader[i] = trCtrl.GetComponent<UIButton>();
                                        if (m_Btn_AssingLeader[i] != null)
                                        {
                                            // A fresh local per pass gives each lambda its own row
                                            // number. Capturing i itself would share the one loop
                                            // variable, so every button would see its final value,
                                            // 4.
                                            int iLeaderidx = i;
                                            // EventDelegate.Set replaces any earlier handler. The
                                            // row number is passed on and used directly as the
                                            // Team.Partner index in AskAssignNewLeader and
                                            // BanMember.
                                            EventDelegate.Set(m_Btn_AssingLeader[i].onClick, () => AskAssignNewLeader(iLeaderidx));
                                        }
                                    }

                                    trCtrl = mCtrlPlayersPnl[i].transform.FindChild("Btn_AssugnLeave");
                                    if (trCtrl != null)
                                    {
                                        m_Btn_BanMember[i] = trCtrl.GetComponent<UIButton>();
                                        if (m_Btn_BanMember[i] != null)
                                        {
                                            int idx = i;
                                            EventDelegate.Set(m_Btn_BanMember[i].onClick, () => BanMember(idx));
                                        }
                                    }

                                    trCtrl = mCtrlPlayersPnl[i].transform.FindChild("Player_Attributes");
                                    if (trCtrl != null)
                                    {
                                        m_PlayersElmPic[i] = trCtrl.GetComponent<UISprite>();
                                    }

                                    trCtrl = mCtrlPlayersPnl[i].transform.FindChild("Player_Name");
                                    if (trCtrl != null)
                                    {
                                        m_PlayersName[i] = trCtrl.GetComponent<UILabel>();
                                    }

                                    trCtrl = mCtrlPlayersPnl[i].transform.FindChild("Player_Lv");
                                    if (trCtrl != null)
                                    {
                                        m_PlayersLv[i] = trCtrl.GetComponent<UILabel>();
                                    }

                                    trCtrl = mCtrlPlayersPnl[i].transform.FindChild("HP&SP");
                                    if (trCtrl != null)
                                    {
                                        GameObject goPlayersHp_Sp = trCtrl.gameObject;

                                        trCtrl = goPlayersHp_Sp.transform.FindChild("HP_BAR");
                                        if (trCtrl != null)
                                        {
                                            m_PlayersHpBar[i] = trCtrl.GetComponent<UISprite>();
                                        }

                                        trCtrl = goPlayersHp_Sp.transform.FindChild("SP_BAR");
                                        if (trCtrl != null)
                                        {
                                            m_PlayersSpBar[i] = trCtrl.GetComponent<UISprite>();
                                        }
                                    }//if
                                }//if

                                // Rows start hidden; RefreshTeam shows those it fills.
                                g_Func.SetGOActive(mCtrlPlayersPnl[i], false);
                            }//if
                        }//for
                    }//if
                }//if
            }
            // Runs only after the rows are bound, and returns at once if there is no in-game
            // player yet.
            RefreshTeam();// Update
        }//if
        #endregion

        #region FNpc
        trCtrl = m_oShow.transform.FindChild("Panel_NPC");
        if ( trCtrl != null )
        {
            m_Panel_FNpc = trCtrl.gameObject;// for show change
        }//if

        #region BtnChg
        // The pet slots live under "Grid_Status", looked up from the form root rather than from
        // m_Panel_FNpc.
        mStatusGrid = g_Func.GetChildComponent< UIGrid >( m_oShow, "Grid_Status" );
        if ( mStatusGrid != null )
        {
            GameObject ctrlPnlState = null;
            // Slot i here is the same number as the player's Npc[i] and as the tag expected on
            // that slot's buttons and name input.
            for ( int i = 1; i <= 4; ++i )
            {
                mCtrlPnl[i] = g_Func.GetChildComponent< UIPanel >( mStatusGrid.gameObject, string.Format( C_OneFNpcCtrlPnlNameFmt, i ) );
                if ( mCtrlPnl[i] != null )
                {
                    ctrlPnlState = mCtrlPnl[i].gameObject;

                    EventDelegate cDTag = null;

                    // The dismiss, fight, rest, ride and modify buttons all rely on their tag
                    // holding the slot number as text, because each handler recovers its slot
                    // through DoTagGetIdx.
                    UIButton curBtnAssingLeave = g_Func.GetChildComponent< UIButton >( ctrlPnlState, "Btn_AssignLeave" );
                    Sub_DoAssignTagBtnFunc( curBtnAssingLeave, "OnLeaveBtnTagUp" );

                    mModifyUI[i] = g_Func.GetChildComponent<UISprite>( ctrlPnlState, "PetStatus" );
                    if ( mModifyUI[i] != null )
                    {
                        UIButton curBtnAssignFight = g_Func.GetChildComponent< UIButton >( mModifyUI[i].gameObject, "Btn_AssignFight" );
                        Sub_DoAssignTagBtnFunc( curBtnAssignFight, "OnAssignFightBtnTagUp" );

                        UIButton curBtnAssignRest = g_Func.GetChildComponent<UIButton>( mModifyUI[i].gameObject, "Btn_AssignRest" );
                        Sub_DoAssignTagBtnFunc( curBtnAssignRest, "OnAssignRestBtnTagUp" );

                        UIButton curBtnRide = g_Func.GetChildComponent<UIButton>( mModifyUI[i].gameObject, "Btn_AssignRide" );
                        Sub_DoAssignTagBtnFunc( curBtnRide, "OnAssignRideBtnTagUp" );

                        // Action popups start hidden; OnClickModifyTagUp opens them.
                        g_Func.SetGOActive( mModifyUI[i], false );
                    }//if

                    mBtnChg[i] = g_Func.GetChildComponent<UIButton>( ctrlPnlState, "Btn_ModifyState" );
                    Sub_DoAssignTagBtnFunc( mBtnChg[i], "OnClickModifyTagUp" );

                    mHeadPic[i] = g_Func.GetChildComponent<UISprite>( ctrlPnlState, "_HeadPic" );

                    mElmPic[i] = g_Func.GetChildComponent<UISprite>( ctrlPnlState, "_Element" );

                    mLvLab[i] = g_Func.GetChildComponent<UILabel>( ctrlPnlState, "_LV" );
                    // Placeholder level until RefreshNpcAbout writes the real one.
                    if ( mLvLab[i] != null )
                        mLvLab[i].text = "1";

                    mHPBar[i] = g_Func.GetChildComponent<UISlider>( ctrlPnlState, "_HP" );

                    mSPBar[i] = g_Func.GetChildComponent<UISlider>( ctrlPnlState, "_SP" );

                    mNameLab[i] = g_Func.GetChildComponent<UILabel>( ctrlPnlState, "_NpcName" );
                    if (mNameLab[i] != null)
                    {
                        // The name label doubles as an editor: its trigger starts editing and its
                        // input's submit ends it. Both are wired only when both components exist,
                        // and the input stays disabled with its "EditorBG" hidden until editing
                        // starts.
                        UIEventTrigger curTagTriger = mNameLab[i].gameObject.GetComponent<UIEventTrigger>();
                        UIInput curInput = mNameLab[i].gameObject.GetComponent<UIInput>();
                        if ( curInput != null && curTagTriger != null )
                        {
                            Transform trEditor = curInput.transform.FindChild( "EditorBG" );
                            g_Func.SetGOActive( trEditor, false );

                            curTagTriger.onClick.Clear();
                            cDTag = new EventDelegate( this, "OnTagStartChangeName" );
                            cDTag.parameters[0] = new EventDelegate.Parameter( curTagTriger, "UIEventTrigger" );
                            curTagTriger.onClick.Add( cDTag );

                            curInput.onSubmit.Clear();
                            cDTag = new EventDelegate( this, "OnTagSubmitName" );
                            cDTag.parameters[0] = new EventDelegate.Parameter( curInput, "UIInput" );
                            curInput.onSubmit.Add( cDTag );

                            curInput.enabled = false;
                        }//if
                    }//if

                    // Slot stays hidden until RefreshNpcAbout finds an NPC for it.
                    g_Func.SetGOActive( mCtrlPnl[i], false );
                }//if
            }//for

        }//if
        #endregion BtnChg
        #endregion

        #endregion ▇▇▇▇▇▇▇▇▇▇GetObjetsR2▇▇▇▇▇▇▇▇▇▇▇▇
    }//private void OnCreateGet_FNpc()

    /// <summary>
    /// Parses the component's tag as a byte. A tag of "3" gives 3, while any tag that is not a
    /// number from 0 to 255, such as "Untagged", gives 0, which every caller treats as no slot.
    /// </summary>
    private byte DoTagGetIdx( MonoBehaviour cMono )
    {
        byte byResult = 0;
        if ( !byte.TryParse( cMono.tag, out byResult ) )
            return 0;

        return byResult;
    }
    /// <summary>
    /// Returns null unless the game is running with an in-game player and the tag names slot 1 to
    /// 4; otherwise returns whatever that player's Npc entry holds, which may itself be null.
    /// </summary>
    private CFollowNpc DoTagGetFNpc( MonoBehaviour cMono )
    {
        if ( GameManager == null )
            return null;
        if ( !GameManager.InGame )
            return null;
        if ( GameManager.HumManage == null )
            return null;

        Cplayer cPlayer = GameManager.HumManage.GetInGamePlayer();
        if ( cPlayer == null )
            return null;

        byte iIdx = DoTagGetIdx( cMono );
        // For a byte, "<= 0" only catches 0, the failed-parse result; 5 to 255 are rejected by the
        // upper bound.
        if ( iIdx <= 0 || iIdx > 4 )
            return null;

        return cPlayer.Npc[iIdx];
    }
    /// <summary>
    /// Dismiss request: refused during a fight, for a missing NPC, for any of five busy ExtraState
    /// values, and while counted equipment remains. Otherwise it only asks for confirmation; the
    /// request itself is sent by OkAssignLeaveProc.
    /// </summary>
    private void OnLeaveBtnTagUp( UIButton cBtn )
    {
        if ( WL.IsFighting )
        {
            AC_shortMsgForm.showMsg("戰鬥中不可以放逐寵物", 2f);
            return;
        }

        CFollowNpc cNpc = DoTagGetFNpc( cBtn );
        if ( cNpc == null )
            return;

        if(cNpc.ExtraState == E_ExtraPetState.HouseWork)
        {
            AC_shortMsgForm.showMsg("製作物品中，不可驅逐！", 2f);
            return;
        }
        if (cNpc.ExtraState == E_ExtraPetState.Express)
        {
            AC_shortMsgForm.showMsg("快遞中的寵物，無法驅逐", 2f);
            return;
        }
        if (cNpc.ExtraState == E_ExtraPetState.SearchItem)
        {
            AC_shortMsgForm.showMsg("找尋物品中的寵物，不可驅逐", 2f);
            return;
        }
        if (cNpc.ExtraState == E_ExtraPetState.BeSelling)
        {
            AC_shortMsgForm.showMsg("販售中的寵物，無法驅逐", 2f);
            return;
        }
        if (cNpc.ExtraState == E_ExtraPetState.BeRiding)
        {
            AC_shortMsgForm.showMsg("騎乘時不可放逐!", 2f);
            return;
        }

        // Equipment slots 1 to 6 are scanned. A slot counts when it holds an item ID above 0 whose
        // item data has AssignId 0 or is an equip bag, and any count at all blocks the dismissal.
        int iEquipCount = 0;
        for (int index = 1; index <= 6; index++)
        {
            if (cNpc.Equips[index] != null && cNpc.Equips[index].ID > 0)
            {
                if (DataMgrs.ItemData.GetOneItem(cNpc.Equips[index].ID).AssignId == 0 || DataMgrs.ItemData.IsEquipBag(cNpc.Equips[index].ID))
                    iEquipCount++;
            }
        }
        if(iEquipCount > 0)
        {
            AC_shortMsgForm.showMsg("請卸下" + cNpc.Name + "的裝備, 再執行驅逐", 2f);
            return;
        }

        // Stored here because the confirmation callback cannot receive the NPC.
        FHandlingNpcIdx = cNpc.Index;
        string strMsg = "確定要放逐" + cNpc.Name + "?";
        // A positive IsMercenary result switches the prompt to the mercenary wording.
        if (DataMgrs.NpcData.IsMercenary(cNpc.ID) > 0)
            strMsg = "確定要放逐#R你所雇用的傭兵角色/#R" + cNpc.Name + "?";
        Se_TalkMsgFormPlus.SetTalkingHuman(cNpc, false);
        // Confirm runs OkAssignLeaveProc; cancel runs g_Func.Nothing, so FHandlingNpcIdx keeps its
        // value until the next dismiss attempt overwrites it.
        Se_TalkMsgFormPlus.showMsg(OkAssignLeaveProc, g_Func.Nothing, strMsg, true);
    }
    private void OkAssignLeaveProc()
    {
        // The fight check is repeated because a battle can begin while the confirmation dialog is
        // open.
        if (WL.IsFighting)
        {
            AC_shortMsgForm.showMsg("戰鬥中不可以放逐寵物", 2f);
            return;
        }
        GameManager.FConnect.SedMessage((byte)CBaseConnect.E_MsgKind.MSG_CHAR,
            (byte)C_CHAR_SEG.UChar_NpcAssignLeave, CBaseConnect.ByteToChar(FHandlingNpcIdx));
        FHandlingNpcIdx = 0;
    }
    /// <summary>
    /// Returns true only when the set-fighter request was sent. It refuses a null or ID-less NPC
    /// and the NPC already fighting. During a fight it allows the change only while the fight UI is
    /// in its player-attack setting step; with no fight UI instance that check is skipped.
    /// </summary>
    public bool DoSetNpcGoFight( CFollowNpc cNpc )
    {
        if ( cNpc == null )
            return false;
        if ( cNpc.ID <= 0 )
            return false;

        if ( WL.IsFighting && CFightUI.Instance != null )
        {
            if ( !CFightUI.Instance.IsSettingPlayerAtk )
                return false;
        }//if

        Cplayer cInPlayer = GameManager.HumManage.GetInGamePlayer();
        if ( cNpc == cInPlayer.GoFightNpc )
            return false;

        #region Faith
        // Faith below 40 blocks fighting only in a castle war scene, when the mission bit for mark
        // 50017 is set, or when the current war type is listed in C_FWS_PKs. For example, Faith 39
        // in a war scene is refused, while Faith 40 always passes this block.
        if ( cNpc.Faith < 40 )
        {
            if ( CCastleManage.IsInWarScene() )
            {
                AC_shortMsgForm.showMsg( "寵物友好度低於40，無法出戰", 2f );
                return false;
            }
            else if ( GameManager.HumManage.DetectBitMission( DataMgrs.MarkData.FindOne( 50017 ).BitID ) == 1 ||
                    gGameSysConst.C_FWS_PKs.Contains( CFightManager.FFWarType ) )
            {
                AC_shortMsgForm.showMsg( "寵物友好度低於40無法出賽", 2f );
                return false;
            }//if
        }//if
        #endregion

        // The request carries the NPC's ID, not its slot index. If the player is riding this NPC,
        // a ride-cancel with index and ID follows, so the mount is released once it becomes the
        // fighter.
        GameManager.FConnect.SedMessage( (byte)C_GROUP_SEG.MSG_Group, (byte)C_GROUP_SEG.Group_SetFighter, CBaseConnect.IntToChar( cNpc.ID ));
        if ( cNpc.CurrRidingMaster != null && cNpc.CurrRidingMaster == cInPlayer )
        {
            GameManager.FConnect.SedMessage( (byte)CBaseConnect.E_MsgKind.MSG_CHAR, (byte)C_CHAR_SEG.UChar_RidePet_CancelSubmit, 
                CBaseConnect.ByteToChar( cNpc.Index ) + CBaseConnect.IntToChar( cNpc.ID ) );
        }//if

        // Lets an open fight UI send its own fighter-change notice as well.
        if ( CFightUI.Instance != null )
            CFightUI.Instance.SendChangeFighter();

        return true;
    }
    private void OnAssignFightBtnTagUp( UIButton cBtn )
    {
        // Any open action popup is closed before acting, whether or not the action succeeds.
        SwitchSubPanel( 0 );

        CFollowNpc cNpc = DoTagGetFNpc( cBtn );
        if ( !DoSetNpcGoFight( cNpc ) )
            return;

        // The form closes only when the fighter request was actually sent.
        Disappear();
    }
    /// <summary>
    /// Resting can send two requests: clear the fighter if this NPC is fighting, and cancel the
    /// ride if it is the current horse. The form stays open.
    /// </summary>
    private void OnAssignRestBtnTagUp( UIButton cBtn )
    {
        SwitchSubPanel( 0 );

        CFollowNpc cNpc = DoTagGetFNpc( cBtn );
        if ( cNpc == null )
            return;

        Cplayer cPlayer = GameManager.HumManage.GetInGamePlayer();
        if ( cPlayer.GoFightNpc == cNpc )
        {
            GameManager.FConnect.SedMessage( (byte)C_GROUP_SEG.MSG_Group, (byte)C_GROUP_SEG.Group_SetFighter_NONE, string.Empty );
        }//if
        if ( cPlayer.FHorse == cNpc )
        {
            GameManager.FConnect.SedMessage( (byte)CBaseConnect.E_MsgKind.MSG_CHAR, (byte)C_CHAR_SEG.UChar_RidePet_CancelSubmit, 
                CBaseConnect.ByteToChar( cNpc.Index ) + CBaseConnect.IntToChar( cNpc.ID ) );
        }//if
    }
    /// <summary>
    /// Each blocking state is checked in turn and stops the ride with its own message. If the NPC
    /// is the current fighter, the fighter is cleared before the ride request, and then the form
    /// closes.
    /// </summary>
    private void OnAssignRideBtnTagUp( UIButton cBtn )
    {
        SwitchSubPanel( 0 );

        CFollowNpc cNpc = DoTagGetFNpc( cBtn );
        if ( cNpc == null )
            return;

        Cplayer cInPlayer = GameManager.HumManage.GetInGamePlayer();
        if ( cInPlayer.isDoFishing )
        {
            AC_shortMsgForm.showMsg( "正在釣魚中，取消動作", 2f );
            return;
        }
        if( cInPlayer.isAutoGather)
        {
            AC_shortMsgForm.showMsg( "自動採集中，取消動作", 2f );
            return;
        }
        if( cInPlayer.BodyOffId != 0)
        {
            AC_shortMsgForm.showMsg("變身不可騎乘寵物",2f);
            return;
        }
        // In a fight, riding is still allowed when the player's war type is War_Guest.
        if ( IsFighting && CFightManager.PlayerWarType != E_WarType.War_Guest )
        {
            AC_shortMsgForm.showMsg( "戰鬥中不可點選", 2f );
            return;
        }
        if ( cInPlayer.isTrafficTool == E_TrafficUse.Use )
        {
            AC_shortMsgForm.showMsg( "交通工具使用中，不能騎乘寵物", 2f );
            return;
        }
        if ( cInPlayer.isDoBathinHome )
        {
            AC_shortMsgForm.showMsg( "洗澡中，無法騎乘寵物", 2f );
            return;
        }//if
        if ( cInPlayer.isStallPet || cInPlayer.isVender || cInPlayer.isStallUtensil )
        {
            AC_shortMsgForm.showMsg("正在擺攤，不能騎乘寵物", 2f);
            return;
        }//if

        if ( cInPlayer.GoFightNpc == cNpc )
        {
            GameManager.FConnect.SedMessage( (byte)C_GROUP_SEG.MSG_Group, (byte)C_GROUP_SEG.Group_SetFighter_NONE, string.Empty );
        }

        GameManager.FConnect.SedMessage( (byte)CBaseConnect.E_MsgKind.MSG_CHAR, (byte)C_CHAR_SEG.UChar_RidePet_Submit,
            CBaseConnect.ByteToChar( cNpc.Index ) + CBaseConnect.IntToChar( cNpc.ID ) );
        Disappear();
    }
    /// <summary>
    /// With byIdx 0 or above 4, every popup is hidden. With a valid byIdx the target popup flips
    /// and all others hide: if popup 2 is open and byIdx is 2, bIsActive becomes true and then is
    /// inverted to false, so the popup closes. The target's mModifyUI entry must not be null.
    /// </summary>
    private void SwitchSubPanel( byte byIdx )
    {
        bool bIsActive = false;
        for ( byte i = 1; i <= 4; ++i )
        {
            if ( byIdx > 0 && byIdx <= 4 )
                bIsActive = i == byIdx;
            if ( bIsActive )
                bIsActive = !mModifyUI[i].gameObject.activeSelf;

            g_Func.SetGOActive( mModifyUI[i], bIsActive );
        }//for
    }
    private void OnClickModifyTagUp( UIButton cBtn )
    {
        // Only tags 1 to 4 with an existing popup reach SwitchSubPanel, which toggles that slot's
        // popup.
        byte byIdx = DoTagGetIdx( cBtn );
        if ( byIdx <= 0 || byIdx > 4 )
            return;

        if ( mModifyUI[byIdx] != null )
        {
            SwitchSubPanel( byIdx);
        }//if
    }//BtnChg

    /// <summary>
    /// Opens a slot's name for editing, but only for an NPC whose CanGrow is None. Any other input
    /// still being edited is submitted first, so at most one editor is open.
    /// </summary>
    private void OnTagStartChangeName( UIEventTrigger cTrig )
    {
        if ( cTrig == null )
            return;
        CFollowNpc cUI=null;
        cUI = DoTagGetFNpc( cTrig );
        if ( cUI == null )
            return;

        if ( cUI.CanGrow != E_FollowNpcType.None )
            return;

        UIInput cUIInput = cTrig.gameObject.GetComponent<UIInput>();
        if ( cUIInput != null )
        {
            #region Define
            if ( m_LastSelectInput != null )
            {
                if ( m_LastSelectInput != cUIInput )
                {
                    OnTagSubmitName( m_LastSelectInput );
                }//if
            }//if
            #endregion

            #region Sync
            cUIInput.activeTextColor = Color.white;
            // defaultText holds the old name; OnTagSubmitName compares against it and restores it
            // on invalid input.
            cUIInput.defaultText = cUI.Name;// 取待Submit的字串
            cUIInput.value = cUIInput.defaultText;// 對齊
            cUIInput.enabled = true;
            #endregion

            Transform trEditor = cTrig.transform.FindChild( "EditorBG" );
            // The background and RemoveFocus apply only on the first click, while the editor is
            // still hidden; a second click on an open editor leaves it as it is.
            if ( !trEditor.gameObject.activeSelf )
            {
                g_Func.SetGOActive( trEditor, true );

                cUIInput.RemoveFocus();
            }//if

            m_LastSelectInput = cUIInput;
        }//if
    }
    /// <summary>
    /// The editor closes and m_LastSelectInput clears before any checks, so every exit below leaves
    /// the slot out of edit mode. The text is then trimmed: "  Rex " becomes "Rex", and if the old
    /// name was "Rex" nothing is sent.
    /// </summary>
    private void OnTagSubmitName( UIInput cInput )
    {
        cInput.activeTextColor = Color.black;
        cInput.enabled = false;

        byte iSeg = DoTagGetIdx( cInput );
        if ( iSeg > 0 && iSeg <= 4 )
            mNameLab[iSeg].color = Color.black;

        Transform trEditor = cInput.transform.FindChild( "EditorBG" );
        g_Func.SetGOActive( trEditor, false );

        m_LastSelectInput = null;

        CFollowNpc cNpc = DoTagGetFNpc( cInput );
        if ( cNpc == null )
            return;

        cInput.value = cInput.value.Trim();

        if ( cInput.value == cInput.defaultText )
            return;

        // Empty text, or text that gGameRuleFunc.IsValidStr2 rejects, reverts to the old name
        // without a request.
        if ( string.IsNullOrEmpty( cInput.value ) || !gGameRuleFunc.IsValidStr2( cInput.value ) )
        {
            cInput.value = cInput.defaultText;
            return;
        }//if
        // The name is converted with GTransWordsFunc.ToLocalStr and sent after the NPC's one-byte
        // index.
        string strTrans = GTransWordsFunc.ToLocalStr( cInput.value );
        GameManager.FConnect.SedMessage( (byte)CBaseConnect.E_MsgKind.MSG_CHAR, (byte)C_CHAR_SEG.UChar_SetNpcName,
            CBaseConnect.ByteToChar( cNpc.Index ) + strTrans );
    }//OnTagSubmitName

    /// <summary>
    /// 叫Player的NpcList更新Form_Group
    /// </summary>
    public void RefreshNpcAbout()
    {
        // Each of slots 1 to 4 is hidden first and shown again only when the player has an NPC
        // there with an ID above 0, so slots of NPCs that were removed disappear.
        if ( m_oShow == null )
            return;

        Cplayer cInPlayer = GameManager.HumManage.GetInGamePlayer();
        if ( cInPlayer == null )
            return;

        #region Npc Status
        for ( int i = 1; i <= 4; ++i )
        {
            g_Func.SetGOActive( mCtrlPnl[i], false );

            if ( cInPlayer.Npc[i] != null && cInPlayer.Npc[i].ID > 0 )
            {
                g_Func.SetGOActive( mModifyUI[i], false );

                if ( mElmPic[i] != null )
                    switch ( (E_ElementType)cInPlayer.Npc[i].Element )
                    {
                        case E_ElementType.None: mElmPic[i].spriteName = "Icon_Element_0_1"; break;
                        case E_ElementType.Earth: mElmPic[i].spriteName = "Icon_Element_1_1"; break;
                        case E_ElementType.Water: mElmPic[i].spriteName = "Icon_Element_2_1"; break;
                        case E_ElementType.Fire: mElmPic[i].spriteName = "Icon_Element_3_1"; break;
                        case E_ElementType.Wind: mElmPic[i].spriteName = "Icon_Element_4_1"; break;
                    }//switch

                // Bars take current over maximum as floats; 30 Hp of 120 MaxHp gives 0.25.
                mHPBar[i].value = (float)cInPlayer.Npc[i].GetAttr(E_AttrKind.Hp) / (float)cInPlayer.Npc[i].GetAttr(E_AttrKind.MaxHp);
                mSPBar[i].value = (float)cInPlayer.Npc[i].GetAttr(E_AttrKind.Sp) / (float)cInPlayer.Npc[i].GetAttr(E_AttrKind.MaxSp);
                mLvLab[i].text = cInPlayer.Npc[i].Lv.ToString();
                mNameLab[i].text = cInPlayer.Npc[i].Name;

                #region HeadPic

                // The head atlas comes from the atlas manager by picture number and ColorTable.
                // When it is not loaded yet, a download is requested for this sprite, and the
                // sprite name is set either way.
                int picNum = DataMgrs.NpcData.GetSmallHeadPicNum(cInPlayer.Npc[i].ID);
                mHeadPic[i].atlas = GameManager.AtlasManager.GetAtlas_Npc(picNum, cInPlayer.Npc[i].ColorTable);
                if (mHeadPic[i].atlas == null)
                {
                    CBaseRoleAction.DoAtlasDownload(mHeadPic[i], (ushort)picNum, 
                        cInPlayer.Npc[i].ColorTable, E_PrefabUseType.NpcHeadAtlas, true);
                }//if
                mHeadPic[i].spriteName = "00-1";
                mHeadPic[i].MakePixelPerfect();
                #endregion

                g_Func.SetGOActive( mCtrlPnl[i], true );
            }//if

            #region SwitchState
            // Button sprites are set for every slot, empty or not. Fighter takes priority over
            // rider, and rest is the fallback.
            if ( cInPlayer.GoFightNpc != null &&
                 cInPlayer.GoFightNpc == cInPlayer.Npc[i] )
            {
                mBtnChg[i].normalSprite = "Btn_AssignFight_1-01";
                mBtnChg[i].hoverSprite = "Btn_AssignFight_1-02";
                mBtnChg[i].pressedSprite = "Btn_AssignFight_1-03";
            }
            else if ( cInPlayer.FHorse != null &&
                      cInPlayer.FHorse == cInPlayer.Npc[i] )
            {
                mBtnChg[i].normalSprite = "Btn_AssignRide_1-01";
                mBtnChg[i].hoverSprite = "Btn_AssignRide_1-02";
                mBtnChg[i].pressedSprite = "Btn_AssignRide_1-03";
            }
            else
            {
                mBtnChg[i].normalSprite = "Btn_AssignRest_1-01";
                mBtnChg[i].hoverSprite = "Btn_AssignRest_1-02";
                mBtnChg[i].pressedSprite = "Btn_AssignRest_1-03";
            }//if
            #endregion
        }//for
        #endregion
        // Layout is redone only while visible; Appear and TriggerAppear reposition when the form
        // is next shown.
        if ( Visible )
        {
            if (mStatusGrid != null)
                mStatusGrid.Reposition();
        }//if
    }//public void RefreshNpcAbout()

    /// <summary>
    /// 成員改變
    /// </summary>
    private void OnClickTeam()
    {
        // onChange also fires when this toggle turns off; only the on state switches tabs.
        if (UIToggle.current.value)
        {
            g_Func.SetGOActive(m_Panel_FNpc, false);
            g_Func.SetGOActive( m_Panel_PlayerTeam, true );

            RefreshTeam();
        }
    }
    private void OnClickFNpcTeam()
    {
        if (UIToggle.current.value)
        {
            g_Func.SetGOActive(m_Panel_FNpc, true);
            g_Func.SetGOActive(m_Panel_PlayerTeam, false);
        }
    }//OnClickNpcTeam

    /// <summary>
    /// Walks the leader (i = 0) and partners 1 to 3, skipping the local player and an absent
    /// leader. Each remaining entry takes the next row. Example: leader 10, partner 1 is 11, the
    /// local player is partner 2, partner 3 is 0; then 10 goes to row 1, 11 to row 2, partner 2 is
    /// skipped, and row 3 is hidden.
    /// </summary>
    public void RefreshTeam()
    {
        // CheckUI
        if ( m_oShow == null )
            return;
        if ( InGamePlayer == null )
            return;

        m_PIDToShowIdx.Clear();
        int iShowIdx = 0;
        for ( int i = 0; i <= 3; ++i )
        {
            int iPID = 0;
            if ( i == 0 )
                iPID = InGamePlayer.Team.LeaderID;
            else
                iPID = InGamePlayer.Team.Partner[i].ID;

            if ( iPID == InGamePlayer.ID )
                continue;
            if ( i == 0 && InGamePlayer.Team.LeaderID == 0 )
                continue;
            ++iShowIdx;

            if ( iPID == 0 )
            {
                g_Func.SetGOActive( mCtrlPlayersPnl[iShowIdx], false );
            }
            else
            {
                CBasePlayer cPlayer = GameManager.HumManage.FindPlayer( iPID );
                if ( cPlayer == null )
                {
                    g_Func.SetGOActive( mCtrlPlayersPnl[iShowIdx], false );
                }
                else
                {
                    #region 頭像
                    if ( m_PlayersFace[iShowIdx] != null )
                    {
                        UIAtlas tarAtlas = CRoleAction.GetHeadPic( cPlayer.Sex, cPlayer.HeadStyle );
                        // The face is rebuilt only when the target atlas differs. The old clone is
                        // destroyed and a new palette clone is kept per row.
                        if ( m_PlayersFace[iShowIdx].atlas != tarAtlas )
                        {
                            m_PlayersFace[iShowIdx].atlas = tarAtlas;
                            m_PlayersFace[iShowIdx].spriteName = "01-1";

                            if ( m_CloneAtlas[iShowIdx] != null )
                                g_Func.DestroyAndGC( m_CloneAtlas[iShowIdx].gameObject );
                            m_CloneAtlas[iShowIdx] = gGameRuleFunc.SetShowInfoHeadPic( m_PlayersFace[iShowIdx], cPlayer.PlayerPallet, true );
                            m_PlayersFace[iShowIdx].MakePixelPerfect();
                        }//if
                    }//if
                    #endregion
                    #region 屬性
                    if ( m_PlayersElmPic[iShowIdx] != null )
                    {
                        switch ( (E_ElementType)cPlayer.Element )
                        {
                            case E_ElementType.None: m_PlayersElmPic[iShowIdx].spriteName = "Icon_Element_0_1"; break;
                            case E_ElementType.Earth: m_PlayersElmPic[iShowIdx].spriteName = "Icon_Element_1_1"; break;
                            case E_ElementType.Water: m_PlayersElmPic[iShowIdx].spriteName = "Icon_Element_2_1"; break;
                            case E_ElementType.Fire: m_PlayersElmPic[iShowIdx].spriteName = "Icon_Element_3_1"; break;
                            case E_ElementType.Wind: m_PlayersElmPic[iShowIdx].spriteName = "Icon_Element_4_1"; break;
                        }//switch
                    }//if
                    #endregion
                    #region 名子
                    if ( m_PlayersName[iShowIdx] != null )
                        m_PlayersName[iShowIdx].text = cPlayer.Name;
                    #endregion
                    #region 等級
                    if ( m_PlayersLv[iShowIdx] != null )
                        m_PlayersLv[iShowIdx].text = string.Format( "Lv {0:D}", cPlayer.Lv );
                    #endregion
                    #region 血量
                    // Skipped when the maximum is 0, which leaves the previous fill in place.
                    if ( m_PlayersHpBar[iShowIdx] != null && cPlayer.MaxHp != 0 )
                        m_PlayersHpBar[iShowIdx].fillAmount = (float)cPlayer.Hp / (float)cPlayer.MaxHp;
                    #endregion
                    #region 魔力
                    if ( m_PlayersSpBar[iShowIdx] != null && cPlayer.MaxSp != 0 )
                        m_PlayersSpBar[iShowIdx].fillAmount = (float)cPlayer.Sp / (float)cPlayer.MaxSp;
                    #endregion

                    // Record Seg
                    if ( !m_PIDToShowIdx.ContainsKey( cPlayer.ID ) )
                        m_PIDToShowIdx.Add( cPlayer.ID, iShowIdx );
                    else
                        m_PIDToShowIdx[cPlayer.ID] = iShowIdx;

                    g_Func.SetGOActive( mCtrlPlayersPnl[iShowIdx], true );
                }//if
            }//if
        }//for
        // Button visibility depends on the local player's team status, not on the rows, and is set
        // before the grid is laid out.
        RefreshTeamBtn();

        if ( mTeamGrid != null )
            mTeamGrid.Reposition();
    }//RefreshTeam
    /// <summary>
    /// A leader sees the assign-leader and remove buttons on every row plus Disband; a member sees
    /// only Leave; with no team status none of them show.
    /// </summary>
    private void RefreshTeamBtn()
    {
        // CheckUI
        if ( InGamePlayer == null )
            return;

        for ( int i = 1; i <= 3; ++i )
        {
            g_Func.SetGOActive( m_Btn_AssingLeader[i], InGamePlayer.TeamStatus == E_TeamStatus.Leader );
            g_Func.SetGOActive( m_Btn_BanMember[i], InGamePlayer.TeamStatus == E_TeamStatus.Leader );
        }//for
        if ( m_Btn_Dismiss != null )
            g_Func.SetGOActive( m_Btn_Dismiss, InGamePlayer.TeamStatus == E_TeamStatus.Leader );
        if ( m_Btn_LeavTeam != null )
            g_Func.SetGOActive( m_Btn_LeavTeam, InGamePlayer.TeamStatus == E_TeamStatus.Member );
    }
    /// <summary>
    /// Checks run in order: not inside a scene that gCGameRuleFunc treats as a furniture scene, a
    /// partner with an ID at idx, that player found locally, and CheckCanAssignNewLeader. The
    /// request sends a constant first byte of 1, followed by the member's ID.
    /// </summary>
    private void AskAssignNewLeader( int idx )
    {
        // CheckUI
        if ( InGamePlayer == null )
            return;
        if ( gGameRuleFunc.IsFurSysSceneNum(InGamePlayer.SceneNum) )
        {
            AC_shortMsgForm.showMsg( "小屋內不可使用", 2f );
            return;
        }

        if ( InGamePlayer.Team.Partner == null )
            return;
        if ( InGamePlayer.Team.Partner[idx].ID == 0 )
            return;
        CBasePlayer cMemPlayer = GameManager.HumManage.FindPlayer( InGamePlayer.Team.Partner[idx].ID );
        if ( cMemPlayer == null )
            return;

        if ( !CheckCanAssignNewLeader() )
            return;

        GameManager.FConnect.SedMessage( (byte)C_TEAM_SEG.MSG_Team,
            (byte)C_TEAM_SEG.MSG_AssignNewLeader, CBaseConnect.ByteToChar( 1 ) + CBaseConnect.IntToChar( cMemPlayer.ID ) );

    }
    /// <summary>
    /// 放逐隊員
    /// </summary>
    /// <param name="idx"></param>
    private void BanMember( int idx )
    {
        // CheckUI
        if ( InGamePlayer == null )
            return;
        if ( InGamePlayer.Team.Partner == null )
            return;
        if ( InGamePlayer.Team.Partner[idx].ID == 0 )
            return;
        CBasePlayer cMemPlayer = GameManager.HumManage.FindPlayer( InGamePlayer.Team.Partner[idx].ID );
        if ( cMemPlayer == null )
            return;

        GameManager.FConnect.SedMessage( (byte)C_TEAM_SEG.MSG_Team,
            (byte)C_TEAM_SEG.MSG_Dismiss, CBaseConnect.IntToChar( cMemPlayer.ID ) );
    }
    /// <summary>
    /// 離隊
    /// </summary>
    private void LeaveTeam()
    {
        if ( InGamePlayer == null )
            return;

        if ( InGamePlayer.TeamStatus == E_TeamStatus.None )
            return;

        GameManager.FConnect.SedMessage( (byte)C_TEAM_SEG.MSG_Team,
            (byte)C_TEAM_SEG.MSG_Leave, CBaseConnect.IntToChar( InGamePlayer.Team.LeaderID ) );
    }

    /// <summary>
    /// Updates only level and bars for a member already shown, through m_PIDToShowIdx. Name, face
    /// and element stay as RefreshTeam set them, and a hidden form ignores the update until the
    /// next rebuild.
    /// </summary>
    public void RefreshPlayerInfo(int iPID)
    {
        if (!Visible)
            return;

        if ( m_oShow == null )
            return;
        if ( InGamePlayer == null )
            return;

        if ( !m_PIDToShowIdx.ContainsKey( iPID ) )
            return;

        CBasePlayer cPlayer = GameManager.HumManage.FindPlayer( iPID );
        if ( cPlayer == null )
            return;

        int iShowIdx = m_PIDToShowIdx[iPID];
        #region 等級
        if ( m_PlayersLv[iShowIdx] != null )
            m_PlayersLv[iShowIdx].text = string.Format( "Lv {0:D}", cPlayer.Lv );
        #endregion
        #region 血量
        if ( m_PlayersHpBar[iShowIdx] != null && cPlayer.MaxHp > 0 )
            m_PlayersHpBar[iShowIdx].fillAmount = (float)cPlayer.Hp / (float)cPlayer.MaxHp;
        #endregion
        #region 魔力
        if ( m_PlayersSpBar[iShowIdx] != null && cPlayer.MaxSp > 0 )
            m_PlayersSpBar[iShowIdx].fillAmount = (float)cPlayer.Sp / (float)cPlayer.MaxSp;
        #endregion
    }//RefreshPlayerInfo

    /// <summary>
    /// Only blocks while a transport is in use, showing a message; every other state allows the
    /// leader change.
    /// </summary>
    private bool CheckCanAssignNewLeader()
    {
        Cplayer curInPlayer = InGamePlayer;

        if (curInPlayer.isTrafficTool == E_TrafficUse.Use)
        {
            AC_shortMsgForm.showMsg( "使用交通工具不能更換隊長", 2f );
            return false;
        }

        return true;
    }
}//class CUI_GroupForm
