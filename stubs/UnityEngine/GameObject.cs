// Stands in for UnityEngine.GameObject: components, activation (Awake/OnEnable/OnDisable), Find, tags and layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		// 場景中存活的物件（不含 Resources 樣板）
		internal static readonly List<GameObject> s_Live = new List<GameObject>();
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_IsAsset;
		internal bool m_DontDestroy;
		Transform m_Transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool live)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (live) s_Live.Add(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any layer number or tag string is stored as given here; Unity reports an error for a
		/// layer outside 0 to 31 and for a tag not defined in its tag list.
		/// </summary>
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get { return !m_Destroyed && !m_IsAsset && m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (was != activeInHierarchy) RunActivation(!was);
		}

		// 進入／離開作用中：呼叫 Awake、OnEnable 或 OnDisable，再往子物件傳
		internal void RunActivation(bool on)
		{
			foreach (Component c in m_Components.ToArray())
			{
				if (activeInHierarchy != on) return;
				if (c.m_Destroyed) continue;
				if (on) c.Awaken();
				else if (c is MonoBehaviour mb && mb.m_Awoken)
				{
					if (mb.enabled) PlayerLoop.Call(mb, "OnDisable");
					mb.StopAllCoroutines();
				}
			}
			foreach (Transform ch in m_Transform.m_Children.ToArray())
				if (ch.gameObject.m_ActiveSelf && !ch.m_Destroyed) ch.gameObject.RunActivation(on);
		}

		#region Components
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (need != null && GetComponent(need) == null) AddComponent(need);
			Component c = AddComponentRaw(type);
			if (activeInHierarchy) c.Awaken();
			return c;
		}
		internal Component AddComponentRaw(Type type)
		{
			if (type == typeof(Transform)) return m_Transform;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components) if (c is T t && !c.m_Destroyed) return t;
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components) if (c is T t && !c.m_Destroyed) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			List<T> list = new List<T>();
			Collect(list, false, true);
			return list.Count > 0 ? list[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(list, includeInactive, false);
			return list.ToArray();
		}
		bool Collect<T>(List<T> list, bool includeInactive, bool firstOnly)
		{
			if (!includeInactive && !activeInHierarchy && !m_IsAsset) return false;
			if (!includeInactive && m_IsAsset && !m_ActiveSelf) return false;
			foreach (Component c in m_Components)
				if (c is T t && !c.m_Destroyed) { list.Add(t); if (firstOnly) return true; }
			foreach (Transform ch in m_Transform.m_Children)
				if (ch.gameObject.Collect(list, includeInactive, firstOnly) && firstOnly) return true;
			return false;
		}
		#endregion

		#region Messages
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		/// <summary>
		/// Each MonoBehaviour on the object is tried here even when the object is inactive, whereas
		/// Unity sends no messages to inactive objects.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool found = false;
			foreach (Component c in m_Components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_Destroyed && PlayerLoop.CallWith(mb, methodName, value)) found = true;
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		#endregion

		#region Find
		// 依名稱或路徑 "a/b" 找作用中的物件
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in s_Live.ToArray())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				Transform t = go.m_Transform;
				int i = parts.Length - 1;
				while (i > 0 && t.m_Parent != null && t.m_Parent.name == parts[i - 1]) { t = t.m_Parent; i--; }
				if (i == 0 && (!rooted || t.m_Parent == null)) return go;
			}
			return null;
		}
		#endregion

		// 刪除整棵樹：OnDisable、OnDestroy，再從父物件拆下
		internal override void DoDestroy()
		{
			if (m_Destroyed) return;
			DestroyTree(activeInHierarchy);
			if (m_Transform.m_Parent != null) m_Transform.m_Parent.m_Children.Remove(m_Transform);
			m_Transform.m_Parent = null;
		}
		void DestroyTree(bool wasActive)
		{
			foreach (Component c in m_Components.ToArray()) c.DestroyComponent(wasActive);
			foreach (Transform ch in m_Transform.m_Children.ToArray())
				ch.gameObject.DestroyTree(wasActive && ch.gameObject.m_ActiveSelf);
			m_Destroyed = true;
			m_Transform.m_Destroyed = true;
			s_Live.Remove(this);
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
