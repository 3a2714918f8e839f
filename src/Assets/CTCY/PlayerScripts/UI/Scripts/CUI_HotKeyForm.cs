/*
 * Runs the in-game hotkey bar: six slots on the current page of a page-by-slot table of THotKey
 * entries, each holding an item or skill ID and its kind. OnCreateDo turns a grid template in the
 * scene into positioned slots with click and drag hooks, then applies the saved maximized or
 * minimized layout. Server records enter through ReceiveData, while drags and picks go through
 * SetHotKey, SetThingHotKey and SetSkillHotKey; these update the table and, unless told not to,
 * report the change with SendSetHotkey. ShowHotImg and SetHotKeyImg redraw the icons, mirror them
 * into the item and skill forms, and set the IsCanUse flag that UseHotKey checks. A slot click
 * runs UseHotKey, and out of combat an item that needs a target enters the Choosing state.
 * ClickPlayer or ClickFollowNpc then sends that use, and ReturnHotState clears it.
 */
using Game.Data;
using Game.Download;
using Game.Type;
using Game.Type.Role;
using UnityEngine;
using Game.Const;
using Game.Connect;
using Game.Utility;
using System.Linq;

public class CUI_HotKeyForm : CBaseForm
{
    #region 快捷列 表現
    /// <summary>
    /// Icon sprite of each slot. OnCreateDo fills only indices 1 to 6; entries 0, 7 and 8 stay
    /// null, so every slot index passed to the drawing code must lie in 1..6.
    /// </summary>
    private UISprite[] HotSprits = new UISprite[9];
    /// <summary>
    /// Runs parallel to HotSprits. An item slot records "Atlas_Item_" plus its small-picture
    /// number, a skill slot records an empty string, and CheckInHotKeyAtlas searches these values.
    /// </summary>
    private string[] HotSpriteNames = new string[9];
    #endregion
    /// <summary>
    /// Highlight sprite per slot, found under each slot's "Select" child and shown or hidden by
    /// ShowSelectedGrid.
    /// </summary>
    private UISprite[] SelectedSprits = new UISprite[9];
    /// <summary>
    /// Slot objects 1..6: entry 1 is the template grid itself and entries 2..6 are copies of it.
    /// Each is renamed to its slot number, so the click and drag handlers can parse the name back
    /// into an index.
    /// </summary>
    private GameObject[] Go_HotKeys = new GameObject[9];
    /// <summary>
    /// Drag controller per slot, filled through the ref argument of CTCY_EquipImage.HandleCreate
    /// and released in OnDestroy.
    /// </summary>
    private CTCY_EquipImage[] Go_HotKeyDragControl = new CTCY_EquipImage[9];

    private GameObject Form_HotKey;
    private UIPanel Main_Panel;
    private GameObject Go_Maxmize;
    private Transform Tf_BgHotKey;
    private UISprite Spr_BgHotKey;
    private UIButton Btn_PreHot;
    private UIButton Btn_NextHot;
    private UISprite Spr_Num;
    private UIButton Btn_Minimize;
    private UIButton Btn_Maxmize;
    private GameObject go_HotKeyGrid;
    private Transform Tf_HotKeyGridParent;
    #region 坐標
    /// <summary>
    /// Panel depth that ReturnToDefaultParent restores when the bar leaves the battle layout.
    /// </summary>
    private const int C_NormalDepth = 11000; //一般深度
    private const int C_BattleDepth = 20001; //戰鬥深度
    /// <summary>
    /// Local position of slot 1. Slot i sits m_XGridGap*(i-1) to the right, so with a gap of 56
    /// slot 3 lands at x = -112.1 + 112 = -0.1 and slot 6 at 167.9.
    /// </summary>
    private Vector3 v_FirstGridPos = new Vector3(-112.1f, 11.9f,0);
    /// <summary>
    /// Offset added to the background's position to place the maximize button when the bar is
    /// minimized.
    /// </summary>
    private Vector3 v_MaxMinPosFix = new Vector3(189, -12, 0);
    /// <summary>
    /// Icon offsets inside a slot, applied by SetHotKeyImg after the sprite is sized; items and
    /// skills keep separate values.
    /// </summary>
    private Vector3 v_ItemPicFix = new Vector3(2.4f, 4f, 0);
    private Vector3 v_SkillPicFix = new Vector3(2.4f, 4f, 0);
    #endregion
    /// <summary>
    /// Target fields packed into the use request that ClickPlayer and ClickFollowNpc send. UseFIdx
    /// is only ever assigned 0 in this class.
    /// </summary>
    private int UserID = 0;
    private byte FIdx = 0;
    private byte Hum_Kind = 0;
    private byte UseFIdx = 0;
    /// <summary>
    /// ID of the item or skill waiting for a target. UseHotKey sets it and ReturnHotState clears
    /// it; while it is 0, both click handlers ignore clicks.
    /// </summary>
    private ushort Hot_Id = 0;
    /// <summary>
    /// Selected slot, with 0 meaning none. SetHotKey falls back to it when given index 0, and
    /// CheckSetHotKey always writes into it.
    /// </summary>
    private byte m_byCurrSelectedIdx;
    /// <summary>
    /// Set only at the end of OnCreateDo. OnShowStateChange does nothing before then, because the
    /// slot sprites are not yet assigned.
    /// </summary>
    private bool m_bCreated = false;
    /// <summary>
    /// Whose skills the icons were last drawn for: 0 is the player, and any other value indexes
    /// inGamePlayer.Npc. Appear, Maxmize and SetHotKey reuse it while fighting.
    /// </summary>
    private int m_iTempFightFIndex = 0;
    /// <summary>
    /// Records whether the background was active when the bar moved into the battle layout, so
    /// ReturnToDefaultParent can restore the same layout.
    /// </summary>
    private bool m_bIsMaxMized = false;
    /// <summary>
    /// Kind of the last slot that got past UseHotKey's first checks (1 item, 2 skill). ClickPlayer
    /// and ClickFollowNpc branch on it, and ReturnHotState resets it to 0.
    /// </summary>
    public byte HotKey_Kind = 0;

    /// <summary>
    /// Slot table indexed [page, slot]. Only page 1, slots 1..6, is drawn, since m_iCurrentPage
    /// stays 1 in this class. Reset clears pages 1..3 and slots 1..8, and server records write
    /// whatever page and slot they name.
    /// </summary>
    private THotKey[,] HotKeyAry = new THotKey[4,9];
    /// <summary>
    /// Horizontal distance between neighbouring slots, used when OnCreateDo positions them.
    /// </summary>
    private float m_XGridGap=56;
    private int m_iCurrentPage = 1;
    /// <summary>
    /// Layout chosen when the form is created, kept current by Maxmize and Minimize.
    /// </summary>
    public bool bMaxmize = true;
    //顯示SelectedGrid與否
    private bool m_bNeedShow = true;

    #region CD條讀條條
    /// <summary>
    /// Read-only view of the index ShowHotImg last drew for.
    /// </summary>
    public int iTempFightFIndex
    {
        get { return m_iTempFightFIndex; }
    }
    public byte byCurrSelectedIdx
    {
        get { return m_byCurrSelectedIdx; }
        // Assigning the index also redraws the highlight: 0 hides every highlight, 255 shows all
        // six, and 1..6 shows just that slot.
        set
        { 
            m_byCurrSelectedIdx = value;
            ShowSelectedGrid(m_byCurrSelectedIdx);
        }
    }
    #endregion

    /// 快捷列
    public Game.Type.E_HotKeyState HotKeyState = Game.Type.E_HotKeyState.None;
    /// <summary>
    /// Name of the scene object this form works with; TryLoadShowObj looks up the same name.
    /// </summary>
    public override string MyObjName
    {
        get { return "Form_HotKey"; }
    }

