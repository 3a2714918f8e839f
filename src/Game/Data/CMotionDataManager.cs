namespace Game.Data
{
	//---------------------------------------------
	// 技能動作資料 (MotionData.txt)
	//---------------------------------------------
	public class CMotionDataManager : CDataBehaviour_Bytes
	{
		public override string DataFileName { get { return "MotionData.txt"; } }

		//---------------------------------------------
		public override bool LoadDataFromBytes()
		{
			return LoadTextTable(delegate(RTDATA tRow) { return new CH_TMotionInfo_RunTime(tRow); });
		}

		// 找不到時為空資料 (MotionTotalPoint == 0)
		public CH_TMotionInfo_RunTime FindOneData(int iSkillID)	{ return FindData<CH_TMotionInfo_RunTime>(iSkillID); }
	}
}
