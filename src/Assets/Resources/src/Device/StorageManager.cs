/*
 * Lets the player store items in and take items out of the storage furniture this component is
 * attached to. Every store or take action runs local checks and then sends a WHC_CupBoard request
 * through FConnect.SedMessage. None of the request methods change local slot data. Cabinet slots
 * in CupBoardItem are filled from CUtensilManage data by SetItemContents and SetCupBoardItem, and
 * the player's box spaces are filled from a packet by RevMutiBoxResult. SetOpenFormType sets
 * m_eStorageKind, which DoGetItem, DoSaveItem, DoSaveItemMulti and FindSaveEmpty branch on, so it
 * must run before them. All slot loops start at 1, so index 0 of every array is unused.
 */
using System;
using System.Collections;
using UnityEngine;
using Game.Data;
using Game.Logic;
using Game.Type;
using Game.Connect;
using Game.Type.Thing;

/// <summary>
/// 處理擺設櫃、收納箱時的相關動作，需掛在擺設櫃、收納箱物件上
/// </summary>
public class CStorageManager : MonoBehaviour {

    /// <summary>
    /// Furniture index of this storage. It is used directly as an index into FurnitureAry, mapped
    /// through FindFurIdx for UtensilAry, and sent in packets. When it is 0, SetItemContents and
    /// SetCupBoardItem never find a cabinet type.
    /// </summary>
    private ushort m_UseFurIdx = 0;
    public ushort FurIdx { get { return m_UseFurIdx; } set { m_UseFurIdx = value; } }

    //儲存櫃內的物品數量和儲存櫃物品Thing
    public Game.Type.Thing.CThing[]CupBoardItem = new Game.Type.Thing.CThing[11];
    /// <summary>
    /// Keeps its default value until SetOpenFormType recognises the selected furniture ID.
    /// </summary>
    public Game.Type.E_StorageKind m_eStorageKind;

    /// <summary>
    /// Read from WL.InGamePlayer on every access rather than cached.
    /// </summary>
    private Cplayer Player { get { return WL.InGamePlayer; } }

    void OnDestroy()
    {
        // Releases the CThing instances created lazily by SetCupBoardItem; the array is then null
        // for the rest of the component's life.
        Game.Utility.g_Func.gDeleteThings(CupBoardItem);
        CupBoardItem = null;
    }

    #region -- 一般儲存空間 --

    //由於存放空間所帶資料為傢俱，因此只要知道傢俱即可，此函式為找尋傢俱的空格
    public byte FindEdmItem(int iCheckQuant = 10)
    {
        // Returns the first slot from 1 to iCheckQuant whose FurStallItemary entry is 0, or 0 when
        // every slot is taken. For example, with slots 1 and 2 filled and slot 3 empty, it returns
        // 3. Slot 0 is never checked, so 0 can mean "full".
        byte bResult = 0;
        int iUnty = 0;

        // FurIdx is mapped to a UtensilAry position here, whereas FindEdmItem2 indexes
        // FurnitureAry with FurIdx directly.
        iUnty = CUtensilManage.Instance.FindFurIdx(FurIdx);
        for (int b = 1; b <= iCheckQuant; b++)
        {
            if (CUtensilManage.Instance.UtensilAry[iUnty].FurStallItemary[b] == 0)
            {
                bResult = (byte)b;
                return bResult;
            }
        }
        return bResult;
    }

    //對訂製型家具
    public byte FindEdmItem2(int iBeginIndex, int iCheckQuant)
    {
        byte bResult = 0;
        // Both bounds are inclusive. A caller can pass a start index past slots it has already
        // assigned during one batch.
        for (int b = iBeginIndex; b <= iCheckQuant; b++)
        {
            if (CUtensilManage.Instance.FurnitureAry[FurIdx].ContentIdxAry[b] == 0)
            {
                bResult = (byte)b;
                return bResult;
            }
        }
        return bResult;
    }