    /// <summary>
    /// Builds the bar from the existing scene object. It finds the background, minimize button and
    /// grid template, turns the template into six positioned slots with click and drag hooks,
    /// applies the saved layout and draws the icons. Visible is set first, so the form counts as
    /// visible even if FShowObj is missing and the rest is skipped.
    /// </summary>
    public override void OnCreateDo()
    {
        Visible = true;
        if (FShowObj == null)
            return;
        Form_HotKey = FShowObj;
        Main_Panel = FShowObj.GetComponent<UIPanel>();
        Form_HotKey.transform.localPosition = new Vector3(0, 0, 413);

        #region Tf_BgHotKey
        Transform t = Form_HotKey.transform.Find("Bg_HotKey");
        if (t != null)
        {
            Tf_BgHotKey = t;
            Spr_BgHotKey = Tf_BgHotKey.gameObject.GetComponent<UISprite>();
            UIWidget uiw = Tf_BgHotKey.GetComponent<UIWidget>();
            // A depth of -1 puts the background widget below the slot widgets in the same panel,
            // because lower depths are drawn first.
            if (uiw != null)
                uiw.depth = -1;
            #region Tf_BgHotKey 最小按鈕
            t = Tf_BgHotKey.Find("Btn_Minimize");
            if (t != null)
            {
                Btn_Minimize = t.GetComponent<UIButton>();
                if (Btn_Minimize != null)
                    Btn_Minimize.onClick.Add(new EventDelegate(this, "Minimize"));
            }
            #endregion
            #region Tf_BgHotKey 技能系列
            t = Tf_BgHotKey.Find("HotKeyGridParent");
            if (t != null)
            {
                Tf_HotKeyGridParent = t;
                t = Tf_HotKeyGridParent.Find("HotKeyGrid");
                if (t != null)
                {
                    go_HotKeyGrid = t.gameObject;
                    #region 一號格子需要任務、點擊，額外宣告

                    CustomDragDropItem cddi;
                    EventDelegate EvntDegt;
                    // The drag hooks go on the template before the loop copies it. Both the start
                    // and end handlers receive the template object as their argument and take the
                    // slot index from its name.
                    UIEventTrigger Uiet = go_HotKeyGrid.GetComponent<UIEventTrigger>();
                    if (Uiet == null)
                    {
                        Uiet = go_HotKeyGrid.AddComponent<UIEventTrigger>();
                    }

                    EvntDegt = new EventDelegate(this, "onMainFormHotDragStart");
                    EvntDegt.parameters[0] = new EventDelegate.Parameter(t.gameObject, "gameObject");
                    Uiet.onDragStart.Add(EvntDegt);
                    EvntDegt = new EventDelegate(this, "onMainFormHotDragEnd");
                    EvntDegt.parameters[0] = new EventDelegate.Parameter(t.gameObject, "gameObject");
                    Uiet.onDragEnd.Add(EvntDegt);
            #endregion
                    // Builds slots 1..6. Slot 1 is the template itself and gets its click hook
                    // before any copy exists; the rest are copies parented under HotKeyGridParent.
                    // Each slot then gets a drag controller, a drag-drop component, its position,
                    // its name, and its highlight and icon sprites.
                    for (int i = 1; i <= 6; i++)
                    {
                        if (i == 1)
                        {
                            Go_HotKeys[i] = go_HotKeyGrid;
                            FirstGridInitDelg();
                        }
                        else
                        {
                            Go_HotKeys[i] = NGUITools.AddChild(Tf_HotKeyGridParent.gameObject, go_HotKeyGrid);
                        }
                        // Creates or reuses the drag controller for this slot and stores it in
                        // Go_HotKeyDragControl[i].
                        CTCY_EquipImage.HandleCreate(ref Go_HotKeyDragControl[i],
                            E_FormType.HotKey, Go_HotKeys[i], i,
                            E_Itemkind.HotKey, true, true);
                        cddi = Go_HotKeys[i].GetComponent<CustomDragDropItem>();
                        if (cddi == null)
                        {
                            cddi = Go_HotKeys[i].AddComponent<CustomDragDropItem>();
                        }
                        // Dragging makes a copy named after the slot with "(Clone)" appended;
                        // onMainFormHotDragStart finds that copy by name and raises its depth.
                        cddi.cloneOnDrag = true;
                        cddi.SetItemInfo(i, Go_HotKeyDragControl[i], E_FormType.HotKey);

                        //裝備框有裝備圖示，砍掉換成自己的
                        UIPanel uip = Game.Utility.g_Func.GetChildComponent<UIPanel>(Go_HotKeys[i], "PicPanel");
                        if (uip != null)
                            Destroy(uip);

                        // Only x varies between slots; v_FirstGridPos has a worked example.
                        Go_HotKeys[i].transform.localPosition = v_FirstGridPos + new Vector3(m_XGridGap * (i - 1), 0, 0);
                        // The name is the slot number as text, which onClickDo and both drag
                        // handlers parse back. Renaming these objects breaks the index lookup.
                        Go_HotKeys[i].name = i.ToString();
                        t = Go_HotKeys[i].transform.Find("Select");
                        if (t != null)
                        {
                            UISprite uSelect = t.GetComponent<UISprite>();
                            if (uSelect != null)
                            {
                                SelectedSprits[i] = uSelect;
                                // Highlights start hidden until ShowSelectedGrid turns one on.
                                g_Func.SetGOActive(SelectedSprits[i].gameObject, false);
                            }
                        }
                        // The icon is looked up after the PicPanel's UIPanel component has been
                        // destroyed. Only that component goes; the child objects stay in place.
                        t = Go_HotKeys[i].transform.Find("PicPanel/Pic");
                        if (t != null)
                        {
                            UISprite pic = t.GetComponent<UISprite>();
                            if (pic != null)
                            {
                                HotSprits[i] = pic;
                            }
                        }
                    }
                }
            }
            #endregion
        }
        #endregion
        #region Go_Maxmize
        t = Form_HotKey.transform.Find("Go_Maxmize");
        if (t != null)
        {
            Go_Maxmize = t.gameObject;
            #region Go_Maxmize 最大按鈕
            t = Go_Maxmize.transform.Find("Btn_Maxmize");
            if (t != null)
            {
                Btn_Maxmize = t.GetComponent<UIButton>();
                if (Btn_Maxmize != null)
                    Btn_Maxmize.onClick.Add(new EventDelegate(this, "Maxmize"));
            }
            #endregion
        }
        #endregion
        #region 快捷鍵顯示固定於最小化
        // Applies the stored layout; with the default bMaxmize of true, the full bar is shown.
        if (bMaxmize)
        {
            this.Maxmize();
        }
        else
        {
            this.Minimize();
        }
        #endregion

        // Marks creation as done and draws icons for follower index 1, with mbShowOnTopOnTouch
        // switched off for this form.
        m_bCreated = true;
        mbShowOnTopOnTouch = false;
        ShowHotImg(1); //顯示快捷列
    }
    /// <summary>
    /// Passes each of the nine drag-controller entries, including the unused 0, 7 and 8, to
    /// g_Func.DestroyAndGC, then drops the array.
    /// </summary>
    private void OnDestroy()
    {
        for (int i = 0; i < Go_HotKeyDragControl.Length; i++)
        {
            g_Func.DestroyAndGC(Go_HotKeyDragControl[i]);
        }

        Go_HotKeyDragControl = null;
    }
    //嘗試讀入 FShowObj 的系統曲面物件
    protected override bool TryLoadShowObj(COneDownloadRec cDown)
    {
        // Takes the form from an object already in the scene instead of using the download record.
        // Returns true whether or not the object was found; if it wasn't, FShowObj is left
        // unchanged.
        GameObject obj = null;
        obj = GameObject.Find("Form_HotKey");
        if (obj != null)
            FShowObj = obj;

        return true;
    }

    /// <summary>
    /// Runs only when the form is visible and fully created. Each item slot on the current page
    /// whose item FindItem reports as not carried (0) is cleared locally. Skill slots are left
    /// alone, and nothing is sent to the server.
    /// </summary>
    public override void OnShowStateChange()
    {
        if (FShowObj == null)
            return;

        if (!Visible)
            return;

        if (!m_bCreated)
            return;

        byte idx = 0;
        Cplayer Hum = WL.InGamePlayer;
        if (Hum != null)
        {
            for (int i = 1; i <= 6; i++)
            {
                switch (HotKeyAry[m_iCurrentPage, i].Kind)
                {
                    case 1:
                        {
                            idx = Hum.FindItem(HotKeyAry[m_iCurrentPage, i].ID, 0);
                            if (idx == 0)
                            {
                                // The two-argument overload updates only the icon and the table;
                                // ClearHotKey(byte) also notifies the server.
                                ClearHotKey((byte)i, (byte)m_iCurrentPage);
                            }
                            break;
                        }
                    default:
                        break;
                }

            }
        }
    }

    #region  快捷列用

    #region 尋找快捷列內的空Idx
    /// <summary>
    /// Returns the first slot from 1 to 6 on the current page whose ID and Kind are both 0, or 0
    /// when all six are occupied. For example, with slots 1 and 2 filled and slot 3 empty, it
    /// returns 3.
    /// </summary>
    public byte GetEmptyHotKeyIndex()
    {
        byte result = 0;

        //從1號格子開始找起
        for (int i = 1; i <= 6; i++)
        {
            if (HotKeyAry[m_iCurrentPage, i].ID == 0 && HotKeyAry[m_iCurrentPage, i].Kind == 0)
            {
                result = (byte)i;
                return result;
            }
        }

        return result;
    }

    #endregion
    #endregion

    private void PreHotPage() { }
    private void NextHotPage() { }

    /// <summary>
    /// After the base class shows the form, icons are redrawn for the stored follower index while
    /// fighting, otherwise for the index the skill form is showing.
    /// </summary>
    public override void Appear()
    {
        base.Appear();
        if (WL.IsFighting)
        {
            ShowHotImg(m_iTempFightFIndex);
        }
        else
        {
            ShowHotImg(Game.Logic.UIHandle.UI_SkillForm.NowHumIdx);
        }
    }

    public void SetVpos()
    {
    }

    #region UI
    /// <summary>
    /// 最大化
    /// </summary>
    private void Maxmize()
    {
        // Shows the full background and hides the small maximize object, then redraws icons so
        // greyed-out states match the current fight or skill-form index.
        bMaxmize = true;
        if (Go_Maxmize != null)
        {
            g_Func.SetGOActive(Go_Maxmize, false);
        }
        if (Tf_BgHotKey != null)
        {
            g_Func.SetGOActive(Tf_BgHotKey.gameObject, true);
        }
        if (WL.IsFighting)
        {
            ShowHotImg(m_iTempFightFIndex);
        }
        else
        {
            ShowHotImg(Game.Logic.UIHandle.UI_SkillForm.NowHumIdx);
        }
    }
    /// <summary>
    /// Click handler for a slot. The object's name must parse as an integer; that number becomes
    /// the selected index, which highlights it, and the slot is then used. The result of UseHotKey
    /// is ignored here.
    /// </summary>
    private void onClickDo(GameObject Go)
    {
        string Go_Name = Go.name;
        int iNumber;
        bool bCheck = int.TryParse(Go_Name, out iNumber);

        if (!bCheck)
        {
            if (WL.IsDebug)
                WL.DebugLog.AddLog("無效索引值");
            return;
        }

        byCurrSelectedIdx = (byte)iNumber;
        UseHotKey(byCurrSelectedIdx);
    }

    /// <summary>
    /// 快捷拖拉過程
    /// </summary>
    /// <param name="oTrig">被拖曳的物件</param>
    void onMainFormHotDragStart(GameObject oTrig)
    {
        // Starts the slot's own drag control and raises the dragged copy above other forms.
        if (oTrig == null)
        {
            return;
        }
        int iIndex = 0;
        // The slot number comes from the name with any "(Clone)" suffix removed; a name that
        // doesn't parse leaves iIndex at 0.
        int.TryParse(oTrig.name.Replace("(Clone)",string.Empty), out iIndex);
        if (Go_HotKeyDragControl[iIndex].CtrlDragDrop)
        {
            Go_HotKeyDragControl[iIndex].CtrlDragDrop.StartDragging();
        }

        // Looks for the drag copy by slot name plus "(Clone)" and adds a UIPanel if it has none.
        // It then sets that panel to the top-form depth, so the copy draws over other forms while
        // dragged.
        GameObject sDrugItem = GameObject.Find(oTrig.name + "(Clone)");
        if (sDrugItem != null)
        {
            UIPanel sDrugItemPanel = sDrugItem.GetComponent<UIPanel>();
            if (sDrugItemPanel == null)
            {
                sDrugItemPanel = sDrugItem.AddComponent<UIPanel>();
            }
            if (sDrugItemPanel != null)
            {
                sDrugItemPanel.depth = (int)FormDepthCountingType.Top_Form_Up_Depth;
            }
        }
    }
    /// <summary>
    /// 放開物體後之判定
    /// </summary>
    /// <param name="oTrig"></param>
    void onMainFormHotDragEnd(GameObject oTrig)
    {
        // The object hovered at release is the drop target. A target that is not a sibling of the
        // source, or whose name isn't a positive number, clears the source slot. A drop on another
        // slot moves or swaps the entries, and a drop on the same slot does nothing.
        int iDragFrom = 0;
        GameObject oEndTrig = UICamera.hoveredObject;
        if (oTrig == null) return;
        if (oEndTrig == null) return;
        int.TryParse(oTrig.name.Replace("(Clone)", string.Empty), out iDragFrom);
        if (iDragFrom <= 0) return;

        int iDragTo = 0;
        // Only an object with the same parent as the source counts as a slot; anything else keeps
        // iDragTo at 0, so the source is removed.
        if (oTrig.transform.parent == oEndTrig.transform.parent)
        {
            int.TryParse(oEndTrig.name, out iDragTo);
        }
        if (iDragTo <= 0)
        {
            ClearHotKey((byte)iDragFrom);
        }
        else if (iDragFrom != iDragTo)
        {
            // Both entries are read before clearing. Example: slot 2 holds item A and slot 5 holds
            // skill B; dropping 2 on 5 clears both, puts A in slot 5 and B in slot 2. If slot 5
            // was empty, A just moves; if slot 2 was empty, nothing changes.
            THotKey tFromHotKey = GetHotKeyAry((byte)iDragFrom);
            THotKey tToHotKey = GetHotKeyAry((byte)iDragTo);
            if (tFromHotKey.ID > 0)
            {
                ClearHotKey((byte)iDragFrom);
                ClearHotKey((byte)iDragTo);
                // SetHotKey redraws the bar, reports each placement to the server and shows the
                // success message.
                SetHotKey((E_HotKeyKind)tFromHotKey.Kind, tFromHotKey.ID, iDragTo);
                if (tToHotKey.ID > 0)
                {
                    SetHotKey((E_HotKeyKind)tToHotKey.Kind, tToHotKey.ID, iDragFrom);
                }
            }
        }
    }

