/*
 * Hands out UI atlases by their download name and caches each atlas found among the downloaded
 * streams in m_tAtlasMap. When a skill or item atlas is missing, it requests a download. For item
 * atlases, the requesting sprite and its callback wait in two dictionaries keyed by the sprite.
 * AfterItemAtlasDownload then assigns the atlas and runs the callback, while FailDonwloadItemAtlas
 * just drops the waiters. The release methods remove cached atlases and free their streams.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Type;
using Game.Utility;

/// <summary>
/// 圖集的管理 : 角色、裝備、物品、技能圖集由下載取得, 物品圖集下載完成後補上等待中的圖示
/// </summary>
public class CAtlasManager : MonoBehaviour
{
	// 一個物品圖集放的圖數
	private const int C_ItemPicPerAtlas = 100;
	private const string C_ItemAtlasSubDir = "Item/";
	private const string C_SkillAtlasName = "Atlas_Skills";

	// 已取得的圖集 (以下載檔名)
	private Dictionary<string, UIAtlas> m_tAtlasMap = new Dictionary<string, UIAtlas>();
	// 等待物品圖集的圖示與完成後的處理
	private Dictionary<UISprite, string> m_tWaitSprite = new Dictionary<UISprite, string>();
	/// <summary>
	/// Entries are added and removed in both wait dictionaries together, so a sprite found in
	/// m_tWaitSprite always has a m_tWaitProc entry for the lookup below.
	/// </summary>
	private Dictionary<UISprite, ProcOfVoidWihtSprite> m_tWaitProc = new Dictionary<UISprite, ProcOfVoidWihtSprite>();

	void Awake()
	{
		if (WL.GameManager != null)
			WL.GameManager.AtlasManager = this;
	}

	#region 取得圖集
	/// <summary>
	/// 從已下載的資料取出圖集
	/// </summary>
	private UIAtlas FindAtlas(string strName)
	{
		UIAtlas cAtlas;
		// A cached atlas whose Unity object was destroyed compares equal to null, so it falls
		// through and is searched for again.
		if (m_tAtlasMap.TryGetValue(strName, out cAtlas) && cAtlas != null)
			return cAtlas;
		if (WL.GameManager == null || WL.GameManager.StreamManager == null)
			return null;
		GameObject goAtlas = WL.GameManager.StreamManager.GetPrefabObj(strName, false);
		cAtlas = (goAtlas != null) ? goAtlas.GetComponent<UIAtlas>() : null;
		// Only a found atlas is cached, so a miss is retried on every call.
		if (cAtlas != null)
			m_tAtlasMap[strName] = cAtlas;
		return cAtlas;
	}

	private UIAtlas GetRoleAtlas(int iPicNum, string strColor)
	{
		string strName;
		gGameRuleFunc.CombineNumAndColorToFileName(iPicNum, strColor ?? string.Empty, out strName);
		return FindAtlas("Atlas_Role_" + strName);
	}

	public UIAtlas GetAtlas_Role(int iPicNum)
	{
		return GetRoleAtlas(iPicNum, string.Empty);
	}

	public UIAtlas GetAtlas_Npc(int iPicNum, string strColor)
	{
		return GetRoleAtlas(iPicNum, strColor);
	}

	public UIAtlas GetAtlas_Equip(int iPicNum, string strColor)
	{
		return GetRoleAtlas(iPicNum, strColor);
	}

	public UIAtlas GetAtlas_Skills()
	{
		UIAtlas cAtlas = FindAtlas(C_SkillAtlasName);
		if (cAtlas == null)
			CallAtlasDownload(C_SkillAtlasName);
		return cAtlas;
	}

	/// <summary>
	/// 物品圖示的圖集, 還沒下載時先下載, 完成後設定到 cSprite 並呼叫 tAfterDo
	/// </summary>
	public UIAtlas GetAtlas_Item(UISprite cSprite, int iPicID, ProcOfVoidWihtSprite tAfterDo = null)
	{
		// Pictures are grouped by hundreds: picture 1234 gives 1234 / 100 = 12 and the name
		// Atlas_Item_012, and pictures 0 to 99 share Atlas_Item_000.
		string strName = string.Format("Atlas_Item_{0:D3}", iPicID / C_ItemPicPerAtlas);
		UIAtlas cAtlas = FindAtlas(strName);
		if (cAtlas != null)
			return cAtlas;
		if (cSprite != null)
		{
			// A repeated request for the same sprite overwrites its earlier wait entry, so only
			// the latest atlas name and callback are kept for it.
			m_tWaitSprite[cSprite] = strName;
			m_tWaitProc[cSprite] = tAfterDo;
		}
		CallAtlasDownload(strName);
		return null;
	}

	private void CallAtlasDownload(string strName)
	{
		// Every request made here, the skill atlas included, goes to the Item/ subdirectory with
		// the ItemAtlas use type, and only when CheckCanDownload allows it.
		if (WL.GameManager != null && WL.GameManager.CheckCanDownload(strName))
			WL.CallDownload(strName, C_ItemAtlasSubDir, (int)E_PrefabUseType.ItemAtlas);
	}
	#endregion

	#region 下載結果
	public void AfterItemAtlasDownload(string strDownloadName)
	{
		// The extension is stripped so the name matches the Atlas_Item_xxx names stored in the
		// wait list.
		string strName = System.IO.Path.GetFileNameWithoutExtension(strDownloadName);
		UIAtlas cAtlas = FindAtlas(strName);
		// Matching sprites are collected first because the dictionaries cannot be changed while
		// they are being enumerated.
		List<UISprite> tDone = new List<UISprite>();
		foreach (KeyValuePair<UISprite, string> pair in m_tWaitSprite)
		{
			if (pair.Value == strName)
				tDone.Add(pair.Key);
		}
		for (int i = 0; i < tDone.Count; i++)
		{
			UISprite cSprite = tDone[i];
			ProcOfVoidWihtSprite tAfterDo = m_tWaitProc[cSprite];
			m_tWaitSprite.Remove(cSprite);
			m_tWaitProc.Remove(cSprite);
			// The wait entries are already removed at this point, even for a destroyed sprite or a
			// still-missing atlas, so no waiter for this name remains after the call.
			if (cSprite == null || cAtlas == null)
				continue;
			cSprite.atlas = cAtlas;
			if (tAfterDo != null)
				tAfterDo(cSprite);
		}
	}

	public void FailDonwloadItemAtlas(string strDownloadName)
	{
		string strName = System.IO.Path.GetFileNameWithoutExtension(strDownloadName);
		List<UISprite> tFail = new List<UISprite>();
		foreach (KeyValuePair<UISprite, string> pair in m_tWaitSprite)
		{
			if (pair.Value == strName)
				tFail.Add(pair.Key);
		}
		for (int i = 0; i < tFail.Count; i++)
		{
			m_tWaitSprite.Remove(tFail[i]);
			m_tWaitProc.Remove(tFail[i]);
		}
	}
	#endregion

	#region 釋放
	/// <summary>
	/// 釋放物品圖集 (bAll 連角色圖集一起)
	/// </summary>
	public void ReleaseAllItemAtlas(bool bAll)
	{
		// The keys are copied because ClearEquipAtlas removes entries from m_tAtlasMap inside the
		// loop.
		List<string> tNames = new List<string>(m_tAtlasMap.Keys);
		for (int i = 0; i < tNames.Count; i++)
		{
			if (bAll || tNames[i].StartsWith("Atlas_Item_"))
				ClearEquipAtlas(tNames[i]);
		}
		// All waiting sprites are dropped whatever bAll is.
		m_tWaitSprite.Clear();
		m_tWaitProc.Clear();
	}

	/// <summary>
	/// 釋放一個圖集
	/// </summary>
	public void ClearEquipAtlas(string strName)
	{
		if (string.IsNullOrEmpty(strName))
			return;
		m_tAtlasMap.Remove(strName);
		if (WL.GameManager != null && WL.GameManager.StreamManager != null)
			WL.GameManager.StreamManager.FreeDownloadedStream(strName);
	}
	#endregion
}
