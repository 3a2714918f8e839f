/*
 * Runs a house-scene panel with three jobs: making items from recipes, paging through the player's
 * placeable items, and dragging those items onto floor tiles. Picking a recipe row in OnList1TagUp
 * sets the 1-based CompoundIdx, looks for a blueprint and fills the ingredient rows from the
 * counts CheckStuff gathers. OnBtnMakeUp runs its guards, then calls CheckStuff, which builds
 * SedMsg from bag slots and idle furniture; StartMaking adds a prefix and a suffix to SedMsg and
 * sends it. UpdateItemImage fills ten grid cells whose first cell carries the drag handlers:
 * onDrag tints tiles through bCheckPlace, and onDragEnd passes the item to CUtensilManage. Start
 * sets the static Instance and OnDestroy clears it, while Update draws a progress bar during a
 * timed job.
 */
using System;
using System.Collections.Generic;
using Game.Connect;
using Game.Const;
using Game.Data;
using Game.Logic;
using Game.Type;
using Game.Utility;
using UnityEngine;

public class CHouseForm : MonoBehaviour
{
    /// <summary>
    /// ItemImage gets eleven entries because the grid cells are numbered 1 to 10 and index 0 is
    /// never filled.
    /// </summary>
    public CHouseForm()
    {
        this.ItemImage = new CTCY_EquipImage[11];
        this.m_TargetFloor = new List<Vector3>();
        this.m_tItemIdxList = new List<int>();
    }

    /// <summary>
    /// Runs as the callback once an item atlas has loaded, and uses the same fit-to-40 rule as
    /// OnList1TagUp. The sprite is first set to its native size, then scaled by 40 divided by its
    /// larger side. For example, 80x60 gives a scale of 40/80 = 0.5, while a 32x32 sprite is left
    /// unscaled.
    /// </summary>
    private void AfterItmeAtlasDownloadDo(UISprite uisp)
    {
        uisp.MakePixelPerfect();
        int num = (uisp.width <= uisp.height) ? uisp.height : uisp.width;
        if ((uisp.width > 40) || (uisp.height > 40))
        {
            float num2 = 40f / ((float)num);
            uisp.transform.localScale = new Vector3(num2, num2);
        }
    }

    /// <summary>
    /// Shows the furniture form labelled with the name of the selected furniture's item, and closes
    /// the owned-item panel and both make lists so that only one panel is visible.
    /// </summary>
    public void Appear()
    {
        COneItemData oneItem = DataMgrs.ItemData.GetOneItem(CHouseManager.Instance.SelectFurniture.rdFur.ID);
        CFurnitureForm.Instance.Label_0.text = "所選取的器具為[FF0000FF]" + oneItem.Name.ToString() + "[FFFFFFFF], 你想要? ";
        g_Func.SetGOActive(CFurnitureForm.Instance.gameObject, true);
        g_Func.SetGOActive(this.Form_OwnFur, false);
        this.MakeFormDisAppear();
    }

    /// <summary>
    /// Shorthand overloads: each one falls through to CheckStuff(bShowMsg, false), and with no
    /// argument a shortfall shows a message.
    /// </summary>
    public bool CheckStuff() => 
        this.CheckStuff(true);

    public bool CheckStuff(bool bShowMsg)
    {
        return this.CheckStuff(bShowMsg, false);
    }

