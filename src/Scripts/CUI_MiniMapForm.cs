/*
 * Minimap window that loads the current scene's map atlas, named MiniMap_ plus the scene number,
 * and keeps one marker clone per NPC atlas download name. DoReset picks up the new atlas at once
 * if it is already streamed, otherwise requests it. It then asks the scene to send its minimap
 * objects. Markers are kept until ClearMNpcObjList or LogoutDo destroys them.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Logic;
using Game.Type;
using Game.Utility;

/// <summary>
/// 小地圖 : 目前場景的地圖圖集 (MiniMap_場景編號) 與地圖上的 NPC 標記
/// </summary>
public class CUI_MiniMapForm : CBaseForm
{
	private const string C_MiniMapSubDir = "MiniMap/";

	private UISprite m_SprMap;
	private UILabel m_LabScene;
	private GameObject m_goMarkTemplate;
	/// <summary>
	/// The atlas name for the current scene; download callbacks for any other name are ignored.
	/// </summary>
	private string m_strMapAtlas = string.Empty;
	// 地圖上的 NPC 標記 (以圖集下載檔名)
	private Dictionary<string, GameObject> m_tMNpcObjs = new Dictionary<string, GameObject>();

	public override string MyObjName { get { return "Form_MiniMap"; } }

	public override void OnCreateDo()
	{
		mbShowOnTopOnTouch = false;
		m_SprMap = FindShowComp<UISprite>("Spr_Map");
		m_LabScene = FindShowComp<UILabel>("Label_Scene");
		m_goMarkTemplate = FindShowObj("NpcMark");
		g_Func.SetGOActive(m_goMarkTemplate, false);
		LinkBtn("Btn_Close", "Disappear");
	}

	public override void OnShowStateChange()
	{
		if (Visible)
			DoReset();
	}

	/// <summary>
	/// 進入場景後重新取得小地圖
	/// </summary>
	public void DoReset()
	{
		Cplayer cPlayer = WL.InGamePlayer;
		if (cPlayer == null)
			return;
		// For example, scene 12 gives MiniMap_12.
		m_strMapAtlas = "MiniMap_" + cPlayer.SceneNum;
		g_Func.SetLabelShow(m_LabScene, cPlayer.SceneNum.ToString());
		// An already streamed atlas is applied right away; otherwise a download is requested only
		// if allowed, and AfterAtlasDownloadDo applies it later.
		if (WL.GameManager.StreamManager.ContainSingleObj(m_strMapAtlas))
			AfterAtlasDownloadDo(m_strMapAtlas);
		else if (WL.GameManager.CheckCanDownload(m_strMapAtlas))
			WL.CallDownload(m_strMapAtlas, C_MiniMapSubDir, (int)E_PrefabUseType.MiniMap);
		// The scene's objects are requested even while the map atlas is still loading.
		NowScene.CallAllMiniMapObj();
	}

	/// <summary>
	/// 要求 Npc 在小地圖上的標記圖集, 下載完成時由 ShowMNpcObjOnMiniMap 加上標記
	/// </summary>
	public void CallMNpcObj(CNpcAction cNpc)
	{
		if (m_goMarkTemplate == null || cNpc == null)
			return;
		// The hidden template's sprite is the download target; markers are created later in
		// ShowMNpcObjOnMiniMap.
		CBaseRoleAction.DoAtlasDownload(m_goMarkTemplate.GetComponent<UISprite>(), cNpc.BodyPicNum, cNpc.ColorTable, E_PrefabUseType.MiniMapObj);
	}

	/// <summary>
	/// 小地圖圖集下載完成
	/// </summary>
	public void AfterAtlasDownloadDo(string strDownloadName)
	{
		// The path and extension are stripped before comparing, and a download for an older scene
		// no longer matches m_strMapAtlas.
		if (m_SprMap == null || System.IO.Path.GetFileNameWithoutExtension(strDownloadName) != m_strMapAtlas)
			return;
		GameObject goAtlas = WL.GameManager.StreamManager.GetPrefabObj(m_strMapAtlas, false);
		if (goAtlas != null)
			m_SprMap.atlas = goAtlas.GetComponent<UIAtlas>();
		// The sprite name is set to the atlas name even when no atlas object was found.
		m_SprMap.spriteName = m_strMapAtlas;
	}

	/// <summary>
	/// NPC 圖集下載完成時在小地圖加上標記
	/// </summary>
	public void ShowMNpcObjOnMiniMap(string strDownloadName, UIAtlas cAtlas)
	{
		if (m_goMarkTemplate == null || cAtlas == null || string.IsNullOrEmpty(strDownloadName))
			return;
		GameObject goMark;
		if (!m_tMNpcObjs.TryGetValue(strDownloadName, out goMark) || goMark == null)
		{
			// New markers are cloned beside the template; this method sets only the atlas, not the
			// position.
			goMark = NGUITools.AddChild(m_goMarkTemplate.transform.parent.gameObject, m_goMarkTemplate);
			goMark.name = strDownloadName;
			g_Func.SetGOActive(goMark, true);
			m_tMNpcObjs[strDownloadName] = goMark;
		}
		UISprite cSprite = goMark.GetComponent<UISprite>();
		if (cSprite != null)
			cSprite.atlas = cAtlas;
	}

	/// <summary>
	/// 換場景前清除 NPC 標記
	/// </summary>
	public void ClearMNpcObjList()
	{
		foreach (GameObject goMark in m_tMNpcObjs.Values)
			g_Func.DestroyAndGC(goMark, false);
		// Cleared after destroying, so the next scene starts with no name matches.
		m_tMNpcObjs.Clear();
	}

	public void LogoutDo()
	{
		ClearMNpcObjList();
		// Clearing the atlas name makes any late map download after logout fail the name check.
		m_strMapAtlas = string.Empty;
		Disappear();
	}
}
