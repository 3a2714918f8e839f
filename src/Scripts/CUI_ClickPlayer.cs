/*
 * Pop-up form shown when another player is clicked. ShowPlayer stores the target, fills the head
 * icon, level and name, then calls Appear. OnCreateDo finds the child widgets by name once and
 * wires each button's click to a handler method by name. OnShowStateChange picks the visible
 * buttons from how the local player (WL.InGamePlayer) relates to the target, sizes the background
 * to match and flags the grid for repositioning, which Update then performs while the form is
 * shown. Each handler acts on m_ClickPlayer, usually by sending a server message or opening
 * another form; closing the form clears the target and destroys any cloned head atlas.
 */
using System;
using UnityEngine;
using Game.Type;
using Game.Type.Role;
using Game.Utility;
using Game.Data;
using Game.Connect;

public class CUI_ClickPlayer : CBaseForm
{
    #region Data and Property

    /// <summary>
    /// Background height when only the always-counted back slot is present; each further visible
    /// button adds C_OneBtnHeight.
    /// </summary>
    private const int C_BaseBGHeight = 190;
    private const int C_OneBtnHeight = 50;
    /// <summary>
    /// Depth given to the main UIPanel in OnCreateDo, so the form draws above panels of lower
    /// depth.
    /// </summary>
    private const int C_PanelDepth = 30001;

    private UIPanel m_MainPanel;

    /// <summary>
    /// 玩家頭像 Icon
    /// </summary>
    private UISprite m_Icon_PlayerPic;
    /// <summary>
    /// 按鈕列表Grid
    /// </summary>
    private UIGrid m_Grid_BtnList;
    /// <summary>
    /// 加入隊伍按鈕
    /// </summary>
    private UIButton m_Btn_AddTeam;
    /// <summary>
    /// 邀請隊伍按鈕
    /// </summary>
    private UIButton m_Btn_InviteTeam;
    /// <summary>
    /// 加入好友按鈕
    /// </summary>
    private UIButton m_Btn_AddFriend;
    /// <summary>
    /// 發送訊息按鈕
    /// </summary>
    private UIButton m_Btn_SendMsg;
    /// <summary>
    /// PK玩家按鈕
    /// </summary>
    private UIButton m_Btn_PK;
    /// <summary>
    /// 邀請公會按鈕
    /// </summary>
    private UIButton m_Btn_InviteLegion;
    /// <summary>
    /// 顯示隊伍清單按鈕
    /// </summary>
    private UIButton m_Btn_Group;
    /// <summary>
    /// 關閉按鈕
    /// </summary>
    private UIButton m_Btn_Close;
    /// <summary>
    /// Optional button that reopens the player list; its visibility follows NeedShowBackToList.
    /// </summary>
    private UIButton m_Btn_BackToList;

    private UILabel m_Label_PlayerLv;
    private UILabel m_Label_PlayerName;
    private UISprite m_Background;

    /// <summary>
    /// 點擊的玩家
    /// </summary>
    private CBasePlayer m_ClickPlayer;

    /// <summary>
    /// Head atlas built by SetShowInfoHeadPic from the target's palette; this form destroys its
    /// GameObject in Disappear, and ShowPlayer destroys it before building a replacement.
    /// </summary>
    private UIAtlas m_CloneAtlas;

    /// <summary>
    /// 是否需要重新排列按鈕列表. 當要將新增隱藏的物件在重新排列使用.
    /// </summary>
    private bool m_bNeedRepos;

    /// <summary>是否要顯示「返回列表」按鈕</summary>
    public bool NeedShowBackToList = false;

    #endregion

    #region Framework

    public override string MyObjName
    {
        get { return "Form_ClickPlayer"; }
    }

    // Use this for initialization
    void Start()
    {
        // Turns off the base form's show-on-top-on-touch behaviour for this form.
        this.m_bShowOnTopOnTouch = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Repositions the button grid once per request, and only while the root object is active,
        // so hidden buttons leave no gap in the layout; the flag is cleared even when no grid was
        // found.
        if (m_oShow != null &&
            m_oShow.activeSelf == true &&
            m_bNeedRepos == true)
        {
            if (m_Grid_BtnList != null)
            {
                m_Grid_BtnList.Reposition();
            }
            m_bNeedRepos = false;
        }
    }

