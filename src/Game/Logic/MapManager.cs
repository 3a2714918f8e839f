/*
 * Caches the contents of lucky-bag items as the server sends them, with a version number for each
 * bag. SendCheckLuckyBagVer sends a bag's item ID with its cached version, or 0 when nothing is
 * cached. Packets passed to RevCommand with action type 2 go to RevLuckyBagData, which replaces
 * the cache entry and then opens the bag in the shop form. GetBagItmeList later serves the stored
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Connect;
using Game.Utility;

/// <summary>
/// One cached bag: its version and its contents, each stored as ItemID * 1000 + count. As a struct
/// its default ItemList is null, so Create must run before any entry is added.
/// </summary>
public struct TOneBagItemInfo
{
    public ushort ItemID;
    public byte Version;
    public List<int> ItemList;
    public void Create()
    {
        ItemID = 0;
        Version = 0;
        ItemList = new List<int>();
    }
}

public class CLuckyBagManager : MonoBehaviour
{
    private Dictionary<ushort, TOneBagItemInfo> m_LuckyBagList = new Dictionary<ushort, TOneBagItemInfo>();
    public CLuckyBagManager()
    {
    }
    // Use this for initialization
    void Start()
    {

    }
    public void RevCommand(string strPacket, ref int iPos)
    {
        // Steps back one byte so the action type just before iPos is read again; the read then
        // moves iPos past it.
        iPos = iPos - (sizeof(byte));
        byte ActionType = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
        // Only action 2 is handled; any other value is ignored.
        switch (ActionType)
        {
            case 2:
                {
                    RevLuckyBagData(strPacket, ref iPos);
                }
                break;
        }
    }
    private void RevLuckyBagData(string strPacket, ref int iPos)
    {
        ushort BagItemID = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
        // If the packet ends right after the bag ID, the cached entry stays as it was, but the
        // shop form is still told to open the bag.
        if (iPos < strPacket.Length)
        {
            if (m_LuckyBagList.ContainsKey(BagItemID))
            {
                // Removing the key first keeps the Add at the end from throwing when the key is
                // already present.
                this.m_LuckyBagList.Remove(BagItemID);
            }
            TOneBagItemInfo OneItem = new TOneBagItemInfo();
            OneItem.Create();
            byte ver = (byte)(CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos));
            OneItem.Version = ver;
            OneItem.ItemList.Clear();
            // The rest of the packet is read as word/byte pairs until its end.
            while (iPos < strPacket.Length)
            {
                ushort ItemID = CBaseConnect.PacketReadOne<UInt16>(strPacket, ref iPos, 0);
                byte ItemNum = CBaseConnect.PacketReadOne<Byte>(strPacket, ref iPos, 0);
                // A byte count is at most 255, so it fits below the thousands. For example, item
                // 12 with count 3 gives 12003, and ID 65535 with count 255 still fits in an int.
                int ID = ItemID * 1000 + ItemNum;
                // A repeated pair is dropped, and a warning is logged only in debug builds.
                if (OneItem.ItemList.Contains(ID) == false)
                {
                    OneItem.ItemList.Add(ID);
                }
                else
                {
                    if (WL.IsDebug)
                    {
                        WL.DebugLog.AddWarningLog("福袋物品ID重複! 福袋ID:" + BagItemID + " 物品ID:" + ItemID);
                    }
                }
            }
            m_LuckyBagList.Add(BagItemID, OneItem);
        }

        if (Game.Logic.UIHandle.UI_ShopForm != null)
        {
            Game.Logic.UIHandle.UI_ShopForm.OpenBag(BagItemID);
        }
    }
    public void SendCheckLuckyBagVer(ushort wItemID)
    {
        // Items that are not lucky bags send nothing.
        if (Game.Data.DataMgrs.ItemData.IsLuckyBag(wItemID) == false)
        {
            return;
        }
        byte wVer = 0;
        if (m_LuckyBagList.ContainsKey(wItemID))
        {
            wVer = m_LuckyBagList[wItemID].Version;
        }
        WL.GameManager.FConnect.SedMessage(91, 1, CBaseConnect.WordToChar(wItemID) + CBaseConnect.ByteToChar(wVer));
    }
    public List<int> GetBagItmeList(ushort wItemID)
    {
        if (m_LuckyBagList.ContainsKey(wItemID) == false)
        {
            return null;
        }
        // Returns the cached list itself, not a copy, so changes made by the caller alter the
        // cache.
        return m_LuckyBagList[wItemID].ItemList;
    }
}
