/*
 * Holds one line of dialogue text with its ID.
 */
namespace Game.Data
{
	//---------------------------------------------
	// 對話文字資料 : 一筆 (TalkData.txt 一列)
	//---------------------------------------------
	public class COneTalkData : IGameDataStruct
	{
		public ushort	ID;
		public string	Memo = string.Empty;

		//---------------
		public COneTalkData()
		{
		}

		// 一筆資料讀取 : 文字中的 "\n" 為換行
		public COneTalkData(RTDATA tRow)
		{
			ID = tRow.Get<ushort>("ID");
			// Turns each two-character backslash-n sequence into a real line break, so the stored
			// text A\nB shows on two lines.
			Memo = (tRow.Get<string>("Memo") ?? string.Empty).Replace("\\n", "\n");
		}
	}
}
