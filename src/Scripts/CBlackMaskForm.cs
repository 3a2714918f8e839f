/*
 * Full-screen mask window that stays shown only while at least one registered object asks for it
 * and closes when the last registration leaves. Before a scene change its display object can be
 * moved under this component, and afterwards moved back under the form root.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 黑幕 : 有登記的物件時蓋住畫面(斷線、等待伺服器), 換場景時先移到安全的地方保留
/// </summary>
public class CBlackMaskForm : CBaseForm
{
	// 要求顯示黑幕的物件
	private List<object> m_tRegList = new List<object>();

	public override string MyObjName { get { return "Form_BlackMask"; } }

	public override void OnCreateDo()
	{
		mbShowOnTopOnTouch = false;
	}

	public override void OnShowStateChange()
	{
		// Any attempt to show the mask with no registrations closes it again at once.
		if (Visible && m_tRegList.Count == 0)
			Disappear();
	}

	/// <summary>
	/// 登記顯示黑幕
	/// </summary>
	public void RegisterAppear(object cReg)
	{
		// An object registers only once, so a single LeaveRegDisappear call removes it.
		if (cReg != null && !m_tRegList.Contains(cReg))
			m_tRegList.Add(cReg);
		if (!Visible)
			Appear();
	}

	/// <summary>
	/// 取消登記, 沒有登記時關閉黑幕
	/// </summary>
	public void LeaveRegDisappear(object cReg)
	{
		m_tRegList.Remove(cReg);
		if (m_tRegList.Count == 0)
			Disappear();
	}

	/// <summary>
	/// 換場景前移到常駐物件下
	/// </summary>
	public void MoveToSafeParent()
	{
		if (m_oShow != null)
			m_oShow.transform.parent = transform;
	}

	/// <summary>
	/// 場景載入後放回視窗根物件
	/// </summary>
	public void MoveBackToFormRoot()
	{
		if (m_oShow != null && WL.FormRoot != null)
			m_oShow.transform.parent = WL.FormRoot.transform;
	}
}
