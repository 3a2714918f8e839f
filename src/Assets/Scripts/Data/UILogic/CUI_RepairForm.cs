/*
 * Lets the player repair a damaged item by choosing a repair tool and the item from a 50-slot
 * inventory grid. OnCreateDo builds one m_ItemObjList entry per slot, leaving index 0 unused, and
 * adds a picture and quantity label beside each focus frame. It also wires each slot to
 * SetSelectItem. Selections live in the shared repair manager. SetSelectItem records either the
 * tool slot or the item slot and ID after checks. DoUse checks again, sends the request and clears
 * the item choice. DoDisappear clears the manager on close.
 */
using System;
using System.Linq;
using Game.Connect;
using Game.Utility;
using UnityEngine;
using Game.Const;
using Game.Data;

public class CUI_RepairForm : CBaseForm 
{
    private const string C_SuccessSound = "wav0152";
    /// <summary>
    /// Per-slot parts; the fields hold references, so a copy of this struct, as ModifyItemPicPos
    /// receives, still moves the same sprite. InitPos is the focus frame's position, the origin for
    /// offsets of multi-cell items.
    /// </summary>
    public struct rItemObj
    {
        public Vector3 InitPos;
        public UISprite ItemPic;
        public UISprite FocusPic;
        public UILabel Quant;
    }

    //按鈕
    private const string C_Buttons_Close = "Btn_Close";
    private const string C_Buttons_Btn_Determine = "Btn_determine";

    //矩陣
    private const string C_parent_Items_UIGrid = "background/parent_Items";
    /// <summary>
    /// Formatted with the slot index: slot 7 gives background/parent_Items/parent_Item7/item_Empty.
    /// </summary>
    private const string C_parent_Items_BG = "background/parent_Items/parent_Item{0:D}/item_Empty";
    private const string C_parent_Items_FocusPic = "background/parent_Items/parent_Item{0:D}/item_Focus";
    //修復物品
    private const string C_EquipPicBG = "input";

    //介面文字
    private const string C_Label_Title = "Label_Title";
    private const string C_Label_explain = "Label_explain";

    /// <summary>
    /// 修復物圖片
    /// </summary>
    private UISprite m_EquipPic;
    //玩家本人
    private Cplayer m_Player;
    //資訊管理
    private CThingManage m_ThingManager;
    //修復管理
    private CRepairManager m_RepairManager;
    //標題
    private UILabel m_Label_Title;
    //簡介
    private UILabel m_Label_explain;
    //圖片大小
    readonly Vector3 C_PicSize = Vector3.one*1.5f;
    //數量的指標
    readonly Vector3 C_ItemQuantPos = new Vector3(-17, -15, 0);
    //UIGrid的參數存起來
    private Vector2 m_v2UIGridCellSize = new Vector2(54, 54);
    //物品表格
    private rItemObj[] m_ItemObjList = new rItemObj[50 + 1];
    public override string MyObjName 
    {
        get { return "Form_Repair"; }
    }

    /// <summary>
    /// Cached on first use; DoDisappear clears the cache so the next use reads the current player
    /// again.
    /// </summary>
    private Cplayer mPlayer
    {
        get 
        {
            if (m_Player == null)
            {
                m_Player = WL.InGamePlayer;
            }

            return m_Player;
        }
    }
    /// <summary>
    /// Cached only once the game manager exists; until then it stays null, and SetSelectItem, which
    /// checks it, returns early.
    /// </summary>
    private CThingManage mThingManager
    {
        get
        {
            if (WL.GameManager != null && m_ThingManager == null)
            {
                m_ThingManager = WL.GameManager.ThingManage;
            }

            return m_ThingManager;
        }
    }
    /// <summary>
    /// Unlike the other two caches, DoDisappear does not clear this one.
    /// </summary>
    private CRepairManager mRepairManager
    {
        get
        {
            if (WL.GameManager != null && m_RepairManager == null)
            {
                m_RepairManager = WL.GameManager.RepairManager;
            }

            return m_RepairManager;
        }
    }
   