    /// <summary>
    /// 存物品
    /// </summary>
    /// <param name="iSitemTag">背包中的格子位置</param>
    /// <param name="iDitemTag">存放上的格子位置</param>
    public void SaveCupBoardItem(int iSitemTag, int iDitemTag)
    {
        int i = 0;
        byte iPosValue = 0;
        i = CUtensilManage.Instance.FindFurIdx(FurIdx);
        //格子裡有東西
        if (CUtensilManage.Instance.UtensilAry[i].FurStallItemary[iDitemTag] != 0)
        {
            iPosValue = FindEdmItem(10);
            if (iPosValue == 0)
            {
                UIHandle.AC_shortMsgForm.showMsg("已經滿了，無法再放入了", 2f);
                return;
            }
        }
        else
        {
            // For an empty target, the search only confirms that the cabinet is not full; the
            // requested slot is still the one sent.
            iPosValue = FindEdmItem(10);
            if (iPosValue == 0)
            {
                UIHandle.AC_shortMsgForm.showMsg("已經滿了，無法再放入了", 2f);
                return;
            }
            iPosValue = (byte)iDitemTag;
        }
        // The payload is the furniture index as a word, then the bag slot byte, then the cabinet
        // slot byte.
        WL.GameManager.FConnect.SedMessage((byte)Game.Connect.eMessage.WHC_CupBoard, (byte)WHC_CupBoard.ePutSelfItemToFurniture,
CBaseConnect.WordToChar(FurIdx)
+ CBaseConnect.ByteToChar((byte)iSitemTag)
+ CBaseConnect.ByteToChar((byte)iPosValue));
    }

    /// <summary>
    /// SelectedVal is read at indices 1 to 50, matching Player.Thing slots, so it needs at least 51
    /// entries. Size is the last cabinet slot searched.
    /// </summary>
    public void SaveCupBoardItemMulti(bool[] SelectedVal, int Size)
    {
        byte iPosValue = 0;
        int iPosValue2 = 1;

        for (int i = 1; i <= 50; i++)
        {
            // The first rejected item (not 1×1, big-size, or no room left) ends the loop, but
            // requests already sent for earlier items stand.
            if (SelectedVal[i])
            {
                Game.Data.COneItemData OneItemData = null;
                OneItemData = DataMgrs.ItemData.GetOneItem(Player.Thing[i].ID);
                if (OneItemData.ItemW != 1 || OneItemData.ItemH != 1)
                {
                    UIHandle.AC_shortMsgForm.showMsg("物品過大，無法擺放", 1f);
                    return;
                }
                if (DataMgrs.ItemData.IsBigSizeItem(Player.Thing[i].ID))
                {
                    UIHandle.AC_shortMsgForm.showMsg("大型傢俱，無法擺放", 1f);
                    return;
                }
                iPosValue = FindEdmItem2(iPosValue2, Size);
                if (iPosValue == 0)
                {
                    UIHandle.AC_shortMsgForm.showMsg("已經滿了，無法再放入了", 2f);
                    return;
                }
                else
                    iPosValue2 = iPosValue + 1;
                WL.GameManager.FConnect.SedMessage((byte)Game.Connect.eMessage.WHC_CupBoard, (byte)WHC_CupBoard.ePutSelfItemToFurniture, CBaseConnect.WordToChar(FurIdx) + CBaseConnect.ByteToChar((byte)i) + CBaseConnect.ByteToChar((byte)iPosValue));
            }
        }
    }

    /// <summary>
    /// 拿物品
    /// </summary>
    /// <param name="No">存放上的格子位置</param>
    public void DoRvItem(int No)
    {
        byte iPosValue = 0;
        ushort iFurIdx = 0;
        string strSend = String.Empty;

        // The stall entry at slot No is an index into SIFItemary, not an item ID; 0 means the slot
        // is empty.
        iFurIdx = CUtensilManage.Instance.FindFurIdx(FurIdx);
        iPosValue = CUtensilManage.Instance.UtensilAry[iFurIdx].FurStallItemary[No];

        if (iPosValue <= 0)
            return;
        if (CUtensilManage.Instance.SIFItemary[iPosValue].SaveThingData.ID == 0)
            return;
        // FindEmpty returns 0 when the bag has no room for this item ID, so the request is only
        // sent when the item can land somewhere.
        if (UIHandle.UI_ItemForm.ItemGrid.FindEmpty(CUtensilManage.Instance.SIFItemary[iPosValue].SaveThingData.ID) == 0)
        {
            UIHandle.AC_shortMsgForm.showMsg("物品欄已滿", 2f);
            return;
        }
        // The SIFItemary index iPosValue is sent, not the slot number No.
        strSend = CBaseConnect.WordToChar(FurIdx) + CBaseConnect.ByteToChar(iPosValue);
        WL.GameManager.FConnect.SedMessage((byte)Game.Connect.eMessage.WHC_CupBoard, (byte)WHC_CupBoard.eTakeSelfItemFromFurniture, strSend);
    }

