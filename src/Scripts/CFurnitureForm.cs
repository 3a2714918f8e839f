/*
 * Drives the action panel for a piece of furniture in a player's house, using whatever furniture
 * `CHouseManager.Instance.SelectFurniture` holds when a button is pressed. `Start` wires the
 * panel's buttons, caches its label and hides the panel. Gather checks ownership and that the item
 * and any contents fit in a scratch copy of the inventory before asking the server to pick the
 * item up. UseFurniture either fills the house form's recipe list or hands off by item kind to
 * storage, trash, seating, bathing, maid or bed handling. Most paths end by closing the house
 * form, but every guard that fails returns early and leaves it open.
 */
using System;
using System.Linq;
using Game.Type;
using Game.Type.Role;
using UnityEngine;
using Game.Logic;
using Game.Data;
using Game.Utility;
using Game.Connect;
using static Game.Logic.UIHandle;

public class CFurnitureForm : MonoBehaviour
{
    /// <summary>
    /// Holds the panel once its `Start` has run, and stays null until then.
    /// </summary>
    public static CFurnitureForm Instance = null;

    /// <summary>
    /// Filled from the child named "Label" if one exists, and left null otherwise.
    /// </summary>
    public UILabel Label_0;
    void Start()
    {
        CFurnitureForm.Instance = this;
        // Close and Cancel call `FormDisAppear` on `CHouseForm.Instance`, so `CHouseForm` has to
        // be set up before this `Start` runs.
        g_Func.CreateBtnClick(this.gameObject, "Btn_Close_s", "Btn_Close_s", CHouseForm.Instance, "FormDisAppear");
        g_Func.CreateBtnClick(this.gameObject, "Btn_Cancel", "Btn_Cancel", CHouseForm.Instance, "FormDisAppear");
        g_Func.CreateBtnClick(this.gameObject, "Btn_Rotate", "Btn_Rotate", this, "Rotate");
        g_Func.CreateBtnClick(this.gameObject, "Btn_OK", "Btn_OK", this, "UseFurniture");
        g_Func.CreateBtnClick(this.gameObject, "Btn_Gather", "Btn_Gather", this, "Gather");
        Transform tr1 = transform.FindChild("Label");
        if (tr1 != null)
        {
            Label_0 = tr1.GetComponent<UILabel>();
        }

        // The panel is hidden only after its buttons are registered, so they work as soon as it is
        // shown.
        g_Func.SetGOActive(this.gameObject, false);
    }