    /// <summary>
    /// Needs the root object m_oShow; without it nothing is looked up and every widget field stays
    /// null.
    /// </summary>
    public override void OnCreateDo()
    {
        if (m_oShow == null)
        {
            return;
        }

        m_MainPanel = m_oShow.GetComponent<UIPanel>();
        if (m_MainPanel != null)
        {
            m_MainPanel.depth = C_PanelDepth;
        }

        // 關閉按鈕
        Transform oTran = m_oShow.transform.FindChild("Btn_Close");
        if (oTran != null)
        {
            m_Btn_Close = oTran.gameObject.GetComponent<UIButton>();
            if (m_Btn_Close != null)
            {
                // EventDelegate binds the click by method name, so renaming Disappear or any
                // handler below breaks the wiring without a compile error.
                EventDelegate.Add(m_Btn_Close.onClick, new EventDelegate(this, "Disappear"));
            }
        }

        oTran = m_oShow.transform.FindChild("Btn_backtolist");
        if (oTran != null)
        {
            m_Btn_BackToList = oTran.gameObject.GetComponent<UIButton>();
            if (m_Btn_BackToList != null)
            {
                EventDelegate.Add(m_Btn_BackToList.onClick, new EventDelegate(this, "BackToList"));
                // Initial visibility uses the flag as it stands at creation; OnShowStateChange
                // sets it again on each showing.
                g_Func.SetGOActive(m_Btn_BackToList, NeedShowBackToList);
            }
        }

        // 按鈕列表Grid
        oTran = m_oShow.transform.FindChild("Grid_BtnList");
        if (oTran != null)
        {
            m_Grid_BtnList = oTran.gameObject.GetComponent<UIGrid>();
            // Buttons under the grid are found by child name; a missing child leaves its field
            // null and its click unwired.
            if (m_Grid_BtnList != null)
            {
                // 加入隊伍按鈕
                oTran = m_Grid_BtnList.transform.FindChild("Btn_AddTeam");
                if (oTran != null)
                {
                    m_Btn_AddTeam = oTran.gameObject.GetComponent<UIButton>();
                    if (m_Btn_AddTeam != null)
                    {
                        EventDelegate.Add(m_Btn_AddTeam.onClick, new EventDelegate(this, "AddTeam"));
                    }
                }

                // 邀請隊伍按鈕
                oTran = m_Grid_BtnList.transform.FindChild("Btn_InviteTeam");
                if (oTran != null)
                {
                    m_Btn_InviteTeam = oTran.gameObject.GetComponent<UIButton>();
                    if (m_Btn_InviteTeam != null)
                    {
                        EventDelegate.Add(m_Btn_InviteTeam.onClick, new EventDelegate(this, "InviteTeam"));
                    }
                }

                // 加入好友按鈕
                oTran = m_Grid_BtnList.transform.FindChild("Btn_AddFriend");
                if (oTran != null)
                {
                    m_Btn_AddFriend = oTran.gameObject.GetComponent<UIButton>();
                    if (m_Btn_AddFriend != null)
                    {
                        EventDelegate.Add(m_Btn_AddFriend.onClick, new EventDelegate(this, "AddFriend"));
                    }
                }

                // 發送訊息按鈕
                oTran = m_Grid_BtnList.transform.FindChild("Btn_SendMsg");
                if (oTran != null)
                {
                    m_Btn_SendMsg = oTran.gameObject.GetComponent<UIButton>();
                    if (m_Btn_SendMsg != null)
                    {
                        EventDelegate.Add(m_Btn_SendMsg.onClick, new EventDelegate(this, "SendMsg"));
                    }
                }

                // PK玩家按鈕
                oTran = m_Grid_BtnList.transform.FindChild("Btn_PlayerKilling");
                if (oTran != null)
                {
                    m_Btn_PK = oTran.gameObject.GetComponent<UIButton>();
                    if (m_Btn_PK != null)
                    {
                        EventDelegate.Add(m_Btn_PK.onClick, new EventDelegate(this, "PKPlayer"));
                    }
                }

                // 邀請公會按鈕
                oTran = m_Grid_BtnList.transform.FindChild("Btn_invitegroup");
                if (oTran != null)
                {
                    m_Btn_InviteLegion = oTran.gameObject.GetComponent<UIButton>();
                    if (m_Btn_InviteLegion != null)
                    {
                        EventDelegate.Add(m_Btn_InviteLegion.onClick, new EventDelegate(this, "InviteLegion"));
                    }
                }
                // 顯示 隊伍 按鈕
                oTran = m_Grid_BtnList.transform.FindChild("Btn_Team");
                if (oTran != null)
                {
                    m_Btn_Group = oTran.gameObject.GetComponent<UIButton>();
                    if (m_Btn_Group != null)
                    {
                        EventDelegate.Add(m_Btn_Group.onClick, new EventDelegate(this, "OpenGroupForm"));
                    }
                }
                // Children of the grid may change visibility, so Update repositions them once the
                // form is shown.
                m_bNeedRepos = true;
            }
        }

        // 玩家頭像 Icon
        oTran = m_oShow.transform.FindChild("Icon_PlayerHead");
        if (oTran != null)
        {
            m_Icon_PlayerPic = oTran.gameObject.GetComponent<UISprite>();
            // The target is only set here if ShowPlayer ran before this lookup; only then are
            // head, level and name filled during creation.
            if (m_Icon_PlayerPic != null &&
                m_ClickPlayer != null)
            {
                // 只有玩家的頭像才會有配件，所以配件的頭像判斷時只要判斷存不存在即可．
                // 玩家頭像 Icon
                byte iSex = m_ClickPlayer.Sex;
                // When BodyOffId is positive the head uses OldSex and, below, OldPallet instead of
                // the current Sex and PlayerPallet.
                if (m_ClickPlayer.BodyOffId > 0)
                {
                    iSex = m_ClickPlayer.OldSex;
                }

                UIAtlas atlas = CRoleAction.GetHeadPic(iSex, m_ClickPlayer.HeadStyle);
                // Atlas and palette are applied only when the atlas differs from the one already
                // on the sprite, so the same head style shown again keeps its current look.
                if (m_Icon_PlayerPic.atlas != atlas)
                {
                    m_Icon_PlayerPic.atlas = atlas;
                    m_Icon_PlayerPic.spriteName = "01-1";

                    // 只有玩家的頭像才會有配件
                    rPallet rp;
                    if (m_ClickPlayer.BodyOffId > 0)
                    {
                        rp = m_ClickPlayer.OldPallet;
                    }
                    else
                    {
                        rp = m_ClickPlayer.PlayerPallet;
                    }
                    m_CloneAtlas = gGameRuleFunc.SetShowInfoHeadPic(m_Icon_PlayerPic, rp, true);
                }
            }
        }

        // 等級值
        oTran = m_oShow.transform.FindChild("Label_PlayerLv");
        if (oTran != null)
        {
            m_Label_PlayerLv = oTran.gameObject.GetComponent<UILabel>();
            if (m_Label_PlayerLv != null &&
                m_ClickPlayer != null)
            {
                // Format D prints the level as a plain integer, e.g. level 35 shows "Lv 35".
                m_Label_PlayerLv.text = string.Format("Lv {0:D}", m_ClickPlayer.Lv);
            }
        }

        // 玩家名稱
        oTran = m_oShow.transform.FindChild("Label_PlayerName");
        if (oTran != null)
        {
            m_Label_PlayerName = oTran.gameObject.GetComponent<UILabel>();
            if (m_Label_PlayerName != null &&
                m_ClickPlayer != null)
            {
                m_Label_PlayerName.text = m_ClickPlayer.Name;
            }
        }

        // 背景
        oTran = m_oShow.transform.FindChild("Background");
        if (oTran != null)
        {
            m_Background = oTran.gameObject.GetComponent<UISprite>();
        }

        // Fixed local position of the form on screen.
        m_oShow.transform.localPosition = new Vector3(298, 95f, 0f);
    }

