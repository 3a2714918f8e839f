/*
 * Tracks the online lottery for the local player: draws still held, a countdown toward the next
 * one, the last reward won and the list of possible rewards. Game-server packets enter through
 * RevPacketFromGS, which dispatches on a sub-command byte to handlers that fill these fields and
 * refresh the lottery and main forms. Update calls UpdateTime every frame, but it acts once per
 * wall-clock second, turning the minute-based accumulated time into the hours, minutes and seconds
 * shown on the main form. A mission bit decides whether the lottery button is shown, and the
 * remaining-draw count sets its picture and red hint.
 */
using UnityEngine;
using System;
using Game.Logic;
using System.Collections.Generic;
using Game.Connect;
using Game.Data;
using static WL;

public class COnlineLotteryManager : CBaseManage
{
    public ushort mwItemID
    {
        get
        {
            return m_wItemID;
        }
        private set
        {
            m_wItemID = value;
        }
    }

    public byte mbyQuant
    {
        get
        {
            return m_byQuant;
        }
        private set
        {
            m_byQuant = value;
        }
    }

    public byte mbyRemainNum
    {
        get
        {
            return m_byRemainNum;
        }
        private set
        {
            m_byRemainNum = value;
        }
    }

    /// <summary>
    /// Setting the accumulated minutes also rebuilds the countdown, so mwCheckTime must already
    /// hold the target. A zero target becomes C_MinsPerUnit, and the accumulated value is clamped
    /// to the target. Example: target 180 and accumulated 0 leave 180, minus one for the running
    /// minute, giving 2 h 59 m 59 s. When nothing remains, the hour, minute and second fields keep
    /// their previous values.
    /// </summary>
    public ushort mwAccTime
    {
        get
        {
            return m_wAccTime;
        }
        private set
        {
            m_wAccTime = value;

            if (mwCheckTime == 0)
            {
                mwCheckTime = C_MinsPerUnit;
            }

            if (m_wAccTime > mwCheckTime)
            {
                m_wAccTime = mwCheckTime;
            }

            int iRemainMins = mwCheckTime - m_wAccTime;

            if (iRemainMins > 0)
            {
                iRemainMins -= 1;

                mbyRemainHours = (byte)Mathf.Floor(iRemainMins / 60);
                mbyRemainMins = (byte)(iRemainMins % 60);
                mbyRemainSecs = 59;
            }
        }
    }

    public ushort mwCheckTime
    {
        get
        {
            return m_wCheckTime;
        }
        private set
        {
            m_wCheckTime = value;
        }
    }

    public byte mbyRemainHours
    {
        get
        {
            return m_byRemainHours;
        }
        private set
        {
            m_byRemainHours = value;
        }
    }

    public byte mbyRemainMins
    {
        get
        {
            return m_byRemainMins;
        }
        private set
        {
            m_byRemainMins = value;
        }
    }

    public byte mbyRemainSecs
    {
        get
        {
            return m_byRemainSecs;
        }
        private set
        {
            m_byRemainSecs = value;
        }
    }

    #region COnlineLotteryManager Life Function
    void Awake()
    {
        mwCheckTime = C_MinsPerUnit;
    }

    void Update()
    {
        UpdateTime();
    }
    #endregion