    /// <summary>
    /// Reads FurnitureAry[FurIdx].ContentIdxAry directly, like FindEdmItem2. TakeVal needs
    /// iCheckNum + 1 entries.
    /// </summary>
    public void DoRvItemMulti(bool[] TakeVal, int iCheckNum)
    {
        byte iPosValue = 0;
        string strSend = String.Empty;

        int cc = 0;
        for (int i = 1; i <= iCheckNum; i++)
        {
            if (TakeVal[i])
            {
                cc = i;
                iPosValue = (byte)CUtensilManage.Instance.FurnitureAry[FurIdx].ContentIdxAry[cc];
                // Empty slots and slots with a blank item are skipped, but a full bag stops all
                // remaining takes.
                if (iPosValue <= 0)
                    continue;
                if (CUtensilManage.Instance.SIFItemary[iPosValue].SaveThingData.ID == 0)
                    continue;
                if (UIHandle.UI_ItemForm.ItemGrid.FindEmpty(CUtensilManage.Instance.SIFItemary[iPosValue].SaveThingData.ID) == 0)
                {
                    UIHandle.AC_shortMsgForm.showMsg("物品欄已滿", 2f);
                    return;
                }
                // This payload carries the loop slot number i.
                strSend = CBaseConnect.WordToChar(FurIdx) + CBaseConnect.ByteToChar((byte)i);
                WL.GameManager.FConnect.SedMessage((byte)Game.Connect.eMessage.WHC_CupBoard, (byte)WHC_CupBoard.eTakeSelfItemFromFurniture, strSend);
            }
        }
    }
    #endregion

    /// <summary>
    /// 針對櫥櫃的推送處理
    /// </summary>
    private void SetContentsInSideDo(int i)
    {

        // For slot i, a non-zero content index j copies SIFItemary[j].SaveThingData into
        // CupBoardItem[i]. A zero index clears that slot. Nothing happens while FurnitureAry is
        // null.
        if (CUtensilManage.Instance.FurnitureAry != null)
        {
            if (CUtensilManage.Instance.FurnitureAry[FurIdx].ContentIdxAry[i] != 0)
            {

                ushort j = CUtensilManage.Instance.FurnitureAry[FurIdx].ContentIdxAry[i];
                if (CUtensilManage.Instance.SIFItemary != null)
                {
                    SetCupBoardItem((ushort)i, CUtensilManage.Instance.SIFItemary[j].SaveThingData);
                }
            }
            else
            {
                ClearEmptyCBoardItem((int)(i));
            }
        }

    }

    /// <summary>
    /// Refreshes every slot from CUtensilManage, then redraws the grid that matches the cabinet
    /// type. IscupboardFur returns 1 for the 5-slot grid, 2 for the 10-slot grid, and 0 for
    /// furniture that is not a cabinet.
    /// </summary>
    public void SetItemContents()
    {
        byte iPosValue = 0;
        // With FurIdx 0, iPosValue stays 0, so neither branch runs.
        if (FurIdx != 0)
        {
            iPosValue = DataMgrs.ItemData.IscupboardFur(CUtensilManage.Instance.FurnitureAry[FurIdx].ID);
            if (iPosValue == 0)
                return;
        }
        if (iPosValue == 1)
        {
            for (int i = 1; i <= 5; i++)
            {
                SetContentsInSideDo(i);
            }
            UIHandle.UI_StorageGrid5Form.UpdateItemImage();
        }
        else if (iPosValue == 2)
        {
            for (int i = 1; i <= 10; i++)
            {
                SetContentsInSideDo(i);
            }
            UIHandle.UI_StorageGrid10Form.UpdateItemImage();
        }
    }