    /// <summary>
    /// Returns true and leaves the request payload in SedMsg when the bag and idle furniture cover
    /// the selected recipe at the quantity in MakeQuantField. It also leaves the owned count of
    /// each ingredient in OwnThingQuant, which OnList1TagUp reads even when the result is false.
    /// </summary>
    public bool CheckStuff(bool bShowMsg, bool bSelectList)
    {
        bool flag = false;
        try
        {
            // The payload and the owned counts are reset on every call, so a failed check never
            // leaves an old SedMsg for StartMaking to send.
            this.SedMsg = string.Empty;
            this.OwnThingQuant = new ushort[6];
            // Leaving the furniture scene or a normal floor closes the make lists. A child of
            // Form_MakeList is passed so that FormDisAppear takes its full-close branch.
            if (!gGameRuleFunc.IsFurSysSceneNum(WL.InGamePlayer.SceneNum) || !gGameRuleFunc.IsFurNormalFloor(WL.InGamePlayer.NowFloorIdx))
            {
                this.FormDisAppear(this.Form_MakeList.transform.GetChild(0).gameObject);
                return flag;
            }
            // CompoundIdx counts from 1 into CompoundList, and 0 means no recipe is selected.
            if ((this.CompoundIdx <= 0) || (this.CompoundIdx > this.CompoundList.Count))
            {
                return flag;
            }
            // numArray holds the amount still needed for each ingredient, indexed from 1 to
            // StuffNum. OwnThingQuant has six entries, so a recipe can have at most five
            // ingredients.
            ushort[] numArray = new ushort[this.CompoundList[this.CompoundIdx - 1].StuffNum + 1];
            // The total output is capped at 50. For example, MakeNum 3 with quantity "20" gives
            // 60, which is over 50, so the field becomes 50/3 = 16.
            if (((int.Parse(this.MakeQuantField.text) * this.CompoundList[this.CompoundIdx - 1].MakeNum) > 50))
            {
                this.MakeQuantField.text = ((50 / this.CompoundList[this.CompoundIdx - 1].MakeNum)).ToString();
            }
            if (int.Parse(this.MakeQuantField.text) < 0)
            {
                this.MakeQuantField.text = "0";
            }
            // Each ingredient's total need is capped at 999, which can lower the quantity again.
            // For example, Num 100 at quantity 16 gives 1600, so the field becomes 999/100 = 9.
            for (int i = 1; i <= this.CompoundList[this.CompoundIdx - 1].StuffNum; i++)
            {
                if (((this.CompoundList[this.CompoundIdx - 1].StuffAry[i].Num * int.Parse(this.MakeQuantField.text)) > 999))
                {
                    this.MakeQuantField.text = ((999 / this.CompoundList[this.CompoundIdx - 1].StuffAry[i].Num)).ToString();
                }
                numArray[i] = (ushort) (this.CompoundList[this.CompoundIdx - 1].StuffAry[i].Num * int.Parse(this.MakeQuantField.text));
            }
            string str = string.Empty;
            // The quantity goes into the payload as a single byte.
            byte num3 = byte.Parse(this.MakeQuantField.text);
            str = CBaseConnect.ByteToChar(num3);
            // Both of these fields carry a zero byte followed by a zero word.
            string str2 = CBaseConnect.ByteToChar(0) + CBaseConnect.WordToChar(0);
            string str3 = CBaseConnect.ByteToChar(0) + CBaseConnect.WordToChar(0);
            string str4 = string.Empty;
            // Scans bag slots 1 to 50, skipping empty slots. Every matching slot adds to the owned
            // count, but it adds to the consumed list only while that ingredient is still needed.
            for (int j = 1; j <= 50; j++)
            {
                if (WL.InGamePlayer.Thing[j].ID == 0)
                {
                    continue;
                }
                int num7 = 1;
                while (num7 <= this.CompoundList[this.CompoundIdx - 1].StuffNum)
                {
                    // A slot matches when it holds the ingredient's ID, has a quantity above zero
                    // and is idle according to ThingManage.
                    if ((((this.CompoundList[this.CompoundIdx - 1].StuffAry[num7].StuffId == WL.InGamePlayer.Thing[j].ID) && (WL.InGamePlayer.Thing[j].Quant > 0)) && WL.GameManager.ThingManage.ThingIsIdle(j)))
                    {
                        this.OwnThingQuant[num7] = (ushort) (this.OwnThingQuant[num7] + WL.InGamePlayer.Thing[j].Quant);
                        if (numArray[num7] > 0)
                        {
                            byte num8;
                            // Takes the smaller of what is still needed and what the slot holds.
                            // For example, if 7 are needed and slot 3 holds 5, then 5 are taken
                            // and 2 are still needed; a later slot holding 4 then gives 2.
                            if (numArray[num7] > WL.InGamePlayer.Thing[j].Quant)
                            {
                                num8 = WL.InGamePlayer.Thing[j].Quant;
                            }
                            else
                            {
                                num8 = (byte) numArray[num7];
                            }
                            numArray[num7] = (ushort) (numArray[num7] - num8);
                            // Each consumed slot adds a slot-number byte and a count byte to str4.
                            str4 = str4 + CBaseConnect.ByteToChar((byte) j) + CBaseConnect.ByteToChar(num8);
                        }
                    }
                    num7++;
                }
            }
            // A count byte equal to half of str4's length goes in front of the entries.
            str4 = CBaseConnect.ByteToChar((byte) (str4.Length / 2)) + str4;
            int num9 = 0;
            string str5 = string.Empty;
            // Scans furniture slots 1 to 130 and keeps only those with an ID, a VenderIdx of zero
            // and a UseStatus of zero.
            for (ushort k = 1; k <= 130; k = (ushort) (k + 1))
            {
                if (CUtensilManage.Instance.FurnitureAry[k].ID == 0)
                {
                    continue;
                }
                if (CUtensilManage.Instance.FurnitureAry[k].VenderIdx != 0)
                {
                    continue;
                }
                if (CUtensilManage.Instance.FurnitureAry[k].UseStatus != 0)
                {
                    continue;
                }
                int num11 = 1;
                while (num11 <= this.CompoundList[this.CompoundIdx - 1].StuffNum)
                {
                    if (this.CompoundList[this.CompoundIdx - 1].StuffAry[num11].StuffId == CUtensilManage.Instance.FurnitureAry[k].ID)
                    {
                        bool bSkip = false;
                        int num12;
                        // Cupboard-type furniture cannot be used while any of its stall slots 1 to
                        // 10 holds an item or another piece of furniture sits on top of it.
                        if (DataMgrs.ItemData.IscupboardFur(CUtensilManage.Instance.FurnitureAry[k].ID) == 1)
                        {
                            num12 = 0;
                            num9 = 1;
                            while (num9 <= 10)
                            {
                                if (CUtensilManage.Instance.UtensilAry[k].FurStallItemary[num9] != 0)
                                {
                                    num12++;
                                    break;
                                }
                                num9++;
                            }
                            if ((num12 > 0) || WL.GameManager.HouseManager.CheckHaveAboveFur(k))
                            {
                                bSkip = true;
                            }
                        }
                        // Furniture with ID 39012 is likewise skipped while either of its stall
                        // slots 1 or 2 is filled.
                        if (!bSkip && (CUtensilManage.Instance.FurnitureAry[k].ID == 39012))
                        {
                            num12 = 0;
                            num9 = 1;
                            while (num9 <= 2)
                            {
                                if (CUtensilManage.Instance.UtensilAry[k].FurStallItemary[num9] != 0)
                                {
                                    num12++;
                                    break;
                                }
                                num9++;
                            }
                            if (num12 != 0)
                            {
                                bSkip = true;
                            }
                        }
                        if (!bSkip)
                        {
                            // Each usable furniture piece counts as one unit toward the
                            // ingredient. While the ingredient is still needed, the piece's slot
                            // index goes into str5 as a word.
                            byte num13 = 1;
                            this.OwnThingQuant[num11] = (ushort) (this.OwnThingQuant[num11] + num13);
                            if (numArray[num11] > 0)
                            {
                                numArray[num11] = (ushort) (numArray[num11] - num13);
                                str5 = str5 + CBaseConnect.WordToChar(k);
                            }
                        }
                    }
                    num11++;
                }
            }
            // str5 also gets a count byte in front, equal to its length halved.
            str5 = CBaseConnect.ByteToChar((byte) (str5.Length / 2)) + str5;
            // This final pass checks ingredients 1 to StuffNum. Owned counts are capped at 9999
            // for display, and any need still above zero makes the check fail.
            for (int m = 1; m <= (numArray.GetUpperBound(0)); m++)
            {
                if (this.OwnThingQuant[m] > 9999)
                {
                    this.OwnThingQuant[m] = 9999;
                }
                if (numArray[m] != 0)
                {
                    // A shortfall returns false only when bShowMsg is set. When bShowMsg is false,
                    // the loop keeps going and the method still builds SedMsg and returns true, so
                    // callers such as OnList1TagUp use it only to fill OwnThingQuant.
                    flag = false;
                    if (bShowMsg)
                    {
                        UIHandle.AC_shortMsgForm.showMsg("原料不足", 2f);
                        return flag;
                    }
                }
            }
            // The payload order is quantity, the two zero fields, the consumed bag slots, then the
            // furniture indices; StartMaking later adds to both ends.
            this.SedMsg = ((str + str2) + str3) + str4 + str5;
            flag = true;
        }
        catch (Exception)
        {
        }
        // An exception in the body, such as a quantity text int.Parse cannot read, ends in the
        // empty catch and leaves the result false.
        return flag;
    }

    /// <summary>
    /// Destroys the grid's children from the last one down to index 1 and keeps child 0, which
    /// OnList1TagUp reuses as the template row.
    /// </summary>
    private void ClearListGrid(GameObject go)
    {
        GameObject grid = go.transform.Find("Scroll View/Grid").gameObject;
        for (int i = grid.transform.childCount - 1; i >= 1; i--)
        {
            Transform child = grid.transform.GetChild(i);
            g_Func.DestroyAndGC(child.gameObject, false, false, false);
        }
    }

    /// <summary>
    /// Closes the other panels and asks the player to confirm finishing the current job at once.
    /// Only a "yes" sends the request through SedCompleteMake.
    /// </summary>
    public void CompleteMake(GameObject go)
    {
        this.MakeFormDisAppear();
        g_Func.SetGOActive(CFurnitureForm.Instance.gameObject, false);
        g_Func.SetGOActive(CBedStorageNpcForm.Instance.gameObject, false);
        g_Func.SetGOActive(this.Form_OwnFur, false);
        // The cost is one unit per started 180 seconds left. For example, 400 seconds left gives
        // 400/180 = 2.22, which rounds up to 3. The value is negative if MakeEndTime has already
        // passed.
        int num = Mathf.CeilToInt(((float) (WL.InGamePlayer.MakeEndTime - DateTime.Now).TotalSeconds) / 180f);
        Action yesCB = delegate {
            this.SedCompleteMake();
        };
        object[] objArray1 = new object[] { "[FF0000FF]", DataMgrs.ItemData.GetName(this.CompoundList[this.CompoundIdx - 1].ItemId), "[FFFFFFFF]製作立即完成需消耗[FF0000FF]", num, "綠鑽[FFFFFFFF]\n是否確定?" };
        UIHandle.AC_shortMsgForm.showMsg(yesCB, g_Func.DoNothing(), string.Concat(objArray1), true);
    }

    /// <summary>
    /// Pages the owned-item grid and wraps around at both ends: right on the last page goes to page
    /// 1, and left on page 1 goes to the last page. A single page ignores the arrows.
    /// </summary>
    private void DoClikArrw(GameObject go)
    {
        if (this.m_OwnFurTotalPage != 1)
        {
            if (go.name == "Btn_ArrwR")
            {
                if (this.m_OwnFurNowPage == this.m_OwnFurTotalPage)
                {
                    this.UpdateItemImage(1);
                }
                else
                {
                    this.UpdateItemImage(this.m_OwnFurNowPage + 1);
                }
            }
            else if (this.m_OwnFurNowPage == 1)
            {
                this.UpdateItemImage(this.m_OwnFurTotalPage);
            }
            else
            {
                this.UpdateItemImage(this.m_OwnFurNowPage - 1);
            }
        }
    }

