// Stands in for NGUI's UITweener: goes from 'from' to 'to' over duration seconds, then runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	/// <summary>漸變所需秒數</summary>
	public float duration = 1f;

	public List<EventDelegate> onFinished = new List<EventDelegate>();

	[SerializeField] float mFactor = 0f;

	/// <summary>依 0~1 的進度設定值</summary>
	protected abstract void OnUpdate(float factor);

	void Update()
	{
		mFactor = (duration > 0f) ? Mathf.Clamp01(mFactor + Time.deltaTime / duration) : 1f;
		OnUpdate(mFactor);
		if (mFactor < 1f)
			return;
		// 完成：先停用，回呼中可再次啟動
		enabled = false;
		EventDelegate.Execute(onFinished);
	}

	/// <summary>回到起點（不改變啟用狀態）</summary>
	public void ResetToBeginning()
	{
		mFactor = 0f;
		OnUpdate(0f);
	}

	public void SetOnFinished(EventDelegate del)
	{
		EventDelegate.Set(onFinished, del);
	}
}
