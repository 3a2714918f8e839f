// Stands in for UnityEngine.Resources and AssetBundle: prefabs are plain text layouts, text files are TextAssets, art is a blank placeholder.
//
// Resources.RootPath: set it, or env WL_RESOURCES, else a "Resources" folder next to the program.
// Resources.Load("Prefabs/Role") reads <RootPath>/Prefabs/Role.prefab, a layout: one line per object path, then the
// component type names on it, each followed by optional member=value pairs (quote a path or value with spaces:
// "UI Root/Label" UILabel text="a b"; \n in a value is a new line):
//     Form_Bank active=false
//     Form_Bank/Bg_Bank/Btn_ToBank UIButton BoxCollider size=100,40,0
//     Form_Bank/Bg_Bank/Label_Gold UILabel text=0
//     Form_Bank/Bg_Bank Transform localPosition=0,120,0
// Pairs before the first type name set the object itself (active, layer, tag). Lines starting with # are comments.
// Text assets: <path>.txt / .bytes / .xml / .json / .csv. A missing prefab or text gives null; any other asked type
// (textures, materials, fonts, sounds, atlas components) gives a blank placeholder.
// An asset bundle is a zip archive of such files (asset name = file name without extension), or a text file whose
// first line is "#AssetBundle" followed by a layout (each root object is an asset named after it).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public static class Resources
	{
		static string s_Root;
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		internal static readonly string[] s_TextExts = { ".txt", ".bytes", ".xml", ".json", ".csv" };

		public static string RootPath
		{
			get
			{
				if (s_Root == null)
					s_Root = Environment.GetEnvironmentVariable("WL_RESOURCES") is string env && env.Length > 0 ? env : Path.Combine(AppContext.BaseDirectory, "Resources");
				return s_Root;
			}
			set { s_Root = value; s_Cache.Clear(); }
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			string key = path + "|" + type.FullName;
			Object o;
			if (s_Cache.TryGetValue(key, out o) && o) return o;
			o = null;
			string file = FindFile(Path.Combine(RootPath, path));
			// When no file matches, an art type still yields a blank placeholder, whereas Unity's
			// Resources.Load returns null for a path it cannot find.
			if (file != null) o = Asset.FromFile(file, type);
			else if (Asset.IsArt(type)) o = Asset.Placeholder(Path.GetFileName(path), type);
			if (o != null) s_Cache[key] = o;
			return o;
		}

		// 找檔：先 .prefab，再文字檔，再任何副檔名
		static string FindFile(string basePath)
		{
			string dir = Path.GetDirectoryName(basePath), name = Path.GetFileName(basePath);
			if (!Directory.Exists(dir)) return null;
			if (File.Exists(basePath + ".prefab")) return basePath + ".prefab";
			foreach (string ext in s_TextExts)
				if (File.Exists(basePath + ext)) return basePath + ext;
			string[] any = Directory.GetFiles(dir, name + ".*");
			return any.Length > 0 ? any[0] : null;
		}

		// 清掉快取：之後的 Load 重新讀檔
		public static AsyncOperation UnloadUnusedAssets()
		{
			s_Cache.Clear();
			// The returned operation is already finished, whereas Unity's UnloadUnusedAssets
			// completes its work over later frames.
			return new AsyncOperation { m_Done = true };
		}
	}

	public sealed class AssetBundle : Object
	{
		readonly Dictionary<string, Func<Type, Object>> m_Assets = new Dictionary<string, Func<Type, Object>>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

		// 不是資源包時傳回 null
		internal static AssetBundle FromBytes(byte[] data)
		{
			if (data == null || data.Length < 4) return null;
			AssetBundle ab = new AssetBundle();
			if (data[0] == 'P' && data[1] == 'K' && data[2] == 3 && data[3] == 4)
			{
				using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
					foreach (ZipArchiveEntry e in zip.Entries)
					{
						if (e.Name.Length == 0) continue;
						MemoryStream ms = new MemoryStream();
						using (Stream s = e.Open()) s.CopyTo(ms);
						byte[] bytes = ms.ToArray();
						string full = e.FullName, name = Path.GetFileNameWithoutExtension(full);
						Func<Type, Object> make = t => Asset.FromBytes(full, bytes, t);
						ab.m_Assets[name] = make;
						ab.m_Assets[Path.ChangeExtension(full, null)] = make;
						ab.m_Assets[Path.GetFileName(full)] = make;
					}
				return ab;
			}
			string text = Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
			if (!text.StartsWith("#AssetBundle")) return null;
			foreach (GameObject root in Layout.Parse(text, ""))
			{
				GameObject r = root;
				ab.m_Assets[r.name] = t => Asset.Pick(r, t);
			}
			return ab;
		}

		public bool Contains(string name) { return !m_Destroyed && m_Assets.ContainsKey(name); }
		public Object Load(string name) { return Load(name, typeof(Object)); }
		public Object Load(string name, Type type)
		{
			Func<Type, Object> make;
			Object o;
			if (m_Destroyed || !m_Assets.TryGetValue(name, out make)) return null;
			type = type ?? typeof(Object);
			string key = name + "|" + type.FullName;
			if (!m_Loaded.TryGetValue(key, out o) || !o) m_Loaded[key] = o = make(type);
			return o;
		}
		/// <summary>
		/// unloadAllLoadedObjects is ignored and objects already handed out by Load stay alive,
		/// whereas Unity destroys them when the flag is true.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			m_Assets.Clear();
			m_Loaded.Clear();
			m_Destroyed = true;
		}
	}

	// 由檔案內容做出資源
	internal static class Asset
	{
		internal static Object FromFile(string file, Type type) { return FromBytes(file, File.ReadAllBytes(file), type); }
		internal static Object FromBytes(string file, byte[] bytes, Type type)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant(), name = Path.GetFileNameWithoutExtension(file);
			if (ext == ".prefab")
			{
				List<GameObject> roots = Layout.Parse(Encoding.UTF8.GetString(bytes), file);
				return roots.Count > 0 ? Pick(roots[0], type) : null;
			}
			if (Array.IndexOf(Resources.s_TextExts, ext) >= 0)
				return type.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset(name, bytes) : null;
			return IsArt(type) ? Placeholder(name, type) : Placeholder(name, ArtTypeOf(ext));
		}
		internal static Object Pick(GameObject root, Type type)
		{
			if (type.IsInstanceOfType(root)) return root;
			return typeof(Component).IsAssignableFrom(type) ? root.GetComponent(type) : null;
		}
		internal static bool IsArt(Type type)
		{
			return type != typeof(Object) && type != typeof(GameObject) && type != typeof(TextAsset) && typeof(Object).IsAssignableFrom(type);
		}
		static Type ArtTypeOf(string ext)
		{
			switch (ext)
			{
				case ".wav": case ".ogg": case ".mp3": return typeof(AudioClip);
				case ".mat": return typeof(Material);
				case ".ttf": case ".otf": return typeof(Font);
				case ".shader": return typeof(Shader);
				default: return typeof(Texture2D);
			}
		}
		// 空白的美術資源
		internal static Object Placeholder(string name, Type type)
		{
			Object o;
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = new GameObject(name, false);
				go.m_IsAsset = true;
				o = go.AddComponent(type);
			}
			else if (typeof(ScriptableObject).IsAssignableFrom(type)) o = ScriptableObject.CreateInstance(type);
			else if (type == typeof(Material)) o = new Material(Shader.Find("Unlit/Transparent Colored"));
			else o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}
	}

	// 文字版面 → 隱藏的樣板物件樹
	internal static class Layout
	{
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
		static readonly Regex s_Token = new Regex("\"[^\"]*\"|\\S+?=\"[^\"]*\"|\\S+");

		internal static List<GameObject> Parse(string text, string source)
		{
			List<GameObject> roots = new List<GameObject>();
			Dictionary<string, GameObject> byPath = new Dictionary<string, GameObject>();
			foreach (string raw in text.Split('\n'))
			{
				string line = raw.Trim().TrimStart('\uFEFF');
				if (line.Length == 0 || line.StartsWith("#")) continue;
				MatchCollection tokens = s_Token.Matches(line);
				GameObject go = GetPath(tokens[0].Value.Trim('"', '/'), byPath, roots);
				object target = go;
				for (int i = 1; i < tokens.Count; i++)
				{
					string tok = tokens[i].Value;
					int eq = tok.IndexOf('=');
					if (eq < 0)
					{
						Type t = FindType(tok);
						if (t == null) { Debug.LogWarning(source + ": unknown component " + tok); target = null; continue; }
						target = go.GetComponent(t) ?? go.AddComponent(t);
						continue;
					}
					string val = tok.Substring(eq + 1);
					if (val.Length >= 2 && val[0] == '"' && val[val.Length - 1] == '"') val = val.Substring(1, val.Length - 2);
					if (target != null) SetMember(target, tok.Substring(0, eq), val.Replace("\\n", "\n"), source);
				}
			}
			return roots;
		}

		static GameObject GetPath(string path, Dictionary<string, GameObject> byPath, List<GameObject> roots)
		{
			GameObject go;
			if (byPath.TryGetValue(path, out go)) return go;
			int slash = path.LastIndexOf('/');
			go = new GameObject(path.Substring(slash + 1), false);
			go.m_IsAsset = true;
			if (slash < 0) roots.Add(go);
			else go.transform.SetParentRaw(GetPath(path.Substring(0, slash), byPath, roots).transform);
			byPath[path] = go;
			return go;
		}

		// 依名稱在已載入的組件中找元件型別
		internal static Type FindType(string name)
		{
			Type found;
			if (s_Types.TryGetValue(name, out found)) return found;
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException ex) { types = ex.Types; }
				foreach (Type t in types)
					if (t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) { found = t; break; }
				if (found != null) break;
			}
			if (found != null) s_Types[name] = found;
			return found;
		}

		// 以反射設定欄位或屬性，字串轉成對應型別
		static void SetMember(object target, string member, string value, string source)
		{
			if (target is GameObject go)
			{
				if (member == "active") go.m_ActiveSelf = bool.Parse(value);
				else if (member == "layer") go.layer = int.Parse(value);
				else if (member == "tag") go.tag = value;
				else Debug.LogWarning(source + ": unknown object setting " + member);
				return;
			}
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				PropertyInfo p = t.GetProperty(member, flags);
				if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType)); return; }
				FieldInfo f = t.GetField(member, flags);
				if (f != null) { f.SetValue(target, Convert(value, f.FieldType)); return; }
			}
			Debug.LogWarning(source + ": " + target.GetType().Name + " has no member " + member);
		}

		static object Convert(string s, Type type)
		{
			CultureInfo ci = CultureInfo.InvariantCulture;
			if (type == typeof(string)) return s;
			if (type.IsEnum) return Enum.Parse(type, s, true);
			if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Vector4) || type == typeof(Color) || type == typeof(Quaternion))
			{
				float[] v = new float[4];
				string[] parts = s.Split(',');
				for (int i = 0; i < parts.Length && i < 4; i++) v[i] = float.Parse(parts[i], ci);
				if (type == typeof(Vector2)) return new Vector2(v[0], v[1]);
				if (type == typeof(Vector3)) return new Vector3(v[0], v[1], v[2]);
				if (type == typeof(Vector4)) return new Vector4(v[0], v[1], v[2], v[3]);
				if (type == typeof(Quaternion)) return Quaternion.Euler(v[0], v[1], v[2]);
				return new Color(v[0], v[1], v[2], parts.Length > 3 ? v[3] : 1f);
			}
			return System.Convert.ChangeType(s, type, ci);
		}
	}
}
