using System;

namespace Game.Type.Thing
{
	/// <summary>
	/// 穿在身上的一件裝備
	/// </summary>
	public class TEquip : CBaseThing
	{
		// 裝備部位 (0 為尚未設定)
		public byte Equip_Kind;

		/// <summary>
		/// 設定裝備部位
		/// </summary>
		public void DoEquipInit(byte byKind)
		{
			Equip_Kind = byKind;
		}

		/// <summary>
		/// 複製另一件裝備
		/// </summary>
		public void CopyFrom(TEquip cFrom)
		{
			if (cFrom == null)
			{
				Clear();
				return;
			}
			if (Equip_Kind == 0)
				Equip_Kind = cFrom.Equip_Kind;
			CopyInfo(cFrom);
		}
	}
}