    public override void OnCreateDo()
    {
        if (FShowObj == null)
        {
            return;
        }

        UIButton btn = null;
        UISprite uiPromoteItemPic = null;

        //監聽
        btn = Game.Utility.g_Func.GetChildComponent<UIButton>(FShowObj, C_Buttons_Close);
        // Close runs DoDisappear, which hides the frames and clears the manager, instead of plain
        // Disappear.
        if (btn != null)
        {
            btn.onClick.Clear();
            btn.onClick.Add(new EventDelegate(this, "DoDisappear"));
        }
        btn = Game.Utility.g_Func.GetChildComponent<UIButton>(FShowObj, C_Buttons_Btn_Determine);
        if (btn != null)
        {
            btn.onClick.Clear();
            btn.onClick.Add(new EventDelegate(this, "DoUse"));
        }

        uiPromoteItemPic = Game.Utility.g_Func.GetChildComponent<UISprite>(FShowObj, C_EquipPicBG);
        // The item picture in the input box is a new sprite drawn one depth above the input
        // background, hidden until an item is chosen.
        m_EquipPic = AddChild(uiPromoteItemPic);
        SetSpriteObjActive(m_EquipPic, false);

        //背景
        UIGrid uiGrid = Game.Utility.g_Func.GetChildComponent<UIGrid>(FShowObj, C_parent_Items_UIGrid);
        // The grid's cell size replaces the 54 by 54 default and sets how far ModifyItemPicPos
        // shifts large item pictures.
        if (uiGrid != null)
        {
            m_v2UIGridCellSize = new Vector2(uiGrid.cellWidth, uiGrid.cellHeight);
        }
        // Covers slots 1 through 50. Each slot button passes its own index to SetSelectItem. Each
        // focus frame is lifted one depth above its slot background, and it keeps its own depth
        // when the background is not found.
        for (int i = 1; i < m_ItemObjList.Length; ++i)
        {
            //背景圖
            uiPromoteItemPic = Game.Utility.g_Func.GetChildComponent<UISprite>(FShowObj, string.Format(C_parent_Items_BG, i));
            if (uiPromoteItemPic != null && uiPromoteItemPic.transform.parent != null)
            {
                btn = Game.Utility.g_Func.GetComponent<UIButton>(uiPromoteItemPic.transform.parent.gameObject);
                if (btn != null)
                {
                    btn.onClick.Clear();
                    EventDelegate eventDel = new EventDelegate(this, "SetSelectItem");
                    eventDel.parameters[0].value = i;
                    btn.onClick.Add(eventDel);
                }
            }
            // 物品框
            m_ItemObjList[i].FocusPic = Game.Utility.g_Func.GetChildComponent<UISprite>(FShowObj, string.Format(C_parent_Items_FocusPic, i));
            if(m_ItemObjList[i].FocusPic != null)
            {
                if (uiPromoteItemPic != null)
                {
                    m_ItemObjList[i].FocusPic.depth = uiPromoteItemPic.depth + 1;
                }
                // The item picture is created from the focus frame, so it sits at the frame's
                // position one depth above it. The quantity label shares that depth and sits
                // toward the slot's lower left by C_ItemQuantPos.
                m_ItemObjList[i].ItemPic = AddChild(m_ItemObjList[i].FocusPic);
                SetSpriteObjActive(m_ItemObjList[i].ItemPic, false);

                if (m_ItemObjList[i].FocusPic != null && m_ItemObjList[i].FocusPic.transform.parent != null)
                {
                    m_ItemObjList[i].Quant = NGUITools.AddChild<UILabel>(m_ItemObjList[i].FocusPic.transform.parent.gameObject);
                    if (WL.GameManager != null)
                    {
                        m_ItemObjList[i].Quant.trueTypeFont = WL.GameManager.DefaultFont;
                    }
                    m_ItemObjList[i].Quant.color = Color.black;
                    m_ItemObjList[i].Quant.depth = m_ItemObjList[i].FocusPic.depth + 1;
                    m_ItemObjList[i].InitPos = m_ItemObjList[i].FocusPic.transform.localPosition;
                    m_ItemObjList[i].Quant.transform.localPosition = C_ItemQuantPos;
                    Game.Utility.g_Func.SetLabelShow(m_ItemObjList[i].Quant, string.Empty);
                }

                // Frames start hidden; only the chosen tool slot and item slot show them.
                SetSpriteObjActive(m_ItemObjList[i].FocusPic, false);
            }
        }

        //標題
        m_Label_Title = Game.Utility.g_Func.GetChildComponent<UILabel>(FShowObj, C_Label_Title);
        //說明
        m_Label_explain = Game.Utility.g_Func.GetChildComponent<UILabel>(FShowObj, C_Label_explain);

    }

