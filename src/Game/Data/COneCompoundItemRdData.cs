/*
 * Holds one crafting recipe: the product, machine, blueprint, batch size, time and material list,
 * with materials stored from index 1.
 */
namespace Game.Data
{
	//---------------------------------------------
	// 家具合成(製作)資料 : 一筆 (Compound2Data.txt 一列, 以成品編號為索引)
	//---------------------------------------------
	public class COneCompoundItemRdData : IGameDataStruct
	{
		public ushort			ItemId;			// 成品
		public ushort			Idx;			// 在資料表中的順序 (1 起算)
		public ushort			MachineId;		// 製作用的家具
		public ushort			BluePrint;		// 需要的設計圖
		public byte				MakeNum;		// 一次做出的數量
		public ushort			Timez;			// 製作時間 (分)
		public ushort			SuggestNumber;	// 同時製作的建議上限, 0 為不限
		public byte				StuffNum;		// 材料種數
		public rCompoundStuff[]	StuffAry = new rCompoundStuff[1];	// 材料 (1 起算)

		//---------------
		public COneCompoundItemRdData()
		{
		}

		// 一筆資料讀取 : 材料以 StuffId 與 StuffQuant 兩欄對應
		public COneCompoundItemRdData(RTDATA tRow, ushort wIdx)
		{
			ItemId = tRow.Get<ushort>("ItemId");
			Idx = wIdx;
			MachineId = tRow.Get<ushort>("MachineId");
			BluePrint = tRow.Get<ushort>("BluePrint");
			// A MakeNum of 0 is raised to 1, so each craft makes at least one item.
			MakeNum = (byte)System.Math.Max(1, (int)tRow.Get<byte>("MakeNum"));
			Timez = tRow.Get<ushort>("Timez");
			SuggestNumber = tRow.Get<ushort>("SuggestNumber");

			ushort[] aryId = tRow.GetAry<ushort>("StuffId", 1, 1);
			// Quantities are requested with the same length as the ID array, so StuffId[i] and
			// StuffQuant[i] describe the same material.
			ushort[] aryQuant = tRow.GetAry<ushort>("StuffQuant", 1, aryId.Length);
			// Slot 0 is unused, so an ID array of length 4 means 3 materials.
			StuffNum = (byte)(aryId.Length - 1);
			StuffAry = new rCompoundStuff[aryId.Length];
			// The loop starts at 1, leaving StuffAry[0] at its default.
			for (int i = 1; i < aryId.Length; i++)
			{
				StuffAry[i].StuffId = aryId[i];
				StuffAry[i].Num = aryQuant[i];
			}
		}
	}
}