    /// <summary>
    /// Clears a slot on page 1 locally and sends the server an empty record (kind 0, ID 0) for the
    /// same page and slot.
    /// </summary>
    private void ClearHotKey(byte byHotGridIdx)
    {
        ClearHotKey(byHotGridIdx, 1);
        SendSetHotkey(0, 0, byHotGridIdx, 1);
    }

    /// <summary>
    /// Uses the item or skill in a slot on the current page. It returns false after every refusal,
    /// after most direct item uses, and on any exception, which is logged. It returns true when an
    /// item reaches the shared tail after the ability switch, or when control falls past the item
    /// block without a refusal.
    /// </summary>
    private bool UseHotKey(byte byIdx)
    {
        int MapKind;
        bool bFightCaller = false;
        ushort SkillID;
        Cplayer inGamePlayer = WL.InGamePlayer;
        try
        {
            // An empty slot does nothing.
            if (HotKeyAry[m_iCurrentPage, byIdx].ID == 0)
                return bFightCaller;
            SkillID = HotKeyAry[m_iCurrentPage, byIdx].ID;
            if(inGamePlayer.SceneNum == (int)Game.Const.gRoleConst.E_SpecialSceneNumber.SceneNum_TeamFight_End)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("在此地本功能暫時無法使用", 1.2f);
                return bFightCaller;
            }
            // IsCanUse is set by SetHotKeyImg when icons are drawn, so a greyed-out skill is
            // refused here.
            if (!HotKeyAry[m_iCurrentPage, byIdx].IsCanUse)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("無法使用該技能", 1.2f);
                return bFightCaller;
            }
            // Recorded before any item or skill check, so the target-click handlers know which
            // kind Hot_Id holds.
            HotKey_Kind = HotKeyAry[m_iCurrentPage, byIdx].Kind;
            #region 使用道具
            if (HotKeyAry[m_iCurrentPage, byIdx].Kind == 1)
            {
                // In these two war types, an item slot is ignored without a message.
                if (CFightManager.FFWarType == E_FWSType.FWS_SerWorldPK)
                {
                    return bFightCaller;
                }
                else if(CFightManager.FFWarType == E_FWSType.FWS_SerPKFakePlayer)
                {
                    return bFightCaller;
                }
                COneItemData OneItem = DataMgrs.ItemData.GetOneItem(SkillID);               //道具個別資料
                // ItemIndex 0 means the item isn't in the bag. The item block below is then
                // skipped and control goes on to the skill section.
                int ItemIndex = WL.GameManager.ThingManage.FindIDX(SkillID, false);         //道具個別索引(1~50)
                #region 毒物與毒藥無法對自己使用
                if (OneItem.Kind >= (int)E_Itemkind.Poison_Start && OneItem.Kind <= (int)E_Itemkind.Poison_End)
                {
                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此種類無法對自己使用", 2f);
                    return bFightCaller;
                }
                #endregion
                #region 換乘交通道具
                //1.此道具為交通換乘
                //2.玩家無法在戰鬥使用
                if (DataMgrs.ItemData.IsTrafficExchangeItem(SkillID) && inGamePlayer.War_Style != 0)
                {
                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("戰鬥中不能兌換交通工具", 2f);
                    return bFightCaller;
                }
                #endregion
                #region 擬似地圖
                //1.此道具為擬似地圖
                //2.且玩家非在戰鬥狀態
                if (DataMgrs.ItemData.IsMapItem(SkillID) && inGamePlayer.War_Style == 0)
                {
                    return bFightCaller;
                }
                #endregion
                if (ItemIndex != 0)
                {
                    // Branches on the item's special ability. In the first group, which includes
                    // 0, each matched item type either refuses or uses the item and returns; only
                    // traffic-exchange items break out to the shared tail. TouchItem, LvUpEQ,
                    // Change and ReserveExpLv also break to the tail, while the other listed
                    // abilities act on their own and return.
                    switch (OneItem.SpecialAbility)
                    {
                        #region 無法用此方式開啟的道具
                        case (int)E_ItemSpecialAbility.ItemSpecial_Warp:
                        case (int)E_ItemSpecialAbility.ItemSpecial_UPNPC:
                        case (int)E_ItemSpecialAbility.ItemSpecial_Gate:
                        case 0:
                        case (int)E_ItemSpecialAbility.ItemSpecial_BlackItem:
                        case (int)E_ItemSpecialAbility.ItemSpecial_Kill:
                            {
                                // An item of kind FightItem is refused outside battle.
                                if (OneItem.Kind == (int)E_Itemkind.FightItem && inGamePlayer.War_Style == E_WarType.War_None)
                                {
                                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此物品只能在戰鬥中使用", 1.5f);
                                    return bFightCaller;
                                }
                                // Spring items are used directly with SedUseItem, out of battle
                                // and only while isSIUse isn't 1.
                                if (DataMgrs.ItemData.IsSpringItem(SkillID))
                                {
                                    if (inGamePlayer.War_Style != 0)
                                    {
                                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("戰鬥中無法使用", 1f);
                                        return bFightCaller;
                                    }
                                    if (inGamePlayer.isSIUse == 1)
                                    {
                                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("已使用溫泉包中！", 2f);
                                        return bFightCaller;
                                    }
                                    WL.GameManager.ThingManage.SedUseItem((byte)ItemIndex, 1, 0, 0, 0);
                                    return bFightCaller;
                                }
                                if (DataMgrs.ItemData.IsReserveExpItem(SkillID))
                                {
                                    if (inGamePlayer.War_Style != 0)
                                    {
                                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("戰鬥中無法使用", 1f);
                                        return bFightCaller;
                                    }
                                    WL.GameManager.ThingManage.SedUseItem((byte)ItemIndex, 1, 0, 0, 0);
                                    return bFightCaller;
                                }
                                // For this item ID, in a battle that is neither none nor guest,
                                // only the bag index is stored in UseEmergencyNo; nothing is sent
                                // here.
                                if (SkillID == 34164)
                                {
                                    if(inGamePlayer.War_Style == E_WarType.War_None || inGamePlayer.War_Style == E_WarType.War_Guest)
                                    {
                                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此物品只能在戰鬥中使用", 1f);
                                        return bFightCaller;
                                    }
                                    inGamePlayer.UseEmergencyNo = (byte)ItemIndex;              //設置急救包使用與否To戰鬥指令Wait
                                    return bFightCaller;
                                }
                                // Victor items in battle are checked but not used from this path.
                                // After the war-type and scene refusals, it scans the 4x4 fighter
                                // grid and refuses on a WarStyle of 2 or a dead leader; it returns
                                // false either way.
                                if (DataMgrs.ItemData.IsVictor(SkillID) && inGamePlayer.War_Style != 0)
                                {
                                    if(inGamePlayer.War_Style == E_WarType.War_PkPlayers || inGamePlayer.War_Style == E_WarType.War_Guest || (byte)inGamePlayer.War_Style == C_WarKind.War_Duel)
                                    {
                                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此戰鬥無法使用", 2f);
                                        return bFightCaller;
                                    }
                                    else if( Game.Utility.gGameRuleFunc.IsGPSRestrainScene(inGamePlayer.SceneNum) || Game.Utility.gGameRuleFunc.IsQGameScene(inGamePlayer.SceneNum))
                                    {
                                        //gps戰鬥或q版戰鬥不能用
                                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此場景無法使用", 2f);
                                        return bFightCaller;
                                    }
                                    else
                                    {
                                        for (int i = 1; i <= 4; ++i)
                                        {
                                            for (int j = 1; j <= 4; ++j)
                                            {
                                                COneFighterInfo rFi = WL.GameManager.FightManage.GetFighterInfo((byte)i, (byte)j);
                                                if (rFi.WarStyle == 2)
                                                {
                                                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此戰鬥無法使用", 2f);
                                                    return bFightCaller;
                                                }
                                                // As leader, any fighter of kind Player at 0 HP
                                                // blocks use. Otherwise, a fighter of kind Players
                                                // at 0 HP whose PID equals the team's LeaderID
                                                // blocks use.
                                                if (inGamePlayer.TeamStatus == E_TeamStatus.Leader)
                                                {
                                                    if (rFi.HumanKind == E_HumKind.Player && rFi.HP == 0)
                                                    {
                                                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("隊長已陣亡不可使用", 3f);
                                                        return bFightCaller;
                                                    }
                                                }
                                                else
                                                {
                                                    if (rFi.HumanKind == E_HumKind.Players && rFi.PID == inGamePlayer.Team.LeaderID && rFi.HP == 0)
                                                    {
                                                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("隊長已陣亡不可使用", 3f);
                                                        return bFightCaller;
                                                    }
                                                }
                                            }
                                        }
                                        return bFightCaller;
                                    }
                                    
                                }
                                // Wizardly items in battle go through scene, war-type, scene-limit
                                // and fighter checks. Unlike the Victor block, passing them all
                                // does not return, so control continues into the tests below.
                                if (DataMgrs.ItemData.IsWizardly(SkillID) && inGamePlayer.War_Style != 0)
                                {
                                    if (Game.Utility.gGameRuleFunc.IsGPSRestrainScene(inGamePlayer.SceneNum) || Game.Utility.gGameRuleFunc.IsQGameScene(inGamePlayer.SceneNum))
                                    {
                                        //gps戰鬥或q版戰鬥不能用
                                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此場景無法使用", 2f);
                                        return bFightCaller;
                                    }
                                    if (inGamePlayer.War_Style == E_WarType.War_PkPlayers || inGamePlayer.War_Style == E_WarType.War_Guest)
                                    {
                                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此戰鬥無法使用", 2f);
                                        return bFightCaller;
                                    }
                                    // The scene's LimitType wizardry bit blocks use without a
                                    // message.
                                    if ((DataMgrs.SceneData.FindOne(inGamePlayer.SceneNum).LimitType & (int)E_Limit_Property.Limit_Pro_Wizardry) != 0)
                                    {
                                        return bFightCaller;
                                    }
                                    for (int i = 1; i <= 4; ++i)
                                    {
                                        for (int j = 1; j <= 4; ++j)
                                        {
                                            COneFighterInfo rFi = WL.GameManager.FightManage.GetFighterInfo((byte)i, (byte)j);
                                            if (rFi.WarStyle == 2)
                                            {
                                                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此戰鬥無法使用", 2f);
                                                return bFightCaller;
                                            }
                                        }
                                    }

                                }
                                // A nonzero special-effect kind is stored in
                                // ThingManage.UseSpecKindType instead of using the item. This
                                // happens only out of battle and while UsedPiano is false.
                                if (DataMgrs.ItemData.IsSpecEffectItem(SkillID) != 0)   //打鐵趁熱
                                {
                                    if (inGamePlayer.War_Style != 0)
                                    {
                                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("戰鬥中無法使用", 1f);
                                        return bFightCaller;
                                    }
                                    if (inGamePlayer.UsedPiano)
                                    {
                                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("無法使用", 1f);
                                        return bFightCaller;
                                    }
                                    WL.GameManager.ThingManage.UseSpecKindType = DataMgrs.ItemData.IsSpecEffectItem(SkillID);
                                    return bFightCaller;
                                }
                                // These specific IDs are refused or accepted here, but none of
                                // them is used from the bar; each path returns false.
                                if (SkillID == 34325)   //寵物燘屋
                                {
                                    if (gGameRuleFunc.IsFurSysSceneNum(inGamePlayer.SceneNum))
                                    {
                                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("在家不可使用", 2f);
                                        return bFightCaller;
                                    }
                                    if (inGamePlayer.War_Style != 0)
                                    {
                                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("戰鬥中不可使用", 2f);
                                        return bFightCaller;
                                    }
                                    return bFightCaller;
                                }
                                if (SkillID == 34376)   //洗牌牌
                                {
                                    return bFightCaller;
                                }
                                if (SkillID == 34377)   //撲到牌
                                {
                                    return bFightCaller;
                                }
                                if (SkillID == 34399)   //魔法書
                                {
                                    return bFightCaller;
                                }
                                if (DataMgrs.ItemData.IsPresentItem(SkillID) != 0)
                                {
                                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("快捷列無法使用禮盒", 1.5f);
                                    return bFightCaller;
                                }
                                if (DataMgrs.ItemData.IsCanChangeCareer(SkillID))
                                {
                                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("無法在快捷列使用該物品", 1.5f);
                                    return bFightCaller;
                                }
                                if (DataMgrs.ItemData.IsEmotionItem(SkillID) != 0)
                                {
                                    return bFightCaller;
                                }
                                // Remaining non-traffic items go through UI_ItemForm.UseItem with
                                // the argument 99. Traffic-exchange items break out to the shared
                                // tail, where their vehicle is checked.
                                if (!DataMgrs.ItemData.IsTrafficExchangeItem(SkillID))
                                {
                                    #region 正規使用方式
                                    Game.Logic.UIHandle.UI_ItemForm.UseItem((byte)ItemIndex, 99);
                                    #endregion
                                    return bFightCaller;
                                }
                                break;
                            }
                        case (int)E_ItemSpecialAbility.ItemSpecial_TouchItem:
                        case (int)E_ItemSpecialAbility.ItemSpecial_LvUpEQ:
                            {

                                break;
                            }
                        case (int)E_ItemSpecialAbility.AstroItem:
                            {
                                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("煙火效果", 1.5f);
                                return bFightCaller;
                            }
                        case (int)E_ItemSpecialAbility.ItemSpecial_Change:
                            {

                                break;
                            }
                        case (int)E_ItemSpecialAbility.ItemSpecial_Invokevigor:
                            {
                                Game.Logic.UIHandle.UI_ItemForm.UseItem((byte)ItemIndex, 99);
                                return bFightCaller;
                            }
                        case (int)E_ItemSpecialAbility.ItemSpecial_WarCarPolin:
                            {
                                if (inGamePlayer.War_Style != 0)
                                {
                                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("戰鬥中無法使用", 1f);
                                    return bFightCaller;
                                }
                                if (inGamePlayer.TrafficID == 0)
                                {
                                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("未搭乘交通工具，無法使用", 1f);
                                    return bFightCaller;
                                }
                                // The fuel must match either the first or the second Value of the
                                // item data for the vehicle the player is riding.
                                if (inGamePlayer.Thing[ItemIndex].ID != DataMgrs.ItemData.GetOneItem(inGamePlayer.TrafficID).Value[0] && inGamePlayer.Thing[ItemIndex].ID != DataMgrs.ItemData.GetOneItem(inGamePlayer.TrafficID).Value[1])
                                {
                                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("所搭乘的交通工具無法使用該燃料", 1.4f);
                                    return bFightCaller;
                                }
                                WL.GameManager.ThingManage.SedUseItem((byte)ItemIndex, 1, 0, 0, 0);
                                return bFightCaller;
                            }
                        case (int)E_ItemSpecialAbility.Convert2Item:
                        case (int)E_ItemSpecialAbility.ItemSpecial_ConvertByMakeItem:
                            {
                                if (inGamePlayer.War_Style != 0)
                                {
                                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("戰鬥中無法使用", 1f);
                                    return bFightCaller;
                                }

                                WL.GameManager.ThingManage.SedUseItem((byte)ItemIndex, 1, 0, 0, 0);
                                return bFightCaller;
                            }
                        case (int)E_ItemSpecialAbility.ItemSpecial_Effect:
                            {
                                return bFightCaller;
                            }
                        case (int)E_ItemSpecialAbility.ItemSpecial_CallFNPC:
                            {
                                if (Game.Logic.UIHandle.UI_AutoPlayForm != null)
                                {
                                    Game.Logic.UIHandle.UI_AutoPlayForm.TriggerAppear();
                                }
                                return bFightCaller;
                            }
                        case (int)E_ItemSpecialAbility.ItemSpecial_ReserveExpLv:
                            {
                                break;
                            }
                        #endregion
                        // Handles items whose ability isn't listed above. A camp is refused during
                        // auto-gathering, and anything else goes to UI_ItemForm.UseItem; fishing
                        // tools use the overload that takes the index as an int.
                        default:
                            #region 快捷秘技要不是急救包空了就會卡在這(沒有特殊屬性)
                            if (DataMgrs.ItemData.IsCamp(SkillID) && inGamePlayer.isAutoGather)
                            {
                                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("自動採集中，無法使用帳篷", 1f);
                                return bFightCaller;
                            }
                            if(DataMgrs.ItemData.IsFishingTool(SkillID)!= 0)
                            {
                                Game.Logic.UIHandle.UI_ItemForm.UseItem(ItemIndex, 99);
                            }
                            else
                            {
                                Game.Logic.UIHandle.UI_ItemForm.UseItem((byte)ItemIndex, 99);
                            }
                            return bFightCaller;
                            #endregion
                    }

                    // Shared tail for items that broke out of the switch. Out of battle, FightItem
                    // items are refused, traffic-exchange items are converted after checks, and
                    // any other item waits for a target click. In battle, the item is queued for
                    // the chosen fighter.
                    if (inGamePlayer.War_Style == E_WarType.War_None)
                    {
                        if (OneItem.Kind == (int)E_Itemkind.FightItem)
                        {
                            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("[ " + OneItem.Name.ToString() + " ]僅能在戰鬥中使用", 1.5f);
                            return bFightCaller;
                        }
                        #region 非戰鬥中使用道具
                        if (DataMgrs.ItemData.IsTrafficExchangeItem(SkillID))
                        {
                            // MapKind is reused to hold the target vehicle ID. A value of 0 means
                            // no vehicle, and FindEmpty returning 0 means there is no free bag
                            // space for it.
                            MapKind = DataMgrs.ItemData.TrafficExchangeItemToTrafficId(SkillID);
                            if (MapKind == 0)
                            {
                                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("目前無法兌換交通工具", 2f);
                                return bFightCaller;
                            }
                            if (WL.GameManager.ThingManage.FindEmpty((ushort)MapKind) == 0)
                            {
                                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("身上空間不足", 2f);
                                return bFightCaller;
                            }
                            if (DataMgrs.ItemData.IsVictor(SkillID) || DataMgrs.ItemData.IsWizardly(SkillID))
                            {
                                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("[ " + OneItem.Name.ToString() + " ]僅能在戰鬥中使用", 1.5f);
                                return bFightCaller;
                            }
                            WL.GameManager.ThingManage.SedUseItem((byte)ItemIndex, 1, 0, 0, 0);
                        }
                        else
                        {
                            // Hot_Id and HotKey_Kind now describe the pending use. ClickPlayer or
                            // ClickFollowNpc sends it, and ReturnHotState cancels it.
                            HotKeyState = Game.Type.E_HotKeyState.Choosing;
                            Hot_Id = SkillID;
                            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("請選擇目標", 3f);
                        }
                        #endregion
                    }
                    else
                    {
                        // Without a chosen fighter nothing is queued, yet the method still returns
                        // true.
                        if (CFightUI.Instance.CurrentChooseFighter != null)
                            WL.GameManager.FightManage.SetConItem((ushort)inGamePlayer.Thing[ItemIndex].ID, ItemIndex);
                    }
                    bFightCaller = true;
                    return bFightCaller;
                }
            }
            #endregion
            #region 使用技能
            // Skill use in battle needs a chosen fighter; MapKind carries the skill ID through
            // these checks.
            if (inGamePlayer.War_Style != 0 && HotKeyAry[m_iCurrentPage, byIdx].Kind == 2)
            {
                if (CFightUI.Instance != null && CFightUI.Instance.CurrentChooseFighter != null)
                {
                    CFightUnit rFu = CFightUI.Instance.CurrentChooseFighter;
                    MapKind = SkillID;
                    // While the chosen fighter has the Wizbane effect in either faint slot, a
                    // skill passes only if its fight way appears in forbiddenFlag. Five specific
                    // IDs are refused even then.
                    if (rFu.FaintStatus == (int)E_EffectKind.Wizbane || rFu.Faint2Status == (int)E_EffectKind.Wizbane)
                    {
                        int[] forbiddenFlag = {
												 (int) E_SkillType.SkillType_Intergration,                  //(1)
                                                 (int) E_SkillType.SkillType_AddHurtToSelf,                 //(2)
												 (int) E_SkillType.SkillType_SpSkill,                       //(10
												 (int) E_SkillType.SkillType_CallHunt,                      //(11
												 (int) E_SkillType.SkillType_ClickSelf,                     //(12)
												 (int) E_SkillType.SkillType_FindEnemy,                     //(13)
                                                 (int) E_SkillType.SkillType_CallHelper                     //(20)
											 };
                        /* 允許使用 */ 
                        if (!forbiddenFlag.Contains<int>(DataMgrs.SkillData.GetFightWay(SkillID)))
                        {
                            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("該技能封印中,無法使用", 1.2f);
                            return bFightCaller;
                        }
                        if(SkillID == 15222 || SkillID == 15225 || SkillID == 25067 || SkillID == 15166 || SkillID ==25147)
                        {
                            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("該技能封印中,無法使用", 1.2f);
                            return bFightCaller;
                        }
                    }
                    // A skill for which IsRestrainGoddess is true is refused without a message.
                    if (WL.GameManager.FightManage.IsRestrainGoddess(SkillID)) //非遺棄女神專屬技能
                    {
                        return bFightCaller;
                    }
                    #region 必須裝備相關武器方可使用
                    // These skill IDs need a compatible weapon. The same list is remapped to 15003
                    // out of battle and when a slot is set.
                    bool Ch = false;
                    switch (SkillID)
                    {
                        case 12049:
                        case 12051:
                        case 12053:
                        case 11075:
                        case 11076:
                        case 11077:
                        case 11078:
                        case 15038:
                        case 15039:
                        case 15040:
                        case 15041:
                        case 11182:
                        case 11183:
                        case 12036:
                        case 15060:
                            {
                                Ch = true;
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                    // The weapon in Equip[3] goes through CheckSpecSkill only when its kind is at
                    // or below Gun, or is Wand_Uni; other weapon kinds skip the check.
                    if (Ch)
                    {
                        ushort Weapon = 0;
                        Weapon = WL.InGamePlayer.Equip[3].ID;
                        COneItemData Item = DataMgrs.ItemData.GetOneItem(Weapon);
                        if (Item.Kind <= (int)E_Itemkind.Gun || Item.Kind == (int)E_Itemkind.Wand_Uni)
                        {
                            if (!gGameRuleFunc.CheckSpecSkill((E_WeaponKind)Item.Kind, (ushort)MapKind))
                            {
                                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("所持武器不適用此技能", 1.2f);
                                return bFightCaller;
                            }
                        }
                    }

                    #endregion
                    // Skill 10001 is selected as 0, and every other ID is selected as itself.
                    if (MapKind == 10001)
                    {
                        CFightUI.Instance.SetCurrentFightChoose(0);
                    }
                    else
                    {
                        CFightUI.Instance.SetCurrentFightChoose((ushort)MapKind);
                    }
                    // A fighter whose current skill is 15003 gets the first skill for the player's
                    // sex and head style instead.
                    if (rFu.CurrentSkillID == 15003)
                    {
                        rFu.SetSkillData((ushort)(DataMgrs.SkillData.FindRoleFirstSkill(inGamePlayer.Sex, inGamePlayer.HeadStyle)));
                    }
                    /* 選擇只能對自己使用的技能 */
                    if (DataMgrs.SkillData.IsOnlyUseOnMySelf((ushort)MapKind))
                    {
                        CFightUI.Instance.SetTarget(CFightUI.Instance.CurrentChooseFighter.Col, CFightUI.Instance.CurrentChooseFighter.Row);
                    }
                }
            }
            #endregion
            // These out-of-battle checks run for any slot that got past the item block while the
            // player is not fighting.
            if (inGamePlayer.War_Style == E_WarType.War_None)
            {
                #region  點選非戰鬥技能
                // Listed weapon skills are looked up as 15003. The key, level and weapon checks
                // below use that skill, while the fight-way and SP checks use the original ID.
                MapKind = SkillID;
                switch (SkillID)
                {
                    case 12049:
                    case 12051:
                    case 12053:
                    case 11075:
                    case 11076:
                    case 11077:
                    case 11078:
                    case 15038:
                    case 15039:
                    case 15040:
                    case 15041:
                    case 11182:
                    case 11183:
                    case 12036:
                    case 15060:
                        {
                            MapKind = 15003;
                            break;
                        }
                }
                COneSkillData OneSkill = DataMgrs.SkillData.FindOne((ushort)MapKind);
                // Out of battle, only the PetToGrid, GridToPet and WorkSkill fight ways are
                // allowed.
                if (DataMgrs.SkillData.FindOne(SkillID).FightWay != (int)E_SkillType.SkillType_PetToGrid
                    && DataMgrs.SkillData.FindOne(SkillID).FightWay != (int)E_SkillType.SkillType_GridToPet 
                    && DataMgrs.SkillData.FindOne(SkillID).FightWay != (int)E_SkillType.SkillType_WorkSkill)
                {
                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("該技能只能在戰鬥中使用", 1.2f);
                    return bFightCaller;
                }
                if(SkillID == 17011) //從身上分解
                {
                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("該技能只能在戰鬥中使用", 1.2f);
                    return bFightCaller;
                }
                // Key 0 means the lookup found nothing; otherwise Key indexes the player's skill
                // table.
                if (OneSkill.Key == 0)
                {
                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("無法使用該技能", 1.5f);
                    return bFightCaller;
                }
                if (inGamePlayer.Skill[OneSkill.Key].Lv <= 0)
                {
                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("無法使用該技能", 1.5f);
                    return bFightCaller;
                }
                if (inGamePlayer.GetAttr(E_AttrKind.Sp) < DataMgrs.SkillData.FindOne(SkillID).ReduceSP)
                {
                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("SP不足", 1.2f);
                    return bFightCaller;
                }
                // For 15003, the player's Equip[2] must be the initial slot-2 equipment for their
                // sex and head style, and the message names that item.
                bool ch = false;
                switch (MapKind)
                {
                    case 15003:
                        {

                            ch = true;
                            break;
                        }
                    default:
                        break;
                }
                if (ch && inGamePlayer.Equip[2].ID != Game.Const.gRoleConst.InitialEquip[gGameRuleFunc.GetInitialEquipIdx(inGamePlayer.Sex, inGamePlayer.HeadStyle), 2])
                {
                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("使用[" + DataMgrs.SkillData.FindOne(SkillID).Name.ToString() + "]需裝備[" + DataMgrs.ItemData.GetName(Game.Const.gRoleConst.InitialEquip[gGameRuleFunc.GetInitialEquipIdx(inGamePlayer.Sex, inGamePlayer.HeadStyle), 2]) + "]", 1.5f);
                    return bFightCaller;
                }
                // The resolved ID, which is 15003 for remapped skills, is kept in Hot_Id for a
                // later target click.
                Hot_Id = (ushort)MapKind;
                #endregion
            }
            return true;
        }
        catch(System.Exception ex)
        {
            WL.DebugLog.AddErrLog(this, ex);
        }
        return bFightCaller;
    }
    /// <summary>
    /// Highlights slot idx: 0 hides all six, 255 shows all six, 1..6 shows only that slot, and any
    /// other value changes nothing. While m_bNeedShow is false, nothing changes.
    /// </summary>
    private void ShowSelectedGrid(byte idx)
    {
        if (!m_bNeedShow)
            return;

        if (idx == 0)
        {
            for (int i = 1; i <= 6; i++)
            {
                g_Func.SetGOActive(SelectedSprits[i].gameObject, false);
            }
        }
        else if (idx == 255)
        {
            for (int i = 1; i <= 6; i++)
            {
                g_Func.SetGOActive(SelectedSprits[i].gameObject, true);
            }
        }
        else if (idx > 0 && idx <= 6)
        {
            for (int i = 1; i <= 6; i++)
            {
                if (i != idx)
                {
                    g_Func.SetGOActive(SelectedSprits[i].gameObject, false);
                }
                else if (i == idx)
                {
                    g_Func.SetGOActive(SelectedSprits[i].gameObject, true);
                }
            }
        }
    }
    /// <summary>
    /// 最小化
    /// </summary>
    public void Minimize()
    {
        // Hides the background and shows the small maximize object, whose button is placed at the
        // background's position plus v_MaxMinPosFix. The Unity object checks also skip destroyed
        // objects.
        bMaxmize = false;
        if (Go_Maxmize != null)
        {
            g_Func.SetGOActive(Go_Maxmize, true);
        }
        if (Tf_BgHotKey != null)
        {
            g_Func.SetGOActive(Tf_BgHotKey.gameObject, false);
        }
        if (Btn_Maxmize && Tf_BgHotKey)
        {
            Btn_Maxmize.transform.localPosition = Tf_BgHotKey.transform.localPosition + v_MaxMinPosFix;
        }
    }
    /// <summary>
    /// 宣告一號格子事件串
    /// </summary>
    void FirstGridInitDelg()
    {
        // Adds the click hook to the template's trigger, passing the template itself. OnCreateDo
        // adds the trigger before calling this, so it is present on that path.
        UIEventTrigger uiEvtTri = go_HotKeyGrid.GetComponent<UIEventTrigger>();
        if (uiEvtTri != null)
        {
            EventDelegate EvntDegt = new EventDelegate(this, "onClickDo");
            EvntDegt.parameters[0] = new EventDelegate.Parameter(go_HotKeyGrid, "gameObject");
            uiEvtTri.onClick.Add(EvntDegt);
        }
    }
    #endregion

