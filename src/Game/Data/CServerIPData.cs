/*
 * Parses the downloaded server list into groups keyed by DBNo, each group holding its game servers
 * in file order.
 */
using System.Collections.Generic;

using Game.Type;
using Game.Download;

namespace Game.Data
{
	//---------------------------------------------
	// 伺服器清單 (ServerIp.txt) : 一行一個遊戲伺服器(分流), 以 DBNo 分群
	// 欄位 : DBNo	DBName	Name	IP	Port
	//---------------------------------------------
	public class CServerIPData : CBaseBeforeGameStartDownloadObj
	{
		public List<rDBInfo> CurrentDBInfoList = new List<rDBInfo>();

		public override string MyDownloadFileName { get { return "ServerIp.txt"; } }

		public override E_TextKind DataUseKind { get { return E_TextKind.ServerIp; } }

		//--------------------------------------------------
		public override bool DoLoadFromDownload(COneDownloadRec cDnl)
		{
			// Missing text returns false before Clear runs, so the previous list survives a failed
			// load.
			if ((cDnl == null) || (cDnl.PureText == null))	return false;

			CurrentDBInfoList.Clear();
			RTDATA tTable = new RTDATA(cDnl.PureText);
			while (tTable.NextRow())
			{
				int iDBNo = tTable.Get<int>("DBNo");
				// Rows that share a DBNo join the existing group, and only the first such row's
				// DBName is kept. Example: rows with DBNo 1, 2, 1 give two groups, and group 1
				// holds two servers.
				int iIdx = CurrentDBInfoList.FindIndex(delegate(rDBInfo tDB) { return tDB.DBNo == iDBNo; });
				if (iIdx < 0)
				{
					rDBInfo tNewDB = new rDBInfo();
					tNewDB.DBNo = iDBNo;
					tNewDB.DBName = tTable.Get<string>("DBName") ?? string.Empty;
					tNewDB.GSIpList = new List<rGSIpInfo>();
					CurrentDBInfoList.Add(tNewDB);
					iIdx = CurrentDBInfoList.Count - 1;
				}

				rGSIpInfo tGS = new rGSIpInfo();
				tGS.Name = tTable.Get<string>("Name") ?? string.Empty;
				tGS.IP = tTable.Get<string>("IP") ?? string.Empty;
				tGS.Port = tTable.Get<int>("Port");
				// rDBInfo is a struct, so the indexer returns a copy, but that copy shares the
				// same GSIpList object, so the Add reaches the stored group.
				CurrentDBInfoList[iIdx].GSIpList.Add(tGS);
			}
			return true;
		}
	}
}
