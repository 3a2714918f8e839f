// Stands in for UnityEngine.Application: data folder, quitting, and level loading.
//
// persistentDataPath: set it, or env WL_DATA, else <temp>/wl-data. Quit() sets isQuitting; the host stops its loop then.
// Loading a level (at the start of the next frame) destroys the objects not marked DontDestroyOnLoad, builds the
// objects of <Resources.RootPath>/Scenes/<name>.prefab when that layout exists, then sends OnLevelWasLoaded(int).
// As in Unity, the loaded objects get Start on the next frame, after the objects that were there have had that frame's Update.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string s_DataPath;
		static readonly List<string> s_Levels = new List<string>();
		static string s_PendingLevel;
		static AsyncOperation s_PendingOp;
		static bool s_QuitSent;

		public static string persistentDataPath
		{
			get
			{
				if (s_DataPath == null)
					s_DataPath = Environment.GetEnvironmentVariable("WL_DATA") is string env && env.Length > 0 ? env : Path.Combine(Path.GetTempPath(), "wl-data");
				Directory.CreateDirectory(s_DataPath);
				return s_DataPath;
			}
			set { s_DataPath = value; PlayerPrefs.Reload(); }
		}
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		public static bool isQuitting { get; private set; }

		// 結束：由主程式讀取 isQuitting 後停下迴圈
		public static void Quit()
		{
			isQuitting = true;
			Debug.Log("Application.Quit");
		}
		internal static void SendQuit()
		{
			if (!isQuitting || s_QuitSent) return;
			s_QuitSent = true;
			foreach (MonoBehaviour b in PlayerLoop.s_Behaviours.ToArray())
				if (!b.m_Destroyed) PlayerLoop.Call(b, "OnApplicationQuit");
			PlayerPrefs.Save();
		}
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void ExternalEval(string script) { Debug.Log("Application.ExternalEval: " + script); }

		#region Levels
		public static string loadedLevelName { get; private set; } = "";
		public static int loadedLevel { get { return s_Levels.IndexOf(loadedLevelName); } }
		public static bool isLoadingLevel { get { return s_PendingLevel != null; } }

		// 下一幀開始時換場景
		public static AsyncOperation LoadLevelAsync(string name)
		{
			s_PendingLevel = name;
			s_PendingOp = new AsyncOperation();
			return s_PendingOp;
		}
		// 換場景：刪除沒有 DontDestroyOnLoad 的物件，建立場景版面的物件，留下的收到 OnLevelWasLoaded
		internal static void DoPendingLoad()
		{
			if (s_PendingLevel == null) return;
			string name = s_PendingLevel;
			AsyncOperation op = s_PendingOp;
			foreach (GameObject go in GameObject.s_Live.ToArray())
				if (go.transform.m_Parent == null && !go.m_DontDestroy) go.DoDestroy();
			HashSet<MonoBehaviour> before = new HashSet<MonoBehaviour>(PlayerLoop.s_Behaviours);
			string scene = Path.Combine(Resources.RootPath, "Scenes", name + ".prefab");
			if (File.Exists(scene))
				foreach (GameObject root in Layout.Parse(File.ReadAllText(scene), scene))
					Object.Instantiate(root).name = root.name;
			if (!s_Levels.Contains(name)) s_Levels.Add(name);
			loadedLevelName = name;
			s_PendingLevel = null;
			s_PendingOp = null;
			foreach (MonoBehaviour b in PlayerLoop.s_Behaviours.ToArray())
				if (b.isActiveAndEnabled) PlayerLoop.CallWith(b, "OnLevelWasLoaded", loadedLevel);
			// 場景的元件 (及 OnLevelWasLoaded 中產生的) 下一幀才 Start
			foreach (MonoBehaviour b in PlayerLoop.s_Behaviours)
				if (!before.Contains(b)) PlayerLoop.s_LoadedNow.Add(b);
			op.m_Done = true;
		}
		#endregion
	}
}
