namespace Game.Data
{
	//---------------------------------------------
	// 對話文字資料 (TalkData.txt)
	//---------------------------------------------
	public class CTalkDataManager : CDataBehaviour_Bytes
	{
		public override string DataFileName { get { return "TalkData.txt"; } }

		//---------------------------------------------
		public override bool LoadDataFromBytes()
		{
			return LoadTextTable(delegate(RTDATA tRow) { return new COneTalkData(tRow); });
		}

		// 對話文字, 沒有時為空字串
		public string GetTalkMemo(int iTalkID)	{ return FindData<COneTalkData>(iTalkID).Memo; }
	}
}
