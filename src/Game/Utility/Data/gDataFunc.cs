/*
 * Reads typed values from a byte array at a moving position, subtracting a shared bias from each
 * byte first when asked. The bias is static, set by SetReadDecrypt and cleared by InitReadDecrypt,
 * so it applies to every ReadData call until changed. Numbers are decoded with BitConverter and
 * strings through GTransWordsFunc.GetString.
 */
using System;

namespace Game.Utility.Data
{
	/// <summary>
	/// 資料檔讀取: 由位元組陣列依型別讀出一個值(little-endian), 可自動解密
	/// 解密: 每個位元組減去偏移值
	/// </summary>
	public static class gDataFunc
	{
		private static byte m_byDecryptBias = 0;

		// 回復預設解密(偏移0)
		public static void InitReadDecrypt()
		{
			m_byDecryptBias = 0;
		}

		public static void SetReadDecrypt(byte byBias)
		{
			m_byDecryptBias = byBias;
		}

		/// <summary>
		/// 讀一個值並前移iPos
		/// </summary>
		/// <param name="iLen">字串的位元組數(其他型別填0)</param>
		/// <param name="bAutoDecrypt">false:讀原始位元組</param>
		public static void ReadData<T>(byte[] aryBytes, ref int iPos, out T value, int iLen, bool bAutoDecrypt = true)
		{
			System.Type tType = typeof(T);
			// Strings take their size from iLen; any type not handled by SizeOf throws
			// NotSupportedException before anything is read.
			int iSize = tType == typeof(string) ? iLen : SizeOf(tType);
			// The range check comes before iPos moves, so when it throws iPos is unchanged.
			if (aryBytes == null || iPos < 0 || iPos + iSize > aryBytes.Length)
				throw new IndexOutOfRangeException(string.Format("ReadData<{0}> 超出資料範圍 pos={1} size={2}", tType.Name, iPos, iSize));

			byte[] aryBuf = new byte[iSize];
			Array.Copy(aryBytes, iPos, aryBuf, 0, iSize);
			if (bAutoDecrypt && m_byDecryptBias != 0)
			{
				for (int i = 0; i < iSize; i++)
					aryBuf[i] = (byte)(aryBuf[i] - m_byDecryptBias);
			}
			iPos += iSize;

			object oValue;
			// After the SizeOf check only double can fall through to the last branch.
			if (tType == typeof(string)) oValue = GTransWordsFunc.GetString(aryBuf);
			else if (tType == typeof(byte)) oValue = aryBuf[0];
			else if (tType == typeof(sbyte)) oValue = (sbyte)aryBuf[0];
			else if (tType == typeof(short)) oValue = BitConverter.ToInt16(aryBuf, 0);
			else if (tType == typeof(ushort)) oValue = BitConverter.ToUInt16(aryBuf, 0);
			else if (tType == typeof(int)) oValue = BitConverter.ToInt32(aryBuf, 0);
			else if (tType == typeof(uint)) oValue = BitConverter.ToUInt32(aryBuf, 0);
			else if (tType == typeof(float)) oValue = BitConverter.ToSingle(aryBuf, 0);
			else oValue = BitConverter.ToDouble(aryBuf, 0);
			value = (T)oValue;
		}

		private static int SizeOf(System.Type tType)
		{
			if (tType == typeof(byte) || tType == typeof(sbyte)) return 1;
			if (tType == typeof(short) || tType == typeof(ushort)) return 2;
			if (tType == typeof(int) || tType == typeof(uint) || tType == typeof(float)) return 4;
			if (tType == typeof(double)) return 8;
			throw new NotSupportedException("ReadData 不支援的型別: " + tType.Name);
		}
	}
}
