// Stands in for UnityEngine.Component, Behaviour, MonoBehaviour and ScriptableObject: lifecycle, Invoke and coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;
		internal bool m_Awoken;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject?.transform; } }
		public override string name { get { return m_GameObject != null ? m_GameObject.name : base.name; } set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

		// 物件進入作用中時：第一次呼叫 Awake，啟用中的行為再呼叫 OnEnable
		internal virtual void Awaken() { m_Awoken = true; }

		internal override void DoDestroy()
		{
			// Destroying a Transform is silently skipped here; Unity refuses it and logs an error.
			if (m_Destroyed || this is Transform) return;
			DestroyComponent(m_GameObject != null && m_GameObject.activeInHierarchy);
			m_GameObject?.m_Components.Remove(this);
		}
		internal virtual void DestroyComponent(bool wasActive) { m_Destroyed = true; }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (m_Awoken && !m_Destroyed && m_GameObject != null && m_GameObject.activeInHierarchy)
					PlayerLoop.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && !m_Destroyed && m_GameObject != null && m_GameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Started;

		internal override void Awaken()
		{
			if (!m_Awoken)
			{
				m_Awoken = true;
				PlayerLoop.s_Behaviours.Add(this);
				PlayerLoop.Call(this, "Awake");
			}
			if (m_Enabled && !m_Destroyed && m_GameObject.activeInHierarchy) PlayerLoop.Call(this, "OnEnable");
		}
		internal override void DestroyComponent(bool wasActive)
		{
			if (m_Destroyed) return;
			if (m_Awoken)
			{
				if (wasActive && m_Enabled) PlayerLoop.Call(this, "OnDisable");
				PlayerLoop.Call(this, "OnDestroy");
			}
			StopAllCoroutines();
			CancelInvoke();
			m_Destroyed = true;
			PlayerLoop.s_Behaviours.Remove(this);
		}

		#region Invoke
		public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { PlayerLoop.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { PlayerLoop.s_Invokes.RemoveAll(r => r.m_Target == this); }
		public void CancelInvoke(string methodName) { PlayerLoop.s_Invokes.RemoveAll(r => r.m_Target == this && r.m_Method == methodName); }
		public bool IsInvoking(string methodName) { return PlayerLoop.s_Invokes.Exists(r => r.m_Target == this && r.m_Method == methodName); }
		#endregion

		#region Coroutines
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// The first step runs even when the object is inactive; Unity refuses to start a
			// coroutine on an inactive object and logs an error.
			Coroutine co = new Coroutine(this, routine);
			co.Resume();
			if (!co.m_Done) PlayerLoop.s_Coroutines.Add(co);
			return co;
		}
		public void StopAllCoroutines() { PlayerLoop.StopCoroutines(c => c.m_Owner == this); }
		#endregion
	}

	// 不掛在物件上的資料物件
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			PlayerLoop.Call(so, "Awake");
			PlayerLoop.Call(so, "OnEnable");
			return so;
		}
		internal override void DoDestroy()
		{
			if (m_Destroyed) return;
			PlayerLoop.Call(this, "OnDisable");
			PlayerLoop.Call(this, "OnDestroy");
			m_Destroyed = true;
		}
	}
}
