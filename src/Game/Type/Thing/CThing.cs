/*
 * An inventory or storage slot item that adds vendor, stall and vehicle-use flags to CBaseThing;
 * Clear resets those flags before the base data.
 */
using System;

namespace Game.Type.Thing
{
	/// <summary>
	/// 身上(背包)、倉儲的一格物品
	/// </summary>
	public class CThing : CBaseThing
	{
		public bool isVender = false;						// 店員販售中
		public bool isStallUtensil = false;					// 擺攤中
		public E_TrafficUse isUsed = E_TrafficUse.None;		// 交通工具使用中(使用/丟出)

		public override void Clear()
		{
			isVender = false;
			isStallUtensil = false;
			isUsed = E_TrafficUse.None;
			base.Clear();
		}
	}
}
