/*
 * Holds the inventory index of the item being repaired, the tool's grid index and a repair ID as
 * plain values for other code to set and read. Clear zeros all three and is also run on logout.
 */
using UnityEngine;

public class CRepairManager : CBaseManage  {

    private byte m_byRepairItemIdx = 0;
    private byte m_byToolGridIdx = 0;
    private ushort m_wRepairID = 0;

    public byte mbyRepairItemIdx
    {
        set
        {
            m_byRepairItemIdx = value;
        }
        get 
        {
            return m_byRepairItemIdx;
        }
    }

    public byte mbyToolGridIdx
    {
        set
        {
            m_byToolGridIdx = value;
        }
        get
        {
            return m_byToolGridIdx;
        }
    }

    public ushort mwRepairID
    {
        set
        {
            m_wRepairID = value;
        }
        get
        {
            return m_wRepairID;
        }
    }
    
    public void Clear() 
    {
        mbyRepairItemIdx = 0;
        mbyToolGridIdx = 0;
        mwRepairID = 0;
    }

    public override void ResetOnLogout()
    {
        Clear();
    }
}
