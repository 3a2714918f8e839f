/*
 * Keeps the client's copy of the furniture in a house scene and of the crafting queue, and updates
 * both from server packets. RevMsg decodes furniture packets into FurnitureAry, which holds one
 * record per furniture index from 1 to 130. AddUtensil turns each floor-standing record on the
 * current floor into a TGdUtensil in UtensilAry, cloned from a template kept in slot 0. The drop
 * handlers check a user's drag-and-drop, keep the indices involved in the MsgIdx fields and send a
 * request over FConnect; the server's answer comes back through RevMsg. RevMakeMsg drives crafting
 * through MakingThingAry slots 1 to 5 and InGamePlayer.MakingIdxList, with PCMake_CheckNext
 * chaining into DoContinueMaking. The arrays are created in Start, so any handler that indexes
 * them needs Start to have run first.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Game.Const;
using Game.Connect;
using Game.Data;
using static Game.Data.DataMgrs;
using Game.Logic;
using static Game.Logic.Flags;
using static Game.Logic.UIHandle;
using Game.Type;
using Game.Utility;
using UnityEngine;
using static WL;

public partial class CUtensilManage : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; any earlier instance is destroyed there, so only the newest component is
    /// reachable through this field.
    /// </summary>
    public static CUtensilManage Instance = null;

    /// <summary>
    /// Filled by RevMsg kind 4 from the house list packet. isOwner compares it with the local
    /// player's ID.
    /// </summary>
    public int OwnerId;

    /// <summary>
    /// Raised by DoAbortMaking while its confirmation dialog is open and set back to 0 by either
    /// answer.
    /// </summary>
    public byte MsgStep;

    /// <summary>
    /// Six entries, but only slots 1 to 5 are used: every packet handler rejects an index above 5,
    /// and the search helpers start at 1.
    /// </summary>
    public rMakingThingData[] MakingThingAry;

    /// <summary>
    /// Holds the source index of a pending request (furniture index or bag slot) between the drop
    /// check and the confirmed send in DoOkRecycle or DoOkItemRecycel.
    /// </summary>
    public ushort MsgIdx1;

    /// <summary>
    /// Holds either the target furniture index of a pending drop or the crafting slot that pause,
    /// abort and continue send to the server.
    /// </summary>
    public ushort MsgIdx2;

    /// <summary>
    /// Quantity of the bag item waiting to be recycled; the drop path sets it to 0 for furniture
    /// recycling.
    /// </summary>
    public ushort MsgIdx3;

    /// <summary>
    /// 1 when the dragged item is of kind GarageSpace, otherwise 0. DoOkItemRecycel uses it to
    /// choose the request it sends and the message it shows.
    /// </summary>
    public ushort MsgIdx4;

    /// <summary>
    /// 0 when no blueprint was found, 1 when it was found among the player's items, 2 when it was
    /// found in the bank. It is sent with the make request.
    /// </summary>
    public byte BluePrintKind;

    /// <summary>
    /// Slot of the blueprint in whichever store BluePrintKind names. It stays 0 when nothing was
    /// found.
    /// </summary>
    public byte BluePrintIdx;

    /// <summary>
    /// Only cleared in this code, when RevMakeMsg receives a completion, and it is cleared there
    /// before the slot index is checked.
    /// </summary>
    public bool bWaitRespond;

    /// <summary>
    /// 51 entries indexed by the store index 0 to 50 sent by the server. A Furidx of 0 marks an
    /// item kept in storage without a cupboard link.
    /// </summary>
    public rSaveInFurItem[] SIFItemary;

    /// <summary>
    /// Indexes gFurConst.SizeKindToValidRect in DropItemToFloor to find the wall column. Clear
    /// resets it to 0.
    /// </summary>
    public byte HomeSceneSize;

    public byte OldHomeSceneSize;

    /// <summary>
    /// Last floor style received in RevMsg kind 14. It is stored even when no house manager exists
    /// to build it.
    /// </summary>
    public ushort wFloorID;

    /// <summary>
    /// Last wall style received in RevMsg kind 15, kept the same way as wFloorID.
    /// </summary>
    public ushort wWallID;

    /// <summary>
    /// 131 slots. Slot 0 holds the template component added to the furniture root by FindEmpty, and
    /// slots 1 to 130 hold clones; a null slot is free.
    /// </summary>
    private TGdUtensil[] m_UtensilAry;

    /// <summary>
    /// Indexed directly by the server's furniture index (1 to 130). Because the elements are
    /// structs, an empty index is a default record whose ID is 0.
    /// </summary>
    private rdRE_Furniture[] m_FurnitureAry;

    /// <summary>
    /// Seven slots indexed by the NPC store slot 0 to 6 from packets 43, 44 and 58.
    /// </summary>
    private rSaveInFurFNpcBuf[] m_SIFFNpcAry;

    public TGdUtensil[] UtensilAry
    {
        get
        {
            return m_UtensilAry;
        }
        set
        {
            m_UtensilAry = value;
        }
    }

    /// <summary>
    /// The setter is private, so only this class can replace the array. Other code can still write
    /// single records through the indexer, as DropItemToFloor does here with FloorIdx.
    /// </summary>
    public rdRE_Furniture[] FurnitureAry
    {
        get
        {
            return m_FurnitureAry;
        }
        private set
        {
            m_FurnitureAry = value;
        }
    }

    /// <summary>
    /// Replaced only inside this class; its elements are written in place by the NPC bed packets.
    /// </summary>
    public rSaveInFurFNpcBuf[] SIFFNpcAry
    {
        get
        {
            return m_SIFFNpcAry;
        }
        private set
        {
            m_SIFFNpcAry = value;
        }
    }

    /// <summary>
    /// Destroys an older instance before taking over, so a reloaded house scene does not leave two
    /// managers receiving packets.
    /// </summary>
    private void Awake()
    {
        if (Instance != null)
        {
            g_Func.DestroyAndGC(Instance);
        }
        Instance = this;
    }

    /// <summary>
    /// Allocates every array with one extra slot, so the 1-based indices used everywhere (1 to 130,
    /// 1 to 5, 0 to 50, 0 to 6) map straight onto array positions.
    /// </summary>
    private void Start()
    {
        m_UtensilAry = new TGdUtensil[131];
        MakingThingAry = new rMakingThingData[6];
        SIFItemary = new rSaveInFurItem[51];
        m_FurnitureAry = new rdRE_Furniture[131];
        m_SIFFNpcAry = new rSaveInFurFNpcBuf[7];
        // Lets an open house form update its computer button now that the crafting slots exist.
        if ((bool)CHouseForm.Instance)
        {
            CHouseForm.Instance.RefreshBtnComputer();
        }
    }

    /// <summary>
    /// Clears the singleton only if it still points here; an older instance destroyed by a newer
    /// Awake must not null out its replacement. The arrays are dropped so that stale state cannot
    /// be used.
    /// </summary>
    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
        m_UtensilAry = null;
        MakingThingAry = null;
        SIFItemary = null;
        m_FurnitureAry = null;
        m_SIFFNpcAry = null;
    }

    /// <summary>
    /// Dispatches one furniture packet by Kind. Each case reads its fields from Data in packet
    /// order, moving iPos forward, so the order of reads must match the server layout exactly. A
    /// case that breaks early leaves the rest of its fields unread.
    /// </summary>
    public void RevMsg(string Data, ref int iPos, byte Kind)
    {
        // Outside a furniture scene only the storage-box result (57) and the NPC store entry (58)
        // are handled; every other kind is ignored.
        if (!gGameRuleFunc.IsFurSysSceneNum(InGamePlayer.SceneNum) && Kind != 57 && Kind != 58)
        {
            return;
        }
        // Starts from an initialised record because kind 5 fills only ID and VenderIdx and keeps
        // the rest of this default.
        rdRE_Furniture furRd;
        furRd = new rdRE_Furniture();
        furRd.initial();
        int count;
        // Number of bytes in one marshalled rdRE_Furniture. It is used as the char count of each
        // record read and in the entry count of kind 4; kinds 43 and 58 overwrite it with the size
        // of FNpcRdBuf.
        int size = Marshal.SizeOf(typeof(rdRE_Furniture));
        ushort aFurIdx;
        ushort utensilIdx;
        byte slotIdx;
        byte storeIdx = 0;
        byte npcSlot = 0;
        ushort cupboardFurIdx = 0;
        byte[] src;
        byte[] npcSrc;
        CHouseManager houseManager = GameRootObj.GetComponentInChildren<CHouseManager>();
        FNpcRdBuf npcBuf;
        switch (Kind)
        {
            // Adds or replaces one furniture record and, when the record stands on the floor,
            // builds its visual.
            case 1:
                {
                    aFurIdx = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                    src = (byte[])CBaseConnect.PacketReadOne(Data, E_PacketReadType.eCharArray, ref iPos, size);
                    furRd = g_Func.ByteAryToStruct<rdRE_Furniture>(src);
                    // The index and record are read before this check, so iPos has already moved
                    // past an entry that gets dropped.
                    if (aFurIdx > 130)
                    {
                        break;
                    }
                    // The record is stored before the item check below, so an unknown item ID is
                    // still kept in FurnitureAry even though no visual is built for it.
                    FurnitureAry[(int)aFurIdx] = g_Func.ByteAryToStruct<rdRE_Furniture>(src);
                    if (ItemData.GetOneItem(furRd.ID).ID == 0)
                    {
                        break;
                    }
                    // AddUtensil returns 0 for records on another floor, records inside a
                    // container or in use, or when no slot is free. In that case nothing is placed
                    // on the floor.
                    utensilIdx = AddUtensil(furRd, aFurIdx);
                    if (utensilIdx != 0)
                    {
                        // A new slot is marked on the floor through SetIdxToFloor with its own
                        // index.
                        UtensilAry[(int)utensilIdx].SetIdxToFloor(utensilIdx);
                        UpdateFurAdjPoint(utensilIdx);
                    }
                    else if (FurnitureAry[(int)aFurIdx].UseStatus == 1 && CHouseForm.Instance != null)
                    {
                        // A record with UseStatus 1 has no floor visual, so only the form's
                        // current-item image is refreshed.
                        CHouseForm.Instance.UpdateNowItemImage();
                    }
                    if (GameManager.HouseManager != null && (bool)CHouseForm.Instance)
                    {
                        CHouseForm.Instance.CheckStuff();
                    }
                    break;
                }
            // Removes one furniture index and its visual, then lets the house form recheck its
            // contents.
            case 2:
                aFurIdx = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                DelUtensil(aFurIdx);
                if (GameManager.HouseManager != null && (bool)CHouseForm.Instance)
                {
                    CHouseForm.Instance.CheckStuff();
                }
                break;
            // Moves placed furniture. The utensil whose FurIdx matches is unmarked from the floor
            // with 0, gets new X, Y, Z and Direction, is rebuilt in the same slot and is marked
            // again. If no utensil matches, the coordinates are never read.
            case 3:
                {
                    aFurIdx = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                    for (int i = 1; i <= 130; i++)
                    {
                        if (UtensilAry[i] != null && aFurIdx == UtensilAry[i].FurIdx)
                        {
                            furRd = UtensilAry[i].rdFur;
                            UtensilAry[i].SetIdxToFloor(0);
                            furRd.X = (int)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eInt, ref iPos);
                            furRd.Y = (int)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eInt, ref iPos);
                            furRd.Z = (int)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eInt, ref iPos);
                            furRd.Direction = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                            // The moved record passes through its byte form before it is stored,
                            // the same way kinds 1 and 4 build their records from bytes.
                            src = g_Func.StructToByteAry(furRd);
                            FurnitureAry[(int)aFurIdx] = g_Func.ByteAryToStruct<rdRE_Furniture>(src);
                            // Passing slot i keeps the same GameObject, so AddUtensil only
                            // refreshes its position, direction and sprite.
                            AddUtensil(furRd, aFurIdx, (ushort)i);
                            UtensilAry[i].SetIdxToFloor((ushort)i);
                            break;
                        }
                    }
                    break;
                }
            // Replaces the whole furniture list of the house whose owner ID comes first. After
            // that come entries made of a 2-byte index and one record.
            case 4:
                OwnerId = (int)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eInt, ref iPos);
                // Entry count from the remaining length. For example, if a record were 48 bytes,
                // 250 remaining chars would give 250 / 50 = 5 entries, with any remainder ignored.
                count = (Data.Length - iPos) / (2 + size);
                {
                    // A fresh array means every index missing from the packet ends up as an empty
                    // record with ID 0. No visuals are created here; AddAllUtensil walks this
                    // array to build them.
                    FurnitureAry = null;
                    FurnitureAry = new rdRE_Furniture[131];
                    for (int j = 1; j <= count; j++)
                    {
                        aFurIdx = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                        src = (byte[])CBaseConnect.PacketReadOne(Data, E_PacketReadType.eCharArray, ref iPos, size);
                        furRd = g_Func.ByteAryToStruct<rdRE_Furniture>(src);
                        if (aFurIdx > 130)
                        {
                            continue;
                        }
                        FurnitureAry[(int)aFurIdx] = g_Func.ByteAryToStruct<rdRE_Furniture>(src);
                    }
                    // Only the player's own house counts toward the mission guide's list of
                    // information received.
                    if (OwnerId == InGamePlayer.ID && (bool)GameManager && (bool)GameManager.MissionGuide)
                    {
                        GameManager.MissionGuide.OnCompleteRecvOne(E_PlayerInfoGot.Untensil);
                    }
                    break;
                }
            // Puts a furniture item inside a container. Only the item ID and the container index
            // (VenderIdx) are sent, and the rest of the record keeps the values from initial().
            case 5:
                aFurIdx = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                furRd.ID = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                furRd.VenderIdx = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                // Both indices must fit FurnitureAry before anything is written.
                if (aFurIdx > 130 || furRd.VenderIdx > 130)
                {
                    break;
                }
                // With a nonzero VenderIdx this call builds no visual; the item only exists as a
                // record in its container.
                AddUtensil(furRd, aFurIdx);
                FurnitureAry[(int)aFurIdx] = furRd;
                // Links the item into the container's first free content slot and sets the item's
                // VenderIdx.
                AddContentInto(aFurIdx, furRd.VenderIdx);
                // Rebuilds the container's visual in its current slot so it picks up the updated
                // record. When the container has no visual, FindUtensilIdx gives 0 and AddUtensil
                // looks for an empty slot instead.
                AddUtensil(FurnitureAry[(int)furRd.VenderIdx], furRd.VenderIdx, FindUtensilIdx(furRd.VenderIdx));
                if (GameManager.HouseManager != null && (bool)CHouseForm.Instance)
                {
                    CHouseForm.Instance.CheckStuff();
                }
                break;
            // Fills the 50-slot storage grid. The entry count assumes 29 chars per entry after
            // setting 3 aside; a 148-char packet gives (148 - 3) / 29 = 5 entries.
            case 7:
                {
                    count = (Data.Length - 3) / 29;
                    for (int k = 1; k <= count; k++)
                    {
                        slotIdx = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                        ushort number = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                        byte bag = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                        byte weaponBagSlot = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                        byte armorBagSlot = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                        byte respectBagSlot = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                        int status = (int)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eInt, ref iPos);
                        ushort element = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                        ushort elementValue = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                        float durable = (float)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eFloat, ref iPos);
                        byte canUseNum = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                        byte availableNum = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                        ushort durationStartYear = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                        ushort sportPoint = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                        // Storage list entries pass 0 as the last argument, where the single-item
                        // packet of kind 11 reads a byte.
                        UI_StorageGrid50Form.AddGarageItem(number, bag, weaponBagSlot, armorBagSlot, respectBagSlot, status, element, slotIdx, elementValue, durable, canUseNum, availableNum, durationStartYear, sportPoint, 0);
                    }
                    // After the entries comes the index of the furniture the storage grid belongs
                    // to.
                    UI_StorageGrid50Form.m_UseFurIdx = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                    break;
                }
            case 11:
                // C# evaluates arguments left to right, so the reads follow the parameter order.
                // In this layout the slot byte comes right after the element word, which is not
                // where the list entries of kind 7 put it.
                UI_StorageGrid50Form.AddGarageItem((ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos), (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos), (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos), (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos), (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos), (int)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eInt, ref iPos), (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos), (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos), (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos), (float)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eFloat, ref iPos), (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos), (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos), (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos), (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos), (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos));
                break;
            case 13:
                // Removes one storage entry, given by index and slot.
                byte garageIdx = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                byte garageSlot = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                UI_StorageGrid50Form.DelGarageItemIdx(garageIdx, garageSlot);
                break;
            case 14:
                wFloorID = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                if (houseManager != null)
                {
                    // The floor is rebuilt only when a CHouseManager exists under the game root.
                    houseManager.CreateFloor(wFloorID);
                }
                break;
            case 15:
                wWallID = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                if (houseManager != null)
                {
                    houseManager.CreateWall(wWallID);
                }
                break;
            case 17:
                // Moves a stored furniture item back onto the floor; see RevBringUpFur.
                RevBringUpFur(Data, ref iPos);
                break;
            // Stores an item in a storage slot, optionally linked to a cupboard. A cupboard index
            // of 0 means no cupboard; a nonzero index must name a record that IscupboardFur
            // reports as a cupboard.
            case 41:
                cupboardFurIdx = 0;
                slotIdx = 0;
                storeIdx = 0;
                cupboardFurIdx = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                if (cupboardFurIdx > 130 || (cupboardFurIdx != 0 && ItemData.IscupboardFur(FurnitureAry[cupboardFurIdx].ID) <= 0))
                {
                    break;
                }
                slotIdx = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                storeIdx = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                // storeIdx must fit the 51 entries of SIFItemary, and slotIdx may be at most 10.
                // On failure the thing record stays unread.
                if (storeIdx > 50 || slotIdx > 10)
                {
                    break;
                }
                int thingSize = Marshal.SizeOf(typeof(rThingBuf));
                {
                    rThingBuf mRdBuf;
                    mRdBuf = new rThingBuf();
                    mRdBuf.initial();
                    src = (byte[])CBaseConnect.PacketReadOne(Data, E_PacketReadType.eCharArray, ref iPos, thingSize);
                    mRdBuf = g_Func.ByteAryToStruct<rThingBuf>(src);
                    SIFItemary[(int)storeIdx].Furidx = cupboardFurIdx;
                    SIFItemary[(int)storeIdx].FurItemIdx = slotIdx;
                    // The slot is reset and initialised before the decoded record replaces it, so
                    // its final value is exactly mRdBuf.
                    SIFItemary[(int)storeIdx].SaveThingData = default(rThingBuf);
                    SIFItemary[(int)storeIdx].SaveThingData.initial();
                    SIFItemary[(int)storeIdx].SaveThingData = mRdBuf;
                    if (cupboardFurIdx != 0)
                    {
                        // A cupboard's content slot holds the store index into SIFItemary, not a
                        // furniture index, and the storage manager's cupboard view gets the same
                        // item.
                        FurnitureAry[(int)cupboardFurIdx].ContentIdxAry[(int)slotIdx] = storeIdx;
                        GameManager.StorageManager.SetCupBoardItem(slotIdx, mRdBuf);
                    }
                    break;
                }
            // Takes an item out of a storage slot, with the same index checks as kind 41.
            case 42:
                cupboardFurIdx = 0;
                slotIdx = 0;
                storeIdx = 0;
                cupboardFurIdx = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                if (cupboardFurIdx > 130 || (cupboardFurIdx != 0 && ItemData.IscupboardFur(FurnitureAry[cupboardFurIdx].ID) <= 0))
                {
                    break;
                }
                slotIdx = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                storeIdx = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                if (storeIdx > 50 || slotIdx > 10)
                {
                    break;
                }
                // The cupboard link is cleared before the empty check, so an already empty slot
                // still loses its link.
                SIFItemary[(int)storeIdx].Furidx = 0;
                SIFItemary[(int)storeIdx].FurItemIdx = 0;
                if (SIFItemary[(int)storeIdx].SaveThingData.ID == 0)
                {
                    break;
                }
                // Every field of the stored thing is zeroed one by one instead of replacing the
                // record.
                SIFItemary[(int)storeIdx].SaveThingData.HeadIdx = 0;
                SIFItemary[(int)storeIdx].SaveThingData.ID = 0;
                SIFItemary[(int)storeIdx].SaveThingData.Quant = 0;
                SIFItemary[(int)storeIdx].SaveThingData.Damage = 0;
                SIFItemary[(int)storeIdx].SaveThingData.SerialVer = 0;
                SIFItemary[(int)storeIdx].SaveThingData.SerialNo = 0u;
                SIFItemary[(int)storeIdx].SaveThingData.Element = 0;
                SIFItemary[(int)storeIdx].SaveThingData.ElementValue = 0;
                SIFItemary[(int)storeIdx].SaveThingData.UsedKind = 0;
                SIFItemary[(int)storeIdx].SaveThingData.Durable = 0;
                SIFItemary[(int)storeIdx].SaveThingData.Firing = 0;
                SIFItemary[(int)storeIdx].SaveThingData.CanUseNum = 0;
                SIFItemary[(int)storeIdx].SaveThingData.GetItemID = 0;
                SIFItemary[(int)storeIdx].SaveThingData.GetItemQuant = 0;
                FurnitureAry[(int)cupboardFurIdx].ContentIdxAry[(int)slotIdx] = 0;
                GameManager.StorageManager.CupBoardItem[(int)slotIdx].ID = 0;
                GameManager.StorageManager.CupBoardItem[(int)slotIdx].Quant = 0;
                // The cupboard kind picks the grid form to refresh: 2 refreshes the 10-slot form
                // and 1 the 5-slot form; any other value refreshes neither.
                byte cupboardKind = ItemData.IscupboardFur(FurnitureAry[cupboardFurIdx].ID);
                if (cupboardKind == 2)
                {
                    UI_StorageGrid10Form.UpdateItemImage();
                }
                else if (cupboardKind == 1)
                {
                    UI_StorageGrid5Form.UpdateItemImage();
                }
                break;
            // Puts a follower NPC into a bed. isBedFur's result serves as both the bed test (above
            // 0) and the highest accepted slot: a result of 2 accepts slots 0 to 2.
            case 43:
                aFurIdx = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                if (aFurIdx > 130 || ItemData.isBedFur(FurnitureAry[(int)aFurIdx].ID) <= 0)
                {
                    break;
                }
                slotIdx = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                if (slotIdx > ItemData.isBedFur(FurnitureAry[(int)aFurIdx].ID))
                {
                    break;
                }
                npcSlot = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                // npcSlot indexes the seven entries of SIFFNpcAry.
                if (npcSlot > 6)
                {
                    break;
                }
                // From here size is the byte count of one NPC record, replacing the furniture
                // record size set earlier.
                size = Marshal.SizeOf(typeof(FNpcRdBuf));
                npcSrc = (byte[])CBaseConnect.PacketReadOne(Data, E_PacketReadType.eCharArray, ref iPos, size);
                {
                    npcBuf = g_Func.ByteAryToStruct<FNpcRdBuf>(npcSrc);
                    SIFFNpcAry[(int)npcSlot].FurIdx = aFurIdx;
                    SIFFNpcAry[(int)npcSlot].FurFnpcIdx = slotIdx;
                    // A name sent by the server is converted to local text; a missing name is
                    // filled from the NPC data table by the NPC's ID.
                    if (npcBuf.Name != null)
                    {
                        npcBuf.Name = GTransWordsFunc.ToLocalStr(npcBuf.Name);
                    }
                    else
                    {
                        npcBuf.Name = NpcData.GetName(npcBuf.ID);
                    }
                    SIFFNpcAry[(int)npcSlot].saveFNpcData = npcBuf;
                    // The bed's content slot holds the NPC store slot, which ties the bed to
                    // SIFFNpcAry.
                    FurnitureAry[(int)aFurIdx].ContentIdxAry[(int)slotIdx] = npcSlot;
                    // The bed storage form is redrawn only while it is shown.
                    if ((UnityEngine.Object)CBedStorageNpcForm.Instance != null && CBedStorageNpcForm.Instance.gameObject.activeSelf)
                    {
                        CBedStorageNpcForm.Instance.Refresh();
                    }
                    break;
                }
            // Takes an NPC out of a bed into follower slot mIdx. The bed slot must be filled, and
            // both npcSlot and mIdx are read before npcSlot is range checked.
            case 44:
                aFurIdx = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                if (aFurIdx > 130 || ItemData.isBedFur(FurnitureAry[(int)aFurIdx].ID) <= 0)
                {
                    break;
                }
                slotIdx = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                if (slotIdx > ItemData.isBedFur(FurnitureAry[(int)aFurIdx].ID))
                {
                    break;
                }
                if (FurnitureAry[(int)aFurIdx].ContentIdxAry[(int)slotIdx] == 0)
                {
                    break;
                }
                npcSlot = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                byte mIdx = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                if (npcSlot > 6)
                {
                    break;
                }
                {
                    // The saved NPC is copied out before its store entry is reset to default,
                    // because the copy feeds the follower below.
                    npcBuf = SIFFNpcAry[(int)npcSlot].saveFNpcData;
                    SIFFNpcAry[(int)npcSlot].FurIdx = 0;
                    SIFFNpcAry[(int)npcSlot].FurFnpcIdx = 0;
                    SIFFNpcAry[(int)npcSlot] = default(rSaveInFurFNpcBuf);
                    FurnitureAry[(int)aFurIdx].ContentIdxAry[(int)slotIdx] = 0;
                    // The bed and the store entry are already cleared at this point, so a missing
                    // player only skips the follower update.
                    if (InGamePlayer == null)
                    {
                        break;
                    }
                    CFollowNpc followNpc = InGamePlayer.Npc[(int)mIdx];
                    followNpc.ID = npcBuf.ID;
                    followNpc.Name = npcBuf.Name;
                    followNpc.HP = npcBuf.HP;
                    followNpc.SP = npcBuf.SP;
                    followNpc.Int = npcBuf.Int;
                    followNpc.Stg = npcBuf.Stg;
                    followNpc.Con = npcBuf.Con;
                    followNpc.Agi = npcBuf.Agi;
                    followNpc.Wis = npcBuf.Wis;
                    followNpc.Lv = npcBuf.Lv;
                    followNpc.Exp = npcBuf.Exp;
                    followNpc.Die = npcBuf.Died;
                    followNpc.Faith = npcBuf.Faith;
                    followNpc.CanGrow = (E_FollowNpcType)npcBuf.CanGrow;
                    followNpc.SkillPot = npcBuf.SkillPot;
                    // Skills use indices 1 to 3 on both sides.
                    for (int skillIdx = 1; skillIdx <= 3; skillIdx++)
                    {
                        followNpc.Skills[skillIdx] = npcBuf.Skill[skillIdx];
                    }
                    // Each of the six equipment slots is zeroed and then refilled through
                    // FitEquip_FNpc from the saved equipment, so no leftover values stay in the
                    // follower's slots.
                    for (int equipIdx = 1; equipIdx <= 6; equipIdx++)
                    {
                        followNpc.Equips[equipIdx].ID = 0;
                        followNpc.Equips[equipIdx].Damage = 0;
                        followNpc.Equips[equipIdx].Element = 0;
                        followNpc.Equips[equipIdx].ElementValue = 0;
                        followNpc.Equips[equipIdx].MagicSparId = 0;
                        followNpc.Equips[equipIdx].AvailTime = 0.0;
                        followNpc.Equips[equipIdx].BeatLv = 0;
                        followNpc.Equips[equipIdx].Differ = 0;
                        followNpc.Equips[equipIdx].Modeling = 0;
                        followNpc.FitEquip_FNpc(npcBuf.Equip[equipIdx].ID, npcBuf.Equip[equipIdx].Damage, npcBuf.Equip[equipIdx].Element, npcBuf.Equip[equipIdx].ElementValue, npcBuf.Equip[equipIdx].MagicSparId, npcBuf.Equip[equipIdx].AvailTime, npcBuf.Equip[equipIdx].BeatLv, npcBuf.Equip[equipIdx].Differ, npcBuf.Equip[equipIdx].Modeling, false);
                    }
                    followNpc.SportExp = npcBuf.SportExp;
                    followNpc.Degree = npcBuf.Degree;
                    followNpc.PotentialEnergy = npcBuf.PotentialEnergy;
                    // Recomputes the follower's derived values after all raw stats and equipment
                    // are copied in.
                    CFNpcManager.SetFNpcCalParam(mIdx);
                    if ((UnityEngine.Object)CBedStorageNpcForm.Instance != null && CBedStorageNpcForm.Instance.gameObject.activeSelf)
                    {
                        CBedStorageNpcForm.Instance.Refresh();
                    }
                    break;
                }
            case 57:
                // Storage-box results are passed on to the storage manager, which reads the rest
                // of the packet itself.
                GameManager.StorageManager.RevMutiBoxResult(Data, ref iPos);
                break;
            case 58:
                // Fills an NPC store entry like kind 43 but without the bed checks, without the
                // bed's content link and without a form refresh. This kind is also accepted
                // outside furniture scenes.
                aFurIdx = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                slotIdx = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                npcSlot = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                if (npcSlot > 6)
                {
                    break;
                }
                size = Marshal.SizeOf(typeof(FNpcRdBuf));
                npcSrc = (byte[])CBaseConnect.PacketReadOne(Data, E_PacketReadType.eCharArray, ref iPos, size);
                {
                    npcBuf = g_Func.ByteAryToStruct<FNpcRdBuf>(npcSrc);
                    SIFFNpcAry[(int)npcSlot].FurIdx = aFurIdx;
                    SIFFNpcAry[(int)npcSlot].FurFnpcIdx = slotIdx;
                    if (npcBuf.Name != null)
                    {
                        npcBuf.Name = GTransWordsFunc.ToLocalStr(npcBuf.Name);
                    }
                    else
                    {
                        npcBuf.Name = NpcData.GetName(npcBuf.ID);
                    }
                    SIFFNpcAry[(int)npcSlot].saveFNpcData = npcBuf;
                    break;
                }
        }
    }

    /// <summary>
    /// Resets one record to a default struct. The result is never set to true.
    /// </summary>
    public bool DelFur(ushort DelIdx)
    {
        bool result = false;
        FurnitureAry[(int)DelIdx] = new rdRE_Furniture();
        return result;
    }

    /// <summary>
    /// Returns a newly cloned utensil slot between 1 and 130, or 0 when all are taken. The slot is
    /// occupied as soon as it is returned, because the clone is stored right away.
    /// </summary>
    public ushort FindEmpty()
    {
        if (UtensilAry[0] == null)
        {
            // The template is created lazily on the first call. It sits in slot 0 on the house's
            // furniture root and is the source for every clone.
            GameObject gameObject = GameObject.Find("GameRoot/House/Furniture");
            UtensilAry[0] = gameObject.AddComponent<TGdUtensil>();
        }
        ushort result = 0;
        for (int i = 1; i <= 130; i++)
        {
            if (UtensilAry[i] == null)
            {
                UtensilAry[i] = CDupFunc.CloneGameObject<TGdUtensil>(UtensilAry[0].gameObject, new Vector3(0f, 0f));
                result = (ushort)i;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Shortcut for letting AddUtensil pick a free slot.
    /// </summary>
    public ushort AddUtensil(rdRE_Furniture aFurRd, ushort aFurIdx)
    {
        return AddUtensil(aFurRd, aFurIdx, 0);
    }

    /// <summary>
    /// Shortcut that passes true for the fourth parameter.
    /// </summary>
    public ushort AddUtensil(rdRE_Furniture aFurRd, ushort aFurIdx, ushort AddIdx)
    {
        return AddUtensil(aFurRd, aFurIdx, AddIdx, true);
    }

    /// <summary>
    /// Builds or refreshes a utensil for a record and returns its slot, or 0 if nothing was built.
    /// The record must be on the player's current floor, its index must be 1 to 130, it must sit
    /// directly on the floor (VenderIdx 0 and UseStatus 0) and its item ID must be known. AddIdx 0
    /// asks FindEmpty for a new slot.
    /// </summary>
    public ushort AddUtensil(rdRE_Furniture aFurRd, ushort aFurIdx, ushort AddIdx, bool bCheckFurPutKind_4)
    {
        ushort result = 0;
        if (aFurRd.FloorIdx != InGamePlayer.NowFloorIdx)
        {
            return result;
        }
        if (aFurIdx < 1 || aFurIdx > 130)
        {
            return result;
        }
        // Only floor-standing records get a slot. For the others AddIdx is left as passed, but the
        // second floor-standing test below stops them anyway.
        if (aFurRd.VenderIdx == 0 && aFurRd.UseStatus == 0)
        {
            if (AddIdx <= 0)
            {
                AddIdx = FindEmpty();
            }
            if (AddIdx <= 0)
            {
                return result;
            }
        }
        // The item check runs after FindEmpty, so the slot FindEmpty cloned stays filled even when
        // this check ends the call.
        if (ItemData.GetOneItem(aFurRd.ID).ID == 0)
        {
            return result;
        }
        if (aFurRd.VenderIdx == 0 && aFurRd.UseStatus == 0)
        {
            UtensilAry[(int)AddIdx].rdFur = aFurRd;
            UtensilAry[(int)AddIdx].Index = AddIdx;
            UtensilAry[(int)AddIdx].FurIdx = aFurIdx;
            UtensilAry[(int)AddIdx].ID = aFurRd.ID;
            // Clears content slots 1 to 10 of the stall item list on every add or refresh.
            for (int i = 1; i <= 10; i++)
            {
                UtensilAry[(int)AddIdx].FurStallItemary[i] = 0;
            }
            // Grid to screen: one step in X moves 30 right and 15 down, and one step toward lower
            // Y moves 30 right and 15 up. X=0,Y=50 gives (-680,-182), X=1,Y=50 gives (-650,-197)
            // and X=0,Y=49 gives (-650,-167).
            UtensilAry[(int)AddIdx].transform.localPosition = new Vector3(-680 + aFurRd.X * 30 + (50 - aFurRd.Y) * 30, -182 + (50 - aFurRd.Y) * 15 - aFurRd.X * 15);
            UtensilAry[(int)AddIdx].SetDirection(aFurRd.Direction, false);
            // The sprite comes from the item's left-facing picture ID, turned into a string.
            UtensilAry[(int)AddIdx].SetSpriteName(ItemData.GetOneItem(aFurRd.ID).PicLeftId.ToString());
            result = AddIdx;
        }
        return result;
    }

    /// <summary>
    /// Marks every utensil on the current floor, one height layer at a time from Z=1 to Z=4, so
    /// lower pieces are marked before the pieces stacked on them. Utensils with Z outside 1 to 4
    /// are skipped.
    /// </summary>
    public void SetFurIdxToFloor()
    {
        for (int i = 1; i <= 4; i++)
        {
            for (int j = 1; j <= 130; j++)
            {
                if (UtensilAry[j] != null && UtensilAry[j].rdFur.Z == i)
                {
                    if (UtensilAry[j].rdFur.FloorIdx != InGamePlayer.NowFloorIdx)
                    {
                        continue;
                    }
                    UtensilAry[j].SetIdxToFloor((ushort)j);
                }
            }
        }
    }

    /// <summary>
    /// Builds visuals for every non-empty record and then marks them on the floor in layer order.
    /// It does nothing after Clear, which sets FurnitureAry to null.
    /// </summary>
    public void AddAllUtensil()
    {
        if (FurnitureAry == null)
        {
            return;
        }
        for (ushort i = 1; i <= 130; i++)
        {
            if (FurnitureAry[i].ID != 0)
            {
                AddUtensil(FurnitureAry[i], i);
            }
        }
        SetFurIdxToFloor();
    }

    /// <summary>
    /// Resets house data when leaving. FurnitureAry becomes null until a kind 4 list rebuilds it,
    /// so every path that indexes it needs that list to arrive first. UtensilAry is not touched.
    /// </summary>
    public void Clear()
    {
        FurnitureAry = null;
        HomeSceneSize = 0;
        OldHomeSceneSize = 0;
        wFloorID = 0;
        wWallID = 0;
        if (MakingThingAry != null)
        {
            // All six crafting slots are reset, slot 0 included.
            for (int i = 0; i <= 5; i++)
            {
                MakingThingAry[i] = default(rMakingThingData);
            }
        }
        if ((bool)CHouseForm.Instance)
        {
            CHouseForm.Instance.RefreshBtnComputer();
        }
    }

    /// <summary>
    /// Removes one furniture record and its visual. Returns true only when a visual was found and
    /// destroyed, and any exception is caught and yields false.
    /// </summary>
    public bool DelUtensil(ushort aFurIdx)
    {
        bool result = false;
        try
        {
            // The owner cannot remove a piece they are currently bathing in; a short message is
            // shown instead.
            if (isOwner() && InGamePlayer.isDoBathinHome && InGamePlayer.isBathFuridx == aFurIdx)
            {
                AC_shortMsgForm.showMsg("使用中，取消動作", 2f);
                return result;
            }
            if (aFurIdx < 1 || aFurIdx > 130)
            {
                return result;
            }
            // The record is cleared before the visual is looked up, so a record without a visual
            // is still cleared even though the call returns false.
            DelFur(aFurIdx);
            // Utensil slots go up to 130, so the byte cast keeps the value.
            byte utensilIdx = (byte)FindUtensilIdx(aFurIdx);
            if (utensilIdx == 0)
            {
                return result;
            }
            // The floor marking is cleared before the GameObject is destroyed so that no marking
            // refers to a destroyed utensil.
            UtensilAry[utensilIdx].SetIdxToFloor(0);
            g_Func.DestroyAndGC(UtensilAry[utensilIdx].gameObject);
            FurnitureAry[aFurIdx] = new rdRE_Furniture();
            result = true;
        }
        catch
        {
        }
        return result;
    }

    public bool isOwner()
    {
        return OwnerId == InGamePlayer.ID;
    }

    /// <summary>
    /// Always reports true.
    /// </summary>
    public bool ServantMakeFlag()
    {
        return true;
    }

    /// <summary>
    /// Returns the first crafting slot from 1 to 5 whose Id is 0, or 0 when all five are taken.
    /// </summary>
    public byte FindMakingThingAryEmpty()
    {
        byte result = 0;
        for (int i = 1; i <= 5; i++)
        {
            if (MakingThingAry[i].Id == 0)
            {
                result = (byte)i;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Handles crafting packets by aKind: 1 slot list, 2 started, 3 paused, 4 finished, 5
    /// abandoned, 6 to 8 failed for lack of space or at the limit, 9 and 10 clear or set the marked
    /// helper, 11 clears the make-form flag, 16 adds a slot to the queue.
    /// </summary>
    public void RevMakeMsg(string Data, ref int iPos, byte aKind)
    {
        ushort id;
        byte idx;
        int count;
        int extraCount = 0;
        switch (aKind)
        {
            case 1:
                {
                    // Each list entry is 8 bytes (slot byte, ID word, elapsed dword, quantity
                    // byte) after one char set aside; a 25-char packet gives (25 - 1) / 8 = 3
                    // entries. A bad slot index stops the loop.
                    count = (Data.Length - 1) / 8;
                    for (int i = 1; i <= count; i++)
                    {
                        idx = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                        if (idx > 5)
                        {
                            break;
                        }
                        MakingThingAry[idx].Id = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                        MakingThingAry[idx].PassTime = (uint)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eDWord, ref iPos);
                        MakingThingAry[idx].Quant = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                        // The queue keeps each slot index only once.
                        if (!InGamePlayer.MakingIdxList.Contains(idx))
                        {
                            InGamePlayer.MakingIdxList.Add(idx);
                        }
                    }
                }
                if ((bool)CHouseForm.Instance)
                {
                    CHouseForm.Instance.RefreshBtnComputer();
                }
                break;
            case 2:
                // The house form is refreshed before the slot is read, so this happens even if the
                // index check fails.
                if (GameManager.HouseManager != null && (bool)CHouseForm.Instance)
                {
                    CHouseForm.Instance.CheckStuff();
                }
                idx = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                if (idx > 5)
                {
                    break;
                }
                MakingThingAry[idx].bMaking = true;
                // With no marked helper the player crafts in person: the helper reference on the
                // form is cleared, auto play stops and the player sits facing the selected
                // furniture.
                if (InGamePlayer.MarkHuman == 0)
                {
                    if ((bool)(UnityEngine.Object)CHouseForm.Instance)
                    {
                        CHouseForm.Instance.MakeNpc = null;
                    }
                    if (AutoPlay.IsWorking)
                    {
                        UI_AutoPlayForm.DoStopWork();
                    }
                    // If the player is on no home seat, FindUtensilIdx gives 0 and the template's
                    // ID is checked. The two IDs listed leave the player's pose unchanged.
                    if (UtensilAry[FindUtensilIdx(InGamePlayer.SitHomeIdx)].ID != 39105 && UtensilAry[FindUtensilIdx(InGamePlayer.SitHomeIdx)].ID != 39100)
                    {
                        InGamePlayer.Pose_Kind = E_Pose.Sit;
                        if ((bool)GameManager.HouseManager.SelectFurniture)
                        {
                            InGamePlayer.Direction2(GameManager.HouseManager.SelectFurniture.MapX, GameManager.HouseManager.SelectFurniture.MapY);
                        }
                    }
                }
                InGamePlayer.MakingThingIdx = idx;
                InGamePlayer.MakeStartTime = DateTime.Now;
                InGamePlayer.MakeProcessingTime = 0;
                // Required time in seconds for the whole batch. PassTime is in milliseconds: with
                // Timez 3 and Quant 2 the time is 360 s, and a PassTime of 90000 leaves 360 - 90 =
                // 270 s until MakeEndTime.
                InGamePlayer.MakeRequireTime = GetMakeRequireTime(MakingThingAry[idx].Id, MakingThingAry[idx].Quant);
                InGamePlayer.MakeEndTime = DateTime.Now.AddSeconds(InGamePlayer.MakeRequireTime - MakingThingAry[idx].PassTime / 1000u);
                // Items with a build time, and the two listed IDs, close the make form and
                // announce the start; all others send the house form back to its first list tab.
                if (Compound2Data.FindOne(MakingThingAry[idx].Id).Timez > 0 || MakingThingAry[idx].Id == 37002 || MakingThingAry[idx].Id == 38027)
                {
                    if ((bool)(UnityEngine.Object)CHouseForm.Instance)
                    {
                        CHouseForm.Instance.MakeFormDisAppear();
                    }
                    AC_shortMsgForm.showMsg("開始製作" + ItemData.GetName(MakingThingAry[idx].Id), 1.5f);
                }
                else if ((bool)(UnityEngine.Object)CHouseForm.Instance)
                {
                    CHouseForm.Instance.OnList1TagUp(null);
                }
                InGamePlayer.Fag_UseMakeFronm = false;
                // Keeps the running slot so that pause and abort send the right index.
                Instance.MsgIdx2 = idx;
                if ((bool)CComputerForm.Instance)
                {
                    CComputerForm.Instance.SelectBtn[idx].isEnabled = false;
                    CComputerForm.Instance.BtnMakeUp.isEnabled = false;
                    CComputerForm.Instance.BtnPause.isEnabled = true;
                    CComputerForm.Instance.BtnAbortMaking.isEnabled = true;
                    CComputerForm.Instance.BtnCompleteMake.isEnabled = true;
                    CComputerForm.Instance.SetBtnDrag(false);
                }
                break;
            case 3:
                idx = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                if (idx > 5)
                {
                    break;
                }
                // The player stands up only when crafting without a helper, sitting, and not on a
                // home seat.
                if (InGamePlayer.MarkHuman == 0 && InGamePlayer.Pose_Kind == E_Pose.Sit && InGamePlayer.SitHomeIdx == 0)
                {
                    InGamePlayer.Pose_Kind = E_Pose.Stand;
                }
                AC_shortMsgForm.showMsg("暫停製作" + ItemData.GetName(MakingThingAry[idx].Id), 1.5f);
                MakingThingAry[idx].bMaking = false;
                InGamePlayer.MakingThingIdx = 0;
                InGamePlayer.MakeProcessingTime = 0;
                InGamePlayer.MakeRequireTime = 0;
                InGamePlayer.MakeEndTime = DateTime.MinValue;
                // Helper followers whose ID matches the marked helper are hidden, then the mark is
                // cleared.
                for (byte j = 1; j <= 4; j++)
                {
                    if (!(InGamePlayer.GetFollowNpc(j) == null))
                    {
                        if (InGamePlayer.GetFollowNpc(j).ID == InGamePlayer.MarkHumanID)
                        {
                            InGamePlayer.GetFollowNpc(j).Visible = false;
                        }
                    }
                }
                InGamePlayer.MarkHuman = 0;
                InGamePlayer.MarkHumanID = 0;
                // Restores the computer form's idle button state, the opposite of what kind 2 set.
                if ((bool)CComputerForm.Instance)
                {
                    CComputerForm.Instance.SelectBtn[idx].isEnabled = true;
                    CComputerForm.Instance.BtnMakeUp.isEnabled = true;
                    CComputerForm.Instance.BtnPause.isEnabled = false;
                    CComputerForm.Instance.BtnAbortMaking.isEnabled = false;
                    CComputerForm.Instance.BtnCompleteMake.isEnabled = false;
                    CComputerForm.Instance.SetBtnDrag(true);
                }
                break;
            case 4:
                {
                    // Cleared before any check, so even a packet with an invalid slot ends the
                    // wait.
                    bWaitRespond = false;
                    idx = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                    // The second field is the green diamond cost paid to finish; a nonzero cost is
                    // taken off the local balance right away.
                    id = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                    if (idx > 5)
                    {
                        break;
                    }
                    if (InGamePlayer.MarkHuman == 0 && InGamePlayer.Pose_Kind == E_Pose.Sit && InGamePlayer.SitHomeIdx == 0)
                    {
                        InGamePlayer.Pose_Kind = E_Pose.Stand;
                    }
                    InGamePlayer.isActPos = false;
                    if ((bool)CHouseForm.Instance)
                    {
                        extraCount = CHouseForm.Instance.getExtraCount(MakingThingAry[idx].Id);
                    }
                    string text = string.Empty;
                    if (id > 0)
                    {
                        text = "並消耗" + id + "綠鑽";
                        GameManager.ShoppingManager.SavePoint -= id;
                        AC_shortMsgForm.showMsg("剩餘綠鑽:" + GameManager.ShoppingManager.SavePoint, 2f);
                        UI_ShopForm.RefreshPoint();
                    }
                    if (MakingThingAry[idx].Quant == 1)
                    {
                        AC_shortMsgForm.showMsg("製作" + ItemData.GetName(MakingThingAry[idx].Id) + "完成" + text, 1.5f);
                    }
                    else if (MakingThingAry[idx].Quant > 0)
                    {
                        // Shown count is Quant times (MakeNum plus the form's bonus): Quant 2,
                        // MakeNum 3 and bonus 1 show 8 items.
                        AC_shortMsgForm.showMsg("製作" + ItemData.GetName(MakingThingAry[idx].Id) + "" + MakingThingAry[idx].Quant * (Compound2Data.FindOne(MakingThingAry[idx].Id).MakeNum + extraCount) + '個' + "完成" + text, 1.5f);
                    }
                    // The ID is kept before the slot is reset, because the form check below still
                    // needs it.
                    ushort madeId = MakingThingAry[idx].Id;
                    MakingThingAry[idx] = default(rMakingThingData);
                    if (Compound2Data.FindOne(madeId).Timez > 0 || madeId == 37002 || madeId == 38027)
                    {
                        if ((bool)CHouseForm.Instance)
                        {
                            CHouseForm.Instance.MakeFormDisAppear();
                        }
                    }
                    else if ((bool)CHouseForm.Instance)
                    {
                        CHouseForm.Instance.OnList1TagUp(null);
                    }
                    InGamePlayer.MakingThingIdx = 0;
                    InGamePlayer.MakeProcessingTime = 0;
                    InGamePlayer.MakeRequireTime = 0;
                    InGamePlayer.MakeEndTime = DateTime.MinValue;
                    if ((bool)CHouseForm.Instance)
                    {
                        CHouseForm.Instance.RefreshBtnComputer();
                    }
                    // The finished slot leaves the queue first, so PCMake_CheckNext sees only the
                    // slots still waiting.
                    PCMake_ClearOne(idx);
                    PCMake_CheckNext();
                    break;
                }
            case 5:
                idx = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                if (idx > 5)
                {
                    break;
                }
                // The player stands only if the abandoned slot is the one being crafted right now.
                if (InGamePlayer.MakingThingIdx != 0 && InGamePlayer.MakingThingIdx == idx && InGamePlayer.Pose_Kind == E_Pose.Sit && InGamePlayer.SitHomeIdx == 0)
                {
                    InGamePlayer.Pose_Kind = E_Pose.Stand;
                }
                AC_shortMsgForm.showMsg("放棄製作" + ItemData.GetName(MakingThingAry[idx].Id), 1.5f);
                MakingThingAry[idx] = default(rMakingThingData);
                // Timing state is cleared only when the abandoned slot was the active one; another
                // running slot keeps its timers.
                if (InGamePlayer.MakingThingIdx == idx)
                {
                    InGamePlayer.MakingThingIdx = 0;
                    InGamePlayer.MakeProcessingTime = 0;
                    InGamePlayer.MakeRequireTime = 0;
                    InGamePlayer.MakeEndTime = DateTime.MinValue;
                }
                PCMake_ClearOne(idx);
                if ((bool)CHouseForm.Instance)
                {
                    CHouseForm.Instance.RefreshBtnComputer();
                }
                PCMake_CheckNext();
                break;
            // Completion failed because the bag is full, the house is full or the utensil limit is
            // reached. The slot is kept but stopped, and the player always stands.
            case 6:
            case 7:
            case 8:
                {
                    string text2 = string.Empty;
                    idx = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                    if (idx > 5)
                    {
                        break;
                    }
                    InGamePlayer.Pose_Kind = E_Pose.Stand;
                    switch (aKind)
                    {
                        case 6:
                            text2 = "身上空間不足";
                            break;
                        case 7:
                            text2 = "住宅空間不足";
                            break;
                        case 8:
                            text2 = "已達器具上限";
                            break;
                    }
                    text2 = text2 + ", 製作" + ItemData.GetName(MakingThingAry[idx].Id) + "無法完成";
                    AC_shortMsgForm.showMsg(text2, 2.5f);
                    // Elapsed time is set to the full single-batch time in milliseconds. For Quant
                    // 1, a later start computes an end time of now: Timez 5 gives 300000 ms, and
                    // 300 - 300 = 0 s remain.
                    MakingThingAry[idx].PassTime = Compound2Data.FindOne(MakingThingAry[idx].Id).Timez * 60000u;
                    MakingThingAry[idx].bMaking = false;
                    if ((bool)CHouseForm.Instance)
                    {
                        CHouseForm.Instance.MakeFormDisAppear();
                    }
                    InGamePlayer.MakingThingIdx = 0;
                    InGamePlayer.MakeProcessingTime = 0;
                    InGamePlayer.MakeRequireTime = 0;
                    InGamePlayer.MakeEndTime = DateTime.MinValue;
                    if ((bool)CHouseForm.Instance)
                    {
                        CHouseForm.Instance.RefreshBtnComputer();
                        CHouseForm.Instance.OnList1TagUp(null);
                    }
                    if ((bool)CComputerForm.Instance)
                    {
                        CComputerForm.Instance.SelectBtn[idx].isEnabled = true;
                        CComputerForm.Instance.BtnMakeUp.isEnabled = true;
                        CComputerForm.Instance.BtnPause.isEnabled = false;
                        CComputerForm.Instance.BtnAbortMaking.isEnabled = false;
                        CComputerForm.Instance.BtnCompleteMake.isEnabled = false;
                        CComputerForm.Instance.SetBtnDrag(true);
                    }
                    for (byte npcIdx = 1; npcIdx <= 4; npcIdx++)
                    {
                        if (!(InGamePlayer.GetFollowNpc(npcIdx) == null))
                        {
                            if (InGamePlayer.GetFollowNpc(npcIdx).ID == InGamePlayer.MarkHumanID)
                            {
                                InGamePlayer.GetFollowNpc(npcIdx).Visible = false;
                            }
                        }
                    }
                    InGamePlayer.MarkHuman = 0;
                    InGamePlayer.MarkHumanID = 0;
                    break;
                }
            case 9:
                // Hides every follower that is the marked helper and puts its shown model into the
                // standing pose before the mark is cleared.
                for (byte k = 1; k <= 4; k++)
                {
                    if (!(InGamePlayer.GetFollowNpc(k) == null))
                    {
                        if (InGamePlayer.GetFollowNpc(k).ID == InGamePlayer.MarkHumanID)
                        {
                            InGamePlayer.GetFollowNpc(k).Visible = false;
                            if ((bool)InGamePlayer.GetFollowNpc(k).CurrentShowObj)
                            {
                                InGamePlayer.GetFollowNpc(k).CurrentShowObj.SetPose(E_Pose.Stand);
                            }
                        }
                    }
                }
                InGamePlayer.MarkHuman = 0;
                InGamePlayer.MarkHumanID = 0;
                break;
            case 10:
                // The helper mark is a byte kind followed by the helper's ID.
                InGamePlayer.MarkHuman = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                InGamePlayer.MarkHumanID = (int)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eInt, ref iPos);
                // Only the owner, inside a furniture scene, sets up the helper NPC.
                if (gGameRuleFunc.IsFurSysSceneNum(InGamePlayer.SceneNum) && isOwner())
                {
                    InGamePlayer.SetMakeNPC((ushort)InGamePlayer.MarkHumanID);
                }
                break;
            case 11:
                InGamePlayer.Fag_UseMakeFronm = false;
                break;
            // Adds a slot to the crafting queue with its ID, elapsed time and quantity, then
            // announces it.
            case 16:
                {
                    idx = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                    if (idx > 5)
                    {
                        break;
                    }
                    MakingThingAry[idx].Id = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
                    MakingThingAry[idx].PassTime = (uint)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eDWord, ref iPos);
                    MakingThingAry[idx].Quant = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
                    // PCMake_AddOne ignores a slot that is already queued.
                    PCMake_AddOne(idx);
                    AC_shortMsgForm.showMsg(ItemData.GetName(MakingThingAry[idx].Id) + "已加入製作排程", 2f);
                    if ((bool)CHouseForm.Instance)
                    {
                        CHouseForm.Instance.RefreshBtnComputer();
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Returns the first furniture index whose record has the given item ID, or 0. FurnitureAry
    /// must not be null.
    /// </summary>
    public ushort FindFurnitureIdx(ushort ItemId)
    {
        for (ushort i = 1; i <= 130; i++)
        {
            if (FurnitureAry[i].ID == ItemId)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns the utensil slot showing the given furniture index, or 0. Empty slots are skipped.
    /// </summary>
    public ushort FindFurIdx(ushort aFurIdx)
    {
        ushort result = 0;
        if (aFurIdx < 1 || aFurIdx > 130)
        {
            return result;
        }
        for (int i = 1; i <= 130; i++)
        {
            if (UtensilAry[i] != null && UtensilAry[i].FurIdx == aFurIdx)
            {
                result = (ushort)i;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Same lookup as FindFurIdx, but without a null test. The empty catch turns any exception
    /// during the scan into a result of 0, the same value as "not found".
    /// </summary>
    public ushort FindUtensilIdx(ushort aFurIdx)
    {
        ushort result = 0;
        try
        {
            if (aFurIdx < 1 || aFurIdx > 130)
            {
                return result;
            }
            for (ushort i = 1; i <= 130; i++)
            {
                if (UtensilAry[i].FurIdx == aFurIdx)
                {
                    result = i;
                    break;
                }
            }
        }
        catch
        {
        }
        return result;
    }

    /// <summary>
    /// Reports whether the player already owns at least SuggestNumber of the item. Copies are
    /// counted in the 50 bag slots first, then in furniture records and their content entries. A
    /// SuggestNumber of 0 always gives false.
    /// </summary>
    public bool CheckOverSuggest(COneCompoundItemRdData CompoundItem)
    {
        if (CompoundItem.SuggestNumber == 0)
        {
            return false;
        }
        bool result = false;
        ushort count = 0;
        try
        {
            for (int i = 1; i <= 50; i++)
            {
                if (InGamePlayer.Thing[i].ID == CompoundItem.ItemId)
                {
                    count++;
                }
                // The count is checked after each slot, so the scan stops as soon as the limit is
                // reached: with SuggestNumber 2, the second copy found returns true.
                if (count >= CompoundItem.SuggestNumber)
                {
                    return true;
                }
            }
            for (int j = 1; j <= 130; j++)
            {
                if (FurnitureAry[j].ID == 0)
                {
                    continue;
                }
                if (FurnitureAry[j].ID == CompoundItem.ItemId)
                {
                    count++;
                }
                for (int k = 1; k <= 10; k++)
                {
                    // Content entries are compared directly with the item ID and counted like
                    // furniture records.
                    if (FurnitureAry[j].ContentIdxAry[k] == CompoundItem.ItemId)
                    {
                        count++;
                    }
                }
                if (count >= CompoundItem.SuggestNumber)
                {
                    return true;
                }
            }
        }
        catch
        {
        }
        return result;
    }

    public void UpdateFurAdjPoint(ushort aUtensilIdx)
    {
    }

    /// <summary>
    /// Handles dropping one placed utensil onto another: into a container (38049) or onto one of
    /// the two recycle targets (38055, 38059). Dropping a piece onto itself is ignored, and
    /// anything with pieces stacked on it is refused.
    /// </summary>
    public void DropUtensilToUtensil(TGdUtensil Source, int DestUtensilIdx)
    {
        byte tmp;
        ushort idx;
        TGdUtensil destUtensil = UtensilAry[DestUtensilIdx];
        if (Source.FurIdx == destUtensil.FurIdx)
        {
            return;
        }
        COneItemData itemData = ItemData.GetOneItem(Source.rdFur.ID);
        byte direction = Source.rdFur.Direction;
        // With direction 1 the width and height read from the item data are swapped.
        if (direction == 1)
        {
            tmp = itemData.SizeW;
            itemData.SizeW = itemData.SizeH;
            itemData.SizeH = tmp;
        }
        if (CheckHaveAboveFur(Source.FurIdx))
        {
            AC_shortMsgForm.showMsg("請先將上面的器具取下", 2f);
        }
        else
        {
            switch (destUtensil.rdFur.ID)
            {
                // A container accepts no big items and no second piece with the same ID. The
                // request sends both furniture indices as words.
                case 38049:
                    {
                        if (ItemData.IsBigSizeItem(itemData.ID))
                        {
                            AC_shortMsgForm.showMsg("此器具不得置入", 1f);
                            break;
                        }
                        for (byte slot = 1; slot <= 10; slot++)
                        {
                            // Content slots hold furniture indices; 0 marks an empty slot.
                            idx = Instance.FurnitureAry[destUtensil.FurIdx].ContentIdxAry[(int)slot];
                            if (idx != 0 && Instance.FurnitureAry[(int)idx].ID == Source.ID)
                            {
                                AC_shortMsgForm.showMsg("已有相同的器具，無法放置", 1f);
                                return;
                            }
                        }
                        MsgIdx1 = Source.FurIdx;
                        MsgIdx2 = destUtensil.FurIdx;
                        GameManager.FConnect.SedMessage(62, 4, CBaseConnect.WordToChar(MsgIdx1) + CBaseConnect.WordToChar(MsgIdx2));
                        break;
                    }
                case 38055:
                case 38059:
                    // A piece being bathed in cannot be recycled. The owner gets a message; for a
                    // visitor the refusal is silent and checks the owner's bath state.
                    if (isOwner() && InGamePlayer.isDoBathinHome && InGamePlayer.isBathFuridx == Source.FurIdx)
                    {
                        AC_shortMsgForm.showMsg("使用中，取消動作", 2f);
                        break;
                    }
                    if (!isOwner() && GameManager.HumManage.OtherPlayers[OwnerId].isDoBathinHome && GameManager.HumManage.OtherPlayers[OwnerId].isBathFuridx == Source.FurIdx)
                    {
                        break;
                    }
                    // The container item and item 39111 can never be recycled.
                    if (Source.ID == 38049)
                    {
                        AC_shortMsgForm.showMsg(itemData.Name + "不可以回收", 1.5f);
                        break;
                    }
                    if (Source.ID == 39111)
                    {
                        AC_shortMsgForm.showMsg(itemData.Name + "不可以回收", 1.5f);
                        break;
                    }
                    if (InGamePlayer.MakingThingIdx != 0)
                    {
                        AC_shortMsgForm.showMsg("物品製作中，不能回收", 1.5f);
                        break;
                    }
                    // The indices are stored because the confirmation runs later, and DoOkRecycle
                    // reads them from these fields.
                    MsgIdx1 = Source.FurIdx;
                    MsgIdx2 = destUtensil.FurIdx;
                    MsgIdx3 = 0;
                    Action action = delegate
                    {
                        DoOkRecycle();
                    };
                    // Items with a level above 1 and a nonzero Spare1 are turned back into
                    // something, so the bag needs a free slot for item 11031 before the
                    // confirmation is shown.
                    if (itemData.Level > 1 && itemData.Spare1 != 0)
                    {
                        if (GameManager.ThingManage.FindEmpty(11031) == 0)
                        {
                            AC_shortMsgForm.showMsg("物品欄沒有足夠的空間可供回收", 1.5f);
                            break;
                        }
                        AC_shortMsgForm.showMsg(action, g_Func.DoNothing(), "此物品將被#R#B回收再生/#R/#B, 確定嗎? ", true);
                        break;
                    }
                    // Special door items are destroyed and their rental period is given up; every
                    // other item is simply destroyed.
                    if (ItemData.IsFurSpecDoor(Source.ID) != 0)
                    {
                        AC_shortMsgForm.showMsg(action, g_Func.DoNothing(), "此物品將被#R#B直接銷毀/#R/#B, 且視為放棄租用期限, 確定嗎? ", true);
                        break;
                    }
                    AC_shortMsgForm.showMsg(action, g_Func.DoNothing(), "此物品將被#R#B直接銷毀/#R/#B, 且無法再生, 確定嗎? ", true);
                    break;
            }
        }
    }

    /// <summary>
    /// Sends the request to place a dragged item at grid cell (iX, iY). In a furniture scene, items
    /// that IsCanPutInHome rates 1, 2 or 3 are refused with the matching message.
    /// </summary>
    public void DropItemToFloor(CustomDragDropItem LinkedItem, int iX, int iY)
    {
        if (gGameRuleFunc.IsFurSysSceneNum(InGamePlayer.SceneNum))
        {
            switch (ItemData.IsCanPutInHome(LinkedItem.EquipImage.ID))
            {
                case 1:
                    AC_shortMsgForm.showMsg("一般物品不得丟在家裡地上", 3f);
                    return;
                case 2:
                    AC_shortMsgForm.showMsg(ItemData.GetName(LinkedItem.EquipImage.ID) + "請放在工作平台中使用", 3f);
                    return;
                case 3:
                    AC_shortMsgForm.showMsg("小型零件不得丟在家裡地上", 3f);
                    return;
            }
        }
        if (LinkedItem != null && LinkedItem.EquipImage != null && LinkedItem.EquipImage.Item_Kind == E_Itemkind.RetainFurniture)
        {
            // A retained furniture piece is moved to the current floor locally before the request
            // is sent.
            FurnitureAry[LinkedItem.EquipImage.Index].FloorIdx = InGamePlayer.NowFloorIdx;
        }
        // Sticker items and wallpaper items use their own requests, which carry only the bag slot.
        if (ItemData.IsSrickItem(LinkedItem.EquipImage.ID))
        {
            GameManager.FConnect.SedMessage(62, 10, CBaseConnect.ByteToChar((byte)LinkedItem.iTag));
        }
        else if (ItemData.IsWallpaperItem(LinkedItem.EquipImage.ID))
        {
            GameManager.FConnect.SedMessage(62, 11, CBaseConnect.ByteToChar((byte)LinkedItem.iTag));
        }
        else
        {
            byte onWall = 0;
            int furL = 1;
            COneItemData itemData = ItemData.GetOneItem(LinkedItem.EquipImage.ID);
            // Bit 4 of FurPutKind marks wall-hung items: they use their default height and count
            // as on the wall when iX equals the valid area's x for this home size.
            if ((itemData.FurPutKind & 4) != 0)
            {
                furL = ItemData.GetDefaultFurL(itemData.ID);
                if (iX == gFurConst.SizeKindToValidRect[(int)Instance.HomeSceneSize].x)
                {
                    onWall = 1;
                }
            }
            // Request payload: X, Y and height as ints, then the wall flag byte.
            string text = CBaseConnect.IntToChar(iX) + CBaseConnect.IntToChar(iY) + CBaseConnect.IntToChar(furL) + CBaseConnect.ByteToChar(onWall);
            // Retained furniture is sent by its furniture index as a word (request 3); bag items
            // by their bag slot as a byte (request 1).
            if (LinkedItem.EquipImage.Item_Kind == E_Itemkind.RetainFurniture)
            {
                GameManager.FConnect.SedMessage(62, 3, CBaseConnect.WordToChar((ushort)LinkedItem.EquipImage.Index) + text);
            }
            else
            {
                GameManager.FConnect.SedMessage(62, 1, CBaseConnect.ByteToChar((byte)LinkedItem.iTag) + text);
            }
        }
    }

    /// <summary>
    /// Handles dropping a bag item onto a placed utensil: into a container (38049) or onto a
    /// recycle target (38055, 38059).
    /// </summary>
    public void DropItemToUtensil(CustomDragDropItem LinkedItem, int DestUtensilIdx)
    {
        TGdUtensil destUtensil = UtensilAry[DestUtensilIdx];
        CTCY_EquipImage equipImage = LinkedItem.EquipImage;
        COneItemData itemData = ItemData.GetOneItem(equipImage.ID);
        ushort contentIdx = 0;
        switch (destUtensil.ID)
        {
            case 38049:
                // A container accepts only utensil items that are not big, and no second copy of
                // an item it already holds.
                if (!ItemData.IsUtensilId(equipImage.ID))
                {
                    AC_shortMsgForm.showMsg("不是器具類", 1f);
                    break;
                }
                if (ItemData.IsBigSizeItem(itemData.ID))
                {
                    AC_shortMsgForm.showMsg("此器具不得置入", 1f);
                    break;
                }
                for (int i = 1; i <= 10; i++)
                {
                    contentIdx = FurnitureAry[destUtensil.FurIdx].ContentIdxAry[i];
                    if (contentIdx != 0 && FurnitureAry[contentIdx].ID == equipImage.ID)
                    {
                        AC_shortMsgForm.showMsg("已有相同的器具，無法放置", 1f);
                        return;
                    }
                }
                // Unlike the utensil-to-utensil drop, this request sends the bag slot as a byte
                // followed by the container's furniture index.
                GameManager.FConnect.SedMessage(62, 4, CBaseConnect.ByteToChar((byte)LinkedItem.iTag) + CBaseConnect.WordToChar(destUtensil.FurIdx));
                break;
            case 38055:
            case 38059:
                {
                    Action action = delegate
                    {
                        DoOkItemRecycel();
                    };
                    // A client lock stops the drop silently; an item that isn't idle is refused
                    // with a message.
                    if (GameManager.ThingManage.IsClientLockCheck(LinkedItem.iTag) != 0)
                    {
                        break;
                    }
                    if (!GameManager.ThingManage.ThingIsIdle(LinkedItem.iTag))
                    {
                        AC_shortMsgForm.showMsg("物品鎖定中,無法執行操作", 1.5f);
                        break;
                    }
                    if (equipImage.ID == 38049)
                    {
                        AC_shortMsgForm.showMsg(itemData.Name + "不可以回收", 1.5f);
                        break;
                    }
                    if (ItemData.IsCareerCape(equipImage.ID))
                    {
                        AC_shortMsgForm.showMsg(itemData.Name + "不可以回收", 1.5f);
                        break;
                    }
                    if (new ArrayList
                    {
                        20
                    }.Contains(itemData.Kind))
                    {
                        AC_shortMsgForm.showMsg(itemData.Name + "不可以回收", 1.5f);
                        break;
                    }
                    // A nonzero IsBeRecycle result refuses recycling, along with the container
                    // item, career capes and the kind listed above.
                    if (ItemData.IsBeRecycle(equipImage.ID) != 0)
                    {
                        AC_shortMsgForm.showMsg(itemData.Name + "不可以回收", 1.5f);
                        break;
                    }
                    if (InGamePlayer.MakingThingIdx != 0)
                    {
                        AC_shortMsgForm.showMsg("物品製作中，不能回收", 1.5f);
                        break;
                    }
                    // Bag slot, target furniture and full quantity are stored for DoOkItemRecycel,
                    // which runs after the confirmation.
                    MsgIdx1 = (ushort)LinkedItem.iTag;
                    MsgIdx2 = destUtensil.FurIdx;
                    MsgIdx3 = InGamePlayer.Thing[MsgIdx1].Quant;
                    if (equipImage.Item_Kind == E_Itemkind.GarageSpace)
                    {
                        MsgIdx4 = 1;
                    }
                    else
                    {
                        MsgIdx4 = 0;
                    }
                    if (itemData.Level > 1 && itemData.Spare1 != 0)
                    {
                        // Removal is tried on a copy of the bag grid, so the real bag is unchanged
                        // while checking whether item 11031 would fit after the source item
                        // leaves.
                        UI_ItemForm.ItemGrid.CloneTo(GameManager.PubTestItemGrid1);
                        if (!GameManager.PubTestItemGrid1.RemoveItem((byte)MsgIdx1, (byte)MsgIdx3))
                        {
                            return;
                        }
                        if (GameManager.PubTestItemGrid1.FindEmpty(11031) == 0)
                        {
                            switch (MsgIdx4)
                            {
                                case 0:
                                    AC_shortMsgForm.showMsg("物品欄沒有足夠的空間可供回收", 1.5f);
                                    break;
                                case 1:
                                    AC_shortMsgForm.showMsg("倉庫沒有足夠的空間可供回收", 1.5f);
                                    break;
                            }
                            return;
                        }
                        AC_shortMsgForm.showMsg(action, g_Func.DoNothing(), "此物品將被#R#B回收再生/#R/#B, 確定嗎? ", true);
                    }
                    else if (ItemData.IsFurSpecDoor(equipImage.ID) != 0)
                    {
                        AC_shortMsgForm.showMsg(action, g_Func.DoNothing(), "此物品將被#R#B直接銷毀/#R/#B, 且視為放棄租用期限, 確定嗎? ", true);
                    }
                    else
                    {
                        AC_shortMsgForm.showMsg(action, g_Func.DoNothing(), "此物品將被#R#B直接銷毀/#R/#B, 且無法再生, 確定嗎? ", true);
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Runs when recycling is confirmed. The bag-copy removal is repeated and free space is checked
    /// again at that moment before the request is sent.
    /// </summary>
    public void DoOkItemRecycel()
    {
        switch ((int)MsgIdx4)
        {
            case 0:
                UI_ItemForm.ItemGrid.CloneTo(GameManager.PubTestItemGrid1);
                if (!GameManager.PubTestItemGrid1.RemoveItem((byte)MsgIdx1, (byte)MsgIdx3))
                {
                    return;
                }
                if (GameManager.ThingManage.FindEmpty(11031) == 0)
                {
                    AC_shortMsgForm.showMsg("物品欄沒有足夠的空間可供回收", 1.5f);
                    return;
                }
                // Bag recycling sends the slot, the quantity and the target furniture index.
                GameManager.FConnect.SedMessage(62, 5, CBaseConnect.ByteToChar((byte)MsgIdx1) + CBaseConnect.ByteToChar((byte)MsgIdx3) + CBaseConnect.WordToChar(MsgIdx2));
                break;
            case 1:
                UI_ItemForm.ItemGrid.CloneTo(GameManager.PubTestItemGrid1);
                if (!GameManager.PubTestItemGrid1.RemoveItem((byte)MsgIdx1, (byte)MsgIdx3))
                {
                    return;
                }
                if (GameManager.ThingManage.FindEmpty(11031) == 0)
                {
                    AC_shortMsgForm.showMsg("倉庫沒有足夠的空間可供回收", 1.5f);
                    return;
                }
                // The GarageSpace case sends the same fields plus the player's selected furniture
                // index.
                GameManager.FConnect.SedMessage(62, 12, CBaseConnect.ByteToChar((byte)MsgIdx1) + CBaseConnect.ByteToChar((byte)MsgIdx3) + CBaseConnect.WordToChar(MsgIdx2) + CBaseConnect.WordToChar(InGamePlayer.SelectFurIdx));
                break;
        }
    }

    /// <summary>
    /// Returns true when the piece must not be moved. That is the case for an invalid index, an
    /// empty record, an unknown item, or another utensil above it that is not wall-hung. Pieces
    /// inside a container, in use, or carpets return false without a scan.
    /// </summary>
    public bool CheckHaveAboveFur(ushort aSrcFurIdx)
    {
        bool result = true;
        if (aSrcFurIdx <= 0 || aSrcFurIdx > 130)
        {
            return result;
        }
        if (FurnitureAry[aSrcFurIdx].ID == 0)
        {
            return result;
        }
        if (FurnitureAry[aSrcFurIdx].VenderIdx != 0)
        {
            result = false;
        }
        else
        {
            if (FurnitureAry[aSrcFurIdx].UseStatus != 0)
            {
                result = false;
            }
            else
            {
                if (ItemData.IsCarpet(FurnitureAry[aSrcFurIdx].ID))
                {
                    result = false;
                }
                else
                {
                    int x;
                    int y;
                    int z;
                    COneItemData itemData = ItemData.GetOneItem(FurnitureAry[aSrcFurIdx].ID);
                    if (itemData.ID == 0)
                    {
                        return result;
                    }
                    // Only pieces whose top stays below layer 4 are scanned; taller ones return
                    // false.
                    if (FurnitureAry[aSrcFurIdx].Z + itemData.SizeL - 1 < 4)
                    {
                        ushort utensilIdx;
                        byte direction = FurnitureAry[aSrcFurIdx].Direction;
                        if (direction == 1)
                        {
                            x = itemData.SizeW;
                            itemData.SizeW = itemData.SizeH;
                            itemData.SizeH = (byte)x;
                        }
                        x = FurnitureAry[aSrcFurIdx].X;
                        // The scan covers the piece's footprint one layer above its top. For X=3,
                        // Y=4, SizeW=2, SizeH=1, Z=1 and SizeL=2 the cells are (3,4,3) and
                        // (4,4,3); the inner z loop runs exactly once.
                        while (x < FurnitureAry[aSrcFurIdx].X + itemData.SizeW)
                        {
                            y = FurnitureAry[aSrcFurIdx].Y;
                            while (y < FurnitureAry[aSrcFurIdx].Y + itemData.SizeH)
                            {
                                z = FurnitureAry[aSrcFurIdx].Z + itemData.SizeL;
                                while (z <= FurnitureAry[aSrcFurIdx].Z + itemData.SizeL)
                                {
                                    utensilIdx = (ushort)GameManager.HouseManager.FloorUtensilIdx[x, y, z];
                                    // Values outside 1 to 130, and the source's own index, don't
                                    // count as a piece above.
                                    if (utensilIdx <= 0 || utensilIdx > 130)
                                    {
                                        z++;
                                        continue;
                                    }
                                    if (utensilIdx == aSrcFurIdx)
                                    {
                                        z++;
                                        continue;
                                    }
                                    if ((ItemData.GetOneItem(UtensilAry[utensilIdx].ID).FurPutKind & 4) == 0)
                                    {
                                        return result;
                                    }
                                    z++;
                                }
                                y++;
                            }
                            x++;
                        }
                    }
                    result = false;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// True when any NPC store slot from 1 to 6 holds this NPC ID. Slot 0 is not checked, and IDs
    /// of 0 or below return false.
    /// </summary>
    public bool CheckCampPetExist(int iNpcID)
    {
        bool result = false;
        if (iNpcID <= 0)
        {
            return result;
        }
        for (int i = 1; i <= 6; i++)
        {
            if (SIFFNpcAry[i].saveFNpcData.ID == iNpcID)
            {
                return true;
            }
        }
        return result;
    }

    /// <summary>
    /// Sends the furniture recycle request with the source and target indices saved by
    /// DropUtensilToUtensil.
    /// </summary>
    public void DoOkRecycle()
    {
        GameManager.FConnect.SedMessage(62, 6, CBaseConnect.WordToChar(MsgIdx1) + CBaseConnect.WordToChar(MsgIdx2));
    }

    /// <summary>
    /// Returns the first slot from 1 to 5 that is in use, actively being made and made by this
    /// maker, or 0.
    /// </summary>
    public byte FindMaker(int aId)
    {
        byte result = 0;
        for (int i = 1; i <= 5; i++)
        {
            if (MakingThingAry[i].Id != 0 && MakingThingAry[i].bMaking && MakingThingAry[i].MakerId == aId)
            {
                result = (byte)i;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Continues the first queued crafting slot. It finds the machine furniture for the recipe and
    /// the blueprint, looking in the bag first and the bank second. With PassMakeFlag it sends the
    /// start request; otherwise it opens the NPC make form. The queue must not be empty, which
    /// PCMake_CheckNext checks before calling.
    /// </summary>
    public void DoContinueMaking(bool PassMakeFlag = false)
    {
        COneCompoundItemRdData compoundData;
        COneItemData itemData;
        ushort makingIdx = InGamePlayer.MakingIdxList[0];
        if (MakingThingAry[makingIdx].Id > 0)
        {
            compoundData = Compound2Data.FindOne(MakingThingAry[makingIdx].Id);
            InGamePlayer.SelectFurIdx = Instance.FindFurnitureIdx(compoundData.MachineId);
            MsgIdx2 = makingIdx;
            // Recipes without a blueprint keep the BluePrintKind and BluePrintIdx of the previous
            // call.
            if (compoundData.BluePrint != 0)
            {
                BluePrintKind = 0;
                BluePrintIdx = InGamePlayer.FindItem(compoundData.BluePrint, 0);
                if (BluePrintIdx != 0)
                {
                    BluePrintKind = 1;
                }
                if (BluePrintKind == 0)
                {
                    BluePrintIdx = CBankThingManage.FindID(compoundData.BluePrint);
                    if (BluePrintIdx != 0)
                    {
                        BluePrintKind = 2;
                    }
                }
                // Without the blueprint the player is told which item is needed and nothing is
                // sent.
                if (BluePrintKind == 0)
                {
                    itemData = ItemData.GetOneItem(compoundData.ItemId);
                    string text = "製作" + itemData.Name;
                    itemData = ItemData.GetOneItem(compoundData.BluePrint);
                    text = text + "需要\" " + itemData.Name + "\" ";
                    AC_shortMsgForm.showMsg(text, 2.5f);
                    return;
                }
            }
        }
        if (PassMakeFlag)
        {
            if (!InGamePlayer.CoolairBeCheck)
            {
                InGamePlayer.CheckCoolair();
            }
            // Only one item can be made at a time, and in a team only the leader may start.
            if (InGamePlayer.MakingThingIdx != 0)
            {
                AC_shortMsgForm.showMsg("一次只能做一個物品", 2f);
                return;
            }
            if (InGamePlayer.Team.LeaderID != 0 && InGamePlayer.Team.LeaderID != InGamePlayer.ID)
            {
                AC_shortMsgForm.showMsg("無法進行製作", 2f);
                return;
            }
            // Start request: machine furniture index, slot, blueprint kind and index, helper kind
            // byte and helper ID.
            GameManager.FConnect.SedMessage(64, 2, CBaseConnect.WordToChar(InGamePlayer.SelectFurIdx) + CBaseConnect.ByteToChar((byte)MsgIdx2) + CBaseConnect.ByteToChar(BluePrintKind) + CBaseConnect.ByteToChar(BluePrintIdx) + CBaseConnect.ByteToChar((byte)InGamePlayer.MarkHuman) + CBaseConnect.IntToChar(InGamePlayer.MarkHumanID));
        }
        else
        {
            CNpcMakeForm.Instance.Appear();
        }
        if ((bool)(UnityEngine.Object)CHouseForm.Instance)
        {
            CHouseForm.Instance.MakeFormDisAppear();
        }
    }

    /// <summary>
    /// Asks the player to confirm abandoning the current slot and hides both make forms; the yes
    /// answer sends the request through DoComfirmAbort.
    /// </summary>
    public void DoAbortMaking()
    {
        MsgStep++;
        Action ptf_ok = delegate
        {
            DoComfirmAbort();
        };
        Action ptf_deny = delegate
        {
            DoDenyAbort();
        };
        AC_shortMsgForm.showMsg(ptf_ok, ptf_deny, "選擇放棄製作將無法歸還使用掉的原料, 確定嗎? ", true);
        if ((bool)CHouseForm.Instance)
        {
            CHouseForm.Instance.MakeFormDisAppear();
        }
        CNpcMakeForm.Instance.Disappear();
    }

    /// <summary>
    /// Asks the server to pause the slot in MsgIdx2. A computer session of mode 2 is ended so that
    /// PCMake_CheckNext stops starting further slots.
    /// </summary>
    public void DoPauseMaking()
    {
        GameManager.FConnect.SedMessage(64, 3, CBaseConnect.ByteToChar((byte)MsgIdx2));
        if (InGamePlayer.UseComputer == 2)
        {
            InGamePlayer.UseComputer = 0;
        }
    }

    /// <summary>
    /// Sends the abort request for MsgIdx2 and closes the make forms. The slot and queue are
    /// cleared only once the server's kind 5 reply arrives.
    /// </summary>
    public void DoComfirmAbort()
    {
        MsgStep = 0;
        GameManager.FConnect.SedMessage(64, 4, CBaseConnect.ByteToChar((byte)MsgIdx2));
        if ((bool)CHouseForm.Instance)
        {
            CHouseForm.Instance.MakeFormDisAppear();
        }
        CNpcMakeForm.Instance.Disappear();
    }

    public void DoDenyAbort()
    {
        MsgStep = 0;
    }

    /// <summary>
    /// Vertical display offset for a few furniture items; every other ID gets (0, 0).
    /// </summary>
    public static Vector2 GetFurAdjPointUp(ushort aFurId)
    {
        Vector2 result = new Vector2(0f, 0f);
        switch (aFurId)
        {
            case 39078:
            case 39150:
                result = new Vector2(0f, 25f);
                break;
            case 39020:
            case 39085:
                result = new Vector2(0f, 20f);
                break;
            case 39015:
            case 39018:
            case 39089:
            case 39023:
                result = new Vector2(0f, 15f);
                break;
            case 39084:
            case 39057:
                result = new Vector2(0f, 10f);
                break;
            case 39081:
            case 39112:
                result = new Vector2(0f, 5f);
                break;
            case 39157:
                result = new Vector2(0f, -10f);
                break;
        }
        return result;
    }

    /// <summary>
    /// Links furniture aSrcIdx into the first empty content slot (1 to 10) of aDestIdx and returns
    /// that slot, or 0. Both records must exist, and the container must not itself sit inside
    /// another container. A full container links nothing and returns 0.
    /// </summary>
    public byte AddContentInto(ushort aSrcIdx, ushort aDestIdx)
    {
        byte result = 0;
        try
        {
            if (FurnitureAry[aSrcIdx].ID == 0)
            {
                return result;
            }
            if (FurnitureAry[aDestIdx].ID == 0)
            {
                return result;
            }
            if (FurnitureAry[aDestIdx].VenderIdx != 0)
            {
                return result;
            }
            for (byte slot = 1; slot <= 10; slot++)
            {
                if (FurnitureAry[aDestIdx].ContentIdxAry[slot] == 0)
                {
                    FurnitureAry[aSrcIdx].VenderIdx = aDestIdx;
                    FurnitureAry[aDestIdx].ContentIdxAry[slot] = aSrcIdx;
                    result = slot;
                    break;
                }
            }
        }
        catch
        {
        }
        return result;
    }

    /// <summary>
    /// Starts a bath animation for the player named in the packet on the given furniture. The
    /// trailing int is read only when the packet is exactly 12 chars long; otherwise it stays 0.
    /// </summary>
    public void RevDoBathinHome(string Data, ref int iPos)
    {
        int extra = 0;
        int playerId = (int)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eInt, ref iPos);
        ushort furidx = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
        byte bathType = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
        int length = Data.Length;
        if (length == 12)
        {
            extra = (int)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eInt, ref iPos);
        }
        // The furniture index is turned into a utensil slot so that the utensil's item ID can be
        // passed on.
        ushort aFurIdx = FindUtensilIdx(furidx);
        if (playerId != InGamePlayer.ID)
        {
            GameManager.HumManage.OtherPlayers[playerId].DoBathinHome(UtensilAry[aFurIdx].ID, furidx, bathType, extra);
            GameManager.HumManage.OtherPlayers[playerId].isDoBathinHome = true;
        }
        else
        {
            // Both branches make the same call for the local player.
            if (new ArrayList
            {
                (byte)0,
                (byte)1
            }.Contains(bathType))
            {
                InGamePlayer.DoBathinHome(UtensilAry[aFurIdx].ID, furidx, bathType, extra);
            }
            else
            {
                InGamePlayer.DoBathinHome(UtensilAry[aFurIdx].ID, furidx, bathType, extra);
            }
        }
    }

    /// <summary>
    /// Ends a bath for the given player and restores the normal walking picture. The show kind byte
    /// is present only in a 6-char packet.
    /// </summary>
    public void RevUnDoBathinHome(string Data, ref int iPos)
    {
        int playerId = (int)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eInt, ref iPos);
        byte showKind = 0;
        if (Data.Length == 6)
        {
            showKind = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
        }
        if (playerId != InGamePlayer.ID)
        {
            if (GameManager.HumManage.OtherPlayers[playerId].isDoBathinHome)
            {
                GameManager.HumManage.OtherPlayers[playerId].isDoBathinHome = false;
                GameManager.HumManage.OtherPlayers[playerId].isBathFuridx = 0;
                GameManager.HumManage.OtherPlayers[playerId].Role.bBathInHome = false;
                GameManager.HumManage.OtherPlayers[playerId].Role.ChangeToNormalPic(E_Pose.Walk);
            }
            // Show kinds 1 to 4 reactivate a role object that was hidden during the bath.
            if (showKind >= 1 && showKind <= 4 && !GameManager.HumManage.OtherPlayers[playerId].Role.gameObject.activeSelf)
            {
                g_Func.SetGOActive(GameManager.HumManage.OtherPlayers[playerId].Role);
            }
        }
        else
        {
            InGamePlayer.isDoBathinHome = false;
            InGamePlayer.isBathFuridx = 0;
            InGamePlayer.NewBathFurIdx = 0;
            InGamePlayer.Role.bBathInHome = false;
            InGamePlayer.Role.ChangeToNormalPic(E_Pose.Walk);
            if (showKind >= 1 && showKind <= 4 && !InGamePlayer.Role.gameObject.activeSelf)
            {
                g_Func.SetGOActive(InGamePlayer.Role);
            }
        }
    }

    /// <summary>
    /// Seats the given player on a furniture index with a vertical offset byte.
    /// </summary>
    public void RevSitInHome(string Data, ref int iPos)
    {
        int playerId = (int)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eInt, ref iPos);
        ushort furIdx = (ushort)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eWord, ref iPos);
        byte offsetY = (byte)CBaseConnect.PacketReadOne(Data, E_PacketReadType.eByte, ref iPos);
        if (playerId != InGamePlayer.ID)
        {
            GameManager.HumManage.OtherPlayers[playerId].sitInHome(furIdx, offsetY);
        }
        else
        {
            InGamePlayer.sitInHome(furIdx, offsetY);
        }
    }

    /// <summary>
    /// Moves a stored piece back onto the floor at the sent position, direction and floor level,
    /// marked as not in use, and rebuilds its visual.
    /// </summary>
    private void RevBringUpFur(string strPacket, ref int iPos)
    {
        ushort furIdx = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
        if (furIdx > 130)
        {
            return;
        }
        FurnitureAry[furIdx].X = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        FurnitureAry[furIdx].Y = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        FurnitureAry[furIdx].Z = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
        FurnitureAry[furIdx].Direction = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        FurnitureAry[furIdx].FloorIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        FurnitureAry[furIdx].UseStatus = 0;
        // The updated record is saved because DelUtensil resets the record while it removes the
        // old visual; it is written back right after.
        rdRE_Furniture furRd = FurnitureAry[furIdx];
        DelUtensil(furIdx);
        FurnitureAry[furIdx] = furRd;
        ushort utensilIdx = AddUtensil(FurnitureAry[furIdx], furIdx);
        if (utensilIdx > 0)
        {
            UtensilAry[utensilIdx].SetSprite();
        }
        if ((bool)CHouseForm.Instance)
        {
            CHouseForm.Instance.UpdateNowItemImage();
        }
    }

    /// <summary>
    /// Required time in seconds: the recipe's Timez times 60 times the quantity. Timez 4 and
    /// quantity 3 give 720 s, matching the milliseconds in RevMakeMsg (Timez * 60000).
    /// </summary>
    public int GetMakeRequireTime(ushort wId, byte byQuant)
    {
        return Compound2Data.FindOne(wId).Timez * 60 * byQuant;
    }

    /// <summary>
    /// Takes a slot off the crafting queue and off the computer form's list.
    /// </summary>
    public void PCMake_ClearOne(byte byMakingIdx)
    {
        InGamePlayer.MakingIdxList.Remove(byMakingIdx);
        if ((bool)CComputerForm.Instance)
        {
            CComputerForm.Instance.ClearOne(byMakingIdx);
        }
    }

    /// <summary>
    /// Queues a slot once and shows it on the computer form.
    /// </summary>
    public void PCMake_AddOne(byte byMakingIdx)
    {
        if (InGamePlayer.MakingIdxList.Contains(byMakingIdx))
        {
            return;
        }
        InGamePlayer.MakingIdxList.Add(byMakingIdx);
        if ((bool)CComputerForm.Instance)
        {
            CComputerForm.Instance.AddOne(byMakingIdx);
        }
    }

    /// <summary>
    /// After a slot finishes or is abandoned while the computer is in use, this either starts the
    /// next queued slot or, when none are left, hides the marked helper and clears the mark.
    /// </summary>
    public void PCMake_CheckNext()
    {
        if (InGamePlayer.UseComputer == 0)
        {
            return;
        }
        if (InGamePlayer.MakingIdxList.Count == 0)
        {
            for (byte npcIdx = 1; npcIdx <= 4; npcIdx++)
            {
                if (!(InGamePlayer.GetFollowNpc(npcIdx) == null))
                {
                    if (InGamePlayer.GetFollowNpc(npcIdx).ID == InGamePlayer.MarkHumanID)
                    {
                        InGamePlayer.GetFollowNpc(npcIdx).Visible = false;
                    }
                }
            }
            InGamePlayer.MarkHuman = 0;
            InGamePlayer.MarkHumanID = 0;
        }
        else
        {
            DoContinueMaking(true);
        }
    }

    /// <summary>
    /// True when any furniture record from 1 to 130 is a computer item.
    /// </summary>
    public bool isPCinHouse()
    {
        bool result = false;
        for (int i = 1; i <= 130; i++)
        {
            if (ItemData.isComputer(Instance.FurnitureAry[i].ID))
            {
                result = true;
                break;
            }
        }
        return result;
    }
}
