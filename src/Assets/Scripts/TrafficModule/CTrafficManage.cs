/*
 * Keeps the client-side pool of traffic tool objects for every player on the map and drives the
 * main player's traffic status panel on the main form. Server packets arrive through the static
 * Rev handlers, which look up a slot with FindIndex, take a free one from FindEmpty, bind it to a
 * player in UseOneTraffic and start it with EnableTraffic, or tear it down with DelTraffic. The
 * main player's item use goes the other way: CheckAndUseThingTraffic checks the player, scene,
 * surroundings and durability, then sends throw, recycle or use requests whose positions wait in
 * TempThrowPos until the reply comes back. Slot 0 of the pool is reserved, so an index of 0 means
 * not found. The panel's bars are refreshed from OnGUI, using the thing and maximum durability
 * cached when the traffic is linked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Type;
using Game.Type.Role;
using Game.Type.Thing;
using Game.Logic;
using static Game.Logic.Flags;
using static Game.Data.DataMgrs;
using Game.Utility;
using Game.Connect;
using Game.Const;

/// <summary>
/// 交通工具 support manage 顯示 class
/// 
/// !!! Traffics[x].Index >> MUST BE EQUALS TO x ALWAYS (die-line) !!!
/// </summary>
public class CTrafficManage : CBaseManage
{
    // 主角丟出交通工具 用來翻找背包
    private byte m_byThrowIdx = 0;
    // 主角丟出交通工具類型
    private ushort m_wThrowID = 0;

    // note: main game 其他人 丟出交通工具時 設置丟出位置
    private Vector3 m_v3ThrowPos = Vector3.zero;

    /// <summary>
    /// singleton instance
    /// </summary>
    public static CTrafficManage instance
    {
        get
        {
            // Returns null until the game manager and its HumManage exist, so static handlers that
            // test instance do nothing during start-up. Once found, the TrafficMgr cast is cached
            // in m_cInstance.
            if (WL.GameManager == null || WL.GameManager.HumManage == null)
                return null;

            if (m_cInstance == null)
                m_cInstance = WL.GameManager.TrafficMgr as CTrafficManage;

            return m_cInstance;
        }
    }

    static CTrafficManage m_cInstance = null;
    /// <summary>
    /// Pool of traffic slots. Slot 0 is a placeholder added by FindEmpty and is skipped by every
    /// search, which is why 0 doubles as the not-found result of FindIndex.
    /// </summary>
    List<CH_TrafficTool> m_tTrafficList = null;

    // main player's status MsgBox on MainForm
    UISprite m_cMainFormStatusPic = null;
    /// <summary>
    /// Horizontal durability bar found under TrafficStatusContainer; required by
    /// TryLocateMainFormStatusObjs.
    /// </summary>
    UISlider m_cDurationBar = null;
    /// <summary>
    /// Vertical firing bar; optional, since TryLocateMainFormStatusObjs succeeds without it and the
    /// refresh skips it when null.
    /// </summary>
    UISlider m_cFiringBar = null;
    /// <summary>
    /// Backpack thing behind the main player's current traffic, cached by DoLinkToMainFormStatus
    /// and read on every repaint by DoUpdateMainPlayerTrafficStatusShow.
    /// </summary>
    CThing m_cPPLThing = null;
    /// <summary>
    /// Maximum durability for the cached thing's item ID, the denominator of both status bars.
    /// </summary>
    int m_iCurrMaxDurable = 0;


    /// <summary>
    /// 主角交通工具類型
    /// </summary>
    public static E_TrafficWay MainPPLTraffWay
    {
        get
        {
            // Each link of the chain is checked so the property can be read before login or after
            // the player object is gone, answering None in those cases.
            if (WL.GameManager != null
                && WL.GameManager.HumManage != null
                && WL.GameManager.HumManage.GetInGamePlayer() != null)
            {
                return WL.GameManager.HumManage.GetInGamePlayer().TrafficWayKind;
            }

            return E_TrafficWay.None;
        }
    }

    /// <summary>
    /// main player's traffic name
    /// </summary>
    public string PlayerTrafficName
    {
        get
        {
            // The panel sprite's atlas is set when the panel is shown and cleared when it is
            // hidden, so an empty string here means the panel is not showing a traffic.
            if (m_cMainFormStatusPic != null && m_cMainFormStatusPic.atlas != null)
            {
                return m_cMainFormStatusPic.atlas.name;
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// 主角丟出交通工具 用來翻找背包
    /// </summary>
    public byte ThrowIdx
    {
        get
        {
            return m_byThrowIdx;
        }
    }

    /// <summary>
    /// 主角丟出交通工具類型
    /// </summary>
    public ushort ThrowID
    {
        get
        {
            return m_wThrowID;
        }
    }

    /// <summary>
    /// main game 其他人 丟出交通工具時 設置丟出位置
    /// </summary>
    public Vector3 TempThrowPos
    {
        // Holds the map point for the next throw or recycle. CheckAndUseThingTraffic sets it
        // before sending, RevThrowTraffic reads it for the main player and resets it to zero after
        // a successful throw.
        get
        {
            return m_v3ThrowPos;
        }
        set
        {
            m_v3ThrowPos = value;
        }
    }
    /// <summary>
    /// tmp list
    /// </summary>
    List<CH_TrafficTool> Traffics
    {
        // Returns null after OnDestroy, which is why FindIndex, CheckCurrentUsing and DelTraffic
        // test for null.
        get
        {
            return m_tTrafficList;
        }
    }

    /// <summary>
    /// 記錄主角丟出的交通工具
    /// </summary>
    public void SetThrowTraffic(byte byItemGridIdx, ushort wTrafficItemID)
    {
        // Called just before the throw-and-use request is sent, so the slot and item can be looked
        // up when the reply arrives.
        m_byThrowIdx = byItemGridIdx;
        m_wThrowID = wTrafficItemID;
    }

    #region basic(owner instance father)

    private void Awake()
    {
        // The list is created once; ClearAllTraffics then finds it empty and returns at once.
        if (m_tTrafficList == null)
            m_tTrafficList = new List<CH_TrafficTool>();

        ClearAllTraffics();
    }

    /// <summary>
    /// when logout, reset to initial
    /// </summary>
    public override void ResetOnLogout()
    {
        // Destroys every slot object so a new login starts with an empty pool; FindEmpty rebuilds
        // slot 0 on first use.
        ClearAllTraffics();
    }


    void OnDestroy()
    {
        ClearAllTraffics();
        // Nulling the list after clearing means later calls through Traffics see null, not
        // destroyed objects.
        m_tTrafficList = null;
    }

    /// <summary>
    /// 清空佇列
    /// </summary>
    public void ClearAllTraffics()
    {
        // Nothing to do when the list is missing or already empty.
        if (m_tTrafficList == null || m_tTrafficList.Count <= 0)
            return;

        for (int i = 0; i < m_tTrafficList.Count; ++i)
        {
            // Slot 0's placeholder is destroyed too, and each entry is nulled before Clear so no
            // reference to a destroyed object stays in the list.
            g_Func.DestroyAndGC(m_tTrafficList[i], false, false, false);
            m_tTrafficList[i] = null;
        }
        m_tTrafficList.Clear();
    }

    /// <summary>
    /// find exist null, or create new
    /// </summary>
    CH_TrafficTool FindEmpty()
    {
        CH_TrafficTool result = null;
        // Reuse is tried first: a slot from 1 upward whose ItemID and UserID are both zero or less
        // counts as free. DelTraffic resets slots through DoInit while keeping their Index, so
        // released slots come back here.
        if (Traffics.Count > 1)
        {
            for (int i = 1; i < Traffics.Count; ++i)
            {
                if (Traffics[i] != null && Traffics[i].ItemID <= 0 && Traffics[i].UserID <= 0)
                {
                    result = Traffics[i];
                    break;
                }
            }
        }

        if (result == null)
        {
            // On an empty list the placeholder for reserved slot 0 goes in first, so the new slot
            // lands at position 1.
            if (Traffics.Count <= 0)
                Traffics.Add(CH_TrafficTool.CreateInstance<CH_TrafficTool>());

            result = CH_TrafficTool.CreateInstance<CH_TrafficTool>();
            // DoInit gets the current Count, which is the position the slot takes on the next
            // line. Example: with slots 0..3 present, Count is 4, the new slot gets Index 4 and is
            // added at list position 4.
            result.DoInit(Traffics.Count);
            Traffics.Add(result);
        }

        return result;
    }

    /// <summary>
    /// using exist instance
    /// eg: 切地圖回來再show同一人交通工具
    /// </summary>
    void EnableTraffic(int iUserID, ushort wTrafficID, byte byTraIdx)
    {
        // Zero in any argument means no player, no item or no backpack slot, so nothing is
        // started.
        if (iUserID <= 0 || wTrafficID <= 0 || byTraIdx <= 0)
            return;

        if (WL.GameManager == null || WL.GameManager.HumManage == null
            || WL.GameManager.HumManage.GetInGamePlayer() == null)
            return;

        // Only a slot already bound to this player and item is started; the backpack slot argument
        // is used just in the guard above.
        int iIndex = FindIndex(iUserID, wTrafficID, false);
        if (iIndex <= 0)
            return;

        // 若不是交通工具 就不做事
        if (!ItemData.IsTrafficTool(wTrafficID))
            return;

        // Runs for both a newly bound slot and one kept from before, for example when the same
        // player's traffic is shown again after a map change.
        Traffics[iIndex].StartRiding();
    }

    /// <summary>
    /// define 一次性交通工具
    /// </summary>
    CH_TrafficTool UseOneTraffic(
        int iTrafficIdx,
        int iPlayerID,
        ushort wTrafficID,
        byte byItemGridIdx,
        E_TrafficUse eUseKind,
        TPoint tMapXY)
    {
        // 0 is reserved
        if (iTrafficIdx <= 0 || iTrafficIdx >= Traffics.Count)
            return null;

        CBasePlayer cPPL = WL.GameManager.HumManage.FindPlayer(iPlayerID);
        if (cPPL == null)
            return null;

        // over-safe, can't go out of while -
        if ((cPPL is Cplayer && AutoPlay.IsWorking)
            || cPPL.isRiding || cPPL.SceneNum == 10085
            || cPPL.SceneNum.IsFurSysSceneNum() || WL.IsFighting)
            return null;

        // SetTraffic decides whether the slot takes the player; only on true is the player linked
        // to the slot and its look changed. On false the method returns null and the player is
        // left as it was.
        if (Traffics[iTrafficIdx].SetTraffic(iPlayerID, byItemGridIdx, wTrafficID, eUseKind, tMapXY, cPPL))
        {
            cPPL.Traffic = Traffics[iTrafficIdx];

            // role depth
            if (cPPL.Role != null)
            {
                // Sky traffic draws the role at flying depth and lifts the show container by the
                // role height constant; DelTraffic undoes both.
                if (Traffics[iTrafficIdx].WayKind == E_TrafficWay.Sky)
                {
                    cPPL.Role.SetFlyTrafficDepth();
                    cPPL.Role.FShowContainer.localPosition = gRoleConst.C_V3Pos_Height;
                }
                cPPL.Role.SetWeaponActive();
            }

            // hide goFight npc who is bound to the player
            if (cPPL.GoFightNpc != null)
                cPPL.GoFightNpc.Visible = false;

            // Only the main player has a status panel, so other players' traffic never touches it.
            if (cPPL == WL.InGamePlayer)
                DoLinkToMainFormStatus();

            return cPPL.Traffic;
        }

        return null;
    }

    bool TryLocateMainFormStatusObjs()
    {
        // Looks up the panel children once and caches them; later calls only search for those
        // still missing.
        if (UIHandle.MainForm == null)
            return false;
        if (UIHandle.MainForm.TrafficStatusContainer == null)
            return false;

        Transform tmpChildTrans = null;
        if (m_cMainFormStatusPic == null)
        {
            tmpChildTrans = UIHandle.MainForm.TrafficStatusContainer.transform.FindChild("TrafficPic");
            if (tmpChildTrans != null)
            {
                m_cMainFormStatusPic = tmpChildTrans.GetComponent<UISprite>();
            }
        }
        if (m_cDurationBar == null)
        {
            tmpChildTrans = UIHandle.MainForm.TrafficStatusContainer.transform.FindChild("Bar_Duration");
            if (tmpChildTrans != null)
            {
                m_cDurationBar = tmpChildTrans.GetComponent<UISlider>();
            }
        }
        if (m_cFiringBar == null)
        {
            tmpChildTrans = UIHandle.MainForm.TrafficStatusContainer.transform.FindChild("Bar_Firing");
            if (tmpChildTrans != null)
            {
                m_cFiringBar = tmpChildTrans.GetComponent<UISlider>();
            }
        }

        // Success needs the picture and the durability bar; the firing bar may be missing.
        return m_cMainFormStatusPic != null && m_cDurationBar != null;
    }

    void DoLinkToMainFormStatus(bool bEnable = true)
    {
        if (WL.GameManager == null) return;
        if (WL.GameManager.HumManage == null) return;
        Cplayer cPPL = WL.InGamePlayer;
        if (cPPL == null)
            return;
        if (cPPL.Traffic == null)
            return;
        if (TryLocateMainFormStatusObjs() == false)
            return;

        // Caches the backpack thing in the slot the traffic came from. A thing with ID 0 or less
        // counts as no thing, giving item ID 0 for the durability and picture lookups.
        if (cPPL.Thing != null)
        {
            this.m_cPPLThing = cPPL.Thing[cPPL.Traffic.ThingIdx];
        }
        if (m_cPPLThing != null && m_cPPLThing.ID <= 0)
        {
            m_cPPLThing = null;
        }

        ushort iTrafficID = Convert.ToUInt16(m_cPPLThing == null ? 0 : m_cPPLThing.ID);
        m_iCurrMaxDurable = gGameRuleFunc.GetTrafficDurable(iTrafficID);

        // The container is only toggled when its state differs from bEnable, so repeated links
        // while it is already shown do not reload the picture.
        if (UIHandle.MainForm.TrafficStatusContainer.activeSelf != bEnable)
        {
            g_Func.SetGOActive(UIHandle.MainForm.TrafficStatusContainer, bEnable);

            if (bEnable)
            {
                // The atlas is fetched only when missing, then the sprite name is set from the
                // item's small-picture number and sized to its pixels.
                if (m_cMainFormStatusPic.atlas == null)
                    m_cMainFormStatusPic.atlas = WL.GameManager.AtlasManager.GetAtlas_Item(m_cMainFormStatusPic, ItemData.GetItemSmallPic(iTrafficID));

                m_cMainFormStatusPic.spriteName = ItemData.GetItemSmallPic(iTrafficID).ToString();
                m_cMainFormStatusPic.MakePixelPerfect();

                DoUpdateMainPlayerTrafficStatusShow();
            }
            else
            {
                // Clearing the atlas on hide makes PlayerTrafficName return an empty string and
                // lets the next show fetch the atlas again.
                if (m_cMainFormStatusPic.atlas != null)
                    m_cMainFormStatusPic.atlas = null;
            }
        }
    }

    void DoUpdateMainPlayerTrafficStatusShow()
    {
        // Called from OnGUI, which runs several times per frame; the Repaint filter below makes
        // the bars update once per repaint.
        if (m_cPPLThing == null)
            return;

        if (Event.current == null
            || Event.current.type != EventType.Repaint)
            return;

        // duration
        if(m_cDurationBar != null)
        {
            // 耐久度條(水平, value range (0.0f, 1.0f)) 是扣減模式
            m_cDurationBar.value = (m_iCurrMaxDurable - m_cPPLThing.Durable) / (float)m_iCurrMaxDurable;
        }

        // firing
        if (m_cFiringBar != null)
        {
            // The firing bar is hidden while Firing is 0 and shown when it rises.
            bool firingVisible = (m_cPPLThing.Firing > 0);
            g_Func.SetGOActive(m_cFiringBar.gameObject, firingVisible);

            if (firingVisible)
            {
                // 火焰焦慮條(垂直, value range (0.0f, 1.0f)) 是攀升模式
                m_cFiringBar.value = m_cPPLThing.Firing / (float)m_iCurrMaxDurable;
            }
        }
    }

    public int FindIndex(int iPlayerID, ushort wTrafficItemID, bool bCheckShowGone = false)
    {
        // Returns the first slot from 1 up bound to this player and item, or 0 when none is found
        // or the inputs or pool are empty.
        if (iPlayerID <= 0 || wTrafficItemID <= 0)
            return 0;

        if (Traffics == null)
            return 0;
        if (Traffics.Count <= 1)
            return 0;

        int iFRet = 0;

        for (int i = 1; i < Traffics.Count; i++)
        {
            // 找到使用多個卡片中的玩家與同種卡片 expect only one traffi tool
            if (Traffics[i].UserID == iPlayerID
                && Traffics[i].ItemID == wTrafficItemID)
            {
                iFRet = i;
                break;
            }
        }

        // With bCheckShowGone, a slot whose show object is gone is released through DelTraffic and
        // 0 is returned, so the receive handlers build a fresh slot instead of starting a dead
        // one.
        if (bCheckShowGone && iFRet > 0 && Traffics[iFRet].IsGotShowObj == false)
        {
            DelTraffic(Traffics[iFRet].UserID, Traffics[iFRet].ItemID, Traffics[iFRet].ThingIdx);
            iFRet = 0;
        }

        // 找到例使用多個卡片中的玩家與同種卡片
        return iFRet;
    }

    /// <summary>
    /// check current thing which the player expect to use is using
    /// </summary>
    public bool CheckCurrentUsing(int iPlayerID, ushort wTrafficItemID, byte byItemGridIdx)
    {
        // Matches player, item and backpack slot all together, unlike FindIndex which ignores the
        // backpack slot; CheckAndUseThingTraffic uses this to tell a second press on the same
        // thing, which recycles it.
        if (iPlayerID <= 0 || wTrafficItemID <= 0 || byItemGridIdx <= 0)
            return false;

        if (Traffics == null)
            return false;
        if (Traffics.Count <= 1)
            return false;

        for (int i = 1; i < Traffics.Count; i++)
        {
            if (Traffics[i].UserID == iPlayerID
                && Traffics[i].ItemID == wTrafficItemID
                && Traffics[i].ThingIdx == byItemGridIdx)
            {
                // yes, the thing ever using on me before, recycle it now
                return true;
            }
        }
        return false;
    }

    public bool DelTraffic(int iPlayerID, ushort wTrafficItemID, byte byIdxChk)
    {
        // Any argument of 0 or less, a missing pool or one holding only slot 0 returns false
        // without touching any player.
        if (iPlayerID <= 0 || wTrafficItemID <= 0 || byIdxChk <= 0)
            return false;

        if (Traffics == null)
            return false;
        if (Traffics.Count <= 1)
            return false;

        bool bRetFlag = false;
        // The player may no longer be on the map; slots are still reset then, only the player-side
        // undo is skipped.
        CBasePlayer cPPL = WL.GameManager.HumManage.FindPlayer(iPlayerID);

        // Walks from the end down to slot 1. Every slot owned by the player is reset, whatever its
        // item; the item and backpack slot arguments only decide whether the main panel is hidden.
        for (int i = Traffics.Count - 1; i > 0; i--)
        {
            // 找到多個卡片中的玩家與該要刪除的卡片 TrafficItem + ThingIndex
            if (Traffics[i].UserID == iPlayerID)
            {
                // must before do InitParentEffect of CrossViewEffect
                if (cPPL != null)
                {
                    // main mesh hide
                    if (cPPL == WL.InGamePlayer
                        && Traffics[i].ItemID == wTrafficItemID
                        && Traffics[i].ThingIdx == byIdxChk)
                    {
                        // Hides the main status panel and drops the permanent screen message only
                        // for the main player's matching thing.
                        DoLinkToMainFormStatus(false);
                        CGame.LeaveScreenPermentMsg(this);
                    }

                    if (cPPL.Role != null)
                    {
                        // 若在水池中，依然做入水姿勢
                        float iMapX = cPPL.MapX + 20f;
                        float iMapY = cPPL.MapY + 20f;
                        E_Block eBlock = CMap.GetMapBlock(
                            (int)iMapX,
                            (int)iMapY);
                        if (eBlock == E_Block.Water)
                        {
                            cPPL.Role.NowForcePose = E_Pose.Bath;
                            cPPL.Role.SetPose(E_Pose.Bath);
                        }
                        else
                        {
                            cPPL.Role.NowForcePose = E_Pose.None;
                            cPPL.Role.SetPose(E_Pose.Stand);
                        }

                        // 取消元合化
                        cPPL.Role.UnHideAllHidedSprite();
                        // Restores what UseOneTraffic changed: hidden sprites, weapon, goFight npc
                        // (only for a player with no team), flying depth and the raised show
                        // container.
                        cPPL.Role.SetWeaponActive();

                        // show-back goFight npc who is bound to the player
                        if ((cPPL.TeamStatus == E_TeamStatus.Alone) && cPPL.GoFightNpc != null)
                            cPPL.GoFightNpc.Visible = true;
                        // TrafficWayKind is read before Traffic is set to null below.
                        if (cPPL.TrafficWayKind == E_TrafficWay.Sky)
                            cPPL.Role.DisFlyTrafficDepth();
                        if (cPPL.Role.FShowContainer != null)
                            cPPL.Role.FShowContainer.localPosition = Vector3.zero;

                        cPPL.Role.SetShadowActive(true);
                        cPPL.Role.SetShadowKind(false);
                    }
                    // Unlinks the player and zeroes Speed before the slot is reset.
                    cPPL.Traffic = null;
                    cPPL.Speed = 0;
                }
                // DoInit with the slot's own Index keeps the slot in place and reusable by
                // FindEmpty; the show object is then destroyed.
                Traffics[i].DoInit(Traffics[i].Index);
                Traffics[i].KillShowObj();

                bRetFlag = true;
            }
        }

        return bRetFlag;
    }

    /// <summary>
    /// send recycle traffics
    /// use for main and main platform AUTO
    /// </summary>
    public void SedRecycleTraffic()
    {
        // Nothing is sent when the main player has no traffic. Callers set TempThrowPos first,
        // since the reply path reads it.
        if (WL.InGamePlayer.Traffic == null)
        {
            return;
        }

        byte idx = WL.InGamePlayer.Traffic.ThingIdx;
        ushort ItemID = WL.InGamePlayer.TrafficID;
        // Payload is the backpack slot as one byte followed by the item ID as a word.
        WL.GameManager.FConnect.SedMessage((byte)ConBegin.FUNCTION,
                                      (byte)ConFun.tra_Recycle,
                                      CBaseConnect.ByteToChar(idx) +
                                      CBaseConnect.WordToChar(ItemID));
    }

    private void OnGUI()
    {
        // Every GUI event passes through here; the called method filters for repaint.
        DoUpdateMainPlayerTrafficStatusShow();
    }

    #endregion

    #region static for other classes

    /// <summary>
    /// 檢查角色是否可使用交通工具 - 若有打包設計的交通工具則需要 item data update 過
    /// </summary>
    public static bool CheckPlayerCanUseTraffic(CBasePlayer cPPL, bool bShowMsg = false)
    {
        // Messages are only shown for the main player type, so bShowMsg is switched off for any
        // other player.
        if (cPPL == null)
            return false;

        if (!(cPPL is Cplayer) && bShowMsg == true)
            bShowMsg = false;

        if (cPPL is Cplayer && AutoPlay.IsWorking)
        {
            if (bShowMsg)
                UIHandle.AC_shortMsgForm.showMsg("使用遙控器，不可使用交通工具中", 1.5f);

            return false;
        }

        // The riding check shows its message whether or not bShowMsg is set.
        if (cPPL.isRiding)
        {
            UIHandle.AC_shortMsgForm.showMsg("騎乘寵物無法使用交通工具", 1.5f);
            return false;
        }

        if (cPPL.SceneNum == 10085)
        {
            if (bShowMsg)
                UIHandle.AC_shortMsgForm.showMsg("此場景不可使用交通工具", 2f);

            return false;
        }

        if (cPPL.SceneNum.IsFurSysSceneNum())
        {
            if (bShowMsg)
                UIHandle.AC_shortMsgForm.showMsg("住宅場景內不得使用交通工具", 2f);

            return false;
        }

        if (cPPL.isDoBathinHome)
        {
            if (bShowMsg)
                UIHandle.AC_shortMsgForm.showMsg("洗澡中，無法使用交通工具", 2f);

            return false;
        }

        // Fishing and auto gather exist only on Cplayer, so they are checked after the cast.
        if (cPPL is Cplayer)
        {
            if ((cPPL as Cplayer).isDoFishing)
            {
                if (bShowMsg)
                    UIHandle.AC_shortMsgForm.showMsg("正在釣魚中，取消動作", 2f);

                return false;
            }
            else if ((cPPL as Cplayer).isAutoGather)
            {
                if (bShowMsg)
                    UIHandle.AC_shortMsgForm.showMsg("自動採集中，取消動作", 2f);

                return false;
            }
        }

        // A team member is refused with no message.
        if (cPPL.TeamStatus == E_TeamStatus.Member)
            return false;

        return true;
    }

    /// <summary>
    /// for main use
    /// 檢查與使用交通工具
    /// </summary>
    public static bool CheckAndUseThingTraffic(byte byItemGridIdx)
    {
        // CTrafficManage is mono singleton instance, and can't using 'null' to check

        if (!instance)
            return false;

        // Checks run in order from cheapest to the network request; any failing step returns
        // false, and a true return means a throw-and-use request was sent.
        if (WL.IsFighting == true)
        {
            return false;
        }

        Cplayer cPPL = WL.InGamePlayer;
        if (cPPL == null)
        {
            return false;
        }

        if (CheckPlayerCanUseTraffic(cPPL, true) == false)
        {
            return false;
        }

        // The backpack slot must hold a thing with an ID above 0.
        CThing cThing = cPPL.Thing[byItemGridIdx];
        if (cThing == null || cThing.ID <= 0)
        {
            return false;
        }

        #region Scene check

        E_LandType eCurrLandType = SceneData.GetLandType(cPPL.SceneNum);
        // In suspension, in-room and cave land types only the two special item kinds checked below
        // may be used.
        switch (eCurrLandType)
        {
            case E_LandType.Piece_SuspensionLava:
            case E_LandType.Piece_SuspensionWater:
            case E_LandType.InRoom:
            case E_LandType.Cave:
                {
                    if (ItemData.IsGundamBeta(cThing.ID) == false
                        && ItemData.IsMagicBlanket(cThing.ID) == false)
                    {
                        // 浮空透明場景、屋室內 禁使用交通工(自由式、魔毯也算是)
                        UIHandle.AC_shortMsgForm.showMsg("此場景不可使用交通工具", 2f);
                        return false;
                    }
                }
                break;
            default:
                break;
        }

        // These land types refuse every traffic, the special kinds included.
        switch (eCurrLandType)
        {
            case E_LandType.Ship:
            case E_LandType.FightBG:
            case E_LandType.WorldMap:
            case E_LandType.Piece_SuspensionLava:
            case E_LandType.Piece_SuspensionWater:
            case E_LandType.InWater:
                {
                    UIHandle.AC_shortMsgForm.showMsg("此場景不可使用交通工具", 2f);
                    return false;
                }
            default:
                break;
        }

        #endregion

        // Sea traffic needs sea or water within 6 blocks: the square from block x-6 to x+6 and y-6
        // to y+6 is scanned. Example: a player at block (40, 30) is checked over x 34..46 and y
        // 24..36, 169 blocks.
        if (gGameRuleFunc.GetTrafficWayKind(cThing.ID) == E_TrafficWay.Sea)
        {
            // 龍龜卡 - 限定是在水旁邊使用 -
            bool bIsAround = false;

            Vector3 v3Pos = gGameRuleFunc.MapToBlockPos(cPPL.MapX, cPPL.MapY);
            for (int x = (int)v3Pos.x - 6; x <= (int)v3Pos.x + 6; x++)
            {
                for (int y = (int)v3Pos.y - 6; y <= (int)v3Pos.y + 6; y++)
                {
                    E_Block eBlock = CMap.GetBlock(x, y);
                    if (eBlock == E_Block.Sea || eBlock == E_Block.Water)
                    {
                        bIsAround = true;
                        break;
                    }
                }
            }

            if (bIsAround == false)
            {
                UIHandle.AC_shortMsgForm.showMsg("離水面過遠，無法丟出", 2f);
                return false;
            }
        }

        // 先檢查是否耐久度到了
        if (cThing.Durable >= gGameRuleFunc.GetTrafficDurable(cThing.ID))
        {
            UIHandle.AC_shortMsgForm.showMsg("此交通工具已損壞", 2f);
            return false;
        }

        #region  key use pick back traffic

        // 檢查是否有人使用
        if (instance.CheckCurrentUsing(cPPL.ID, cThing.ID, byItemGridIdx))
        {
            float iMapX = cPPL.MapX + 20f;
            float iMapY = cPPL.MapY + 20f;
            E_Block eBlock = CMap.GetMapBlock(
                (int)iMapX,
                (int)iMapY);
            if (eBlock != E_Block.Walk && eBlock != E_Block.Water)
            {
                UIHandle.AC_shortMsgForm.showMsg("此地無法取消交通工具", 2f);
                return false;
            }

            instance.TempThrowPos = new Vector3(
                iMapX,
                iMapY
                );
            instance.SedRecycleTraffic();

            return false;
        }

        #endregion

        // 此卡片耐久度於你使用中，取消使用
        if (cPPL.TrafficID == cThing.ID || cThing.isUsed != E_TrafficUse.None)
        {
            UIHandle.AC_shortMsgForm.showMsg("此交通工具已使用", 2f);
            return false;
        }

        // An item with a present ID is also blocked when that present ID is the player's current
        // traffic.
        int iPresentID = ItemData.GetPresentID(cThing.ID);
        if (iPresentID > 0)
        {
            if (cThing.isUsed != E_TrafficUse.None || cPPL.TrafficID == iPresentID)
            {
                UIHandle.AC_shortMsgForm.showMsg("此交通工具已使用", 2f);
                return false;
            }
        }

        // 找到使用多個卡片中的玩家與同種卡片 expect only one traffi tool
        if (instance.FindIndex(cPPL.ID, cThing.ID, false) > 0)
        {
            UIHandle.AC_shortMsgForm.showMsg("已使用了相同的交通工具", 2f);
            return false;
        }

        // 丟出不同種的 ， 自動取消之前的
        if (cPPL.TrafficID != 0)
        {
            float iMapX = cPPL.MapX + 20f;
            float iMapY = cPPL.MapY + 20f;
            E_Block eBlock = CMap.GetMapBlock(
                (int)iMapX,
                (int)iMapY);

            if (eBlock != E_Block.Walk && eBlock != E_Block.Water)
            {
                UIHandle.AC_shortMsgForm.showMsg("此地無法取消交通工具", 2f);
                return false;
            }

            instance.TempThrowPos = new Vector3(
                iMapX,
                iMapY
                );
            instance.SedRecycleTraffic();
            UIHandle.UI_ItemForm.Disappear();
        }

        // The throw point is the player position plus 20 on each axis; RevThrowTraffic reads it
        // back for the main player.
        instance.TempThrowPos = new Vector3(WL.InGamePlayer.MapX + 20f,
            WL.InGamePlayer.MapY + 20f);
        SendSerThrowAndUseTraffic(byItemGridIdx, cThing.ID);


        return true;
    }

    public static void SendSerThrowAndUseTraffic(byte byItemGridIdx, ushort wItemID)
    {
        if (!instance)
            return;

        // Records slot and item before sending so ThrowIdx and ThrowID hold them when the reply
        // arrives. Payload is one byte slot plus a word item ID.
        instance.SetThrowTraffic(byItemGridIdx, wItemID);
        WL.GameManager.FConnect.SedMessage((byte)ConBegin.FUNCTION,
                     (byte)ConFun.tra_ThrowAndUse,
                     CBaseConnect.ByteToChar(byItemGridIdx) +
                     CBaseConnect.WordToChar(wItemID));
    }

    /// <summary>
    /// 使用交通工具 receive
    /// </summary>
    public static void RevUseTraffic(String strPacket, ref int iReadPos)
    {
        if (!instance)
            return;

        try
        {
            // Packet order is backpack slot byte, player ID int, traffic item ID word; each read
            // advances iReadPos.
            byte byIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iReadPos);
            int iPlayerID = CBaseConnect.PacketReadOne<int>(strPacket, ref iReadPos);
            ushort wTrafficID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iReadPos);

            CBasePlayer cPPL = WL.GameManager.HumManage.FindPlayer(iPlayerID);

            // bCheckShowGone drops a slot whose show object is gone, so a slot is built again
            // below.
            int eTraIdx = instance.FindIndex(iPlayerID, wTrafficID, true);
            if (eTraIdx <= 0)
            {
                // A new slot needs the player's position, so an unknown player stops here.
                if (cPPL == null)
                    return;

                int iNextTraIdx = instance.FindEmpty().Index;
                instance.UseOneTraffic(
                    iNextTraIdx,
                    iPlayerID,
                    wTrafficID,
                    byIdx,
                    E_TrafficUse.Use,
                    new TPoint((int)cPPL.MapX, (int)(-cPPL.MapY))
                    );
            }

            // Runs whether the slot was just built or already existed; when UseOneTraffic refused,
            // no slot matches and nothing starts.
            instance.EnableTraffic(iPlayerID, wTrafficID, byIdx);

            if (cPPL != null && cPPL.Role != null)
            {
                // Fishing rod visibility is refreshed after the look change.
                cPPL.Role.SetFishingRodActive(cPPL, cPPL.FishKind > 0);
            }
        }
        catch (Exception ex)
        {
            WL.DebugLog.AddErrLog("RevUseTraffic [ERROR] " + ex.Message + ", [TRACE] " + ex.StackTrace);
        }
    }

    /// <summary>
    /// 取消交通工具 receive
    /// </summary>
    public static void RevUnuseTraffic(string strPacket, ref int iReadPos)
    {
        if (!instance)
            return;

        try
        {
            // Packet order is backpack slot byte then player ID int.
            byte byIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iReadPos);
            int iPlayerID = CBaseConnect.PacketReadOne<int>(strPacket, ref iReadPos);

            CBasePlayer cPPL = WL.GameManager.HumManage.FindPlayer(iPlayerID);
            // Only a player that currently has a traffic is handled; DelTraffic is given the
            // player's current traffic ID.
            if (cPPL != null && cPPL.isTrafficTool != E_TrafficUse.None)
            {
                //找到多個卡片中的玩家與該要刪除的卡片
                if (instance.DelTraffic(iPlayerID, cPPL.TrafficID, byIdx)
                    && cPPL == WL.InGamePlayer)
                {
                    // For the main player, a walk started from the mini map is stopped, the done
                    // message is shown and the name label is placed again.
                    if (WL.GameManager.MapManage.mbWalkFromMiniMap)
                    {
                        WL.GameManager.MapManage.RoleStopMove();
                    }

                    UIHandle.AC_shortMsgForm.showMsg("交通工具回收完畢", 2f);

                    // 區域發生改變(作用中且透明時重新計算後處理的位置)
                    if (cPPL.Role != null)
                    {
                        cPPL.Role.AdjRoleNamePos();
                    }
                }

                if (cPPL != null && cPPL.Role != null)
                {
                    cPPL.Role.SetFishingRodActive(cPPL, cPPL.FishKind > 0);
                }
            }
        }
        catch (Exception ex)
        {
            WL.DebugLog.AddErrLog("RevUnuseTraffic [ERROR] " + ex.Message + ", [TRACE] " + ex.StackTrace);
        }
    }

    /// <summary>
    /// 丟出交通工具 receive
    /// </summary>
    public static void RevThrowTraffic(String strPacket, ref int iReadPos, bool bSendUse = false)
    {
        if (!instance)
            return;

        try
        {
            // Packet order is slot byte, player ID int, traffic ID word, then two ints that are
            // read only to move iReadPos past them.
            byte byIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iReadPos);
            int iPlayerID = CBaseConnect.PacketReadOne<int>(strPacket, ref iReadPos);
            ushort wTrafficID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iReadPos);
            CBaseConnect.PacketReadOne<int>(strPacket, ref iReadPos);
            CBaseConnect.PacketReadOne<int>(strPacket, ref iReadPos);

            // Accepted ranges are backpack slot 1..50 and player ID 1..9000000, and the item must
            // be a traffic tool.
            if (byIdx <= 0 || byIdx > 50)
                return;
            if (iPlayerID <= 0 || iPlayerID > 9000000)
                return;
            if (!ItemData.IsTrafficTool(wTrafficID))
                return;
            CBasePlayer cThrowPPL = WL.GameManager.HumManage.FindPlayer(iPlayerID);
            // A player who already has a traffic gets no second one thrown.
            if (cThrowPPL != null && cThrowPPL.isTrafficTool != E_TrafficUse.None)
                return;

            TPoint tPntFM = new TPoint();

            // 處理座標一致性
            if (iPlayerID == WL.InGamePlayer.ID)
            {
                // The main player's point is the TempThrowPos stored before sending, used as
                // stored; others take their current map position with Y negated.
                tPntFM = new TPoint((int)instance.TempThrowPos.x, (int)instance.TempThrowPos.y);
            }
            else
            {
                // 當使用交通工具離開地圖後，回來這地圖 FindPlayer 會找到不同的坐標(服務器端玩家坐標會變更) *注意此情況
                // 其他人應增加自己檢查與處理坐標的功能
                CBasePlayer cTmpPPL = WL.GameManager.HumManage.FindPlayer(iPlayerID);
                if (cTmpPPL != null)
                {
                    tPntFM = new TPoint((int)cTmpPPL.MapX, (int)(-cTmpPPL.MapY));
                }
            }

            // A free or new slot is taken first; its Index is passed on, and UseOneTraffic returns
            // null when it refuses.
            int iNextTraIdx = instance.FindEmpty().Index;
            if (instance.UseOneTraffic(
                iNextTraIdx,
                iPlayerID,
                wTrafficID,
                byIdx,
                E_TrafficUse.Throw,
                tPntFM
                ) != null)
            {
                if (iPlayerID == WL.InGamePlayer.ID)
                {
                    // After the main player's throw succeeds the stored point is reset to zero and
                    // the item form closed.
                    instance.TempThrowPos = Vector3.zero;
                    if (UIHandle.UI_ItemForm != null)
                        UIHandle.UI_ItemForm.Disappear();


                    // Set only by RevTrafficThrowToUse: the thrown traffic is used at once with a
                    // use request of slot byte and item word.
                    if (bSendUse)
                    {
                        // 丟出來後 直接給予使用
                        WL.GameManager.FConnect.SedMessage((byte)ConBegin.FUNCTION,
                                    (byte)ConFun.tra_Use,
                                    CBaseConnect.ByteToChar(byIdx) +
                                    CBaseConnect.WordToChar(wTrafficID));
                    }
                }
            }
        }
        catch (Exception ex)
        {
            WL.DebugLog.AddErrLog("RevThrowTraffic [ERROR] " + ex.Message + ", [TRACE] " + ex.StackTrace);
        }
    }

    /// <summary>
    /// 回收交通工具 receive
    /// </summary>
    public static void RevRecycleTraffic(String strPacket, ref int iReadPos)
    {
        if (!instance)
            return;

        try
        {
            // Only the slot byte is read; the release always applies to the main player and the
            // current traffic ID.
            byte byIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iReadPos);

            if (instance.DelTraffic(WL.InGamePlayer.ID, WL.InGamePlayer.TrafficID, byIdx))
            {
                UIHandle.AC_shortMsgForm.showMsg("交通工具回收完畢", 2f);
            }
        }
        catch (Exception ex)
        {
            WL.DebugLog.AddErrLog("RevRecycleTraffic [ERROR] " + ex.Message + ", [TRACE] " + ex.StackTrace);
        }
    }

    /// <summary>
    /// 回傳交通工具耐久度
    /// </summary>
    public static void RevTrafficDurable(String strPacket, ref int iReadPos)
    {
        if (!instance)
            return;

        try
        {
            // Packet order is slot byte, player ID int, durability int, firing word.
            byte byIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iReadPos);
            int iPlayerID = CBaseConnect.PacketReadOne<int>(strPacket, ref iReadPos);
            int iDurable = CBaseConnect.PacketReadOne<int>(strPacket, ref iReadPos);
            ushort wFiring = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iReadPos);

            // Applies only to the main player, only while riding in Use mode, and only to a slot
            // 1..50 holding a traffic thing also marked Use.
            if (byIdx <= 0 || byIdx > 50)
                return;
            if (iPlayerID != WL.InGamePlayer.ID)
                return;
            if (WL.InGamePlayer.isTrafficTool != E_TrafficUse.Use)
                return;

            CThing cThing = WL.InGamePlayer.Thing[byIdx];
            ushort wPlayerTraID = cThing.ID;

            if (ItemData != null && !ItemData.IsTrafficTool(wPlayerTraID))
                return;
            if (cThing.isUsed != E_TrafficUse.Use)
                return;

            int iMaxValue = Game.Utility.gGameRuleFunc.GetTrafficDurable(wPlayerTraID);

            // Durability is capped at the item maximum. Example: server 1200 with maximum 1000
            // stores 1000. The bars show the new values on the next repaint.
            cThing.Durable = Mathf.Min(iDurable, iMaxValue);
            cThing.Firing = wFiring;
        }
        catch (Exception ex)
        {
            WL.DebugLog.AddErrLog("RevTrafficDurable [ERROR] " + ex.Message + ", [TRACE] " + ex.StackTrace);
        }
    }

    /// <summary>
    /// 交通工具壞掉了 receive
    /// </summary>
    public static void RevTrafficBroken(String strPacket, ref int iReadPos)
    {
        if (!instance)
            return;

        try
        {
            // Packet is a player ID int followed by a word that is read and discarded.
            int iPlayerID = CBaseConnect.PacketReadOne<int>(strPacket, ref iReadPos);
            CBaseConnect.PacketReadOne<ushort>(strPacket, ref iReadPos);

            if (iPlayerID == WL.InGamePlayer.ID)
            {
                // For the main player, path search resumes after the interruption and the broken
                // message is shown.
                WL.GameManager.MapManage.DoSearchPath_AfterInterrupt();
                UIHandle.AC_shortMsgForm.showMsg("此交通工具已損壞", 2f);
            }

            // Sent for every broken notice, and it always carries the main player's ID.
            SendBack();
        }
        catch (Exception ex)
        {
            WL.DebugLog.AddErrLog("RevTrafficBroken [ERROR] " + ex.Message + ", [TRACE] " + ex.StackTrace);
        }
    }

    public static void RevTrafficThrowToUse(String strPacket, ref int iReadPos)
    {
        if (!instance)
            return;

        try
        {
            // Same parsing and checks as RevThrowTraffic, with bSendUse set so the thrown traffic
            // is used right away.
            RevThrowTraffic(strPacket, ref iReadPos, true);
        }
        catch (Exception ex)
        {
            WL.DebugLog.AddErrLog("RevTrafficThrowToUse [ERROR] " + ex.Message + ", [TRACE] " + ex.StackTrace);
        }
    }

    // 返回
    public static void SendBack()
    {
        if (WL.GameManager != null)
        {

            // The request payload is the main player's ID as an int.
            int iPlayerID = WL.InGamePlayer.ID;
            if (WL.GameManager.FConnect != null)
            {
                WL.GameManager.FConnect.SedMessage((byte)ConBegin.FUNCTION,
                    (byte)ConFun.tra_Send,
                    CBaseConnect.IntToChar(iPlayerID));
            }
        }
    }

    public static void RevUseTrafficToMe(String strPacket, ref int iPos)
    {
        if (!instance)
            return;

        try
        {
            // Read 
            int iQty = 0;
            int iPlayerID;
            ushort wTrafficID;

            // Record count from packet length. Example: length 13 gives (13 - 1) / 6 = 2 records,
            // each a player ID int then a traffic ID word.
            iQty = (strPacket.Length - 1) / 6;

            for (int i = 0; i <= iQty - 1; i++)
            {
                iPlayerID = (int)CBaseConnect.PacketReadOne(strPacket,
                    Game.Connect.E_PacketReadType.eInt, ref iPos);

                wTrafficID = (ushort)CBaseConnect.PacketReadOne(strPacket,
                    Game.Connect.E_PacketReadType.eWord, ref iPos);

                CBasePlayer cPPL = null;
                // The main player is taken directly; others are looked up, and an unknown player's
                // record is skipped after its fields are read.
                if (iPlayerID == WL.InGamePlayer.ID)
                {
                    cPPL = WL.InGamePlayer;
                }
                else
                {
                    cPPL = WL.GameManager.HumManage.FindPlayer(iPlayerID);
                }

                if (cPPL == null)
                    continue;

                // Same rebuild-or-keep flow as RevUseTraffic, except the backpack slot is fixed at
                // 1 both for binding and for EnableTraffic's guard.
                if (instance.FindIndex(iPlayerID, wTrafficID, true) <= 0)
                {
                    int iNextTraIdx = instance.FindEmpty().Index;
                    instance.UseOneTraffic(
                        iNextTraIdx,
                        iPlayerID,
                        wTrafficID,
                        1,
                        E_TrafficUse.Use,
                        new TPoint((int)cPPL.MapX, (int)(-cPPL.MapY))
                        );
                }

                instance.EnableTraffic(iPlayerID, wTrafficID, 1);

                if (cPPL != null && cPPL.Role != null)
                {
                    cPPL.Role.SetFishingRodActive(cPPL, cPPL.FishKind > 0);
                }
            }
        }
        catch (Exception ex)
        {
            WL.DebugLog.AddErrLog("RevUseTraffic [ERROR] " + ex.Message + ", [TRACE] " + ex.StackTrace);
        }
    }
    #endregion
}