    /// <summary>
    /// Does its work only when the current second differs from the one last seen, so frame rate
    /// does not change the pace. While fewer than C_MaxRemainNum draws are held, seconds count
    /// down. At zero, the next tick adds one accumulated minute instead, and that setter resets
    /// seconds to 59.
    /// </summary>
    private void UpdateTime()
    {
        if (m_CheckTime.Second != DateTime.Now.Second)
        {
            if (mbyRemainNum < C_MaxRemainNum)
            {
                if (mbyRemainSecs > 0)
                {
                    mbyRemainSecs -= 1;
                }
                else
                {
                    mwAccTime += 1;
                }

                if (UIHandle.LotteryForm != null && UIHandle.LotteryForm.GetVisible())
                {
                    UIHandle.LotteryForm.SetRemainTime();
                }

                // The main form shows the countdown only when no draws are left. It shows hours
                // and minutes, then minutes alone, then seconds as the larger fields reach zero.
                if (mbyRemainNum == 0 && UIHandle.MainForm != null)
                {
                    if (mbyRemainHours > 0)
                    {
                        UIHandle.MainForm.SetLotteryRemainInfo(string.Format("{0:D}時{1:D}分", mbyRemainHours, mbyRemainMins));
                    }
                    else if (mbyRemainMins > 0)
                    {
                        UIHandle.MainForm.SetLotteryRemainInfo(string.Format("剩餘{0:D}分", mbyRemainMins));
                    }
                    else
                    {
                        UIHandle.MainForm.SetLotteryRemainInfo(string.Format("{0:D}秒", mbyRemainSecs));
                    }

                }
            }

            // This is refreshed even when draws are at the maximum, so the per-second gate still
            // works once counting resumes.
            m_CheckTime = DateTime.Now;
        }
    }

    #region Rev
    /// <summary>
    /// Reads the leading sub-command byte and passes the same position on to the matching handler;
    /// unknown sub-commands are ignored.
    /// </summary>
    public void RevPacketFromGS(string strPacket)
    {
        int iPos = 0;
        byte byPacketID = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

        switch (byPacketID)
        {
            case (byte)E_OnlineLotteryCmd.E_OnlineLotteryCmd_RewardResult:
                RevUseResult(strPacket, ref iPos);
                break;

            case (byte)E_OnlineLotteryCmd.E_OnlineLotteryCmd_Info:
                RevInfo(strPacket, ref iPos);
                break;

            case (byte)E_OnlineLotteryCmd.E_OnlineLotteryCmd_AllItemInfo:
                RevAllItemInfo(strPacket, ref iPos);
                break;

        }
    }

    private void RevUseResult(string strPacket, ref int iPos)
    {
        mwItemID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
        mbyQuant = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

        if (UIHandle.LotteryForm != null && UIHandle.LotteryForm.GetVisible())
        {
            UIHandle.LotteryForm.ImmediateRewardEffect();
        }
    }

    private void RevInfo(string strPacket, ref int iPos)
    {
        try
        {
            mbyRemainNum = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            // Target time is read before accumulated time because the mwAccTime setter clamps
            // against mwCheckTime and derives the countdown from it.
            mwCheckTime = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
            mwAccTime = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);

            if (UIHandle.LotteryForm != null && UIHandle.LotteryForm.GetVisible())
            {
                UIHandle.LotteryForm.SetRemainPic(mbyRemainNum);
            }
        }
        catch { }

