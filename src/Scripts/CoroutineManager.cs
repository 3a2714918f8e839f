/*
 * Lets code outside MonoBehaviour run coroutines by creating, on first use, one host object kept
 * across scene loads, and starting every routine on it.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 讓非MonoBehaviour也能跑協程: 掛在常駐物件上執行
/// </summary>
public class CoroutineManager : MonoBehaviour
{
	private static CoroutineManager m_Instance = null;

	public static Coroutine StartCoroutineEx(IEnumerator routine)
	{
		if (m_Instance == null)
		{
			GameObject go = new GameObject("CoroutineManager");
			DontDestroyOnLoad(go);
			m_Instance = go.AddComponent<CoroutineManager>();
		}
		return m_Instance.StartCoroutine(routine);
	}
}
