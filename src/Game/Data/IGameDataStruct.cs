namespace Game.Data
{
	// 遊戲資料表中的一筆紀錄 : 存放於 DataMap 內
	public interface IGameDataStruct
	{
	}
}
