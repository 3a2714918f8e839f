// Stands in for NGUI's UIInput: an input field (value, default text, active text colour); runs onChange and onSubmit.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	/// <summary>正在執行 onSubmit / onChange 的輸入框</summary>
	public static UIInput current;

	/// <summary>選取（輸入中）時的文字顏色</summary>
	public Color activeTextColor = Color.white;

	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mValue = "";
	[SerializeField] string mDefaultText;
	[SerializeField] bool mSelected;
	[SerializeField] UILabel mLabel;

	/// <summary>顯示內容的文字元件：子物件中的 UILabel</summary>
	UILabel Label
	{
		get
		{
			if (mLabel == null)
				mLabel = GetComponentInChildren<UILabel>();
			return mLabel;
		}
	}

	/// <summary>內容為空時顯示的字，未設定時取文字元件原本的字</summary>
	public string defaultText
	{
		get
		{
			InitDefault();
			return mDefaultText;
		}
		set
		{
			mDefaultText = value;
			UpdateLabel();
		}
	}

	void InitDefault()
	{
		if (mDefaultText == null)
			mDefaultText = (Label != null) ? Label.text : "";
	}

	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null)
				value = "";
			if (mValue == value)
				return;
			InitDefault();
			mValue = value;
			UpdateLabel();
			Fire(onChange);
		}
	}

	void UpdateLabel()
	{
		UILabel lb = Label;
		if (lb == null)
			return;
		lb.text = string.IsNullOrEmpty(mValue) ? defaultText : mValue;
		if (mSelected)
			lb.color = activeTextColor;
	}

	void Fire(List<EventDelegate> list)
	{
		// NGUI sets current back to null afterwards; this stub restores the previous one, so a
		// nested Fire leaves the outer input current.
		UIInput last = current;
		current = this;
		try
		{
			EventDelegate.Execute(list);
		}
		finally
		{
			current = last;
		}
	}

	/// <summary>送出目前內容</summary>
	public void Submit()
	{
		if (enabled)
			Fire(onSubmit);
	}

	/// <summary>取消選取</summary>
	public void RemoveFocus()
	{
		mSelected = false;
		if (UICamera.selectedObject == gameObject)
			UICamera.selectedObject = null;
	}

	void Start()
	{
		InitDefault();
	}

	void OnSelect(bool isSelected)
	{
		mSelected = isSelected && enabled;
		UpdateLabel();
	}
}
