namespace Game.Data
{
	//---------------------------------------------
	// 傳送點資料 (TransferPoint.txt)
	//---------------------------------------------
	public class CTransferPointDataManager : CDataBehaviour_Bytes
	{
		public override string DataFileName { get { return "TransferPoint.txt"; } }

		//---------------------------------------------
		public override bool LoadDataFromBytes()
		{
			return LoadTextTable(delegate(RTDATA tRow) { return new rOneTransferPointData(tRow); });
		}

		//---------------------------------------------
		public int GetCount()	{ return (DataMap == null) ? 0 : DataMap.Count; }

		// 第 byIdx 個傳送點 (1 起算), 沒有時 OrderNum 為 0
		public rOneTransferPointData GetData(byte byIdx)	{ return FindData<rOneTransferPointData>(byIdx); }
	}
}
