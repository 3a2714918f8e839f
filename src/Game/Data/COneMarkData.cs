/*
 * Holds one mark record: its mark ID and the bit position it uses in the player's marks.
 */
namespace Game.Data
{
	//---------------------------------------------
	// 記錄值(任務標記)資料 : 一筆 (MarkData.txt 一列)
	//---------------------------------------------
	public class COneMarkData : IGameDataStruct
	{
		public ushort	ID;				// 記錄值編號
		/// <summary>
		/// Key of the mark manager's second index, used by FindOne2.
		/// </summary>
		public ushort	BitID;			// 玩家記錄值的位置

		//---------------
		public COneMarkData()
		{
		}

		// 一筆資料讀取
		public COneMarkData(RTDATA tRow)
		{
			ID = tRow.Get<ushort>("ID");
			BitID = tRow.Get<ushort>("BitID");
		}
	}
}
