/*
 * Keeps a local copy of the player's five ability-upgrade values and screens each use of an
 * ability-upgrade item before asking the game server to apply it. UseAbilityUpgradeItem runs a
 * chain of guards, resolves a random-kind item to an ability still under the 200 cap, then sends
 * only the item's grid index. The server answers through RevPacketFromGS, either with kind and
 * value pairs that refresh the cache or with a result shown as a short notice.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Connect;
using Game.Type;
using Game.Logic;
using Game.Data;
using static WL;

public class CUpgradeAbilityManage : CBaseManage
{
    public const byte C_AbilityKind = 5;
    public const byte C_MaxAbilityValue = 200;

    private readonly string C_UseItemSound = "wav0150";

    // 道具用
    private byte[] m_AbilityUpgradeList = new byte[(int)(C_AbilityKind + 1)];

    public override void ResetOnLogout()
    {
        ClearAbilityUpgradeList();
    }

    private void ClearAbilityUpgradeList()
    {
        for (int i = 0; i < m_AbilityUpgradeList.Length; ++i)
        {
            m_AbilityUpgradeList[i] = 0;
        }
    }

    /// <summary>
    /// 指定的能力是否為可能的范围内
    /// </summary>
    /// <param name="eAbilityKind"></param>
    /// <returns></returns>
    private bool CheckeAbilityKind(E_AbilityKind eAbilityKind)
    {
        // Accepts any kind other than None whose byte value is at most C_AbilityKind. This also
        // keeps the kind inside the six-slot m_AbilityUpgradeList.
        bool bIsEffective = false;

        if ((byte)eAbilityKind == (byte)E_AbilityKind.E_AbilityKind_None)
        {
            return bIsEffective;
        }

        if ((byte)eAbilityKind > C_AbilityKind)
        {
            return bIsEffective;
        }

        return true;
    }

    /// <summary>
    /// 当道具的能力是全能力提升时，随机指定其中一个能力提升
    /// </summary>
    /// <returns></returns>
    private E_AbilityKind DoRandomAbilityKind()
    {
        E_AbilityKind eAbilityKind = E_AbilityKind.E_AbilityKind_None;
        byte byValue = 0;

        int iAbilityKind = 0;         /// 0 = 沒有、1 = 攻、2 = 防、3 = 法攻、4 = 法防、5 = 速  

        // (1 <= i <= 5 ==> 以枚舉順序)
        List<E_AbilityKind> AbilityKindList = new List<E_AbilityKind>();
        AbilityKindList.Clear();

        // Collects each kind from ATK to SPD whose cached value is below C_MaxAbilityValue, then
        // picks one uniformly, since Random.Range with int bounds excludes the upper bound.
        // Example: if only ATK is at 200, one of the other four is chosen; if all five are at 200,
        // None is returned.
        for (int i = (int)E_AbilityKind.E_AbilityKind_ATK; i <= (int)E_AbilityKind.E_AbilityKind_SPD; ++i)
        {
            byValue = GetAbilityValue((E_AbilityKind)i);

            if (byValue < C_MaxAbilityValue)
            {
                AbilityKindList.Add((E_AbilityKind)i);
            }
        }

        if (AbilityKindList.Count > 0)
        {
            iAbilityKind = Random.Range(0, AbilityKindList.Count);
            eAbilityKind = AbilityKindList[iAbilityKind];
        }

        AbilityKindList = null;

        return eAbilityKind;
    }

    /// <summary>
    /// 傳入能力枚舉，回傳目前數值
    /// </summary>
    /// <param name="eAbilityKind"></param>
    /// <returns></returns>
    public byte GetAbilityValue(E_AbilityKind eAbilityKind)
    {
        // Invalid kinds read as 0, the same as a kind never upgraded.
        byte byVal = 0;

        // 確認能力數值可以使用
        if (!CheckeAbilityKind(eAbilityKind))
        {
            return byVal;
        }

        return m_AbilityUpgradeList[(int)eAbilityKind];
    }

    /// <summary>
    /// 使用 能力提升道具
    /// c_s86(使用此道具、檢查是不是高於指定的提升值)，收s_85(使用後結果)
    /// </summary>
    /// <param name="byThingGridIdx">道具指定位置</param>
    public void UseAbilityUpgradeItem(byte byThingGridIdx)
    {
        // The guards stop either silently or with a short notice. The player must exist, the item
        // form's currentPlayer must not be above 0, and the grid index must be 1 to 50. The slot
        // must also be unlocked and idle, and the player must not be fighting.
        ushort wItemID = 0;
        byte byItemValue = 0;
        byte byAbilityValue = 0;
        E_AbilityKind eAbilityKind = E_AbilityKind.E_AbilityKind_None;


        Cplayer humplayer = WL.InGamePlayer;
        if (humplayer == null)
        {
            return;
        }

        if (UIHandle.UI_ItemForm != null && UIHandle.UI_ItemForm.currentPlayer > 0)
        {
            UIHandle.AC_shortMsgForm.showMsg("不適用此道具", 1.0f);
            return;
        }

        if (byThingGridIdx == 0)
        {
            return;
        }

        if (byThingGridIdx > 50)
        {
            return;
        }

        if (GameManager == null)
        {
            return;
        }

        if (GameManager.ThingManage == null)
        {
            return;
        }

        if (GameManager.ThingManage.IsClientLockCheck(byThingGridIdx, true) != E_LockStatus.E_Unlocked)
        {

            return;
        }

        if (!GameManager.ThingManage.ThingIsIdle(byThingGridIdx))
        {
            UIHandle.AC_shortMsgForm.showMsg("物品鎖定中,無法執行操作", 1.0f);
            return;
        }

        if (IsFighting)
        {
            UIHandle.AC_shortMsgForm.showMsg("戰鬥中不可使用", 1.0f);
            return;
        }

        // 確認道具
        wItemID = humplayer.Thing[(int)byThingGridIdx].ID;
        byItemValue = humplayer.Thing[(int)byThingGridIdx].Quant;

        if (wItemID == 0)
        {
            return;
        }

        if (byItemValue == 0)
        {
            return;
        }

        // 確認是不是可以使用的新道具
        if (!DataMgrs.ItemData.IsAbilityUpgradeItem(wItemID))
        {
            return;
        }

        // 讀出道具檔的 能力提升的類型
        eAbilityKind = DataMgrs.ItemData.GetAbilityKind(wItemID);
        // The resolved kind only serves the local cap check below; the packet sent does not carry
        // it.
        if (eAbilityKind == E_AbilityKind.E_AbilityKind_Random)
        {
            eAbilityKind = DoRandomAbilityKind();

            if (eAbilityKind == E_AbilityKind.E_AbilityKind_None)
            {
                UIHandle.AC_shortMsgForm.showMsg("全部能力已提升到上限，無法使用", 1.0f);
                return;
            }
        }

        // 確認能力數值可以使用
        if (!CheckeAbilityKind(eAbilityKind))
        {
            return;
        }

        // 得到道具名稱
        string acItemName = DataMgrs.ItemData.GetName(wItemID);

        // 得到傳入的能力目前數值
        byAbilityValue = GetAbilityValue(eAbilityKind);

        if (byAbilityValue >= C_MaxAbilityValue)
        {
            UIHandle.AC_shortMsgForm.showMsg(string.Format("{0:G}已達使用最大上限，無法使用", acItemName), 1.0f);
            return;
        }

        // 送出指定道具(使用此道具、檢查是不是高於指定的提升值)
        string strThingGridIdx = CBaseConnect.ByteToChar(byThingGridIdx);
        // The grid index goes out under the Upgrade command's Use sub-command. The use sound plays
        // right after, before any server reply.
        GameManager.FConnect.SedMessage((byte)E_NetCmd.E_NetCmd_Upgrade, (byte)E_UpgradeCmdSend.E_UpgradeCmd_Use, strThingGridIdx);

        // 使用成功音效
        WL.PlaySEB(C_UseItemSound);
    }

    /// <summary>
    /// iPos is a value parameter and is reset to 0, so reading always starts at the first character
    /// of strPacket, whatever the caller passed.
    /// </summary>
    public void RevPacketFromGS(string strPacket, int iPos)
    {
        iPos = 0;

        byte bySubCmder = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

        switch (bySubCmder)
        {
            // (S_大類: 184) 能力提升系統
            case (byte)E_UpgradeCmdRev.E_UpgradeCmd_AbilityValue:
                RevAbilityValue(strPacket, ref iPos);
                break;

            // (S_次類: 3) 傳回提升能力的訊息
            case (byte)E_UpgradeCmdRev.E_UpgradeCmd_Msg:
                RevMsg(strPacket, ref iPos);
                break;
        }
    }

    private void RevAbilityValue(string strPacket, ref int iPos)
    {
        E_AbilityKind eAbilityKind = E_AbilityKind.E_AbilityKind_None;
        byte byAbilityValue = 0;

        // Reads kind and value byte pairs until the packet ends; SetAbilityValue drops pairs with
        // invalid kinds.
        while (iPos < strPacket.Length)
        {
            eAbilityKind = (E_AbilityKind)CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
            byAbilityValue = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

            SetAbilityValue(eAbilityKind, byAbilityValue);
        }
    }

    private void RevMsg(string strPacket, ref int iPos)
    {
        // c_s86所傳出的結果
        E_AbilityKind eAbilityKind = (E_AbilityKind)CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        byte byValue = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);


        string acShowMsg = string.Empty;

        // Kinds outside ATK to SPD show no notice.
        switch (eAbilityKind)
        {
            case E_AbilityKind.E_AbilityKind_ATK:
                acShowMsg = "ATK提升{0:D}";
                break;

            case E_AbilityKind.E_AbilityKind_DEF:
                acShowMsg = "DEF提升{0:D}";
                break;

            case E_AbilityKind.E_AbilityKind_MATK:
                acShowMsg = "MATK提升{0:D}";
                break;

            case E_AbilityKind.E_AbilityKind_MDEF:
                acShowMsg = "MDEF提升{0:D}";
                break;

            case E_AbilityKind.E_AbilityKind_SPD:
                acShowMsg = "SPD提升{0:D}";
                break;

            default:
                return;
        }

        // 跑馬燈顯示訊息
        UIHandle.AC_shortMsgForm.showMsg(string.Format(acShowMsg, byValue), 1.0f);
    }


    /// <summary>
    /// Invalid kinds are ignored, so no write lands outside the array.
    /// </summary>
    private void SetAbilityValue(E_AbilityKind eAbilityKind, byte byVal)
    {
        // 確認能力數值可以使用
        if (!CheckeAbilityKind(eAbilityKind))
        {
            return;
        }

        m_AbilityUpgradeList[(int)eAbilityKind] = byVal;
    }
}
