// Stands in for NGUI's UISpriteAnimation: cycles the atlas sprites named with a prefix, framesPerSecond frames a second.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	/// <summary>每秒幾格</summary>
	public int framesPerSecond = 30;
	/// <summary>播到最後是否從頭再播</summary>
	public bool loop = true;
	/// <summary>不重播時，播完回到第一格</summary>
	public bool EndReturn = false;
	/// <summary>符合前綴的圖名（已排序）</summary>
	public List<string> strSpriteList = new List<string>();

	[SerializeField] string mPrefix = "";
	[SerializeField] int mIndex = 0;
	[SerializeField] float mDelta = 0f;
	[SerializeField] bool mActive = true;

	public string namePrefix
	{
		get { return mPrefix; }
		set
		{
			if (value == null)
				value = "";
			if (mPrefix == value)
				return;
			mPrefix = value;
			RebuildSpriteList();
		}
	}

	public int frames
	{
		get { return strSpriteList.Count; }
	}

	/// <summary>目前是第幾格</summary>
	public int Index
	{
		get { return mIndex; }
	}

	public bool isPlaying
	{
		get { return mActive; }
	}

	void Start()
	{
		RebuildSpriteList();
	}

	void Update()
	{
		if (!mActive || strSpriteList.Count < 2 || framesPerSecond <= 0)
			return;
		UISprite sp = GetComponent<UISprite>();
		float fRate = 1f / framesPerSecond;
		mDelta += Time.deltaTime;
		while (mActive && mDelta >= fRate)
		{
			mDelta -= fRate;
			if (++mIndex >= strSpriteList.Count)
			{
				mIndex = 0;
				mActive = loop;
				if (!loop)
				{
					// 播完：停在最後一格，或回到第一格
					mIndex = EndReturn ? 0 : strSpriteList.Count - 1;
					if (sp != null)
						sp.spriteName = strSpriteList[mIndex];
					break;
				}
			}
			if (sp != null)
				sp.spriteName = strSpriteList[mIndex];
		}
	}

	/// <summary>重新從圖集取出符合前綴的圖名</summary>
	public void RebuildSpriteList()
	{
		strSpriteList.Clear();
		UISprite sp = GetComponent<UISprite>();
		if (sp == null || sp.atlas == null)
			return;
		foreach (UISpriteData sd in sp.atlas.spriteList)
		{
			if (sd != null && sd.name != null && (mPrefix.Length == 0 || sd.name.StartsWith(mPrefix)))
				strSpriteList.Add(sd.name);
		}
		// 短的在前，使 -2 排在 -10 之前
		strSpriteList.Sort((a, b) => (a.Length != b.Length) ? a.Length - b.Length : string.CompareOrdinal(a, b));
	}

	public void Play()
	{
		mActive = true;
	}

	public void Pause()
	{
		mActive = false;
	}

	/// <summary>回到第一格並開始播放</summary>
	public void ResetToBeginning()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		UISprite sp = GetComponent<UISprite>();
		if (sp != null && strSpriteList.Count > 0)
			sp.spriteName = strSpriteList[0];
	}
}
