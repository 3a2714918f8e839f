/*
 * Holds one transfer point read from an RTDATA row, with each column looked up by its field name.
 */
using Game.Data;

//---------------------------------------------
// 傳送點資料 : 一筆 (TransferPoint.txt 一列, 以順序編號為索引)
//---------------------------------------------
public struct rOneTransferPointData : IGameDataStruct
{
	public byte		OrderNum;		// 順序編號 (1 起算), 0 為沒有資料
	public ushort	MarkID;			// 造訪的記錄值
	public ushort	SceneID;
	public string	MapName;
	public byte		Region;			// 區域 (1 : 航海, 2 : 地中海)
	public int		ShowMapX;
	public int		ShowMapY;
	public byte		OpenToWho;		// 開放對象 (2 : 只限傳送石, 3 : 只限傳送卷)
	public byte		TargetObjLv;	// 木人等級

	// 一筆資料讀取
	public rOneTransferPointData(RTDATA tRow)
	{
		OrderNum = tRow.Get<byte>("OrderNum");
		MarkID = tRow.Get<ushort>("MarkID");
		SceneID = tRow.Get<ushort>("SceneID");
		// A null MapName from the row becomes an empty string, so readers never get null here.
		MapName = tRow.Get<string>("MapName") ?? string.Empty;
		Region = tRow.Get<byte>("Region");
		ShowMapX = tRow.Get<int>("ShowMapX");
		ShowMapY = tRow.Get<int>("ShowMapY");
		OpenToWho = tRow.Get<byte>("OpenToWho");
		TargetObjLv = tRow.Get<byte>("TargetObjLv");
	}
}
