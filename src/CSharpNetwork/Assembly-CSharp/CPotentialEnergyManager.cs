/*
 * Applies the game server's potential-energy result to the player or to one entry of the player's
 * Npc array. It stores the new value and, when the result concerns the currently chosen target,
 * plays a success or failure sound and refreshes the form. GetPotential maps a next level to an
 * amount through a fixed table and returns 0 for levels outside 0 to 12.
 */
using UnityEngine;
using static WL;
using Game.Connect;
using Game.Logic;


public class CPotentialEnergyManager : MonoBehaviour
{
    public int mNowNo
    {
        get { return m_NowNo; }
        set { m_NowNo = value; }
    }
    public byte mbyThingGridIdx
    {
        get { return m_byThingGridIdx; }
        set { m_byThingGridIdx = value; }
    }
    public ushort mwItemID
    {
        get { return m_wItemID; }
        set { m_wItemID = value; }
    }
    public ushort mwQuant
    {
        get { return m_wQuant; }
        set { m_wQuant = value; }
    }

    /// <summary>
    /// Only sub-command 1 is handled; any other value is consumed and ignored.
    /// </summary>
    public void RevPacketFromGS(string strPacket, ref int iPos)
    {
        switch (CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos))
        {
            case 1:     // E_EnergyProbablyCmdSend.C_EnergyProbablyExecute
                RevPotentialEnergyResult(strPacket, ref iPos);
                break;
        }


    }
    // Rev
    private void RevPotentialEnergyResult(string strPacket, ref int iPos)
    {
        byte bPotentialEnergy = 0;
        byte bRevPotentialEnergy = 0;
        Cplayer humplayer = WL.InGamePlayer;
        if (humplayer == null)
        {
            return;
        }
        byte byTargetNo = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
        // Target 0 is the player itself, and 1 to 4 index humplayer.Npc. Other targets read no
        // value, so both old and new stay at 0.
        switch (byTargetNo)
        {
            case 0:
                bPotentialEnergy = humplayer.PotentialEnergy;
                bRevPotentialEnergy = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

                humplayer.PotentialEnergy = bRevPotentialEnergy;
                break;
            default:
                if (byTargetNo > 0 && byTargetNo <= 4)
                {
                    bPotentialEnergy = humplayer.Npc[byTargetNo].PotentialEnergy;
                    bRevPotentialEnergy = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);

                    humplayer.Npc[byTargetNo].PotentialEnergy = bRevPotentialEnergy;
                }
                break;
        }
        // Only a strict rise counts as success, so an unchanged or lower value plays the failure
        // sound.
        if (mNowNo == byTargetNo)
        {
            if (bRevPotentialEnergy > bPotentialEnergy)
                WL.PlaySEB(C_SuccessSound);
            else
                WL.PlaySEB(C_FailedSound);
            
            if (UIHandle.PotentialEnergyForm != null && UIHandle.PotentialEnergyForm.GetVisible())
            {
                UIHandle.PotentialEnergyForm.FreshPotentialResult();
            }
        }
    }
    // =============

    public static byte GetPotential(int iNextPotentialLv)
    {
        // Example: level 5 returns 6, and level 12 returns 48, the last table entry; -1 or 13
        // return 0.
        if (iNextPotentialLv < 0 || iNextPotentialLv > C_MaxFireNum)
        {
            return 0;
        }
        return PotentialAry[iNextPotentialLv];
    }
    
    /// <summary>
    /// Thirteen entries, indexed 0 to C_MaxFireNum.
    /// </summary>
    public static readonly byte[] PotentialAry = { 0, 1, 2, 3, 4, 6, 9, 13, 18, 24, 31, 39, 48 };
    
    public const byte C_MaxFireNum = 12;
    public const byte C_UseLimitLv = 10;
    public const byte C_UseLimitLv2 = 7;
    public const byte C_MaxTargetNum = 5;
    private const string C_SuccessSound = "SEB0300";
    private const string C_FailedSound = "wav0152";

    // ==============

    // 使用過後清除
    // （目前被玩家指定的NPCNo, 0 = 玩家本人）
    private int m_NowNo = 0;
    private byte m_byThingGridIdx = 0;
    private ushort m_wItemID = 0;
    private ushort m_wQuant = 0;
}
