/*
 * Constant names mapped to enum values: not fighting and not in a team.
 */
using Game.Type;
using Game.Type.Role;

/// <summary>
/// 舊版常數定義(對應新版列舉)
/// </summary>
public static class Config
{
	public static class ConstDefine
	{
		// 戰鬥型態
		public static class W_Style
		{
			public const E_WarType Static = E_WarType.War_None;    // 非戰鬥中
		}

		// 組隊狀態
		public static class Team_Status
		{
			public const E_TeamStatus TS_none = E_TeamStatus.None;  // 未組隊
		}
	}
}
