/*
 * Window for up to five queued making slots, each button labelled from the utensil manager's
 * making array. Choosing a slot stores its index in the manager. The make, pause and abort buttons
 * call the manager, while complete goes through the house form. Labels are refreshed on start and
 * every time the window opens.
 */
using UnityEngine;
using Game.Type;
using Game.Data;
using Game.Utility;

/// <summary>
/// 帳篷中的電腦 : 製作中的物品佇列 (SelectBtn1~5), 開始、暫停、放棄、立即完成
/// </summary>
public class CComputerForm : MonoBehaviour
{
	private const int C_SlotNum = 5;

	public static CComputerForm Instance = null;

	/// <summary>
	/// Slots use indices 1 to 5; index 0 is unused.
	/// </summary>
	public UIButton[] SelectBtn = new UIButton[C_SlotNum + 1];
	public UIButton BtnMakeUp;
	public UIButton BtnPause;
	public UIButton BtnAbortMaking;
	public UIButton BtnCompleteMake;

	void Start()
	{
		Instance = this;
		for (int i = 1; i <= C_SlotNum; i++)
		{
			SelectBtn[i] = g_Func.CreateBtnClick(gameObject, "SelectBtn" + i, i.ToString(), this, "OnSelectSlot", true);
			// Each slot is labelled as soon as its button is created.
			AddOne((byte)i);
		}
		BtnMakeUp = g_Func.GetComponent<UIButton>(g_Func.FindObjChild(gameObject, "Btn_MakeUp"));
		BtnPause = g_Func.GetComponent<UIButton>(g_Func.FindObjChild(gameObject, "Btn_Pause"));
		BtnAbortMaking = g_Func.GetComponent<UIButton>(g_Func.FindObjChild(gameObject, "Btn_AbortMaking"));
		BtnCompleteMake = g_Func.GetComponent<UIButton>(g_Func.FindObjChild(gameObject, "Btn_CompleteMake"));
		g_Func.UIBtnAddClickMethod(gameObject, "Btn_MakeUp", this, "DoMakeUp", true);
		g_Func.UIBtnAddClickMethod(gameObject, "Btn_Pause", this, "DoPause", true);
		g_Func.UIBtnAddClickMethod(gameObject, "Btn_AbortMaking", this, "DoAbort", true);
		g_Func.UIBtnAddClickMethod(gameObject, "Btn_CompleteMake", this, "DoComplete", true);
		g_Func.UIBtnAddClickMethod(gameObject, "Btn_Close", this, "FormDisAppear", true);
		// The window starts hidden until FormAppear opens it.
		g_Func.SetGOActive(gameObject, false);
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	/// <summary>
	/// 開啟電腦 (選取目前的製作)
	/// </summary>
	public void FormAppear(GameObject go)
	{
		g_Func.SetGOActive(gameObject, true);
		for (int i = 1; i <= C_SlotNum; i++)
			AddOne((byte)i);
	}

	private void FormDisAppear()
	{
		g_Func.SetGOActive(gameObject, false);
	}

	/// <summary>
	/// 佇列某格有物品
	/// </summary>
	public void AddOne(byte byIdx)
	{
		CUtensilManage cMgr = CUtensilManage.Instance;
		// Nothing happens when the manager or its array is missing, the slot is 0 or above 5, or
		// the button does not exist.
		if (cMgr == null || cMgr.MakingThingAry == null || byIdx == 0 || byIdx > C_SlotNum || SelectBtn[byIdx] == null)
			return;
		rMakingThingData rMake = cMgr.MakingThingAry[byIdx];
		// An empty slot (ID 0) shows nothing; an item with quantity 3 shows its name followed by "
		// x3".
		string strShow = (rMake.Id != 0) ? DataMgrs.ItemData.GetName(rMake.Id) + " x" + rMake.Quant : string.Empty;
		g_Func.SetLabelShow(SelectBtn[byIdx].GetComponentInChildren<UILabel>(), strShow);
	}

	/// <summary>
	/// 佇列某格清空
	/// </summary>
	public void ClearOne(byte byIdx)
	{
		if (byIdx == 0 || byIdx > C_SlotNum || SelectBtn[byIdx] == null)
			return;
		g_Func.SetLabelShow(SelectBtn[byIdx].GetComponentInChildren<UILabel>(), string.Empty);
		// Only clearing re-enables the button; AddOne leaves its enabled state unchanged.
		SelectBtn[byIdx].isEnabled = true;
	}

	/// <summary>
	/// 製作中不能拖動佇列
	/// </summary>
	public void SetBtnDrag(bool bCanDrag)
	{
		for (int i = 1; i <= C_SlotNum; i++)
		{
			if (SelectBtn[i] == null)
				continue;
			UIDragDropItem cDrag = SelectBtn[i].GetComponent<UIDragDropItem>();
			// Only slot buttons that carry a drag component are affected.
			if (cDrag != null)
				cDrag.enabled = bCanDrag;
		}
	}

	private void OnSelectSlot(GameObject goBtn)
	{
		ushort wIdx;
		// A name that does not parse as a number leaves the manager's selection unchanged.
		if (goBtn != null && CUtensilManage.Instance != null && ushort.TryParse(goBtn.name, out wIdx))
			CUtensilManage.Instance.MsgIdx2 = wIdx;
	}

	private void DoMakeUp()
	{
		if (CUtensilManage.Instance != null)
			CUtensilManage.Instance.DoContinueMaking();
	}

	private void DoPause()
	{
		if (CUtensilManage.Instance != null)
			CUtensilManage.Instance.DoPauseMaking();
	}

	private void DoAbort()
	{
		if (CUtensilManage.Instance != null)
			CUtensilManage.Instance.DoAbortMaking();
	}

	private void DoComplete()
	{
		// Completion is handed to the house form together with this window's object, not to the
		// utensil manager.
		if (CHouseForm.Instance != null)
			CHouseForm.Instance.CompleteMake(gameObject);
	}
}
