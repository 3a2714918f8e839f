/*
 * Loads the mark table and keeps a second index keyed by BitID next to the base lookup by mark ID,
 * so a record can be found either way.
 */
using System.Collections.Generic;

namespace Game.Data
{
	//---------------------------------------------
	// 記錄值資料 (MarkData.txt)
	//---------------------------------------------
	public class CMarkDataManager : CDataBehaviour_Bytes
	{
		// 以玩家記錄值位置找資料
		private Dictionary<ushort, COneMarkData> m_tByBitID = new Dictionary<ushort, COneMarkData>();

		public override string DataFileName { get { return "MarkData.txt"; } }

		//---------------------------------------------
		public override bool LoadDataFromBytes()
		{
			// Cleared before reloading so entries from an earlier load do not survive. If two rows
			// share a BitID, the later row replaces the earlier one.
			m_tByBitID.Clear();
			return LoadTextTable(delegate(RTDATA tRow)
			{
				COneMarkData cOne = new COneMarkData(tRow);
				m_tByBitID[cOne.BitID] = cOne;
				return cOne;
			});
		}

		//---------------------------------------------
		// 以記錄值編號找
		public COneMarkData FindOne(int iMarkID)		{ return FindData<COneMarkData>(iMarkID); }

		// 以玩家記錄值位置找
		public COneMarkData FindOne2(int iBitID)
		{
			COneMarkData cOne;
			// An out-of-range ID or a missing key gives a new empty record with ID and BitID 0,
			// never null.
			if ((iBitID < 0) || (iBitID > ushort.MaxValue) || !m_tByBitID.TryGetValue((ushort)iBitID, out cOne))	return new COneMarkData();
			return cOne;
		}
	}
}
