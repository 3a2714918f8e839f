/*
 * Keeps the client's copy of the in-game player's inventory in step with the server and builds the
 * item requests the player sends back. Rev* methods read fields from a packet string, either with
 * a caller-owned cursor iPos or starting at position 1, apply them to WL.InGamePlayer and refresh
 * whichever item forms are open. Sed* methods and the Use* helpers run client-side checks, then
 * either send a message through WL.GameManager.FConnect or open a form. Multi-step dialogs pass
 * their state through the public UseIdx, UseQuant, FIdx and TempSelectListNo fields and through
 * manager fields such as GPSManager's slot indexes. Each confirm callback therefore relies on the
 * earlier steps having stored those values.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Game;
using Game.Data;
using Game.Logic;
using Game.Connect;
using System;

/// <summary>
/// Each handler runs only when it is called; nothing here uses Unity lifecycle methods. The public
/// fields hold selection state between a method that opens a dialog and the callback that finishes
/// it, so the same instance must receive both calls.
/// </summary>
public class CThingManage : MonoBehaviour
{
    #region Properties

    //-----------------------------------
    public byte UseIdx;
    /// <summary>
    /// UseIdx (above), UseQuant and FIdx record the bag slot, count and target of the item being
    /// used. SedUseItem and UseIsForgetItem set them, ConfirmUseItem and ConfirmUseItem_FNpc send
    /// them, and OnCloseAndOpenItemForm resets all three to 0. After that reset, the list
    /// callbacks' zero checks make them return early.
    /// </summary>
    public byte UseQuant;
    /// <summary>
    /// Target of an item use: 0 means the player. SedUseItem fills it from FindOrderFNpc and
    /// UseIsForgetItem from its own lookup, and non-zero values are then used directly as indexes
    /// into pInGamePlayer.Npc. Any non-zero value stored here must therefore be a valid follower
    /// index.
    /// </summary>
    public byte FIdx;
    /// <summary>
    /// Sent as the last byte of the use-item message. SedUseItem copies its byType argument here
    /// just before sending, so the field holds the type of the most recent request.
    /// </summary>
    public byte UseType;
    public string PutFurMsg;
    public byte DestroyItemIdx;
    public byte DestroyItemQuant;
    public byte ThrowIdx;
    public ushort ThrowItemId;
    public byte ThrowQuant;
    public byte UseSpecKindType = 0;

    public byte MouseUpToItemTag = 0;

    /// <summary>
    /// 1-based choices from the five-entry attribute list, stored as list index + 1, so valid
    /// values are 1 to 5 and 0 means nothing has been chosen. TempSelectListNo holds the attribute
    /// to forget and TempSelectListNo2 the attribute to raise. ConfirmUseItem sends only the first,
    /// and ConfirmUseItem_FNpc sends both.
    /// </summary>
    public byte TempSelectListNo;
    public byte TempSelectListNo2;

    //------------------------------
    private List<string> m_ForgetAttrKindList;

    //------------------------------
    // 物品GPS升級時顯示
    //------------------------------
    private List<string> m_GPSList;

    #endregion

    #region Function

    // <summary>
    // 得到物品
    // </summary>
    public void RevGetItem(string strPacket, ref int iPos)
    {
        // Any exception raised while reading or applying the packet is logged through WL.DebugLog
        // and not rethrown. Because iPos is passed by ref, a failure partway through leaves the
        // caller's cursor wherever reading stopped.
        try
        {
            // Defaults to true, which shows the pickup message and plays the sound below. Only an
            // optional trailing boolean at the end of the packet can change it.
            bool isNoPlaySE = true;

            // Fields are read in this fixed order, and each call advances iPos past the value it
            // reads. The order differs from the AddItem argument order below, so a change on
            // either side must be matched field by field, or every later value shifts.
            ushort ThingID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
            ushort ThingQuant = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
            byte ThingPower = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            byte ThingDam = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            byte ThingGenius = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            System.Int32 iLastTime = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            ushort wMDefenceHurt = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
            ushort wMAttackHurt = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
            double dPrice = CBaseConnect.PacketReadOne<double>(strPacket, ref iPos);
            byte bySealTime = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            byte byStability = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            ushort wMopup = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
            ushort wMSpirit = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);

            // The trailing flag exists only when characters remain after wMSpirit. A packet that
            // ends exactly there keeps the default true, and true means the message and sound
            // below do run.
            if (iPos < strPacket.Length)
            {
                //如果有擴充參數就表示是補更新物品資料
                isNoPlaySE = (bool)(CBaseConnect.PacketReadOne<System.Boolean>(strPacket, ref iPos));
            }

            // Arguments follow AddItem's parameter order: wMAttackHurt comes before dPrice and
            // iLastTime after it, unlike the read order above. No slot index is passed, which
            // differs from RevAddItemIdx.
            WL.InGamePlayer.AddItem(ThingID, ThingQuant, ThingPower, ThingDam, ThingGenius, wMAttackHurt, dPrice, iLastTime, wMDefenceHurt, bySealTime, byStability, wMopup, wMSpirit);

            if (isNoPlaySE)
            {
                // Items whose fit type is 1 to 5, and which IsShopWeapon does not flag, get a "+N"
                // suffix taken from bySealTime. For example, fit type 3 with bySealTime 4 is shown
                // as name+4, while a shop weapon of the same fit type shows the plain name.
                List<byte> ls = new List<byte>();
                ls.AddRange(new byte[] { 1, 2, 3, 4, 5 });

                string name = Game.Data.DataMgrs.ItemData.GetName(ThingID);

                if (ls.Contains(Game.Data.DataMgrs.ItemData.GetFitType(ThingID)) && !Game.Data.DataMgrs.ItemData.IsShopWeapon(ThingID))
                {
                    name += "+" + bySealTime;
                }

                // Builds the pickup text from the quantity and the possibly suffixed name. The
                // text stays for 1.3 seconds and the pickup sound plays right after.
                string sMsg = "得到 " + ThingQuant + " 個 " + name;
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg(sMsg, 1.3f);
                WL.PlaySEB("wav0152");
            }

            // The house form always redraws when it exists. The dismantle form refreshes all of
            // its items, but only while it is visible.
            if (CHouseForm.Instance != null)
                CHouseForm.Instance.UpdateItemImage(1);


            if (Game.Logic.UIHandle.DismantleForm != null && Game.Logic.UIHandle.DismantleForm.GetVisible())
            {
                Game.Logic.UIHandle.DismantleForm.FreshAllItemInfo();
            }


        }
        catch (Exception e)
        {
            WL.DebugLog.AddErrLog(this, e);
        }
    }
    //--------------------------------
    //----------  刪除物品
    //-------------------------------
    public void RevDelItem(string strPacket, ref int iPos)
    {
        try
        {
            // This packet carries the quantity as a single byte, while RevGetItem reads it as a
            // ushort, so the two layouts are not interchangeable.
            ushort ThingID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
            byte ThingQuant = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

            // Removes by item ID rather than by slot; RevDelItemIdx is the slot-based counterpart.
            // Only the house form is refreshed afterwards.
            WL.InGamePlayer.DelItem(ThingID, ThingQuant);

            if (CHouseForm.Instance != null)
                CHouseForm.Instance.UpdateItemImage(1);
        }
        catch (Exception e)
        {
            WL.DebugLog.AddErrLog(this, e);
        }
    }

    /// <summary>
    /// Applies a durability value to one item chosen by storage site and slot. The packet holds
    /// site, slot, damage as an int and a follower index. The player check comes before any read,
    /// so with no player iPos is not advanced.
    /// </summary>
    public void RevSomeThingDamage(string strPacket, ref int iPos)
    {
        Cplayer Maincharacter = WL.InGamePlayer;

        if (Maincharacter == null)
            return;
        byte WearSite = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        byte ThingGridIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        int wDamage = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        byte FNPCIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

        // Damage is capped at 250 before the byte casts below, so 300 becomes 250 and 180 stays
        // 180. Without the cap, values above 255 would wrap when cast to byte, for example 300
        // would become 44.
        if (wDamage > 250)
            wDamage = 250;
        // WearSite picks the array: 1 is the bag (Thing), 2 the player's Equip, 3 a follower's
        // Equips via FNPCIdx, and 7 BankThing. Sites 4 and 9, like any unlisted value, change
        // nothing after the fields are read.
        switch (WearSite)
        {
            //// -----------------------------------
            ////  1=道具 2=人物穿戴的装备 3=寵物穿戴的装备 4=特殊道具 7=銀行裝備
            //// -----------------------------------

            //道具欄
            case 1:
                // Empty slots and items that GetCanOverlap reports as stackable are skipped, so
                // only a single non-stacking item takes a damage value. The same pair of guards is
                // repeated for every site.
                if (Maincharacter.Thing[ThingGridIdx].ID == 0)
                    return;
                if (Game.Data.DataMgrs.ItemData.GetCanOverlap(Maincharacter.Thing[ThingGridIdx].ID))
                    return;

                Maincharacter.Thing[ThingGridIdx].Damage = (byte)wDamage;

                // 提供 RepairForm 刷新
                if (Game.Logic.UIHandle.RepairForm != null && Game.Logic.UIHandle.RepairForm.GetVisible())
                {
                    // Only the changed slot is refreshed, and each form only while it is visible.
                    // Refreshing happens after the damage is stored, so the forms read the new
                    // value.
                    Game.Logic.UIHandle.RepairForm.FreshOneItemInfo(ThingGridIdx);
                }

                // 提供 DismantleForm 刷新
                if (Game.Logic.UIHandle.DismantleForm != null && Game.Logic.UIHandle.DismantleForm.GetVisible())
                {
                    Game.Logic.UIHandle.DismantleForm.FreshOneItemInfo(ThingGridIdx);
                }

                break;
            //-----------------------------
            //人物裝备
            case 2:
                if (Maincharacter.Equip[ThingGridIdx].ID == 0)
                    return;
                if (Game.Data.DataMgrs.ItemData.GetCanOverlap(Maincharacter.Equip[ThingGridIdx].ID))
                    return;

                Maincharacter.Equip[ThingGridIdx].Damage = (byte)wDamage;

                break;
            //-----------------------------
            //寵物裝備
            case 3:
                // For follower equipment, FNPCIdx from the packet indexes Npc directly, with no
                // FindOrderFNpc mapping.
                if (Maincharacter.Npc[FNPCIdx].Equips[ThingGridIdx].ID == 0)
                    return;

                if (Game.Data.DataMgrs.ItemData.GetCanOverlap(Maincharacter.Npc[FNPCIdx].Equips[ThingGridIdx].ID))
                    return;

                Maincharacter.Npc[FNPCIdx].Equips[ThingGridIdx].Damage = (byte)wDamage;

                break;
            //---------------------------------

            case 4:

                break;


            case 7:
                if (Maincharacter.BankThing[ThingGridIdx].ID == 0)
                    return;
                if (Game.Data.DataMgrs.ItemData.GetCanOverlap(Maincharacter.BankThing[ThingGridIdx].ID))
                    return;

                Maincharacter.BankThing[ThingGridIdx].Damage = (byte)wDamage;
                break;

            case 9:
                break;

        }
    }
    /// <summary>
    /// 物品毀壞提示
    /// </summary>
    /// <param name="strPacket"></param>
    /// <param name="iPos"></param>
    public void RevDamageSomeThing(string strPacket, ref int iPos)
    {
        // 與上功能不同,此訊息只會在確定「已經損壞」的時候傳送

        Cplayer pInGamePlayer = WL.InGamePlayer;

        // Reads four fields: site, slot, follower index and an item ID. Only WearSite 1 has a
        // case, so other sites read the fields and change nothing. Removal is decided by what the
        // bag slot holds, not by the ID in the packet.
        if (pInGamePlayer == null)
            return;

        // 穿載位置
        byte WearSite = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        // 物品穿載位置
        byte ThingGridIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        // 穿載位置的人(寵)的座標
        byte byFNpcIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        //道具ID
        ushort itemId = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);

        switch (WearSite)
        {
            //道具欄
            case 1:
                if (pInGamePlayer.Thing[ThingGridIdx].ID == 0)
                    return;

                if (Game.Data.DataMgrs.ItemData.GetCanOverlap(pInGamePlayer.Thing[ThingGridIdx].ID))
                    return;

                // One specific item ID gets an extra notice naming it before removal. Every other
                // non-empty, non-stacking item is removed the same way, without the notice.
                if (pInGamePlayer.Thing[ThingGridIdx].ID == 34163)
                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("身上攜帶的[" + pInGamePlayer.Thing[ThingGridIdx].Name + "]使用次數已達上限而消失", 2f);

                //-------------------------
                //刪除身上道具
                //-------------------------

                pInGamePlayer.DelItemIdx((byte)ThingGridIdx, pInGamePlayer.Thing[ThingGridIdx].Quant);

                // 提供 RepairForm 刷新
                if (Game.Logic.UIHandle.RepairForm != null && Game.Logic.UIHandle.RepairForm.GetVisible())
                {
                    // The whole stack in the slot is deleted first, and only then are the repair
                    // and dismantle forms refreshed. Each form therefore redraws the now-empty
                    // slot, if that form is visible.
                    Game.Logic.UIHandle.RepairForm.FreshOneItemInfo(ThingGridIdx);
                }

                // 提供 DismantleForm 刷新
                if (Game.Logic.UIHandle.DismantleForm != null && Game.Logic.UIHandle.DismantleForm.GetVisible())
                {
                    Game.Logic.UIHandle.DismantleForm.FreshOneItemInfo(ThingGridIdx);
                }

                break;
        }


    }

    /// <summary>
    /// 兩格大小相同的不同物品互換位置
    /// </summary>
    private bool CheckAndSwap(byte bySIdx, byte byQuant, byte byDIdx)
    {
        // Returns true only after it has sent a swap request, and every guard returns false. On
        // false, SedMoveItem falls back to its normal placement logic, so a refused swap is not an
        // error.
        bool result = false;
        Cplayer pInGamePlayer = WL.InGamePlayer;
        byte bySrcHeadIdx = 0;
        byte byDstHeadIdx = 0;
        Game.Type.TPoint srcSize, dstSize;
        ushort wSrcId = 0;
        ushort wDstId = 0;

        if (pInGamePlayer == null)
            return result;

        // GetHeadIdx maps a grid cell to the slot that holds the item covering it. A result of 0
        // or above 50 means there is no usable item at that cell, so the swap is abandoned.
        bySrcHeadIdx = Game.Logic.UIHandle.UI_ItemForm.ItemGrid.GetHeadIdx(bySIdx);
        byDstHeadIdx = Game.Logic.UIHandle.UI_ItemForm.ItemGrid.GetHeadIdx(byDIdx);

        if (bySrcHeadIdx == 0 || bySrcHeadIdx > 50)
            return result;

        if (byDstHeadIdx == 0 || byDstHeadIdx > 50)
            return result;

        // Both head slots must hold items, and the two item IDs must differ. The whole source
        // stack must also be moved: dragging 3 of a stack of 5 is not a swap and goes to the
        // normal move path.
        wSrcId = pInGamePlayer.Thing[bySrcHeadIdx].ID;
        wDstId = pInGamePlayer.Thing[byDstHeadIdx].ID;

        if (wSrcId == 0)
            return result;

        if (wDstId == 0)
            return result;

        if (wSrcId == wDstId)
            return result;

        if (pInGamePlayer.Thing[bySrcHeadIdx].Quant != byQuant)
            return result;

        // The two items' grid sizes from GetItemSize must be exactly equal, since each one takes
        // the other's place without any re-layout.
        srcSize = CTRE_ItemGrid.GetItemSize(wSrcId);
        dstSize = CTRE_ItemGrid.GetItemSize(wDstId);

        if (srcSize != dstSize)
            return result;

        // Message 23/135 carries the source and target head slots. The local grid is not changed
        // here; the client inventory only changes when the server's reply is handled elsewhere.
        WL.GameManager.FConnect.SedMessage(23, 135, CBaseConnect.ByteToChar(bySrcHeadIdx) + CBaseConnect.ByteToChar(byDstHeadIdx));

        result = true;
        return result;
    }

    /// <summary>
    /// 移動物品
    /// </summary>
    public void SedMoveItem(byte bySIdx, byte byQuant, byte byDIdx, bool bFindNearPos = false)
    {
        byte byNearIdx;
        bool isFoundNear = false;
        bool isFillBottle;
        byte byBottleKind;
        int iSaveNum;
        Cplayer pInGamePlayer = WL.InGamePlayer;

        isFillBottle = false;

        // Both lock checks are made on the source slot only. IsClientLockCheck shows its own
        // message when it fails, so only the ThingIsIdle failure needs a message here.
        if (IsClientLockCheck(bySIdx) != 0)
        {
            return;
        }

        if (!ThingIsIdle(bySIdx))
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("物品鎖定中,無法執行操作", 2f);
            return;
        }

        //八卦瓶填充
        if (Game.Data.DataMgrs.ItemData.IsMagicBottle(pInGamePlayer.Thing[bySIdx].ID) == 1 && Game.Data.DataMgrs.ItemData.IsMagicBottle(pInGamePlayer.Thing[byDIdx].ID) == 3
            || Game.Data.DataMgrs.ItemData.IsMagicBottle(pInGamePlayer.Thing[bySIdx].ID) == 2 && Game.Data.DataMgrs.ItemData.IsMagicBottle(pInGamePlayer.Thing[byDIdx].ID) == 4)
        {
            // Filling applies when IsMagicBottle reports kind 1 for the source and kind 3 for the
            // target, or kind 2 for the source and kind 4 for the target. byBottleKind is the
            // target's kind: 3 reads EMagicBottleSaveNum[1] and 4 reads EMagicBottleSaveNum[2].
            byBottleKind = Game.Data.DataMgrs.ItemData.IsMagicBottle(pInGamePlayer.Thing[byDIdx].ID);
            iSaveNum = 0;

            switch (byBottleKind)
            {
                case 3:
                    iSaveNum = pInGamePlayer.EMagicBottleSaveNum[1];
                    break;
                case 4:
                    iSaveNum = pInGamePlayer.EMagicBottleSaveNum[2];
                    break;
                default:
                    return;
            }

            // A stored amount at or above 2,000,000 blocks the fill with a "full" notice. For
            // example, 1,999,999 still passes and 2,000,000 is refused.
            if (iSaveNum >= 2000000)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("填充瓶已滿", 2f);
                return;
            }

            isFillBottle = true;
        }

        // A fill skips both the swap attempt and the placement checks, and sends the move message
        // with the original target slot unchanged.
        if (!isFillBottle)
        {
            if (CheckAndSwap(bySIdx, byQuant, byDIdx))
                return;

            // CanMoveItemTo returns how many of byQuant fit at the target. Anything short of the
            // full count counts as a failed drop: for example, 2 fitting out of 5 fails. Without
            // bFindNearPos the method then returns without sending.
            if (Game.Logic.UIHandle.UI_ItemForm.ItemGrid.CanMoveItemTo(byDIdx, pInGamePlayer.Thing[bySIdx].ID, byQuant, bySIdx) != byQuant)
            {
                if (!bFindNearPos)
                    return;

                //尋找附近可放的位置
                for (int i = 1; i <= 9; i++)
                {
                    // Tries ranks 1 to 9 from GetNearIdx around the target, passing fixed
                    // arguments 10 and 5. Results outside 1..50, or equal to the original target,
                    // are skipped. The first position that takes the full quantity replaces
                    // byDIdx, and the search stops there.
                    byNearIdx = Game.Utility.gGameRuleFunc.GetNearIdx(byDIdx, 10, 5, (byte)i);

                    if (byNearIdx < 1 || byNearIdx > 50)
                        continue;

                    if (byNearIdx == byDIdx)
                        continue;

                    if (Game.Logic.UIHandle.UI_ItemForm.ItemGrid.CanMoveItemTo(byNearIdx, pInGamePlayer.Thing[bySIdx].ID, byQuant, bySIdx) == byQuant)
                    {
                        byDIdx = byNearIdx;
                        isFoundNear = true;
                        break;
                    }
                }

                // If no nearby position fits, nothing is sent and the drop is silently dropped.
                if (!isFoundNear)
                    return;
            }
        }

        // Message 23/10 carries source slot, quantity and target slot. RevMoveItem applies the
        // server's answer to the local grid.
        WL.GameManager.FConnect.SedMessage(23, 10, CBaseConnect.ByteToChar(bySIdx) + CBaseConnect.ByteToChar(byQuant) + CBaseConnect.ByteToChar(byDIdx));
    }

    /// <summary>
    /// 接收玩家全部道具
    /// </summary>
    public void RevPlayerThing(string strPacket)
    {
        // After a one-character header, each record takes 29 positions. With one position per
        // byte, two per word, four per int and eight per double, the fields read below add up to
        // exactly 29. For example, a length of 59 gives (59-1)/29 = 2 records, starting at 1 and
        // at 30. Integer division drops a trailing partial record.
        int iCount = (strPacket.Length - 1) / 29;
        byte byThingIdx;
        ushort wThingID, wMDefenceHurt, wMAttackHurt, wMopup, wMSpirit;
        byte byQuant, byPower, byDam, byGenius, bySealTime, byStability;
        int iLastTime;
        double dPrice;
        Cplayer pInGamePlayer = WL.InGamePlayer;

        // Every slot is cleared first, so slots missing from the packet end up empty. The packet
        // is a full replacement of the bag, not a list of changes.
        for (int i = 0; i < pInGamePlayer.Thing.Length; i++)
        {
            pInGamePlayer.Thing[i].Clear();
        }

        for (int i = 0; i < iCount; i++)
        {
            // Each record's start is computed from its index rather than carried forward, so one
            // record's reads cannot shift where the next record begins.
            int PacketReadPos = 1 + i * 29;
            byThingIdx = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref PacketReadPos);
            wThingID = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref PacketReadPos);
            byQuant = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref PacketReadPos);
            byPower = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref PacketReadPos);
            byDam = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref PacketReadPos);
            byGenius = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref PacketReadPos);
            iLastTime = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref PacketReadPos);
            wMDefenceHurt = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref PacketReadPos);
            wMAttackHurt = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref PacketReadPos);
            dPrice = (double)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eDouble, ref PacketReadPos);
            bySealTime = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref PacketReadPos);
            byStability = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref PacketReadPos);
            wMopup = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref PacketReadPos);
            wMSpirit = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref PacketReadPos);

            // The slot comes from the record's first byte. Records write into whatever slot they
            // name, so two records naming the same slot leave the later one there.
            pInGamePlayer.Thing[byThingIdx].AddOneItemInfo(wThingID, byQuant, byPower, byDam, byGenius, wMAttackHurt, dPrice, iLastTime, wMDefenceHurt, bySealTime, byStability, wMopup, wMSpirit);
        }

        // Reports to the mission guide that the item part of the player's data has arrived. This
        // runs after every record has been applied.
        if (WL.GameManager != null && WL.GameManager.MissionGuide != null)
        {
            WL.GameManager.MissionGuide.OnCompleteRecvOne(Game.Type.E_PlayerInfoGot.Things);
        }
    }

    /// <summary>
    /// 道具欄物品穿到人物身上
    /// </summary>
    public void RevItemIdxToEquip(string strPacket)
    {
        // Reads from position 1, skipping the first character, like the other Rev handlers that
        // take no cursor.
        int PacketReadPos = 1;
        byte byThingIdx, byEquipIdx;
        Cplayer pInGamePlayer = WL.InGamePlayer;

        byThingIdx = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref PacketReadPos);
        byEquipIdx = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref PacketReadPos);

        // After the item moves into the equip slot, the fight manager, the item form, the sprite
        // animation flag and the map face are all refreshed, so the new equipment shows in each
        // view.
        pInGamePlayer.ItemIdxToEquip(byThingIdx, byEquipIdx);

        WL.GameManager.FightManage.RefreshEquip(pInGamePlayer.ID);
        Game.Logic.UIHandle.UI_ItemForm.OnShowStateChange();
        pInGamePlayer.Role.IsFreshSpriteAni = true;
        WL.GameManager.MapManage.UpdateRoleFace();

        // Both flags are reset to false after every equip change coming from the server.
        pInGamePlayer.isSendAutoUnFit = false;
        pInGamePlayer.isDetectedOver = false;
    }

    /// <summary>
    /// 道具欄物品穿到寵物身上
    /// </summary>
    public void RevItemIdxToEquipFNpc(string strPacket)
    {
        int PacketReadPos = 1;
        byte byFNpcIdx, byThingIdx;
        Cplayer pInGamePlayer = WL.InGamePlayer;

        byFNpcIdx = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref PacketReadPos);
        byThingIdx = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref PacketReadPos);

        pInGamePlayer.ItemIdxToEquipFNpc(byFNpcIdx, byThingIdx);

        // The refresh uses the follower's ID, read after the move, so byFNpcIdx from the packet
        // must be a valid Npc index.
        WL.GameManager.FightManage.RefreshEquip(pInGamePlayer.Npc[byFNpcIdx].ID);
        Game.Logic.UIHandle.UI_ItemForm.OnShowStateChange();

        pInGamePlayer.isSendAutoUnFit = false;
        pInGamePlayer.isDetectedOver = false;
    }

    /// <summary>
    /// 依格子刪除物品
    /// </summary>
    public void RevDelItemIdx(string strPacket)
    {
        byte byThingIdx, byQuant;
        int PacketReadPos = 1;
        Cplayer pInGamePlayer = WL.InGamePlayer;

        byThingIdx = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref PacketReadPos);
        byQuant = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref PacketReadPos);

        // Deletes byQuant from the slot named by the packet. Each open form that shows bag slots
        // then refreshes just that slot; hidden or missing forms are skipped, and the house form
        // is redrawn whenever it exists.
        pInGamePlayer.DelItemIdx(byThingIdx, byQuant);

        if (CHouseForm.Instance != null)
            CHouseForm.Instance.UpdateItemImage(1);

        if (Game.Logic.UIHandle.PotentialEnergyForm != null && Game.Logic.UIHandle.PotentialEnergyForm.GetVisible())
        {
            Game.Logic.UIHandle.PotentialEnergyForm.FreshItemQuant(byThingIdx);
        }

        if (Game.Logic.UIHandle.ConfuseStoneForm != null && Game.Logic.UIHandle.ConfuseStoneForm.GetVisible())
        {
            Game.Logic.UIHandle.ConfuseStoneForm.FreshStoneInfo(byThingIdx);
        }

        if (Game.Logic.UIHandle.RepairForm != null && Game.Logic.UIHandle.RepairForm.GetVisible())
        {
            Game.Logic.UIHandle.RepairForm.FreshOneItemInfo(byThingIdx);
        }

        if (Game.Logic.UIHandle.DismantleForm != null && Game.Logic.UIHandle.DismantleForm.GetVisible())
        {
            Game.Logic.UIHandle.DismantleForm.FreshOneItemInfo(byThingIdx);
        }

        if (Game.Logic.UIHandle.TrashCanForm != null && Game.Logic.UIHandle.TrashCanForm.GetVisible())
        {
            Game.Logic.UIHandle.TrashCanForm.FreshOneItemInfo(byThingIdx);
        }
    }

    /// <summary>
    /// 移動物品結果
    /// </summary>
    public void RevMoveItem(string strPacket)
    {
        byte bySIdx, byQuant, byDIdx;
        int PacketReadPos = 1;
        Cplayer pInGamePlayer = WL.InGamePlayer;

        bySIdx = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref PacketReadPos);
        byQuant = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref PacketReadPos);
        byDIdx = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref PacketReadPos);

        // The server's move result is applied as is; no lock, fit or swap checks happen when it is
        // received.
        pInGamePlayer.MoveItem(bySIdx, byQuant, byDIdx);
    }

    /// <summary>
    /// 依格子加入物品
    /// </summary>
    public void RevAddItemIdx(string strPacket)
    {
        byte byThingIdx, byQuant, byPower, byDam, byGenius;
        ushort wThingID, wMAttackHurt;
        int iLastTime;
        ushort wMDefenceHurt;
        double dPrice;
        byte bySealTime, byStability;
        ushort wMopup, wMSpirit;
        int PacketReadPos = 1;
        // Sound is on by default. An optional boolean after the fixed fields, present only when
        // characters remain, can switch it off.
        bool isPlaySE = true;
        Cplayer pInGamePlayer = WL.InGamePlayer;

        byThingIdx = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref PacketReadPos);
        wThingID = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref PacketReadPos);
        byQuant = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref PacketReadPos);
        byPower = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref PacketReadPos);
        byDam = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref PacketReadPos);
        byGenius = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref PacketReadPos);
        iLastTime = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref PacketReadPos);
        wMDefenceHurt = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref PacketReadPos);
        wMAttackHurt = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref PacketReadPos);
        dPrice = (double)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eDouble, ref PacketReadPos);
        bySealTime = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref PacketReadPos);
        byStability = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref PacketReadPos);
        wMopup = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref PacketReadPos);
        wMSpirit = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref PacketReadPos);

        if (PacketReadPos < strPacket.Length)
        {
            isPlaySE = CBaseConnect.PacketReadOne<bool>(strPacket, ref PacketReadPos);
        }

        // Unlike RevGetItem, this passes byThingIdx as the last argument, so AddItem receives the
        // slot named in the packet. No pickup message is shown here.
        pInGamePlayer.AddItem(wThingID, byQuant, byPower, byDam, byGenius, wMAttackHurt, dPrice, iLastTime, wMDefenceHurt, bySealTime, byStability, wMopup, wMSpirit, byThingIdx);

        if (isPlaySE)
        {
            WL.PlaySEB("wav0152");
        }

        // Set to 1 on every slot-based add, whether or not the sound played.
        pInGamePlayer.isDetectedGiveUpOver = 1;

        if (CHouseForm.Instance != null)
            CHouseForm.Instance.UpdateItemImage(1);
    }

    /// <summary>
    /// 人物裝備耐久度更新
    /// </summary>
    public void RevDamageInfo(string strPacket)
    {
        // Only equip slots 1 to 6 are accepted, and 0 or anything above 6 returns. Both fields are
        // read before the check, so the read position always advances by two.
        int PacketReadPos = 1;
        byte byEquipIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref PacketReadPos);
        byte byDamage = CBaseConnect.PacketReadOne<byte>(strPacket, ref PacketReadPos);

        if (byEquipIdx == 0 || byEquipIdx > 6)
            return;

        Cplayer pInGamePlayer = WL.InGamePlayer;

        // An empty equip slot, with ID 0, keeps its old damage value.
        if (pInGamePlayer.Equip[byEquipIdx].ID > 0)
        {
            pInGamePlayer.Equip[byEquipIdx].Damage = byDamage;
        }

        // A value of 250 or more triggers a broken notice with the slot's item name. 250 is also
        // the ceiling RevSomeThingDamage clamps to.
        if (byDamage >= 250)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg(pInGamePlayer.Equip[byEquipIdx].Name + "毀壞", 2f);
        }
    }

    /// <summary>
    /// 裝備毀壞,訊息移除
    /// </summary>
    /// <param name="strPacket"></param>
    public void RevDamageEquip(string strPacket)
    {
        // Returns unless the player, the game manager and its human manager all exist.
        if (WL.InGamePlayer == null)
            return;

        if (WL.GameManager == null)
            return;

        if (WL.GameManager.HumManage == null)
            return;

        if (WL.InGamePlayer == null)
            return;

        Cplayer mainPlayer = WL.InGamePlayer;

        // 放入背包用
        Game.Type.Thing.TEquip[] pTEquip;

        ushort wMagicBookId = 0;
        int PacketReadPos = 1;
        string sName = string.Empty;

        // The packet gives only the owner (0 for the player, otherwise a follower index) and an
        // item ID. The equip slot is taken from the item's fit type, so byPart indexes pTEquip.
        byte byFNpcIdx = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref PacketReadPos);
        ushort ItemId = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref PacketReadPos);

        byte byPart = Game.Data.DataMgrs.ItemData.GetFitType(ItemId);

        pTEquip = mainPlayer.Equip;
        // A non-zero byFNpcIdx points pTEquip at that follower's Equips, indexing Npc directly.
        if (byFNpcIdx != 0)
        {
            pTEquip = mainPlayer.Npc[byFNpcIdx].Equips;
        }

        // In a fight (War_Style non-zero) the slot is cleared and a broken notice names the item,
        // prefixed by the follower's name when there is one. Outside a fight, the slot's
        // MagicSparId is saved before clearing and no message is shown.
        if (mainPlayer.War_Style != 0)
        {
            sName = pTEquip[byPart].Name;
            pTEquip[byPart].Clear();
            if (byFNpcIdx == 0)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg(sName + "毀壞", 2.0f);
            }
            else
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg(mainPlayer.Npc[byFNpcIdx].Name + " " + sName + "毀壞", 2.0f);
            }
        }
        else
        {
            // After the branch, the same item ID is fitted again through FitEquip or
            // FitEquip_FNpc. The call passes 250 and the saved MagicSparId, which is still 0 if
            // the player is in a fight.
            wMagicBookId = pTEquip[byPart].MagicSparId;
            pTEquip[byPart].Clear();
        }


        // 資料重新讀取
        if (byFNpcIdx == 0)
            mainPlayer.FitEquip(ItemId, 250, 0, 0, wMagicBookId, 0, 0, 0, 0, false);
        else
            mainPlayer.Npc[byFNpcIdx].FitEquip_FNpc(ItemId, 250, 0, 0, wMagicBookId, 0, 0, 0, 0, false);
    }



    //----------------------------
    // 販賣物品
    //----------------------------
    public void RevSellItemMsg(string strPacket, ref int iPos)
    {
        // The packet starts with the price as an int, then the slot and the quantity. With no
        // player, nothing is read.
        Cplayer pInGamePlayer = WL.InGamePlayer;
        if (pInGamePlayer == null)
            return;

        int iPrice = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        byte ThingIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        byte ThingQuant = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        // The ID is captured before DelItemIdx, because selling a whole stack empties the slot and
        // the name lookup below still needs the ID.
        ushort wSellId = pInGamePlayer.Thing[ThingIdx].ID;

        //---------------------------------
        //刪除身上道具
        //---------------------------------
        pInGamePlayer.DelItemIdx((byte)ThingIdx, ThingQuant);

        if (CHouseForm.Instance != null)
        {
            CHouseForm.Instance.UpdateItemImage(1);
        }

        // AddGold receives the packet's price once, whatever the quantity, and the same number
        // appears in the message as the gold gained.
        pInGamePlayer.AddGold(iPrice);

        WL.PlaySEB("wav0152");

        string sellName = Game.Data.DataMgrs.ItemData.GetName(wSellId);
        // Shows name, quantity and price; for example, selling 3 for 150 gold reports 3 and 150.
        Game.Logic.UIHandle.AC_shortMsgForm.showMsg(string.Format("販賣{0:G}{1:D}個，獲得{2:D}金幣", sellName, ThingQuant, iPrice), 1f);

    }


    //-------------------------------------
    // 使用道具功能 傳送封包
    //-------------------------------------
    //byThingIdx 道具位置index，byQuant 數量，byFindex 對象是誰的位置，byType = 0 戰鬥，byKind=0
    public void SedUseItem(byte byThingIdx, byte byQuant, byte byFIdx, byte byType = 0, byte byKind = 0)
    {
        // The item is taken from the slot as it is now. An empty slot gives ID 0, which is still
        // looked up.
        Cplayer pInGamePlayer = WL.InGamePlayer;
        ushort wID = (ushort)(pInGamePlayer.Thing[byThingIdx].ID);

        //--------------------
        // 使用物品種類
        //--------------------
        byte bySpecAbility;

        ushort wAssignId;


        Game.Data.COneItemData oItemData = Game.Data.DataMgrs.ItemData.GetOneItem(wID);
        // SpecialAbility picks the per-kind checks in the switch below. Every failed check shows a
        // message and returns without sending anything.
        bySpecAbility = (byte)oItemData.SpecialAbility;
        wAssignId = 0;

        //-----------------------------
        FIdx = pInGamePlayer.FindOrderFNpc((byte)byFIdx);

        // FIdx, set just above from FindOrderFNpc, is stored in the field and reused by every
        // later check and by the send. A value of 0 means the player is the target.
        switch (bySpecAbility)
        {
            case 0:
                //不可對玩家使用
                for (int i = 0; i < 2; ++i)
                {
                    // Checks the item's first two attribute entries. Attribute 64 refuses the
                    // player as target, and also refuses followers that IsMercenary flags.
                    Game.Data.COneItemData oneItemData = Game.Data.DataMgrs.ItemData.GetOneItem(wID);
                    ushort ItemAttribute = oneItemData.Attribute[i];

                    switch (ItemAttribute)
                    {
                        // 對玩家方法
                        case 64:
                            if (FIdx == 0)
                            {
                                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此物品不得對玩家使用", 2f);
                                return;
                            }
                            // 個別處理假如是冒險者就不用讓他發送封包
                            if (Game.Data.DataMgrs.NpcData.IsMercenary(pInGamePlayer.Npc[FIdx].ID) != 0)
                            {
                                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此人無法使用!", 1.5f);
                                return;
                            }
                            break;
                    }

                }

                // IsSpringItem items may only target the player, and not while isSIUse is 1.
                if (Game.Data.DataMgrs.ItemData.IsSpringItem(wID))
                {
                    if (FIdx != 0)
                    {
                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此物品不可使用", 2f);
                        return;
                    }
                    //溫泉
                    else if (pInGamePlayer.isSIUse == 1)
                    {
                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("已使用溫泉包中！", 2f);
                        return;
                    }


                }
                // GPS升級物和 主選單DoubleClick使用
                if (Game.Data.DataMgrs.ItemData.IsGPS(wID))
                {
                    // IsGPS items open the GPS form through UseGPS and send nothing from here.
                    UseGPS(byThingIdx);
                    return;
                }
                break;

            //---------------
            // 全體HP
            case 25:
                // 主角
                if (FIdx == 0)
                {
                    // Ability 25 is refused when the target's HP is at or above its maximum, for
                    // example 500 of 500. At 499 of 500 it passes.
                    if (pInGamePlayer.Hp >= pInGamePlayer.MaxHp)
                    {
                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("目前不需要使用", 2f);
                        return;
                    }
                }
                // Npc
                else
                {
                    if (pInGamePlayer.Npc[FIdx].HP >= pInGamePlayer.Npc[FIdx].MaxHp)
                    {
                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("目前不需要使用", 2f);
                        return;
                    }
                }
                break;

            //--------------------
            //變身類
            case 66:
                // Ability 66 is handed entirely to ChangeBodyManager, so none of the later checks
                // apply.
                WL.GameManager.ChangeBodyManager.UseChangeTool(byThingIdx);
                return;

            //---------------
            // 經驗質
            case 113:
                // 主角
                if (FIdx == 0)
                {

                    // Ability 113 is refused when the target's Exp has reached GetMaxExp for its
                    // Degree. The player and a follower are checked the same way, each with its
                    // own attributes.
                    if (pInGamePlayer.GetAttr(Game.Type.E_AttrKind.Exp) >= Game.Utility.gGameRuleFunc.GetMaxExp(pInGamePlayer.GetAttr(Game.Type.E_AttrKind.Degree)))
                    {
                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("經驗值已達上限，無法使用", 2f);
                        return;
                    }
                }
                // Npc
                else
                {
                    if (pInGamePlayer.Npc[FIdx].GetAttr(Game.Type.E_AttrKind.Exp) >= Game.Utility.gGameRuleFunc.GetMaxExp(pInGamePlayer.Npc[FIdx].GetAttr(Game.Type.E_AttrKind.Degree)))
                    {
                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("經驗值已達上限，無法使用", 2f);
                        return;
                    }
                }
                break;

            //---------------
            // 狀態異常休
            case 114:
                if (FIdx == 0)
                {
                    // Two specific item IDs are each limited to one kind of target. The NeedLV
                    // check refuses when the item's NeedLV is below the target's TrueLv: NeedLV 30
                    // on TrueLv 35 is refused, and on TrueLv 30 it passes.
                    if (Game.Data.DataMgrs.ItemData.GetOneItem(wID).ID == 34420)
                    {
                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此物品只能對寵物使用", 2f);
                        return;
                    }

                    if (Game.Data.DataMgrs.ItemData.GetOneItem(wID).NeedLV < pInGamePlayer.GetAttr(Game.Type.E_AttrKind.TrueLv))
                    {
                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("已超過物品使用等級上限", 2f);
                        return;
                    }
                }
                else
                {
                    if (Game.Data.DataMgrs.ItemData.GetOneItem(wID).ID == 34419)
                    {
                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此物品只能對玩家使用", 2f);
                        return;
                    }

                    if (Game.Data.DataMgrs.ItemData.GetOneItem(wID).NeedLV < pInGamePlayer.Npc[FIdx].GetAttr(Game.Type.E_AttrKind.TrueLv))
                    {
                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("已超過物品使用等級上限", 2f);
                        return;
                    }
                }
                break;

            case 127:
                // Abilities 127 and 128 accept only the player as target; they differ only in the
                // message shown.
                if (FIdx != 0)
                {
                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此物品不可使用", 2f);
                    return;
                }
                break;

            case 128:
                if (FIdx != 0)
                {
                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("只有玩家可使用", 2f);
                    return;
                }
                break;

            case 130:
                // Ability 130 opens the repair form, and ability 146 sends 23/96 with just the
                // slot. Both return here, skipping every later check.
                UseRepair(byThingIdx);
                return;

            case 146:
                WL.GameManager.FConnect.SedMessage(23, 96, CBaseConnect.ByteToChar(byThingIdx));
                return;

            case 151:
                // Within ability 151, magic-bottle kinds 1 and 3 need the target's HP below its
                // maximum, and kinds 2 and 4 need SP below its maximum. Any other kind passes this
                // switch unchecked.
                switch (Game.Data.DataMgrs.ItemData.IsMagicBottle(wID))
                {
                    //八卦瓶紅or黃
                    case 1:
                    case 3:
                        if (FIdx == 0)
                        {
                            //主角
                            if (pInGamePlayer.Hp >= pInGamePlayer.MaxHp)
                            {
                                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("目前不需要使用", 2f);
                                return;
                            }
                        }
                        else
                        {
                            //Npc
                            if (pInGamePlayer.Npc[FIdx].HP >= pInGamePlayer.Npc[FIdx].MaxHp)
                            {
                                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("目前不需要使用", 2f);
                                return;
                            }
                        }
                        break;
                    //八卦瓶綠or白
                    case 2:
                    case 4:
                        if (FIdx == 0)
                        {
                            //主角
                            if (pInGamePlayer.Sp >= pInGamePlayer.MaxSp)
                            {
                                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("目前不需要使用", 2f);
                                return;
                            }
                        }
                        else
                        {
                            //Npc
                            if (pInGamePlayer.Npc[FIdx].SP >= pInGamePlayer.Npc[FIdx].MaxSp)
                            {
                                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("目前不需要使用", 2f);
                                return;
                            }
                        }
                        break;
                }
                break;
        }



        // 拆 工具類
        if (wID == 34152)
        {
            // After the ability switch, specific item IDs and item categories are sent to their
            // own helpers or forms and return. Only items that match none of these branches reach
            // the common checks and the send at the end.
            UseDismantle(byThingIdx);
            return;
        }
        // 打開禮物盒
        else if (wID == 34017)
        {
            // Some branches only log a line when WL.IsDebug is set and then return, so those items
            // send nothing from here.
            if (WL.IsDebug)
            {
                WL.DebugLog.AddLog("ForageForm.OnDbClick(byThingIdx);");
            }
            return;
        }
        //包裝工具
        else if (wID == 34155)
        {
            UseDismantle(byThingIdx);
            return;
        }
        // 換角道具
        else if (Game.Data.DataMgrs.ItemData.IsCanChangeCareer(wID))
        {
            if (WL.IsDebug)
            {
                WL.DebugLog.AddLog("Player.ClickChangeCareerItem;");
            }
            return;
        }
        // 變性工具使用
        else if (wID == 34022)
        {
            // Two item IDs share the change-house form and differ only in the mode passed: 1 or 2.
            Game.Logic.UIHandle.UI_ChangeHouseForm.UseChangeItem(byThingIdx, 1);
            return;
        }
        // 家園建設進度提升券使用
        else if (wID == 34160)
        {
            Game.Logic.UIHandle.UI_ChangeHouseForm.UseChangeItem(byThingIdx, 2);
            return;
        }
        else if (wID == 34163)
        {
            // UseTransfer kinds 1, 2 and 3 all go through CheckAndUseTransfer and then open the
            // same transfer form. The kind is stored on the player for that form to read.
            UseTransfer(byThingIdx, 1);
            return;
        }
        //飛天面具/天狗面具
        else if (Game.Data.DataMgrs.ItemData.IsAlderfly(wID))
        {
            UseTransfer(byThingIdx, 2);
            return;
        }
        //曼羅幸運箭 飛行玩具
        else if (wID == 34435)
        {
            UseTransfer(byThingIdx, 3);
            return;
        }
        //--------------------------
        // 金鑰潛力
        else if (wID == 34269 || wID == 34289 || wID == 34350 || wID == 34476)
        {
            // Four item IDs open the potential form. Any item for which IsForgetItem returns above
            // 0 goes to UseIsForgetItem.
            UsePotential(byThingIdx);
            return;
        }
        // 竄改力量
        else if (Game.Data.DataMgrs.ItemData.IsForgetItem(wID) > 0)
        {
            UseIsForgetItem(byThingIdx);
            return;
        }
        // 打開寶圖
        else if (wID == 34441)
        {
            UseTreasureMapTool();
            return;
        }
        // 打開 煙火
        else if (wID == 34165)
        {
            // These branches return whether or not the player is fighting. Outside a fight a
            // notice is shown first, and inside a fight nothing is sent from here.
            if (WL.IsFighting == false)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("戰鬥中才可以使用", 2f);
                return;
            }
            return;
        }
        else if (wID == 34270)  //金蛋
        {
            if (WL.IsDebug)
            {
                WL.DebugLog.AddLog("CapsuleForm.OnDbClick(byThingIdx);");
            }
            return;
        }
        else if (wID == 34166)
        {
            if (WL.IsFighting == false)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("戰鬥中才可以使用", 2f);
                return;
            }
            return;
        }

        else if (wID == 37257)   //進階型的GPS
        {
            UseGPSUpgrade(byThingIdx);
            return;
        }

        //生產道具
        else if (Game.Data.DataMgrs.ItemData.IsButiTool(wID))
        {
            // Tools that IsButiTool flags return without sending.
            return;
        }

        // 通常物件
        if (FIdx != 0 && pInGamePlayer.Npc[FIdx].CanGrow == 0)
        {
            // Followers with CanGrow equal to 0 cannot be targeted by any item that reaches this
            // point.
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("任務Npc無法使用該物品", 1.2f);
            return;
        }

        //加上防呆功能「組隊中的隊員對於任務物品顯示訊息"組隊時，隊員無法使用該物品"」
        if (Game.Data.DataMgrs.ItemData.GetOneItem(wID).SpecialAbility == 32 &&
            pInGamePlayer.TeamStatus == Game.Type.Role.E_TeamStatus.Member)
        {
            // Items with ability 32 are refused while the player's team status is Member.
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("組隊時,隊員無法使用該物品", 1.2f);
            return;
        }
        //----------------
        // 這些是限制戰鬥跟使用
        //----------------
        int[] battleItemAry = { 113, 114, 127, 143, 144, 128 };

        // Abilities listed in battleItemAry are blocked while WL.IsFighting. Abilities 113, 114,
        // 127 and 128 have already passed their own checks above, so this is an added condition
        // for them.
        if (battleItemAry.Contains(bySpecAbility) && WL.IsFighting)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("戰鬥中無法使用", 1.5f);
            return;
        }

        if (FIdx != 0 && Game.Data.DataMgrs.NpcData.IsMercenary(pInGamePlayer.Npc[FIdx].ID) != 0)
        {
            // Mercenary followers cannot take abilities 113 or 114, even when the earlier checks
            // passed.
            if (bySpecAbility == 113 || bySpecAbility == 114)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此人無法使用!", 1.5f);
                return;
            }
        }
        //----------------------------
        // 限制使用對象
        //----------------------------

        //玩家
        if (Game.Data.DataMgrs.ItemData.GetOneItem(wID).Gender == 8 && FIdx == 0)
        {
            // Gender 8 refuses the player as target. Gender 3 allows only the player, and for
            // abilities 143 and 144 it also requires isUseBom to be false.
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此物品不得對玩家使用", 1.2f);
            return;
        }
        //寵物
        if (Game.Data.DataMgrs.ItemData.GetOneItem(wID).Gender == 3)
        {
            if (FIdx != 0)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此物品只能對玩家使用", 1.2f);
                return;
            }
            //---------
            // 限製煙火使用
            //---------
            else if (bySpecAbility == 143 ||
                bySpecAbility == 144)
            {
                if (pInGamePlayer.isUseBom)
                {
                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("煙火使用中", 1.2f);
                    return;
                }
            }

        }
        //------------------------
        // 能力項設定
        // 條件: 1.不是玩家 2.寵物名稱 or 生命週期限制 
        //--------------------------

        if (Game.Data.DataMgrs.ItemData.IsUpStatsItem(wID))
        {
            // IsUpStatsItem items never target the player.
            if (FIdx == 0)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此物品不得對玩家使用", 2f);
                return;
            }

            // The follower's ID is mapped through NewNpcToOldNpc, falling back to the ID itself
            // when that returns 0. The result must equal the item's AssignId, so the item only
            // works on the follower kind it names.
            wAssignId = Game.Data.DataMgrs.NpcData.NewNpcToOldNpc((ushort)(pInGamePlayer.Npc[FIdx].ID));
            if (wAssignId == 0)
            {
                wAssignId = (ushort)(pInGamePlayer.Npc[FIdx].ID);
            }

            if (wAssignId != Game.Data.DataMgrs.ItemData.GetOneItem(wID).AssignId)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("不適用此道具", 2f);
                return;
            }

            // Use is refused only when all five stats have reached 602 plus the PotentialAry entry
            // for the follower's PotentialEnergy. For example, with an entry of 50, each stat must
            // be at least 652 to block use; a single stat below that allows it.
            if (pInGamePlayer.Npc[FIdx].Stg >= 602 + Game.Const.gRoleConst.PotentialAry[pInGamePlayer.Npc[FIdx].PotentialEnergy]
                && pInGamePlayer.Npc[FIdx].Con >= 602 + Game.Const.gRoleConst.PotentialAry[pInGamePlayer.Npc[FIdx].PotentialEnergy]
                && pInGamePlayer.Npc[FIdx].Int >= 602 + Game.Const.gRoleConst.PotentialAry[pInGamePlayer.Npc[FIdx].PotentialEnergy]
                && pInGamePlayer.Npc[FIdx].Wis >= 602 + Game.Const.gRoleConst.PotentialAry[pInGamePlayer.Npc[FIdx].PotentialEnergy]
                && pInGamePlayer.Npc[FIdx].Agi >= 602 + Game.Const.gRoleConst.PotentialAry[pInGamePlayer.Npc[FIdx].PotentialEnergy])
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("寵物能力值已達上限", 2f);
                return;
            }
        }

        //---------------------
        // 露營相關製作
        //---------------------
        if (Game.Data.DataMgrs.ItemData.IsCamp(wID))
        {
            // Camp items send 65/2 instead of the use message when a camp scene or camp item is
            // already set.
            if (pInGamePlayer.CampSceneNum != 0 || pInGamePlayer.CampItemId != 0)
            {
                WL.GameManager.FConnect.SedMessage(65, 2, CBaseConnect.ByteToChar((byte)byThingIdx));
                return;
            }
        }

        //------------
        //共同
        UseIdx = byThingIdx;
        // The use is recorded in the shared fields just before sending, so they hold the last
        // request even if the server refuses it.
        UseQuant = byQuant;
        UseType = byType;

        // byKind 0 sends 23/15 and any other value sends 23/82. Both carry the same four bytes:
        // slot, quantity, target and type.
        if (byKind == 0)
        {
            WL.GameManager.FConnect.SedMessage(23, 15, CBaseConnect.ByteToChar(UseIdx) + CBaseConnect.ByteToChar(UseQuant) + CBaseConnect.ByteToChar(FIdx) + CBaseConnect.ByteToChar(UseType));
        }
        else
        {
            //--------------------
            //物品使用指定目標
            //--------------------
            WL.GameManager.FConnect.SedMessage(23, 82, CBaseConnect.ByteToChar(UseIdx) + CBaseConnect.ByteToChar(UseQuant) + CBaseConnect.ByteToChar(FIdx) + CBaseConnect.ByteToChar(UseType));
        }
        //-----------------
    }

    // <summary>
    // 道具找位置
    // </summary>
    public byte FindIDX(int iID, bool bCheckSpace = false)
    {
        // Scans bag slots 1 to 50 in order and returns the first idle slot holding iID with a
        // quantity above 0, or 0 when none qualifies.
        Cplayer pInGamePlayer = WL.InGamePlayer;
        byte byResult;
        for (int i = 1; i <= 50; i++)
        {
            if (pInGamePlayer.Thing[i].Quant > 0 && pInGamePlayer.Thing[i].ID == (ushort)iID && ThingIsIdle(i))
            {
                // 檢查道具欄是否有足夠的位置堆棧,避免堆棧被超出上限
                if (bCheckSpace)
                {
                    // With bCheckSpace, stacks of 50 or more are passed over. For example, if slot
                    // 3 holds 50 and slot 7 holds 12 of the item, the result is 7 with the flag
                    // and 3 without it.
                    if (pInGamePlayer.Thing[i].Quant < 50)
                    {
                        byResult = (byte)i;
                        return byResult;
                    }
                }
                else
                {
                    byResult = (byte)i;
                    return byResult;
                }
            }
        }
        byResult = 0;
        return byResult;
    }

    // <summary>
    // 找空白位置
    // </summary>
    // <param name="uItemId">
    // 堆叠道具且不爆格的道具放在最後格
    // </param>

    public byte FindEmpty(ushort uItemId)
    {
        // Delegates to the item grid's own search; a result of 0 means there is no room, as
        // ChoiceGPSLvup relies on.
        return Game.Logic.UIHandle.UI_ItemForm.ItemGrid.FindEmpty(uItemId);
    }

    // <summary>
    // 尋找鑽石
    // </summary>
    public byte FindGoldenKey()
    {
        // Returns the first idle slot from 1 to 50 that holds either of two item IDs with a
        // quantity above 0, or 0 if there is none.
        Cplayer pInGamePlayer = WL.InGamePlayer;
        for (int i = 1; i <= 50; i++)
        {
            if (ThingIsIdle(i) && pInGamePlayer.Thing[i].Quant > 0)
            {
                if (pInGamePlayer.Thing[i].ID == 30334 || pInGamePlayer.Thing[i].ID == 30371)
                {
                    return (byte)i;
                }
            }
        }
        return 0;
    }

    #region 通用封包外鎖定

    // <summary>
    // 封包失敗物品狀態自動恢復
    // </summary>
    public bool ThingIsIdle(int Index)
    {
        //索引數檢測
        if (Index <= 0 || Index > 50)
            return false;

        // 沒有顯示圖件檢測
        if (Game.Logic.UIHandle.UI_ItemForm == null
            || Game.Logic.UIHandle.UI_ItemForm.ItemImage == null
            || Game.Logic.UIHandle.UI_ItemForm.ItemImage[Index] == null)
            return false;

        //--------------------------------
        // 下面是道具鎖定功能
        //--------------------------------

        //擺攤狀態已選取中
        if (Game.Logic.UIHandle.UI_ItemForm.ItemImage[Index].isStallUtensil)
            return false;
        //擺攤狀態已選取中
        if (Game.Logic.UIHandle.UI_ItemForm.ItemImage[Index].isStallInHome)
            return false;

        //店員執行中
        if (Game.Logic.UIHandle.UI_ItemForm.ItemImage[Index].isVender)
            return false;

        // 在使用骨道具的選擇時
        if (Game.Logic.UIHandle.UI_ItemForm.ItemImage[Index].isUseBone)
            return false;

        // 使用道具/丟棄/拿下穿戴物
        if (Game.Logic.UIHandle.UI_ItemForm.ItemImage[Index].isLockKind != 0)
            return false;

        // Reaching here means the slot is in 1..50, its image exists, and none of the stall,
        // vendor, bone or lock-kind flags is set. Any single one of those makes the slot busy.
        return true;
    }

    /// <summary>
    /// 客戶端鎖定檢查
    /// </summary>
    /// <param name="iIndex">背包格子編號</param>
    /// <param name="isShowMsg"></param>
    /// <param name="iOutCase">鎖定條件後的ID除外</param>
    /// <returns></returns>
    public byte IsClientLockCheck(int iIndex, bool isShowMsg = true, int iOutCase = 0)
    {
        // Starts at 0xFF, so slots outside 1..50 report locked without a message. The method
        // returns 0 only when the slot's SelectedKind is 0 or equals iOutCase.
        byte result = 0xFF;

        if (iIndex <= 0) return result;
        if (iIndex > 50) return result;


        // Each known SelectedKind gets its own message, and the final check catches any other
        // non-zero kind. iOutCase lets a caller ignore the one kind it set itself: with iOutCase
        // 2, a slot selected as kind 2 passes.
        if (Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind == 1
            && Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind != iOutCase)
        {
            result = (byte)Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind;
            if (isShowMsg)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("物品合成選取中，無法執行這個動作", (2.0f));
            }
            return result;
        }


        if (Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind == 2
            && Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind != iOutCase)
        {
            result = (byte)Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind;
            if (isShowMsg)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("物品交易選取中，無法執行這個動作", (2.0f));
            }
            return result;
        }

        if (Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind == 3
            && Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind != iOutCase)
        {
            result = (byte)Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind;
            if (isShowMsg)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("物品鎖定中,無法執行操作", (2.0f));
            }
            return result;
        }

        if (Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind == 4
            && Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind != iOutCase)
        {
            result = (byte)Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind;
            if (isShowMsg)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("物品擺攤選取中，無法執行這個動作", (2.0f));
            }
            return result;
        }


        if (Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind == 5
            && Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind != iOutCase)
        {
            result = (byte)Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind;
            if (isShowMsg)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("物品銀行選取中，無法執行這個動作", (2.0f));
            }
            return result;
        }

        if (Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind == 6
            && Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind != iOutCase)
        {
            result = (byte)Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind;
            if (isShowMsg)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("物品快遞選取中，無法執行這個動作", (2.0f));
            }
            return result;
        }

        if (Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind == 7
            && Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind != iOutCase)
        {
            result = (byte)Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind;
            if (isShowMsg)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("物品鎖定中,無法執行操作", (2.0f));
            }
            return result;
        }

        if (Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind == 8
            && Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind != iOutCase)
        {
            result = (byte)Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind;
            if (isShowMsg)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("物品鎖定中,無法執行操作", (2.0f));
            }
            return result;
        }

        //釣桿使用中
        if (Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind == 9
            && Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind != iOutCase)
        {
            // Kinds 9 and 10 return 8 rather than their own value. Every caller in this file tests
            // only for a non-zero result.
            result = 8;
            if (isShowMsg)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("釣桿使用中，無法執行這個動作", (2.0f));
            }
            return result;
        }

        //厲害的遙控器使用中
        if (Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind == 10
            && Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind != iOutCase)
        {
            result = 8;
            if (isShowMsg)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("自動遙控器使用中，無法執行這個動作", (2.0f));
            }
            return result;
        }


        if (Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind == 11
            && Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind != iOutCase)
        {
            result = (byte)Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind;
            if (isShowMsg)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("物品修復選取中，無法執行這個動作", (1.0f));
            }
            return result;
        }

        if (Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind == 12
            && Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind != iOutCase)
        {
            result = (byte)Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind;

            if (isShowMsg)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("物品鎖定中,無法執行操作", (1.0f));
            }
            return result;

        }

        if (Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind == 13
            && Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind != iOutCase)
        {
            result = (byte)Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind;
            if (isShowMsg)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("物品拆卸選取中，無法執行這個動作", (1.0f));
            }
            return result;
        }

        if (Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind == 14
            && Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind != iOutCase)
        {
            result = (byte)Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind;
            if (isShowMsg)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("物品鎖定中,無法執行操作", (1.0f));
            }
            return result;
        }

        if (Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind == 16
            && Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind != iOutCase)
        {
            result = (byte)Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind;
            if (isShowMsg)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("物品鎖定中,無法執行操作", (1.0f));
            }
            return result;
        }

        // Catches any remaining non-zero kind, such as 15, with the generic locked message.
        if (Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind != 0 &&
            Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind != iOutCase)
        {
            result = (byte)Game.Logic.UIHandle.UI_ItemForm.ItemImage[iIndex].SelectedKind;
            if (isShowMsg)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("物品鎖定中,無法執行操作", (1.0f));
            }
            return result;
        }

        return 0;
    }

    #endregion
    #region 丟棄物品
    /// <summary>
    /// Runs the client checks in order and sends 23/3 only if all of them pass. The final byte of
    /// that message is 1.
    /// </summary>
    public void SedThrowThing(int iSIdx, int iQuant)
    {
        //丟棄一個道具
        Cplayer pInGamePlayer = WL.GameManager.HumManage.GetInGamePlayer();

        // Item data is fetched before any check, from the ID currently in the slot.
        Game.Data.COneItemData pItemData = Game.Data.DataMgrs.ItemData.GetOneItem(pInGamePlayer.Thing[iSIdx].ID);

        // The spring check runs first, before either lock check.
        if (pInGamePlayer.isSpringGround && pInGamePlayer.isDoBathSpring)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("維護溫泉的清潔，請勿亂丟東西", 2f);
            return;
        }


        if (IsClientLockCheck(iSIdx) != 0)
        {
            return;
        }

        if (!ThingIsIdle(iSIdx))
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("物品鎖定中,無法執行操作", 2f);
            return;
        }

        // A non-zero isUsed on the slot image blocks the drop.
        if (Game.Logic.UIHandle.UI_ItemForm.ItemImage[iSIdx].isUsed != 0)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("交通工具使用中，無法執行這個動作", 2f);
            return;
        }

        //--------
        //判斷如果還在露營 就停止動作
        if (pInGamePlayer.Thing[iSIdx].ID == pInGamePlayer.CampItemId)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("帳棚開啟中,無法丟棄", 1.5f);
            return;
        }

        // Restrict bit 128 marks an item as not droppable. For example, Restrict 130 has that bit
        // and is refused, while 2 is not.
        if ((pItemData.Restrict & 128) == 128)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此物品不可丟棄", 1.5f);
            return;
        }

        //假如有釣魚狀態,則不能丟
        if (pInGamePlayer.isDoFishing && Game.Data.DataMgrs.ItemData.IsFishingTool(pItemData.ID) != 0)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("釣魚中，無法刪除", 1.5f);
            return;
        }

        // The final byte here is 1; ThrowSpecItemOK sends 23/124 with 2 instead.
        WL.GameManager.FConnect.SedMessage(23, 3, CBaseConnect.ByteToChar((byte)iSIdx) + CBaseConnect.ByteToChar((byte)iQuant) + CBaseConnect.ByteToChar(1));
    }

    /// <summary>
    /// 客户端检查点装备还是可以丢弃
    /// </summary>
    /// <param name="strPacket"></param>
    /// <param name="iPos"></param>
    public void ThrowSpecItemCheck(string strPacket, ref int iPos)
    {
        // Handles the server's request to confirm a restricted drop. It reads an info kind, a
        // second byte, an item ID and one more byte, then opens a warning dialog.
        byte byInfoKind = 0;
        string sValue = string.Empty;
        byte byThrowQuant = 0;
        ushort iThrowItemID = 0;
        Cplayer pInGamePlayer = WL.InGamePlayer;

        byInfoKind = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
        byThrowQuant = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
        iThrowItemID = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
        var byKind = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);


        Game.Data.COneItemData pItemData = Game.Data.DataMgrs.ItemData.GetOneItem(iThrowItemID);
        //玩家等級未滿10級！
        //全區上限：等級10
        //特定場景上限：等級25

        //玩家上線時間不足！
        //全區上限：30分鐘

        //造型裝備
        //全區上限：等級25
        switch (byInfoKind)
        {
            //--------------------------------
            // 丟棄物品有玩家等級限制時提示玩家
            case 1:
                // Info kinds 1, 2 and 3 put a reason before the warning, and any other kind uses
                // the generic text. The quantity shown is read from Thing at the index given by
                // the second field (byThrowQuant).
                sValue = "玩家等級未滿10級！" + '\n' + "[FF0000FF]"
                + pItemData.Name.ToString() + " "
                + pInGamePlayer.Thing[byThrowQuant].Quant.ToString()
                + "個" + "[FF0000FF]丟棄後立即消滅，是否確定? ";

                break;
            //--------------------------------
            // 丟棄物品有玩家上線時間限制時提示玩家
            case 2:
                sValue = "玩家上線時間不足！" + '\n' + "[FF0000FF]"
                + pItemData.Name.ToString() + " "
                + pInGamePlayer.Thing[byThrowQuant].Quant.ToString()
                + "個" + "[FF0000FF]丟棄後立即消滅，是否確定? ";
                break;
            //--------------------------------
            // 丟棄物品是造型裝備
            case 3:
                sValue = "造型裝備" + "[FF0000FF]" +
                pItemData.Name.ToString()
                + " " + pInGamePlayer.Thing[byThrowQuant].Quant.ToString() + "個" +
                "[FF0000FF]丟棄後立即消滅，" + '\n'+ "是否確定? ";
                break;

            default:
                sValue = "[FF0000FF]"
                + pItemData.Name.ToString() + " "
                + pInGamePlayer.Thing[byThrowQuant].Quant.ToString()
                + "個" + '\n' + "[FFFF00FF]丟棄後立即消滅，是否確定? ";
                break;
        }

        // OK sends the drop through ThrowSpecItemOK, and Cancel clears the item form's stored slot
        // through CancleThrowItem. The pop-up item info is hidden as soon as the warning opens.
        System.Action onOK = () =>
        {
            ThrowSpecItemOK();
        };
        System.Action onCancel = () =>
        {
            CancleThrowItem();
        };
        Game.Logic.UIHandle.WarningMsgForm.showMsg(onOK, onCancel, sValue);

        if (Game.Logic.UIHandle.MainForm != null)
            Game.Logic.UIHandle.MainForm.ShowPopItemInfo(false);
    }


    /// <summary>
    /// 使用者正式丟棄物品訊息
    /// </summary>
    public void ThrowSpecItemOK()
    {
        Cplayer pInGamePlayer = WL.GameManager.HumManage.GetInGamePlayer();

        // The slot comes from the item form's m_byUseNo, not from the packet, and the whole stack
        // in that slot is sent. m_byUseNo must still name the item that led to the warning.
        WL.GameManager.FConnect.SedMessage(23, 124,
                   CBaseConnect.ByteToChar(Game.Logic.UIHandle.UI_ItemForm.m_byUseNo) + CBaseConnect.ByteToChar(pInGamePlayer.Thing[Game.Logic.UIHandle.UI_ItemForm.m_byUseNo].Quant)
                   + CBaseConnect.ByteToChar((byte)(2)));

        Game.Logic.UIHandle.MainForm.ShowPopItemInfo(false);
        Game.Logic.UIHandle.UI_ItemForm.CleanUseItemInfo();

    }

    /// <summary>
    /// 使用者取消丟棄物品訊息
    /// </summary>
    public void CancleThrowItem()
    {
        if (Game.Logic.UIHandle.UI_ItemForm != null)
        {
            // Resets the item form's stored slot so a later OK cannot act on it.
            Game.Logic.UIHandle.UI_ItemForm.SetUseNoZero();
        }

    }
    #endregion



    /// <summary>
    /// type=1:灰色二階魔轉球 type=2:飛天面具
    /// </summary>
    private void UseTransfer(byte ToolIdx, byte Toolkind)
    {
        Cplayer pInGamePlayerz = WL.InGamePlayer;

        if (pInGamePlayerz == null)
            return;

        // The tool slot and kind are stored on the player only after CheckAndUseTransfer passes.
        // The item form is then hidden and the transfer form shown.
        if (!CheckAndUseTransfer(ToolIdx, Toolkind)) return;

        pInGamePlayerz.ToolGridIdx = ToolIdx;
        pInGamePlayerz.ToolsKind = Toolkind;

        if (UIHandle.UI_ItemForm != null)
        {
            UIHandle.UI_ItemForm.Disappear();
        }

        if (UIHandle.TransferForm != null)
        {
            UIHandle.TransferForm.Appear();
        }
    }

    private void UseTreasureMapTool()
    {

        // Runs no checks: it always hides the item form and shows the treasure map form, whichever
        // of them exists.
        if (UIHandle.UI_ItemForm != null)
        {
            UIHandle.UI_ItemForm.Disappear();
        }

        if (UIHandle.TreasureMapForm != null)
        {
            UIHandle.TreasureMapForm.Appear();
        }
    }

    /// <summary>
    /// 使用金鑰潛力開啟潛力金鑰
    /// </summary>
    private void UsePotential(byte byThingIdx)
    {
        Cplayer mainPlayer = WL.InGamePlayer;
        if (mainPlayer == null)
            return;

        // Returns for an empty slot or a zero quantity before anything is stored.
        if (mainPlayer.Thing[byThingIdx].ID == 0)
            return;

        if (mainPlayer.Thing[byThingIdx].Quant == 0)
            return;

        //資訊放入PotentialEnergyManager
        if (WL.GameManager != null && WL.GameManager.PotentialEnergyManager != null)
        {
            // Slot, ID and quantity are stored on PotentialEnergyManager, so the form opened next
            // works on this stack.
            WL.GameManager.PotentialEnergyManager.mbyThingGridIdx = byThingIdx;
            WL.GameManager.PotentialEnergyManager.mwItemID = mainPlayer.Thing[byThingIdx].ID;
            WL.GameManager.PotentialEnergyManager.mwQuant = mainPlayer.Thing[byThingIdx].Quant;
        }

        if (UIHandle.UI_ItemForm != null)
        {
            UIHandle.UI_ItemForm.Disappear();
        }

        if (UIHandle.PotentialEnergyForm != null)
        {
            UIHandle.PotentialEnergyForm.TriggerAppear();
        }
    }

    /// <summary>
    /// 使用竄紙鐵槌開啟調整能力介面
    /// </summary>
    public void UseConfuseStone(byte byThingIdx)
    {
        Cplayer mainPlayer = WL.InGamePlayer;
        if (mainPlayer == null)
            return;

        if (mainPlayer.Thing[byThingIdx].ID == 0)
            return;

        if (mainPlayer.Thing[byThingIdx].Quant == 0)
            return;

        //資訊放入ConfuseStoneManager
        if (WL.GameManager != null && WL.GameManager.ConfuseStoneManager != null)
        {
            // Follows the same pattern as UsePotential, but stores only the slot on
            // ConfuseStoneManager.
            WL.GameManager.ConfuseStoneManager.mbyThingGridIdx = byThingIdx;
        }

        if (UIHandle.UI_ItemForm != null)
        {
            UIHandle.UI_ItemForm.Disappear();
        }

        if (UIHandle.ConfuseStoneForm != null)
        {
            UIHandle.ConfuseStoneForm.TriggerAppear();
        }
    }

    private void UseRepair(byte byThingIdx)
    {
        //資訊放入RepairManager
        if (WL.GameManager != null && WL.GameManager.RepairManager != null)
        {
            //客戶端紀錄,修復的工具已經放入的格子
            WL.GameManager.RepairManager.mbyToolGridIdx = byThingIdx;
        }

        if (UIHandle.UI_ItemForm != null)
        {
            UIHandle.UI_ItemForm.Disappear();
        }

        if (UIHandle.RepairForm != null)
        {
            UIHandle.RepairForm.TriggerAppear();
        }
    }

    private void UseGPS(byte byThingIdx)
    {
        //資訊放入GPSManager
        if (WL.GameManager != null && WL.GameManager.GPSManager != null)
        {
            //客戶端紀錄,工具已經放入的格子
            WL.GameManager.GPSManager.mbyToolGridIdx = byThingIdx;
        }

        if (UIHandle.UI_ItemForm != null)
        {
            UIHandle.UI_ItemForm.Disappear();
        }

        if (UIHandle.GPSForm != null)
        {
            UIHandle.GPSForm.TriggerAppear();
        }
    }


    private void UseGPSUpgrade(byte byThingIdx)
    {
        Cplayer mainPlayer = WL.InGamePlayer;

        if (mainPlayer == null)
            return;

        if (WL.GameManager == null)
            return;


        if (WL.GameManager.GPSManager == null)
            return;

        // Refused in battle, for slots outside 1..50, and for slots that are locked or busy.
        if (mainPlayer.War_Style != 0)
            return;

        if (byThingIdx == 0)
            return;

        if (byThingIdx > 50)
            return;

        if (IsClientLockCheck(byThingIdx) != 0)
        {
            return;
        }

        if (!ThingIsIdle(byThingIdx))
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("物品鎖定中,無法執行操作", 1f);
            return;
        }

        // The tool slot is stored before the list appears, so ChoiceGPSLvup can read it back.
        WL.GameManager.GPSManager.mbyToolGridIdx = byThingIdx;

        //把清單固定起來
        if (m_GPSList == null)
        {
            // Built once and then reused. The names come from item data at first use, so both
            // entries stay fixed after that.
            m_GPSList = new List<string>();
            m_GPSList.Add(Game.Data.DataMgrs.ItemData.GetName(34006).ToString() + "升級");
            m_GPSList.Add(Game.Data.DataMgrs.ItemData.GetName(34195).ToString() + "升級");
        }

        //列出使用的GPS
        var sHead = "使用" + Game.Data.DataMgrs.ItemData.GetName(37257).ToString();

        // The list order must match the switch in ChoiceGPSLvup: entry 0 maps to case 0 and entry
        // 1 to case 1. Cancel runs DoCancel, which clears the stored slots.
        Game.Logic.UIHandle.Se_TalkMsgFormPlus.showMsg(ChoiceGPSLvup,
                                                       DoCancel,
                                                       sHead, m_GPSList);


        if (Game.Logic.UIHandle.UI_ItemForm != null)
        {
            Game.Logic.UIHandle.UI_ItemForm.Disappear();
        }

    }

    /// <summary>
    /// 選擇GPS升級的要送出封包給Server
    /// </summary>
    private void ChoiceGPSLvup(int iIdx)
    {
        Cplayer mainPlayer = WL.InGamePlayer;
        ushort iLowItemID = 0; //<用於判斷下級的ItemID
        ushort iHightItemID = 0;//<用於判斷上級的ItemID
        byte iUpgradeIdx = 0; //<兩個GPS最後GPS用的Idx

        if (mainPlayer == null)
            return;

        if (mainPlayer.War_Style != 0)
            return;

        if (WL.GameManager == null)
            return;


        if (WL.GameManager.GPSManager == null)
            return;

        // Reads back the slot stored by UseGPSUpgrade and repeats the range, lock and idle checks
        // on it. It also requires that the slot still holds the advanced GPS ID.
        byte byUseGPSGridIdx = WL.GameManager.GPSManager.mbyToolGridIdx;

        if (byUseGPSGridIdx == 0)
            return;

        if (byUseGPSGridIdx > 50)
            return;

        if (IsClientLockCheck(byUseGPSGridIdx) != 0)
        {
            return;
        }

        if (!ThingIsIdle(byUseGPSGridIdx))
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("物品鎖定中,無法執行操作", 1f);
            return;
        }


        if (mainPlayer.Thing[byUseGPSGridIdx].ID != 37257)
            return;

        //索引0Lowid為34006 Hightid為34195
        switch (iIdx)
        {
            // Choice 0 upgrades the first listed item into the second one, and choice 1 upgrades
            // the second into a third ID. Any other index returns.
            case 0:
                iLowItemID = 34006;
                iHightItemID = 34195;
                break;
            case 1:
                iLowItemID = 34195;
                iHightItemID = 34373;
                break;
            default:
                return;
        }
        //尋找背包內是否有可用GPS升級道具
        for (int i = 1; i <= 50; i++)
        {
            // The first idle, unlocked slot holding the lower item is chosen; if it stays 0, no
            // material was found.
            if (mainPlayer.Thing[i].ID == iLowItemID)
            {
                if (IsClientLockCheck(i) == 0 && ThingIsIdle(i))
                {
                    iUpgradeIdx = (byte)i;
                    break;
                }
            }
        }

        if (iUpgradeIdx == 0)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("身上沒有可供升級的" + Game.Data.DataMgrs.ItemData.GetName(iLowItemID).ToString(), 1f);
            return;
        }

        // A free place for the higher item is required before the confirmation dialog opens.
        if (FindEmpty(iHightItemID) == 0)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("身上欄位空間不足", 1f);
            return;
        }


        // The material slot is stored for GPSLvUpDo, which runs when the user confirms; DoCancel
        // clears both slots.
        WL.GameManager.GPSManager.mbyUpgradeGPSItemIdx = iUpgradeIdx;

        string sHeader = "將" + Game.Data.DataMgrs.ItemData.GetName(mainPlayer.Thing[byUseGPSGridIdx].ID).ToString() +
                       "裝入" + Game.Data.DataMgrs.ItemData.GetName(iLowItemID).ToString() +
                       "升級為" + Game.Data.DataMgrs.ItemData.GetName(iHightItemID).ToString();

        Game.Logic.UIHandle.WarningMsgForm.showMsg(GPSLvUpDo, DoCancel, sHeader);
    }

    /// <summary>
    /// 真正的動作GPS升等
    /// </summary>
    private void GPSLvUpDo()
    {
        if (WL.GameManager == null)
            return;

        if (WL.GameManager.GPSManager == null)
            return;

        // Both stored slots must be non-zero. The message 74/4 sends the tool slot followed by the
        // material slot.
        if (WL.GameManager.GPSManager.mbyToolGridIdx == 0)
            return;

        if (WL.GameManager.GPSManager.mbyUpgradeGPSItemIdx == 0)
            return;

        byte byToolGridIdx = WL.GameManager.GPSManager.mbyToolGridIdx;
        byte byMaterialGridIdx = WL.GameManager.GPSManager.mbyUpgradeGPSItemIdx;
        string sValue;

        //送出封包格式為byToolIdx,byMaterialIdx
        sValue = CBaseConnect.ByteToChar(byToolGridIdx) +
                   CBaseConnect.ByteToChar(byMaterialGridIdx);

        WL.GameManager.FConnect.SedMessage(74, 4, sValue);
    }

    /// <summary>
    /// 取消GPS升級
    /// </summary>
    private void DoCancel()
    {
        // Serves as the cancel callback for both the GPS list and the confirmation warning.
        if (WL.GameManager != null && WL.GameManager.GPSManager != null)
        {
            WL.GameManager.GPSManager.mbyToolGridIdx = 0;
            WL.GameManager.GPSManager.mbyUpgradeGPSItemIdx = 0;
        }
    }



    /// <summary>
    /// 使用拆裝工具開啟拆卸介面
    /// </summary>
    private void UseDismantle(byte byThingIdx)
    {
        Cplayer mainPlayer = WL.InGamePlayer;
        if (mainPlayer == null)
            return;

        if (mainPlayer.Thing[byThingIdx].ID == 0)
            return;

        if (mainPlayer.Thing[byThingIdx].Quant == 0)
            return;


        //資訊放入DismantleManager
        if (WL.GameManager != null && WL.GameManager.DismantleManager != null)
        {
            // The tool kind defaults to Plier, and one specific item ID switches it to SmallPlier.
            // SedUseItem routes two item IDs here.
            WL.GameManager.DismantleManager.mbyToolGridIdx = byThingIdx;
            WL.GameManager.DismantleManager.mEToolKind = CDismantleManager.E_ToolKind.Plier;
            //是否使用端子鉗使用少量限制
            if (mainPlayer.Thing[byThingIdx].ID == 34155)
            {
                WL.GameManager.DismantleManager.mEToolKind = CDismantleManager.E_ToolKind.SmallPlier;
            }
        }

        if (UIHandle.UI_ItemForm != null)
        {
            UIHandle.UI_ItemForm.Disappear();
        }

        if (UIHandle.DismantleForm != null)
        {
            UIHandle.DismantleForm.TriggerAppear();
        }
    }
    /// <summary>
    /// 使用竄改力量道具,開啟調整能力介面
    /// </summary>
    private void UseIsForgetItem(byte byThingIdx)
    {
        Cplayer mainPlayer = WL.InGamePlayer;
        if (mainPlayer == null)
            return;

        if (mainPlayer.Thing[byThingIdx].ID == 0)
            return;

        if (mainPlayer.Thing[byThingIdx].Quant == 0)
            return;


        if (Game.Logic.UIHandle.UI_ItemForm == null)
        {        
            return;
        }

        byte byNpcIdx = 0;
        // IsForgetItem's 1 marks a player-only item and 101 a follower-only item. Any other value
        // returns without opening a list.
        byte itempara = Game.Data.DataMgrs.ItemData.IsForgetItem(mainPlayer.Thing[byThingIdx].ID);
        string sMessage = string.Empty;
        Action<int> Handler = null;
        if (itempara == 1)
        {
            // currentPlayer from the item form names the character being shown; 0 means the
            // player.
            if (Game.Logic.UIHandle.UI_ItemForm.currentPlayer > 0)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此物品只能對玩家使用", 2f);
                return;
            }

            byNpcIdx = Game.Logic.UIHandle.UI_ItemForm.currentPlayer;
            sMessage = "使用此物品, 副作用會遺忘掉已學會的技能, 請選擇欲遺忘的能力: ";
            Handler = UseItemSelectList;

        }
        else if (itempara == 101)
        {
            if (Game.Logic.UIHandle.UI_ItemForm.currentPlayer == 0)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此物品只能對寵物使用", 2f);
                return;
            }

            // The follower must reach a true level of 20, from CalcTrueLv of its Lv and Degree,
            // and must not be a mercenary. For example, a true level of 19 is refused.
            byNpcIdx = mainPlayer.FindOrderFNpc(Game.Logic.UIHandle.UI_ItemForm.currentPlayer);

            if (byNpcIdx > 0)
            {
                if (Game.Utility.gGameRuleFunc.CalcTrueLv(mainPlayer.Npc[byNpcIdx].Lv, mainPlayer.Npc[byNpcIdx].Degree) < 20)
                {
                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("等級不足,無法使用", 2f);
                    return;
                }

                if (Game.Data.DataMgrs.NpcData.IsMercenary(mainPlayer.Npc[byNpcIdx].ID) != 0)
                {
                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此人無法使用!", 2f);
                    return;
                }

                sMessage = "請選擇要遺忘的能力";
                Handler = UseItemSelectList_FNpc;
            }
            else
            {
                return;
            }
        }
        else
        {
            return;
        }

        if (Game.Logic.UIHandle.UI_ItemForm != null)
        {
            Game.Logic.UIHandle.UI_ItemForm.Disappear();
        }

        // UseQuant is fixed at 1, and FIdx is set to the target, ready for the confirm messages.
        UseIdx = byThingIdx;
        UseQuant = 1;//用後消失    
        FIdx = byNpcIdx;

        // Five entries in Str, Con, Int, Wis, Agi order. List index i later becomes
        // TempSelectListNo i + 1.
        if (m_ForgetAttrKindList == null)
        {
            m_ForgetAttrKindList = new List<string>();
            m_ForgetAttrKindList.Add("力量( Str )");
            m_ForgetAttrKindList.Add("體質( Con )");
            m_ForgetAttrKindList.Add("智力( Int )");
            m_ForgetAttrKindList.Add("智慧( Wis )");
            m_ForgetAttrKindList.Add("敏捷( Agi )");
        }

        // The close callback clears UseIdx, UseQuant and FIdx and reopens the item form.
        Game.Logic.UIHandle.Se_TalkMsgFormPlus.showMsg(Handler, OnCloseAndOpenItemForm, sMessage, m_ForgetAttrKindList);

    }

    /// <summary>
    /// 清單上的選擇主角遺忘什麼屬性
    /// </summary>
    private void UseItemSelectList(int iIdx)
    {
        Cplayer mainPlayer = WL.InGamePlayer;

        if (mainPlayer == null)
            return;

        // Rejects a follower target and a slot left at 0 or out of range in the shared fields.
        if (FIdx > 0)
            return;

        if (UseIdx == 0 || UseIdx >= (mainPlayer.Thing.Length))
            return;

        string strMsg = string.Empty;
        int[] IniAttr = new int[5]; //玩家初始能力
        if (iIdx < 0 || iIdx >= IniAttr.Length)
            return;

        IniAttr[0] = CUI_PotentialEnergyForm.GetPlayerInitAttr(CUI_PotentialEnergyForm.E_AttrKind.STR);
        IniAttr[1] = CUI_PotentialEnergyForm.GetPlayerInitAttr(CUI_PotentialEnergyForm.E_AttrKind.CON);
        IniAttr[2] = CUI_PotentialEnergyForm.GetPlayerInitAttr(CUI_PotentialEnergyForm.E_AttrKind.INT);
        IniAttr[3] = CUI_PotentialEnergyForm.GetPlayerInitAttr(CUI_PotentialEnergyForm.E_AttrKind.WIS);
        IniAttr[4] = CUI_PotentialEnergyForm.GetPlayerInitAttr(CUI_PotentialEnergyForm.E_AttrKind.AGI);



        // The chosen stat must have at least one initial point; a value of 0 is refused.
        if (IniAttr[iIdx] <= 0)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此能力沒有點數可以遺忘", 2f);
            return;
        }

        // Stored 1-based, so list index 2 (Int) becomes 3.
        TempSelectListNo = (byte)(iIdx + 1);


        strMsg = "將會退回能力點數1點, 確定嗎? ";

        // Confirm sends 23/83 with slot, quantity, target and the chosen stat. Deny does nothing
        // and leaves the shared fields set.
        Game.Logic.UIHandle.WarningMsgForm.showMsg(ConfirmUseItem, DenyUseItem, strMsg);
    }


    /// <summary>
    /// 清單上的選擇寵物遺忘什麼屬性
    /// </summary>
    private void UseItemSelectList_FNpc(int iIdx)
    {
        Cplayer mainPlayer = WL.InGamePlayer;

        if (mainPlayer == null)
            return;

        if (mainPlayer.War_Style != 0)
            return;

        if (FIdx == 0 || FIdx >= (mainPlayer.Npc.Length))
            return;

        if (UseIdx == 0 || UseIdx >= (mainPlayer.Thing.Length))
            return;


        int itemOfTimes = 0;
        string strMsg = string.Empty;
        CFollowNpc currentTargetNpc = mainPlayer.Npc[FIdx];
        Game.Data.COneNpcData npcData = Game.Data.DataMgrs.NpcData.FindOne(currentTargetNpc.ID);

        // An npcData.ID of 0 means no data was found for the follower.
        if (npcData.ID == 0)
            return;

        int[] IniAttr = new int[5]; //寵物初始能力
        if (iIdx < 0 || iIdx >= IniAttr.Length)
            return;

        IniAttr[0] = CUI_PotentialEnergyForm.GetNpcInitAttr(currentTargetNpc, CUI_PotentialEnergyForm.E_AttrKind.STR);
        IniAttr[1] = CUI_PotentialEnergyForm.GetNpcInitAttr(currentTargetNpc, CUI_PotentialEnergyForm.E_AttrKind.CON);
        IniAttr[2] = CUI_PotentialEnergyForm.GetNpcInitAttr(currentTargetNpc, CUI_PotentialEnergyForm.E_AttrKind.INT);
        IniAttr[3] = CUI_PotentialEnergyForm.GetNpcInitAttr(currentTargetNpc, CUI_PotentialEnergyForm.E_AttrKind.WIS);
        IniAttr[4] = CUI_PotentialEnergyForm.GetNpcInitAttr(currentTargetNpc, CUI_PotentialEnergyForm.E_AttrKind.AGI);

        // The list index is cast straight to E_AttrKind, so the list order is matched against that
        // enum's values.
        var itemIndex = (CUI_PotentialEnergyForm.E_AttrKind)iIdx;

        if (itemIndex == CUI_PotentialEnergyForm.E_AttrKind.STR)
        {
            // Half of the base stat, rounded down, is the part that cannot be forgotten. For
            // example, a base of 15 gives 7, so an initial value of 7 or less is refused and 8
            // passes.
            itemOfTimes = Mathf.FloorToInt(npcData.Stg / 2.0f);
        }
        else if (itemIndex == CUI_PotentialEnergyForm.E_AttrKind.CON)
        {
            itemOfTimes = Mathf.FloorToInt(npcData.Con / 2.0f);
        }
        else if (itemIndex == CUI_PotentialEnergyForm.E_AttrKind.INT)
        {
            itemOfTimes = Mathf.FloorToInt(npcData.Int / 2.0f);
        }
        else if (itemIndex == CUI_PotentialEnergyForm.E_AttrKind.WIS)
        {
            itemOfTimes = Mathf.FloorToInt(npcData.Wis / 2.0f);
        }
        else if (itemIndex == CUI_PotentialEnergyForm.E_AttrKind.AGI)
        {
            itemOfTimes = Mathf.FloorToInt(npcData.Agi / 2.0f);
        }


        if (IniAttr[iIdx] <= 0)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此能力沒有點數可以遺忘", 2f);
            return;
        }
        if (IniAttr[iIdx] <= itemOfTimes)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("無法遺忘基本能力", 2f);
            return;
        }

        // Stores the stat to forget and then opens the same list again, this time to choose the
        // stat to raise.
        TempSelectListNo = (byte)(iIdx + 1);

        strMsg = "請選擇要增加的能力";
        Game.Logic.UIHandle.Se_TalkMsgFormPlus.showMsg(UseItemSelectList2_FNpc, OnCloseAndOpenItemForm, strMsg, m_ForgetAttrKindList);
    }

    /// <summary>
    /// 清單上的選擇增加的什麼屬性
    /// </summary>
    private void UseItemSelectList2_FNpc(int iIdx)
    {
        byte NeedPoint = 1;//需要點數      
        int itemNums = 0;
        string strMessage1 = string.Empty;
        string strMessage2 = string.Empty;
        string strMsg = string.Empty;
        Cplayer mainPlayer = WL.InGamePlayer;

        if (mainPlayer == null)
            return;

        if (mainPlayer.War_Style != 0)
            return;

        if ((FIdx == 0) || (FIdx >= mainPlayer.Npc.Length))
            return;

        if (UseIdx == 0 || UseIdx >= (mainPlayer.Thing.Length))
            return;
        int[] IniAttr = new int[5]; //寵物初始能力
        if (iIdx < 0 || iIdx >= IniAttr.Length)
            return;

        // Both choices must be in 1..5 and must differ from each other.
        TempSelectListNo2 = (byte)(iIdx + 1);

        if (TempSelectListNo == 0 || TempSelectListNo > 5)
            return;

        if (TempSelectListNo2 == 0 || TempSelectListNo2 > 5)
            return;

        if (TempSelectListNo == TempSelectListNo2)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("遺忘的能力和新增的能力相同", 2f);
            return;
        }

        CFollowNpc currentTargetNpc = mainPlayer.Npc[FIdx];

        IniAttr[0] = CUI_PotentialEnergyForm.GetNpcInitAttr(currentTargetNpc, CUI_PotentialEnergyForm.E_AttrKind.STR);
        IniAttr[1] = CUI_PotentialEnergyForm.GetNpcInitAttr(currentTargetNpc, CUI_PotentialEnergyForm.E_AttrKind.CON);
        IniAttr[2] = CUI_PotentialEnergyForm.GetNpcInitAttr(currentTargetNpc, CUI_PotentialEnergyForm.E_AttrKind.INT);
        IniAttr[3] = CUI_PotentialEnergyForm.GetNpcInitAttr(currentTargetNpc, CUI_PotentialEnergyForm.E_AttrKind.WIS);
        IniAttr[4] = CUI_PotentialEnergyForm.GetNpcInitAttr(currentTargetNpc, CUI_PotentialEnergyForm.E_AttrKind.AGI);

        itemNums = IniAttr[iIdx];


        // The raised stat may reach 602 but not go past it: 601 + 1 passes, and 602 + 1 is
        // refused.
        if (itemNums + NeedPoint > 602)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("選擇增加的能力已達上限", 2f);
            return;
        }

        strMsg = "角色: " + currentTargetNpc.Name;

        switch (TempSelectListNo)
        {
            case 1:
                // The preview lines show the current value and the value after the change; for
                // example, Stg 120 forgets down to 119.
                strMessage1 = "遺忘的能力: Str(" + currentTargetNpc.Stg.ToString() + "->" + (currentTargetNpc.Stg - NeedPoint).ToString() + ")";
                break;
            case 2:
                strMessage1 = "遺忘的能力: Con(" + currentTargetNpc.Con.ToString() + "->" + (currentTargetNpc.Con - NeedPoint).ToString() + ")";
                break;
            case 3:
                strMessage1 = "遺忘的能力: Int(" + currentTargetNpc.Int.ToString() + "->" + (currentTargetNpc.Int - NeedPoint).ToString() + ")";
                break;
            case 4:
                strMessage1 = "遺忘的能力: Wis(" + currentTargetNpc.Wis.ToString() + "->" + (currentTargetNpc.Wis - NeedPoint).ToString() + ")";
                break;
            case 5:
                strMessage1 = "遺忘的能力: Agi(" + currentTargetNpc.Agi.ToString() + "->" + (currentTargetNpc.Agi - NeedPoint).ToString() + ")";
                break;
        }

        switch (TempSelectListNo2)
        {
            case 1:
                strMessage2 = "增加的能力: Str(" + currentTargetNpc.Stg.ToString() + "->" + (currentTargetNpc.Stg + NeedPoint).ToString() + ")";
                break;
            case 2:
                strMessage2 = "增加的能力: Con(" + currentTargetNpc.Con.ToString() + "->" + (currentTargetNpc.Con + NeedPoint).ToString() + ")";
                break;
            case 3:
                strMessage2 = "增加的能力: Int(" + currentTargetNpc.Int.ToString() + "->" + (currentTargetNpc.Int + NeedPoint).ToString() + ")";
                break;
            case 4:
                strMessage2 = "增加的能力: Wis(" + currentTargetNpc.Wis.ToString() + "->" + (currentTargetNpc.Wis + NeedPoint).ToString() + ")";
                break;
            case 5:
                strMessage2 = "增加的能力: Agi(" + currentTargetNpc.Agi.ToString() + "->" + (currentTargetNpc.Agi + NeedPoint).ToString() + ")";
                break;
        }
        strMsg = strMsg + '\n' + strMessage1 + '\n' + strMessage2 + '\n' + "確定要使用了嗎?";

        // Confirm sends 23/85 with both choices.
        Game.Logic.UIHandle.WarningMsgForm.showMsg(ConfirmUseItem_FNpc, DenyUseItem, strMsg);
    }

    //將玩家在清單的選擇送出給server
    private void ConfirmUseItem()
    {
        WL.GameManager.FConnect.SedMessage(23, 83,
                                           CBaseConnect.ByteToChar(UseIdx) + CBaseConnect.ByteToChar(UseQuant) + CBaseConnect.ByteToChar(FIdx)
                                           + CBaseConnect.ByteToChar(TempSelectListNo));
    }

    private void ConfirmUseItem_FNpc()
    {
        WL.GameManager.FConnect.SedMessage(23, 85,
                                           CBaseConnect.ByteToChar(UseIdx) + CBaseConnect.ByteToChar(UseQuant) + CBaseConnect.ByteToChar(FIdx)
                                           + CBaseConnect.ByteToChar(TempSelectListNo) + CBaseConnect.ByteToChar(TempSelectListNo2));
    }

    private void DenyUseItem()
    {
    }

    private void OnCloseAndOpenItemForm()
    {
        // Resetting these fields makes any later list callback return early on its zero checks.
        UseIdx = 0;
        UseQuant = 0;
        FIdx = 0;

        if (Game.Logic.UIHandle.UI_ItemForm != null)
        {
            Game.Logic.UIHandle.UI_ItemForm.Appear();
        }

    }

    /// <summary>
    /// Returns true only when every condition holds. Each failure shows its own reason, except the
    /// client lock check, which runs with messages turned off.
    /// </summary>
    public bool CheckAndUseTransfer(byte ToolIdx, byte Toolkind)
    {
        bool result = false;

        Cplayer pInGamePlayerz = WL.InGamePlayer;
        if (pInGamePlayerz == null)
            return result;

        if (ToolIdx == 0 || ToolIdx > 50) return result;

        //「組隊中無法使用傳送道具」檢查編碼片段
        if (pInGamePlayerz.TeamStatus != 0)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("組隊中不可使用", 2f);
            return result;
        }
        if (IsClientLockCheck(ToolIdx, false) != 0) return result;


        if (!ThingIsIdle(ToolIdx))
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("物品鎖定中,無法執行操作", 2f);
            return result;
        }

        //擺攤中時或擺攤電話圖片模式中
       if (pInGamePlayerz.isVender == true
        || pInGamePlayerz.isStallPet == true
        || pInGamePlayerz.isStallUtensil == true)
       {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("擺攤中不可使用", 2f);
            return result;
        }

        //事件中無法使用裝備
        if (WL.GameManager.EventManage.DoingEvent)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("事件中不可使用", 2f);
            return result;
        }

        //製作裝備中
        if (pInGamePlayerz.MakingThingIdx != 0 &&
            pInGamePlayerz.MarkHuman == 0)
        {
            // Making an item blocks the transfer only while MarkHuman is 0.
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("製作中不可使用", 2f);
            return result;
        }

        //戰鬥中
        if (pInGamePlayerz.War_Style != 0)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("戰鬥中不可使用", 2f);
            return result;
        }
        //不眠之家
        if (Game.Utility.gGameRuleFunc.IsFurSysSceneNum(pInGamePlayerz.SceneNum)
        || Game.Utility.gGameRuleFunc.IsFurSpecFloor(pInGamePlayerz.NowFloorIdx) != 0)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此場景不可使用", 2f);
            return result;
        }

        //特殊場景無法使用二階魔轉球,飛行面具/天狗面具
        if (Game.Utility.gGameRuleFunc.IsSpecTransRestrainScene(pInGamePlayerz.SceneNum))
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此場景不可使用", 2f);
            return result;
        }

        result = true;
        return result;
    }

    #endregion
}