    /// <summary>
    /// 將物品1*1以格子放物品的式填入
    /// </summary>
    /// <param name="uFuritemidx"></param>
    /// <param name="thing"></param>
    public void SetCupBoardItem(ushort uFuritemidx, rThingBuf rThing)
    {
        // Copies one slot's item data field by field from the rThingBuf into a CThing, then
        // redraws the matching grid. When called through SetItemContents, the grid is therefore
        // redrawn once per slot and once more at the end.
        byte iPosValue = 0;
        if (FurIdx != 0)
        {
            //改用讀檔方式，方便未來新增紀錄
            iPosValue = DataMgrs.ItemData.IscupboardFur(CUtensilManage.Instance.FurnitureAry[FurIdx].ID);
            if (iPosValue == 0)  //iPosValue==0為非儲存櫃子型的傢俱
            {
                return;
            }
        }
        else
        {
            if (iPosValue == 1)
            {
                if (uFuritemidx < 1 || uFuritemidx > 5)
                {
                    return;
                }
            }
            else if (iPosValue == 2)
            {
                if (uFuritemidx < 1 || uFuritemidx > 10)
                {
                    return;
                }
            }
            else
            {
                return;
            }
        }
        // Slot objects are created on first use through ScriptableObject.CreateInstance and kept
        // afterwards. CupBoardItem has 11 entries, so uFuritemidx can be at most 10.
        if (CupBoardItem[uFuritemidx] == null)
        {
            CupBoardItem[uFuritemidx] = ScriptableObject.CreateInstance<Game.Type.Thing.CThing>();
        }
        CupBoardItem[uFuritemidx].ID = rThing.ID;
        CupBoardItem[uFuritemidx].Quant = rThing.Quant;
        CupBoardItem[uFuritemidx].Damage = rThing.Damage;
        CupBoardItem[uFuritemidx].MagicSparId = rThing.MagicSparId;
        CupBoardItem[uFuritemidx].AvailTime = rThing.AvailTime;
        CupBoardItem[uFuritemidx].BeatLv = rThing.BeatLv;
        CupBoardItem[uFuritemidx].Differ = rThing.Differ;
        CupBoardItem[uFuritemidx].Modeling = rThing.Modeling;
        CupBoardItem[uFuritemidx].GetItemID = rThing.GetItemID;
        CupBoardItem[uFuritemidx].Durable = rThing.Durable;
        CupBoardItem[uFuritemidx].Firing = rThing.Firing;
        if (iPosValue == 2)
            UIHandle.UI_StorageGrid10Form.UpdateItemImage();
        else if (iPosValue == 1)
            UIHandle.UI_StorageGrid5Form.UpdateItemImage();
    }

    /// <summary>
    /// 清空該格的資料
    /// </summary>
    /// <param name="ii"></param>
    public void ClearEmptyCBoardItem(int ii)
    {
        // A null slot was never filled, so there is nothing to reset.
        if (CupBoardItem[ii] == null)
            return;
        // The instance is zeroed instead of dropped, so SetCupBoardItem can reuse it later.
        CupBoardItem[ii].Clear();
        CupBoardItem[ii].ID = 0;
        CupBoardItem[ii].Quant = 0;
        CupBoardItem[ii].Damage = 0;
        CupBoardItem[ii].MagicSparId = 0;
        CupBoardItem[ii].AvailTime = 0;
        CupBoardItem[ii].BeatLv = 0;
        CupBoardItem[ii].Differ = 0;
        CupBoardItem[ii].Modeling = 0;
        CupBoardItem[ii].GetItemID = 0;
        CupBoardItem[ii].Durable = 0;
        CupBoardItem[ii].Firing = 0;
    }

