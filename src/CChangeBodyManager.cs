/*
 * Client side of a body-change feature. UseChangeTool and UnChangeBody run the same chain of
 * player-state and scene checks and, if all pass, send message 23/114 with a leading subcommand
 * byte. Answers come back through RevServerMsg, which reads a selector byte and hands the packet
 * and its read position to SetStatus, RevResult or ShowMsg. IsChangeStus on the in-game player is
 * the shared state: SetStatus writes it, and Acquire_Yes and UseChangeTool read it to choose which
 * request to send or whether to ask for confirmation first.
 */
using UnityEngine;
using Game.Connect;
using Game.Logic;
using Game.Type;
using Game.Data;
using Game.Utility;

public class CChangeBodyManager : MonoBehaviour
{
    /// <summary>
    /// Inventory slot chosen in UseChangeTool, kept so the confirmation callback Acquire_Yes2 can
    /// send it; reset to 0 after sending.
    /// </summary>
    private byte m_byUseNo = 0;

    //--------------------------------------
    //卸下變身
    public void UnChangeBody()
    {
        // Guards run in order, and the first failing one shows its short message and stops, so
        // only one reason is shown even when several apply.
        if (WL.InGamePlayer == null) { return; }
        if (WL.IsFighting)
        {
            UIHandle.AC_shortMsgForm.showMsg("戰鬥中無法使用", 2.0f);
            return;
        }
        if (WL.InGamePlayer.isDoBathinHome)
        {
            UIHandle.AC_shortMsgForm.showMsg("洗澡中，不可使用", 2.0f);
            return;
        }
        if (WL.InGamePlayer.isDoBathSpring)
        {
            UIHandle.AC_shortMsgForm.showMsg("洗澡中，不可使用", 2.0f);
            return;
        }
        if (CMap.GetBlock(WL.InGamePlayer.MapX, WL.InGamePlayer.MapY) == E_Block.Water)
        {
            UIHandle.AC_shortMsgForm.showMsg("泡水中，不可使用", 2.0f);
            return;
        }
        if (WL.InGamePlayer.isTrafficTool == E_TrafficUse.Use)
        {
            UIHandle.AC_shortMsgForm.showMsg("搭乘交通工具，不可使用", 2.0f);
            return;
        }
        if (WL.InGamePlayer.isRiding)
        {
            UIHandle.AC_shortMsgForm.showMsg("騎乘寵物，不可使用", 2.0f);
            return;
        }
        if (WL.InGamePlayer.SitHomeIdx != 0)
        {
            UIHandle.AC_shortMsgForm.showMsg("不可使用變身", 2.0f);
            return;
        }

        // Same scene and floor exclusion as in Acquire_Yes and UseChangeTool; all three must be
        // changed together.
        if (WL.InGamePlayer.SceneNum == 10085 || WL.InGamePlayer.SceneNum == 10079 || WL.InGamePlayer.NowFloorIdx == 4)
        {
            UIHandle.AC_shortMsgForm.showMsg("此場景不可使用", 2.0f);
            return;
        }

        // Subcommand byte 2 with no further data; UseChangeTool sends byte 1 plus a slot, and
        // Acquire_Yes sends byte 3 or 4.
        WL.GameManager.FConnect.SedMessage(23, 114, CBaseConnect.ByteToChar(2));
    }
    public void RevResult(string strPacket, ref int iPos)
    {
        if (WL.InGamePlayer == null) { return; }
        // Remaining time arrives as a word in minutes; zero means there is nothing to report, so
        // the method returns without a message.
        ushort sTime = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
        if (sTime == 0) { return; }
        // Splits the minutes into hours and minutes: 125 gives hour 2, min 5 and a text with both
        // parts, while 45 gives hour 0 and only the minute part.
        int hour = sTime / 60;
        int min = sTime % 60;
        string time = string.Empty;
        if (hour > 0) { time = "變身時間剩餘: " + hour + "小時" + min + "分鐘"; }
        else { time = "變身時間剩餘: " + min + "分鐘"; }
        // When the main form's power list is open, the text goes into it as a BodyOff entry;
        // otherwise it is shown as a two-second short message.
        if (UIHandle.MainForm != null && UIHandle.MainForm.IsShowPowerList) { UIHandle.MainForm.AddPowerUpList(E_PowerType.BodyOff, time); }
        else { UIHandle.AC_shortMsgForm.showMsg(time, 2.0f); }
    }
    //------------------------------------
    //卸下變身
    public void Acquire_Yes()
    {
        if (WL.InGamePlayer == null) { return; }
        // The scene restriction applies only at status 2. Status 1 sends byte 4 from any scene,
        // and every other status sends byte 3.
        if (WL.InGamePlayer.IsChangeStus == 2)
        {
            if (WL.InGamePlayer.SceneNum == 10085 || WL.InGamePlayer.SceneNum == 10079 || WL.InGamePlayer.NowFloorIdx == 4)
            {
                UIHandle.AC_shortMsgForm.showMsg("此場景不可使用", 2.0f);
                return;
            }
        }
        if (WL.InGamePlayer.IsChangeStus == 1)
        {
            WL.GameManager.FConnect.SedMessage(23, 114, CBaseConnect.ByteToChar(4));
        }
        else
        {
            WL.GameManager.FConnect.SedMessage(23, 114, CBaseConnect.ByteToChar(3));
        }
    }
    public void Acquire_No()
    {
    }
    //--------------------------------------
    public void ShowMsg(string strPacket, ref int iPos)
    {
        // Codes 1 to 4 each map to one short message; any other value is consumed and shows
        // nothing.
        byte byValue = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
        switch (byValue)
        {
            case 1: UIHandle.AC_shortMsgForm.showMsg("已變身不能使用", 2.0f); break;
            case 2: UIHandle.AC_shortMsgForm.showMsg("不可重複使用", 2.0f); break;
            case 3: UIHandle.AC_shortMsgForm.showMsg("執行變身任務，不可變身", 2.0f); break;
            case 4: UIHandle.AC_shortMsgForm.showMsg("變身中不可使用", 2.0f); break;
        }
    }
    public void SetStatus(string strPacket, ref int iPos)
    {
        if (WL.InGamePlayer == null) { return; }
        // Status 3 stores the same value 2 as status 2 but shows no message. An unknown value
        // leaves IsChangeStus unchanged, yet the power-up list button below is still refreshed.
        byte byValue = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
        switch (byValue)
        {
            case 0:
                WL.InGamePlayer.IsChangeStus = 0;
                UIHandle.AC_shortMsgForm.showMsg("有效時間已到，解除變身", 2.0f); break;
            case 1:
                WL.InGamePlayer.IsChangeStus = 1;
                UIHandle.AC_shortMsgForm.showMsg("變身成功", 2.0f);
                // Only a successful change refreshes the item form's state display.
                UIHandle.UI_ItemForm.OnShowStateChange();
                break;
            case 2:
                WL.InGamePlayer.IsChangeStus = 2;
                UIHandle.AC_shortMsgForm.showMsg("解除變身", 2.0f);
                break;
            case 3:
                WL.InGamePlayer.IsChangeStus = 2;
                break;
        }
        if (UIHandle.MainForm != null) { UIHandle.MainForm.RefreshPowerUpListBtn(); }
    }
    //------------------------------------
    //變身
    public void UseChangeTool(byte byIdx)
    {
        if (WL.InGamePlayer == null) { return; }
        if (WL.IsFighting)
        {
            UIHandle.AC_shortMsgForm.showMsg("戰鬥中無法使用", 2.0f);
            return;
        }
        if (WL.InGamePlayer.isDoBathinHome)
        {
            UIHandle.AC_shortMsgForm.showMsg("洗澡中，不可使用", 2.0f);
            return;
        }
        if (WL.InGamePlayer.isDoBathSpring)
        {
            UIHandle.AC_shortMsgForm.showMsg("洗澡中，不可使用", 2.0f);
            return;
        }
        if (CMap.GetBlock(WL.InGamePlayer.MapX, WL.InGamePlayer.MapY) == E_Block.Water)
        {
            UIHandle.AC_shortMsgForm.showMsg("泡水中，不可使用", 2.0f);
            return;
        }
        if (WL.InGamePlayer.isTrafficTool == E_TrafficUse.Use)
        {
            UIHandle.AC_shortMsgForm.showMsg("搭乘交通工具，不可使用", 2.0f);
            return;
        }
        if (WL.InGamePlayer.isRiding)
        {
            UIHandle.AC_shortMsgForm.showMsg("騎乘寵物，不可使用", 2.0f);
            return;
        }
        if (WL.InGamePlayer.SitHomeIdx != 0)
        {
            UIHandle.AC_shortMsgForm.showMsg("不可使用變身", 2.0f);
            return;
        }
        if (WL.InGamePlayer.SceneNum == 10085 || WL.InGamePlayer.SceneNum == 10079 || WL.InGamePlayer.NowFloorIdx == 4)
        {
            UIHandle.AC_shortMsgForm.showMsg("此場景不可使用", 2.0f);
            return;
        }

        // After the shared guards, the slot must also pass the client lock check and be idle; both
        // of these fail silently.
        if (WL.GameManager.ThingManage.IsClientLockCheck(byIdx, false) != E_Thing_message.None) { return; }
        if (!WL.GameManager.ThingManage.ThingIsIdle(byIdx)) { return; }

        m_byUseNo = byIdx;
        // If a change is already active (nonzero status), the player confirms through the warning
        // dialog, whose callbacks are Acquire_Yes2 and Acquire_No2; otherwise the request goes out
        // at once.
        if (WL.InGamePlayer.IsChangeStus != 0) { UIHandle.WarningMsgForm.showMsg(Acquire_Yes2, Acquire_No2, "變身時間將重新計算，確定使用嗎？"); }
        else
        {
            Acquire_Yes2();
        }
    }
    public void Acquire_Yes2()
    {
        // Subcommand 1 followed by the stored slot index.
        WL.GameManager.FConnect.SedMessage(23, 114, CBaseConnect.ByteToChar(1) + CBaseConnect.ByteToChar(m_byUseNo));
        m_byUseNo = 0;
    }
    public void Acquire_No2()
    {
    }
    public void RevServerMsg(string strPacket, ref int iPos)
    {
        // The selector byte comes first; iPos is passed by reference, so the chosen handler
        // continues reading right after it.
        byte byValue = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
        switch (byValue)
        {
            case 1://更換狀態
                SetStatus(strPacket, ref iPos);
                break;
            case 2://變身卸下
                RevResult(strPacket, ref iPos);
                break;
            case 3://訊息
                ShowMsg(strPacket, ref iPos);
                break;
        }
    }
}
