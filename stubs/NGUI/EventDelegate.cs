// Stands in for NGUI's EventDelegate: calls a method of a target by reflection (private too, with parameters) or a plain callback.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	/// <summary>呼叫方法時的一個參數：固定值，或某物件的欄位/屬性</summary>
	[Serializable]
	public class Parameter
	{
		public object obj;
		public string field;
		object mValue;
		bool mValueSet;

		public Parameter()
		{
		}

		public Parameter(object obj, string field)
		{
			this.obj = obj;
			this.field = field;
		}

		public object value
		{
			get
			{
				if (mValueSet)
					return mValue;
				if (obj == null || (obj is UnityEngine.Object && (UnityEngine.Object)obj == null))
					return null;
				string strField = this.field;
				if (!string.IsNullOrEmpty(strField))
				{
					// 有同名欄位或屬性就取其值，否則就是物件本身
					const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
					FieldInfo fi = obj.GetType().GetField(strField, flags);
					if (fi != null)
						return fi.GetValue(obj);
					PropertyInfo pi = obj.GetType().GetProperty(strField, flags);
					if (pi != null && pi.GetIndexParameters().Length == 0)
						return pi.GetValue(obj, null);
				}
				return obj;
			}
			set
			{
				mValue = value;
				mValueSet = true;
			}
		}
	}

	object mTarget;
	string mMethodName;
	[NonSerialized] Callback mCallback;
	Parameter[] mParameters;

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	public EventDelegate(object target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
		MethodInfo mi = FindMethod();
		int iCount = (mi != null) ? mi.GetParameters().Length : 0;
		mParameters = new Parameter[iCount];
		for (int i = 0; i < iCount; ++i)
			mParameters[i] = new Parameter();
	}

	public Parameter[] parameters
	{
		get { return mParameters ?? (mParameters = new Parameter[0]); }
	}

	MethodInfo FindMethod()
	{
		if (mTarget == null || string.IsNullOrEmpty(mMethodName))
			return null;
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = mTarget.GetType(); t != null; t = t.BaseType)
		{
			foreach (MethodInfo mi in t.GetMethods(flags))
			{
				if (mi.Name == mMethodName)
					return mi;
			}
		}
		return null;
	}

	/// <summary>執行：目標已被刪除時不呼叫</summary>
	public bool Execute()
	{
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		if (mTarget == null || (mTarget is UnityEngine.Object && (UnityEngine.Object)mTarget == null))
			return false;
		MethodInfo mi = FindMethod();
		if (mi == null)
			return false;
		ParameterInfo[] pis = mi.GetParameters();
		object[] args = new object[pis.Length];
		for (int i = 0; i < pis.Length; ++i)
		{
			object v = (mParameters != null && i < mParameters.Length && mParameters[i] != null) ? mParameters[i].value : null;
			args[i] = ConvertArg(v, pis[i]);
		}
		try
		{
			mi.Invoke(mi.IsStatic ? null : mTarget, args);
		}
		catch (TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		return true;
	}

	static object ConvertArg(object v, ParameterInfo pi)
	{
		Type t = pi.ParameterType;
		if (v == null || (v is UnityEngine.Object && (UnityEngine.Object)v == null))
		{
			if (pi.HasDefaultValue && v == null)
				return pi.DefaultValue;
			return t.IsValueType ? Activator.CreateInstance(t) : null;
		}
		if (t.IsInstanceOfType(v))
			return v;
		if (t.IsEnum)
			return Enum.ToObject(t, v);
		if (v is IConvertible && typeof(IConvertible).IsAssignableFrom(t))
			return Convert.ChangeType(v, t);
		return v;
	}

	public static void Execute(List<EventDelegate> list)
	{
		// NGUI walks the live list, removes one-shot entries and logs exceptions; this stub runs a
		// copy, has no one-shot entries and lets exceptions through.
		if (list == null)
			return;
		// 以複本執行：回呼中可能改動清單
		foreach (EventDelegate del in list.ToArray())
		{
			if (del != null)
				del.Execute();
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
			return null;
		// NGUI's Add overloads return or skip an equal entry already in the list; this stub
		// appends duplicates.
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (list != null && ev != null)
			list.Add(ev);
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
			return null;
		list.Clear();
		return Add(list, callback);
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null)
			return;
		list.Clear();
		Add(list, del);
	}
}