    /// <summary>
    /// 設定開啟的視窗
    /// </summary>
    public void SetOpenFormType()
    {
        // The form is hidden first and shown again only for a recognised furniture ID. On the
        // default path it stays hidden and m_eStorageKind keeps its previous value.
        UIHandle.UI_StorageForm.Disappear();
        switch (CHouseManager.Instance.SelectFurniture.rdFur.ID)
        {
            case 39023:
                // The ice box only sets the kind and binds no grid cells.
                m_eStorageKind = Game.Type.E_StorageKind.IceBox;
                break;
            
            case 39132:
                m_eStorageKind = Game.Type.E_StorageKind.StoreBox;
                // A null ItemImage means the grid cells are not built yet, so OnBeforeAwake builds
                // 10 cells of this kind. Otherwise the existing cells are retagged, since the
                // store, potion and medical boxes share one 10-slot grid form.
                if (UIHandle.UI_StorageGrid10Form.ItemImage == null)
                {
                    UIHandle.UI_StorageGrid10Form.OnBeforeAwake(E_Itemkind.StoreBox, 10);
                }
                else
                {
                    for (int i = 1; i <= 10; ++i)
                    {
                        UIHandle.UI_StorageGrid10Form.ItemImage[i].ChangeItemKind(E_Itemkind.StoreBox);
                    }
                }
                for (int i = 1; i <= 10; ++i)
                {
                    // Each cell is rebound to the player's slot object on every open, so the
                    // shared grid shows the box just selected.
                    UIHandle.UI_StorageGrid10Form.ItemImage[i].SetReferenceThing(Player.StoreBoxSpace[i]);                    
                }
                break;
            case 39157:
                m_eStorageKind = Game.Type.E_StorageKind.PotionBox;
                if (UIHandle.UI_StorageGrid10Form.ItemImage == null)
                {
                    UIHandle.UI_StorageGrid10Form.OnBeforeAwake(E_Itemkind.PotionBox, 10);
                }
                else
                {
                    for (int i = 1; i <= 10; ++i)
                    {
                        UIHandle.UI_StorageGrid10Form.ItemImage[i].ChangeItemKind(E_Itemkind.PotionBox);
                    }
                }
                for (int i = 1; i <= 10; ++i)
                {
                    UIHandle.UI_StorageGrid10Form.ItemImage[i].SetReferenceThing(Player.PotionBoxSpace[i]);
                }
                break;
            case 39188:
                m_eStorageKind = Game.Type.E_StorageKind.MedicalBox;
                if (UIHandle.UI_StorageGrid10Form.ItemImage == null)
                {
                    UIHandle.UI_StorageGrid10Form.OnBeforeAwake(E_Itemkind.MedicalBox, 10);
                }
                else
                {
                    for (int i = 1; i <= 10; ++i)
                    {
                        UIHandle.UI_StorageGrid10Form.ItemImage[i].ChangeItemKind(E_Itemkind.MedicalBox);
                    }
                }
                for (int i = 1; i <= 10; ++i)
                {
                    UIHandle.UI_StorageGrid10Form.ItemImage[i].SetReferenceThing(Player.MedicalBoxSpace[i]);
                }
                break;
            default:
                return;
        }
        UIHandle.UI_StorageForm.Appear();
    }

    /// <summary>
    /// 將儲存櫃子與收納箱的操作結果
    /// </summary>
    public void RevMutiBoxResult(string Data, ref int iPos)
    {
        byte type = 0;
        byte iPosValue = 0;

        // Reads a type byte and a slot byte, advancing iPos through the ref parameter so the
        // caller can keep parsing. Types 3, 5 and 9 then read an ID word and a quantity byte into
        // the slot. Types 4, 6 and 10 clear it. These match the first byte that DoSaveItem (3, 5,
        // 9) and DoGetItem (4, 6, 10) send. Any other type consumes only the two bytes.
        type = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
        iPosValue = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
        switch (type)
        {
            case 1:
                break;

            case 2:
                break;
            case 3:
                Player.StoreBoxSpace[iPosValue].ID = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                Player.StoreBoxSpace[iPosValue].Quant = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                break;
            case 4:
                Player.StoreBoxSpace[iPosValue].ID = 0;
                Player.StoreBoxSpace[iPosValue].Quant = 0;
                break;
            case 5:
                Player.PotionBoxSpace[iPosValue].ID = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                Player.PotionBoxSpace[iPosValue].Quant = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                break;
            case 6:
                Player.PotionBoxSpace[iPosValue].ID = 0;
                Player.PotionBoxSpace[iPosValue].Quant = 0;
                break;
            case 7:
                break;
            case 8:
                break;
            case 9:
                Player.MedicalBoxSpace[iPosValue].ID = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                Player.MedicalBoxSpace[iPosValue].Quant = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                break;
            case 10:
                Player.MedicalBoxSpace[iPosValue].ID = 0;
                Player.MedicalBoxSpace[iPosValue].Quant = 0;
                break;
        }
    }

