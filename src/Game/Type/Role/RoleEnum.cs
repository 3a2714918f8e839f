namespace Game.Type.Role {
	//人物種類 (Man/Woman 為身體種類, 取普通攻擊用)
	public enum E_HumKind : byte {
		Man = 0,
		Woman = 1,
		Player = 2,		//自己
		Players = 3,	//其他玩家
		FollowNpc = 4,	//寵物
		FNPC = 4,
		MapNpc = 5,
		FightUnit = 6,
		Divide = 7,		//分身
	}

	//jma 圖尺寸
	public enum E_JmaPicSize : byte {
		_128 = 0,
		_256 = 1,
	}

	//觸發事件種類
	public enum E_TriggerAddType {
		onHoverOver,
		onHoverOut,
		onClick,
	}

	//組隊狀態 (值同 gTeamConst)
	public enum E_TeamStatus : byte {
		None = 0,
		Alone = 0,
		Leader = 1,
		Member = 2,
	}
}