    /// <summary>
    /// Only the becoming-visible case is handled; hiding changes nothing here.
    /// </summary>
    public override void OnShowStateChange()
    {
        if (this.Visible == true)
        {
            // 基本是根據玩家的關係來決定按鈕是否釋出的
            int iShowBtnCount = 1; // 1是返回按鈕，有無論如何一定要顯示

            // Visibility rules need both the local player and the target; without either, those
            // buttons keep whatever state they had.
            if (WL.InGamePlayer != null && m_ClickPlayer != null)
            {
                // 加入隊伍按鈕
                if (m_Btn_AddTeam != null)
                {
                    // Shown only when the local player's raw team status is 0 and the target's is
                    // 0 or Leader, e.g. a teamless player clicking a team leader sees it.
                    g_Func.SetGOActive(m_Btn_AddTeam,
                        (byte)WL.InGamePlayer.TeamStatus == 0 &&
                        ((byte)m_ClickPlayer.TeamStatus == 0 ||
                        m_ClickPlayer.TeamStatus == E_TeamStatus.Leader));
                }

                // 邀請隊伍按鈕
                if (m_Btn_InviteTeam != null)
                {
                    // Shown only when the local player leads a team and the target's status is
                    // None.
                    g_Func.SetGOActive(m_Btn_InviteTeam,
                        WL.InGamePlayer.TeamStatus == E_TeamStatus.Leader &&
                        m_ClickPlayer.TeamStatus == E_TeamStatus.None);
                }

                // 加入好友按鈕
                if (m_Btn_AddFriend != null)
                {
                    g_Func.SetGOActive(m_Btn_AddFriend, WL.GameManager.FriendManager.IsFriend(m_ClickPlayer.ID) == false);
                }

                // 邀請公會按鈕
                if (m_Btn_InviteLegion != null)
                {
                    // Depends only on the target having OrgSerial 0; whether the local player may
                    // invite is checked later in InviteLegion.
                    g_Func.SetGOActive(m_Btn_InviteLegion, m_ClickPlayer.OrgSerial == 0);
                }

                // 顯示 隊伍 按鈕
                if (m_Btn_Group != null)
                {
                    // Shown only when both players have the same positive leader ID, that is, they
                    // are in one team.
                    g_Func.SetGOActive(m_Btn_Group, m_ClickPlayer.Team.LeaderID > 0 && m_ClickPlayer.Team.LeaderID == WL.InGamePlayer.Team.LeaderID);
                }
            }

            // 調整背景的高度
            if (m_Background != null)
            {
                // These counts read activeSelf after the SetGOActive calls above, so the height
                // matches the buttons just chosen; the send-message button is not counted.
                if (m_Btn_AddTeam.gameObject.activeSelf == true) { iShowBtnCount++; }
                if (m_Btn_InviteTeam.gameObject.activeSelf == true) { iShowBtnCount++; }
                if (m_Btn_AddFriend.gameObject.activeSelf == true) { iShowBtnCount++; }
                if (m_Btn_PK != null && m_Btn_PK.gameObject.activeSelf == true) { iShowBtnCount++; }
                if (m_Btn_InviteLegion != null && m_Btn_InviteLegion.gameObject.activeSelf == true) { iShowBtnCount++; }
                if (m_Btn_Group != null && m_Btn_Group.gameObject.activeSelf == true) { iShowBtnCount++; }

                // Example: back slot plus AddTeam and AddFriend active gives a count of 3 and a
                // height of 190 + 50 * 2 = 290.
                m_Background.height = C_BaseBGHeight + (C_OneBtnHeight * (iShowBtnCount - 1));
            }

            // 首先隱藏要返回的按趁
            if (m_Btn_BackToList != null)
            {
                // The flag is consumed and reset here, so a caller must set it again before each
                // showing that should offer the back button.
                g_Func.SetGOActive(m_Btn_BackToList, NeedShowBackToList);
                this.NeedShowBackToList = false;
            }

            // Update will reposition the grid so that buttons just hidden leave no gaps.
            m_bNeedRepos = true;

        }
    }

