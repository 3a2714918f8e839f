/*
 * Holds one scene row: ID, name, land type, restriction flags, and whether camping is blocked.
 */
namespace Game.Data
{
	//---------------------------------------------
	// 場景資料 : 一筆 (SceneData.txt 一列)
	//---------------------------------------------
	public class COneSceneData : IGameDataStruct
	{
		public ushort		ID;
		public string		Name = string.Empty;
		public byte			LandType;		// 地形 (E_LandType)
		public ushort		LimitType;		// 場景限制旗標
		public bool			NoCamp;			// 不可紮營

		//---------------
		public COneSceneData()
		{
		}

		// 一筆資料讀取
		public COneSceneData(RTDATA tRow)
		{
			ID = tRow.Get<ushort>("ID");
			// A null Name column becomes an empty string.
			Name = tRow.Get<string>("Name") ?? string.Empty;
			LandType = tRow.Get<byte>("LandType");
			LimitType = tRow.Get<ushort>("LimitType");
			NoCamp = tRow.Get<bool>("NoCamp");
		}
	}
}
