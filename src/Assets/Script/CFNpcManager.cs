/*
 * Applies server packets about follower NPCs and mounts to the local player and to other players
 * in the scene, and refreshes the related UI. Each Rev handler reads fields one after another from
 * the packet string through the shared position iPos, so the order of its reads must match the
 * sender's layout exactly. The static helpers reset a local follower slot from the NPC table and
 * recompute its derived attributes; RevInitFNpc and RevAddFollowNpc call them after creating a
 * slot. GoalFIdx keeps the slot of the follower last added by RevAddFollowNpc. Most handlers catch
 * and log exceptions, but RevInitFNpc and RevRidePetToMe do not.
 */
using System;
using UnityEngine;
using Game.Data;
using Game.Connect;
using Game.Utility;
using Game.Type;
using Game.Type.Role;
using Game.Logic;

public class CFNpcManager : MonoBehaviour {
    /// <summary>
    /// Set from the new follower's Index in RevAddFollowNpc, for other players too, and set back to
    /// 0 by Reset.
    /// </summary>
    private byte m_byGoalFIdx;  //目前要处理的随从索引

    public CFNpcManager()
    {
    }

    public byte GoalFIdx
    {
        get { return this.m_byGoalFIdx; }
        set { this.m_byGoalFIdx = value; }
    }

    static private Cplayer MainPPL
    {
        // Resolved again on every access. Null while the game manager or its human manager is
        // missing, so the static helpers check it before indexing Npc.
        get
        {
            if (null == WL.GameManager || null == WL.GameManager.HumManage)
                return null;
            return WL.GameManager.HumManage.GetInGamePlayer();
        }
    }
    /// <summary>
    /// Returns a new COneNpcData instead of null when there is no player or the slot ID is not
    /// positive, so callers can read dat.ID and bail out without a null check.
    /// </summary>
    static private COneNpcData PlayerNpcGetData(int iIdx)
    {
        if (null == MainPPL)
            return new COneNpcData();
        int iNpcID = MainPPL.Npc[iIdx].ID;
        if (iNpcID <= 0)
            return new COneNpcData();
        return DataMgrs.NpcData.FindOne(iNpcID);
    }
    /// <summary>
    /// Fills only the element from the table and zeroes SkillPot. RevInitFNpc calls this right
    /// after creating the slot, and then reads SkillPot from the packet, so the zero only lasts
    /// until that read.
    /// </summary>
    static public void SetFNpcDBParam(int iIdx)
    {
        if (null == MainPPL)
            return;
        COneNpcData dat = PlayerNpcGetData(iIdx);
        if (dat.ID <= 0)
            return;
        MainPPL.Npc[iIdx].Element = dat.Element;
        MainPPL.Npc[iIdx].SkillPot = 0;
    }
    /// <summary>
    /// Returns the slot to level-1 defaults: base stats from the table, Die 0, Faith 60, and Exp
    /// from GetUpExp for level 1 at the slot's current Degree. So Degree must already be set when
    /// this runs.
    /// </summary>
    static public void SetFNpcParam(int iIdx)
    {
        if (null == MainPPL)
            return;
        COneNpcData dat = PlayerNpcGetData(iIdx);
        if (dat.ID <= 0)
            return;
        MainPPL.Npc[iIdx].Lv = 1;
        MainPPL.Npc[iIdx].Exp = gGameRuleFunc.GetUpExp(1, MainPPL.Npc[iIdx].Degree);
        MainPPL.Npc[iIdx].Int = dat.Int;
        MainPPL.Npc[iIdx].Stg = dat.Stg;
        MainPPL.Npc[iIdx].Con = dat.Con;
        MainPPL.Npc[iIdx].Agi = dat.Agi;
        MainPPL.Npc[iIdx].Wis = dat.Wis;
        MainPPL.Npc[iIdx].Die = 0;
        MainPPL.Npc[iIdx].Faith = 60;
        // Skill and equipment arrays are used from index 1, never 0. A skill slot gets
        // rdSkillInfo(1, 0) only if the table has a positive skill ID at that position.
        for (int i = 1; i <= 3; i++) {
                if (dat.Skill[i] > 0)
                    MainPPL.Npc[iIdx].Skills[i] = new rdSkillInfo(1, 0);
                else
                    MainPPL.Npc[iIdx].Skills[i] = new rdSkillInfo(0, 0);
            }
        // Only the equipment IDs are cleared; damage, element and the other equipment fields keep
        // their old values.
        for (int i = 1; i <= 6; i++)
            MainPPL.Npc[iIdx].Equips[i].ID = 0;
    }
    static public void SetFNpcCalParam(int iIdx)
    {
        // Writes each of the five combat attributes back through SetAttr with its current value
        // and extra parameter 0, then recomputes max HP and SP. Callers run it after stats and
        // equipment are set, so the derived values reflect them.
        if (null == MainPPL)
            return;
        MainPPL.Npc[iIdx].SetAttr(E_AttrKind.Atk, MainPPL.Npc[iIdx].GetAttr(E_AttrKind.Atk), 0);
        MainPPL.Npc[iIdx].SetAttr(E_AttrKind.Def, MainPPL.Npc[iIdx].GetAttr(E_AttrKind.Def), 0);
        MainPPL.Npc[iIdx].SetAttr(E_AttrKind.MAtk, MainPPL.Npc[iIdx].GetAttr(E_AttrKind.MAtk), 0);
        MainPPL.Npc[iIdx].SetAttr(E_AttrKind.MDef, MainPPL.Npc[iIdx].GetAttr(E_AttrKind.MDef), 0);
        MainPPL.Npc[iIdx].SetAttr(E_AttrKind.Spd, MainPPL.Npc[iIdx].GetAttr(E_AttrKind.Spd), 0);
        MainPPL.Npc[iIdx].CalcMaxHpSp();
    }
    public void Reset()
    {
        // Only the goal index is reset; the follower slots themselves are not touched.
        this.GoalFIdx = 0;
    }

