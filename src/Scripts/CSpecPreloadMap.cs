/*
 * Reads the downloaded preload list, where each line names one atlas and anything after "//" is
 * cut off, then asks WL.CallDownload for each atlas under the Map/ folder. It counts the returns,
 * so IsComplete turns true once as many completion calls have arrived as requests were accepted.
 */
using System.Collections.Generic;

using Game.Type;
using Game.Download;
using Game.Utility;

//---------------------------------------------
// 預載地圖圖集 (Preload_Map.txt) : 一行一個圖集名稱, "//" 之後為註解
//---------------------------------------------
public class CSpecPreloadMap : CBaseBeforeGameStartDownloadObj
{
	public const string C_MapAtlasSubDir = "Map/";

	private List<string> m_tMapList = new List<string>();
	private int m_iReturnCount = 0;

	public override string MyDownloadFileName { get { return "Preload_Map.txt"; } }

	public override E_TextKind DataUseKind { get { return E_TextKind.PreloadMap; } }

	// 預載的圖集都已回來 (成功或失敗)
	public bool IsComplete { get { return m_iReturnCount >= m_tMapList.Count; } }

	//--------------------------------------------------
	public override bool DoLoadFromDownload(COneDownloadRec cDnl)
	{
		if ((cDnl == null) || (cDnl.PureText == null))	return false;

		// A reload resets both the name list and the return count, so any earlier progress is
		// dropped.
		m_tMapList.Clear();
		m_iReturnCount = 0;
		foreach (string strOne in cDnl.PureText.Split('\n'))
		{
			string strLine = strOne;
			g_Func.CutStrAfterKey(ref strLine, "//");
			strLine = strLine.Trim();
			if (strLine.Length == 0)	continue;

			// Only names whose download call returned non-null are kept, so a refused request
			// never holds IsComplete false. An empty file leaves IsComplete true at once (0 >= 0).
			if (WL.CallDownload(strLine, C_MapAtlasSubDir, (int)E_PrefabUseType.Preload_MapAtlas) != null)
				m_tMapList.Add(strLine);
		}
		return true;
	}

	// 一個預載圖集下載結束
	public void OnReturnOneDownload()
	{
		// Capped at the list count, so extra callbacks cannot push the count past the number of
		// requests.
		if (m_iReturnCount < m_tMapList.Count)	m_iReturnCount++;
	}
}
