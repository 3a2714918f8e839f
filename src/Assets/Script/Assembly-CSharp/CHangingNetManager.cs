/*
 * Client-side handler for the auto-training ("hanging net") feature, driven by server packets that
 * RevPacketFromGS dispatches on their first byte. Start and status packets record each player in
 * mUseHangingNetPIDList2 with their attack values. Update then reapplies the training pose to
 * those players about once a second. Release packets drop the record, restore normal poses and
 * head labels, and may turn the local player's PK switch back on. That PK state is saved in
 * PlayerPrefs when training starts so it can be restored on release. Outgoing requests use message
 * 105 with subcommands 2, 3, 9 and 10.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CHangingNetManager : CBaseManage {
    /// <summary>
    /// Per-player PlayerPrefs key format; for player ID 1234 it yields "Hanging_1234_PKStatuc".
    /// </summary>
    private const string C_HangingPKStatus = "Hanging_{0:D}_PKStatuc";

    public const byte C_GetInfoKind1 = 1;

    public const byte C_GetInfoKind2 = 2;

    /// <summary>
    /// The seven error kinds match the literal cases 1 to 7 in RevErrorMsg.
    /// </summary>
    public const byte C_ErrorMsgKind_War = 1;

    public const byte C_ErrorMsgKind_Team = 2;

    public const byte C_ErrorMsgKind_Sport = 3;

    public const byte C_ErrorMsgKind_UseTraffic = 4;

    public const byte C_ErrorMsgKind_RidePet = 5;

    public const byte C_ErrorMsgKind_StandBlock = 6;

    public const byte C_ErrorMsgKind_OverMaxDistance = 7;

    /// <summary>
    /// Time of the last pose refresh; only its Second field is compared, which throttles
    /// ModifyPlayerHangPose.
    /// </summary>
    private DateTime m_CheckTime = DateTime.Now;

    /// <summary>
    /// Set by RevGetInfo and reset to 1 on logout; when it is 2, RevAddExpMsg stops adding to the
    /// running totals.
    /// </summary>
    public byte mbyFormKind { get; set; } = 1;

    public byte mbyMaxDiffLV { get; set; } = 20;

    public int miDecDoolNum { get; set; }

    public ushort mwMins { get; set; }

    public ushort mwMins2 { get; set; }

    public int miExp { get; set; }

    public int miNpcExp { get; set; }

    /// <summary>
    /// One-shot request to show the training form; OpenForm consumes it once the scene has finished
    /// loading.
    /// </summary>
    public bool mbOpenForm { get; set; }

    public byte mbyTargetNpcLV { get; set; }

    public bool mbPlayerCanAddHangNetExp { get; set; }

    public bool mbNpcCanAddHangNetExp { get; set; }

    /// <summary>
    /// Players currently training, keyed by player ID. StartHangingNetPose adds entries, RevStatus
    /// and RevReleaseHangingNet remove them, and logout clears them.
    /// </summary>
    private Dictionary<int, rHangingNetPlayerInfo> mUseHangingNetPIDList2 { get; } = new Dictionary<int, rHangingNetPlayerInfo>();

    /// <summary>
    /// Runs every frame, so a pending form opens as soon as loading completes, while pose work is
    /// throttled inside ModifyPlayerHangPose.
    /// </summary>
    private void Update() {
        OpenForm();
        ModifyPlayerHangPose();
    }

    /// <summary>
    /// The first byte picks the subcommand and advances iPos, so each handler reads its own fields
    /// from there; 8 and unknown values are ignored.
    /// </summary>
    public void RevPacketFromGS(string strPacket) {
        int iPos = 0;
        byte b = Game.Connect.CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        switch (b) {
        case 1:
            RevGetInfo(strPacket, ref iPos);
            break;
        case 2:
            RevStartHangingNet(strPacket, ref iPos);
            break;
        case 3:
            RevReleaseHangingNet(strPacket, ref iPos);
            break;
        case 4:
            RevEventOpenFormMsg(strPacket, ref iPos);
            break;
        case 5:
            RevStatus(strPacket, ref iPos);
            break;
        case 6:
            RevErrorMsg(strPacket, ref iPos);
            break;
        case 7:
            RevAddExpMsg(strPacket, ref iPos);
            break;
        case 9:
            RevUseTransfer(strPacket, ref iPos);
            break;
        }
    }

    /// <summary>
    /// Skips work until the clock's second changes, so poses that other systems reset get forced
    /// back at most about once a second.
    /// </summary>
    private void ModifyPlayerHangPose() {
        if (m_CheckTime.Second == DateTime.Now.Second) {
            return;
        }
        m_CheckTime = DateTime.Now;
        if (mUseHangingNetPIDList2.Count == 0) {
            return;
        }
        if (!WL.GameManager.InGame) {
            return;
        }
        // Tracked players not currently found by HumManage are skipped and kept, so they get the
        // pose once they appear.
        foreach (rHangingNetPlayerInfo value in mUseHangingNetPIDList2.Values) {
            Game.Type.Role.CBasePlayer cplayer = WL.GameManager.HumManage.FindPlayer(value.iPID);
            if (cplayer != null) {
                ChangeToHangPose(cplayer, value.Atk, value.MAtk, bOnlySetFNpcPose: false);
            }
        }
    }

    /// <summary>
    /// Runs every frame and right after RevGetInfo. If info arrives mid-load, the flag stays set
    /// until SceneStatus is GameScene and loading is Complete.
    /// </summary>
    public void OpenForm() {
        if (WL.GameManager == null) {
            return;
        }
        if (WL.GameManager.CurrGameStatus.SceneStatus == Game.Type.E_GameScene.GameScene && WL.GameManager.CurrGameStatus.LoadingStatus == Game.Type.E_LoadingStatus.Complete && mbOpenForm) {
            mbOpenForm = false;
            if (Game.Logic.UIHandle.OutLineExerciseForm != null) {
                Game.Logic.UIHandle.OutLineExerciseForm.Appear();
            }
        }
    }

    public void ClearUseHangingNetPIDList() {
        if (mUseHangingNetPIDList2 != null) {
            mUseHangingNetPIDList2.Clear();
        }
    }

    /// <summary>
    /// Passes zero attack values, so a newly tracked player gets the Short pose; an already tracked
    /// player keeps its stored values.
    /// </summary>
    public void CheckAndStartHangingNetPose(Game.Type.Role.CBasePlayer cShowPosePlayer, bool bOnlySetFNpcPose = true) {
        if (cShowPosePlayer == null) {
            return;
        }
        if (!cShowPosePlayer.mbUseHangingNet) {
            return;
        }
        StartHangingNetPose(cShowPosePlayer.ID, 0, 0, bOnlySetFNpcPose);
    }

    /// <summary>
    /// Chooses Magic when magic attack is strictly greater, else Short. For example, Atk 120 and
    /// MAtk 150 gives Magic, and equal values give Short.
    /// </summary>
    private void ChangeToHangPose(Game.Type.Role.CBasePlayer cplayer, ushort wAtk, ushort wMAtk, bool bOnlySetFNpcPose) {
        if (cplayer == null) {
            return;
        }
        Game.Type.E_Pose nowForcePose = Game.Type.E_Pose.Short;
        if (!bOnlySetFNpcPose && cplayer.Role != null) {
            nowForcePose = Game.Type.E_Pose.Short;
            if (wMAtk > wAtk) {
                nowForcePose = Game.Type.E_Pose.Magic;
            }
            // The forced pose is not applied while riding, but the head label is still added.
            if (cplayer.Role.CurrPose != nowForcePose && !cplayer.isRiding) {
                cplayer.Role.NowForcePose = nowForcePose;
                cplayer.Role.SetPose(nowForcePose);
            }
            cplayer.Role.AddOneTextOnHead("Lab_HangingNet", cplayer.Role.gameObject);
            cplayer.Role.ModifyLabelPosOnHead();
        }
        // The fight NPC's pose comes from its own Atk/MAtk, not the packet values; its label is
        // added only when the pose actually changes.
        if (cplayer.GoFightNpc != null && cplayer.GoFightNpc.CurrentShowObj != null) {
            nowForcePose = Game.Type.E_Pose.Short;
            if (cplayer.GoFightNpc.MAtk > cplayer.GoFightNpc.Atk) {
                nowForcePose = Game.Type.E_Pose.Magic;
            }
            if (cplayer.GoFightNpc.CurrentShowObj.CurrPose != nowForcePose) {
                cplayer.GoFightNpc.CurrentShowObj.NowForcePose = nowForcePose;
                cplayer.GoFightNpc.CurrentShowObj.SetPose(nowForcePose);
                cplayer.GoFightNpc.CurrentShowObj.AddOneTextOnHead("Lab_HangingNet", cplayer.GoFightNpc.CurrentShowObj.gameObject);
                cplayer.GoFightNpc.CurrentShowObj.ModifyLabelPosOnHead();
            }
        }
        else if (cplayer.FHorse != null && cplayer.FHorse.CurrentShowObj != null) {
            DelOneTextOnHead(cplayer.FHorse.CurrentShowObj);
            if (cplayer.FHorse.CurrentShowObj.Direction != cplayer.Direction) {
                cplayer.FHorse.CurrentShowObj.Direction = cplayer.Direction;
            }
        }
    }

    /// <summary>
    /// Restores every field to its declared initial value.
    /// </summary>
    public override void ResetOnLogout() {
        ClearUseHangingNetPIDList();
        mbyFormKind = 1;
        mbyMaxDiffLV = 20;
        miDecDoolNum = 0;
        mwMins = 0;
        mwMins2 = 0;
        miExp = 0;
        miNpcExp = 0;
        mbOpenForm = false;
        mbyTargetNpcLV = 0;
        mbPlayerCanAddHangNetExp = false;
        mbNpcCanAddHangNetExp = false;
    }

    /// <summary>
    /// The reads must follow the server's field order exactly, since each PacketReadOne advances
    /// iPos by the size of its type.
    /// </summary>
    private void RevGetInfo(string strPacket, ref int iPos) {
        mbyFormKind = Game.Connect.CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        mbyMaxDiffLV = Game.Connect.CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        mwMins = Game.Connect.CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
        mbPlayerCanAddHangNetExp = Game.Connect.CBaseConnect.PacketReadOne<bool>(strPacket, ref iPos);
        miExp = Game.Connect.CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        mbNpcCanAddHangNetExp = Game.Connect.CBaseConnect.PacketReadOne<bool>(strPacket, ref iPos);
        miNpcExp = Game.Connect.CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        miDecDoolNum = Game.Connect.CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        mwMins2 = Game.Connect.CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
        // The flag is set before OpenForm is called, so the form appears now if the scene is
        // ready, or later from Update.
        mbOpenForm = true;
        WL.GameManager.EventManage.IsCanAskServerEvent = true;
        OpenForm();
    }

    /// <summary>
    /// Starts tracking first, and posts the start message only when the packet concerns the local
    /// player.
    /// </summary>
    private void RevStartHangingNet(string strPacket, ref int iPos) {
        int iPID = Game.Connect.CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        ushort wAtk = Game.Connect.CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
        ushort wMAtk = Game.Connect.CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
        StartHangingNetPose(iPID, wAtk, wMAtk);
        if (WL.InGamePlayer != null && WL.InGamePlayer.ID == iPID) {
            WL.GameManager.FlyMsgManager.AddMsg("自動練功開始");
        }
    }

    private void RevStatus(string strPacket, ref int iPos) {
        int iPID = Game.Connect.CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        ushort wAtk = Game.Connect.CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
        ushort wMAtk = Game.Connect.CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
        // True starts tracking. False removes the entry before the release lookup, so the entry is
        // dropped even if the player can't be found.
        bool flag = Game.Connect.CBaseConnect.PacketReadOne<bool>(strPacket, ref iPos);
        if (flag) {
            StartHangingNetPose(iPID, wAtk, wMAtk);
        }
        else {
            mUseHangingNetPIDList2.Remove(iPID);
            ReleaseHangingNetPose(iPID);
        }
    }

    private void RevErrorMsg(string strPacket, ref int iPos) {
        byte b = Game.Connect.CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        switch (b) {
        case 1:
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("戰鬥中，不可自動練功", 1f);
            break;
        case 2:
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("組隊中，不可自動練功", 1f);
            break;
        case 3:
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("小遊戲中，不可自動練功", 1f);
            break;
        case 4:
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("交通工具使用中，不可自動練功", 1f);
            break;
        case 5:
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("騎乘寵物中，不可自動練功", 1f);
            break;
        case 6:
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("目前位置，不可自動練功", 1f);
            break;
        case 7:
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("距離木人樁太遠，不能使用", 1f);
            break;
        }
        // Re-enabled for every error kind, including unknown ones, so server requests are not left
        // blocked.
        WL.GameManager.EventManage.IsCanAskServerEvent = true;
    }

    private void RevEventOpenFormMsg(string strPacket, ref int iPos) {
        Cplayer inGamePlayer = WL.InGamePlayer;
        if (inGamePlayer == null) {
            return;
        }
        if (inGamePlayer.Role == null) {
            return;
        }
        // Movement stops before the NPC level is read and the confirmation shown; confirming calls
        // DoStartHangingNet and cancelling does nothing.
        inGamePlayer.Role.StopMove();
        mbyTargetNpcLV = Game.Connect.CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        Game.Logic.UIHandle.WarningMsgForm.showMsg(DoStartHangingNet, null,
            string.Format("將使用[FF0000]LV{0:D}木人樁[FFFFFF]進行自動練功\n期間將無法進行其他操作\n離線後需有[F9F900]木人玩偶[FFFFFF]才可繼續累積經驗值\n(最高累積8小時)", mbyTargetNpcLV));
    }

    private void DoStartHangingNet() {
        Cplayer inGamePlayer = WL.InGamePlayer;
        if (inGamePlayer == null) {
            return;
        }
        // When switch 1 has status 1, that status is saved before it is switched, so
        // ReleaseHangingNetPose can switch it back later. The visible system form is used when
        // open so its UI stays in sync.
        if (Game.Logic.Flags.Systems != null && Game.Logic.Flags.Systems.GetSwitchFlagStatus(1) == 1) {
            SaveSystemPKStatus(1, inGamePlayer.ID);
            if (Game.Logic.UIHandle.UI_SystemForm != null && Game.Logic.UIHandle.UI_SystemForm.GetVisible()) {
                Game.Logic.UIHandle.UI_SystemForm.ClosePKSwitch();
            }
            else {
                Game.Logic.Flags.Systems.SwitchPKFlag();
            }
        }
        // Sends start subcommand 2 with no payload; the actual start arrives later as a server
        // packet.
        WL.GameManager.FConnect.SedMessage(105, 2, string.Empty);
        WL.GameManager.EventManage.IsCanAskServerEvent = true;
    }

    private void RevReleaseHangingNet(string strPacket, ref int iPos) {
        int iPID = Game.Connect.CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        Game.Type.Role.CBasePlayer cplayer = WL.GameManager.HumManage.FindPlayer(iPID);
        // If the player isn't found, this returns before the tracked entry is removed.
        if (cplayer == null) {
            return;
        }
        if (WL.InGamePlayer != null && WL.InGamePlayer.ID == iPID) {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("解除自動練功", 1f);
            if (Game.Logic.UIHandle.OutLineExerciseForm != null) {
                Game.Logic.UIHandle.OutLineExerciseForm.DoDisappear();
            }
        }
        mUseHangingNetPIDList2.Remove(iPID);
        ReleaseHangingNetPose(iPID);
        if (WL.InGamePlayer != null && WL.InGamePlayer.ID == iPID) {
            WL.GameManager.EventManage.IsCanAskServerEvent = true;
        }
    }

    private void RevAddExpMsg(string strPacket, ref int iPos) {
        int iExp = Game.Connect.CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        int iNpcExp = Game.Connect.CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        Cplayer inGamePlayer = WL.InGamePlayer;
        if (inGamePlayer == null) {
            return;
        }
        // With form kind 2 the packet is read but the totals and messages are skipped.
        if (mbyFormKind == 2) {
            return;
        }
        // Each message adds one to mwMins and adds both gains to the totals shown by the form when
        // it is active.
        mwMins++;
        miExp += iExp;
        miNpcExp += iNpcExp;
        if (Game.Logic.UIHandle.OutLineExerciseForm != null && Game.Logic.UIHandle.OutLineExerciseForm.gameObject.activeSelf) {
            Game.Logic.UIHandle.OutLineExerciseForm.SetShowInfo();
        }
        if (iExp > 0) {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg(string.Format("{0:S}獲得{1:D} EXP", inGamePlayer.Name, iExp), 1f);
        }
        if (inGamePlayer.GoFightNpc != null && iNpcExp > 0) {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg(string.Format("{0:S}獲得{1:D} EXP", inGamePlayer.GoFightNpc.Name, iNpcExp), 1f);
        }
    }

    private void RevUseTransfer(string strPacket, ref int iPos) {
        byte b = Game.Connect.CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        // Zero means no destination; any other value is used as a TransferPointData key whose map
        // name and level fill the confirmation.
        if (b == 0) {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("您尚未造訪任何木人樁所在場景，無法進行傳送", 1f);
        }
        else {
            rOneTransferPointData data = Game.Data.DataMgrs.TransferPointData.GetData(b);
            Game.Logic.UIHandle.WarningMsgForm.showMsg(DoTransfer, DoNoTransfer,
                string.Format(string.Format("[F9F900]將傳送到[FF0000]{0:G}LV{1:D}木人樁[F9F900]旁並進行自動練功\n是否確定？[FFFFFF]", data.MapName, data.TargetObjLv), new object[0]));
        }
    }

    /// <summary>
    /// Repeats the same training, combat and traffic-tool checks as C_GSSendUseWoodManItem before
    /// sending subcommand 9, then closes the item form.
    /// </summary>
    private void DoTransfer() {
        Cplayer inGamePlayer = WL.InGamePlayer;
        if (inGamePlayer == null) {
            return;
        }
        if (inGamePlayer.mbUseHangingNet) {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("掛機中不可使用", 1f);
            return;
        }
        if (inGamePlayer.War_Style != 0) {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("戰鬥中不可使用", 1f);
            return;
        }
        if (inGamePlayer.isTrafficTool != Game.Type.E_TrafficToolKind.None) {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("使用交通工具中,不可使用", 1f);
            return;
        }
        WL.GameManager.FConnect.SedMessage(105, 9, string.Empty);
        if (Game.Logic.UIHandle.UI_ItemForm != null) {
            Game.Logic.UIHandle.UI_ItemForm.Disappear();
        }
    }

    private void DoNoTransfer() {
    }

    /// <summary>
    /// Destroys the label object, removes it from the role's label set, then re-lays out the
    /// remaining labels.
    /// </summary>
    private void DelOneTextOnHead(CBaseRoleAction cBaseRoleAction) {
        if (cBaseRoleAction == null) {
            return;
        }
        UILabel labelOnHead = cBaseRoleAction.GetLabelOnHead("Lab_HangingNet");
        if (labelOnHead != null) {
            Game.Utility.g_Func.DestroyAndGC(labelOnHead.gameObject);
            cBaseRoleAction.DelOneTextOnHead("Lab_HangingNet");
            cBaseRoleAction.ModifyLabelPosOnHead();
        }
    }

    /// <summary>
    /// Tracks only players in the local player's scene. The first record for an ID wins, so repeat
    /// starts do not update Atk/MAtk. The pose itself is applied by the next ModifyPlayerHangPose
    /// pass.
    /// </summary>
    private void StartHangingNetPose(int iPID, ushort wAtk, ushort wMAtk, bool bOnlySetFNpcPose = false) {
        Cplayer inGamePlayer = WL.InGamePlayer;
        Game.Type.Role.CBasePlayer cplayer = WL.GameManager.HumManage.FindPlayer(iPID);
        if (cplayer == null) {
            return;
        }
        if (inGamePlayer == null) {
            return;
        }
        if (inGamePlayer.SceneNum != cplayer.SceneNum) {
            return;
        }
        cplayer.mbUseHangingNet = true;
        if (!mUseHangingNetPIDList2.ContainsKey(iPID)) {
            rHangingNetPlayerInfo item = new rHangingNetPlayerInfo {
                iPID = iPID,
                Atk = wAtk,
                MAtk = wMAtk
            };
            mUseHangingNetPIDList2.Add(iPID, item);
        }
    }

    /// <summary>
    /// The pose after release is Stand if the character has arrived, else Walk, so a moving player
    /// resumes walking.
    /// </summary>
    private void ReleaseHangingNetPose(int iPID) {
        int num = 0;
        Cplayer inGamePlayer = WL.InGamePlayer;
        Game.Type.Role.CBasePlayer cplayer = WL.GameManager.HumManage.FindPlayer(iPID);
        if (cplayer == null) {
            return;
        }
        if (inGamePlayer == null) {
            return;
        }
        if (cplayer != null) {
            cplayer.mbUseHangingNet = false;
            Game.Type.E_Pose pose = Game.Type.E_Pose.Stand;
            if (!cplayer.Arrive) {
                pose = Game.Type.E_Pose.Walk;
            }
            if (cplayer.Role != null) {
                // The forced pose is kept while riding, using a traffic tool, auto-gathering or
                // fishing, so those states keep their own pose.
                if (!cplayer.isRiding && cplayer.isTrafficTool == Game.Type.E_TrafficToolKind.None && !cplayer.isAutoGather && !cplayer.isDoFishing) {
                    cplayer.Role.NowForcePose = Game.Type.E_Pose.None;
                }
                cplayer.Role.SetPose(pose);
                DelOneTextOnHead(cplayer.Role);
            }
            if (cplayer.GoFightNpc != null && cplayer.GoFightNpc.CurrentShowObj != null) {
                cplayer.GoFightNpc.CurrentShowObj.NowForcePose = Game.Type.E_Pose.None;
                pose = Game.Type.E_Pose.Stand;
                if (!cplayer.GoFightNpc.CurrentShowObj.IsArrive) {
                    pose = Game.Type.E_Pose.Walk;
                }
                cplayer.GoFightNpc.CurrentShowObj.SetPose(pose);
                DelOneTextOnHead(cplayer.GoFightNpc.CurrentShowObj);
            }
            // PK restore applies only to the local player. The saved value is read and then
            // zeroed, so a later release cannot switch PK again.
            if (inGamePlayer.ID == cplayer.ID) {
                num = GetSystemPKStatus(cplayer.ID);
                SaveSystemPKStatus(0, cplayer.ID);
                // Switches back only if training turned it off (saved 1) and switch 1 now reports
                // status 2.
                if (num == 1 && Game.Logic.Flags.Systems != null && Game.Logic.Flags.Systems.GetSwitchFlagStatus(1) == 2) {
                    if (Game.Logic.UIHandle.UI_SystemForm != null && Game.Logic.UIHandle.UI_SystemForm.GetVisible()) {
                        Game.Logic.UIHandle.UI_SystemForm.OpenPKSwitch();
                    }
                    else {
                        Game.Logic.Flags.Systems.SwitchPKFlag();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stores the value only for the local player; PlayerPrefs.Save writes it at once.
    /// </summary>
    private void SaveSystemPKStatus(byte byPKSwitchFlag, int iPID) {
        Cplayer inGamePlayer = WL.InGamePlayer;
        if (inGamePlayer == null) {
            return;
        }
        if (inGamePlayer.ID != iPID) {
            return;
        }
        PlayerPrefs.SetInt(string.Format(C_HangingPKStatus, iPID), byPKSwitchFlag);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns 0 for any non-local player or when no value has been saved.
    /// </summary>
    private int GetSystemPKStatus(int iPID) {
        int result = 0;
        Cplayer inGamePlayer = WL.InGamePlayer;
        if (inGamePlayer == null) {
            return result;
        }
        if (inGamePlayer.ID != iPID) {
            return result;
        }
        return PlayerPrefs.GetInt(string.Format(C_HangingPKStatus, iPID), 0);
    }

    /// <summary>
    /// Checks run in order: the player is not training, not in combat and not using a traffic tool.
    /// Then the slot must be within 1 to 50, hold a nonzero ID and quantity, and be a doll item.
    /// Only then is the slot index sent as subcommand 10.
    /// </summary>
    public void C_GSSendUseWoodManItem(byte byThingIdx) {
        Cplayer inGamePlayer = WL.InGamePlayer;
        if (inGamePlayer == null) {
            return;
        }
        if (inGamePlayer.mbUseHangingNet) {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("掛機中不可使用", 1f);
            return;
        }
        if (inGamePlayer.War_Style != 0) {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("戰鬥中不可使用", 1f);
            return;
        }
        if (inGamePlayer.isTrafficTool != Game.Type.E_TrafficToolKind.None) {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("使用交通工具中,不可使用", 1f);
            return;
        }
        if (byThingIdx == 0 || byThingIdx > 50) {
            return;
        }
        if (inGamePlayer.Thing[byThingIdx].ID == 0) {
            return;
        }
        if (inGamePlayer.Thing[byThingIdx].Quant == 0) {
            return;
        }
        if (!Game.Data.DataMgrs.ItemData.IsKungDoll(inGamePlayer.Thing[byThingIdx].ID)) {
            return;
        }
        string message = Game.Connect.CBaseConnect.ByteToChar(byThingIdx);
        WL.GameManager.FConnect.SedMessage(105, 10, message);
    }

    /// <summary>
    /// Sends release subcommand 3 with no local checks; cleanup happens when the server's release
    /// packet reaches RevReleaseHangingNet.
    /// </summary>
    public void C_GSSendReleaseHangingNet() {
        WL.GameManager.FConnect.SedMessage(105, 3, string.Empty);
    }
}
