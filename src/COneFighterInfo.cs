/*
 * Holds one fighter's battle stats, with setters that keep HP and SP within range of their maxima.
 */
using Game.Type;
using Role = Game.Type.Role;

public class COneFighterInfo : CBaseClientObj
{
	public byte WarStyle;				//有可能是镜子、守卫。

	public Role.E_HumKind HumanKind;
	public int PID;
	public ushort NPCIdx;
	public int MasterID;
	public byte Col;
	public byte Row;
	public int MaxHP;
	public ushort MaxSP;
	public int HP;
	public ushort SP;
	public byte LV;
	public E_ElementType Element;
	public byte Degree;
	public E_CareerType Job;

	public void SetHP(int iHP)
	{
		HP = iHP;
		// HP is kept within 0..MaxHP, so a value of 150 with MaxHP 100 stores 100.
		if(HP > MaxHP)
		{
			HP = MaxHP;
		}
		if(HP < 0)
		{
			HP = 0;
		}
	}

	public void SetSP(ushort wSP)
	{
        SP = wSP;

        if (SP > MaxSP)
        {
            SP = MaxSP;
        }
		if(SP < 0)
		{
			SP = 0;
		}
	}

	public void SetMaxHP(int iMaxHP)
	{
		// MaxHP is kept at 1 or more, and current HP is lowered if it is above the new maximum.
		if(iMaxHP < 1)
		{
			iMaxHP = 1;
		}
		MaxHP = iMaxHP;
		if (HP > MaxHP)
		{
			HP = MaxHP;
		}
	}

	public void SetMaxSP(int iMaxSP)
	{
		if(iMaxSP < 1)
		{
			iMaxSP = 1;
		}
		MaxSP = (ushort)iMaxSP;
		if(SP > MaxSP)
		{
			SP = MaxSP;
		}
	}
}
