// Stands in for NGUI's UISprite: shows one sprite of an atlas (sprite name, atlas, fill amount).
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;
	[SerializeField] float mFillAmount = 1f;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}

	/// <summary>目前圖名在圖集中的資料，沒有就是 null</summary>
	public UISpriteData GetAtlasSprite()
	{
		if (mAtlas == null)
			return null;
		return mAtlas.GetSprite(mSpriteName);
	}

	/// <summary>大小設成圖的原始大小（含留白）</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UISpriteData sd = GetAtlasSprite();
		if (sd == null)
			return;
		width = sd.width + sd.paddingLeft + sd.paddingRight;
		height = sd.height + sd.paddingTop + sd.paddingBottom;
	}
}
