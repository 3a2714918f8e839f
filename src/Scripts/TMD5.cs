/*
 * Hashes a string's UTF-8 bytes with MD5 and returns 32 uppercase hex characters; a null string is
 * hashed as an empty one.
 */
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// MD5雜湊
/// </summary>
public static class TMD5
{
	// 字串(UTF-8)的MD5, 32位大寫16進位
	public static string ToMD5(string str)
	{
		byte[] aryHash = MD5.HashData(Encoding.UTF8.GetBytes(str ?? string.Empty));
		StringBuilder sb = new StringBuilder(aryHash.Length * 2);
		foreach (byte by in aryHash)
			sb.Append(by.ToString("X2"));
		return sb.ToString();
	}
}