    /// <summary>
    /// Adds a new sprite as a sibling of uipic with unit scale, the same local position and one
    /// more depth. It returns null when the source or its parent is missing, which the null-checked
    /// helpers that receive it allow for.
    /// </summary>
    private UISprite AddChild(UISprite uipic, bool bActive = false)
    {
        UISprite uiNewPic = null;

        if (uipic != null && uipic.transform.parent != null)
        {
            uiNewPic = NGUITools.AddChild<UISprite>(uipic.transform.parent.gameObject);
            if (uiNewPic != null)
            {
                Game.Utility.g_Func.SetGOActive(uiNewPic.gameObject, bActive);
                uiNewPic.transform.localScale = Vector3.one;
                uiNewPic.depth = uipic.depth + 1;
                uiNewPic.transform.localPosition = uipic.transform.localPosition;
            }
        }

        return uiNewPic;
    }

    /// <summary>
    /// Only showing does work; a hide that does not come through DoDisappear leaves the choices in
    /// the repair manager.
    /// </summary>
    public override void OnShowStateChange()
    {
        if (FShowObj == null)
        {
            return;
        }

        if (Visible)
        {
            OnAppearDo();
        }
        else
        {
        }
    }
    /// <summary>
    /// Redraws the remembered tool frame and the tool's title and description. The item choice in
    /// the manager is kept here; only its picture is hidden.
    /// </summary>
    private void OnAppearDo()
    {
        FreshAllItemInfo();
        if(mRepairManager != null)
        {
            SetGridFocusActive(mRepairManager.mbyToolGridIdx, true);
        }
        SetSpriteObjActive(m_EquipPic, false);
        SetAndShowToolsInfo();
    }
    /// <summary>
    /// Hides the frames of the remembered item and tool slots before Clear wipes their indices;
    /// indices outside 1 to 50 are skipped.
    /// </summary>
    private void DoDisappear()
    {
        if(mRepairManager != null)
        {
            byte byIdx = mRepairManager.mbyRepairItemIdx;
            if(byIdx > 0 && byIdx < m_ItemObjList.Length)
            {
                SetSpriteObjActive(m_ItemObjList[byIdx].FocusPic, false);
            }

            byIdx = mRepairManager.mbyToolGridIdx;
            if (byIdx > 0 && byIdx < m_ItemObjList.Length)
            {
                SetSpriteObjActive(m_ItemObjList[byIdx].FocusPic, false);
            }

            //存檔歸零
            mRepairManager.Clear();
        }
        if(CMainForm.Instance != null)
        {
           CMainForm.Instance.PopInfoClose();
        }
        m_Player = null;
        m_ThingManager = null;

        Disappear();
    }

    private void DoUse()
    {
        if(mPlayer == null)
        {
            return;
        }	

        if(mRepairManager == null)
        {
            return;
        }

        
        string strError = string.Empty;
        //天平
        byte bySelectToolIdx = mRepairManager.mbyToolGridIdx;
        //修復物品
        Game.Data.COneItemData _ToolData = Game.Data.DataMgrs.ItemData.GetOneItem(mRepairManager.mwRepairID);
        // _ToolData is looked up from mwRepairID, the chosen item's ID, so its Name is the item's
        // name used in the success message. ID 0 means no item is chosen or its data is unknown.
        if (_ToolData.ID == 0)
        {
            return;
        }

        //裝備
        if (mRepairManager.mbyRepairItemIdx == 0)
        {
            return;
        }

        // The tool slot is only checked for holding something here; whether it holds a repair tool
        // was checked when it was selected.
        if(bySelectToolIdx == 0)
        {
            return;
        }
        //檢查天平是否為空
        if(mPlayer.Thing[bySelectToolIdx].ID == 0)
        {
            return;
        }

        // A War_Style other than NullStyle counts as combat. It is the only failed check here that
        // tells the player, with a "cannot repair during combat" message.
        if(mPlayer.War_Style!=Game.Type.E_PlayerWarStyle.NullStyle)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("戰鬥中不可修復裝備", 1f);
            return;
        }

