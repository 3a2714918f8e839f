/*
 * Parses tab-separated text into rows that are read one at a time by column name. The constructor
 * splits the text into lines and uses the first data line as the header map. NextRow then moves a
 * cursor forward, and Get, GetAry and RowKey read from it, so every value call applies to the
 * current row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Game.Data
{
	//---------------------------------------------
	// 執行期資料表 : 下載的文字資料檔
	// UTF-8, 以 Tab 分隔欄位, 第一行為欄位名稱, 之後一行一筆資料, 第一欄為編號
	// "//" 開頭為註解, 陣列欄位以 "," 分隔
	//---------------------------------------------
	public class RTDATA
	{
		private string[] m_aryLines;
		private int m_iLine = -1;
		private string[] m_aryCells;
		private Dictionary<string, int> m_tColumns = new Dictionary<string, int>();

		//---------------
		public RTDATA(byte[] aryBytes, int iSize) : this(Encoding.UTF8.GetString(aryBytes, 0, iSize))
		{
		}

		public RTDATA(string strText)
		{
			// Strips a leading byte-order mark and all carriage returns, so CRLF and LF files
			// split the same way.
			m_aryLines = (strText ?? string.Empty).TrimStart('\uFEFF').Replace("\r", string.Empty).Split('\n');

			// 讀入欄位名稱
			if (!NextRow())	return;
			for (int i = 0; i < m_aryCells.Length; i++)
				m_tColumns[m_aryCells[i].Trim()] = i;
		}

		//---------------------------------------------
		// 移到下一筆資料, 跳過空行與註解
		//---------------------------------------------
		public bool NextRow()
		{
			while (++m_iLine < m_aryLines.Length)
			{
				string strLine = m_aryLines[m_iLine];
				if (strLine.Trim().Length == 0 || strLine.TrimStart().StartsWith("//"))	continue;

				m_aryCells = strLine.Split('\t');
				return true;
			}
			m_aryCells = null;
			return false;
		}

		// 本筆資料的編號 (第一欄)
		public ushort RowKey { get { return (ushort)Parse(typeof(ushort), m_aryCells[0].Trim()); } }

		//---------------------------------------------
		// 讀一個欄位, 沒有此欄位或空白時為預設值
		//---------------------------------------------
		public T Get<T>(string strColumn)
		{
			string strCell = Cell(strColumn);
			// A missing column, a short row or a blank cell all give default(T), which is null for
			// string.
			if (strCell.Length == 0)	return default(T);
			return (T)Parse(typeof(T), strCell);
		}

		//---------------------------------------------
		// 讀一個陣列欄位 : 由 iFirstIdx 開始放, 陣列長度至少 iMinLen
		//---------------------------------------------
		public T[] GetAry<T>(string strColumn, int iFirstIdx, int iMinLen)
		{
			string strCell = Cell(strColumn);
			string[] aryParts = (strCell.Length == 0) ? new string[0] : strCell.Split(',');

			// Example: the cell "3,,5" with iFirstIdx 1 and iMinLen 2 gives length max(2, 4) = 4
			// and values {0, 3, 0, 5}, because blank parts stay default.
			T[] aryRet = new T[Math.Max(iMinLen, iFirstIdx + aryParts.Length)];
			for (int i = 0; i < aryParts.Length; i++)
			{
				string strOne = aryParts[i].Trim();
				if (strOne.Length > 0)	aryRet[iFirstIdx + i] = (T)Parse(typeof(T), strOne);
			}
			return aryRet;
		}

		//---------------
		private string Cell(string strColumn)
		{
			int iIdx;
			if ((m_aryCells == null) || !m_tColumns.TryGetValue(strColumn, out iIdx) || (iIdx >= m_aryCells.Length))
				return string.Empty;
			return m_aryCells[iIdx].Trim();
		}

		//---------------
		private static object Parse(System.Type tType, string strValue)
		{
			// Enums parse by name, ignoring case. A bool is true for "1" or "true" in any case.
			// Other types convert with the invariant culture, so decimals use a dot.
			if (tType.IsEnum)				return Enum.Parse(tType, strValue, true);
			if (tType == typeof(bool))		return (strValue == "1") || (string.Compare(strValue, "true", true) == 0);
			return Convert.ChangeType(strValue, tType, CultureInfo.InvariantCulture);
		}
	}
}
