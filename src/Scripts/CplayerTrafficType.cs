using System;
using Game.Type;

public partial class Cplayer
{
	/// <summary>
	/// 玩家的行動方式 (對應交通工具使用狀態)
	/// </summary>
	public static class T_TrafficType
	{
		public const E_TrafficUse T_Walk = E_TrafficUse.None;		// 步行
	}
}