        //檢查玩家有無該裝備
        byte bySelectItemIdx = mRepairManager.mbyRepairItemIdx;
        if(bySelectItemIdx == 0 || bySelectItemIdx > 50)
        {
            return;
        }
        //檢查是否真的要修復
        byte byCD = mPlayer.Thing[bySelectItemIdx].Damage;
        // Damage is re-read from the player's item data, so an item whose damage is now 0 is not
        // sent.
        if(byCD == 0)
        {
            return;
        }
        //寄送修復訊息
        string strRecordList = CBaseConnect.WordToChar(mRepairManager.mwRepairID) + CBaseConnect.ByteToChar(mRepairManager.mbyRepairItemIdx) + CBaseConnect.ByteToChar(mRepairManager.mbyToolGridIdx);

        // The payload is the item ID as a word, then the item slot and the tool slot as bytes, in
        // that order. The success message and sound follow at once, without waiting for a reply.
        WL.GameManager.FConnect.SedMessage(23, 84, strRecordList);

        strError = _ToolData.Name.ToString();

        Game.Logic.UIHandle.AC_shortMsgForm.showMsg(strError + "已修復", 1);

        WL.PlaySEB(C_SuccessSound);

        // Only the item choice is cleared; the tool slot and its frame stay, so another item can
        // be repaired with the same tool.
        mRepairManager.mwRepairID = 0;
        mRepairManager.mbyRepairItemIdx = 0;
        SetSpriteObjActive(m_EquipPic, false);
        SetGridFocusActive(bySelectItemIdx, false);
    }

    //刷新所有道具資訊
    private void FreshAllItemInfo()
    {
        // Walks every player slot from 1; FreshOneItemInfo skips indices past the 50 grid slots.
        if (mPlayer != null)
        {
            for (int i = 1; i < mPlayer.Thing.Length; ++i)
            {
                FreshOneItemInfo((byte)i);
            }
        }
    }

    /// <summary>
    /// A slot counts as filled only when both its ID and quantity are above zero. A filled slot
    /// shows its picture and its quantity, such as "3". Any other slot hides the picture and blanks
    /// the label.
    /// </summary>
    public void FreshOneItemInfo(byte byIdx)
    {
        if (mPlayer == null)
        {
            return;
        }
        if(byIdx == 0 || byIdx >= mPlayer.Thing.Length)
        {
            return;
        }

        if (byIdx == 0 || byIdx >= m_ItemObjList.Length)
        {
            return;
        }
        bool bIsValid = mPlayer.Thing[byIdx].ID > 0 && mPlayer.Thing[byIdx].Quant > 0;

        // 先設置顯示/隱藏
        if (m_ItemObjList[byIdx].ItemPic != null)
        {
            SetSpriteObjActive(m_ItemObjList[byIdx].ItemPic, bIsValid);
            if (bIsValid)
            {
                Game.Utility.gGameRuleFunc.SetItemPic(m_ItemObjList[byIdx].ItemPic, mPlayer.Thing[byIdx], C_PicSize);
                ModifyItemPicPos(m_ItemObjList[byIdx], mPlayer.Thing[byIdx].ID);
            }
        }
        Game.Utility.g_Func.SetLabelShow(m_ItemObjList[byIdx].Quant, bIsValid ? mPlayer.Thing[byIdx].Quant.ToString() : string.Empty);

        //若該格被選取強迫取消選到該格的橘框
        if (mRepairManager != null && !bIsValid && byIdx == mRepairManager.mbyToolGridIdx)
        {
            // Only the frame is hidden; mbyToolGridIdx still points at the emptied slot, and DoUse
            // then stops at its empty-slot check.
            SetGridFocusActive(mRepairManager.mbyToolGridIdx, false);
        }
    }


    /// <summary>
    /// 設置選取物品
    /// </summary>
    /// <param name="iItemIdx"></param>
    private void SetSelectItem(int iItemIdx)
    {
        if (mPlayer == null)
        {
            return;
        }

        if (mThingManager == null)
        {
            return;
        }
        if (mRepairManager == null)
        {
            return;
        }

        // Button indices run 1 through 50; anything else is ignored.
        if(iItemIdx <= 0 || iItemIdx > 50)
        {
            return;
        }
        CTCY_EquipImage equipImg = null;

        bool bIsErrorThing = false;

        byte bySelectRepairIdx = mRepairManager.mbyRepairItemIdx;
        byte bySelectToolIdx = mRepairManager.mbyToolGridIdx;
        ushort wThingID = mPlayer.Thing[iItemIdx].ID;
        // The damage that decides whether repair is needed comes from the item form's image for
        // this slot, not from the player's item data.
        ushort wRepair = Game.Logic.UIHandle.UI_ItemForm.ItemImage[iItemIdx].Damage;

        equipImg = Game.Logic.UIHandle.UI_ItemForm.ItemImage[iItemIdx];

        //請修復項目傳送需要的資訊

        if (iItemIdx <= 25)
        {
            // The item popup opens in repair mode for any slot, even an empty one. The last
            // argument is true for slots 1 to 25 and false for 26 to 50.
            CMainForm.Instance.ShowPopItemInfo(true, equipImg, Game.Type.E_PopInfoShowkind.Repair, true);
        }
        else
        {
            CMainForm.Instance.ShowPopItemInfo(true, equipImg, Game.Type.E_PopInfoShowkind.Repair, false);
        }
        
        
        
        
        //沒有物品
        if (wThingID == 0)
        {
            // Empty slot: the item choice is dropped and the popup closed, while the tool choice
            // is left alone.
            SetSpriteObjActive(m_EquipPic, false);
            
            //舊裝備取消框
            SetGridFocusActive(bySelectRepairIdx, false);
            mRepairManager.mbyRepairItemIdx = 0;
            mRepairManager.mwRepairID = 0;

            if (CMainForm.Instance != null)
            {
                CMainForm.Instance.PopInfoClose();
            }

            return;
        }

        COneItemData OneItemData = Game.Data.DataMgrs.ItemData.GetOneItem(wThingID);

        //檢查物品資料
        if (OneItemData.ID == 0)
        {
            bIsErrorThing = true;
        }

        //檢查是否為修理天秤，若是取代原本的天秤
        if (OneItemData.SpecialAbility == (int)Game.Type.E_ItemSpecialAbility.Repair)
        {
            // A repair tool replaces the previous tool: the old frame goes off, the new index is
            // stored, the new frame goes on and the title and description are refreshed. The item
            // choice is not touched.
            SetGridFocusActive(bySelectToolIdx, false);
            //紀錄新的天平
            mRepairManager.mbyToolGridIdx = (byte)iItemIdx;

            //新的修理框
            SetGridFocusActive((byte)iItemIdx, true);
            SetAndShowToolsInfo();
            return;
        }



       



        // From here the old item choice is dropped before any check, so a pick that fails leaves
        // no item chosen.
        SetSpriteObjActive(m_EquipPic, false);
        //舊裝備取消框
        SetGridFocusActive(bySelectRepairIdx, false);
        mRepairManager.mbyRepairItemIdx = 0;
        mRepairManager.mwRepairID = 0;


        //鎖死物是否閒置
        if (!bIsErrorThing)
        {
            // Rejected when the client lock check reports any cause other than None, or when the
            // slot is not idle.
            if (mThingManager.IsClientLockCheck(iItemIdx) != (int)ItemLockCause.None || !mThingManager.ThingIsIdle(iItemIdx))
            {
                bIsErrorThing = true;
            }
        }

        //裝備明細檢查
        if (!bIsErrorThing)
        {
            // Kind must lie in 1 through E_Kind.None and FitType in 1 through 6. An item with a
            // use count, one that IsEquipBag reports, or one in the broken-equipment list is also
            // rejected.
            if (OneItemData.Kind < 1 || OneItemData.Kind > (int)Game.Type.E_Kind.None)
            {
                bIsErrorThing = true;
            }
        }

        if (!bIsErrorThing)
        {
            if (OneItemData.FitType < 1 || OneItemData.FitType > 6)
            {
                bIsErrorThing = true;
            }
        }

        //檢查是否為消耗品
        if (!bIsErrorThing && OneItemData.UseCount != 0)
        {
            bIsErrorThing = true;
        }

        //檢查是否為裝備欄位物品
        if (!bIsErrorThing && Game.Data.DataMgrs.ItemData.IsEquipBag(wThingID))
        {
            bIsErrorThing = true;
        }

        //檢查是否為破裝備
        if (!bIsErrorThing && Game.Const.gRoleConst.CBrokenEquipIDList.Contains(wThingID))
        {
            bIsErrorThing = true;
        }

        // Any failed check shows "this item cannot be placed" and stops with no item chosen.
        if (bIsErrorThing)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此物無法放置", 1f);

            SetSpriteObjActive(m_EquipPic, false);
            return;
        }
        //檢查該裝備是否需要修復
        if(wRepair == 0)
        {
            // Damage 0 shows "this item needs no repair" and leaves nothing chosen.
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此物品不需要修復", 1f);
            return;
            
        }

        //紀錄修復選取
        mRepairManager.mbyRepairItemIdx = (byte)iItemIdx;
        mRepairManager.mwRepairID = wThingID;

        //新裝備選取框
        SetGridFocusActive((byte)iItemIdx, true);

        // The chosen item's picture goes in the input box; the stored slot and ID are what DoUse
        // later sends.
        SetSpriteObjActive(m_EquipPic, true);
        Game.Utility.gGameRuleFunc.SetItemPic(m_EquipPic, mPlayer.Thing[iItemIdx], C_PicSize);

    }

    /// <summary>
    /// Shifts the slot's picture toward the cells an item larger than one cell covers. With 54-unit
    /// cells, _2X2 moves it from InitPos by +27 in x and -27 in y, _1X2 by -27 in y only, and _2X1
    /// by +27 in x only. Other sizes stay at InitPos.
    /// </summary>
    private void ModifyItemPicPos(rItemObj itemobj, ushort wItemID)
    {
        if (itemobj.ItemPic == null)
        {
            return;
        }

        if (wItemID == 0)
        {
            return;
        }

        Game.Type.TPoint pt = CTRE_ItemGrid.GetItemSize(wItemID);

        itemobj.ItemPic.transform.localPosition = itemobj.InitPos;
        Vector3 v3Pos = itemobj.InitPos;

        if (pt.Equals(Game.Type.TPoint._1X2))
        {
            v3Pos.y -= m_v2UIGridCellSize.y * 0.5f;
        }
        else if (pt.Equals(Game.Type.TPoint._2X1))
        {
            v3Pos.x += m_v2UIGridCellSize.x * 0.5f;
        }
        else if (pt.Equals(Game.Type.TPoint._2X2))
        {
            v3Pos.y -= m_v2UIGridCellSize.y * 0.5f;
            v3Pos.x += m_v2UIGridCellSize.x * 0.5f;
        }

        itemobj.ItemPic.transform.localPosition = v3Pos;
    }

    /// <summary>
    /// Exposes Visible to code outside the form.
    /// </summary>
    public bool GetVisible()
    {
        return Visible;
    }

    //設置目前框是否開啟
    private void SetGridFocusActive(byte byIdx, bool bActive)
    {
        // Index 0 means no choice, so callers can pass an unset manager index without checking it
        // first.
        if (byIdx == 0 || byIdx >= m_ItemObjList.Length)
        {
            return;
        }

        SetSpriteObjActive(m_ItemObjList[byIdx].FocusPic, bActive);
    }
    private void SetSpriteObjActive(UISprite uipic, bool bActive)
    {
        if (uipic != null)
        {
            Game.Utility.g_Func.SetGOActive(uipic.gameObject, bActive);
        }
    }
    /// <summary>
    /// 設置並顯示天秤等資訊
    /// </summary>
    private void SetAndShowToolsInfo()
    {
        if (mRepairManager == null)
        {
            return;
        }

        if (mPlayer == null)
        {
            return;
        }

        // The tool slot must be 1 through 50. When the item data is not found, the title and
        // explanation keep what they showed before.
        if (mRepairManager.mbyToolGridIdx == 0 || mRepairManager.mbyToolGridIdx > 50)
        {
            return;
        }

        ushort wSelectToolID = mPlayer.Thing[mRepairManager.mbyToolGridIdx].ID;

        COneItemData OneItemData = Game.Data.DataMgrs.ItemData.GetOneItem(wSelectToolID);

        if (OneItemData.ID == 0)
        {
            return;
        }
        Game.Utility.g_Func.SetLabelShow(m_Label_Title, OneItemData.Name.ToString());
        Game.Utility.g_Func.SetLabelShow(m_Label_explain, OneItemData.Desc.ToString());
    }

}
