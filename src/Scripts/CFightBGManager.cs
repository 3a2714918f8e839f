/*
 * Loads the battle background. SetFightBG stores the background number in a static, so a fight
 * screen created later can load it in Start, and LoadBG requests a background prefab and its atlas
 * as two downloads. The two completion handlers may arrive in either order; each calls SetBGAtlas,
 * which assigns the atlas to every sprite in the background once both are present. Downloaded
 * names are tracked so that ClearStream can free them outside a fight.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Type;
using Game.Download;
using Game.Utility;

/// <summary>
/// 戰鬥背景 : 戰鬥場景中的背景物件(FightBG_編號)與其圖集(Atlas_FightBG_編號), 下載後放到背景位置
/// </summary>
public class CFightBGManager : MonoBehaviour
{
	private const string C_BGSubDir = "FightBG/";
	private const string C_BGPrefix = "FightBG_";
	private const string C_AtlasPrefix = "Atlas_FightBG_";

	//本場戰鬥的背景 (伺服器通知時戰鬥畫面可能還沒產生)
	private static ushort s_wNowBG = 0;
	//下載過的背景檔, 換場景後釋放
	private static List<string> s_tStreamNames = new List<string>();

	private GameObject m_goBG = null;
	private UIAtlas m_cAtlas = null;

	public static CFightBGManager Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		if (s_wNowBG != 0)
			LoadBG(s_wNowBG);
	}

	void OnDestroy()
	{
		// Cleared only if it is still this object, so a newer instance set in Awake is not dropped
		// when an older one is destroyed.
		if (Instance == this)
			Instance = null;
	}

	/// <summary>
	/// 設定本場戰鬥的背景
	/// </summary>
	public static void SetFightBG(ushort wBG)
	{
		s_wNowBG = wBG;
		if (Instance != null)
			Instance.LoadBG(wBG);
	}

	private void LoadBG(ushort wBG)
	{
		// For background 12 the names are "FightBG_12" and "Atlas_FightBG_12".
		string strBG = C_BGPrefix + wBG;
		string strAtlas = C_AtlasPrefix + wBG;
		AddStreamName(strBG);
		AddStreamName(strAtlas);
		WL.CallDownload(strBG, C_BGSubDir, (int)E_PrefabUseType.FightBGPrefab);
		WL.CallDownload(strAtlas, C_BGSubDir, (int)E_PrefabUseType.FightBGAtlas);
	}

	private static void AddStreamName(string strName)
	{
		if (!s_tStreamNames.Contains(strName))
			s_tStreamNames.Add(strName);
	}

	private static T LoadFromDownload<T>(COneDownloadRec cDownload) where T : Object
	{
		if (cDownload == null || cDownload.CompleteWWW == null || cDownload.CompleteWWW.assetBundle == null)
			return null;
		// The asset is looked up under the same name as the downloaded file.
		return cDownload.CompleteWWW.assetBundle.Load(cDownload.DownloadFileName, typeof(T)) as T;
	}

	#region 下載完成
	public void AfterBGPrefabDownloadDo(COneDownloadRec cDownload)
	{
		GameObject goPrefab = LoadFromDownload<GameObject>(cDownload);
		if (goPrefab == null)
			return;
		// A later background replaces the earlier one: the old object is destroyed, then the new
		// one is attached at zero position and unit scale.
		if (m_goBG != null)
			g_Func.DestroyAndGC(m_goBG, false);
		m_goBG = Instantiate(goPrefab) as GameObject;
		m_goBG.name = cDownload.DownloadFileName;
		m_goBG.transform.parent = transform;
		m_goBG.transform.localPosition = Vector3.zero;
		m_goBG.transform.localScale = Vector3.one;
		SetBGAtlas();
	}

	public void AfterAtlasDownloadDo(COneDownloadRec cDownload)
	{
		GameObject goAtlas = LoadFromDownload<GameObject>(cDownload);
		m_cAtlas = (goAtlas != null) ? goAtlas.GetComponent<UIAtlas>() : null;
		SetBGAtlas();
	}

	private void SetBGAtlas()
	{
		if (m_goBG == null || m_cAtlas == null)
			return;
		UISprite[] arySprite = m_goBG.GetComponentsInChildren<UISprite>(true);
		// Passing true includes inactive children, so hidden parts of the background get the atlas
		// too.
		for (int i = 0; i < arySprite.Length; i++)
			arySprite[i].atlas = m_cAtlas;
	}

	//下載失敗 : 沒有背景就留空白
	public void AfterAtlasDownloadFail(string strName)
	{
		s_tStreamNames.Remove(strName);
		WL.DebugLog.AddWarningLog("戰鬥背景圖集下載失敗: " + strName);
	}

	public void BGPrefabFailDownload(string strName)
	{
		s_tStreamNames.Remove(strName);
		WL.DebugLog.AddWarningLog("戰鬥背景下載失敗: " + strName);
	}
	#endregion

	/// <summary>
	/// 換場景後釋放戰鬥背景的下載資料
	/// </summary>
	public static void ClearStream()
	{
		// Skipped during a fight so the current background stays. Resetting s_wNowBG keeps the
		// next fight screen's Start from loading the old background.
		if (WL.GameManager == null || WL.GameManager.StreamManager == null || WL.IsFighting)
			return;
		for (int i = 0; i < s_tStreamNames.Count; i++)
			WL.GameManager.StreamManager.FreeDownloadedStream(s_tStreamNames[i]);
		s_tStreamNames.Clear();
		s_wNowBG = 0;
	}
}