    #region 快捷列
    /// <summary>
    /// 設置快捷列(封包過來)
    /// </summary>
    /// <param name="WhitchKind">道具or技能，1, 2</param>
    /// <param name="ID">道具or技能的ID</param>
    /// <param name="iHotIdx">道具or技能的快捷位置idx</param>
    /// <returns></returns>
    public bool SetHotKey(Game.Type.E_HotKeyKind WhitchKind, int ID, int iHotIdx = 0)
    {
        // Stores an item or skill in a slot, using the selected slot when iHotIdx is 0. It then
        // redraws the page and shows the success message unless an item was refused. It returns
        // true in every case; SetThingHotKey's result only decides whether the message appears.
        bool success = true;
        if (iHotIdx == 0)
        {
            iHotIdx = byCurrSelectedIdx;
        }
        switch (WhitchKind)
        {
            case E_HotKeyKind.HotKey_Item:
                success = SetThingHotKey(iHotIdx, ID);
                break;
            case E_HotKeyKind.HotKey_Skill:
                SetSkillHotKey(iHotIdx, ID);
                break;
        }
        // The redraw uses the stored follower index while fighting and the skill form's index
        // otherwise, so greyed states stay current.
        if (WL.IsFighting)
        {
            ShowHotImg(m_iTempFightFIndex);
        }
        else
        {
            ShowHotImg(Game.Logic.UIHandle.UI_SkillForm.NowHumIdx);
        }
        if (success)
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("設置快捷鍵成功", 2f);
        return true;
    }
    /// <summary>
    /// 將該有效道具設置於適當的快捷Idx內
    /// </summary>
    /// <param name="iKeyIdx">欲置入的快捷idx</param>
    /// <param name="iaItemID">道具ID編號</param>
    /// <param name="bSendToServer">結算發送伺服器?</param>
    /// <param name="iPage">快捷頁數</param>
    /// <returns></returns>
    public bool SetThingHotKey(int iKeyIdx, int iaItemID, bool bSendToServer = true, int iPage = -1)
    {
        // Puts an item into a slot only if the player carries it and its type is allowed. It
        // returns false silently when the item isn't in bag slots 1..50, and with a message when
        // the type is refused. A page of -1 means the current page, and sending is optional so
        // that server records are not sent back.
        bool bItemInBag = false;
        bool bShowHelp = false;
        Cplayer inGamePlayer = WL.InGamePlayer;
        COneItemData OneItem = DataMgrs.ItemData.GetOneItem(iaItemID);

        if (iPage == -1)
        {
            iPage = m_iCurrentPage;
        }

        for (int i = 1; i <= 50; i++)       //道具為1~50號
        {
            if (inGamePlayer.Thing[i].ID == iaItemID)   //確認道具攜帶的ID是否吻合酷鍵內道具
            {
                bItemInBag = true;
                break;
            }
        }
        if (!bItemInBag)
        {
            return false;
        }

        //道具為不可被覆蓋
        if (!DataMgrs.ItemData.GetCanOverlap((ushort)iaItemID))
        {
            bShowHelp = true;
        }

        //萬用小飛俠
        if (DataMgrs.ItemData.IsForgetItem((ushort)iaItemID) > 0)
        {
            bShowHelp = true;
        }

        //禮盒
        if (OneItem.SpecialAbility == (int)E_ItemSpecialAbility.ItemSpecial_CanOpenItem)
        {
            bShowHelp = true;
        }

        //上傳照片到木箱
        if (DataMgrs.ItemData.IsPresentItem((ushort)iaItemID) != 0)
        {
            bShowHelp = true;
        }

        //流浪砲彈
        if (DataMgrs.ItemData.IsAlderfly(iaItemID))
        {
            bShowHelp = true;
        }

        // KungDoll and FillBottle items clear the mark. Because of the else-if, a FillBottle item
        // skips the refusal test entirely, and any other marked item is placed only if IsEmergency
        // holds. For example, a marked emergency item is placed, but a marked non-emergency item
        // is refused.
        if (DataMgrs.ItemData.IsKungDoll((ushort)iaItemID))
        {
            bShowHelp = false;
        }
        //空瓶子
        if (DataMgrs.ItemData.IsFillBottle((ushort)iaItemID))
        {
            bShowHelp = false;
        }
        //緊急道具
        else if (bShowHelp && !DataMgrs.ItemData.IsEmergency((ushort)iaItemID))
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此物無法放置", 1f);
            return false;
        }