        // Runs whether or not the reads above threw, so the button state is refreshed from
        // whatever fields were set.
        CheckAndSetLotteryBtnActive();
    }

    private void RevAllItemInfo(string strPacket, ref int iPos)
    {
        // The list is rebuilt from scratch. After the sub-command, the packet holds item ID and
        // quantity pairs, read until the string ends.
        m_RewardInfoList.Clear();

        while (iPos < strPacket.Length)
        {
            rRewardInfo TempRewardInfo;
            TempRewardInfo = new rRewardInfo();

            TempRewardInfo.wItemID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
            TempRewardInfo.byQuant = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

            m_RewardInfoList.Add(TempRewardInfo);
        }
    }
    #endregion

    /// <summary>
    /// Clears only the last reward result; the draw count, countdown and reward list keep their
    /// values.
    /// </summary>
    public override void ResetOnLogout()
    {
        mwItemID = 0;
        mbyQuant = 0;
    }

    /// <summary>
    /// Returns 0 when no rewards are known. Otherwise an index outside the list is reset to 0 and
    /// written back through the ref, so a caller can step the index forward and wrap around.
    /// Example: with 8 entries, index 8 becomes 0 and the first item ID is returned.
    /// </summary>
    public ushort GetRewardID(ref int iAryIdx)
    {
        if (m_RewardInfoList.Count == 0)
        {
            return 0;
        }
        else
        {
            if (iAryIdx < 0)
            {
                iAryIdx = 0;
            }
            if (iAryIdx >= m_RewardInfoList.Count)
            {
                iAryIdx = 0;
            }

            return m_RewardInfoList[iAryIdx].wItemID;
        }
    }

	public void FreshLotteryBtnPicStatus()
    {
        if (UIHandle.MainForm != null)
        {
            if (mbyRemainNum == 0)
            {
                UIHandle.MainForm.SetDarkLotteryBtnPic();
            }
            else
            {
                UIHandle.MainForm.SetLightLotteryBtnPic();
            }

            UIHandle.MainForm.SetLotteryBtnRedHint((mbyRemainNum > 0), mbyRemainNum);
            UIHandle.MainForm.SetLotteryRemainInfo(string.Empty);
        }
    }

    public bool CheckRemainNum()
    {
        return mbyRemainNum > 0;
    }

    /// <summary>
    /// Looks up the bit ID of mission C_FirstMissionID and its current status, then hands both to
    /// the overload, so the overload's mission-index check matches.
    /// </summary>
    public void CheckAndSetLotteryBtnActive()
    {
        ushort wMissionIdx = DataMgrs.MarkData.FindOne(C_FirstMissionID).BitID;
        byte byVal = (byte)GameManager.HumManage.DetectBitMission((ushort)wMissionIdx);//必須轉95範圍否則RevHumMission已斷開(回傳回來的編號是95範圍，因為Server端寫死)                  

        CheckAndSetLotteryBtnActive(wMissionIdx, byVal);
    }

    /// <summary>
    /// Acts only when the first lottery mission reports value 1. The button is shown when the
    /// re-read status is above 0, its animation is set to play twice while draws remain, and the
    /// picture is refreshed last.
    /// </summary>
    public void CheckAndSetLotteryBtnActive(ushort wMissionIdx, byte byVal)
    {
        ushort wFirstMissionIdx = DataMgrs.MarkData.FindOne(C_FirstMissionID).BitID;//第一個符合任務編號，其餘舊檔皆不理

        if (wFirstMissionIdx != wMissionIdx) return;
        if (byVal != 1) return;

        //不能用傳進來的值byVal判斷，因為有可能1>2>0>3這樣跑，所以才重進來檢查會顯示開啟按鈕的條件
        byte byStatus = (byte)GameManager.HumManage.DetectBitMission((ushort)wFirstMissionIdx);//必須轉95範圍否則RevHumMission已斷開
        bool bActive = (byStatus > 0);//0(未開始)代表未完成

        if (UIHandle.MainForm != null)
        {
            UIHandle.MainForm.SetLotteryBtnActive(bActive);

            if (mbyRemainNum > 0)
            {
                UIHandle.MainForm.SetLotteryBtnAnimPlayTimes(2);
            }
        }

        FreshLotteryBtnPicStatus();
    }

    /// <summary>
    /// The countdown runs only while the held draw count is below this.
    /// </summary>
    public const byte C_MaxRemainNum = 3;
    /// <summary>
    /// Default countdown target in minutes, used at start and whenever the server sends zero.
    /// </summary>
    private const ushort C_MinsPerUnit = 180;
    private const ushort C_FirstMissionID = 12051;


    private ushort m_wItemID = 0;
    private byte m_byQuant = 0;
    private byte m_byRemainNum = 0;
    private ushort m_wAccTime = 0;
    private ushort m_wCheckTime = 0;

    private byte m_byRemainHours = 0;
    private byte m_byRemainMins = 0;
    private byte m_byRemainSecs = 0;

    private System.DateTime m_CheckTime = DateTime.Now;

    private List<rRewardInfo> m_RewardInfoList = new List<rRewardInfo>();
    public struct rRewardInfo
    {
        public ushort wItemID;
        public byte byQuant;
    }
}
