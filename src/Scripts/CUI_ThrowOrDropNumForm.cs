/*
 * Holds the ask-quantity-before-throwing setting. It is loaded from PlayerPrefs key ThrowAskNum
 * when the component awakes and saved as 1 or 0 each time DoCheck flips it. After every change,
 * the item form's and compound form's quantity checkboxes are set to the same value. The number
 * input resets to 1 whenever the form is shown.
 */
using UnityEngine;
using Game.Logic;

/// <summary>
/// 丟棄 / 掉落數量 : 勾選時丟棄前先詢問數量, 勾選狀態同步到物品與合成視窗的勾選框
/// </summary>
public class CUI_ThrowOrDropNumForm : CBaseForm
{
	private const string C_SaveAskNum = "ThrowAskNum";

	private UIInput m_InputNum;

	/// <summary>
	/// 丟棄前詢問數量
	/// </summary>
	public bool IsAskNum { get; private set; }

	public override string MyObjName { get { return "Form_ThrowOrDropNum"; } }

	void Awake()
	{
		IsAskNum = PlayerPrefs.GetInt(C_SaveAskNum, 0) != 0;
	}

	public override void OnCreateDo()
	{
		m_InputNum = FindShowComp<UIInput>("Input_Num");
		LinkBtn("Btn_Close", "Disappear");
	}

	public override void OnShowStateChange()
	{
		if (Visible && m_InputNum != null)
			m_InputNum.value = "1";
	}

	/// <summary>
	/// 勾選框被點 : 切換並同步
	/// </summary>
	public void DoCheck()
	{
		IsAskNum = !IsAskNum;
		PlayerPrefs.SetInt(C_SaveAskNum, IsAskNum ? 1 : 0);
		TriggerAllCheckedBox();
	}

	/// <summary>
	/// 所有勾選框依目前狀態顯示
	/// </summary>
	public void TriggerAllCheckedBox()
	{
		UIHandle.UI_ItemForm.SetQuantCheckBox(IsAskNum);
		UIHandle.UI_ComPoundForm.SetQuantCheckBox(IsAskNum);
	}
}