    //依據NpcID取得Npc
    static public CFollowNpc GetPlayerFNpc(int iNpcID)
    {
        if (null == MainPPL)
            return null;
        // Linear scan that skips empty slots and returns the first match. The ID is cast to
        // ushort, so it wraps: 65537 would match a follower with ID 1.
        for (int i = 0; i < MainPPL.Npc.Length; i++) {
            if (null == MainPPL.Npc[i])
                continue;
            if (MainPPL.Npc[i].ID == (ushort)iNpcID)
                return MainPPL.Npc[i];
        }
        return null;
    }

    //設定Npc屬性
    public void RevSetFNpcAttr(string strPacket, ref int iPos)
    {
        // All six fields are read before any early return, so iPos always moves past the whole
        // record, even when the record is ignored. Only type 4 is applied here.
        try {
            byte byType = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            ushort wFIdx = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
            byte byKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            byte byOperator = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            int iParam = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            int iExpandParam = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            if (byType != 4)
                return;
            if (null == MainPPL)
                return;
            // The slot index is sent as a word but truncated to a byte for the lookup.
            CFollowNpc Member = MainPPL.GetFollowNpc((byte)wFIdx);
            if (!Member)
                return;
            // Operator 2 negates the parameter and any other operator keeps its sign. For example,
            // operator 2 with param 15 passes -15 to SetAttr together with the extra parameter.
            int iAlterValue = byOperator == 2 ? -iParam : iParam;
            E_AttrKind ekind = (E_AttrKind)byKind;
            Member.SetAttr(ekind, iAlterValue, iExpandParam);
            UIHandle.UI_ItemForm.RenewPlayerInfo();
        }
        catch (Exception ex) {
            WL.DebugLog.AddErrLog(this, ex);
        }
    }
    //加入隨從佇伍
    public void RevAddFollowNpc(string strPacket, ref int iPos)
    {
        try {
            // Reads the owner ID and NPC ID, then lets the owner create the follower. A null
            // result from AddFollowNpc ends the handler without reading further fields.
            if (null == WL.GameManager.HumManage)
                return;
            int iPlayerID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            int iNpcID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            CBasePlayer Player = WL.GameManager.HumManage.FindPlayer(iPlayerID);
            if (null == Player)
                return;
            CFollowNpc npc = Player.AddFollowNpc(iNpcID);
            if (null == npc)
                return;
            this.GoalFIdx = npc.Index;
            // Goes on only for slot 1 or for the local player. Other players' followers in other
            // slots stop here, with the rest of the packet left unread.
            if (this.GoalFIdx != 1 && Player != WL.InGamePlayer)
                return;
            npc.CanGrow = (E_FollowNpcType)CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            // The detailed stats follow only for the local player; for another player's slot 1
            // only CanGrow is read. The order is Stg, Con, Int, Wis, Agi, which differs from the
            // order RevInitFNpc reads, so each handler must keep its own layout.
            if (iPlayerID == MainPPL.ID) {
                npc.Stg = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
                npc.Con = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
                npc.Int = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
                npc.Wis = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
                npc.Agi = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
                npc.Lv = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
                npc.Exp = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
                for (int i = 1; i <= 3; i++) {
                    byte byKey = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
                    int iParam = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
                    npc.Skills[i] = new rdSkillInfo(byKey, iParam);
                }
                npc.Faith = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
                // The equipment ID is read in the middle of the record but applied only after
                // SportExp, Degree and PotentialEnergy are read. Zero means nothing is fitted.
                ushort iEnforceEqualId = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
                npc.SportExp = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
                npc.Degree = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
                npc.PotentialEnergy = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
                if (iEnforceEqualId > 0)
                    //穿戴天俱等裝
                    npc.FitEquip_FNpc(iEnforceEqualId, 0, 0, 0, 0, 0, 0, 0, 0, true);
                // This recomputes attributes after the equipment is fitted. HP and SP are then
                // filled to the new maxima, which depends on CalcMaxHpSp having run first.
                SetFNpcCalParam(this.GoalFIdx);
                npc.HP = npc.MaxHp;
                npc.SP = npc.MaxSp;
                //顯示加入佇伍訊息
                UIHandle.AC_shortMsgForm.showMsg(npc.Name + "加入你的隊伍", 1f);
            }
        }
        catch (Exception ex) {
            WL.DebugLog.AddErrLog(this, ex);
        }
    }

