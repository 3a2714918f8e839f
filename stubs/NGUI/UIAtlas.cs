// Stands in for NGUI's UIAtlas: the sprite data list and material of an atlas, sprite lookup by name.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
	[SerializeField] Material mMaterial;

	/// <summary>圖集使用的材質（換色時設定其參數）</summary>
	public Material spriteMaterial
	{
		get { return mMaterial; }
		set { mMaterial = value; }
	}

	public List<UISpriteData> spriteList
	{
		get { return mSprites; }
	}

	/// <summary>版面用：以逗號列出圖名，加入只有名字的圖</summary>
	public string spriteNames
	{
		set
		{
			foreach (string name in value.Split(','))
				mSprites.Add(new UISpriteData { name = name });
		}
	}

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name))
			return null;
		foreach (UISpriteData sd in mSprites)
		{
			if (sd != null && sd.name == name)
				return sd;
		}
		return null;
	}
}
