/*
 * Builds the in-game system settings form: it finds child widgets of m_oShow by name, hooks their
 * clicks to handlers, and mirrors switch flags from Logic.Flags.Systems and volumes from the audio
 * manager into sprites and fill bars. OnCreateDo runs once to wire everything, build the
 * server-choice grid and fill the account, version and server labels. OnShowStateChange repaints
 * every flag and bar each time the form becomes visible. The handlers that toggle a flag flip it
 * on the logic side first and then repaint from it, so the UI never holds its own copy of a flag.
 * Returning to a reborn point and changing server both go through a confirmation dialog, and
 * DBidx, SelectGSidx and BackChoose carry the choice from the click to the final call.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Utility;
using Data = Game.Data;
using Logic = Game.Logic;
using Utility = Game.Utility;

/// <summary>
/// 系统介面.
/// 
/// 功能:
/// 遊戲PK 開關/
/// 參戰加入 開關/
/// 隊伍 (App方面) 開關/
/// 返回重生點/
/// (後台一班連結)/
/// 遊戲會員代碼/
/// 頻道/
/// 聲音 (分音樂和音效)/
/// (人物訊息 App方面)/
/// (戰鬥攝影機 App方面)/
/// (好友 App方面)/
/// 離開/
/// 帳篷開關按鈕/
/// </summary>
public class CUI_SystemForm : CBaseForm
{
    // 按鈕 選項是開啟
    private const string C_OpenSpriteName = "Btn_On_1-0";
    // 按鈕 選項是關閉
    private const string C_CloseSpriteName = "Btn_Off_1-0";
    /// <summary>
    /// Sprite for the tent button when its flag is open. The closed flag uses the "small" sprite
    /// below. ChangeCampBtnPic puts one name into all three button states.
    /// </summary>
    private const string C_Btn_CampOpen = "Btn_On_4-01";
    private const string C_Btn_CampSmall = "Btn_Off_4-01";
    // 按鈕 PK狀態開啟 4顆
    private const string C_Btn_PKOpen = "Btn_On_5-02";
    // 按鈕 PK狀態關閉 3顆
    private const string C_Btn_PKClose = "Btn_Off_5-02";

    // 調整BGM/SEB聲音大小的Volume數值
    private const float C_ChangVolumAmount = 0.05f;

    // 遊戲PK狀態的開關的UI按鈕
    private UIButton m_Btn_PK;
    // 參戰狀態開關的UI按鈕
    private UIButton m_Btn_JoinFight;
    // 返回重生點
    private UIButton m_Btn_ReturnBorn;
    // 設定BGM的開關
    private UIButton m_Btn_BGM;
    // 設定BGM聲音大小的按鈕
    private UIButton m_Btn_AddBGMVol;
    /// <summary>
    /// Lowers the BGM volume by C_ChangVolumAmount. The sprite below is a fill bar whose fillAmount
    /// mirrors the audio manager's BGM volume.
    /// </summary>
    private UIButton m_Btn_DecBGMVol;
    private UISprite m_Bar_BGMVol;
    // 設定SEB的開關
    private UIButton m_Btn_SEB;
    // 設定SEB聲音大小的按鈕
    private UIButton m_Btn_AddSEBVol;
    /// <summary>
    /// Lowers the sound effect volume by C_ChangVolumAmount. The sprite below is a fill bar for the
    /// sound effect volume.
    /// </summary>
    private UIButton m_Btn_DecSEBVol;
    private UISprite m_Bar_SEBVol;
    // 遊戲會員代碼
    private UIButton m_Btn_Logout;
    /// <summary>
    /// Shows the player's account name. It is filled once in OnCreateDo and is not refreshed when
    /// the form is shown.
    /// </summary>
    private UILabel m_Label_Account;
    // 隊伍開關按鈕
    private UIButton m_Btn_Group;
    // 帳篷開關按鈕
    private UIButton m_Btn_tent;
    // 底下功能尚未開放的按鈕
    private UIButton m_Btn_ChangeGS;
    /// <summary>
    /// Server-change panel whose active state OpenChangeServer flips. The fields below are further
    /// buttons, several of which only show the not-yet-open message.
    /// </summary>
    private GameObject m_Form_ChangeGS;
    private UIButton m_Btn_CloseChangeGS;
    private UIButton m_Btn_Channel;
    private UIButton m_Btn_RoleInfo;
    private UIButton m_Btn_FightCamera;
    private UIButton m_Btn_BlackList;
    private UIButton m_Btn_Close;
    private UIButton m_Btn_X;

    /// <summary>
    /// Index into CurrentDBInfoList of the entry whose DBNo equals ServerID / 100. OnCreateDo sets
    /// it, and the server label, SelectGSBtnFunc and StartChangeGS read it. It stays 0 if no entry
    /// matches.
    /// </summary>
    private int DBidx;
    /// <summary>
    /// Server slot chosen in the grid, parsed from the clicked button's name. StartChangeGS reads
    /// it after confirmation.
    /// </summary>
    private int SelectGSidx;

    /// <summary>
    /// Reborn choice sent to the server: 1, 2 or 3 for dialog choices 0, 1 or 2. It starts at 1, so
    /// the first entry is the default.
    /// </summary>
    private byte BackChoose = 1;

    public CUI_SystemForm()
    { }

    /// <summary>
    /// Name of the form object this form class is bound to.
    /// </summary>
    public override string MyObjName
    {
        get { return "Form_System"; }
    }

    // ---------------------------------------------------------
    // -----------------------unity函式-------------------------
    // ---------------------------------------------------------
    // 開始
    void Start()
    {
    }

    // 更新
    void Update()
    {

    }

    // ---------------------------------------------------------
    // -----------------------CBaseForm函式---------------------
    // ---------------------------------------------------------
    // 第一次新建時做一次
    public override void OnCreateDo()
    {
        // With no shown object nothing is looked up, so every widget field stays null. The sprite
        // and bar helpers null-check their targets, so later refreshes do nothing.
        if (!m_oShow)
        {
            return;
        }

        // PK按鈕狀態的開關
        Transform tran_child = m_oShow.transform.FindChild("Btn_PK");
        if (tran_child != null)
        {
            this.m_Btn_PK = tran_child.gameObject.GetComponent<UIButton>();
            if (this.m_Btn_PK != null)
            {
                this.m_Btn_PK.onClick.Add(new EventDelegate(this, "OnClickPK"));
                // The PK button uses a single sprite for all states through ChangePKBtnPic, not
                // the on/off triple used by the other toggles.
                this.ChangePKBtnPic(m_Btn_PK, (int)ESwitchFlag.Flag_PK);
            }
        }

        // 參戰按鈕狀態的開關
        tran_child = m_oShow.transform.FindChild("Btn_JoinFight");
        if (tran_child != null)
        {
            this.m_Btn_JoinFight = tran_child.gameObject.GetComponent<UIButton>();
            if (this.m_Btn_JoinFight != null)
            {
                this.m_Btn_JoinFight.onClick.Add(new EventDelegate(this, "OnClickJoinFight"));
                this.RefreshBtnWithFlag(this.m_Btn_JoinFight, (int)ESwitchFlag.Flag_JoinFight);
            }
        }

        // 返回重生點
        tran_child = m_oShow.transform.FindChild("Btn_Return");
        if (tran_child != null)
        {
            this.m_Btn_ReturnBorn = tran_child.gameObject.GetComponent<UIButton>();
            if (this.m_Btn_ReturnBorn != null)
            {
                this.m_Btn_ReturnBorn.onClick.Add(new EventDelegate(this, "OnClickReturn"));
            }
        }

        // 切換伺服器
        g_Func.UIBtnAddClickMethod(m_oShow, "Btn_ChangeServer", this, "OpenChangeServer", true);

        tran_child = m_oShow.transform.FindChild("ChangeServer");

        if (tran_child != null)
        {
            m_Form_ChangeGS = tran_child.gameObject;

            g_Func.UIBtnAddClickMethod(m_Form_ChangeGS, "Btn_X", this, "OpenChangeServer", true);

            // Child "0" of the grid is the template row. Further rows are cloned from it.
            GameObject go_Grid     = m_Form_ChangeGS.transform.Find("Scroll View/Grid").gameObject;
            GameObject go_GridOne   = m_Form_ChangeGS.transform.Find("Scroll View/Grid/0").gameObject;

            UIButton one;
            UILabel laServer;

            // ServerID holds the database number in its hundreds and a 1-based slot in its last
            // two digits. For example, ServerID 305 matches the entry with DBNo 3, and its slot 5
            // is grid row j == 4.
            for (int i = 0; i < Game.Data.DataMgrs.SerIPData.CurrentDBInfoList.Count; i++)
            {
                if (Data.DataMgrs.SerIPData.CurrentDBInfoList[i].DBNo != WL.GameManager.ServerID / 100)
                    continue;

                // If several entries share the DBNo, the last match wins.
                DBidx = i;

                for (int j = 0; j < Data.DataMgrs.SerIPData.CurrentDBInfoList[i].GSIpList.Count; j++)
                {
                    // Rows after the first are clones of the template named with their index, so
                    // the name passed to CreateBtnClick and later parsed by SelectGSBtnFunc is the
                    // row's slot number.
                    if (j > 0)
                    {
                        one = CDupFunc.CloneGameObject<UIButton>(go_GridOne, new Vector3());
                        one.name = j.ToString();
                    }
                    one = g_Func.CreateBtnClick(go_Grid, j.ToString(), j.ToString(), this, "SelectGSBtnFunc");
                    // Each row's text label is found under the child name "Lable_Server", spelled
                    // exactly as written here.
                    tran_child = one.transform.Find("Lable_Server");
                    laServer   = tran_child.GetComponent<UILabel>();

                    //目前的栏位
                    if (j == WL.GameManager.ServerID % 100 - 1)
                    {
                        one.isEnabled = false;
                        laServer.text = "目前 " + Data.DataMgrs.SerIPData.CurrentDBInfoList[i].DBName + "-" + Data.DataMgrs.SerIPData.CurrentDBInfoList[i].GSIpList[j].Name;
                    }
                    else
                    {
                        one.isEnabled = true;
                        laServer.text = "" + Data.DataMgrs.SerIPData.CurrentDBInfoList[i].DBName + "-" + Data.DataMgrs.SerIPData.CurrentDBInfoList[i].GSIpList[j].Name;
                    }
                }
            }
        }

        // 取得玩家的ID Label
        tran_child = m_oShow.transform.FindChild("Label_Account");
        if (tran_child != null)
        {
            // The label is filled only if the in-game player already exists when the form is
            // created.
            this.m_Label_Account = tran_child.gameObject.GetComponent<UILabel>();
            if (this.m_Label_Account != null
                && WL.InGamePlayer != null)
            {
                this.m_Label_Account.text
                    = WL.InGamePlayer.Account;
            }
        }

        // Logout goes straight to the static CGame.DoAskLogout callback, with no form method in
        // between.
        m_Btn_Logout = g_Func.GetChildComponent<UIButton>(m_oShow, "Btn_LogOut");

        if (m_Btn_Logout)
        {
            m_Btn_Logout.onClick.Add(new EventDelegate(new EventDelegate.Callback(CGame.DoAskLogout)));
        }

        // 音乐开关
        tran_child = m_oShow.transform.FindChild("Btn_BGM");
        if (tran_child != null)
        {
            this.m_Btn_BGM = tran_child.gameObject.GetComponent<UIButton>();
            if (this.m_Btn_BGM != null)
            {
                this.m_Btn_BGM.onClick.Add(new EventDelegate(this, "OnClickBGM"));
            }
        }

        // 调整BGM声音大小(加)的活动按钮
        tran_child = m_oShow.transform.FindChild("Btn_AddBGM");
        if (tran_child != null)
        {
            this.m_Btn_AddBGMVol = tran_child.gameObject.GetComponent<UIButton>();
            if (this.m_Btn_AddBGMVol != null)
            {
                this.m_Btn_AddBGMVol.onClick.Add(new EventDelegate(this, "OnClickAddBGMVol"));
            }
        }

        // 调整BGM声音大小(减)的活动按钮
        tran_child = m_oShow.transform.FindChild("Btn_DecBGM");
        if (tran_child != null)
        {
            this.m_Btn_DecBGMVol = tran_child.gameObject.GetComponent<UIButton>();
            if (this.m_Btn_DecBGMVol != null)
            {
                this.m_Btn_DecBGMVol.onClick.Add(new EventDelegate(this, "OnClickDecBGMVol"));
            }
        }

        // 显示BGM声音音量的图框
        tran_child = m_oShow.transform.FindChild("Bar_BGMVol");
        if (tran_child != null)
        {
            this.m_Bar_BGMVol = tran_child.gameObject.GetComponent<UISprite>();
        }

        // 音效开关
        tran_child = m_oShow.transform.FindChild("Btn_SEB");
        if (tran_child != null)
        {
            this.m_Btn_SEB = tran_child.gameObject.GetComponent<UIButton>();
            if (this.m_Btn_SEB != null)
            {
                this.m_Btn_SEB.onClick.Add(new EventDelegate(this, "OnClickSEB"));
            }
        }

        // 调整SEB声音大小(加)的活动按钮
        tran_child = m_oShow.transform.FindChild("Btn_AddSEB");
        if (tran_child != null)
        {
            this.m_Btn_AddSEBVol = tran_child.gameObject.GetComponent<UIButton>();
            if (this.m_Btn_AddSEBVol != null)
            {
                this.m_Btn_AddSEBVol.onClick.Add(new EventDelegate(this, "OnClickAddSEBVol"));
            }
        }
        // 调整SEB声音大小(减)的活动按钮
        tran_child = m_oShow.transform.FindChild("Btn_DecSEB");
        if (tran_child != null)
        {
            this.m_Btn_DecSEBVol = tran_child.gameObject.GetComponent<UIButton>();
            if (this.m_Btn_DecSEBVol != null)
            {
                this.m_Btn_DecSEBVol.onClick.Add(new EventDelegate(this, "OnClickDecSEBVol"));
            }
        }

        // 显示SEB声音音量的图框
        tran_child = m_oShow.transform.FindChild("Bar_SEBVol");
        if (tran_child != null)
        {
            this.m_Bar_SEBVol = tran_child.gameObject.GetComponent<UISprite>();
        }

        // 离开系统选项按钮
        tran_child = m_oShow.transform.FindChild("Btn_Close");
        if (tran_child != null)
        {
            this.m_Btn_Close = tran_child.gameObject.GetComponent<UIButton>();
            if (this.m_Btn_Close != null)
            {
                // Close and the X button both hide the form through Disappear.
                this.m_Btn_Close.onClick.Add(new EventDelegate(this, "Disappear"));
            }
        }

        // “X” 离开系统选项按钮
        tran_child = m_oShow.transform.FindChild("Btn_X");
        if (tran_child != null)
        {
            this.m_Btn_X = tran_child.gameObject.GetComponent<UIButton>();
            if (this.m_Btn_X != null)
            {
                this.m_Btn_X.onClick.Add(new EventDelegate(this, "Disappear"));
            }
        }

        // 频道按钮
        tran_child = m_oShow.transform.FindChild("Btn_Channel");
        if (tran_child != null)
        {
            this.m_Btn_Channel = tran_child.gameObject.GetComponent<UIButton>();
            if (this.m_Btn_Channel != null)
            {
                // Channel, role info, fight camera and friend list buttons all route to
                // UnReleased, which only shows a short message.
                this.m_Btn_Channel.onClick.Add(new EventDelegate(this, "UnReleased"));
            }
        }

        // 人物讯息
        tran_child = m_oShow.transform.FindChild("Btn_RoleInfo");
        if (tran_child != null)
        {
            this.m_Btn_RoleInfo = tran_child.gameObject.GetComponent<UIButton>();
            if (this.m_Btn_RoleInfo != null)
            {
                this.m_Btn_RoleInfo.onClick.Add(new EventDelegate(this, "UnReleased"));
            }
        }

        // 战斗摄影机
        tran_child = m_oShow.transform.FindChild("Btn_FightCamera");
        if (tran_child != null)
        {
            this.m_Btn_FightCamera = tran_child.gameObject.GetComponent<UIButton>();
            if (this.m_Btn_FightCamera != null)
            {
                this.m_Btn_FightCamera.onClick.Add(new EventDelegate(this, "UnReleased"));
            }
        }

        // 队伍开关
        tran_child = m_oShow.transform.FindChild("Btn_Group");
        if (tran_child != null)
        {
            this.m_Btn_Group = tran_child.gameObject.GetComponent<UIButton>();
            if (this.m_Btn_Group != null)
            {
                this.m_Btn_Group.onClick.Add(new EventDelegate(this, "OnClickJoinGroup"));
            }
        }

        // 好友名单
        tran_child = m_oShow.transform.FindChild("Btn_BlackList");
        if (tran_child != null)
        {
            this.m_Btn_BlackList = tran_child.gameObject.GetComponent<UIButton>();
            if (this.m_Btn_BlackList != null)
            {
                this.m_Btn_BlackList.onClick.Add(new EventDelegate(this, "UnReleased"));
            }
        }

        // 离开游戏
        tran_child = m_oShow.transform.FindChild("Btn_Exit");
        if (tran_child != null)
        {
            // The exit button is not kept in a field. Its click is bound directly to
            // CGame.DoAskQuit.
            UIButton btn = tran_child.GetComponent<UIButton>();
            if (btn)
            {
                btn.onClick.Add(new EventDelegate(new EventDelegate.Callback(CGame.DoAskQuit)));
            }
        }

        // 帐篷开关
        tran_child = m_oShow.transform.FindChild("Btn_tent");
        if (tran_child != null)
        {
            this.m_Btn_tent = tran_child.gameObject.GetComponent<UIButton>();
            if (this.m_Btn_tent)
            {
                // The tent toggle goes through DoChangeCampActiveStatus, which also resizes the
                // camp after flipping the flag.
                this.m_Btn_tent.onClick.Add(new EventDelegate(this, "DoChangeCampActiveStatus"));
            }
            
        }
		
        tran_child = m_oShow.transform.FindChild("Label_Ver");
        if (tran_child != null)
        {
            // The text uses NGUI [RRGGBB] colour tags: the caption in one colour, the number in
            // black.
            tran_child.GetComponent<UILabel>().text = ("[4D6395]目前版本[000000]   v" + 1017
                + "." + 1);
        }

        tran_child = m_oShow.transform.FindChild("Label_Server");
        if (tran_child != null)
        {
            // Uses the same DBidx and ServerID % 100 - 1 rule as the grid. For example, ServerID
            // 305 shows entry DBidx with GSIpList[4].
            tran_child.GetComponent<UILabel>().text = "[4D6395]目前分流[000000]   " + Data.DataMgrs.SerIPData.CurrentDBInfoList[DBidx].DBName + "-" + Data.DataMgrs.SerIPData.CurrentDBInfoList[DBidx].GSIpList[WL.GameManager.ServerID % 100 - 1].Name;
        }
    }
    // 開關時判斷,做一次
    public override void OnShowStateChange()
    {
        // 開啟時
        if (this.Visible)
        {
            // logic端初始值傳到UI端
            this.RefreshBtnWithFlag(this.m_Btn_SEB,
                (int)ESwitchFlag.Flag_SEB);
            // Runs on every show so the sprites match the flag array even if flags changed while
            // the form was hidden. Sound effects, BGM, team and join-fight use the on/off triple
            // sprites; PK and tent use single sprites.
            this.RefreshBtnWithFlag(this.m_Btn_BGM,
                (int)ESwitchFlag.Flag_BGM);
            this.RefreshBtnWithFlag(this.m_Btn_Group,
                (int)ESwitchFlag.Flag_Group);
            this.ChangePKBtnPic(this.m_Btn_PK,
                (int)ESwitchFlag.Flag_PK);
            this.RefreshBtnWithFlag(this.m_Btn_JoinFight,
                    (int)ESwitchFlag.Flag_JoinFight);

            // Bars are re-read from the audio manager so they reflect the current volumes.
            this.RefreshBGMBar();
            this.RefreshSEBBar();
            this.ChangeCampBtnPic(this.m_Btn_tent,
                (int)ESwitchFlag.Flag_CampActiveStatus);
        }
    }

    // ---------------------------------------------------------
    // -----------------------Unit函式--------------------------
    // ---------------------------------------------------------
    // 改變按鈕貼圖為開時的貼圖
    private void ChangeBtnOnSprite(UIButton btn)
    {
        if (btn == null)
        {
            return;
        }

        // Sprite names are the base plus a state digit: 1 for normal, 2 for hover, 3 for pressed.
        // For example, the normal sprite is "Btn_On_1-01".
        btn.normalSprite = C_OpenSpriteName + "1";
        btn.hoverSprite = C_OpenSpriteName + "2";
        btn.pressedSprite = C_OpenSpriteName + "3";
    }

    // 改變按鈕貼圖為關時的貼圖
    private void ChangeBtnOffSprite(UIButton btn)
    {
        if (btn == null)
        {
            return;
        }

        // Same scheme as the on sprites, with the closed base name; for example, the pressed
        // sprite is "Btn_Off_1-03".
        btn.normalSprite = C_CloseSpriteName + "1";
        btn.hoverSprite = C_CloseSpriteName + "2";
        btn.pressedSprite = C_CloseSpriteName + "3";
    }

    // 當按 0.PK鈕 會執行的事件
    private void OnClickPK()
    {
        // The implicit bool test skips both the toggle and the repaint when the flag holder is
        // absent.
        if (!Logic.Flags.Systems)
        {
            return;
        }

        // 0.PK按鈕狀態變化
        Logic.Flags.Systems.SwitchPKFlag();

        // 4顆圖片通知UI
        this.ChangePKBtnPic(this.m_Btn_PK,
                (int)ESwitchFlag.Flag_PK);

    }

    // 當按1.參戰鈕 會執行的事件
    private void OnClickJoinFight()
    {
        if (!Logic.Flags.Systems)
        {
            return;
        }
        // Flip the logic flag first, then repaint from it, so the button always shows the stored
        // value.
        Logic.Flags.Systems.SwitchJoinFightFlag();
        this.RefreshBtnWithFlag(this.m_Btn_JoinFight,
            (int)ESwitchFlag.Flag_JoinFight);
    }

    // 加入队伍开关
    private void OnClickJoinGroup()
    {
        if (!Logic.Flags.Systems)
        {
            return;
        }

        // 加入队伍按钮状态变化
        Logic.Flags.Systems.SwitchTeamFlag();

        // Repaint from the flag that SwitchTeamFlag just changed.
        this.RefreshBtnWithFlag(this.m_Btn_Group,
        (int)ESwitchFlag.Flag_Group);

    }

    // 刷新按鈕顯示
    private void RefreshBtnWithFlag(UIButton btnUI, int flagIdx)
    {
        // Open shows the on sprites and Close shows the off sprites. Any other stored value leaves
        // the button's sprites unchanged.
        if (btnUI == null)
        {
            return;
        }

        if (Logic.Flags.Systems == null)
        {
            return;
        }

        // 刷新值
        if (Logic.Flags.Systems.SwitchFlagAry[flagIdx] == (byte)ESystemFlagStatus.Open)
        {
            this.ChangeBtnOnSprite(btnUI);
        }
        else if (Logic.Flags.Systems.SwitchFlagAry[flagIdx] == (byte)ESystemFlagStatus.Close)
        {
            this.ChangeBtnOffSprite(btnUI);
        }
    }

    // 返回 重生點
    private void OnClickReturn()
    {
        // Checks run in order, and the first one that fails shows its own short message and stops.
        // Only a player who passes all of them gets the reborn choice dialog.
        Cplayer player = WL.InGamePlayer;

        // 帳篷內不咯撜
        if (Game.Utility.Data.EveUtilityFuncs.IsFurSysSceneNum(player.SceneNum))
        {
            // Furniture-system scenes are rejected first. The two fixed scene numbers below each
            // get their own message.
            Logic.UIHandle.AC_shortMsgForm.showMsg("在帳篷中，無法回重生點", 1.5f);
            return;
        }

        if (player.SceneNum == 10009)
        {
            Logic.UIHandle.AC_shortMsgForm.showMsg("在外掛場中，無法回重生點", 1.5f); 
            return;
        }

        if (player.SceneNum == 10004)
        {
            Logic.UIHandle.AC_shortMsgForm.showMsg("在監牢中，無法回重生點", 1.5f); 
            return;
        }

        //正在擺攤
        if (player.isStallUtensil)
        {
            Logic.UIHandle.AC_shortMsgForm.showMsg("擺攤中，無法回重生點", 1.5f);
            return;
        }
        // The vendor and pet-stall states show the same message as stalling with an item.
        if (player.isVender) 
        {
            Logic.UIHandle.AC_shortMsgForm.showMsg("擺攤中，無法回重生點", 1.5f);
            return;
        }
        if (player.isStallPet) 
        {
            Logic.UIHandle.AC_shortMsgForm.showMsg("擺攤中，無法回重生點", 1.5f);
            return;
        }

        //騎乘坐騎
        if (player.isTrafficTool != E_TrafficToolType.None)
        {
            Logic.UIHandle.AC_shortMsgForm.showMsg("交通工具使用中，無法回重生點", 1.5f);
            return;
        }

        //正在 釣魚
        if (player.isDoFishing)
        {
            Logic.UIHandle.AC_shortMsgForm.showMsg("釣魚中，無法回重生點", 2.0f); 
            return;
        }
        //正在 挖礦
        if (player.isAutoGather)
        {
            Logic.UIHandle.AC_shortMsgForm.showMsg("自動採集中，無法回重生點", 2.0f); 
            return;
        }

        // FindLimitType returns a bit mask. The return is blocked when the Abandon bit is set,
        // whatever other bits are present.
        if ((Data.DataMgrs.SceneData.FindLimitType(player.SceneNum) & (ushort)E_SceneLimitType.Abandon) != 0)
        {
            Logic.UIHandle.AC_shortMsgForm.showMsg("此場景不可回重生點", 2.0f);
            return;
        }

        // 暫時寫在這
        List<string> selectList = new List<string>();
        // List positions become the idx passed to OnSelectRebornPos: 0 for the first entry, 1 for
        // the second.
        selectList.Add("新手海灘");
        selectList.Add("記錄點");

        // 自己說話
        Logic.UIHandle.Se_TalkMsgFormPlus.SetTalkingHuman(player);//當前角色參數
        // OnSelectRebornPos handles a pick and OnCloseRebornPos handles the dialog closing.
        Logic.UIHandle.Se_TalkMsgFormPlus.showMsg(OnSelectRebornPos,
            this.OnCloseRebornPos, "請選擇要回到那一個重生點", selectList);

        // The form hides itself while the dialog is open. OnCloseRebornPos brings it back.
        this.Disappear(); // 關閉這介面
    }

    public void OpenChangeServer()
    {
        // Toggles the panel: if it is active it is hidden, otherwise it is shown.
        g_Func.SetGOActive(m_Form_ChangeGS, !m_Form_ChangeGS.activeSelf);
    }

    /// <summary>
    /// 选择 重生点回调.
    /// </summary>
    /// <param name="idx"></param>
    private void OnSelectRebornPos(int idx)
    {
        // Maps the picked index to BackChoose and a display title, runs checks specific to that
        // choice, then asks for confirmation. Any other index returns without a dialog.
        Cplayer player = WL.InGamePlayer;
        // 依照地點找appointment本土說話
        string titleName = "新手海灘";

        switch (idx)
        {
            case 0:
                // BackChoose is written before any check, but it is only sent when the
                // confirmation later runs DoSelectReturn.
                this.BackChoose = 1; 
                titleName = "新手海灘";
				break;
            case 1:
                this.BackChoose = 2;
                titleName = "記錄點";
				
                // 判断是否存在 记录点.
                if (!player.HasInnScene)
                {
                    Logic.UIHandle.AC_shortMsgForm.showMsg("尚未儲存過記錄點", 2.0f); 
                    return;
                }
                break;
            case 2:
                this.BackChoose = 3; 
                titleName = "遊樂場";
                // The third choice is refused when the player is already in that scene, in an
                // underwater scene, or in any of the listed restricted scenes.
                if (player.SceneNum == (int)ESceneNpcBornState.Amusement)
                {
                    Logic.UIHandle.AC_shortMsgForm.showMsg("已經在遊樂場了", 2.0f);
                    return;
                }

                // 檢查Scene水中地圖
                if (Data.DataMgrs.SceneData.GetLandType(player.SceneNum) == Game.Type.E_LandType.InWater)
                {
                    Logic.UIHandle.AC_shortMsgForm.showMsg("水中場景不可使用", 2.0f);
                    return;
                }
                // 檢查副本限制
                if (player.SceneNum == (int)ESceneNpcBornState.DarkArk || 
                    player.SceneNum == 11073 ||
                    Utility.gGameRuleFunc.IsDrifterScene(player.SceneNum))
                {
                    Logic.UIHandle.AC_shortMsgForm.showMsg("此場景不可使用", 2.0f);
                    return;
                }
                break;

            default:
                return;
        }

        // 加入說話視窗
        Logic.UIHandle.Se_TalkMsgFormPlus.showMsg(delegate
        {
            this.DoSelectReturn();
        }
            , this.OnCloseRebornPos
            , null
            , "你確定要回" + titleName + " 嗎?".Trim()
            , true // @強制轉送，就算戰鬥中也能轉送
            );
    }

    // 關閉Sure視窗
    private void OnCloseRebornPos()
    {
        // Brings the form back after the reborn dialog closes.
        this.Appear();
    }

	private void DoSelectReturn()
	{
        // BackChoose is sent as a one-character string whose code is the choice. For example,
        // BackChoose 2 sends the character with code 2.
        WL.GameManager.FConnect.SedMessage((byte)ENetCommandTypeA.SystemFunctionText,
            (byte)ENetCommandTypeB.ReturnBornPoint,
            ((char)BackChoose).ToString());
	}

    private void OnClickBGM()
    {
        if (!Logic.Flags.Systems)
        {
            return;
        }

        // Flip the BGM flag, then repaint the toggle from it.
        Logic.Flags.Systems.SwitchBGMFlag();

        this.RefreshBtnWithFlag(this.m_Btn_BGM,
        (int)ESwitchFlag.Flag_BGM);
    }

    private void OnClickAddBGMVol()
    {
        //設定sound BGM音量 使用SoundManager
        if (WL.GameManager.AudioManage)
        {
            // Each click moves the volume by 0.05. Any limits on the result are up to the audio
            // manager.
            WL.GameManager.AudioManage.ChangeBGMVolum(C_ChangVolumAmount);
        }

        // The bar is refreshed even if no audio manager exists; RefreshBGMBar then returns early.
        this.RefreshBGMBar();
    }

    private void OnClickDecBGMVol()
    {
        //設定sound BGM音量 使用SoundManager
        if (WL.GameManager.AudioManage)
        {
            WL.GameManager.AudioManage.ChangeBGMVolum(-C_ChangVolumAmount);
        }

        this.RefreshBGMBar();
    }

    private void RefreshBGMBar()
    {
        if (this.m_Bar_BGMVol == null)
        {
            return;
        }
        // 控制Bar的長度
        if (WL.GameManager.AudioManage == null)
        {
            return;
        }
        // The fill is the manager's BGM volume used as is. For example, a volume of 0.5 half-fills
        // the bar.
        this.m_Bar_BGMVol.fillAmount = WL.GameManager.AudioManage.BGMVol;
    }

    private void OnClickSEB()
    {
        if (!Logic.Flags.Systems)
        {
            return;
        }

        // Flip the sound effect flag, then repaint the toggle from it.
        Logic.Flags.Systems.SwitchSEBFlag();

        this.RefreshBtnWithFlag(this.m_Btn_SEB,
        (int)ESwitchFlag.Flag_SEB);
    }
    private void OnClickAddSEBVol()
    {
        //設定sound SEB音量 使用SoundManager
        if (WL.GameManager.AudioManage)
        {
            // Same ±0.05 step as BGM, applied to sound effect volume.
            WL.GameManager.AudioManage.ChangeSEBVolum(C_ChangVolumAmount);
        }

        this.RefreshSEBBar();
    }

    private void OnClickDecSEBVol()
    {
        //設定sound SEB音量 使用SoundManager
        if (WL.GameManager.AudioManage)
        {
            WL.GameManager.AudioManage.ChangeSEBVolum(-C_ChangVolumAmount);
        }

        this.RefreshSEBBar();
    }

    private void RefreshSEBBar()
    {
        if (this.m_Bar_SEBVol == null)
        {
            return;
        }
        // 控制Bar的長度
        if (WL.GameManager.AudioManage == null)
        {
            return;
        }
        // Same rule as the BGM bar: fillAmount is the manager's sound effect volume, unchanged.
        this.m_Bar_SEBVol.fillAmount = WL.GameManager.AudioManage.SEBVol;
    }

    private void UnReleased()
    {
        // Shared handler for every button whose feature is not yet open: it shows a 1.5-second
        // message.
        Logic.UIHandle.AC_shortMsgForm.showMsg("功能尚未開放、敬請期待", (1.5f));
    }

    // GetUI可見性
    public bool GetVisible()
    {
        // Lets other code check whether the form is currently shown.
        return this.Visible;
    }

    // 關閉PK開關，設定為和平狀態
    public void ClosePKSwitch()
    {
        if (Logic.Flags.Systems == null)
        {
            return;
        }
        // Returns if PK is already closed, so repeated calls never flip it back on. Otherwise it
        // goes through OnClickPK, which toggles the flag and repaints together.
        if (Logic.Flags.Systems.GetSwitchFlagStatus((int)ESwitchFlag.Flag_PK)
            == (int)ESystemFlagStatus.Close)
        {
            return;
        }

        // 觸發開關PK狀態的事件
        this.OnClickPK();
    }

    // 開啟PK開關，設定為PK狀態
    public void OpenPKSwitch()
    {
        if (Logic.Flags.Systems == null)
        {
            return;
        }
        // Mirror of ClosePKSwitch: returns if PK is already open, otherwise toggles through
        // OnClickPK.
        if (Logic.Flags.Systems.GetSwitchFlagStatus((int)ESwitchFlag.Flag_PK)
            == (int)ESystemFlagStatus.Open)
        {
            return;
        }

        // 觸發開關PK狀態的事件
        this.OnClickPK();
    }

    private void DoChangeCampActiveStatus()
    { 
        if (!Logic.Flags.Systems)
        {
            return;
        }

        // Flip the tent flag, then repaint, then resize the camp if a camp manager exists, so the
        // camp follows the new flag.
        Logic.Flags.Systems.SwitchCampActiveStatus();

        this.ChangeCampBtnPic(this.m_Btn_tent,
        (int)ESwitchFlag.Flag_CampActiveStatus);

         //帳蓬功能
        if(WL.GameManager != null 
            && WL.GameManager.CampManager != null)
        {
            WL.GameManager.CampManager.ChangeCampSize();
        }
        
    }

    /// <summary>
    /// Any flag value other than Close shows the open sprite, and one name goes into all three
    /// button states.
    /// </summary>
    private void ChangeCampBtnPic(UIButton uiBtn, int iSystemFlagKind)
    {
        if (uiBtn != null)
        {
            string targetSprite = C_Btn_CampOpen;
            byte flagStatus = Logic.Flags.Systems.GetSwitchFlagStatus(iSystemFlagKind);
            if(flagStatus == (byte)ESystemFlagStatus.Close)
            {//1：開    2：關
                targetSprite = C_Btn_CampSmall;
            }
            uiBtn.normalSprite =
            uiBtn.hoverSprite =
            uiBtn.pressedSprite = targetSprite;

        }
    }

    /// <summary>
    /// Same rule as the tent button: only Close shows the closed PK sprite; every other value shows
    /// the open one.
    /// </summary>
    private void ChangePKBtnPic(UIButton uiBtn, int iSystemFlagKind)
    {
        if (uiBtn != null)
        {
            string targetSprite = C_Btn_PKOpen;
            byte flagStatus = Logic.Flags.Systems.GetSwitchFlagStatus(iSystemFlagKind);
            if (flagStatus == (byte)ESystemFlagStatus.Close)
            {//1：開    2：關
                targetSprite = C_Btn_PKClose;
            }
            uiBtn.normalSprite =
            uiBtn.hoverSprite =
            uiBtn.pressedSprite = targetSprite;

        }
    }

    public void SelectGSBtnFunc(GameObject go)
    {
        // The row's name is its slot index, set in OnCreateDo, so parsing it gives the GSIpList
        // index. For example, row "2" selects GSIpList[2] of entry DBidx.
        this.SelectGSidx = int.Parse(go.name);

        string strGSName = Data.DataMgrs.SerIPData.CurrentDBInfoList[DBidx].DBName + "-" + Data.DataMgrs.SerIPData.CurrentDBInfoList[DBidx].GSIpList[this.SelectGSidx].Name;

        System.Action myAct = delegate { StartChangeGS(); };
        
        // The message shows the server name in yellow through an NGUI colour tag. Confirming runs
        // StartChangeGS; the other button is given g_Func.DoNothing().
        Logic.UIHandle.AC_shortMsgForm.showMsg(myAct,
            g_Func.DoNothing(),
            string.Format("即將切換到[FFFF00FF]{0:S}\n[FFFFFF]是否確定？\n\n", strGSName),
            true);
    }

    private void StartChangeGS()
    {
        // Passes the entry index found at creation and the confirmed slot to the change-server
        // manager.
        CChangeServerManager.Instance.ChangeGS(this.DBidx, this.SelectGSidx);
    }
}

namespace Game.Show.UI
{
    /// <summary>
    /// Plain value type holding one task's name, its task ID and whether it is finished, all set
    /// through the constructor.
    /// </summary>
    public struct rOneTaskInfo
    {
        public string Name;
        public ushort ID;//Task ID
        public bool Finished;

        public rOneTaskInfo(string strName, ushort strId, bool bFinished)
        {
            Name = strName;
            ID = strId;
            Finished = bFinished;
        }
    }
};
