/*
 * Shows the loading screen while at least one requester is registered, and hides it when none are
 * left. Requesters are kept in a list without duplicates and add or remove themselves by
 * reference. After a scene load, requesters that were destroyed are dropped, and the loading
 * object is looked up again under the new form root.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Utility;

/// <summary>
/// 讀取中畫面 : 有任何物件要求時顯示, 全部解除後關閉
/// </summary>
public class CLoadingAnimManager : MonoBehaviour
{
	private const string C_LoadingObjName = "NowLoading";

	// 要求顯示讀取畫面的物件
	private List<object> m_tNeedList = new List<object>();
	private GameObject m_goLoading = null;

	/// <summary>
	/// 是否顯示中
	/// </summary>
	public bool IsShowing { get { return m_tNeedList.Count > 0; } }

	public void NeedShowLoadAdd(object cNeed)
	{
		// A requester that is already in the list is not added twice, so one remove always undoes
		// its add.
		if (cNeed == null || m_tNeedList.Contains(cNeed))
			return;
		m_tNeedList.Add(cNeed);
		RefreshShow();
	}

	public void NeedShowLoadRemove(object cNeed)
	{
		if (cNeed == null)
			return;
		m_tNeedList.Remove(cNeed);
		RefreshShow();
	}

	/// <summary>
	/// 換場景後 : 清掉已不存在的要求者, 重新找讀取畫面
	/// </summary>
	public void OnAfterLoadLevel()
	{
		// Only Unity objects can be found destroyed through their == null check. Plain C#
		// requesters stay in the list until they remove themselves.
		m_tNeedList.RemoveAll(delegate(object cNeed) { return (cNeed is Object) && (Object)cNeed == null; });
		m_goLoading = null;
		RefreshShow();
	}

	private void RefreshShow()
	{
		// The loading object is found lazily. While no form root exists it stays null, and the
		// show call gets null.
		if (m_goLoading == null && WL.FormRoot != null)
			m_goLoading = g_Func.FindObjChild(WL.FormRoot.gameObject, C_LoadingObjName);
		g_Func.SetGOActive(m_goLoading, IsShowing);
	}
}