    public override void Appear()
    {
        base.Appear();
    }

    /// <summary>
    /// Returns early when there is no root object or it is already inactive, so calling this on a
    /// hidden form does nothing.
    /// </summary>
    public override void Disappear()
    {
        // 過濾不需要的Object
        if (m_oShow == null)
        {
            return;
        }

        if (m_oShow.activeSelf == false)
        {
            return;
        }

        // 清掉點玩家資訊
        m_ClickPlayer = null;
        // Clearing the target makes handlers that check m_ClickPlayer do nothing until ShowPlayer
        // sets a new one.
        if (m_CloneAtlas != null)
        {
            g_Func.DestroyAndGC(m_CloneAtlas.gameObject);
        }

        base.Disappear();
    }

    #endregion

    #region Function
    /// <summary>
    /// Ignores a null target, a missing local player, and the local player clicking themself;
    /// otherwise stores the target, refreshes the widgets OnCreateDo found, and shows the form.
    /// </summary>
    public void ShowPlayer(CBasePlayer clickPlayer)
    {
        if (WL.InGamePlayer == null) { return; }
        if (clickPlayer == null) { return; }
        if (clickPlayer.ID == WL.InGamePlayer.ID) { return; }

        m_ClickPlayer = clickPlayer;

        // 只有玩家的頭像才會有配件，所以配件的頭像判斷時只要判斷存不存在即可．
        // 玩家頭像 Icon
        if (m_Icon_PlayerPic != null)
        {
            byte Sex = m_ClickPlayer.Sex;
            if (m_ClickPlayer.BodyOffId > 0)
            {
                Sex = m_ClickPlayer.OldSex;
            }

            UIAtlas atlas = CRoleAction.GetHeadPic(Sex, m_ClickPlayer.HeadStyle);
            if (m_Icon_PlayerPic.atlas != atlas)
            {
                m_Icon_PlayerPic.atlas = atlas;
                m_Icon_PlayerPic.spriteName = "01-1";

                // The previous clone is destroyed only when a new atlas is about to replace it.
                if (m_CloneAtlas != null)
                {
                    g_Func.DestroyAndGC(m_CloneAtlas.gameObject);
                }

                // 只有玩家的頭像才會有配件
                rPallet rp;
                if (m_ClickPlayer.BodyOffId > 0)
                {
                    rp = m_ClickPlayer.OldPallet;
                }
                else
                {
                    rp = m_ClickPlayer.PlayerPallet;
                }
                m_CloneAtlas = gGameRuleFunc.SetShowInfoHeadPic(m_Icon_PlayerPic, rp, true);
            }
        }

        // 等級值
        if (m_Label_PlayerLv != null)
        {
            m_Label_PlayerLv.text = string.Format("Lv {0:D}", m_ClickPlayer.Lv);
        }

        // 玩家名稱
        if (m_Label_PlayerName != null)
        {
            m_Label_PlayerName.text = m_ClickPlayer.Name;
        }

        Appear();
    }

