//系統開關 (CSystemFlagManager.SwitchFlagAry 索引)
public enum ESwitchFlag {
	Flag_PK = 1,				//PK
	Flag_JoinFight = 2,			//參戰
	Flag_BGM = 3,				//音樂
	Flag_SEB = 4,				//音效
	Flag_Group = 10,			//組隊
	Flag_CampActiveStatus = 11,	//帳篷
}

//系統開關狀態
public enum ESystemFlagStatus : byte {
	Open = 1,	//開
	Close = 2,	//關
}

//重生點所在的場景
public enum ESceneNpcBornState {
	Amusement = 10078,	//遊樂場
	DarkArk = 11070,	//黑暗方舟
}

//場景限制旗標 (場景資料 LimitType 欄)
public enum E_SceneLimitType : ushort {
	Abandon = 0x0001,	//不可回重生點
}

//交通工具使用狀態
public static class E_TrafficToolType {
	public const Game.Type.E_TrafficUse None = Game.Type.E_TrafficUse.None;
}
