// Stands in for NGUI's UIToggle: an on/off switch (one on per group), toggled by a click; runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	/// <summary>啟用中的開關，用來處理同群組互斥</summary>
	static List<UIToggle> s_List = new List<UIToggle>();

	/// <summary>正在執行 onChange 的開關</summary>
	public static UIToggle current;

	/// <summary>群組編號，0 表示不分群組</summary>
	public int group = 0;

	/// <summary>一開始是否開著</summary>
	public bool startsActive = false;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] bool mIsActive;
	[System.NonSerialized] bool mStarted;

	/// <summary>Start 之前設定的值只記在 startsActive，到 Start 才生效並執行 onChange</summary>
	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (mStarted)
				Set(value, true);
			else
				startsActive = value;
		}
	}

	/// <summary>設定開關狀態；開啟時關掉同群組的其他開關；notify 時執行 onChange</summary>
	public void Set(bool state, bool notify)
	{
		if (!mStarted)
		{
			startsActive = state;
			return;
		}
		if (mIsActive == state)
			return;
		if (state && group != 0)
		{
			foreach (UIToggle other in s_List.ToArray())
			{
				if (other != this && other != null && other.group == group)
					other.Set(false, notify);
			}
		}
		mIsActive = state;
		if (!notify)
			return;
		UIToggle last = current;
		current = this;
		try
		{
			EventDelegate.Execute(onChange);
		}
		finally
		{
			current = last;
		}
	}

	void OnEnable()
	{
		s_List.Add(this);
	}

	void OnDisable()
	{
		s_List.Remove(this);
	}

	void Start()
	{
		if (mStarted)
			return;
		mStarted = true;
		mIsActive = !startsActive;
		Set(startsActive, true);
	}

	/// <summary>點擊切換；同群組中已開著的不會被點關</summary>
	void OnClick()
	{
		if (!enabled)
			return;
		if (group != 0 && value)
			return;
		value = !value;
	}
}
