/*
 * Loads FightLight.txt as a pure-text download tagged E_TextKind.FightLight, then parses each row
 * into a COneFightLightData. AfterDownloadData only forwards to the base LoadFromDownload.
 */
using Game.Type;
using Game.Download;

namespace Game.Data
{
	//---------------------------------------------
	// 戰鬥光效資料 (FightLight.txt) : 以純文字檔下載
	//---------------------------------------------
	public class CFightLightDataManager : CDataBehaviour_Bytes
	{
		public override string DataFileName { get { return "FightLight.txt"; } }

		//---------------------------------------------
		public override void DoDownload()
		{
			WL.CallDownload(DataFileName, C_DataSubDir, E_DownloadType.PureTextFile, false, (int)E_TextKind.FightLight);
		}

		//---------------------------------------------
		public override bool LoadDataFromBytes()
		{
			return LoadTextTable(delegate(RTDATA tRow) { return new COneFightLightData(tRow); });
		}

		// 下載完成
		public bool AfterDownloadData(COneDownloadRec cDnl)	{ return LoadFromDownload(cDnl); }
	}
}