    //刪除隨從
    public void RevDelFollowNpc(string strPacket, ref int iPos)
    {
        try {
            if (null == WL.GameManager.HumManage)
                return;
            int iPlayerID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            byte byFIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            CBasePlayer Player = WL.GameManager.HumManage.FindPlayer(iPlayerID);
            if (null == Player)
                return;
            // Compares players by ID with the local player; the later early return compares by
            // reference instead.
            bool bIsMainPPL = Player.ID == MainPPL.ID;
            string strNpcName = string.Empty;
            byte byGrowType = 0;
            int npcId = 0;
            // Name, ID and grow key are taken before the deletion, so the message below can still
            // name the follower and choose its wording.
            if (Player.Npc[byFIdx] != null) {
                strNpcName = Player.Npc[byFIdx].Name;
                npcId = Player.Npc[byFIdx].ID;
                byGrowType = DataMgrs.NpcData.GetGrowKey(npcId);
            }
            // The item form's current selection is moved to 0 before the slot is deleted.
            if (bIsMainPPL && UIHandle.UI_ItemForm != null)
                UIHandle.UI_ItemForm.SetCurrentHum(0);
            Player.DelFollowNpcFIdx(byFIdx);
            // For another player, only a slot-1 deletion goes further, and the following block
            // still does nothing unless the player is the local one.
            if (Player != MainPPL && byFIdx != 1)
                return;
            if (bIsMainPPL) {
                if (UIHandle.UI_GroupForm != null)
                    UIHandle.UI_GroupForm.RefreshNpcAbout();
                if (!string.IsNullOrEmpty(strNpcName) && WL.IsFighting) {
                    // The message is shown only in battle and only when the slot had a name. Grow
                    // key 0 shows the betrayal text and any other key shows the leaving text.
                    if (byGrowType == 0)
                        UIHandle.AC_shortMsgForm.showMsg(strNpcName + "已經背叛逃走了", 2f);
                    else
                        UIHandle.AC_shortMsgForm.showMsg(strNpcName + "離開你了", 2f);
                    }
                }
        }
        catch (Exception ex) {
            WL.DebugLog.AddErrLog(this, ex);
        }
    }
    //接收發出出戰隨從
    public void RevLoginInitGoFightFNpc(string strPacket, ref int iPos)
    {
        try {
            // Handles records in a loop until the packet is used up. Each record describes one
            // player's fighting follower, and it always goes into slot 1.
            int iMaxLen = strPacket.Length;
            int iPlayerID = 0;
            byte byFNIndex = 1;
            while (iPos < iMaxLen) {
                iPlayerID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
                CBasePlayer Player = WL.GameManager.HumManage.FindPlayer(iPlayerID);
                byFNIndex = 1;
                int iNpcID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
                byte byMount = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
                byte byCanGrow = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
                byte byNameLen = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
                byte[] byNameArray = CBaseConnect.PacketReadOne<byte[]>(strPacket, ref iPos, byNameLen);
                ushort wEquipID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
                // Every field, including the name bytes, is read before an unknown player is
                // skipped, so the records that follow stay aligned.
                if (Player == null) {
                    continue;
                }
                // Slot 1 is rebuilt only when it is empty or holds a different NPC ID, so a
                // follower that matches keeps the state it already has.
                if (Player.Npc[byFNIndex] == null || Player.Npc[byFNIndex].ID != iNpcID) {
                    if (Player.Npc[byFNIndex] != null)
                        Player.DelFollowNpcFIdx(byFNIndex);
                    Player.AddFollowNpcFIdx(byFNIndex, (ushort)iNpcID);
                }
                if (byMount == 1)
                    Player.MountHorse(iNpcID, byFNIndex, true);
                Player.Npc[byFNIndex].CanGrow = (E_FollowNpcType)byCanGrow;
                // The name is replaced only when the record carries one; otherwise the slot keeps
                // the name it has.
                if (byNameLen > 0 && byNameArray != null) {
                    Player.Npc[byFNIndex].Name = GTransWordsFunc.GetString(byNameArray);
                }
                // The fighting NPC is set before the equipment is fitted, and the equipment ID is
                // applied even when it is zero.
                Player.SetGoFightNpc(iNpcID);
                Player.Npc[byFNIndex].FitEquip_FNpc(wEquipID, 0, 0, 0, 0, 0, 0, 0, 0, true);
            }
        }
        catch (Exception ex) {
            WL.DebugLog.AddErrLog(this, ex);
        }
    }
    //設定出戰Npc
    public void RevSetGoFightFNpc(string strPacket, ref int iPos)
    {
        try {
            int iNpcID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            if (null == MainPPL)
                return;
            // After switching the local player's fighting follower, the two auto-unfit and
            // detection flags are cleared and the auto-play eat check is refreshed.
            MainPPL.SetGoFightNpc(iNpcID);
            MainPPL.isSendAutoUnFit = false;
            MainPPL.isDetectedOver = false;
            if (null != Flags.AutoPlay)
                Flags.AutoPlay.RefreshEatCheckValue();
        }
        catch (Exception ex) {
            WL.DebugLog.AddErrLog(this, ex);
        }
    }
    //取消出戰Npc
    public void RevCancelGoFightNpc(string strPacket, ref int iPos)
    {
        try {
            // The fighting NPC is cleared for any player. Only other players also lose slot 1; the
            // local player keeps the follower in its slot.
            int iPlayerID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            CBasePlayer Player = WL.GameManager.HumManage.FindPlayer(iPlayerID);
            if (Player == null)
                return;
            Player.SetGoFightNpc(0);
            if (Player != MainPPL)
                Player.DelFollowNpcFIdx(1);
        }
        catch (Exception ex) {
            WL.DebugLog.AddErrLog(this, ex);
        }
    }
    //跳场景前封包
    public void RevIntoSceneFNpc(string strPacket, ref int iPos)
    {
        try {
            // Every record is for the same player, who is resolved once from the leading ID. The
            // loop then reads slot, ID, mount, grow type and an optional name.
            int iPlayerID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            CBasePlayer Player = WL.GameManager.HumManage.FindPlayer(iPlayerID);
            if (Player == null)
                return;
            int iMaxLen = strPacket.Length;
            // Declared outside the loop but assigned and applied only when byNameLen is positive,
            // so a record without a name never picks up the previous record's name.
            string strNpcName = string.Empty;
            int iCount = 0;
            while (iPos < iMaxLen) {
                byte byFIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
                int iNpcID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
                byte byMount = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
                byte byCanGrow = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
                byte byNameLen = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
                if (byNameLen > 0) {
                    byte[] byNameArray = CBaseConnect.PacketReadOne<byte[]>(strPacket, ref iPos, byNameLen);
                    strNpcName = GTransWordsFunc.GetString(byNameArray);
                }
                Player.AddFollowNpcFIdx(byFIdx, (ushort)iNpcID);
                Player.Npc[byFIdx].CanGrow = (E_FollowNpcType)byCanGrow;
                if (byNameLen > 0) {
                    Player.Npc[byFIdx].Name = strNpcName;
                }
                if (byMount == 1)
                    Player.MountHorse(iNpcID, byFIdx, true);
                // The pre-increment stops the loop after the fifth record. After record 5 iCount
                // is 5, which is greater than 4, so at most five records are applied even if bytes
                // remain.
                if (++iCount > 4)
                    break;
            }
        }
        catch (Exception ex) {
            WL.DebugLog.AddErrLog(this, ex);
        }
    }
    //初始化隨從
    public void RevInitFNpc(string strPacket, ref int iPos)
    {
        // Rebuilds every local follower slot from the packet. It uses the non-generic reader with
        // E_PacketReadType and casts, and has no try/catch, so an error propagates to the caller.
        if (null == MainPPL)
            return;
        while (iPos < strPacket.Length) {
            byte byFIndex = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
            ushort wID = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
            CFollowNpc npc = MainPPL.AddFollowNpcFIdx(byFIndex, wID);
            // Must follow AddFollowNpcFIdx, because SetFNpcDBParam looks up the table row through
            // the slot's ID. Values read from the packet afterwards overwrite what it set.
            SetFNpcDBParam(byFIndex);
            npc.Exp = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);
            npc.Lv = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
            npc.HP = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);
            npc.SP = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
            npc.Int = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
            npc.Stg = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
            npc.Con = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
            npc.Agi = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
            npc.Wis = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
            npc.Die = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
            npc.Faith = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
            npc.CanGrow = (E_FollowNpcType)(byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
            npc.SkillPot = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
            // A one-byte length comes before the name bytes.
            byte byNumLen = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
            npc.Name = GTransWordsFunc.GetString((byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray, ref iPos, byNumLen));
            for (int i = 1; i <= 3; i++) {
                byte byKey = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
                int iParam = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);
                npc.Skills[i] = new rdSkillInfo(byKey, iParam);
            }
            // Six equipment records, each read in the fixed order ID, Damage, Element,
            // ElementValue, MagicSparId, AvailTime, BeatLv, Differ, Modeling.
            for (int i = 1; i <= 6; i++) {
                npc.Equips[i].ID = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
                npc.Equips[i].Damage = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
                npc.Equips[i].Element = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
                npc.Equips[i].ElementValue = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
                npc.Equips[i].MagicSparId = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
                npc.Equips[i].AvailTime = (float)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eFloat, ref iPos);
                npc.Equips[i].BeatLv = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
                npc.Equips[i].Differ = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
                npc.Equips[i].Modeling = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
            }
            npc.SublimeCount = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
            npc.SportExp = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
            npc.Degree = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
            npc.PotentialEnergy = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
            // Attributes are recomputed only after stats and equipment are in place.
            SetFNpcCalParam(byFIndex);
        }
        // When every record is applied, the followers are hidden, the group form is refreshed, and
        // the tutorial guide is told that follower data has arrived.
        MainPPL.SetFNpcUnVisible();
        if (UIHandle.UI_GroupForm != null)
            UIHandle.UI_GroupForm.RefreshNpcAbout();
        //新人教学：接收了FNpc信息
        if (WL.GameManager && WL.GameManager.MissionGuide)
            WL.GameManager.MissionGuide.OnCompleteRecvOne(E_PlayerInfoGot.FollowNpc);
    }
    //改名字
    public void RevChangeName(string strPacket, ref int iPos)
    {
        try {
            int iPlayerID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            CBasePlayer Player = WL.GameManager.HumManage.FindPlayer(iPlayerID);
            if (Player == null)
                return;
            byte byFIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            if (Player.Npc[byFIdx] == null)
                return;
            // The name has no length prefix; it takes every character left in the packet. An empty
            // remainder leaves the old name unchanged.
            int iNameLen = strPacket.Length - iPos;
            byte[] byNameArray = CBaseConnect.PacketReadOne<byte[]>(strPacket, ref iPos, iNameLen);
            if (byNameArray.Length > 0) {
                string strNpcName = GTransWordsFunc.GetString(byNameArray);
                Player.Npc[byFIdx].Name = strNpcName;
            }
        }
        catch (Exception ex) {
            WL.DebugLog.AddErrLog(this, ex);
        }
    }
    //骑宠
    public void RevRidePet(string strPacket, ref int iPos)
    {
        try {
            // The type byte goes into MountHorse's second argument. The group form is refreshed
            // only when the rider is the local player.
            byte byType = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            int iOwnerID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            int iNpcID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            CBasePlayer Player = WL.GameManager.HumManage.FindPlayer(iOwnerID);
            if (Player == null)
                return;
            Player.MountHorse(iNpcID, byType, true);
            if (Player == WL.InGamePlayer && UIHandle.UI_GroupForm != null)
                UIHandle.UI_GroupForm.RefreshNpcAbout();
        }
        catch (Exception ex) {
            WL.DebugLog.AddErrLog(this, ex);
        }
    }
    //解除骑宠
    public void RevNotRidePet(string strPacket, ref int iPos)
    {
        try {
            // Dismounts any known player; no UI is refreshed here.
            int iOwnerID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
            CBasePlayer Player = WL.GameManager.HumManage.FindPlayer(iOwnerID);
            if (Player == null)
                return;
            Player.DisMountHorse(true);
        }
        catch (Exception ex) {
            WL.DebugLog.AddErrLog(this, ex);
        }
    }
    //改变随从NpcID
    public void RevChangeNpcId(string strPacket, ref int iPos)
    {
        try {
        }
        catch (Exception ex) {
            WL.DebugLog.AddErrLog(this, ex);
        }
    }

    //骑宠到我身边
    public void RevRidePetToMe(string strPacket, ref int iPos)
    {
        // The divisor 7 is 1 + 4 + 2, the sizes of the byte, int and word each record reads. For
        // example, a packet of length 15 gives (15 - 1) / 7 = 2 records.
        int iPacketLen = (strPacket.Length - 1) / 7;
        for (int i = 0; i <= iPacketLen - 1; i++) {
            byte byType = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
            int iOwnerID = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);
            int iNpcID = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
            // All three fields are read before an out-of-range type is skipped, so iPos stays
            // aligned. Only types 1 to 4 are applied.
            if (byType <= 0 || byType > 4)
                continue;
            CBasePlayer Player = null;
            // The local player is taken directly from WL.InGamePlayer; other owners are looked up
            // by ID and skipped if they are not found.
            if (iOwnerID == WL.InGamePlayer.ID) {
                Player = WL.InGamePlayer;
            } else {
                Player = WL.GameManager.HumManage.FindPlayer(iOwnerID);
            }
            if (Player == null)
                continue;
            Player.MountHorse(iNpcID, byType, true);
        }
    }
}
