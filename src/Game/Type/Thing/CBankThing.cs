using System;

namespace Game.Type.Thing
{
	/// <summary>
	/// 錢莊寄存的一格物品
	/// </summary>
	public class CBankThing : CBaseThing
	{
		// 大物品佔多格時, 記錄頭一格的編號
		public byte HeadIdx;

		public override void Clear()
		{
			HeadIdx = 0;
			base.Clear();
		}
	}
}
