using System;
using Game.Type;

namespace Game.Utility
{
	/// <summary>
	/// 客戶端共用的小計算
	/// </summary>
	public static class CClientPubFunc
	{
		/// <summary>
		/// 某動作有幾個方向的圖 (走、站、騎、坐、招手、洗澡為 8 方向, 其餘只分左右)
		/// </summary>
		public static int GetMotionRjCount(byte byPose)
		{
			switch ((E_Pose)byPose)
			{
				case E_Pose.Walk:
				case E_Pose.Stand:
				case E_Pose.Riding:
				case E_Pose.Sit:
				case E_Pose.Wave:
				case E_Pose.Bath:
					return 8;
				default:
					return 2;
			}
		}
	}
}
