/*
 * Base for forms that pick one bag slot and act on it through OnConfirm. OnCreateDo caches the
 * picture, count label and focus marker of grids Item1 to Item50 in arrays indexed 1 to 50, and
 * routes each grid's click to OnClickItem. Showing the form clears the selection and redraws every
 * slot from the player's Thing array. SetSelectItem keeps one focus marker lit in step with
 * m_bySelectIdx, and a slot that empties while selected is deselected.
 */
using UnityEngine;
using Game.Logic;
using Game.Utility;

/// <summary>
/// 從背包選一格物品來處理的視窗基底 (分解、回收、潛能) :
/// 格子為 Item1 ~ Item50, 其下有 ItemPic、quant、Focus, 確定鈕 Btn_OK, 關閉鈕 Btn_Close
/// </summary>
public abstract class CUI_ThingSelectForm : CBaseForm
{
	private const int C_GridNum = 50;
	private static readonly Vector3 C_PicSize = Vector3.one * 1.5f;

	/// <summary>
	/// Each array has one extra entry so the slot number can be used directly as the index; entry 0
	/// is left unused.
	/// </summary>
	private UISprite[] m_aryItemPic = new UISprite[C_GridNum + 1];
	private UILabel[] m_aryQuant = new UILabel[C_GridNum + 1];
	private GameObject[] m_aryFocus = new GameObject[C_GridNum + 1];

	// 選取的背包格子
	protected byte m_bySelectIdx = 0;

	/// <summary>
	/// 確定鈕 : 處理選取的物品
	/// </summary>
	protected abstract void OnConfirm();

	public override void OnCreateDo()
	{
		for (int i = 1; i <= C_GridNum; i++)
		{
			GameObject goGrid = FindShowObj("Item" + i);
			if (goGrid == null)
				continue;
			m_aryItemPic[i] = g_Func.GetChildComponent<UISprite>(goGrid, "ItemPic");
			m_aryQuant[i] = g_Func.GetChildComponent<UILabel>(goGrid, "quant");
			m_aryFocus[i] = g_Func.FindObjChild(goGrid, "Focus");
			g_Func.SetGOActive(m_aryFocus[i], false);
			if (goGrid.transform.parent != null)
				g_Func.CreateBtnClick(goGrid.transform.parent.gameObject, goGrid.name, goGrid.name, this, "OnClickItem");
		}
		// Closing goes through DoDisappear, so the selection and any info popup are cleared before
		// the form hides.
		LinkBtn("Btn_Close", "DoDisappear");
		LinkBtn("Btn_OK", "OnConfirm");
	}

	public override void OnShowStateChange()
	{
		if (!Visible)
			return;
		SetSelectItem(0);
		FreshAllItemInfo();
	}

	public bool GetVisible()
	{
		return Visible;
	}

	public void DoDisappear()
	{
		SetSelectItem(0);
		if (CMainForm.Instance != null)
			CMainForm.Instance.PopInfoClose();
		Disappear();
	}

	#region 格子
	public void FreshAllItemInfo()
	{
		for (int i = 1; i <= C_GridNum; i++)
			FreshOneItemInfo((byte)i);
	}

	public void FreshOneItemInfo(byte byIdx)
	{
		Cplayer cPlayer = WL.InGamePlayer;
		// Slot 0, slots above 50 and slots past the bag size are ignored.
		if (cPlayer == null || byIdx == 0 || byIdx > C_GridNum || byIdx >= cPlayer.Thing.Length)
			return;
		bool bValid = cPlayer.Thing[byIdx].ID > 0 && cPlayer.Thing[byIdx].Quant > 0;
		g_Func.SetGOActive(m_aryItemPic[byIdx], bValid);
		if (bValid)
			gGameRuleFunc.SetItemPic(m_aryItemPic[byIdx], cPlayer.Thing[byIdx], C_PicSize);
		g_Func.SetLabelShow(m_aryQuant[byIdx], bValid ? cPlayer.Thing[byIdx].Quant.ToString() : string.Empty);
		if (!bValid && byIdx == m_bySelectIdx)
			SetSelectItem(0);
	}

	private void OnClickItem(GameObject goGrid)
	{
		int iIdx;
		// The slot comes from the grid name, e.g. "Item12" gives 12.
		if (goGrid == null || !int.TryParse(goGrid.name.Replace("Item", string.Empty), out iIdx))
			return;
		Cplayer cPlayer = WL.InGamePlayer;
		if (cPlayer == null || iIdx <= 0 || iIdx > C_GridNum || cPlayer.Thing[iIdx].ID == 0)
			return;
		// A slot that ThingManage does not report as idle cannot be selected, and a notice is
		// shown instead.
		if (!WL.GameManager.ThingManage.ThingIsIdle(iIdx))
		{
			UIHandle.AC_shortMsgForm.showMsg("物品鎖定中,無法執行操作", 2f);
			return;
		}
		SetSelectItem((byte)iIdx);
	}

	/// <summary>
	/// 選取一格(0 為取消選取)
	/// </summary>
	protected void SetSelectItem(byte byIdx)
	{
		if (m_bySelectIdx > 0)
			g_Func.SetGOActive(m_aryFocus[m_bySelectIdx], false);
		m_bySelectIdx = byIdx;
		if (m_bySelectIdx > 0)
			g_Func.SetGOActive(m_aryFocus[m_bySelectIdx], true);
	}
	#endregion
}
