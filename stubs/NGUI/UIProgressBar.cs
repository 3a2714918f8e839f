// Stands in for NGUI's UIProgressBar: a value from 0 to 1; runs onChange when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	/// <summary>正在執行 onChange 的進度條</summary>
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float f = Mathf.Clamp01(value);
			if (mValue == f)
				return;
			mValue = f;
			UIProgressBar last = current;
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
	}
}
