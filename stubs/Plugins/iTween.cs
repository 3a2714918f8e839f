// Stands in for iTween: ValueTo, MoveTo (along a Catmull-Rom path) and ShakePosition really tween over frames and call onstart/onupdate/oncomplete on the target by name.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only linear exists and no easetype or delay argument is read, so every tween starts at once
	/// and runs linearly; iTween defaults to easeOutExpo.
	/// </summary>
	public enum EaseType
	{
		linear
	}

	enum E_Kind { Value, Move, Shake }

	E_Kind m_Kind;
	Hashtable m_Args;
	float m_Duration;
	float m_Elapsed;
	bool m_Started;
	bool m_Local;
	Vector3[] m_Points;     // 路徑控制點（頭尾各多一點）
	object m_From, m_To;
	Vector3 m_Amount, m_Origin;

	#region 對外
	public static void ValueTo(GameObject target, Hashtable args)
	{
		object from = args["from"], to = args["to"];
		if (from == null || to == null)
			throw new ArgumentException("iTween.ValueTo needs 'from' and 'to'");
		iTween tw = Create(target, E_Kind.Value, args);
		tw.m_From = from;
		tw.m_To = to;
		tw.m_Duration = GetDuration(args, Distance(from, to));
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween tw = Create(target, E_Kind.Move, args);
		tw.m_Local = args["islocal"] is bool b && b;
		Vector3[] path = args["path"] as Vector3[];
		if (path == null)
			path = new Vector3[] { (Vector3)args["position"] };
		bool bFromCurrent = !(args["movetopath"] is bool mp) || mp;
		if (bFromCurrent || path.Length == 1)
		{
			Vector3[] full = new Vector3[path.Length + 1];
			full[0] = tw.GetPos();
			Array.Copy(path, 0, full, 1, path.Length);
			path = full;
		}
		tw.m_Points = ControlPoints(path);
		tw.m_Duration = GetDuration(args, PathLength(path));
	}

	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		Hashtable args = new Hashtable();
		args["time"] = time;
		iTween tw = Create(target, E_Kind.Shake, args);
		tw.m_Amount = amount;
		tw.m_Origin = tw.GetPos();
		tw.m_Duration = time;
	}

	// 經過各點的平滑曲線長度
	public static float PathLength(Vector3[] path)
	{
		if (path == null || path.Length < 2)
			return 0f;
		Vector3[] pts = ControlPoints(path);
		int iSteps = path.Length * 20;
		float fLen = 0f;
		Vector3 prev = Interp(pts, 0f);
		for (int i = 1; i <= iSteps; i++)
		{
			Vector3 cur = Interp(pts, (float)i / iSteps);
			fLen += Vector3.Distance(prev, cur);
			prev = cur;
		}
		return fLen;
	}
	#endregion

	static iTween Create(GameObject target, E_Kind kind, Hashtable args)
	{
		if (target == null)
			throw new ArgumentNullException("target");
		// A new component is added even if the object is already tweening; iTween stops an older
		// tween of the same type.
		iTween tw = target.AddComponent<iTween>();
		tw.m_Kind = kind;
		tw.m_Args = args;
		return tw;
	}

	static float GetDuration(Hashtable args, float fDistance)
	{
		if (args["time"] != null)
			return Convert.ToSingle(args["time"]);
		if (args["speed"] != null)
		{
			float fSpeed = Convert.ToSingle(args["speed"]);
			return fSpeed > 0f ? fDistance / fSpeed : 0f;
		}
		return 1f;
	}

	static float Distance(object from, object to)
	{
		if (from is Vector3 a3) return Vector3.Distance(a3, (Vector3)to);
		if (from is Vector2 a2) return Vector2.Distance(a2, (Vector2)to);
		return Math.Abs(Convert.ToSingle(to) - Convert.ToSingle(from));
	}

	static object LerpValue(object from, object to, float t)
	{
		if (from is Vector3 a3) return a3 + ((Vector3)to - a3) * t;
		if (from is Vector2 a2) return a2 + ((Vector2)to - a2) * t;
		float f = Convert.ToSingle(from);
		return f + (Convert.ToSingle(to) - f) * t;
	}

	static Vector3[] ControlPoints(Vector3[] path)
	{
		int n = path.Length;
		Vector3[] pts = new Vector3[n + 2];
		Array.Copy(path, 0, pts, 1, n);
		pts[0] = pts[1] + (pts[1] - pts[2]);
		pts[n + 1] = pts[n] + (pts[n] - pts[n - 1]);
		return pts;
	}

	// Catmull-Rom 插值，t 為 0..1
	static Vector3 Interp(Vector3[] pts, float t)
	{
		int iSections = pts.Length - 3;
		int i = Math.Min((int)Math.Floor(t * iSections), iSections - 1);
		float u = t * iSections - i;
		Vector3 a = pts[i], b = pts[i + 1], c = pts[i + 2], d = pts[i + 3];
		Vector3 v = (b * 3f - a - c * 3f + d) * (u * u * u)
			+ (a * 2f - b * 5f + c * 4f - d) * (u * u)
			+ (c - a) * u
			+ b * 2f;
		return v * 0.5f;
	}

	Vector3 GetPos() { return m_Local ? transform.localPosition : transform.position; }

	void SetPos(Vector3 v)
	{
		if (m_Local) transform.localPosition = v;
		else transform.position = v;
	}

	void Callback(string key, object value)
	{
		// Callbacks go only to this object, without onupdatetarget, oncompletetarget or params
		// keys, which iTween uses to reach another object and pass arguments.
		string strMethod = m_Args[key] as string;
		if (string.IsNullOrEmpty(strMethod))
			return;
		if (value == null) gameObject.SendMessage(strMethod, SendMessageOptions.DontRequireReceiver);
		else gameObject.SendMessage(strMethod, value, SendMessageOptions.DontRequireReceiver);
	}

	void Update()
	{
		if (!m_Started)
		{
			m_Started = true;
			Callback("onstart", null);
		}
		m_Elapsed += Time.deltaTime;
		float t = m_Duration > 0f ? Math.Min(m_Elapsed / m_Duration, 1f) : 1f;
		switch (m_Kind)
		{
			case E_Kind.Value:
				Callback("onupdate", LerpValue(m_From, m_To, t));
				break;
			case E_Kind.Move:
				SetPos(Interp(m_Points, t));
				Callback("onupdate", null);
				break;
			case E_Kind.Shake:
				if (t < 1f)
				{
					float k = 1f - t;
					SetPos(m_Origin + new Vector3(UnityEngine.Random.Range(-m_Amount.x, m_Amount.x) * k,
						UnityEngine.Random.Range(-m_Amount.y, m_Amount.y) * k,
						UnityEngine.Random.Range(-m_Amount.z, m_Amount.z) * k));
				}
				else
					SetPos(m_Origin);
				break;
		}
		if (t >= 1f)
		{
			Callback("oncomplete", null);
			Destroy(this);
		}
	}
}