    #endregion

    #region Button event

    /// <summary>
    /// When entry 10 of SwitchFlagAry equals 2, team forming is blocked here and in InviteTeam, and
    /// the form stays open after the short message.
    /// </summary>
    void AddTeam()
    {
        if (Game.Logic.Flags.Systems != null && Game.Logic.Flags.Systems.SwitchFlagAry[10] == 2)
        {
            // 組隊開關 關
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("組隊開關關閉，無法組隊", 1.5f);
            return;
        }

        if (m_ClickPlayer != null)
        {
            // The request goes through TeamManager; the form closes whether or not a target was
            // set.
            WL.GameManager.TeamManager.RequestAddTeam(m_ClickPlayer);
        }

        Disappear();
    }

    void InviteTeam()
    {
        if (Game.Logic.Flags.Systems != null && Game.Logic.Flags.Systems.SwitchFlagAry[10] == 2)
        {
            // 組隊開關 關
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("組隊開關關閉，無法組隊", 1.5f);
            return;
        }

        if (m_ClickPlayer != null)
        {
            WL.GameManager.TeamManager.InviteAddTeam(m_ClickPlayer);
        }

        Disappear();
    }

    void AddFriend()
    {
        if (m_ClickPlayer != null)
        {
            // The friend request is sent directly over FConnect with the target ID packed by
            // IntToChar, not through FriendManager.
            WL.GameManager.FConnect.SedMessage((byte)14, (byte)2, CBaseConnect.IntToChar(m_ClickPlayer.ID));
        }

        Disappear();
    }

    void SendMsg()
    {
        if (m_ClickPlayer != null)
        {
            // Opens the chat form, selects tab 2 and adds a private-chat entry for the target's
            // name.
            CUI_ChatMsgForm.instance.SwitchActive(true);
            CUI_ChatMsgForm.instance.TabKind = 2; 
            CUI_ChatMsgForm.instance.OnAddPrivateBtn(m_ClickPlayer.Name,true);

            Disappear();
        }

        Disappear();
    }