    public void DisAppear()
    {
        g_Func.SetGOActive(base.gameObject, false);
    }

    /// <summary>
    /// Close-button handler: go is the button, and SetGOParentActive hides the panel that holds it.
    /// A button on Form_MakeList also hides Form_MakeList2, empties both grids and hides the item
    /// popup. A button on Form_MakeList2 empties only its own grid.
    /// </summary>
    public void FormDisAppear(GameObject go)
    {
        if (go != null)
        {
            if (go.transform.parent == this.Form_MakeList.transform)
            {
                g_Func.SetGOActive(this.Form_MakeList2, false);
                this.ClearListGrid(this.Form_MakeList);
                this.ClearListGrid(this.Form_MakeList2);
                CMainForm.Instance.ShowPopMakeThingInfo(false, 0, Vector3.zero);
            }
            else if (go.transform.parent == this.Form_MakeList2.transform)
            {
                this.ClearListGrid(this.Form_MakeList2);
            }
            g_Func.SetGOParentActive(go, false);
        }
    }

    public int getExtraCount(ushort aMakeId) => 
        this.getExtraCount(aMakeId, 0);

    public int getExtraCount(ushort aMakeId, byte aChoose)
    {
        int num = 0;
        return num;
    }

    /// <summary>
    /// Hides both make lists, trims their grids back to the template row and hides the item popup.
    /// It does this whichever panel was open.
    /// </summary>
    public void MakeFormDisAppear()
    {
        g_Func.SetGOActive(this.Form_MakeList, false);
        g_Func.SetGOActive(this.Form_MakeList2, false);
        this.ClearListGrid(this.Form_MakeList);
        this.ClearListGrid(this.Form_MakeList2);
        CMainForm.Instance.ShowPopMakeThingInfo(false, 0, Vector3.zero);
    }

