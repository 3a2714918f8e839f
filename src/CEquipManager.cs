/*
 * Moves equipment between inventory slots and the equip slots of the player or a follower. The Sed
 * methods validate the currently selected character (0 for the player, 1 to 4 for followers), copy
 * its seven extended attribute values into HumManage.TempAttr, and send a request on message 23
 * with a subcommand per direction and target. The Rev methods apply the server's answers. They
 * read packets from index 1, copy item data between Equip or Npc Equips and Thing slots, and then
 * refresh the fight, item form and map views.
 */
using UnityEngine;
using Game.Connect;
using Game.Data;
using Game.Logic;
using Game.Type;
using Game.Utility;

public class CEquipManager : MonoBehaviour
{
    /// <summary>
    /// 卸下裝備
    /// </summary>
    public void RevEquipToItem(string DDData)
    {
        // Packet reading starts at index 1, and each PacketReadOne call moves j past the field it
        // reads.
        int j = 1;
        ushort usModeling;
        int iPattNo;
        byte leftEquip;
        byte rightEquip;
        byte byIdx = 0;
        Cplayer player = WL.InGamePlayer;
        // The first byte is the equip slot being emptied; the second is the inventory slot that
        // receives the item.
        leftEquip = (byte)CBaseConnect.PacketReadOne(DDData, E_PacketReadType.eByte, ref j);
        rightEquip = (byte)CBaseConnect.PacketReadOne(DDData, E_PacketReadType.eByte, ref j);
        usModeling = player.Equip[leftEquip].ID;

        // The inventory copy is built from the equip slot while it is still filled, with count 1
        // and three fields passed as 0.
        player.Thing[rightEquip].AddItem(usModeling, 1, player.Equip[leftEquip].Damage, player.Equip[leftEquip].Element,
                               player.Equip[leftEquip].ElementValue, player.Equip[leftEquip].MagicSparId,
                               player.Equip[leftEquip].AvailTime, 0, 0, player.Equip[leftEquip].BeatLv,
                               player.Equip[leftEquip].Differ, player.Equip[leftEquip].Modeling, 0);
        // Only an IsChangeShow result of 2 recolours the palette. It then reads Equip slot 2, not
        // leftEquip: its Modeling if nonzero, otherwise its ID. An ID of 0 skips recolouring.
        byIdx = player.IsChangeShow(player.Equip[leftEquip].ID);
        switch (byIdx)
        {
            case 2:
                if (player.Equip[byIdx].Modeling != 0)
                {
                    iPattNo = player.Equip[byIdx].Modeling;
                }
                else
                {
                    iPattNo = player.Equip[byIdx].ID;
                }
                if (iPattNo != 0)
                {
                    COneItemData item = DataMgrs.ItemData.GetOneItem(iPattNo);
                    // Four SeparatePatt calls, for parts 1 to 4, each taking the colour number for
                    // the player's Sex from the item data.
                    CHumManage.SeparatePatt(ref player.Pallet, item.TopColorNo[player.Sex], 1, byIdx);
                    CHumManage.SeparatePatt(ref player.Pallet, item.MiddleColorNo[player.Sex], 2, byIdx);
                    CHumManage.SeparatePatt(ref player.Pallet, item.BottomColorNo[player.Sex], 3, byIdx);
                    CHumManage.SeparatePatt(ref player.Pallet, item.WeaponColorNo[player.Sex], 4, byIdx);
                }
                break;
        }

        // Runs while the equip slot still holds the item; Clear follows, and then the fight, item
        // form and map face views are refreshed.
        player.ShowFitEquipInfo(player.Equip[leftEquip].ID, E_EquipState.TakeOff);
        player.Equip[leftEquip].Clear();
        WL.GameManager.FightManage.RefreshEquip(player.ID);
        UIHandle.UI_ItemForm.OnShowStateChange();
        WL.GameManager.MapManage.UpdateRoleFace();
        // Both flags are cleared after every take-off answer, here and in RevEquipToItemFNpc.
        player.isSendAutoUnFit = false;
        player.isDetectedOver = false;
    }
    //酷娃卸下
    public void RevEquipToItemFNpc(string DDData)
    {
        int j = 1;
        ushort usModeling;
        byte byNpcIdx;
        byte leftEquip;
        byte rightEquip;
        Cplayer player = WL.InGamePlayer;
        // Follower variant: a leading byte picks the Npc entry, followed by the equip slot and
        // inventory slot as in RevEquipToItem.
        byNpcIdx = (byte)CBaseConnect.PacketReadOne(DDData, E_PacketReadType.eByte, ref j);
        leftEquip = (byte)CBaseConnect.PacketReadOne(DDData, E_PacketReadType.eByte, ref j);
        rightEquip = (byte)CBaseConnect.PacketReadOne(DDData, E_PacketReadType.eByte, ref j);

        // The item ID is captured before the slot changes and is passed on to UnFitEquip_FNpc.
        usModeling = player.Npc[byNpcIdx].Equips[leftEquip].ID;
        player.Thing[rightEquip].AddItem(usModeling, 1, player.Npc[byNpcIdx].Equips[leftEquip].Damage, player.Npc[byNpcIdx].Equips[leftEquip].Element,
                                   player.Npc[byNpcIdx].Equips[leftEquip].ElementValue, player.Npc[byNpcIdx].Equips[leftEquip].MagicSparId,
                                   player.Npc[byNpcIdx].Equips[leftEquip].AvailTime, 0, 0, player.Npc[byNpcIdx].Equips[leftEquip].BeatLv,
                                   player.Npc[byNpcIdx].Equips[leftEquip].Differ, player.Npc[byNpcIdx].Equips[leftEquip].Modeling, 0);
        // Info and fight refresh use the follower's own data; unlike the player path, the palette
        // and map face are not touched.
        player.Npc[byNpcIdx].ShowFitEquipInfo(player.Npc[byNpcIdx].Equips[leftEquip].ID, E_EquipState.TakeOff);
        player.Npc[byNpcIdx].UnFitEquip_FNpc(leftEquip, usModeling);
        WL.GameManager.FightManage.RefreshEquip(player.Npc[byNpcIdx].ID);
        UIHandle.UI_ItemForm.OnShowStateChange();
        player.isSendAutoUnFit = false;
        player.isDetectedOver = false;
    }

