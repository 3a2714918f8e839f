// Stands in for NGUI's UIAtlas: the sprite data list and material (a blank one unless set) of an atlas, sprite lookup by name.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
	[SerializeField] Material mMaterial;

	/// <summary>圖集使用的材質（換色時設定其參數）；沒有設定時是空白的材質</summary>
	public Material spriteMaterial
	{
		get
		{
			if (mMaterial == null)
				mMaterial = new Material(Shader.Find("Unlit/Transparent Colored"));
			return mMaterial;
		}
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