    /// <summary>
    /// Checks run in order: bit 1 of the scene's limit type, the local player fishing, bathing or
    /// auto-gathering, the target bathing or spectating, then entry 1 of SwitchFlagAry equal to 2.
    /// Each refusal shows a message and returns without closing the form; only a sent request or a
    /// null target reaches Disappear.
    /// </summary>
    void PKPlayer()
    {
        if (m_ClickPlayer != null)
        {
            // 該場景為禁止PK
            if (CSceneDataManager.Instance != null &&
                (CSceneDataManager.Instance.FindLimitType(WL.InGamePlayer.SceneNum) & 1) != 0)
            {
                WL.GameManager.FlyMsgManager.AddMsg("此場景不能PK");
                return;
            }

            if (WL.InGamePlayer.isDoFishing == true)
            {
                WL.GameManager.FlyMsgManager.AddMsg("正在釣魚中，取消動作");
                return;
            }

            if (WL.InGamePlayer.isDoBathinHome == true)
            {
                WL.GameManager.FlyMsgManager.AddMsg("洗澡中，取消動作");
                return;
            }
            if (WL.InGamePlayer.isAutoGather)
            {
                WL.GameManager.FlyMsgManager.AddMsg("自動採集中，取消動作");
                return;
            }

            if (m_ClickPlayer.isDoBathinHome == true)
            {
                WL.GameManager.FlyMsgManager.AddMsg("對方洗澡中，取消動作");
                return;
            }

            if (m_ClickPlayer.War_Style == E_WarType.War_Guest)
            {
                WL.GameManager.FlyMsgManager.AddMsg("對方在觀戰中,無法PK");
                return;
            }
            if (Game.Logic.Flags.Systems != null && Game.Logic.Flags.Systems.SwitchFlagAry[1] == 2)
            {
                // PK 開關 關
                WL.GameManager.FlyMsgManager.AddMsg("PK 開關關閉無法 PK 玩家");
                return;
            }

            // pk的目標
            int pkTarget = 0;

            // 檢查是不是隊員,如果是隊員要pk其隊長
            if (m_ClickPlayer.TeamStatus == E_TeamStatus.Member)
            {
                // A team member is never targeted directly: the challenge goes to their leader,
                // e.g. a member led by player 500 gives pkTarget 500; if that leader is the local
                // player, the PK is refused.
                if (m_ClickPlayer.Team.LeaderID == WL.InGamePlayer.ID)
                {
                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("不能pk自己的隊員", 1.0f);
                    return;
                }

                // 是隊員,要pk隊長
                pkTarget = m_ClickPlayer.Team.LeaderID;
            }
            else
            {
                pkTarget = m_ClickPlayer.ID;
            }

            // Payload is the char 0x02, then the target ID packed by IntToChar, then a zero word
            // from WordToChar, in that order.
            WL.GameManager.FConnect.SedMessage((byte)11, (byte)2, '\x02' + CBaseConnect.IntToChar(pkTarget) + CBaseConnect.WordToChar(0));
        }

        Disappear();
    }

    /// <summary>
    /// Refusals show a short message and leave the form open; a null target also returns without
    /// closing it.
    /// </summary>
    void InviteLegion()
    {
        if (m_ClickPlayer == null) { return; }

        if (gGameRuleFunc.IsQGameScene(m_ClickPlayer.SceneNum) == true)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("本場景無法邀請加入組織", 1.2f);
            return;
        }

        if (WL.InGamePlayer.OrgSerial == 0)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg(
                "目前尚未加入組織",
                1.0f);
            return;
        }

        TTH_authority auth = WL.GameManager.OrganManager.GetMemberAuthority(WL.InGamePlayer.ID);
        // A player whose GeneralID equals their own ID passes this check regardless of authority;
        // any other member needs InviteJoin.
        if (WL.InGamePlayer.GeneralID != WL.InGamePlayer.ID && auth.InviteJoin == false)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("權限不足", 1.2f);
            return;
        }

        WL.GameManager.FConnect.SedMessage(
            (byte)39,
            (byte)2,
            CBaseConnect.IntToChar(m_ClickPlayer.ID));

        Disappear();
    }

    /// <summary>
    /// Reopens the player list when it exists, then closes this form.
    /// </summary>
    void BackToList()
    {
        if (Game.Logic.UIHandle.UI_PlayerListForm != null)
        {
            Game.Logic.UIHandle.UI_PlayerListForm.TriggerAppear();
        }
        Disappear();
    }

    /// <summary>開啟 Group Form</summary>
    void OpenGroupForm()
    {
        // Opens the group form when it exists; this form closes either way.
        if (Game.Logic.UIHandle.UI_GroupForm != null)
        {
            Game.Logic.UIHandle.UI_GroupForm.Appear();
        }
        Disappear();
    }

    #endregion

}
