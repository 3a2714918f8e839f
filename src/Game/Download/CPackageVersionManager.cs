/*
 * Loads a table of file names and version numbers from a download and answers version lookups,
 * returning 0 for any file not listed.
 */
using System.Collections.Generic;
using Game.Type;
using Game.Data;

namespace Game.Download
{
	//---------------------------------------------
	// 下載檔的版本表 (PackageVer.txt) : 快取下載時以版本號判斷是否重抓
	// 欄位 : FileName	Version
	//---------------------------------------------
	public class CPackageVersionManager : CBaseBeforeGameStartDownloadObj
	{
		private Dictionary<string, int> m_tVersions = new Dictionary<string, int>();

		public override string MyDownloadFileName { get { return "PackageVer.txt"; } }

		public override E_TextKind DataUseKind { get { return E_TextKind.PackageVer; } }

		//--------------------------------------------------
		public override bool DoLoadFromDownload(COneDownloadRec cDnl)
		{
			// Empty or missing text returns false before Clear runs, so the previous table is
			// kept.
			if ((cDnl == null) || string.IsNullOrEmpty(cDnl.PureText))	return false;

			m_tVersions.Clear();
			RTDATA tTable = new RTDATA(cDnl.PureText);
			while (tTable.NextRow())
			{
				string strName = tTable.Get<string>("FileName");
				// Rows without a file name are skipped, a repeated name keeps its last version,
				// and a blank Version cell reads as 0.
				if (!string.IsNullOrEmpty(strName))	m_tVersions[strName] = tTable.Get<int>("Version");
			}

			return true;
		}

		// 檔案的版本號, 沒有列在表中為 0
		public int GetPackageVersion(string strFileName)
		{
			int iVer;
			return ((strFileName != null) && m_tVersions.TryGetValue(strFileName, out iVer)) ? iVer : 0;
		}
	}
}
