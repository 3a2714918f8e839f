// Stands in for NGUI's UIScrollBar: a slider with a bar size from 0 to 1.
using UnityEngine;

public class UIScrollBar : UISlider
{
	[SerializeField] float mSize = 1f;

	public float barSize
	{
		get { return mSize; }
		set { mSize = Mathf.Clamp01(value); }
	}
}