    /// <summary>
    /// 收納箱，整個拿出
    /// </summary>
    /// <param name="No">儲存Idx</param>
    public void DoGetItem(int No)
    {
        int iItemIdx = 0;

        // No must be from 1 to 10; anything else sends nothing.
        if (No <= 0)
            return;
        switch (m_eStorageKind)
        {
            case E_StorageKind.IceBox:
                if (No > 10)
                    return;
                // FindEmpty returning 0 means the bag has no free slot, so no request is sent.
                iItemIdx = WL.GameManager.ThingManage.FindEmpty(10001);
                if (iItemIdx == 0)
                {
                    UIHandle.AC_shortMsgForm.showMsg("身上欄位空間不足", 1f);
                    return;
                }
                // Every box kind uses the same message; the first byte (2, 4, 6 or 10) tells them
                // apart. Here FurIdx is sent as a single byte, not the word used for cabinets. An
                // unset kind matches no case and sends nothing.
                WL.GameManager.FConnect.SedMessage((byte)Game.Connect.eMessage.WHC_CupBoard, (byte)WHC_CupBoard.eTakeStoreItemFromIceBox,
                   CBaseConnect.ByteToChar(2)
                    + CBaseConnect.ByteToChar((byte)FurIdx)
                    + CBaseConnect.ByteToChar((byte)No));
                break;
            case E_StorageKind.StoreBox:
                if (No > 10)
                    return;
                iItemIdx = WL.GameManager.ThingManage.FindEmpty(10001);
                if (iItemIdx == 0)
                {
                    UIHandle.AC_shortMsgForm.showMsg("身上欄位空間不足", 1f);
                    return;
                }
                WL.GameManager.FConnect.SedMessage((byte)Game.Connect.eMessage.WHC_CupBoard, (byte)WHC_CupBoard.eTakeStoreItemFromIceBox,
                    CBaseConnect.ByteToChar(4)
                    + CBaseConnect.ByteToChar((byte)FurIdx)
                    + CBaseConnect.ByteToChar((byte)No));
                break;
            case E_StorageKind.PotionBox:
                if (No > 10)
                    return;
                iItemIdx = WL.GameManager.ThingManage.FindEmpty(10001);
                if (iItemIdx == 0)
                {
                    UIHandle.AC_shortMsgForm.showMsg("身上欄位空間不足", 1f);
                    return;
                }
                WL.GameManager.FConnect.SedMessage((byte)Game.Connect.eMessage.WHC_CupBoard, (byte)WHC_CupBoard.eTakeStoreItemFromIceBox,
                    CBaseConnect.ByteToChar(6)
                    + CBaseConnect.ByteToChar((byte)FurIdx)
                    + CBaseConnect.ByteToChar((byte)No));
                break;
            case E_StorageKind.MedicalBox:
                if (No > 10)
                    return;
                iItemIdx = WL.GameManager.ThingManage.FindEmpty(10001);
                if (iItemIdx == 0)
                {
                    UIHandle.AC_shortMsgForm.showMsg("身上欄位空間不足", 1f);
                    return;
                }
                WL.GameManager.FConnect.SedMessage((byte)Game.Connect.eMessage.WHC_CupBoard, (byte)WHC_CupBoard.eTakeStoreItemFromIceBox,
                    CBaseConnect.ByteToChar(10)
                    + CBaseConnect.ByteToChar((byte)FurIdx)
                    + CBaseConnect.ByteToChar((byte)No));
                break;
        }
    }

    /// <summary>
    /// 一次取出多個物品
    /// </summary>
    /// <param name="TakeVal"></param>
    /// <param name="iCheckNum"></param>
    public void DoGetItemMulti(bool[] TakeVal, int iCheckNum)
    {
        // One request is sent per flagged slot from 1 to iCheckNum. A refused slot only returns
        // from DoGetItem, so the loop moves on to the next slot.
        for (int i = 1; i <= iCheckNum; i++)
        {
            if (TakeVal[i])
            {
                DoGetItem(i);
            }
        }
    }

