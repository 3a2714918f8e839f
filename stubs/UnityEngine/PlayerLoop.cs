// Stands in for Unity's player loop and UnityEngine.Time: frames, Start/Update/LateUpdate/OnGUI, Invoke, coroutines, end-of-frame destroys.
//
// A host drives the engine:
//   PlayerLoop.Step()            one frame of PlayerLoop.FrameTime seconds (default 1/60)
//   PlayerLoop.Step(dt)          one frame of dt seconds
// Input for the next frame: Input.PressKey(KeyCode).
// Settings: Resources.RootPath (layouts), Application.persistentDataPath (PlayerPrefs), Screen.width / height;
// Application.isQuitting tells the host to stop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		public static float FrameTime = 1f / 60f;
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static readonly List<InvokeRec> s_Invokes = new List<InvokeRec>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		// 這一幀換場景時產生的元件
		internal static readonly HashSet<MonoBehaviour> s_LoadedNow = new HashSet<MonoBehaviour>();
		static readonly List<Object> s_Destroys = new List<Object>();
		static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

		public static void Step() { Step(FrameTime); }

		public static void Step(float deltaTime)
		{
			Time.Advance(deltaTime);
			Input.BeginFrame();
			Application.DoPendingLoad();
			MonoBehaviour[] all = StartPending();
			// No FixedUpdate, physics or animation step runs in this frame, unlike Unity's player
			// loop.
			foreach (MonoBehaviour b in all)
				if (b.m_Started && b.isActiveAndEnabled) Call(b, "Update");
			RunInvokes();
			RunCoroutines(false);
			foreach (MonoBehaviour b in all)
				if (b.m_Started && b.isActiveAndEnabled) Call(b, "LateUpdate");
			// 畫面之後的 OnGUI (只送 Repaint，不畫)
			Event.current = new Event { type = EventType.Repaint };
			foreach (MonoBehaviour b in all)
				if (b.m_Started && b.isActiveAndEnabled) Call(b, "OnGUI");
			Event.current = null;
			RunCoroutines(true);
			Object[] dead = s_Destroys.ToArray();
			s_Destroys.Clear();
			foreach (Object o in dead) if (!Object.IsNull(o)) o.DoDestroy();
			Input.EndFrame();
			s_LoadedNow.Clear();
			Application.SendQuit();
		}

		// 還沒 Start 的作用中元件先 Start (幀中送達的輸入也在這之後)；傳回這時的全部元件。
		// 這一幀換場景產生的元件下一幀才 Start：原有的元件 (如 CGame) 先跑完這一幀的 Update (同 Unity)
		public static MonoBehaviour[] StartPending()
		{
			MonoBehaviour[] all = s_Behaviours.ToArray();
			foreach (MonoBehaviour b in all)
				if (!b.m_Started && b.isActiveAndEnabled && !s_LoadedNow.Contains(b)) { b.m_Started = true; Call(b, "Start"); }
			return all;
		}

		internal static void ScheduleDestroy(Object o) { s_Destroys.Add(o); }

		#region Invoke
		internal class InvokeRec
		{
			public MonoBehaviour m_Target;
			public string m_Method;
			public float m_At, m_Rate;
		}
		internal static void AddInvoke(MonoBehaviour target, string method, float time, float rate)
		{
			s_Invokes.Add(new InvokeRec { m_Target = target, m_Method = method, m_At = Time.time + time, m_Rate = rate });
		}
		static void RunInvokes()
		{
			foreach (InvokeRec r in s_Invokes.ToArray())
			{
				if (Object.IsNull(r.m_Target)) { s_Invokes.Remove(r); continue; }
				if (r.m_At > Time.time || !s_Invokes.Contains(r)) continue;
				if (r.m_Rate > 0f) r.m_At += r.m_Rate;
				else s_Invokes.Remove(r);
				if (!Call(r.m_Target, r.m_Method))
					Debug.LogError("Trying to Invoke method: " + r.m_Target.GetType().Name + "." + r.m_Method + " couldn't be called.");
			}
		}
		#endregion

		#region Coroutines
		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done || Object.IsNull(co.m_Owner)) { co.m_Done = true; s_Coroutines.Remove(co); continue; }
				if (co.Ready(endOfFrame)) co.Resume();
				if (co.m_Done) s_Coroutines.Remove(co);
			}
		}
		internal static void StopCoroutines(Predicate<Coroutine> match)
		{
			foreach (Coroutine co in s_Coroutines.FindAll(match)) co.m_Done = true;
			s_Coroutines.RemoveAll(match);
		}
		#endregion

		#region Reflection calls
		// 找出方法（含私有、繼承的），如 Unity 以名稱呼叫
		static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			string key = type.FullName + ":" + name + ":" + argCount;
			MethodInfo mi;
			if (s_Methods.TryGetValue(key, out mi)) return mi;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && mi == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition) { mi = m; break; }
			s_Methods[key] = mi;
			return mi;
		}
		internal static bool Call(object target, string name) { return CallWith(target, name, null, false); }
		internal static bool CallWith(object target, string name, object arg) { return CallWith(target, name, arg, true); }
		static bool CallWith(object target, string name, object arg, bool withArg)
		{
			MethodInfo mi = null;
			if (withArg && arg != null) mi = FindMethod(target.GetType(), name, 1);
			if (mi == null) mi = FindMethod(target.GetType(), name, 0);
			if (mi == null && withArg) mi = FindMethod(target.GetType(), name, 1);
			if (mi == null) return false;
			object r = Invoke(target, mi, mi.GetParameters().Length == 1 ? new object[] { arg } : null);
			if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
			return true;
		}
		static object Invoke(object target, MethodInfo mi, object[] args)
		{
			try
			{
				return mi.Invoke(target, args);
			}
			catch (TargetInvocationException ex)
			{
				Debug.LogException(ex.InnerException ?? ex);
				return null;
			}
		}
		#endregion
	}

	// 協程
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		readonly IEnumerator m_Routine;
		internal bool m_Done;
		object m_Wait;
		float m_ResumeAt;
		int m_YieldFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Routine = routine;
		}

		internal bool Ready(bool endOfFrame)
		{
			if (m_Wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (m_Wait is WaitForSeconds) return Time.time >= m_ResumeAt;
			if (m_Wait is Coroutine co) return co.m_Done;
			if (m_Wait is AsyncOperation op) return op.isDone;
			if (m_Wait is WWW www) return www.isDone;
			return Time.frameCount > m_YieldFrame;
		}

		internal void Resume()
		{
			bool more;
			try
			{
				more = m_Routine.MoveNext();
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
				more = false;
			}
			if (!more) { m_Done = true; return; }
			m_Wait = m_Routine.Current;
			m_YieldFrame = Time.frameCount;
			if (m_Wait is WaitForSeconds ws) m_ResumeAt = Time.time + ws.m_Seconds;
			else if (m_Wait is IEnumerator nested) m_Wait = m_Owner.StartCoroutine(nested);
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	// 非同步作業（載入場景、卸載資源）
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;
		public bool isDone { get { return m_Done; } }
	}

	// 時間：由 PlayerLoop 推進
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			// dt is used as it comes; Unity clamps deltaTime to Time.maximumDeltaTime and scales
			// it by Time.timeScale.
			deltaTime = dt;
			time += dt;
			frameCount++;
		}
	}
}
