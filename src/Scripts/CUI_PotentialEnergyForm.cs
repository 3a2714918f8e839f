/*
 * Shows potential crystals and uses them on the player or on one of the player's pets.
 * miWhoPotential is 0 for the player or an index into the player's Npc array. GetTarget resolves
 * it to a name and potential value, and NextTarget cycles it through the player and the occupied
 * pet slots. The crystal's bag slot and count live on the shared PotentialEnergyManager.
 * FreshItemQuant updates them from the bag, and DoUse reads them before it sends the slot and
 * target index. The static helpers return one base attribute of the player or a pet by kind.
 */
using Game.Connect;
using Game.Logic;
using Game.PacketType;
using Game.Utility;

/// <summary>
/// 潛能結晶 : 對玩家或寵物使用, 顯示目前潛能與結晶數量
/// </summary>
public class CUI_PotentialEnergyForm : CBaseForm
{
	/// <summary>
	/// 能力種類 (遺忘屬性的選單順序)
	/// </summary>
	public enum E_AttrKind
	{
		STR = 0,
		CON = 1,
		INT = 2,
		WIS = 3,
		AGI = 4
	}

	// 使用對象 (0 玩家本人, 1~4 寵物)
	public int miWhoPotential = 0;

	private UILabel m_LabTarget, m_LabPotential, m_LabQuant;

	public override string MyObjName { get { return "Form_PotentialEnergy"; } }

	#region 初始能力
	/// <summary>
	/// 玩家某能力的點數
	/// </summary>
	public static int GetPlayerInitAttr(E_AttrKind eKind)
	{
		Cplayer cPlayer = WL.InGamePlayer;
		if (cPlayer == null)
			return 0;
		return GetAttr(eKind, cPlayer.Str, cPlayer.Con, cPlayer.Int, cPlayer.Wis, cPlayer.Agi);
	}

	/// <summary>
	/// 寵物某能力的點數
	/// </summary>
	public static int GetNpcInitAttr(CFollowNpc cNpc, E_AttrKind eKind)
	{
		if (cNpc == null)
			return 0;
		return GetAttr(eKind, cNpc.Stg, cNpc.Con, cNpc.Int, cNpc.Wis, cNpc.Agi);
	}

	/// <summary>
	/// Maps the kind to the matching argument; a kind value outside the enum returns 0.
	/// </summary>
	private static int GetAttr(E_AttrKind eKind, int iStr, int iCon, int iInt, int iWis, int iAgi)
	{
		switch (eKind)
		{
			case E_AttrKind.STR: return iStr;
			case E_AttrKind.CON: return iCon;
			case E_AttrKind.INT: return iInt;
			case E_AttrKind.WIS: return iWis;
			case E_AttrKind.AGI: return iAgi;
		}
		return 0;
	}
	#endregion

	public override void OnCreateDo()
	{
		m_LabTarget = FindShowComp<UILabel>("Label_Target");
		m_LabPotential = FindShowComp<UILabel>("Label_Potential");
		m_LabQuant = FindShowComp<UILabel>("Label_ItemQuant");
		LinkBtn("Btn_Close", "Disappear");
		LinkBtn("Btn_OK", "DoUse");
		LinkBtn("Btn_Next", "NextTarget");
	}

	public override void OnShowStateChange()
	{
		if (!Visible)
			return;
		FreshPotentialResult();
		if (WL.GameManager.PotentialEnergyManager != null)
			FreshItemQuant(WL.GameManager.PotentialEnergyManager.mbyThingGridIdx);
	}

	public bool GetVisible()
	{
		return Visible;
	}

	/// <summary>
	/// 目前對象的名稱與潛能, 沒有對象時回傳 false
	/// </summary>
	private bool GetTarget(out string strName, out byte byPotential)
	{
		strName = string.Empty;
		byPotential = 0;
		Cplayer cPlayer = WL.InGamePlayer;
		if (cPlayer == null)
			return false;
		// An index of 0, or one outside the Npc array, falls back to the player. An in-range but
		// empty pet slot reports no target.
		if (miWhoPotential > 0 && miWhoPotential < cPlayer.Npc.Length)
		{
			CFollowNpc cNpc = cPlayer.Npc[miWhoPotential];
			if (cNpc == null)
				return false;
			strName = cNpc.Name;
			byPotential = cNpc.PotentialEnergy;
			return true;
		}
		strName = cPlayer.Name;
		byPotential = cPlayer.PotentialEnergy;
		return true;
	}

	/// <summary>
	/// 顯示目前對象的潛能
	/// </summary>
	public void FreshPotentialResult()
	{
		string strName;
		byte byPotential;
		if (!GetTarget(out strName, out byPotential))
			return;
		g_Func.SetLabelShow(m_LabTarget, strName);
		g_Func.SetLabelShow(m_LabPotential, byPotential + "/" + CPotentialEnergyManager.C_MaxFireNum);
	}

	/// <summary>
	/// 結晶數量改變
	/// </summary>
	public void FreshItemQuant(byte byThingIdx)
	{
		CPotentialEnergyManager cMgr = WL.GameManager.PotentialEnergyManager;
		Cplayer cPlayer = WL.InGamePlayer;
		// Only the slot the manager tracks is updated; slot 0 means no slot is tracked.
		if (cMgr == null || cPlayer == null || byThingIdx == 0 || byThingIdx != cMgr.mbyThingGridIdx)
			return;
		// The count is written back to the manager because DoUse refuses when mwQuant is 0.
		cMgr.mwQuant = cPlayer.Thing[byThingIdx].Quant;
		g_Func.SetLabelShow(m_LabQuant, cMgr.mwQuant.ToString());
	}

	private void NextTarget()
	{
		Cplayer cPlayer = WL.InGamePlayer;
		if (cPlayer == null)
			return;
		// Tries up to Npc.Length steps, wrapping with modulo, and stops at index 0 (the player) or
		// at the first slot holding a pet with a nonzero ID. E.g. with length 4, starting at 1 and
		// only slot 3 filled, it checks 2 and then lands on 3.
		for (int i = 1; i <= cPlayer.Npc.Length; i++)
		{
			int iNext = (miWhoPotential + i) % cPlayer.Npc.Length;
			if (iNext == 0 || cPlayer.Npc[iNext] != null && cPlayer.Npc[iNext].ID != 0)
			{
				miWhoPotential = iNext;
				break;
			}
		}
		FreshPotentialResult();
	}

	/// <summary>
	/// 對目前對象使用結晶
	/// </summary>
	private void DoUse()
	{
		CPotentialEnergyManager cMgr = WL.GameManager.PotentialEnergyManager;
		string strName;
		byte byPotential;
		if (cMgr == null || !GetTarget(out strName, out byPotential) || cMgr.mbyThingGridIdx == 0 || cMgr.mwQuant == 0)
		{
			UIHandle.AC_shortMsgForm.showMsg("沒有潛能結晶", 1.5f);
			return;
		}
		// A target already at C_MaxFireNum is refused locally, so nothing is sent.
		if (byPotential >= CPotentialEnergyManager.C_MaxFireNum)
		{
			UIHandle.AC_shortMsgForm.showMsg("潛能已達上限", 1.5f);
			return;
		}
		// The target index is recorded on the manager before the request is sent.
		cMgr.mNowNo = miWhoPotential;
		WL.GameManager.FConnect.SedMessage(PacketTypes.C_Type_Players, PacketTypes.C_Type_Players_Potential,
			CBaseConnect.ByteToChar(cMgr.mbyThingGridIdx) + CBaseConnect.ByteToChar((byte)miWhoPotential));
	}
}
