// Stands in for NGUI's UIButton: runs onClick when clicked, swaps the sprite by state.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	/// <summary>正在執行 onClick 的按鈕</summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] string mNormalSprite;
	[SerializeField] string mHoverSprite;
	[SerializeField] string mPressedSprite;

	UISprite TargetSprite
	{
		get { return TargetObject.GetComponent<UISprite>(); }
	}

	/// <summary>一般狀態的圖名，未設定時取目標圖目前的圖名</summary>
	public string normalSprite
	{
		get
		{
			if (mNormalSprite == null)
			{
				UISprite sp = TargetSprite;
				if (sp != null)
					mNormalSprite = sp.spriteName;
			}
			return mNormalSprite;
		}
		set
		{
			mNormalSprite = value;
			OnStateChanged();
		}
	}

	public string hoverSprite
	{
		get { return mHoverSprite; }
		set
		{
			mHoverSprite = value;
			OnStateChanged();
		}
	}

	public string pressedSprite
	{
		get { return mPressedSprite; }
		set
		{
			mPressedSprite = value;
			OnStateChanged();
		}
	}

	/// <summary>依狀態把目標圖換成對應的圖名</summary>
	protected override void OnStateChanged()
	{
		string strNormal = normalSprite;
		UISprite sp = TargetSprite;
		if (sp == null || strNormal == null)
			return;
		string strName = strNormal;
		// NGUI also has a disabledSprite; in this stub the Disabled state shows the normal sprite.
		if (state == State.Hover && !string.IsNullOrEmpty(mHoverSprite))
			strName = mHoverSprite;
		else if (state == State.Pressed && !string.IsNullOrEmpty(mPressedSprite))
			strName = mPressedSprite;
		sp.spriteName = strName;
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled)
			return;
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = null;
		}
	}
}