    /// <summary>
    /// 裝備哪件裝備
    /// </summary>
    public void RevFitEquip(string strPacket)
    {
        int j = 1;
        // Set if any record carries a nonzero Modeling, so ShowModelingEquip runs once after the
        // loop rather than once per record.
        bool isNewModeling = false;
        if (WL.InGamePlayer == null) { return; }
        // Fixed-layout records follow one another until the packet ends: word ID, byte equip slot,
        // byte player, byte npc, word damage, float time, byte element, byte differ, word
        // modeling.
        while (j < strPacket.Length)
        {
            ushort sID = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref j);
            byte byEquipIdx = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref j);
            byte byPlayer = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref j);
            byte byNpc = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref j);
            ushort sDamage = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref j);
            float sTime = (float)(CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eFloat, ref j));
            byte byElement = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref j);
            byte byDiffer = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref j);
            ushort sModeling = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref j);
            if (sModeling > 0) { isNewModeling = true; }
            WL.InGamePlayer.FitEquip(sID, byEquipIdx, byPlayer, byNpc, sDamage, sTime, byElement, byDiffer, sModeling, false);
        }
        // Needs both GameManager and MapManage to be present; otherwise the modeling display is
        // skipped.
        if (isNewModeling && WL.GameManager != null && WL.GameManager.MapManage != null)
        {
            WL.GameManager.MapManage.ShowModelingEquip();
        }
    }
    // 卸下裝備
    public void SedUnFitEquip(int iEquIdx, int iThingIdx)
    {
        Cplayer player = WL.InGamePlayer;
        // In any war style other than Normal or Guest, only the character shown in the fight info
        // can be changed.
        if (player.War_Style != E_WarType.War_Normal && player.War_Style != E_WarType.War_Guest && UIHandle.UI_ItemForm.FightInfoPlayer != UIHandle.UI_ItemForm.currentPlayer)
        {
            UIHandle.AC_shortMsgForm.showMsg("請針對目前控制的角色進行操作", 2.0f);
            return;
        }

        switch (UIHandle.UI_ItemForm.currentPlayer)
        {
            case 0:
                // An empty slot returns silently; slot 6 cannot be emptied while auto gathering.
                if (player.Equip[iEquIdx].ID == 0) { return; }
                if (player.isAutoGather && iEquIdx == 6) { UIHandle.AC_shortMsgForm.showMsg("自動採集中，不能取下吸塵器", 2.0f); return; }
                // The seven extended values are copied into TempAttr, and SendEquip is called if
                // the fight UI exists, all before the request is sent.
                WL.GameManager.HumManage.TempAttr.EMAtkEx = player.EMAtkEx;
                WL.GameManager.HumManage.TempAttr.EMDefEx = player.EMDefEx;
                WL.GameManager.HumManage.TempAttr.EAtkEx = player.EAtkEx;
                WL.GameManager.HumManage.TempAttr.EDefEx = player.EDefEx;
                WL.GameManager.HumManage.TempAttr.ESpdEx = player.ESpdEx;
                WL.GameManager.HumManage.TempAttr.EMHpEx = player.EMHpEx;
                WL.GameManager.HumManage.TempAttr.EMSpEx = player.EMSpEx;
                if (CFightUI.Instance != null) { CFightUI.Instance.SendEquip(); }
                // Subcommand 12 carries the equip slot and the inventory slot, each cast to a
                // byte.
                WL.GameManager.FConnect.SedMessage(23, 12, CBaseConnect.ByteToChar((byte)iEquIdx) + CBaseConnect.ByteToChar((byte)iThingIdx));
                break;
            case 1:
            case 2:
            case 3:
            case 4:
                // FindOrderFNpc turns the selected position 1 to 4 into the index used for
                // player.Npc and sent to the server.
                byte byOrder = player.FindOrderFNpc(UIHandle.UI_ItemForm.currentPlayer);
                if (player.Npc[byOrder].Equips[iEquIdx].ID == 0) { return; }
                // Rejections come in order: empty slot (silent), stalling follower, mercenary.
                if (player.Npc[byOrder].isStall) { UIHandle.AC_shortMsgForm.showMsg("販售中，不能更改裝備", 2.0f); return; }
                if (DataMgrs.NpcData.IsMercenary(player.Npc[byOrder].ID) != 0) { UIHandle.AC_shortMsgForm.showMsg("無法變更傭兵裝備", 2.0f); return; }
                WL.GameManager.HumManage.TempAttr.EMAtkEx = player.Npc[byOrder].EMAtkEx;
                WL.GameManager.HumManage.TempAttr.EMDefEx = player.Npc[byOrder].EMDefEx;
                WL.GameManager.HumManage.TempAttr.EAtkEx = player.Npc[byOrder].EAtkEx;
                WL.GameManager.HumManage.TempAttr.EDefEx = player.Npc[byOrder].EDefEx;
                WL.GameManager.HumManage.TempAttr.ESpdEx = player.Npc[byOrder].ESpdEx;
                WL.GameManager.HumManage.TempAttr.EMHpEx = player.Npc[byOrder].EMHpEx;
                WL.GameManager.HumManage.TempAttr.EMSpEx = player.Npc[byOrder].EMSpEx;
                if (CFightUI.Instance != null) { CFightUI.Instance.SendEquip(); }
                // Subcommand 18 puts the follower index in front of the two slots.
                WL.GameManager.FConnect.SedMessage(23, 18, CBaseConnect.ByteToChar(byOrder) + CBaseConnect.ByteToChar((byte)iEquIdx) + CBaseConnect.ByteToChar((byte)iThingIdx));
                break;
        }
    }
    // 選擇要裝備哪件裝備
    public void SedFitEquip(int iThingIdx)
    {
        Cplayer player = WL.InGamePlayer;
        COneItemData item;
        COneNpcData data;
        byte byFitType;
        byte byExceed = 0;
        byte PlayerGender = 0;
        if (player.War_Style != E_WarType.War_Normal && player.War_Style != E_WarType.War_Guest && UIHandle.UI_ItemForm.FightInfoPlayer != UIHandle.UI_ItemForm.currentPlayer)
        {
            UIHandle.AC_shortMsgForm.showMsg("請針對目前控制的角色進行操作", 2.0f);
            return;
        }
        // The item data is looked up from the inventory slot, and both branches use it.
        item = DataMgrs.ItemData.GetOneItem(player.Thing[iThingIdx].ID);
        byFitType = item.FitType;
        switch (UIHandle.UI_ItemForm.currentPlayer)
        {
            case 0:
                // While auto gathering, only items for which IsVacuumCleaner returns 0 are
                // blocked, with the same message as SedUnFitEquip.
                if (player.isAutoGather && DataMgrs.ItemData.IsVacuumCleaner(player.Thing[iThingIdx].ID) == 0)
                {
                    UIHandle.AC_shortMsgForm.showMsg("自動採集中，不能取下吸塵器", 2.0f); return;
                }
                if (player.Lv < item.NeedLV)
                {
                    UIHandle.AC_shortMsgForm.showMsg("等級不足, 無法裝備", 2.0f);
                    return;
                }
                //男女假身共同裝備
                PlayerGender = player.Sex;
                // With a body-off id set and Sex 0, OldSex is used instead; for example Sex 0,
                // OldSex 2 and item Gender 2 pass.
                if (player.BodyOffId != 0 && PlayerGender == 0) { PlayerGender = player.OldSex; }
                // Gender 1 accepts sex 1 or 3 and 2 accepts 2 or 4; 4 to 7 each accept one sex
                // from 1 to 4; 12 needs Element 4; 8, 9 and 13 always reject; any other value
                // passes. For example, Gender 1 with sex 3 keeps byExceed at 0.
                switch (item.Gender)
                {
                    case 1: if (PlayerGender != 1 && PlayerGender != 3) { byExceed = 1; } break;//男性裝備
                    case 2: if (PlayerGender != 2 && PlayerGender != 4) { byExceed = 1; } break;//女性裝備
                    case 4: if (PlayerGender != 1) { byExceed = 1; } break;
                    case 5: if (PlayerGender != 2) { byExceed = 1; } break;
                    case 6: if (PlayerGender != 3) { byExceed = 1; } break;
                    case 7: if (PlayerGender != 4) { byExceed = 1; } break;
                    case 12: if (player.Element != 4) { byExceed = 1; } break;
                    case 8:
                    case 9:
                    case 13: byExceed = 1; break;
                }
                // Any item with an AssignId is rejected for the player, whatever the gender check
                // gave.
                if (item.AssignId != 0) { byExceed = 1; }
                if (byExceed != 0) { UIHandle.AC_shortMsgForm.showMsg("不適用此裝備", 2.0f); return; }
                // Only items that IsEquipItemId accepts are sent; others end without a message.
                // The second level check uses GetNeedLv rather than item.NeedLV.
                if (DataMgrs.ItemData.IsEquipItemId(player.Thing[iThingIdx].ID))
                {
                    if (player.Lv < DataMgrs.ItemData.GetNeedLv(player.Thing[iThingIdx].ID))
                    {
                        UIHandle.AC_shortMsgForm.showMsg("等級不夠,無法裝備", 1.5f);
                        return;
                    }
                    WL.GameManager.HumManage.TempAttr.EMAtkEx = player.EMAtkEx;
                    WL.GameManager.HumManage.TempAttr.EMDefEx = player.EMDefEx;
                    WL.GameManager.HumManage.TempAttr.EAtkEx = player.EAtkEx;
                    WL.GameManager.HumManage.TempAttr.EDefEx = player.EDefEx;
                    WL.GameManager.HumManage.TempAttr.ESpdEx = player.ESpdEx;
                    WL.GameManager.HumManage.TempAttr.EMHpEx = player.EMHpEx;
                    WL.GameManager.HumManage.TempAttr.EMSpEx = player.EMSpEx;
                    if (CFightUI.Instance != null) { CFightUI.Instance.SendEquip(); }
                    // Subcommand 11 carries only the inventory slot.
                    WL.GameManager.FConnect.SedMessage(23, 11, CBaseConnect.ByteToChar((byte)iThingIdx));
                }
                break;
            case 1:
            case 2:
            case 3:
            case 4:
                byte iFollow = player.FindOrderFNpc(UIHandle.UI_ItemForm.currentPlayer);
                data = DataMgrs.NpcData.FindOne(player.Npc[iFollow].ID);
                // Level is checked only for items without an AssignId.
                if (item.AssignId == 0 && player.Npc[iFollow].Lv < item.NeedLV)
                {
                    UIHandle.AC_shortMsgForm.showMsg("等級不足, 無法裝備", 2.0f);
                    return;
                }
                byExceed = 0;
                if (item.AssignId == 0)
                {
                    // Follower rules differ from the player's: 0 and 8 pass, 9 and 10 need NpcKind
                    // 0, 11 and 13 need NpcKind 1, 12 needs Element 4, and everything else
                    // rejects.
                    switch (item.Gender)
                    {
                        case 0:
                        case 8: break;
                        case 9:
                        case 10: if (data.NpcKind != 0) { byExceed = 1; } break;
                        case 11:
                        case 13: if (data.NpcKind != 1) { byExceed = 1; } break;
                        case 12: if (player.Npc[iFollow].Element != 4) { byExceed = 1; } break;
                        default: byExceed = 1; break;
                    }
                    // A saddle clears a rejection when NpcKind is nonzero. The mercenary check
                    // comes after it and sets 2, which overrides both.
                    if (DataMgrs.ItemData.IsSaddle(player.Thing[iThingIdx].ID) != 0 && data.NpcKind != 0) { byExceed = 0; }
                    if (DataMgrs.NpcData.IsMercenary(player.Npc[iFollow].ID) != 0) { byExceed = 2; }
                }
                else if (item.AssignId != player.Npc[iFollow].ID)
                {
                    // An item assigned to another NPC ID is accepted only when SpecialAbility is
                    // 149 and NewNpcToOldNpc maps this follower to the assigned ID. A matching
                    // AssignId skips all gender checks.
                    if (item.SpecialAbility == 149)
                    {
                        if (item.AssignId != DataMgrs.NpcData.NewNpcToOldNpc((ushort)player.Npc[iFollow].ID))
                        { byExceed = 1; }
                    }
                    else { byExceed = 1; }
                }
                // Value 2 gets the mercenary message; any other nonzero value gets the generic
                // one.
                if (byExceed == 2) { UIHandle.AC_shortMsgForm.showMsg("無法變更傭兵裝備", 2.0f); return; }
                if (byExceed != 0) { UIHandle.AC_shortMsgForm.showMsg("不適用此裝備", 2.0f); return; }
                // For FitType 3, a follower for which either Elin check holds accepts only weapons
                // that the matching ItemData check approves.
                if (gGameRuleFunc.IsNpcElin((ushort)player.Npc[iFollow].ID) && item.FitType == 3 && !DataMgrs.ItemData.IsNpcElinWeapon(item.ID))
                { UIHandle.AC_shortMsgForm.showMsg("不適用此裝備", 2.0f); return; }
                if (gGameRuleFunc.IsNewNpcElin((ushort)player.Npc[iFollow].ID) && item.FitType == 3 && !DataMgrs.ItemData.IsNpcNewElinWeaPon(item.ID))
                { UIHandle.AC_shortMsgForm.showMsg("不適用此裝備", 2.0f); return; }
                if (player.Npc[iFollow].isStall) { UIHandle.AC_shortMsgForm.showMsg("販售中，不能更改裝備", 2.0f); return; }
                // Only FitType 1 to 6 items, for a focused character whose CanGrow is None, are
                // sent; anything else ends silently.
                if (byFitType >= 1 && byFitType <= 6 && UIHandle.UI_ItemForm.FocusHum.CanGrow == E_FollowNpcType.None)
                {
                    // Bit 64 of the restriction value blocks the item for followers.
                    if ((DataMgrs.ItemData.GetRestrict(player.Thing[iThingIdx].ID) & 64) == 64)
                    {
                        UIHandle.AC_shortMsgForm.showMsg("寵物不可裝備", 1.5f);
                        return;
                    }
                    WL.GameManager.HumManage.TempAttr.EMAtkEx = player.Npc[iFollow].EMAtkEx;
                    WL.GameManager.HumManage.TempAttr.EMDefEx = player.Npc[iFollow].EMDefEx;
                    WL.GameManager.HumManage.TempAttr.EAtkEx = player.Npc[iFollow].EAtkEx;
                    WL.GameManager.HumManage.TempAttr.EDefEx = player.Npc[iFollow].EDefEx;
                    WL.GameManager.HumManage.TempAttr.ESpdEx = player.Npc[iFollow].ESpdEx;
                    WL.GameManager.HumManage.TempAttr.EMHpEx = player.Npc[iFollow].EMHpEx;
                    WL.GameManager.HumManage.TempAttr.EMSpEx = player.Npc[iFollow].EMSpEx;
                    if (CFightUI.Instance != null) { CFightUI.Instance.SendEquip(); }
                    // Subcommand 17 carries the follower index and the inventory slot.
                    WL.GameManager.FConnect.SedMessage(23, 17, CBaseConnect.ByteToChar(iFollow) + CBaseConnect.ByteToChar((byte)iThingIdx));
                }
                break;
        }
    }
}
