/*
 * Base class for windows whose display object is instantiated from a prefab named MyObjName and
 * parented under the form root. Appear loads and links that object, calling OnCreateDo once for
 * each new object. If no prefab exists yet, it sets a wait flag and requests a download, and
 * OnDownloadComplete later finishes loading and shows the window if the flag is still set.
 * Disappear may destroy the object, so the next Appear builds and links a new one.
 */
using System.IO;
using UnityEngine;
using Game.Type;
using Game.Logic;
using Game.Download;
using Game.Utility;

/// <summary>
/// 所有視窗的基底 :
/// 視窗物件(Form_X)由下載取得(E_PrefabUseType.UI)或在場景中找到, 放到視窗根物件下後呼叫 OnCreateDo,
/// Appear / Disappear / TriggerAppear 控制顯示與隱藏
/// </summary>
public abstract class CBaseForm : MonoBehaviour
{
	// 視窗下載時的子目錄
	public const string C_FormSubDir = "Form/";

	// 視窗的顯示物件
	protected GameObject m_oShow = null;
	// 關閉時刪除顯示物件 (下次顯示時重新建立連結)
	protected bool m_bCloseDestroyed = false;
	// 點到時移到最上層(一般視窗), false 為常駐的介面
	protected internal bool mbShowOnTopOnTouch = true;

	// 同 mbShowOnTopOnTouch (舊名)
	protected bool m_bShowOnTopOnTouch
	{
		get { return mbShowOnTopOnTouch; }
		set { mbShowOnTopOnTouch = value; }
	}

	private bool m_bVisible = false;
	// 下載完成後要顯示
	private bool m_bWaitAppear = false;
	// 已建立連結 (OnCreateDo)
	private bool m_bLinked = false;

	/// <summary>
	/// 視窗物件名稱, 也是下載的檔名
	/// </summary>
	public abstract string MyObjName { get; }

	/// <summary>
	/// 視窗物件建立後的連結
	/// </summary>
	public abstract void OnCreateDo();

	/// <summary>
	/// 顯示狀態改變時
	/// </summary>
	public abstract void OnShowStateChange();

	public GameObject FShowObj
	{
		get { return m_oShow; }
		set { m_oShow = value; }
	}

	public bool Visible
	{
		// This reports false whenever the display object is gone, even if the flag is set.
		get { return m_bVisible && m_oShow != null; }
		set
		{
			m_bVisible = value;
			if (m_oShow != null)
				g_Func.SetGOActive(m_oShow, value);
			// Subclasses are notified on every assignment, including repeats of the same value and
			// times when no object exists.
			OnShowStateChange();
		}
	}

	#region 顯示與隱藏
	public virtual void Appear()
	{
		if (!LoadShowObj(null))
		{
			// 還沒有視窗物件, 下載完成後再顯示
			m_bWaitAppear = true;
			CallFormDownload();
			return;
		}
		m_bWaitAppear = false;
		Visible = true;
		// The window is made visible before it is raised to the top.
		UIHandle.SetFormOnTop(MyObjName);
	}

	public virtual void Disappear()
	{
		// Cleared first, so a download that completes after a close does not reopen the window.
		m_bWaitAppear = false;
		if (m_oShow == null)
			return;

		Visible = false;
		if (m_bCloseDestroyed)
		{
			// The link flag is reset as well, so OnCreateDo runs again for the next object that is
			// created.
			g_Func.DestroyAndGC(m_oShow, false);
			m_oShow = null;
			m_bLinked = false;
		}
	}

	public virtual void TriggerAppear()
	{
		if (Visible)
			Disappear();
		else
			Appear();
	}
	#endregion

