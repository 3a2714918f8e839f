// Stands in for NGUI's UILabel: a text widget (text, font, size, gradient, line limit, printed size).
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	[SerializeField] Font mTrueTypeFont;
	[SerializeField] int mFontSize = 16;
	[SerializeField] int mMaxLineCount = 0;
	[SerializeField] Color mGradientTop = Color.white;
	[SerializeField] Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public Font trueTypeFont
	{
		get { return mTrueTypeFont; }
		set { mTrueTypeFont = value; }
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { mFontSize = value; }
	}

	/// <summary>最多幾行，0 為不限</summary>
	public int maxLineCount
	{
		get { return mMaxLineCount; }
		set { mMaxLineCount = Mathf.Max(0, value); }
	}

	public Color gradientTop
	{
		get { return mGradientTop; }
		set { mGradientTop = value; }
	}

	public Color gradientBottom
	{
		get { return mGradientBottom; }
		set { mGradientBottom = value; }
	}

	/// <summary>文字改變後重算所佔的大小：最長一行的字數乘字級，行數（不超過上限）乘字級</summary>
	public void UpdateNGUIText()
	{
		string[] lines = mText.Split('\n');
		int iLines = (mMaxLineCount > 0) ? Mathf.Min(lines.Length, mMaxLineCount) : lines.Length;
		int iLongest = 1;
		for (int i = 0; i < iLines; ++i)
			iLongest = Mathf.Max(iLongest, lines[i].Length);
		// Size is fontSize per character and per line, not measured from glyphs as in NGUI:
		// "ab\ncde" at 16 gives 48 by 32.
		width = iLongest * mFontSize;
		height = iLines * mFontSize;
	}

	/// <summary>位置對齊整數像素，大小設成文字所佔的大小</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UpdateNGUIText();
	}
}