    /// <summary>
    /// 存入多個東西
    /// </summary>
    /// <param name="SelectedVal"></param>
    public void DoSaveItemMulti(bool[] SelectedVal)
    {
        // isPut marks the occupied box slots 1 to 10. For the ice box every entry stays false.
        bool[] isPut = new bool[11];
        int iNIdx = 1;
        int iPtFromIdx = 1;

        for (int i = 0; i < isPut.Length; ++i)
        {
            isPut[i] = false;
        }
        switch (m_eStorageKind)
        {
            case E_StorageKind.IceBox:
                break;
            case E_StorageKind.StoreBox:
                for (int i = 1; i <= 10; ++i)
                {
                    if (Player.StoreBoxSpace[i].ID != 0)
                    {
                        isPut[i] = true;
                    }
                }
                break;
            case E_StorageKind.PotionBox:
                for (int i = 1; i <= 10; ++i)
                {
                    if (Player.PotionBoxSpace[i].ID != 0)
                    {
                        isPut[i] = true;
                    }
                }
                break;
            case E_StorageKind.MedicalBox:
                for (int i = 1; i <= 10; ++i)
                {
                    if (Player.MedicalBoxSpace[i].ID != 0)
                    {
                        isPut[i] = true;
                    }
                }
                break;
        }
        // Each selected bag slot from 1 to 50 gets the next free box slot at or after iPtFromIdx.
        // For example, with store-box slots 1 and 3 full, two selected items go to slots 2 and 4.
        // The loop stops at the first item with no free slot or that DoSaveItem rejects, so the
        // ice box stops at its first selected item.
        for (int i = 1; i <= 50; i++)
        {
            if (SelectedVal[i] == true)
            {
                iNIdx = 0;
                for (int k = iPtFromIdx; k <= 10; ++k)
                {
                    if (!isPut[k])
                    {
                        iNIdx = k;
                        break;
                    }
                }

                if (iNIdx == 0) return;
                if (!DoSaveItem(i, iNIdx)) return;
                // The slot is marked locally, because the player's box spaces change only when
                // RevMutiBoxResult runs.
                isPut[iNIdx] = true;
                iPtFromIdx = iNIdx + 1;
            }
        }
    }

