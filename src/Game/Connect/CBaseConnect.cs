/*
 * Turns packet fields into strings and back, one char per byte. The writers build little-endian
 * char sequences that callers join into a packet string. The readers move a shared iPos forward
 * through that string and throw IndexOutOfRangeException when bytes run out. The generic reader
 * maps a C# type to an E_PacketReadType and hands it to the enum-based reader, which decodes the
 * bytes with BitConverter.
 */
using System;

namespace Game.Connect
{
	/// <summary>
	/// 封包字串的讀寫工具
	/// 封包字串中每個字元代表一個 byte (0..255)，數值一律 little-endian。
	/// 中文字串由 GTransWordsFunc 先轉成本地編碼的字元再放入。
	/// </summary>
	public static class CBaseConnect
	{
		// 訊息大類
		public enum E_MsgKind : byte
		{
			/// <summary>
			/// Uses the same byte value 15 as ConBegin.FUNCTION in PacketConst, so the second byte
			/// is what separates pet messages from vehicle messages.
			/// </summary>
			MSG_CHAR = 15,	// 寵物(跟隨NPC)
		}

		#region 寫入
		public static string ByteToChar(byte byValue)
		{
			// The input is a byte, so the char code is always 0..255 and fits the
			// one-byte-per-char wire format.
			return ((char)byValue).ToString();
		}
		public static string BoolToChar(bool bValue)
		{
			return ByteToChar(bValue ? (byte)1 : (byte)0);
		}
		public static string WordToChar(ushort wValue)
		{
			// Writes the low byte first, so 0x1234 becomes the chars 0x34 and then 0x12.
			return new string(new char[] { (char)(wValue & 0xFF), (char)(wValue >> 8) });
		}
		public static string IntToChar(int iValue)
		{
			// Reinterprets the bits as unsigned, so -1 becomes 0xFFFFFFFF and is written as four
			// chars of 255.
			return DWordToChar((uint)iValue);
		}
		public static string DWordToChar(uint dwValue)
		{
			char[] aryChar = new char[4];
			// Char i holds bits 8i..8i+7, so 0x01020304 is written as 04 03 02 01.
			for (int i = 0; i < 4; i++)
				aryChar[i] = (char)((dwValue >> (8 * i)) & 0xFF);
			return new string(aryChar);
		}
		#endregion

		#region 讀取
		/// <summary>
		/// 依型別讀一個欄位，iLen 只用於 string (字元數) 與 byte[] (byte 數)
		/// </summary>
		public static T PacketReadOne<T>(string strPacket, ref int iPos, int iLen = 0)
		{
			System.Type tType = typeof(T);
			object oValue;
			// Matches the exact type, so short, long, enums and every other unlisted type throw
			// NotSupportedException.
			if (tType == typeof(byte))
				oValue = PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
			else if (tType == typeof(bool))
				oValue = PacketReadOne(strPacket, E_PacketReadType.eBool, ref iPos);
			else if (tType == typeof(ushort))
				oValue = PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
			else if (tType == typeof(int))
				oValue = PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);
			else if (tType == typeof(uint))
				oValue = PacketReadOne(strPacket, E_PacketReadType.eDWord, ref iPos);
			else if (tType == typeof(float))
				oValue = PacketReadOne(strPacket, E_PacketReadType.eFloat, ref iPos);
			else if (tType == typeof(double))
				oValue = PacketReadOne(strPacket, E_PacketReadType.eDouble, ref iPos);
			else if (tType == typeof(byte[]))
				oValue = ReadBytes(strPacket, ref iPos, iLen);
			else if (tType == typeof(string))
			{
				// A string field is copied raw, without decoding. With iLen 0 it returns an empty
				// string and leaves iPos unchanged.
				CheckLength(strPacket, iPos, iLen);
				oValue = strPacket.Substring(iPos, iLen);
				iPos += iLen;
			}
			else
				throw new NotSupportedException("PacketReadOne: " + tType.Name);
			// Each branch boxes exactly T, so this unboxing cast cannot fail for the supported
			// types.
			return (T)oValue;
		}

		/// <summary>
		/// 依讀取種類讀一個欄位，eCharArray 讀 iLen 個 byte
		/// </summary>
		public static object PacketReadOne(string strPacket, E_PacketReadType eType, ref int iPos, int iLen = 0)
		{
			// Only eCharArray uses iLen. Each other kind reads a fixed count of 1, 2, 4 or 8
			// bytes.
			switch (eType)
			{
				case E_PacketReadType.eByte:
					return (byte)ReadBytes(strPacket, ref iPos, 1)[0];
				case E_PacketReadType.eBool:
					// Any non-zero byte reads as true, not just 1.
					return ReadBytes(strPacket, ref iPos, 1)[0] != 0;
				case E_PacketReadType.eWord:
					// ToLittleEndian puts the bytes in host order first, so BitConverter gives the
					// same value on big-endian hosts.
					return BitConverter.ToUInt16(ToLittleEndian(ReadBytes(strPacket, ref iPos, 2)), 0);
				case E_PacketReadType.eInt:
					return BitConverter.ToInt32(ToLittleEndian(ReadBytes(strPacket, ref iPos, 4)), 0);
				case E_PacketReadType.eDWord:
					return BitConverter.ToUInt32(ToLittleEndian(ReadBytes(strPacket, ref iPos, 4)), 0);
				case E_PacketReadType.eFloat:
					return BitConverter.ToSingle(ToLittleEndian(ReadBytes(strPacket, ref iPos, 4)), 0);
				case E_PacketReadType.eDouble:
					return BitConverter.ToDouble(ToLittleEndian(ReadBytes(strPacket, ref iPos, 8)), 0);
				case E_PacketReadType.eCharArray:
					return ReadBytes(strPacket, ref iPos, iLen);
			}
			throw new NotSupportedException("PacketReadOne: " + eType);
		}

		private static byte[] ReadBytes(string strPacket, ref int iPos, int iLen)
		{
			CheckLength(strPacket, iPos, iLen);
			byte[] aryByte = new byte[iLen];
			for (int i = 0; i < iLen; i++)
				aryByte[i] = (byte)strPacket[iPos + i];
			// iPos moves only after CheckLength has passed, so a failed read leaves the caller's
			// position where it was.
			iPos += iLen;
			return aryByte;
		}

		// 封包長度不足時丟出例外 (由 CConnect.RevMessage 接住)
		private static void CheckLength(string strPacket, int iPos, int iLen)
		{
			// Also rejects a null packet and negative positions or lengths. Reading 4 bytes at pos
			// 8 of a 10-char packet throws, because 8+4 > 10.
			if (strPacket == null || iLen < 0 || iPos < 0 || iPos + iLen > strPacket.Length)
				throw new IndexOutOfRangeException(string.Format("封包長度不足 pos={0} len={1}", iPos, iLen));
		}

		// 封包內為 little-endian，機器為 big-endian 時反轉
		private static byte[] ToLittleEndian(byte[] aryByte)
		{
			// Array.Reverse works in place, on the fresh array that ReadBytes just made.
			if (!BitConverter.IsLittleEndian)
				Array.Reverse(aryByte);
			return aryByte;
		}
		#endregion
	}
}