    #region gather
    /// <summary>
    /// Picks up the selected furniture, but only after a local dry run shows that the item, and for
    /// item 38049 also its contents, fit in the player's inventory. On success it sends the request
    /// and closes the house form; a failing guard returns without closing it.
    /// </summary>
    public void Gather(GameObject go)
    {
        // Outside furniture scenes or normal floors nothing happens at all, and the house form
        // stays open.
        if (gGameRuleFunc.IsFurSysSceneNum(WL.InGamePlayer.SceneNum) && gGameRuleFunc.IsFurNormalFloor(WL.InGamePlayer.NowFloorIdx))
        {
            if (WL.InGamePlayer.ID != CUtensilManage.Instance.OwnerId)
            {
                AC_shortMsgForm.showMsg("不在自己家裡，不能執行此功能", 2f);
                return;
            }
            if (WL.InGamePlayer.MakingThingIdx != 0)
            {
                AC_shortMsgForm.showMsg("物品製作中，不能收回", 1.5f);
                return;
            }

            // Scratch 50x50 grid used only for the dry run; the `finally` block destroys it on
            // every path that reaches the `try`, including early returns.
            CTRE_ItemGrid ItemGrid = CTRE_ItemGrid.Create(50, 50);

            try
            {
                bool bCanGather = true;
                // `furIdx` indexes `FurnitureAry`; if that entry has ID 0, nothing is checked or
                // sent, but the house form still closes.
                ushort furIdx = CHouseManager.Instance.SelectFurniture.FurIdx;

                if (CUtensilManage.Instance.FurnitureAry[furIdx].ID != 0)
                {
                    COneItemData itemData = null;
                    itemData = DataMgrs.ItemData.GetOneItem(CHouseManager.Instance.SelectFurniture.rdFur.ID);
                    // Direction 1 swaps `SizeW` and `SizeH` on the returned item data, so the fit
                    // check uses the turned footprint. For example, a 2x3 item becomes 3x2.
                    switch (CUtensilManage.Instance.FurnitureAry[furIdx].Direction)
                    {
                        case 1:
                            {
                                byte Templby = itemData.SizeW;
                                itemData.SizeW = itemData.SizeH;
                                itemData.SizeH = Templby;
                                break;
                            }
                    }

                    ushort contentIdx;
                    byte bItemCount; //物件的數量，共用
                    // Furniture with something resting on it can't be gathered; this return still
                    // runs the `finally` cleanup.
                    if (WL.GameManager.HouseManager.CheckHaveAboveFur(furIdx))
                    {
                        AC_shortMsgForm.showMsg("請先將上面的器具取下", 2f);
                        bCanGather = false;
                        return;
                    }

                    if (bCanGather)
                    {
                        // The real inventory is copied into the scratch grid, so the `AddItemInto`
                        // calls below test capacity without changing what the player holds.
                        UI_ItemForm.ItemGrid.CloneTo(ItemGrid);
                        if (itemData.ID == 0)
                        {
                            bCanGather = false;
                        }
                    }



                    // `bItemCount` is passed by ref and reset before each add, so one result never
                    // carries into the next call.
                    bItemCount = 0;
                    if (bCanGather && ItemGrid.AddItemInto(itemData.ID, 1, ref bItemCount) == 0)
                    {
                        AC_shortMsgForm.showMsg("身上物己滿,無法放置", 1000);
                        bCanGather = false;

                    }

                    //首飾盒要特別處裡
                    if (bCanGather && itemData.ID == 38049)
                    {
                        // Slots 1 to 10 of `ContentIdxAry` hold `FurnitureAry` indices of stored
                        // pieces, and 0 means empty. Each content is added to the same grid after
                        // the box, so the check covers everything together: a box holding three
                        // items needs room for four adds.
                        for (int i = 1; i <= 10; ++i)
                        {
                            bItemCount = 0;
                            contentIdx = CUtensilManage.Instance.FurnitureAry[furIdx].ContentIdxAry[i];
                            if (contentIdx > 0)
                                if (ItemGrid.AddItemInto(CUtensilManage.Instance.FurnitureAry[contentIdx].ID, 1, ref bItemCount) == 0)
                                {
                                    AC_shortMsgForm.showMsg("身上物己滿,無法放置", 1000);
                                    bCanGather = false;
                                    break;
                                }
                        }
                    }


                    //server要判斷，容器內不能有物件

                    if (bCanGather)
                    {
                        // Only the request is sent, carrying the furniture index as a word. The
                        // furniture is not removed locally here.
                        WL.GameManager.FConnect.SedMessage(62, 2, CBaseConnect.WordToChar(CHouseManager.Instance.SelectFurniture.FurIdx));
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Uses Unity's object-to-bool test, so a grid that was already destroyed is
                // skipped.
                if (ItemGrid)
                {
                    g_Func.DestroyAndGC(ItemGrid);
                    ItemGrid = null;
                }
            }

        }
        else
        {
            return;
        }
        // Reached after a send, a failed fit check, an empty slot, or an exception swallowed by
        // the `catch`.
        CHouseForm.Instance.FormDisAppear(go);
    }
    #endregion

    #region rotate
    /// <summary>
    /// Switches the furniture's mirror state locally and closes the form; no server message is sent
    /// here.
    /// </summary>
    public void Rotate(GameObject go)
    {
        CHouseManager.Instance.SelectFurniture.SwitchMirror();
        CHouseForm.Instance.FormDisAppear(go);
    }
    #endregion
    #region Use
    /// <summary>
    /// With recipes available it shows them as a selectable list. Otherwise it dispatches on the
    /// item's kind: storage and trash open their forms and return, while seating, stairs, bathing,
    /// maid and bed checks may each act in turn.
    /// </summary>
    public void UseFurniture(GameObject go)
    {
        ushort home;
        // Indexed by seat number 1 or 2 and holds the key of another player sitting there; index 0
        // is never written.
        int[] oh = new int[3];
        byte usePos;
        COneItemData itemData = null;
        // Seat to request, defaulting to 1; further down it is reused to hold the bed kind.
        byte mby = 1;
        itemData = DataMgrs.ItemData.GetOneItem(CHouseManager.Instance.SelectFurniture.rdFur.ID);
        // The colour tag prefix tints the furniture name shown as the house form's title.
        CHouseForm.Instance.Label_1.text = "[00AAFFFF]" + itemData.Name.ToString();
        // The shared list is cleared first, so a visitor, who adds nothing, always ends in the
        // non-recipe branch.
        CHouseForm.Instance.CompoundList.Clear();
        if (CUtensilManage.Instance.isOwner())
        {
            DataMgrs.Compound2Data.FindUtensil(itemData.ID, ref CHouseForm.Instance.CompoundList);
        }
        // For item 38049, recipes found for each stored content are appended after those of the
        // box itself.
        if (CUtensilManage.Instance.isOwner() && itemData.ID == 38049)
        {
            for (int i = 1; i <= 10; ++i)
            {
                if (CHouseManager.Instance.SelectFurniture.rdFur.ContentIdxAry[i] > 0)
                {
                    COneItemData contentData = DataMgrs.ItemData.GetOneItem(CUtensilManage.Instance.FurnitureAry[CHouseManager.Instance.SelectFurniture.rdFur.ContentIdxAry[i]].ID);
                    DataMgrs.Compound2Data.FindUtensil(contentData.ID, ref CHouseForm.Instance.CompoundList);
                }
            }
        }

        if (CHouseForm.Instance.CompoundList.Count > 0)
        {
            GameObject goGrid = CHouseForm.Instance.Form_MakeList.transform.Find("Scroll View/Grid").gameObject;
            UIGrid uig = goGrid.GetComponent<UIGrid>();
            CHouseForm.Instance.List1Toggle = null;
            // `childIdx` counts rows actually shown, while `i` walks `CompoundList`. Rows are
            // named by `i`, so the name still maps back to `CompoundList[i - 1]`. For example,
            // with three recipes where the second has `OpenUsed` 1, the two rows are named "1" and
            // "3".
            int childIdx = 1;
            for (int i = 1; i <= CHouseForm.Instance.CompoundList.Count; ++i)
            {
                
                itemData = DataMgrs.ItemData.GetOneItem(CHouseForm.Instance.CompoundList[i - 1].ItemId);
                if (itemData.OpenUsed == 1)
                    continue;

                // Existing grid children are reused in order; once they run out, the last toggle
                // assigned is cloned.
                if (goGrid.transform.childCount >= childIdx)
                {
                    CHouseForm.Instance.List1Toggle = goGrid.transform.GetChild(childIdx - 1).GetComponent<UIToggle>();
                }
                else
                {
                    
                    CHouseForm.Instance.List1Toggle = CDupFunc.CloneGameObject<UIToggle>(CHouseForm.Instance.List1Toggle.gameObject, new Vector3(0f, 0f));
                }

                childIdx++;
                // Both flags clear the toggle's checked state, so reused rows start unselected.
                CHouseForm.Instance.List1Toggle.Set(false, true);
                CHouseForm.Instance.List1Toggle.Set(false, true);
                CHouseForm.Instance.List1Toggle.name = i.ToString();
                // The old `onChange` handlers are cleared before the new one is added, so a reused
                // row calls `OnList1TagUp` once, with itself as the argument.
                var ed = new EventDelegate(CHouseForm.Instance, "OnList1TagUp");
                ed.parameters[0] = new EventDelegate.Parameter(CHouseForm.Instance.List1Toggle, "UIToggle");
                CHouseForm.Instance.List1Toggle.onChange.Clear();
                CHouseForm.Instance.List1Toggle.onChange.Add(ed);
                Transform t2 = CHouseForm.Instance.List1Toggle.transform.Find("Sprite");
                UISprite iconSprite = t2.GetComponent<UISprite>();
                iconSprite.spriteName = itemData.BoySGID.ToString();
                // The atlas may arrive later, and `AfterItmeAtlasDownloadDo` then repeats the
                // sizing below.
                iconSprite.atlas = WL.GameManager.AtlasManager.GetAtlas_Item(iconSprite, itemData.BoySGID, AfterItmeAtlasDownloadDo);
                iconSprite.MakePixelPerfect();

                // Shrinks the icon evenly so its larger side is 40. For example, 80x50 gives max
                // 80, ratio 0.5, and a display size of 40x25.
                if (iconSprite.width > 40 || iconSprite.height > 40)
                {
                    int max = ((iconSprite.width > iconSprite.height) ? iconSprite.width : iconSprite.height);
                    float ratio = ((float)40) / max;
                    iconSprite.transform.localScale = new Vector3(ratio, ratio);
                }

                t2 = CHouseForm.Instance.List1Toggle.transform.Find("Label");
                UILabel l1 = t2.GetComponent<UILabel>();
                l1.text = itemData.Name.ToString();
                if (CHouseForm.Instance.CompoundList[i - 1].MakeNum > 1)
                {
                    l1.text = l1.text + "x" + CHouseForm.Instance.CompoundList[i - 1].MakeNum.ToString();
                }

                t2 = CHouseForm.Instance.List1Toggle.transform.Find("Label2");
                l1 = t2.GetComponent<UILabel>();
                // Shows the recipe's `Timez` followed by the minutes character.
                l1.text = CHouseForm.Instance.CompoundList[i - 1].Timez.ToString() + " 分";
            }

            uig.enabled = true;

            g_Func.SetGOActive(CHouseForm.Instance.Form_MakeList, true);
            g_Func.SetGOActive(CHouseForm.Instance.Form_OwnFur, false);

            // The scroll position is reset after the list panel is made active, so the view starts
            // at its first row.
            Transform tr1 = CHouseForm.Instance.Form_MakeList.transform.Find("Scroll View");
            UIScrollView usv1 = tr1.GetComponent<UIScrollView>();
            usv1.ResetPosition();
        }
        else
        {
            // Cupboard kind from `IscupboardFur`: 1 opens 5-slot storage and 2 opens 10-slot
            // storage; any other value falls through to the checks below.
            byte suddown = 0;
            if (CUtensilManage.Instance.isOwner())
            {
                // Only the owner reaches the storage and trash branches; each one closes the house
                // form and returns.
                switch (itemData.ID)
                {
                    case 39030:
                        {
                            UI_StorageGrid50Form.m_UseFurIdx=CHouseManager.Instance.SelectFurniture.FurIdx;
                            WL.GameManager.StorageManager.m_eStorageKind = E_StorageKind.S50;
                            UI_StorageForm.SetFormNameShow();
                            UI_StorageForm.Appear();
                            CHouseForm.Instance.FormDisAppear(go);
                            return;
                        }
                    case 39023:
                    case 39132:
                    case 39157:
                    case 39188:
                        WL.GameManager.StorageManager.FurIdx = CHouseManager.Instance.SelectFurniture.FurIdx;
                        WL.GameManager.StorageManager.SetOpenFormType();
                        CHouseForm.Instance.FormDisAppear(go);
                        return;
                    case 38055:
                    case 38059:
                        if (Game.Logic.UIHandle.TrashCanForm != null)
                        {
                            Game.Logic.UIHandle.TrashCanForm.mwTrashCanFurIdx = CHouseManager.Instance.SelectFurniture.FurIdx;
                            Game.Logic.UIHandle.TrashCanForm.Appear();
                        }
                        CHouseForm.Instance.FormDisAppear(go);
                        return;
                    default:
                        suddown = DataMgrs.ItemData.IscupboardFur(itemData.ID);
                        if (suddown > 0 && suddown <= 2)
                        {
                            WL.GameManager.StorageManager.FurIdx = CHouseManager.Instance.SelectFurniture.FurIdx;
                            if (suddown == 1)
                            {
                                WL.GameManager.StorageManager.m_eStorageKind = E_StorageKind.S5;
                            }
                            else if (suddown == 2)
                            {
                                WL.GameManager.StorageManager.m_eStorageKind = E_StorageKind.S10;
                                // The 10-slot form's item images are built on first use with the
                                // cupboard kind; later uses switch the existing slots 1 to 10 to
                                // that kind. Either way each slot is then bound to the matching
                                // `CupBoardItem` entry.
                                if (UI_StorageGrid10Form.ItemImage == null)
                                    UI_StorageGrid10Form.OnBeforeAwake(E_Itemkind.BigCupboardSaveItem, 10);
                                else
                                {
                                    for (int i = 1; i <= 10; ++i)
                                        UI_StorageGrid10Form.ItemImage[i].ChangeItemKind(E_Itemkind.BigCupboardSaveItem);
                                }
                                for (int i = 1; i <= 10; ++i)
                                    UI_StorageGrid10Form.ItemImage[i].SetReferenceThing(WL.GameManager.StorageManager.CupBoardItem[i]);

                            }
                            UI_StorageForm.Appear();
                            CHouseForm.Instance.FormDisAppear(go);
                            return;
                        }
                        break;
                }
            }

            // Stair items trigger a request only on floor index 0, and the method carries on
            // afterwards.
            if (DataMgrs.ItemData.IsStairItem(itemData.ID) && WL.InGamePlayer.NowFloorIdx == 0)
            {
                WL.GameManager.FConnect.SedMessage(62, 14, CBaseConnect.WordToChar(CHouseManager.Instance.SelectFurniture.FurIdx));
            }

            // Sofas, commodes and cushions are seats. Sofa kind 2 has two seats; every other seat
            // type is treated as single.
            if (DataMgrs.ItemData.isSofa(itemData.ID) != 0 || DataMgrs.ItemData.iscommode(itemData.ID) != 0 || DataMgrs.ItemData.IsCushion(itemData.ID) != 0)
            {
                // A riding player can't use a sofa of kind 3 or any commode; this returns with the
                // house form still open.
                if (DataMgrs.ItemData.isSofa(itemData.ID) == 3 || DataMgrs.ItemData.iscommode(itemData.ID) != 0)
                {
                    if (WL.InGamePlayer.isRiding)
                    {
                        AC_shortMsgForm.showMsg("騎乘寵物，不可使用", 1.5f);
                        return;
                    }
                }
                if (DataMgrs.ItemData.isSofa(itemData.ID) == 2)
                    usePos = 1;
                else
                    usePos = 0;

                switch (usePos)
                {
                    case 1:
                        // Records which other players sit on seats 1 and 2 of this furniture, and
                        // returns at once if both are taken. Otherwise seat 1 is chosen if free,
                        // else seat 2; with no other players it is seat 1.
                        if (WL.GameManager.HumManage.UsedCount > 0)
                        {
                            //find 2
                            foreach (var i in WL.GameManager.HumManage.OtherPlayers)
                            {
                                if (i.Value != null &&
                                    i.Value.SitHomeIdx == CHouseManager.Instance.SelectFurniture.FurIdx)
                                {
                                    if (new System.Collections.ArrayList(new Byte[] { 1, 2 }).Contains(i.Value.SitFurIdxPos))
                                    {
                                        oh[i.Value.SitFurIdxPos] = i.Key;
                                    }

                                    if (oh[1] != 0 && oh[2] != 0)
                                        return;
                                }

                            }
                            if (oh[1] == 0)
                            {
                                mby = 1;
                            }
                            else if (oh[2] == 0)
                            {
                                mby = 2;
                            }
                        }
                        else
                            mby = 1;

                        // Uses the player's current `SitFurIdxPos` without checking `SitHomeIdx`.
                        // A player at seat 1 moves to seat 2 when it is free, and one at seat 2
                        // moves to seat 1.
                        if (WL.InGamePlayer.SitFurIdxPos == 1 && oh[2] == 0)
                            mby = 2;
                        if (WL.InGamePlayer.SitFurIdxPos == 2 && oh[1] == 0)
                            mby = 1;

                        break;
                    default:
                        // A single seat is refused, with an early return, if any other player sits
                        // on this furniture.
                        if (WL.GameManager.HumManage.UsedCount > 0)
                        {
                            foreach (var i in WL.GameManager.HumManage.OtherPlayers)
                            {
                                if (i.Value != null &&
                                   i.Value.SitHomeIdx == CHouseManager.Instance.SelectFurniture.FurIdx)
                                    return;
                            }
                        }
                        break;
                }
                home = CHouseManager.Instance.SelectFurniture.FurIdx;

                // Local seat state is stored and sent, as the furniture word plus the seat byte,
                // only when `sitInHome` accepts the seat.
                if (WL.InGamePlayer.sitInHome(home, mby))
                {
                    WL.InGamePlayer.SitHomeIdx = home;
                    WL.InGamePlayer.SitFurIdxPos = mby;
                    WL.GameManager.FConnect.SedMessage(23, 71, CBaseConnect.WordToChar(WL.InGamePlayer.SitHomeIdx) + CBaseConnect.ByteToChar(WL.InGamePlayer.SitFurIdxPos));
                }
            }
       
            // Bath, maid and bed actions are owner-only, and more than one can run for the same
            // item.
            if (WL.InGamePlayer.ID == CUtensilManage.Instance.OwnerId)
            {
                if (DataMgrs.ItemData.isBathTool(itemData.ID) != 0)
                {
                    // The first failed condition shows its message and returns, so the bath
                    // request and the later maid and bed checks are skipped and the form stays
                    // open.
                    if (WL.InGamePlayer.isStallPet || WL.InGamePlayer.isStallUtensil || WL.InGamePlayer.isVender)
                    {
                        AC_shortMsgForm.showMsg("擺攤中，無法洗澡", 2f);
                        return;
                    }
                    if (((byte)WL.InGamePlayer.isTrafficTool) != 0)
                    {
                        AC_shortMsgForm.showMsg("使用交通工具中，無法洗澡", 1.5f);
                        return;
                    }
                    if (WL.InGamePlayer.MakingThingIdx != 0 && WL.InGamePlayer.MarkHuman == 0)
                    {
                        AC_shortMsgForm.showMsg("製作物品中，無法洗澡", 1.5f);
                        return;
                    }
                    if (WL.InGamePlayer.UseComputer == 2 && WL.InGamePlayer.MakingThingIdx != 0 && WL.InGamePlayer.MarkHuman == 0)
                    {
                        AC_shortMsgForm.showMsg("電腦排程製作中，取消動作", 1.5f);
                        return;
                    }
                    if (WL.InGamePlayer.BodyOffId != 0)
                    {
                        AC_shortMsgForm.showMsg("變身中不可使用", 1.5f);
                        return;
                    }
                    WL.GameManager.FConnect.SedMessage(23, 55, CBaseConnect.IntToChar(CUtensilManage.Instance.OwnerId) + CBaseConnect.WordToChar(CHouseManager.Instance.SelectFurniture.FurIdx));
                }
                // 女僕
                if (DataMgrs.ItemData.IsMaidFur(itemData.ID) > 1 && WL.InGamePlayer.TeamStatus != E_TeamStatus.Member)
                {
                    CMaidManager.Instance.MaidFurIdx = CHouseManager.Instance.SelectFurniture.FurIdx;
                    CMaidManager.Instance.MaidManagerShowFlag = true;
                    CMaidManager.Instance.SetMaidShow(1);
                }

                // 床
                mby = DataMgrs.ItemData.isBedFur(itemData.ID);
                if (mby > 0 && mby <= 4)
                {
                    CBedStorageNpcForm.Instance.Appear(mby, CHouseManager.Instance.SelectFurniture.FurIdx);
                }

            }
        }
        // Reached by every path that did not return early.
        CHouseForm.Instance.FormDisAppear(go);
    }
    #endregion

    /// <summary>
    /// Called once an item atlas has downloaded, and applies the same 40-pixel fit as the list
    /// building: for example, 60x30 is scaled by 40/60, about 0.667.
    /// </summary>
    private void AfterItmeAtlasDownloadDo(UISprite uisp)
    {
        uisp.MakePixelPerfect();

        if (uisp.width > 40 || uisp.height > 40)
        {
            int max = ((uisp.width > uisp.height) ? uisp.width : uisp.height);
            float ratio = ((float)40) / max;
            uisp.transform.localScale = new Vector3(ratio, ratio);
        }
    }
}
