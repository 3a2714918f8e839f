/*
 * Converts between Unicode strings and code page 950 (Big5) bytes, including a local form in which
 * each char carries one byte. The encoding is created on first use through LocalEncoding, after
 * registering the code pages provider; Free_LocalStringWordsTable only drops the reference, so the
 * next use loads it again.
 */
using System;
using System.Text;

namespace Game.Utility
{
	/// <summary>
	/// 本地文字(Big5)與Unicode互轉
	/// 本地字串: 每個char放一個Big5位元組, 與封包字串相同格式
	/// </summary>
	public static class GTransWordsFunc
	{
		private const int C_LocalCodePage = 950;

		private static Encoding m_cLocalEncoding = null;

		private static Encoding LocalEncoding
		{
			get
			{
				if (m_cLocalEncoding == null)
					Load_LocalStringWordsTable();
				return m_cLocalEncoding;
			}
		}

		// 載入本地文字對照表
		public static void Load_LocalStringWordsTable()
		{
			if (m_cLocalEncoding != null)
				return;
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			m_cLocalEncoding = Encoding.GetEncoding(C_LocalCodePage);
		}

		public static void Free_LocalStringWordsTable()
		{
			m_cLocalEncoding = null;
		}

		// Big5位元組轉字串(遇0結束)
		public static string GetString(byte[] aryBytes)
		{
			if (aryBytes == null || aryBytes.Length == 0)
				return string.Empty;
			// Stops at the first zero byte, so a fixed-size buffer padded with zeros decodes
			// without trailing characters.
			int iLen = Array.IndexOf(aryBytes, (byte)0);
			if (iLen < 0)
				iLen = aryBytes.Length;
			return LocalEncoding.GetString(aryBytes, 0, iLen);
		}

		public static byte[] ToBytes(string str)
		{
			if (string.IsNullOrEmpty(str))
				return new byte[0];
			return LocalEncoding.GetBytes(str);
		}

		// 本地位元組長度(中文字算2)
		public static int GetLength(string str)
		{
			return ToBytes(str).Length;
		}

		// Unicode字串轉本地字串
		public static string ToLocalStr(string str)
		{
			byte[] aryBytes = ToBytes(str);
			char[] aryChars = new char[aryBytes.Length];
			for (int i = 0; i < aryBytes.Length; i++)
				aryChars[i] = (char)aryBytes[i];
			return new string(aryChars);
		}

		// 本地字串轉Unicode字串
		public static string ToString(string strLocal)
		{
			if (string.IsNullOrEmpty(strLocal))
				return string.Empty;
			byte[] aryBytes = new byte[strLocal.Length];
			for (int i = 0; i < strLocal.Length; i++)
				aryBytes[i] = (byte)strLocal[i];
			return GetString(aryBytes);
		}
	}
}
