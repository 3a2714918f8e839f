/*
 * Holds one fight-light effect row: its ID, the atlas to draw, and its display and movement kinds.
 */
using Game.Type;

namespace Game.Data
{
	//---------------------------------------------
	// 戰鬥光效資料 : 一筆 (FightLight.txt 一列)
	//---------------------------------------------
	public class COneFightLightData : IGameDataStruct
	{
		public ushort			ID;
		public string			AtlasName = string.Empty;	// 光效圖集
		public E_LightShowKind	ShowKind;
		public E_LightMoveKind	MoveKind;

		//---------------
		public COneFightLightData()
		{
		}

		// 一筆資料讀取
		public COneFightLightData(RTDATA tRow)
		{
			ID = tRow.Get<ushort>("ID");
			// A null AtlasName becomes an empty string.
			AtlasName = tRow.Get<string>("AtlasName") ?? string.Empty;
			ShowKind = tRow.Get<E_LightShowKind>("ShowKind");
			MoveKind = tRow.Get<E_LightMoveKind>("MoveKind");
		}
	}
}