        SetHotKeyAry((ushort)iaItemID, (byte)iKeyIdx, (byte)E_HotKeyKind.HotKey_Item, (byte)iPage);

        if (bSendToServer)
            SendSetHotkey((byte)E_HotKeyKind.HotKey_Item, (ushort)iaItemID, (byte)iKeyIdx, (byte)iPage);
        return true;
    }
    /// <summary>
    /// 將該有效技能設置於適當的快捷Idx內
    /// </summary>
    /// <param name="iKeyIdx">欲置入的快捷idx</param>
    /// <param name="iSkillID">技能ID編號</param>
    /// <param name="bSendToServer">結算發送伺服器?</param>
    /// <param name="iPage">快捷頁數</param>
    public void SetSkillHotKey(int iKeyIdx, int iSkillID, bool bSendToServer = true, int iPage = -1)
    {
        // Puts a skill into a slot unless neither the player nor any follower has it; 10001 and
        // 60021 skip that test. isNullNum counts two failures: the player's level for the skill is
        // 0 or less, and no follower's skill slots 1..3 hold it. Reaching 2 returns without
        // storing or sending.
        int isNullNum = 0, isNullGoddess = 0, OrderFNpcIdx = 0;
        Cplayer inGamePlayer = WL.InGamePlayer;

        if (iPage == -1)
        {
            iPage = m_iCurrentPage;
        }
        if (iSkillID != 10001 && iSkillID != 60021)
        {
            switch (iSkillID)
            {
                case 12049:
                case 12051:
                case 12053:
                case 11075:
                case 11076:
                case 11077:
                case 11078:
                case 15038:
                case 15039:
                case 15040:
                case 15041:
                case 11182:
                case 11183:
                case 12036:
                case 15060:
                    {
                        // Listed weapon skills become 15003. The player-level test then runs on
                        // 15003, after which 15003 is replaced by the first skill for the player's
                        // sex and head style, so the slot stores that ID.
                        iSkillID = 15003;
                        break;
                    }
            }
            if (inGamePlayer.Skill[DataMgrs.SkillData.FindOne((ushort)iSkillID).Key].Lv <= 0)
            {
                isNullNum++;
            }
            if (iSkillID == 15003)
            {
                iSkillID = DataMgrs.SkillData.FindRoleFirstSkill(inGamePlayer.Sex, inGamePlayer.HeadStyle);
            }
            // Counts checked follower slots that don't match; the inner break stops at a match, so
            // the total reaches FollowNpcNum*3 only when no follower holds the skill. With two
            // followers and no match, it gives 6 = 2*3; a match in follower 1's second slot gives
            // 1 + 3 = 4. A null follower entry still adds 3, and with no followers 0 = 0 counts as
            // a failure.
            for (int i = 1; i <= inGamePlayer.FollowNpcNum; i++)
            {
                OrderFNpcIdx = inGamePlayer.FindOrderFNpc(i);
                for (int j = 1; j <= 3; j++)
                {
                    if (inGamePlayer.Npc[OrderFNpcIdx] != null)
                    {
                        if (DataMgrs.NpcData.FindOne(inGamePlayer.Npc[OrderFNpcIdx].ID).Skill[j] == iSkillID)
                        {
                            break;
                        }
                    }
                    isNullGoddess++;
                }
            }
            if (isNullGoddess == inGamePlayer.FollowNpcNum * 3)
            {
                isNullNum++;
            }
            if (isNullNum == 2) { return; }
        }
        SetHotKeyAry((ushort)iSkillID, (byte)iKeyIdx, (byte)E_HotKeyKind.HotKey_Skill, (byte)iPage);
        if (bSendToServer)
            SendSetHotkey((byte)E_HotKeyKind.HotKey_Skill, (ushort)iSkillID, (byte)iKeyIdx, (byte)iPage);
    }
    /// <summary>
    /// 顯示該快捷列的道具/技能圖示
    /// </summary>
    /// <param name="iFNPCidx">玩家Idx="0"，女神Idx="1"or"2"or"3"</param>
    public void ShowHotImg(int iFNPCidx = 0)
    {
        // Remembers whose skills to test, then redraws slots 1..6 of the current page. A slot
        // whose Kind is neither item nor skill is drawn empty.
        m_iTempFightFIndex = iFNPCidx;
        for (int i = 1; i <= 6; i++)
        {
            if (HotKeyAry[m_iCurrentPage, i].Kind == (int)E_HotKeyKind.HotKey_Item)
            {
                SetHotKeyImg((byte)i, (byte)E_HotKeyKind.HotKey_Item, HotKeyAry[m_iCurrentPage, i].ID, iFNPCidx);
            }
            else if (HotKeyAry[m_iCurrentPage, i].Kind == (int)E_HotKeyKind.HotKey_Skill)
            {
                SetHotKeyImg((byte)i, (byte)E_HotKeyKind.HotKey_Skill, HotKeyAry[m_iCurrentPage, i].ID, iFNPCidx);
            }
            else
            {
                SetHotKeyImg((byte)i, 0, HotKeyAry[m_iCurrentPage, i].ID, iFNPCidx);
            }
        }
    }
    /// <summary>
    /// 顯示該快捷列的道具/技能圖示
    /// </summary>
    /// <param name="byIdx">group atlas[] Index</param>
    /// <param name="byKind">道具=1 技能=2</param>
    /// <param name="uID">道具or技能ID</param>
    /// <param name="iFNPCidx">玩家Idx="0"，女神Idx="1"or"2"or"3"</param>
    private void SetHotKeyImg(byte byIdx, byte byKind, ushort uID, int iFNPCidx = 0)
    {
        // Draws one slot's icon and sets that slot's IsCanUse on the current page. It also mirrors
        // the icon into the matching hotkey sprites of the item and skill forms when they exist,
        // and does nothing until the form object is loaded.
        if (!FShowObj)
            return;

        Cplayer inGamePlayer = WL.InGamePlayer;

        bool b = false;
        ushort i;
        switch (byKind)
        {
            case 1:
                {

                    // The small-picture number picks both the atlas and the sprite name, and
                    // HotSpriteNames records the atlas name that CheckInHotKeyAtlas compares. Item
                    // slots are always marked usable.
                    i = DataMgrs.ItemData.GetItemSmallPic(uID);
                    HotSprits[byIdx].atlas = WL.GameManager.AtlasManager.GetAtlas_Item(HotSprits[byIdx], i);
                    HotSpriteNames[byIdx] = "Atlas_Item_" + i;
                    //快捷列1，快捷頁也需要改
                    if (Game.Logic.UIHandle.UI_ItemForm.HotSprits[byIdx] != null)
                    {
                        Game.Logic.UIHandle.UI_ItemForm.HotSprits[byIdx].atlas = WL.GameManager.AtlasManager.GetAtlas_Item(Game.Logic.UIHandle.UI_ItemForm.HotSprits[byIdx], i);
                        Game.Logic.UIHandle.UI_ItemForm.HotSprits[byIdx].spriteName = i.ToString();
                    }
                    if (Game.Logic.UIHandle.UI_SkillForm.HotSprits[byIdx] != null)
                    {
                        Game.Logic.UIHandle.UI_SkillForm.HotSprits[byIdx].atlas = WL.GameManager.AtlasManager.GetAtlas_Item(Game.Logic.UIHandle.UI_SkillForm.HotSprits[byIdx], i);
                        Game.Logic.UIHandle.UI_SkillForm.HotSprits[byIdx].spriteName = i.ToString();
                    }
                    HotSprits[byIdx].spriteName = i.ToString();
                    HotSprits[byIdx].MakePixelPerfect();
                    HotSprits[byIdx].transform.localPosition = v_ItemPicFix;
                    HotSprits[byIdx].transform.localScale = new Vector3(1.6f, 1.6f, 1.6f);
                    HotKeyAry[m_iCurrentPage, byIdx].IsCanUse = true;

                    break;
                }
            case 2:
                {
                    i = DataMgrs.SkillData.GetSkillIcon(uID);

                    HotSprits[byIdx].atlas = WL.GameManager.AtlasManager.GetAtlas_Skills();
                    HotSpriteNames[byIdx] = string.Empty;
                    if (Game.Logic.UIHandle.UI_ItemForm.HotSprits[byIdx] != null)
                    {
                        Game.Logic.UIHandle.UI_ItemForm.HotSprits[byIdx].atlas = WL.GameManager.AtlasManager.GetAtlas_Skills();
                    }
                    if (Game.Logic.UIHandle.UI_SkillForm.HotSprits[byIdx] != null)
                    {
                        Game.Logic.UIHandle.UI_SkillForm.HotSprits[byIdx].atlas = WL.GameManager.AtlasManager.GetAtlas_Skills();
                    }
                    // These three icon numbers use a capital "Icon_sk" name and are always usable.
                    // Other skills use "icon_sk" plus the number plus "s", with "_g" appended when
                    // the skill is unusable in battle.
                    if (i == 60021 || i == 60022 || i == 60041)
                    {
                        HotSprits[byIdx].spriteName = "Icon_sk" + i.ToString() + "s";
                        if (Game.Logic.UIHandle.UI_ItemForm.HotSprits[byIdx] != null)
                        {
                            Game.Logic.UIHandle.UI_ItemForm.HotSprits[byIdx].spriteName = "Icon_sk" + i.ToString() + "s";
                        }
                        if (Game.Logic.UIHandle.UI_SkillForm.HotSprits[byIdx] != null)
                        {
                            Game.Logic.UIHandle.UI_SkillForm.HotSprits[byIdx].spriteName = "Icon_sk" + i.ToString() + "s";
                        }
                        HotKeyAry[m_iCurrentPage, byIdx].IsCanUse = true;
                    }
                    else
                    {
                        // Out of battle, every skill is usable. In battle, a player skill is
                        // checked against learned keys 1..500, and a follower's skill against its
                        // level in that follower's skill list.
                        if (inGamePlayer.War_Style != 0)
                        {
                            if (iFNPCidx == 0)
                            {
                                // A learned key whose ID equals uID makes the skill usable. For
                                // the listed weapon skills, a learned key that maps to 15003 also
                                // counts; any other non-match continues the scan.
                                for (ushort q = 1; q <= 500; q++)
                                {
                                    if (inGamePlayer.Skill[q].Lv == 0)
                                        continue;
                                    ushort r = DataMgrs.SkillData.FindIdByKey(q);
                                    if (r == uID)
                                    {
                                        b = true;
                                        break;
                                    }
                                    switch (uID)
                                    {
                                        case 12049:
                                        case 12051:
                                        case 12053:
                                        case 11075:
                                        case 11076:
                                        case 11077:
                                        case 11078:
                                        case 15038:
                                        case 15039:
                                        case 15040:
                                        case 15041:
                                        case 11182:
                                        case 11183:
                                        case 12036:
                                        case 15060:
                                            break;
                                        default:
                                            continue;
                                    }
                                    if (r == 15003)
                                        b = true;
                                    else
                                        continue;
                                }
                                if (b)
                                {
                                    HotSprits[byIdx].spriteName = "icon_sk" + i.ToString() + "s";
                                    HotKeyAry[m_iCurrentPage, byIdx].IsCanUse = true;
                                }
                                else
                                {
                                    HotSprits[byIdx].spriteName = "icon_sk" + i.ToString() + "s_g";
                                    HotKeyAry[m_iCurrentPage, byIdx].IsCanUse = false;
                                }
                            }
                            else
                            {
                                // rAt is the position FindNpcSkill returns for uID in the
                                // follower's skill list, used to read that skill's level.
                                int rAt = DataMgrs.NpcData.FindNpcSkill(inGamePlayer.Npc[iFNPCidx].ID, uID);
                                if (inGamePlayer.Npc[iFNPCidx].Skills[rAt].Lv > 0)
                                    b = true;
                                if (b)
                                {
                                    HotSprits[byIdx].spriteName = "icon_sk" + i.ToString() + "s";
                                    HotKeyAry[m_iCurrentPage, byIdx].IsCanUse = true;
                                }
                                else
                                {
                                    HotSprits[byIdx].spriteName = "icon_sk" + i.ToString() + "s_g";
                                    HotKeyAry[m_iCurrentPage, byIdx].IsCanUse = false;
                                }
                            }
                        }
                        else
                        {
                            HotSprits[byIdx].spriteName = "icon_sk" + i.ToString() + "s";
                            HotKeyAry[m_iCurrentPage, byIdx].IsCanUse = true;
                        }
                        // The mirrored sprites in the other forms always get the normal name, even
                        // when this slot is greyed out.
                        if (Game.Logic.UIHandle.UI_ItemForm.HotSprits[byIdx] != null)
                        {
                            Game.Logic.UIHandle.UI_ItemForm.HotSprits[byIdx].spriteName = "icon_sk" + i.ToString() + "s";
                        }
                        if (Game.Logic.UIHandle.UI_SkillForm.HotSprits[byIdx] != null)
                        {
                            Game.Logic.UIHandle.UI_SkillForm.HotSprits[byIdx].spriteName = "icon_sk" + i.ToString() + "s";
                        }
                    }
                    HotSprits[byIdx].transform.localPosition = v_SkillPicFix;
                    HotSprits[byIdx].MakePixelPerfect();
                    // Skill icons are scaled to 1.8 and item icons to 1.6, after MakePixelPerfect
                    // sets the native size.
                    HotSprits[byIdx].transform.localScale = new Vector3(1.8f, 1.8f, 1.8f);
                    break;
                }
            default:
                {
                    // An empty slot clears the atlas so nothing is drawn, and counts as usable.
                    HotSprits[byIdx].atlas = null;
                    HotKeyAry[m_iCurrentPage, byIdx].IsCanUse = true;
                    if (Game.Logic.UIHandle.UI_ItemForm.HotSprits[byIdx] != null)
                    {
                        Game.Logic.UIHandle.UI_ItemForm.HotSprits[byIdx].atlas = null;
                    }
                    if (Game.Logic.UIHandle.UI_SkillForm.HotSprits[byIdx] != null)
                    {
                        Game.Logic.UIHandle.UI_SkillForm.HotSprits[byIdx].atlas = null;
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// 快捷列設置
    /// </summary>
    /// <param name="uID">道具OR技能的ID</param>
    /// <param name="byKeyIdx">將该道具置入快捷列的idx</param>
    /// <param name="byKind">快捷列種類(1道具 2技能)</param>
    private void SetHotKeyAry(ushort uID, byte byKeyIdx, byte byKind, byte byCurrentPage)
    {
        // Writes the table directly, so page and slot must lie within the [4,9] bounds.
        HotKeyAry[byCurrentPage, byKeyIdx].ID = uID;
        HotKeyAry[byCurrentPage, byKeyIdx].Kind = byKind;
    }
    /// <summary>
    /// 取得这个快捷栏的具体详情
    /// </summary>
    /// <param name="byIdx">快捷第几格的</param>
    /// <returns></returns>
    public THotKey GetHotKeyAry(byte byIdx)
    {
        THotKey tHotKey;
        tHotKey = new THotKey();
        // An out-of-range page or slot returns a fresh default THotKey instead of reading the
        // table; for example, any slot of 9 or higher gets the default.
        if (m_iCurrentPage >= HotKeyAry.GetLength(0))
        {
            return tHotKey;
        }
        if (byIdx >= HotKeyAry.GetLength(1))
        {
            return tHotKey;
        }
        tHotKey = HotKeyAry[m_iCurrentPage, byIdx];
        return tHotKey;
    }
    /// <summary>
    /// 通告server其快捷栏置入资料
    /// </summary>
    /// <param name="byKind">道具OR技能</param>
    /// <param name="uID">道具OR技能的ID</param>
    /// <param name="byHotidx">快捷列idx</param>
    /// <param name="byPage">快捷页数</param>
    public void SendSetHotkey(byte byKind, ushort uID, byte byHotidx, byte byPage)
    {
        // Packs kind, ID, page and slot in that order, with page before slot unlike the parameter
        // order, and sends them with the codes 40 and 1. ReceiveData reads records in the same
        // field order.
        string SendStr = CBaseConnect.ByteToChar(byKind) + CBaseConnect.WordToChar(uID) + CBaseConnect.ByteToChar(byPage) + CBaseConnect.ByteToChar(byHotidx);
        WL.GameManager.FConnect.SedMessage((byte)40, (byte)1, SendStr);
    }
    /// <summary>
    /// 清除该道具/技能快捷圖示
    /// </summary>
    /// <param name="aKeyIdx"></param>
    /// <param name="aCurrentPage"></param>
    public void ClearHotKey(byte aKeyIdx, byte aCurrentPage)
    {
        // The icon is cleared on the current page whatever aCurrentPage says, while the table
        // entry is cleared on aCurrentPage; nothing is sent.
        SetHotKeyImg(aKeyIdx, 0, 0);
        SetHotKeyAry(0, aKeyIdx, 0, aCurrentPage);
    }
    /// <summary>
    /// 清空該快捷列資訊
    /// </summary>
    public void Reset()
    {
        // Empties pages 1..3, slots 1..8, in the table only. Icons are not redrawn and the server
        // is not told.
        for (byte j = 1; j <= 3; j++)
        {
            for (byte i = 1; i <= 8; i++)
                SetHotKeyAry(0, i, 0, j);
        }
    }
    /// <summary>
    /// 快捷資料init，資料來源伺服器
    /// </summary>
    /// <param name="Data"></param>
    public void ReceiveData(string Data)
    {
        byte byKind;    //道具OR技能
        ushort uID;     //道具OR技能的ID
        int HMLth;      //Data長度
        byte iKeyIdx;   //置入Idx快捷欄
        byte byPage;    //快捷页数
        // Number is the read cursor that PacketReadOne advances, starting at 1.
        int Number = 1;
        // Each record is taken as five characters: kind, ID, page and slot. A 16-character string
        // gives (16-1)/5 = 3 records, and the leftover characters are ignored.
        HMLth = (Data.Length - 1) / 5;
        for (int i = 1; i <= HMLth; i++)
        {
            byKind = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref Number);
            uID = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref Number);
            byPage = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref Number);
            iKeyIdx = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref Number);

            // Records are applied without reporting back to the server. The setters' checks drop
            // items that aren't in the bag and skills nobody has, and any other kind is skipped.
            switch (byKind)
            {
                case (int)E_HotKeyKind.HotKey_Item:
                    SetThingHotKey(iKeyIdx, uID, false, byPage);
                    break;
                case (int)E_HotKeyKind.HotKey_Skill:
                    SetSkillHotKey(iKeyIdx, uID, false, byPage);
                    break;
            }
        }
        // Redraws once after all records are applied, for follower index 1.
        ShowHotImg(1);
    }
    /// <summary>
    /// 按中熱狂顯示FNPC
    /// </summary>
    /// <param name="FNPC"></param>
    public void ClickFollowNpc( CFollowNpc FNPC)
    {

        // Completes a pending use on a clicked follower, out of battle and only while Choosing
        // with a kind and ID set. A refusal returns while the state is still Choosing, so another
        // target can be clicked; a successful send ends with ReturnHotState(false).
        bool IsNeedHot;
        Cplayer inGamePlayer = WL.InGamePlayer;
        if (inGamePlayer.War_Style != 0)
        {
            return;
        }
        if (HotKeyState == E_HotKeyState.None)
            return;
        if (HotKey_Kind == 0)
            return;
        if (Hot_Id == 0)
            return;
        switch (HotKey_Kind)
        {
            case 1:
                {
                    UseFIdx = 0;                                    //FNPC索引(玩家為0)
                    // A bag index of 0 means the item is gone, and the click is ignored while the
                    // state stays Choosing.
                    byte Sit = WL.GameManager.ThingManage.FindIDX(Hot_Id, false);
                    if (Sit == 0)
                    {
                        return;
                    }
                    COneItemData ThisItem = DataMgrs.ItemData.GetOneItem(Hot_Id);
                    //*** 特殊道具判斷 ***
                    if (DataMgrs.ItemData.IsFillBottle(Hot_Id))
                    {
                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("使用 " + ThisItem.Name.ToString(), 1.5f);
                        // Fill-bottle items are sent straight away with the follower's Index,
                        // which ends the Choosing state.
                        WL.GameManager.ThingManage.SedUseItem(Sit, 1, FNPC.Index, 0, 0);
                        ReturnHotState(false);
                        return;
                    }
                    IsNeedHot = false;
                    // The item's two attributes decide whether use makes sense: HP or SP below
                    // maximum, faith below 100, or an experience-note item. The first match ends
                    // the scan.
                    for (int j = 0; j <= 1; j++)
                    {
                        switch (ThisItem.Attribute[j])
                        {
                            case (int)E_ItemAttribute.ItemAttribute_AddHP:              //補血包
                                if (FNPC.HP < FNPC.MaxHp)
                                {
                                    IsNeedHot = true;
                                }
                                break;
                            case (int)E_ItemAttribute.ItemAttribute_AddSP:              //補魔包  
                                if (FNPC.SP < FNPC.MaxSp)
                                {
                                    IsNeedHot = true;
                                }
                                break;
                            case (int)E_ItemAttribute.ItemAttribute_Faith:              //信仰補給
                                if (FNPC.Faith < 100)
                                {
                                    IsNeedHot = true;
                                }
                                break;
                            case (int)E_ItemAttribute.ItemAttribute_ReservrExp:         //冒險筆記
                                {
                                    IsNeedHot = true;
                                    break;
                                }
                        }
                        if (IsNeedHot)
                        {
                            break;
                        }
                    }
                    if (!IsNeedHot)
                    {
                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("目前不需要使用", 1.5f);
                        return;
                    }
                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("使用 " + ThisItem.Name.ToString(), 1.5f);
                    break;
                }
            case 2:
                {
                    ushort Far = DataMgrs.SkillData.GetFightWay(Hot_Id);
                    switch (Far)
                    {
                        case (int)E_SkillType.SkillType_GridToPet:      //對目標補魔技
                            {
                                // UseFIdx is only ever assigned 0, so this refuses a follower
                                // whose Index is 0.
                                if (UseFIdx == FNPC.Index)
                                {
                                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("該法術不能對自己使用", 1.2f);
                                    return;
                                }
                                if (inGamePlayer.Npc[FNPC.Index].SP >= inGamePlayer.Npc[FNPC.Index].MaxSp)
                                {
                                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("目前不需要治療", 1.2f);
                                    return;
                                }
                                break;
                            }
                        case (int)E_SkillType.SkillType_PetToGrid:
                            {
                                if (inGamePlayer.Npc[FNPC.Index].HP >= inGamePlayer.Npc[FNPC.Index].MaxHp)
                                {
                                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("目前不需要治療", 1.2f);
                                    return;
                                }
                                break;
                            }
                        case (int)E_SkillType.SkillType_WorkSkill:      //對目標補魔法
                            {
                                if (UseFIdx == FNPC.Index)
                                {
                                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("該法術不能對自己使用", 1.2f);
                                    return;
                                }
                                if (inGamePlayer.Npc[FNPC.Index].HP >= inGamePlayer.Npc[FNPC.Index].MaxHp && inGamePlayer.Npc[FNPC.Index].SP >= inGamePlayer.Npc[FNPC.Index].MaxSp)
                                {
                                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("目前不需要治療", 1.2f);
                                    return;
                                }
                                break;
                            }
                        default:
                            break;
                    }
                    break;
                }
        }
        // The request carries kind, ID, UseFIdx, the FNPC human kind, the follower index and the
        // follower's NPC ID, and is sent with the codes 23 and 20.
        UserID = inGamePlayer.Npc[FNPC.Index].ID;
        Hum_Kind = (byte)E_HumKind.FNPC;
        FIdx = FNPC.Index;
        WL.GameManager.FConnect.SedMessage((byte)23, (byte)20,
            CBaseConnect.ByteToChar((byte)HotKey_Kind) +
            CBaseConnect.WordToChar(Hot_Id) +
            CBaseConnect.ByteToChar(UseFIdx) +
            CBaseConnect.ByteToChar(Hum_Kind) +
            CBaseConnect.ByteToChar(FIdx) +
            CBaseConnect.IntToChar(UserID));
        ReturnHotState(false);
    }
    /// <summary>
    /// Same flow as ClickFollowNpc, with the player as target. Faith items are refused outright,
    /// and the request goes out with the player kind, index 0 and user ID 0.
    /// </summary>
    public void ClickPlayer()
    {

        bool IsNeedHot;
        Cplayer inGamePlayer = WL.InGamePlayer;
        if (inGamePlayer.War_Style != 0)
        {
            return;
        }
        if (HotKeyState == E_HotKeyState.None)
            return;
        if (HotKey_Kind == 0)
            return;
        if (Hot_Id == 0)
            return;
        switch (HotKey_Kind)
        {
            case 1:
                {
                    UseFIdx = 0;                                    //FNPC索引(玩家為0)
                    // A bag index of 0 means the item is gone, and the click is ignored while the
                    // state stays Choosing.
                    byte itemIndex = WL.GameManager.ThingManage.FindIDX(Hot_Id, false);
                    if (itemIndex == 0)
                    {
                        return;
                    }
                    COneItemData ThisItem = DataMgrs.ItemData.GetOneItem(Hot_Id);
                    //*** 特殊道具判斷 ***
                    if (DataMgrs.ItemData.IsFillBottle(Hot_Id))
                    {
                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("使用 " + ThisItem.Name.ToString(), 1.5f);
                        WL.GameManager.ThingManage.SedUseItem(itemIndex, 1, 0, 0, 0);
                        ReturnHotState(false);
                        return;
                    }
                    IsNeedHot = false;
                    for (int j = 0; j <= 1; j++)
                    {
                        switch (ThisItem.Attribute[j])
                        {
                            case (int)E_ItemAttribute.ItemAttribute_AddHP:              //補血包  不可對女神使用
                                if (inGamePlayer.Hp < inGamePlayer.MaxHp)
                                {
                                    IsNeedHot = true;
                                }
                                break;
                            case (int)E_ItemAttribute.ItemAttribute_AddSP:              //補魔包  
                                if (inGamePlayer.Sp < inGamePlayer.MaxSp)
                                {
                                    IsNeedHot = true;
                                }
                                break;
                            case (int)E_ItemAttribute.ItemAttribute_Faith:
                                {
                                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此物品不得對玩家使用", 1.5f);
                                    return;
                                }
                            case (int)E_ItemAttribute.ItemAttribute_ReservrExp:         //冒險筆記
                                {
                                    IsNeedHot = true;
                                    break;
                                }
                        }
                        if (IsNeedHot)
                        {
                            break;
                        }
                    }
                    if (!IsNeedHot)
                    {
                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("目前不需要使用", 1.5f);
                        return;
                    }
                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("使用 " + ThisItem.Name.ToString(), 1.5f);
                    break;
                }
            case 2:
                {
                    ushort Far = DataMgrs.SkillData.GetFightWay(Hot_Id);
                    switch (Far)
                    {
                        case (int)E_SkillType.SkillType_GridToPet:      //對目標補魔技
                            {
                                // UseFIdx is only ever assigned 0 in this class, so GridToPet and
                                // WorkSkill skills are refused on the player here.
                                if (UseFIdx == 0)
                                {
                                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("該法術不能對自己使用", 1.2f);
                                    return;
                                }
                                if (inGamePlayer.Sp >= inGamePlayer.MaxSp)
                                {
                                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("目前不需要治療", 1.2f);
                                    return;
                                }
                                break;
                            }
                        case (int)E_SkillType.SkillType_PetToGrid:
                            {
                                if (inGamePlayer.Hp >= inGamePlayer.MaxHp)
                                {
                                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("目前不需要治療", 1.2f);
                                    return;
                                }
                                break;
                            }
                        case (int)E_SkillType.SkillType_WorkSkill:      //對目標補魔法
                            {
                                if (UseFIdx == 0)
                                {
                                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("該法術不能對自己使用", 1.2f);
                                    return;
                                }
                                if (inGamePlayer.Hp >= inGamePlayer.MaxHp && inGamePlayer.Sp >= inGamePlayer.MaxSp)
                                {
                                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("目前不需要治療", 1.2f);
                                    return;
                                }
                                break;
                            }
                        default:
                            break;
                    }
                    break;
                }
        }
        UserID = 0;
        Hum_Kind = (byte)E_HumKind.Player;
        FIdx = 0;
        WL.GameManager.FConnect.SedMessage((byte)23, (byte)20,
            CBaseConnect.ByteToChar((byte)HotKey_Kind) +
            CBaseConnect.WordToChar(Hot_Id) +
            CBaseConnect.ByteToChar(UseFIdx) +
            CBaseConnect.ByteToChar(Hum_Kind) +
            CBaseConnect.ByteToChar(FIdx) +
            CBaseConnect.IntToChar(UserID));
        ReturnHotState(false);
    }
    /// <summary>
    /// 返回快捷列狀態
    /// </summary>
    public void ReturnHotState(bool showStr = true)
    {
        // Only the Choosing state is cancelled; in any other state the call does nothing.
        if (HotKeyState == E_HotKeyState.Choosing)
        {
            Hot_Id = 0;
            HotKey_Kind = 0;
            HotKeyState = E_HotKeyState.None;
            if (showStr)
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("取消選取", 2f);
        }
    }
    /// <summary>
    /// Places an item or skill into the selected slot while the form is visible, reporting it to
    /// the server. Unlike SetHotKey, it has no fallback for index 0 and shows no redraw or success
    /// message.
    /// </summary>
    public void CheckSetHotKey(byte byKind, ushort uID)
    {
        if (this.Visible)
        {
            switch (byKind)
            {
                case (int)E_HotKeyKind.HotKey_Item:
                    SetThingHotKey(byCurrSelectedIdx, uID);
                    break;
                case (int)E_HotKeyKind.HotKey_Skill:
                    SetSkillHotKey(byCurrSelectedIdx, uID);
                    break;
            }
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// Moves the bar into the battle bottom panel. It hides the background sprite, remembers
    /// whether the bar was maximized and forces it maximized, hides the minimize button, reparents
    /// at fixed positions, and sets the panel depth one above UI_FightBottom.
    /// </summary>
    public void ChangeToFightBottomUI(Transform parent)
    {
        if (FShowObj == null)
            return;
        if (Spr_BgHotKey != null)
            Spr_BgHotKey.enabled = false;

        // Read before Maxmize below makes the background active.
        m_bIsMaxMized = Tf_BgHotKey.gameObject.activeSelf;  //是否原為最大化

        if (!m_bIsMaxMized)
            Maxmize();

        Btn_Minimize.gameObject.SetActive(false);
        FShowObj.transform.parent = parent;
        // Fixed battle-layout positions; the form keeps its own z.
        FShowObj.transform.localPosition = new Vector3(2, 186, FShowObj.transform.localPosition.z);
        Tf_BgHotKey.localPosition = new Vector3(-165, -185, 0);
        Main_Panel.depth = Game.Logic.UIHandle.UI_FightBottom.Depth + 1;
    }
    /// <summary>
    /// Reverses ChangeToFightBottomUI. The object is deactivated while it is reparented under
    /// WL.FormRoot and repositioned, the depth returns to C_NormalDepth, the saved layout is
    /// reapplied, and the object is reactivated. Without a prior ChangeToFightBottomUI,
    /// m_bIsMaxMized is false and the bar ends up minimized.
    /// </summary>
    public void ReturnToDefaultParent()
    {
        if (FShowObj == null)
            return;
        FShowObj.SetActive(false);
        if (Spr_BgHotKey != null)
            Spr_BgHotKey.enabled = true;
        FShowObj.transform.parent = WL.FormRoot.transform;
        FShowObj.transform.localPosition = new Vector3(0, 0, FShowObj.transform.localPosition.z);
        Main_Panel.depth = C_NormalDepth;
        Btn_Minimize.gameObject.SetActive(true);

        if (!m_bIsMaxMized)
            Minimize();
        else
            Maxmize();

        // Sets only the maximize button's y, to -197, after Minimize or Maxmize has run.
        Btn_Maxmize.transform.localPosition = new Vector3(Btn_Maxmize.transform.localPosition.x, -197, Btn_Maxmize.transform.localPosition.z);
        FShowObj.SetActive(true);
    }
    #endregion

    /// <summary>
    /// Returns true when any slot's recorded atlas name equals strAtlasName. Only item slots record
    /// a non-empty name, and null or empty entries are skipped. For instance, an item slot whose
    /// icon number is 12 matches "Atlas_Item_12".
    /// </summary>
    public bool CheckInHotKeyAtlas(string strAtlasName)
    {
        for (int i = 0;i<HotSprits.Length;i++)
        {
            if(HotSpriteNames[i] == null)
                continue;
            if (HotSpriteNames[i] == string.Empty)
                continue;
            if (HotSpriteNames[i] == strAtlasName)
                return true;
        }
        return false;
    }

}
