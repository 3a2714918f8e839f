// Stands in for UnityEngine.PlayerPrefs: keys kept in <Application.persistentDataPath>/PlayerPrefs.txt, written by Save().
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Data;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		// 每行：型別字元 Tab 鍵 Tab 值
		static Dictionary<string, object> Data
		{
			get
			{
				if (s_Data != null) return s_Data;
				s_Data = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
					{
						string[] p = line.Split('\t');
						if (p.Length != 3) continue;
						string key = Unescape(p[1]), val = Unescape(p[2]);
						if (p[0] == "i") s_Data[key] = int.Parse(val, CultureInfo.InvariantCulture);
						else if (p[0] == "f") s_Data[key] = float.Parse(val, CultureInfo.InvariantCulture);
						else s_Data[key] = val;
					}
				return s_Data;
			}
		}
		internal static void Reload() { s_Data = null; }

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Data)
			{
				string kind = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				sb.Append(kind).Append('\t').Append(Escape(kv.Key)).Append('\t')
					.Append(Escape(System.Convert.ToString(kv.Value, CultureInfo.InvariantCulture))).Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
		}

		/// <summary>
		/// Set calls change only memory and reach the file only through Save; Unity also writes
		/// PlayerPrefs to disk by itself when the application quits.
		/// </summary>
		public static void SetInt(string key, int value) { Data[key] = value; }
		public static void SetFloat(string key, float value) { Data[key] = value; }
		public static void SetString(string key, string value) { Data[key] = value ?? ""; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return Data.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue) { object v; return Data.TryGetValue(key, out v) && v is float f ? f : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return Data.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
		public static void DeleteKey(string key) { Data.Remove(key); }

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					c = n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n;
				}
				sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
