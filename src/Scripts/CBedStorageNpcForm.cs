/*
 * Window for a bed with up to four slots. Refresh labels each active slot with the name of the
 * companion stored there, read from the utensil manager's furniture and stored-companion arrays.
 * Clicking a filled slot sends a take-back request. Clicking an empty slot sends a store request
 * with the companion chosen through the Npc buttons.
 */
using UnityEngine;
using Game.Connect;
using Game.Utility;

/// <summary>
/// 床上寄放的隨從 : 床有幾格 (1~4), 點有隨從的格子取回, 點空格放入選取的隨從
/// </summary>
public class CBedStorageNpcForm : MonoBehaviour
{
	private const int C_SlotNum = 4;
	private const byte C_Type_Fur = 62;
	private const byte C_Kind_SaveNpc = 43;
	private const byte C_Kind_GetNpc = 44;

	public static CBedStorageNpcForm Instance = null;

	/// <summary>
	/// Indices 1 to 4 match the button names Slot1 to Slot4; index 0 is unused.
	/// </summary>
	private UIButton[] m_aryBtnSlot = new UIButton[C_SlotNum + 1];
	private byte m_bySlotNum = 0;
	private ushort m_wFurIdx = 0;
	// 要放入的隨從
	private byte m_bySelNpc = 1;

	void Start()
	{
		Instance = this;
		for (int i = 1; i <= C_SlotNum; i++)
		{
			m_aryBtnSlot[i] = g_Func.CreateBtnClick(gameObject, "Btn_Slot" + i, "Slot" + i, this, "OnClickSlot", true);
			g_Func.CreateBtnClick(gameObject, "Btn_Npc" + i, "Npc" + i, this, "OnSelectNpc", true);
		}
		g_Func.UIBtnAddClickMethod(gameObject, "Btn_Close", this, "Disappear", true);
		// The window starts hidden until Appear opens a bed.
		g_Func.SetGOActive(gameObject, false);
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	/// <summary>
	/// 開啟某張床 (byNum 格)
	/// </summary>
	public void Appear(byte byNum, ushort wFurIdx)
	{
		m_bySlotNum = byNum;
		m_wFurIdx = wFurIdx;
		g_Func.SetGOActive(gameObject, true);
		Refresh();
	}

	private void Disappear()
	{
		g_Func.SetGOActive(gameObject, false);
	}

	/// <summary>
	/// 依家具內容顯示每格寄放的隨從
	/// </summary>
	public void Refresh()
	{
		CUtensilManage cMgr = CUtensilManage.Instance;
		if (cMgr == null || cMgr.FurnitureAry == null || m_wFurIdx >= cMgr.FurnitureAry.Length)
			return;
		for (int i = 1; i <= C_SlotNum; i++)
		{
			// Slots above the bed's count are hidden; a bed with 2 slots shows only Slot1 and
			// Slot2.
			g_Func.SetGOActive(m_aryBtnSlot[i], i <= m_bySlotNum);
			if (m_aryBtnSlot[i] == null || i > m_bySlotNum)
				continue;
			g_Func.SetLabelShow(m_aryBtnSlot[i].GetComponentInChildren<UILabel>(), GetSlotNpcName(i));
		}
	}

	private string GetSlotNpcName(int iSlot)
	{
		CUtensilManage cMgr = CUtensilManage.Instance;
		int iNpcSlot = cMgr.FurnitureAry[m_wFurIdx].ContentIdxAry[iSlot];
		// An index of zero or less, or one beyond the companion array, means the slot is empty and
		// gives an empty name.
		if (iNpcSlot <= 0 || iNpcSlot >= cMgr.SIFFNpcAry.Length)
			return string.Empty;
		return cMgr.SIFFNpcAry[iNpcSlot].saveFNpcData.Name;
	}

	private void OnSelectNpc(GameObject goBtn)
	{
		byte byIdx;
		// The button name Npc3 gives 3; a name that does not parse keeps the previous choice.
		if (goBtn != null && byte.TryParse(goBtn.name.Replace("Npc", string.Empty), out byIdx))
			m_bySelNpc = byIdx;
	}

	private void OnClickSlot(GameObject goBtn)
	{
		byte bySlot;
		// Slot2 gives 2; a slot above the current bed's count is ignored.
		if (goBtn == null || !byte.TryParse(goBtn.name.Replace("Slot", string.Empty), out bySlot) || bySlot > m_bySlotNum)
			return;
		// The furniture index as a word followed by the slot as a byte forms the common body of
		// both requests.
		string strFur = CBaseConnect.WordToChar(m_wFurIdx) + CBaseConnect.ByteToChar(bySlot);
		// A slot counts as filled exactly when it yields a non-empty companion name.
		if (!string.IsNullOrEmpty(GetSlotNpcName(bySlot)))
			WL.GameManager.FConnect.SedMessage(C_Type_Fur, C_Kind_GetNpc, strFur);
		else
			WL.GameManager.FConnect.SedMessage(C_Type_Fur, C_Kind_SaveNpc, strFur + CBaseConnect.ByteToChar(m_bySelNpc));
	}
}