    /// <summary>
    /// The make button checks, in order: a pending server reply, a valid recipe, bathing, a job
    /// already running, and team membership when the player is not the leader. After a scene check
    /// and a slot limit check, CheckStuff must pass before StartMaking is reached, directly or
    /// after a confirmation.
    /// </summary>
    public void OnBtnMakeUp(GameObject go)
    {
        if (!CUtensilManage.Instance.bWaitRespond)
        {
            if ((this.CompoundIdx < 1) || (this.CompoundIdx > this.CompoundList.Count))
            {
                return;
            }
            if (WL.InGamePlayer.isDoBathinHome)
            {
                UIHandle.AC_shortMsgForm.showMsg("洗澡中，無法製作物品", 2f);
            }
            else if (WL.InGamePlayer.MakingThingIdx != 0)
            {
                UIHandle.AC_shortMsgForm.showMsg("一次只能做一個物品", 2f);
            }
            else if ((WL.InGamePlayer.Team.LeaderID != 0) && (WL.InGamePlayer.Team.LeaderID != WL.InGamePlayer.ID))
            {
                UIHandle.AC_shortMsgForm.showMsg("無法進行製作", 2f);
            }
            else
            {
                // The marked helper is cleared before the request is built, so StartMaking sends 0
                // for it.
                WL.InGamePlayer.MarkHuman = 0;
                if (!gGameRuleFunc.IsFurSysSceneNum(WL.InGamePlayer.SceneNum) || !gGameRuleFunc.IsFurNormalFloor(WL.InGamePlayer.NowFloorIdx))
                {
                    this.FormDisAppear(this.Form_MakeList.transform.GetChild(0).gameObject);
                    return;
                }
                if ((this.CompoundIdx < 1) || (this.CompoundIdx > this.CompoundList.Count))
                {
                    return;
                }
                // Outside the player's own house at most three unfinished items are allowed.
                // Inside, FindMakingThingAryEmpty returning 0 means there is no free slot, shown
                // as a limit of five.
                if (!CUtensilManage.Instance.isPCinHouse())
                {
                    if (WL.InGamePlayer.MakingIdxList.Count >= 3)
                    {
                        UIHandle.AC_shortMsgForm.showMsg("已經有 3個 半成品，無法再製作", 3f);
                        return;
                    }
                }
                else if (CUtensilManage.Instance.FindMakingThingAryEmpty() == 0)
                {
                    UIHandle.AC_shortMsgForm.showMsg("已經有 5個 半成品，無法再製作", 3f);
                    return;
                }
                // This call with the message enabled is what builds SedMsg. StartMaking has no
                // other payload source and reads it later, possibly after the confirmation dialog.
                if (this.CheckStuff())
                {
                    ushort itemId = this.CompoundList[this.CompoundIdx - 1].ItemId;
                    rdRE_Furniture nRec = new rdRE_Furniture();
                    COneItemData oneItem = DataMgrs.ItemData.GetOneItem(itemId);
                    if (oneItem.ID != 0)
                    {
                        // Items that go into the bag when finished need a free slot from
                        // ThingManage.FindEmpty before making can start.
                        if ((((DataMgrs.ItemData.IsCanPutInHome(itemId) != 0) || (oneItem.FurPutKind == 4)) || DataMgrs.ItemData.IsSrickItem(itemId)) || DataMgrs.ItemData.IsWallpaperItem(itemId))
                        {
                            if (WL.GameManager.ThingManage.FindEmpty(itemId) == 0)
                            {
                                UIHandle.AC_shortMsgForm.showMsg("身上空間不足", 2f);
                                return;
                            }
                        }
                        else
                        {
                            // Other items are refused when they have no left-hand picture. nRec is
                            // filled with position 1,1,1 and direction 0.
                            if ((DataMgrs.ItemData.IsCanPutInHome(this.CompoundList[this.CompoundIdx - 1].ItemId) == 0) && (oneItem.PicLeftId == 0))
                            {
                                UIHandle.AC_shortMsgForm.showMsg("此物品無圖", 2f);
                                return;
                            }
                            nRec.ID = itemId;
                            nRec.X = 1;
                            nRec.Y = 1;
                            nRec.Z = 1;
                            nRec.Direction = 0;
                        }
                        // When CUtensilManage reports there is already a suggested amount of this
                        // item, the player must confirm before StartMaking runs.
                        if (CUtensilManage.Instance.CheckOverSuggest(this.CompoundList[this.CompoundIdx - 1]))
                        {
                            Action yesCB = delegate {
                                this.StartMaking();
                            };
                            UIHandle.AC_shortMsgForm.showMsg(yesCB, g_Func.DoNothing(), "目前已有足夠數量的[FF0000FF]" + DataMgrs.ItemData.GetName(this.CompoundList[this.CompoundIdx - 1].ItemId) + "\n[FFFFFFFF]是否仍確定製作?", true);
                        }
                        else
                        {
                            this.StartMaking();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Destroys the ten grid images and drops every reference, including the static Instance, so no
    /// later code can reach the destroyed form through them.
    /// </summary>
    private void OnDestroy()
    {
        for (int i = 0; i < this.ItemImage.Length; i++)
        {
            g_Func.DestroyAndGC(this.ItemImage[i], false, false, false);
        }
        this.ItemImage = null;
        this.m_TargetFloor = null;
        this.m_tItemIdxList = null;
        Instance = null;
        this.Form_MakeList = null;
        this.Form_MakeList2 = null;
        this.Form_OwnFur = null;
        this.CompoundList = null;
        this.Label_1 = null;
        this.Label_2 = null;
        this.Label_3 = null;
        this.Label_OwnFur1 = null;
        this.SedMsg = null;
        this.OwnThingQuant = null;
        this.MakeQuantField = null;
        this.List1Toggle = null;
        this.TimeBar = null;
        this.strBtnOk = null;
        this.strBtnAbort = null;
        this.strBtnCancel = null;
        this.OriItem = null;
        this.BtnOwnFur = null;
        this.BtnCompleteMake = null;
        this.BtnOpenComputerForm = null;
        this.MakeNpc = null;
    }

    /// <summary>
    /// Recipe-row toggle handler. A null argument re-runs the last toggle without the redirect to
    /// an unfinished item. A toggle that was just switched off is ignored.
    /// </summary>
    public void OnList1TagUp(UIToggle go = null)
    {
        bool flag = true;
        if (go == null)
        {
            flag = false;
            go = this.List1Toggle;
        }
        else
        {
            if (!go.value)
            {
                return;
            }
            this.List1Toggle = go;
        }
        if (go != null)
        {
            // The toggle's object name is the 1-based recipe index. A name that is not a number
            // makes ushort.Parse throw.
            ushort compoundIdx = ushort.Parse(go.gameObject.name);
            this.CompoundIdx = compoundIdx;
            CMainForm.Instance.ShowPopMakeThingInfo(true, this.CompoundList[compoundIdx - 1].ItemId, new Vector3(-395f, 75f));
            CUtensilManage.Instance.BluePrintKind = 0;
            CUtensilManage.Instance.BluePrintIdx = 0;
            // A recipe that needs a blueprint looks for it in the bag first (kind 1) and then in
            // the bank (kind 2). StartMaking sends the kind and index. If neither holds it, a
            // message names the blueprint and the list is not shown.
            if (this.CompoundList[compoundIdx - 1].BluePrint != 0)
            {
                CUtensilManage.Instance.BluePrintIdx = WL.InGamePlayer.FindItem(this.CompoundList[compoundIdx - 1].BluePrint, 0);
                if (CUtensilManage.Instance.BluePrintIdx != 0)
                {
                    CUtensilManage.Instance.BluePrintKind = 1;
                }
                if (CUtensilManage.Instance.BluePrintKind == 0)
                {
                    CUtensilManage.Instance.BluePrintIdx = CBankThingManage.FindID(this.CompoundList[compoundIdx - 1].BluePrint, false);
                    if (CUtensilManage.Instance.BluePrintIdx != 0)
                    {
                        CUtensilManage.Instance.BluePrintKind = 2;
                    }
                }
                if (CUtensilManage.Instance.BluePrintKind == 0)
                {
                    object[] args = new object[] { "製作", DataMgrs.ItemData.GetOneItem(this.CompoundList[compoundIdx - 1].ItemId).Name, "需要\" ", DataMgrs.ItemData.GetOneItem(this.CompoundList[compoundIdx - 1].BluePrint).Name, "\" " };
                    UIHandle.AC_shortMsgForm.showMsg(string.Concat(args), 2.5f);
                    return;
                }
            }
            // Only on a real click: if making slots 1 to 5 hold an idle entry for the same item,
            // that slot is stored in MsgIdx2 and the computer form opens, but only when MsgStep is
            // 0.
            if (flag)
            {
                for (int i = 1; i <= 5; i++)
                {
                    if (((CUtensilManage.Instance.MakingThingAry[i].Id > 0) && !CUtensilManage.Instance.MakingThingAry[i].bMaking) && (this.CompoundList[compoundIdx - 1].ItemId == CUtensilManage.Instance.MakingThingAry[i].Id))
                    {
                        if (CUtensilManage.Instance.MsgStep == 0)
                        {
                            CUtensilManage.Instance.MsgIdx2 = (ushort) i;
                            this.MakeFormDisAppear();
                            CComputerForm.Instance.FormAppear(null);
                        }
                        return;
                    }
                }
            }
            // Builds one row per ingredient in Form_MakeList2. CheckStuff is called only to
            // refresh OwnThingQuant for the colour and count labels.
            GameObject gameObject = this.Form_MakeList2.transform.Find("Scroll View/Grid").gameObject;
            UIGrid grid = gameObject.GetComponent<UIGrid>();
            Transform child = null;
            COneItemData oneItem;
            this.CheckStuff(false, true);
            int num2 = 1;
            while (num2 <= this.CompoundList[compoundIdx - 1].StuffNum)
            {
                // Existing rows are reused by position, and a missing row is cloned from the
                // previous row. Rows are renamed to their ingredient number.
                if (gameObject.transform.childCount >= num2)
                {
                    child = gameObject.transform.GetChild(num2 - 1);
                }
                else
                {
                    child = CDupFunc.CloneGameObject<Transform>(child.gameObject, new Vector3(0f, 0f));
                }
                child.gameObject.name = num2.ToString();
                Transform transform3 = child.Find("Sprite");
                oneItem = DataMgrs.ItemData.GetOneItem(this.CompoundList[compoundIdx - 1].StuffAry[num2].StuffId);
                UISprite uisp = transform3.GetComponent<UISprite>();
                uisp.spriteName = oneItem.BoySGID.ToString();
                uisp.atlas = WL.GameManager.AtlasManager.GetAtlas_Item(uisp, oneItem.BoySGID, new ProcOfVoidWihtSprite(this.AfterItmeAtlasDownloadDo));
                uisp.MakePixelPerfect();
                // Sprites larger than 40 pixels are scaled down to fit. This also runs in
                // AfterItmeAtlasDownloadDo in case the atlas arrives later.
                if ((uisp.width > 40) || (uisp.height > 40))
                {
                    int num3 = (uisp.width <= uisp.height) ? uisp.height : uisp.width;
                    float num4 = 40f / ((float) num3);
                    uisp.transform.localScale = new Vector3(num4, num4);
                }
                transform3 = child.Find("Label");
                UILabel label = transform3.GetComponent<UILabel>();
                label.text = oneItem.Name.ToString();
                transform3 = child.Find("Label2");
                label = transform3.GetComponent<UILabel>();
                // The owned count turns green when it reaches the per-unit amount Num, not Num
                // times the quantity. The amount is padded to three characters, for example "5 /
                // 12 ".
                string str2 = (this.OwnThingQuant[num2] >= this.CompoundList[compoundIdx - 1].StuffAry[num2].Num) ? "[00AA00FF]" : "[FF0000FF]";
                label.text = str2 + this.OwnThingQuant[num2].ToString() + "[000000FF]" + string.Format(" /{0,3} ", this.CompoundList[compoundIdx - 1].StuffAry[num2].Num) + "個";
                num2++;
            }
            // Rows beyond StuffNum are destroyed from the end, and the first row is always kept.
            for (int j = gameObject.transform.childCount; j > 1; j--)
            {
                if (j > this.CompoundList[compoundIdx - 1].StuffNum)
                {
                    Transform extraChild = gameObject.transform.GetChild(j - 1);
                    g_Func.DestroyAndGC(extraChild.gameObject, false, false, false);
                }
            }
            grid.enabled = true;
            oneItem = DataMgrs.ItemData.GetOneItem(this.CompoundList[compoundIdx - 1].ItemId);
            this.Label_2.text = "製作[00AAFFFF]" + oneItem.Name.ToString() + "[FFFFFFFF]所需零件";
            g_Func.SetGOActive(this.Form_MakeList2, true);
            g_Func.SetGOActive(this.Form_OwnFur, false);
        }
    }

    /// <summary>
    /// While dragging, reads the hovered tile from an object name like "Floor_3,7" (giving x=3,
    /// y=7) and tints the tiles the item would cover. If the pointer is not over a floor object,
    /// the earlier tint is cleared and nothing new is tinted.
    /// </summary>
    protected void onDrag(GameObject go)
    {
        int x = 0;
        int y = 0;
        GameObject hoveredObject = UICamera.hoveredObject;
        if (hoveredObject)
        {
            string str = hoveredObject.name;
            if (str.IndexOf("Floor_") >= 0)
            {
                str = g_Func.CutStrAfterKey(ref str, "Floor_");
            }
            else
            {
                if (this.m_TargetFloor.Count != 0)
                {
                    for (int i = 0; i < this.m_TargetFloor.Count; i++)
                    {
                        // Restores each highlighted tile to the colour (0,0,0,1).
                        WL.GameManager.HouseManager.Floor[(int) this.m_TargetFloor[i].x, (int) this.m_TargetFloor[i].y].color = new Color32(0, 0, 0, 1);
                    }
                }
                this.m_TargetFloor.Clear();
                return;
            }
            // x is the text between "Floor_" and the comma. The name is then cut again from the
            // start to get y, the text after the comma.
            x = int.Parse(g_Func.CutStrBeforeKey(ref str, ","));
            str = hoveredObject.name;
            str = g_Func.CutStrAfterKey(ref str, "Floor_");
            y = int.Parse(g_Func.CutStrAfterKey(ref str, ","));
        }
        COneItemData oneItem = DataMgrs.ItemData.GetOneItem(this.OriItem.EquipImage.ID);
        Vector2 pos = new Vector2((float) x, (float) y);
        byte iSubKind = 0;
        // For items whose FurPutKind has bit 4 set, the direction depends on the tile. A tile on
        // the valid rect's y row gives direction 0, a tile on its x column gives 1, and any other
        // tile keeps 0.
        if ((oneItem.FurPutKind & 4) != 0)
        {
            if (((int) pos.y) == ((int) gFurConst.SizeKindToValidRect[(int) CUtensilManage.Instance.HomeSceneSize].y))
            {
                iSubKind = 0;
            }
            else if (((int) pos.x) == ((int) gFurConst.SizeKindToValidRect[(int) CUtensilManage.Instance.HomeSceneSize].x))
            {
                iSubKind = 1;
            }
        }
        this.ChangeTargetFloorColor(pos, iSubKind);
    }

    /// <summary>
    /// On drop, the tints are cleared and the item is handed to CUtensilManage. RetainFurniture is
    /// always dropped on the hovered tile, which may be (0,0). Other items go onto the utensil
    /// under the pointer if there is one, and also onto the floor when a tile was hit.
    /// </summary>
    protected void onDragEnd(GameObject go)
    {
        GameObject hoveredObject = UICamera.hoveredObject;
        if (this.m_TargetFloor.Count != 0)
        {
            for (int i = 0; i < this.m_TargetFloor.Count; i++)
            {
                WL.GameManager.HouseManager.Floor[(int) this.m_TargetFloor[i].x, (int) this.m_TargetFloor[i].y].color = new Color32(0, 0, 0, 1);
            }
        }
        this.m_TargetFloor.Clear();
        TPoint grid = this.GetHoveredGridPos();
        if (this.OriItem.EquipImage.Item_Kind == E_Itemkind.RetainFurniture)
        {
            CUtensilManage.Instance.DropItemToFloor(this.OriItem, grid.x, grid.y);
        }
        else
        {
            TGdUtensil component = (hoveredObject != null) ? hoveredObject.GetComponent<TGdUtensil>() : null;
            if ((component != null) && (this.OriItem != null))
            {
                CUtensilManage.Instance.DropItemToUtensil(this.OriItem, component.Index);
            }
            if ((this.OriItem != null) && !grid.Equals(TPoint.zero))
            {
                CUtensilManage.Instance.DropItemToFloor(this.OriItem, grid.x, grid.y);
            }
        }
    }

    /// <summary>
    /// Returns the tile from a "Floor_x,y" object name, or TPoint.zero when nothing is hovered or
    /// the hovered object is not a floor tile.
    /// </summary>
    private TPoint GetHoveredGridPos()
    {
        GameObject hoveredObject = UICamera.hoveredObject;
        if (hoveredObject == null)
        {
            return TPoint.zero;
        }
        string str = hoveredObject.name;
        if (str.IndexOf("Floor_") < 0)
        {
            return TPoint.zero;
        }
        str = g_Func.CutStrAfterKey(ref str, "Floor_");
        int x = int.Parse(g_Func.CutStrBeforeKey(ref str, ","));
        str = hoveredObject.name;
        str = g_Func.CutStrAfterKey(ref str, "Floor_");
        int y = int.Parse(g_Func.CutStrAfterKey(ref str, ","));
        return new TPoint(x, y);
    }

    /// <summary>
    /// Clears the old tint, lets bCheckPlace rebuild m_TargetFloor, then paints every covered tile
    /// green if the item fits and red if it does not. The Vector2 becomes a Vector3 with z set to
    /// 0.
    /// </summary>
    private void ChangeTargetFloorColor(Vector2 vGrid, int iFurDir)
    {
        if (this.m_TargetFloor.Count != 0)
        {
            for (int i = 0; i < this.m_TargetFloor.Count; i++)
            {
                WL.GameManager.HouseManager.Floor[(int) this.m_TargetFloor[i].x, (int) this.m_TargetFloor[i].y].color = new Color32(0, 0, 0, 1);
            }
        }
        this.m_TargetFloor.Clear();
        Color color;
        if (this.bCheckPlace(vGrid, iFurDir))
        {
            color = Color.green;
        }
        else
        {
            color = Color.red;
        }
        for (int j = 0; j < this.m_TargetFloor.Count; j++)
        {
            WL.GameManager.HouseManager.Floor[(int) this.m_TargetFloor[j].x, (int) this.m_TargetFloor[j].y].color = color;
        }
    }

    /// <summary>
    /// Collects the tiles the dragged item would cover into m_TargetFloor, with z as the layer it
    /// would sit on, and reports whether every check passes. Tiles outside the valid area fail but
    /// are not collected, and neither are tiles when HouseManager is null.
    /// </summary>
    private bool bCheckPlace(Vector3 vGrid, int iFurDir)
    {
        int utensilIdx = 0;
        int layer = 1;
        bool bCanPlace = true;
        this.m_TargetFloor.Clear();
        COneItemData oneItem = DataMgrs.ItemData.GetOneItem(this.OriItem.EquipImage.ID);
        COneItemData baseItem;
        // Direction 1 swaps width and height. For example, SizeW 2 and SizeH 3 at (4,5) become 3x2
        // and cover x 4 to 6 and y 5 to 6.
        Vector2 size = (iFurDir == 1) ? new Vector2((float) oneItem.SizeH, (float) oneItem.SizeW) : new Vector2((float) oneItem.SizeW, (float) oneItem.SizeH);
        for (byte x = (byte) vGrid.x; x <= ((((byte) vGrid.x) + size.x) - 1f); x++)
        {
            for (byte y = (byte) vGrid.y; y <= ((((byte) vGrid.y) + size.y) - 1f); y++)
            {
                utensilIdx = 0;
                layer = 1;
                if (!gFurConst.SizeKindToValidRect2[(int) CUtensilManage.Instance.HomeSceneSize].Overlaps(new Rect((float) x, (float) y, 1f, 1f)))
                {
                    bCanPlace = false;
                }
                else if (WL.GameManager.HouseManager != null)
                {
                    // Items with bit 4 set may not go past the valid rect's y row when facing
                    // direction 0, or past its x column when facing direction 1.
                    if ((oneItem.FurPutKind & 4) != 0)
                    {
                        if (iFurDir == 0)
                        {
                            if (y > ((int) gFurConst.SizeKindToValidRect[(int) CUtensilManage.Instance.HomeSceneSize].y))
                            {
                                bCanPlace = false;
                            }
                        }
                        else if ((iFurDir == 1) && (x > ((int) gFurConst.SizeKindToValidRect[(int) CUtensilManage.Instance.HomeSceneSize].x)))
                        {
                            bCanPlace = false;
                        }
                    }
                    // Layers 1 to 4 are scanned, and the highest occupied layer gives the utensil
                    // the item would rest on.
                    for (byte z = 1; z <= 4; z++)
                    {
                        if (WL.GameManager.HouseManager.FloorUtensilIdx[x, y, z] > 0)
                        {
                            utensilIdx = WL.GameManager.HouseManager.FloorUtensilIdx[x, y, z];
                        }
                    }
                    // An occupied tile accepts the item only if the item has bit 2 set, the item
                    // underneath has bit 1 set, and the stack fits within four layers. For
                    // example, a base at Z 1 with SizeL 2 under an item with SizeL 1 gives 1+2+1-1
                    // = 3, which is at most 4, so the item sits on layer 3.
                    if (utensilIdx != 0)
                    {
                        if ((oneItem.FurPutKind & 2) != 0)
                        {
                            baseItem = DataMgrs.ItemData.GetOneItem(CUtensilManage.Instance.UtensilAry[utensilIdx].ID);
                            if ((baseItem.FurPutKind & 1) != 0)
                            {
                                if ((((CUtensilManage.Instance.UtensilAry[utensilIdx].rdFur.Z + baseItem.SizeL) + oneItem.SizeL) - 1) <= 4)
                                {
                                    layer = CUtensilManage.Instance.UtensilAry[utensilIdx].rdFur.Z + baseItem.SizeL;
                                }
                                else
                                {
                                    bCanPlace = false;
                                }
                            }
                            else
                            {
                                bCanPlace = false;
                            }
                        }
                        else
                        {
                            bCanPlace = false;
                        }
                    }
                    this.m_TargetFloor.Add(new Vector3((float) x, (float) y, (float) layer));
                }
            }
        }
        // Every covered tile must share one layer, so a footprint that would sit partly on a base
        // and partly on bare floor fails.
        if (this.m_TargetFloor.Count > 1)
        {
            for (byte i = 0; i < (this.m_TargetFloor.Count - 1); i++)
            {
                if (this.m_TargetFloor[i].z != this.m_TargetFloor[i + 1].z)
                {
                    bCanPlace = false;
                }
            }
        }
        return bCanPlace;
    }

    /// <summary>
    /// Starts the drag of the grid cell and records it as OriItem, which onDrag and onDragEnd read.
    /// The cloned drag copy is found by its "(Clone)" name and given a UIPanel with a fixed depth.
    /// </summary>
    private void onEpItemDragStart(GameObject go)
    {
        CustomDragDropItem component = go.GetComponent<CustomDragDropItem>();
        if (component != null)
        {
            component.StartDragging();
            this.OriItem = component;
        }
        GameObject gameObject = GameObject.Find(go.name + "(Clone)");
        if (gameObject != null)
        {
            UIPanel panel = gameObject.GetComponent<UIPanel>();
            if (panel == null)
            {
                panel = gameObject.AddComponent<UIPanel>();
            }
            if (panel != null)
            {
                panel.depth = 0x9c4a;
            }
        }
        component.EnableUIColl();
    }

    /// <summary>
    /// Closes the make lists, the furniture and storage forms and the owned-item panel before
    /// opening the computer form, if it exists.
    /// </summary>
    public void OpenComputerForm(GameObject go)
    {
        this.MakeFormDisAppear();
        g_Func.SetGOActive(CFurnitureForm.Instance.gameObject, false);
        g_Func.SetGOActive(CBedStorageNpcForm.Instance.gameObject, false);
        g_Func.SetGOActive(this.Form_OwnFur, false);
        if (CComputerForm.Instance)
        {
            CComputerForm.Instance.FormAppear(null);
        }
    }

    public void OpenOwnFur(GameObject go)
    {
        this.MakeFormDisAppear();
        g_Func.SetGOActive(CFurnitureForm.Instance.gameObject, false);
        g_Func.SetGOActive(CBedStorageNpcForm.Instance.gameObject, false);
        // The panel must be active before UpdateItemImage, because that method does nothing while
        // Form_OwnFur is hidden.
        g_Func.SetGOActive(this.Form_OwnFur, true);
        this.UpdateItemImage(1);
    }

    /// <summary>
    /// Shows the computer button only while making slots 1 to 5 hold an entry with an ID above
    /// zero.
    /// </summary>
    public void RefreshBtnComputer()
    {
        g_Func.SetGOActive(this.BtnOpenComputerForm.gameObject, false);
        for (int i = 1; i <= 5; i++)
        {
            if (CUtensilManage.Instance.MakingThingAry[i].Id > 0)
            {
                g_Func.SetGOActive(this.BtnOpenComputerForm.gameObject, true);
                return;
            }
        }
    }

    /// <summary>
    /// Asks the server to finish the job in the making slot stored in MsgIdx2.
    /// </summary>
    public void SedCompleteMake()
    {
        WL.GameManager.FConnect.SedMessage(0x40, 5, CBaseConnect.ByteToChar((byte) CUtensilManage.Instance.MsgIdx2));
    }

    /// <summary>
    /// Sets the singleton and wires buttons by method name, so renaming OpenOwnFur, CompleteMake,
    /// FormDisAppear, DoClikArrw or OnBtnMakeUp breaks the wiring without any error.
    /// </summary>
    private void Start()
    {
        Instance = this;
        GameObject obj = GameObject.Find("UI Root/House");
        this.BtnOwnFur = g_Func.CreateBtnClick(base.gameObject, "Btn_OwnFur", "Btn_OwnFur", this, "OpenOwnFur", true);
        this.BtnCompleteMake = g_Func.CreateBtnClick(base.gameObject, "Btn_CompleteMake", "Btn_CompleteMake", this, "CompleteMake", true);
        this.BtnOpenComputerForm = g_Func.CreateBtnClick(base.gameObject, "Btn_OpenComputerForm", "Btn_OpenComputerForm", this, "OpenComputerForm", true);
        Transform transform = base.transform.Find("Form_MakeList");
        if (transform != null)
        {
            this.Form_MakeList = transform.gameObject;
            g_Func.CreateBtnClick(this.Form_MakeList, "Btn_Close_s", "Btn_Close_s", this, "FormDisAppear", true);
            g_Func.CreateBtnClick(this.Form_MakeList, "Btn_Cancel", "Btn_Cancel", this, "FormDisAppear", true);
        }
        transform = base.transform.Find("Form_MakeList/Label");
        if (transform != null)
        {
            this.Label_1 = transform.GetComponent<UILabel>();
        }
        transform = base.transform.Find("Form_MakeList2");
        if (transform != null)
        {
            this.Form_MakeList2 = transform.gameObject;
            g_Func.CreateBtnClick(this.Form_MakeList2, "Btn_Close_s", "Btn_Close_s", this, "FormDisAppear", true);
            g_Func.CreateBtnClick(this.Form_MakeList2, "Btn_Cancel", "Btn_Cancel", this, "FormDisAppear", true);
            g_Func.CreateBtnClick(this.Form_MakeList2, "Btn_OK", "Btn_MakeUp", this, "OnBtnMakeUp", true);
        }
        transform = base.transform.Find("Form_MakeList2/Label");
        if (transform != null)
        {
            this.Label_2 = transform.GetComponent<UILabel>();
        }
        // MakeQuantField is a label on a new object that is not parented to this form. It only
        // holds the make quantity as text, starting at "1", which CheckStuff reads and clamps.
        GameObject obj3 = new GameObject();
        this.MakeQuantField = obj3.AddComponent<UILabel>();
        this.MakeQuantField.text = "1";
        transform = base.transform.Find("TimeBar");
        if (transform != null)
        {
            this.TimeBar = transform.GetComponent<UIScrollBar>();
        }
        transform = base.transform.Find("Form_OwnFur");
        if (transform != null)
        {
            this.Form_OwnFur = transform.gameObject;
            g_Func.CreateBtnClick(this.Form_OwnFur, "Btn_Close_s", "Btn_Close_s", this, "FormDisAppear", true);
            g_Func.CreateBtnClick(this.Form_OwnFur, "Btn_ArrwR", "Btn_ArrwR", this, "DoClikArrw", true);
            g_Func.CreateBtnClick(this.Form_OwnFur, "Btn_ArrwL", "Btn_ArrwL", this, "DoClikArrw", true);
        }
        transform = base.transform.Find("Form_OwnFur/Label");
        if (transform != null)
        {
            this.Label_OwnFur1 = transform.GetComponent<UILabel>();
        }
        // Only the house owner gets the owned-item button. For the owner in a furniture scene, a
        // marked helper ID is restored as the make NPC.
        g_Func.SetGOActive(this.BtnOwnFur.gameObject, CUtensilManage.Instance.isOwner());
        if (gGameRuleFunc.IsFurSysSceneNum(WL.InGamePlayer.SceneNum) && CUtensilManage.Instance.isOwner() && (WL.InGamePlayer.MarkHumanID != 0))
        {
            WL.InGamePlayer.SetMakeNPC((ushort) WL.InGamePlayer.MarkHumanID);
        }
        this.RefreshBtnComputer();
    }

    /// <summary>
    /// Sends the make request and updates the UI from the recipe's timing. It must follow a
    /// successful CheckStuff, because it adds to SedMsg in place, and a second call would stack
    /// another prefix.
    /// </summary>
    private void StartMaking()
    {
        // Puts the selected furniture slot and the recipe's Compound2Data index in front of the
        // payload as two words.
        this.SedMsg = CBaseConnect.WordToChar(WL.InGamePlayer.SelectFurIdx) + CBaseConnect.WordToChar(DataMgrs.Compound2Data.FindOneIdx(this.CompoundList[this.CompoundIdx - 1].ItemId)) + this.SedMsg;
        // After the payload come the blueprint kind and index bytes, the marked helper byte and
        // the helper ID.
        WL.GameManager.FConnect.SedMessage(0x40, 1, ((((this.SedMsg + CBaseConnect.ByteToChar(CUtensilManage.Instance.BluePrintKind)) + CBaseConnect.ByteToChar(CUtensilManage.Instance.BluePrintIdx)) + CBaseConnect.ByteToChar((byte) WL.InGamePlayer.MarkHuman)) + CBaseConnect.IntToChar(WL.InGamePlayer.MarkHumanID)));
        // Timed recipes only close the list. Item IDs 37002 and 38027 show a done message, and
        // other items show a started message. Both of those branches set bWaitRespond, which
        // blocks OnBtnMakeUp until something else clears it.
        if (this.CompoundList[this.CompoundIdx - 1].Timez > 0)
        {
            this.FormDisAppear(this.Form_MakeList.transform.GetChild(0).gameObject);
        }
        else if ((this.CompoundList[this.CompoundIdx - 1].ItemId == 37002) || (this.CompoundList[this.CompoundIdx - 1].ItemId == 38027))
        {
            this.FormDisAppear(this.Form_MakeList.transform.GetChild(0).gameObject);
            UIHandle.AC_shortMsgForm.showMsg("製作" + DataMgrs.ItemData.GetName(this.CompoundList[this.CompoundIdx - 1].ItemId) + "完成", 1.5f);
            CUtensilManage.Instance.bWaitRespond = true;
        }
        else
        {
            UIHandle.AC_shortMsgForm.showMsg("開始製作" + DataMgrs.ItemData.GetName(this.CompoundList[this.CompoundIdx - 1].ItemId), 1.5f);
            CUtensilManage.Instance.bWaitRespond = true;
        }
        if (!WL.InGamePlayer.CoolairBeCheck)
        {
            WL.InGamePlayer.CheckCoolair();
        }
    }

    /// <summary>
    /// Redraws the current page, for example after an item moves.
    /// </summary>
    public void UpdateNowItemImage()
    {
        this.UpdateItemImage(this.m_OwnFurNowPage);
    }

    /// <summary>
    /// Rebuilds the owned-item grid for a 1-based page, ten cells per page in two rows of five.
    /// Nothing happens while the panel is hidden, and a page beyond the last one leaves everything
    /// as it was.
    /// </summary>
    public void UpdateItemImage(int iSelectPage = 1)
    {
        if (this.Form_OwnFur.activeSelf)
        {
            this.m_tItemIdxList.Clear();
            // Bag slots 1 to 50 are listed when IsCanPutInHome returns 0 or the ID is a utensil
            // ID.
            for (int i = 1; i <= 50; i++)
            {
                if ((DataMgrs.ItemData.IsCanPutInHome(UIHandle.UI_ItemForm.ItemImage[i].ID) == 0) || DataMgrs.ItemData.IsUtensilId(UIHandle.UI_ItemForm.ItemImage[i].ID))
                {
                    this.m_tItemIdxList.Add(i);
                }
            }
            // Furniture with UseStatus 1 is added as its index plus 50, so entries 51 to 180 mean
            // furniture and 1 to 50 mean bag slots.
            for (int j = 1; j <= 130; j++)
            {
                rdRE_Furniture rfurniture = WL.GameManager.UtensilManage.FurnitureAry[j];
                if ((rfurniture.ID > 0) && (rfurniture.UseStatus == 1))
                {
                    this.m_tItemIdxList.Add(j + 50);
                }
            }
            // For example, 0 entries give |-1|/10+1 = 1 page, 10 entries give 1 page, and 11
            // entries give 2.
            this.m_OwnFurTotalPage = (Mathf.Abs((int) (this.m_tItemIdxList.Count - 1)) / 10) + 1;
            if (iSelectPage <= this.m_OwnFurTotalPage)
            {
                this.m_OwnFurNowPage = iSelectPage;
                this.Label_OwnFur1.text = this.m_OwnFurNowPage.ToString() + "/" + this.m_OwnFurTotalPage.ToString();
                Transform transform = base.transform.Find("Form_OwnFur/Items");
                int j1 = (this.m_OwnFurNowPage - 1) * 10;
                if (transform != null)
                {
                    GameObject gameObject;
                    // Cell "1" is the template, and it is created from the "ItemGrid" prefab when
                    // missing. Only it gets the drag handlers, and the Count checks stop them from
                    // being added twice on redraws. Other cells are copied from it.
                    if (base.transform.Find("Form_OwnFur/Items/1") != null)
                    {
                        gameObject = base.transform.Find("Form_OwnFur/Items/1").gameObject;
                    }
                    else
                    {
                        gameObject = WL.InstanceGameObject("ItemGrid", transform.gameObject);
                        gameObject.gameObject.name = "1";
                    }
                    UIEventTrigger component = gameObject.GetComponent<UIEventTrigger>();
                    EventDelegate item = null;
                    if (component.onDragEnd.Count == 0)
                    {
                        item = new EventDelegate(this, "onDragEnd");
                        item.parameters[0] = new EventDelegate.Parameter(gameObject, "gameObject");
                        component.onDragEnd.Add(item);
                    }
                    if (component.onDrag.Count == 0)
                    {
                        item = new EventDelegate(this, "onDrag");
                        item.parameters[0] = new EventDelegate.Parameter(gameObject, "gameObject");
                        component.onDrag.Add(item);
                    }
                    if (component.onDragStart.Count == 0)
                    {
                        item = new EventDelegate(this, "onEpItemDragStart");
                        item.parameters[0] = new EventDelegate.Parameter(gameObject, "gameObject");
                        component.onDragStart.Add(item);
                    }
                    if (gameObject != null)
                    {
                        GameObject original = null;
                        for (int l = 1; l <= 2; l++)
                        {
                            for (int m = 1; m <= 5; m++)
                            {
                                int num5 = ((l - 1) * 5) + m;
                                string str = "Form_OwnFur/Items/" + num5.ToString();
                                Transform transform2 = base.transform.Find(str);
                                // Cells past the end of the list are destroyed, including cell "1"
                                // when the list is empty; a later call creates it again.
                                if (j1 >= this.m_tItemIdxList.Count)
                                {
                                    if (transform2)
                                    {
                                        g_Func.DestroyAndGC(transform2.gameObject, false, false, false);
                                    }
                                    continue;
                                }
                                int num6 = this.m_tItemIdxList[j1];
                                if (num6 > 50)
                                {
                                    CTCY_EquipImage.HandleCreate(ref this.ItemImage[num5], num6 - 50, E_Itemkind.RetainFurniture);
                                }
                                else
                                {
                                    CTCY_EquipImage.HandleCreate(ref this.ItemImage[num5], num6, E_Itemkind.Body);
                                }
                                if (num5 == 1)
                                {
                                    original = gameObject;
                                }
                                else if (transform2 != null)
                                {
                                    original = transform2.gameObject;
                                }
                                else
                                {
                                    original = NGUITools.AddChild(transform.gameObject, original);
                                }
                                original.name = num5.ToString();
                                // Cells sit 54 pixels apart, with columns going right and rows
                                // going down from the grid start plus its offset.
                                original.transform.localPosition = new Vector3((float) ((this.C_GridStartX + this.xFix) + (54f * (m - 1))), (float) ((this.C_GridStartY + this.yFix) - (54f * (l - 1))), 0f);
                                j1++;
                                // Furniture cells clear their status flags, while bag cells copy
                                // them from the matching item-form image so locks and in-use
                                // states look the same.
                                if (this.ItemImage[num5].Item_Kind == E_Itemkind.RetainFurniture)
                                {
                                    this.ItemImage[num5].DoLinkObj(E_FormType.None, original, true, true);
                                    this.ItemImage[num5].SelectedKind = 0;
                                    this.ItemImage[num5].isStallInHome = false;
                                    this.ItemImage[num5].isUseBone = false;
                                    this.ItemImage[num5].isLockKind = 0;
                                    this.ItemImage[num5].isUsed = E_TrafficUse.None;
                                }
                                else
                                {
                                    int index = this.ItemImage[num5].Index;
                                    this.ItemImage[num5].DoLinkObj(E_FormType.Equip, original, true, true);
                                    this.ItemImage[num5].SelectedKind = UIHandle.UI_ItemForm.ItemImage[index].SelectedKind;
                                    this.ItemImage[num5].isStallInHome = UIHandle.UI_ItemForm.ItemImage[index].isStallInHome;
                                    this.ItemImage[num5].isUseBone = UIHandle.UI_ItemForm.ItemImage[index].isUseBone;
                                    this.ItemImage[num5].isLockKind = UIHandle.UI_ItemForm.ItemImage[index].isLockKind;
                                    this.ItemImage[num5].isUsed = UIHandle.UI_ItemForm.ItemImage[index].isUsed;
                                }
                                this.ItemImage[num5].DoCorrectShowItemPic();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Set in Start and cleared in OnDestroy, so it is null before Start has run and after the form
    /// is destroyed.
    /// </summary>
    public static CHouseForm Instance = null;
    public GameObject Form_MakeList;
    public GameObject Form_MakeList2;
    public GameObject Form_OwnFur;
    public UILabel Label_1;
    public UILabel Label_2;
    public UILabel Label_3;
    public UILabel Label_OwnFur1;
    /// <summary>
    /// Recipes shown in the make list, indexed by CompoundIdx - 1.
    /// </summary>
    public List<COneCompoundItemRdData> CompoundList = new List<COneCompoundItemRdData>();
    public ushort CompoundIdx;
    /// <summary>
    /// Request payload built by CheckStuff and extended by StartMaking.
    /// </summary>
    public string SedMsg = string.Empty;
    private UILabel MakeQuantField;
    public UIToggle List1Toggle;
    private UIScrollBar TimeBar;
    private int C_GridStartX;
    private int C_GridStartY;
    private float xFix;
    private float yFix;
    /// <summary>
    /// The grid cell being dragged, set when a drag starts and read by onDrag, bCheckPlace and
    /// onDragEnd.
    /// </summary>
    protected CustomDragDropItem OriItem;
    /// <summary>
    /// Owned count per ingredient, indexed 1 to 5.
    /// </summary>
    private ushort[] OwnThingQuant = new ushort[6];
    private UIButton BtnOwnFur;
    public UIButton BtnCompleteMake;
    public UIButton BtnOpenComputerForm;
    public string strBtnOk = string.Empty;
    public string strBtnAbort = "Btn_Abort_1";
    public string strBtnCancel = string.Empty;
    private CTCY_EquipImage[] ItemImage;
    public CFollowNpc MakeNpc;
    /// <summary>
    /// Tiles currently tinted: x and y are tile coordinates and z is the layer. onDrag,
    /// ChangeTargetFloorColor and onDragEnd reset these tiles before clearing the list.
    /// </summary>
    private List<Vector3> m_TargetFloor;
    /// <summary>
    /// Grid entries for UpdateItemImage: values 1 to 50 are bag slots, and values above 50 are
    /// furniture indices plus 50.
    /// </summary>
    private List<int> m_tItemIdxList;
    private int m_OwnFurNowPage = 1;
    private int m_OwnFurTotalPage = 1;

    /// <summary>
    /// While a job runs, which means MakeEndTime is not MinValue, the bar shows elapsed time and
    /// follows the make NPC's visible object, or the player if there is no NPC.
    /// </summary>
    private void Update()
    {
        if (WL.InGamePlayer == null)
        {
            return;
        }
        if (WL.InGamePlayer.MakeEndTime != DateTime.MinValue)
        {
            g_Func.SetGOActive(this.TimeBar.gameObject, true);
            // The bar is filled to 1 minus remaining over required time. For example, 150 of 600
            // seconds left gives 0.75, and the value goes past 1 once the end time has passed.
            this.TimeBar.barSize = 1f - (((float) (WL.InGamePlayer.MakeEndTime - DateTime.Now).TotalSeconds) / WL.InGamePlayer.MakeRequireTime);
            if (this.MakeNpc != null)
            {
                if (this.MakeNpc.CurrentShowObj != null)
                {
                    this.TimeBar.transform.position = this.MakeNpc.CurrentShowObj.transform.position;
                }
            }
            else
            {
                this.TimeBar.transform.position = WL.InGamePlayer.Role.transform.position;
            }
        }
        else if (this.TimeBar != null)
        {
            g_Func.SetGOActive(this.TimeBar.gameObject, false);
        }
    }
}