    /// <summary>
    /// 存入單個東西
    /// </summary>
    /// <param name="iIdxFrom">來源:0以上</param>
    /// <param name="iIdxTo">目標:0以上10以下</param>
    public bool DoSaveItem(int iIdxFrom, int iIdxTo)
    {
        // 0以上
        Game.Data.COneItemData oidata = DataMgrs.ItemData.GetOneItem(Player.Thing[iIdxFrom].ID);
        // The bag slot must be from 1 to 50 and must hold an item.
        if (iIdxFrom <= 0)
            return false;
        if (iIdxFrom > 50)
            return false;
        if (Player.Thing[iIdxFrom].ID == 0)
            return false;
        
        switch (m_eStorageKind)
        {
            case Game.Type.E_StorageKind.IceBox:
                break;
            case Game.Type.E_StorageKind.StoreBox:
                // The store box only accepts item kinds in this list, and kind 28 only when
                // GetCanOverlap is true for the item.
                if (
                    !(new ArrayList(new byte[] { 28, 31, 33, 34, 35, 36, 37, 38, 51 }).Contains(oidata.Kind))
                    )
                {
                    UIHandle.AC_shortMsgForm.showMsg("此物品無法存放置",1f);
                    return false;
                }
                else if (
                    oidata.Kind == 28
                    && !DataMgrs.ItemData.GetCanOverlap(oidata.ID)
                    )
                {
                    UIHandle.AC_shortMsgForm.showMsg("此物品無法存放置", 1f);
                    return false;
                }
                // 10以下
                if (
                    iIdxTo > 10
                    )
                {
                    return false;
                }
                // An occupied target falls back to the first empty slot from FindSaveEmpty; 0
                // there means the box is full.
                if (Player.StoreBoxSpace[iIdxTo].ID != 0)
                {
                    iIdxTo = FindSaveEmpty();
                    if (iIdxTo == 0)
                    {
                        return false;
                    }
                }
                // The payload is the kind code 3, the furniture byte, the box slot and the bag
                // slot. Returning true means the request was sent, not that the server has
                // confirmed it.
                WL.GameManager.FConnect.SedMessage((byte)Game.Connect.eMessage.WHC_CupBoard, (byte)WHC_CupBoard.ePutItemToIceBox,
                    CBaseConnect.ByteToChar(3)
                    + CBaseConnect.ByteToChar((byte)FurIdx)
                    + CBaseConnect.ByteToChar((byte)iIdxTo)
                    + CBaseConnect.ByteToChar((byte)iIdxFrom));
                return true;
            case Game.Type.E_StorageKind.PotionBox:
                // A return of 0 from IsPotionItem means the item is not allowed in the potion box.
                if (
                    DataMgrs.ItemData.IsPotionItem(oidata.ID) == 0
                    )
                {
                    UIHandle.AC_shortMsgForm.showMsg("此物品無法存放置", 1f);
                    return false;
                }
                // 10以下
                if (
                    iIdxTo > 10
                    )
                {
                    return false;
                }
                if (Player.PotionBoxSpace[iIdxTo].ID != 0)
                {
                    iIdxTo = FindSaveEmpty();
                    if (iIdxTo == 0)
                    {
                        return false;
                    }
                }
                WL.GameManager.FConnect.SedMessage((byte)Game.Connect.eMessage.WHC_CupBoard, (byte)WHC_CupBoard.ePutItemToIceBox,
                    CBaseConnect.ByteToChar(5)
                    + CBaseConnect.ByteToChar((byte)FurIdx)
                    + CBaseConnect.ByteToChar((byte)iIdxTo)
                    + CBaseConnect.ByteToChar((byte)iIdxFrom));
                return true;
            case Game.Type.E_StorageKind.MedicalBox:
                // A return of 0 from IsMedicalItem means the item is not allowed in the medical
                // box.
                if (
                    DataMgrs.ItemData.IsMedicalItem(oidata.ID) == 0
                    )
                {
                    UIHandle.AC_shortMsgForm.showMsg("此物品無法存放置", 1f);
                    return false;
                }
                // 10以下
                if (
                    iIdxTo > 10
                    )
                {
                    return false;
                }
                if (Player.MedicalBoxSpace[iIdxTo].ID != 0)
                {
                    iIdxTo = FindSaveEmpty();
                    if (iIdxTo == 0)
                    {
                        return false;
                    }
                }
                WL.GameManager.FConnect.SedMessage((byte)Game.Connect.eMessage.WHC_CupBoard, (byte)WHC_CupBoard.ePutItemToIceBox,
                    CBaseConnect.ByteToChar(9)
                    + CBaseConnect.ByteToChar((byte)FurIdx)
                    + CBaseConnect.ByteToChar((byte)iIdxTo)
                    + CBaseConnect.ByteToChar((byte)iIdxFrom));
                return true;
        }
        // Reached for the ice box or an unset kind.
        return false;
    }

    /// <summary>
    /// 尋找儲存區域空欄位
    /// </summary>
    private int FindSaveEmpty()
    {
        // Returns the first slot from 1 to 10 with ID 0 in the box that matches m_eStorageKind, or
        // 0 when that box is full or the kind is the ice box.
        switch (m_eStorageKind)
        {
            case Game.Type.E_StorageKind.IceBox:
                break;
            case Game.Type.E_StorageKind.StoreBox:
                for (int i = 1; i <= 10; ++i)
                {
                    if (Player.StoreBoxSpace[i].ID == 0)
                    {
                        return i;
                    }
                }
                break;
            case Game.Type.E_StorageKind.PotionBox:
                for (int i = 1; i <= 10; ++i)
                {
                    if (Player.PotionBoxSpace[i].ID == 0)
                    {
                        return i;
                    }
                }
                break;
            case Game.Type.E_StorageKind.MedicalBox:
                for (int i = 1; i <= 10; ++i)
                {
                    if (Player.MedicalBoxSpace[i].ID == 0)
                    {
                        return i;
                    }
                }
                break;
        }
        return 0;
    }
}