	#region 視窗物件的取得
	/// <summary>
	/// 嘗試取得視窗物件 : 先從下載記錄, 再從已下載的資料流中取出 Prefab, 放到視窗根物件下
	/// </summary>
	protected virtual bool TryLoadShowObj(COneDownloadRec cDown)
	{
		// An existing object counts as loaded, so nothing is instantiated twice.
		if (m_oShow != null)
			return true;

		GameObject oPrefab = null;
		// The finished download's bundle is tried first, then the stream manager.
		if (cDown != null && cDown.CompleteWWW != null && cDown.CompleteWWW.assetBundle != null)
			oPrefab = cDown.CompleteWWW.assetBundle.Load(MyObjName, typeof(GameObject)) as GameObject;
		if (oPrefab == null && WL.GameManager != null && WL.GameManager.StreamManager != null)
			oPrefab = WL.GameManager.StreamManager.GetPrefabObj(MyObjName, false);
		if (oPrefab == null)
			return false;

		// Without a form root, the object goes under this component's own transform.
		Transform tRoot = (WL.FormRoot != null) ? WL.FormRoot.transform : transform;
		m_oShow = Instantiate(oPrefab) as GameObject;
		m_oShow.name = MyObjName;
		m_oShow.transform.parent = tRoot;
		m_oShow.transform.localScale = Vector3.one;
		return true;
	}

	/// <summary>
	/// 取得視窗物件後建立連結
	/// </summary>
	private bool LoadShowObj(COneDownloadRec cDown)
	{
		if (m_oShow != null && m_bLinked)
			return true;
		// 視窗物件可能已先取得(TryLoadShowObj)但還沒建立連結
		if (m_oShow == null && (!TryLoadShowObj(cDown) || m_oShow == null))
			return false;

		// A newly linked object starts hidden; Appear then shows it through Visible.
		g_Func.SetGOActive(m_oShow, false);
		m_bLinked = true;
		OnCreateDo();
		return true;
	}

	/// <summary>
	/// 要求下載視窗物件, 完成時經 UIHandle.DoOnComplete 回到 OnDownloadComplete
	/// </summary>
	private void CallFormDownload()
	{
		if (WL.GameManager == null || string.IsNullOrEmpty(MyObjName))
			return;
		if (WL.GameManager.CheckCanDownload(MyObjName))
			WL.CallDownload(MyObjName, C_FormSubDir, (int)E_PrefabUseType.UI);
	}

	/// <summary>
	/// 視窗物件下載完成
	/// </summary>
	public void OnDownloadComplete(COneDownloadRec cDown)
	{
		if (!LoadShowObj(cDown))
			return;
		// Appear runs only if a request is pending, so a download that finishes after Disappear
		// just prepares the object.
		if (m_bWaitAppear)
			Appear();
	}

	/// <summary>
	/// 是不是這個下載檔名的視窗
	/// </summary>
	public bool IsMyDownload(string strFileName)
	{
		if (string.IsNullOrEmpty(strFileName) || string.IsNullOrEmpty(MyObjName))
			return false;
		// Folder and extension are ignored: "Form/Form_BlackMask.dat" gives "Form_BlackMask".
		return Path.GetFileNameWithoutExtension(strFileName) == MyObjName;
	}
	#endregion

	/// <summary>
	/// 在視窗物件(含子孫)中以名稱找元件
	/// </summary>
	protected T FindShowComp<T>(string strName) where T : Component
	{
		GameObject go = g_Func.FindObjChild(m_oShow, strName);
		return (go != null) ? go.GetComponent<T>() : null;
	}

	/// <summary>
	/// 在視窗物件(含子孫)中以名稱找物件
	/// </summary>
	protected GameObject FindShowObj(string strName)
	{
		return g_Func.FindObjChild(m_oShow, strName);
	}

	/// <summary>
	/// 視窗中的按鈕點擊時呼叫本視窗的方法
	/// </summary>
	protected void LinkBtn(string strBtnName, string strMethod)
	{
		g_Func.UIBtnAddClickMethod(m_oShow, strBtnName, this, strMethod, true);
	}

	public virtual void OnDestroy()
	{
		if (m_oShow != null)
			g_Func.DestroyAndGC(m_oShow, false);
		m_oShow = null;
	}
}
