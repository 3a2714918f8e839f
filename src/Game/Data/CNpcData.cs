/*
 * Base NPC record with an ID and a name that is never null.
 */
namespace Game.Data
{
	//---------------------------------------------
	// NPC 基本資料 : 編號與名稱
	//---------------------------------------------
	public class CNpcData : IGameDataStruct
	{
		public ushort	ID;
		public string	Name = string.Empty;

		//---------------
		public CNpcData()
		{
		}

		public CNpcData(RTDATA tRow)
		{
			ID = tRow.Get<ushort>("ID");
			// A null Name column becomes an empty string.
			Name = tRow.Get<string>("Name") ?? string.Empty;
		}
	}
}
