/*
 * An ID and quantity pair held as a struct, so changes made on a copy do not reach the original.
 */
using System;

namespace Game.Type
{
	/// <summary>
	/// 一筆魔說任務 : 任務代號與數量
	/// </summary>
	public struct TMission
	{
		private ushort m_wID;
		private byte m_byQuantity;

		public TMission(ushort wID, byte byQuantity)
		{
			m_wID = wID;
			m_byQuantity = byQuantity;
		}

		public ushort ID { get { return m_wID; } }
		public byte Quantity { get { return m_byQuantity; } }

		public void SetID(ushort wID)
		{
			m_wID = wID;
		}

		/// <summary>
		/// 改變數量 : bSet 為直接設定, 否則加減 (限 0~255)
		/// </summary>
		public void ModifyQuantity(int iValue, bool bSet)
		{
			// The result is clamped to a byte: 250 + 10 stores 255, and 3 - 5 stores 0.
			int iNew = bSet ? iValue : m_byQuantity + iValue;
			if (iNew < 0)
				iNew = 0;
			else if (iNew > byte.MaxValue)
				iNew = byte.MaxValue;
			m_byQuantity = (byte)iNew;
		}

		public void Clear()
		{
			m_wID = 0;
			m_byQuantity = 0;
		}
	}
}
