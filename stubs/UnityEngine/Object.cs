// Stands in for UnityEngine.Object: Unity's null rules, names, Instantiate (deep copy), Destroy, DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId = 1;
		internal bool m_Destroyed;
		internal int m_Id = s_NextId++;
		string m_Name = "";

		public virtual string name { get { return m_Name; } set { m_Name = value ?? ""; } }
		public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ob ? this == ob : (o == null && IsNull(this)); }
		public override int GetHashCode() { return m_Id; }

		// 刪除：在本幀結尾生效
		public static void Destroy(Object obj)
		{
			if (!IsNull(obj)) PlayerLoop.ScheduleDestroy(obj);
		}
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) obj.DoDestroy(); }

		// 實際的刪除動作
		internal virtual void DoDestroy()
		{
			m_Destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// The top of the hierarchy is marked even when target sits lower in it; Unity applies
			// DontDestroyOnLoad only to root objects and logs a warning otherwise.
			if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
		}

		// 找場景中作用中物件上的第一個該型別元件
		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in GameObject.s_Live)
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) return go;
				Component c = go.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		// 找場景中作用中物件上所有該型別元件
		public static T[] FindObjectsOfType<T>()
		{
			List<T> list = new List<T>();
			foreach (GameObject go in GameObject.s_Live)
				if (go.activeInHierarchy) list.AddRange(go.GetComponents<T>());
			return list.ToArray();
		}

		#region Instantiate
		/// <summary>
		/// Without a parent the clone sits at the root with the source's local position, rotation
		/// and scale copied as they are; Unity places it at the source's world position and
		/// rotation instead.
		/// </summary>
		public static Object Instantiate(Object original) { return Instantiate(original, null); }
		// 複製到 parent 底下（保留區域座標），再對作用中的物件呼叫 Awake、OnEnable
		public static Object Instantiate(Object original, Transform parent)
		{
			Object o = Clone(original);
			Transform t = (o as GameObject)?.transform ?? (o as Component)?.transform;
			if (t == null) return o;
			if (parent != null) t.SetParent(parent, false, false);
			if (t.gameObject.activeInHierarchy) t.gameObject.RunActivation(true);
			return o;
		}

		static Object Clone(Object original)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				// 資源類物件（ScriptableObject、TextAsset…）：複製欄位
				Object copy = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(original.GetType());
				Dictionary<object, object> m = new Dictionary<object, object>();
				m[original] = copy;
				CopyFields(original, copy, typeof(object), m);
				copy.m_Destroyed = false;
				copy.m_Id = s_NextId++;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject root = CloneTree(srcGo, null, map);
			root.name = srcGo.name + "(Clone)";
			foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
			{
				if (kv.Key is Transform st)
				{
					Transform dt = (Transform)kv.Value;
					dt.m_LocalPosition = st.m_LocalPosition;
					dt.m_LocalRotation = st.m_LocalRotation;
					dt.m_LocalScale = st.m_LocalScale;
				}
				else if (kv.Key is Component sc)
				{
					CopyFields(sc, kv.Value, typeof(Component), map);
					if (sc is Behaviour sb) ((Behaviour)kv.Value).m_Enabled = sb.m_Enabled;
				}
			}
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject dst = new GameObject(src.name, true);
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.m_ActiveSelf = src.m_ActiveSelf;
			dst.layer = src.layer;
			dst.tag = src.tag;
			if (parent != null) dst.transform.SetParentRaw(parent);
			foreach (Component c in src.m_Components)
			{
				if (c is Transform) continue;
				map[c] = dst.AddComponentRaw(c.GetType());
			}
			foreach (Transform ch in src.transform.m_Children)
				CloneTree(ch.gameObject, dst.transform, map);
			return dst;
		}

		// 以反射複製欄位（公開與私有），對應到新樹中的物件
		internal static void CopyFields(object src, object dst, Type stopAt, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != stopAt && t != typeof(Object); t = t.BaseType)
			{
				if (t.Assembly == typeof(Object).Assembly && (t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject))) continue;
				// Every instance field is copied, private ones included, and objects that are not
				// arrays, lists or [Serializable] keep the shared reference; Unity's Instantiate
				// copies only serialized fields.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map));
				}
			}
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			object mapped;
			if (map.TryGetValue(v, out mapped)) return mapped;
			if (v is Object) return v;
			Type t = v.GetType();
			if (v is Array arr && arr.Rank > 1)
			{
				// 多維陣列不序列化：新物件拿到同大小的空陣列
				int[] aryLen = new int[arr.Rank];
				for (int r = 0; r < arr.Rank; r++) aryLen[r] = arr.GetLength(r);
				return Array.CreateInstance(t.GetElementType(), aryLen);
			}
			if (v is Array)
			{
				Array arr1 = (Array)v, na = Array.CreateInstance(t.GetElementType(), arr1.Length);
				map[v] = na;
				for (int i = 0; i < arr1.Length; i++) na.SetValue(CopyValue(arr1.GetValue(i), map), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList nl = (IList)Activator.CreateInstance(t);
				map[v] = nl;
				foreach (object e in (IList)v) nl.Add(CopyValue(e, map));
				return nl;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate) && t.Assembly != typeof(object).Assembly)
			{
				object n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				map[v] = n;
				CopyFields(v, n, typeof(object), map);
				return n;
			}
			return v;
		}
		#endregion
	}
}
